/*
 * Static checks that decide whether a file on disk looks like a recorded DVR log, a protocol
 * definition or a display rule file, plus a reader for the model key in a DVR log. Each check
 * first tests File.Exists and returns false or null when it fails, then opens the file itself, so
 * the checks share no state and can run in any order. DVR checks scan text lines for marker
 * substrings and stop at the first matching line. Protocol and display checks read the whole file
 * once and accept it as plain UTF-8 XML or, failing that, after AES decryption.
 */
using System;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

namespace TalbeNia.Shared
{
    public class FileControl
    {
        /// <summary>
        /// .dvr 파일 형식이 맞는지 확인합니다. 하나의 .dvr 파일이 들어와야 합니다.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool ValidDVRFile(string fileName)
        {
            if (!File.Exists(fileName)) return false;

            string ext = Path.GetExtension(fileName);
            ext = ext.ToUpper();

            // The extension is upper-cased and tested with Contains, so ".dvr" and ".DVR" both
            // pass, as does any extension that merely includes .DVR.
            if (!ext.Contains(".DVR")) return false;

            // Is there a version?
            bool version = ValidVersion(fileName);

            // Is there a model name?
            bool modelName = ValidModelName(fileName);

            // Is there a start date?
            bool startDate = ValidDateStamp(fileName);

            // Is there a start time?
            bool startTime = ValidStartTime(fileName);

            // All four scans run before this test, each opening and reading the file on its own,
            // and every one must succeed; a missing marker in any of them rejects the file.
            if ((version && modelName != false && startDate != false) && startTime) return true;

            return false;
        }
        /// <summary>
        /// True when any line contains "Version" anywhere in it, including as part of a longer
        /// word; the value after it is not checked.
        /// </summary>
        public static bool ValidVersion(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return false;
            }

            StreamReader _streamReader = new StreamReader(fileName);
            _streamReader.BaseStream.Seek(0, SeekOrigin.Begin);

            while (!_streamReader.EndOfStream)
            {
                string _line = _streamReader.ReadLine();
                if (_line.Contains("Version"))
                {
                    _streamReader.Close();
                    return true;
                }
            }
            _streamReader.Close();
            return false;
        }
        /// <summary>
        /// Same substring scan as ValidVersion, here for "ModelName"; no value is required after
        /// the key.
        /// </summary>
        public static bool ValidModelName(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return false;
            }

            StreamReader _streamReader = new StreamReader(fileName);
            _streamReader.BaseStream.Seek(0, SeekOrigin.Begin);

            while (!_streamReader.EndOfStream)
            {
                string _line = _streamReader.ReadLine();
                if (_line.Contains("ModelName"))
                {
                    _streamReader.Close();
                    return true;
                }
            }
            _streamReader.Close();
            return false;
        }
        /// <summary>
        /// Only the first line containing "StartDateStamp" decides. The text between its first and
        /// second '=' must contain four digits, a dash, two digits, a dash and two digits somewhere
        /// in it, because the pattern is not anchored. Later lines with the key are never looked
        /// at.
        /// </summary>
        public static bool ValidDateStamp(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return false;
            }

            StreamReader _streamReader = new StreamReader(fileName);
            _streamReader.BaseStream.Seek(0, SeekOrigin.Begin);

            while (!_streamReader.EndOfStream)
            {
                string _line = _streamReader.ReadLine();
                if (_line.Contains("StartDateStamp"))
                {
                    // A line without '=' yields a single token and is no date.
                    string[] _token = _line.Split(new char[] { '=' });

                    string _valuePattern = @"\d{4}-\d{2}-\d{2}";

                    _streamReader.Close();

                    if (_token.Length > 1 && Regex.IsMatch(_token[1], _valuePattern)) return true;

                    return false;
                }
            }
            _streamReader.Close();
            return false;
        }

        /// <summary>
        /// DVR 파일에서 ModelKey를 제공합니다.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>없으면 null을 반환합니다.</returns>
        public static string GetDVRModelKey(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return null;
            }

            StreamReader _streamReader = new StreamReader(fileName);
            // Matched as a substring, so the first line containing "ModelName" is used, which is
            // the same line ValidModelName accepts.
            string _modelKey = "ModelName";
            string[] _token = null;

            _streamReader.BaseStream.Seek(0, SeekOrigin.Begin);

            while (!_streamReader.EndOfStream)
            {
                string _line = _streamReader.ReadLine();
                if (_line.Contains(_modelKey))
                {
                    _token = _line.Split(new char[] { '=' });

                    _streamReader.Close();
                    // Everything between the first and second '=' is returned trimmed; text after
                    // a second '=' is dropped, and a line without '=' names no model.
                    return _token.Length > 1 ? _token[1].Trim() : null;
                }
            }
            _streamReader.Close();
            return null;
        }
        /// <summary>
        /// 프로토콜 파일이 올바른지 확인합니다.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool ValidProtocolFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return false;
            }

            // Becomes true only when both the opening and the closing RS485Protocol tags are
            // found, either in the raw bytes or in their decrypted form.
            bool isValid = false;

            // The whole file is read into one buffer sized from its length, so the same bytes can
            // be tested first as text and then as ciphertext.
            FileStream _fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            byte[] _buf = new byte[_fs.Length];
            int _read = _fs.Read(_buf, 0, _buf.Length);
            
            if (_read < 0)
            {
                _fs.Close();
                return false;
            }

            string _content = System.Text.Encoding.UTF8.GetString(_buf);

            if (_content.Contains(@"<RS485Protocol") && _content.Contains(@"</RS485Protocol>"))
            {
                isValid = true;
            }
            else
            {
                // A file without the tags in plain text is treated as encrypted and decrypted with
                // CryptoAES using a fixed key string; the tag test is then repeated on the result.
                byte[] _recryped = CryptoAES.Decrypt(_buf, "YOUR_FILE_KEY");
                string _strRecryped = System.Text.Encoding.UTF8.GetString(_recryped);
                if (_strRecryped.Contains(@"<RS485Protocol") && _strRecryped.Contains(@"</RS485Protocol>"))
                {
                    isValid = true;
                }
            }

            _fs.Close();

            return isValid;
        }
        /// <summary>
        /// 표시규칙 파일이 올바른지 확인합니다.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool ValidDisplayFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return false;
            }

            // Works exactly like ValidProtocolFile, but looks for the opening and closing
            // DisplayRule tags instead.
            bool isValid = false;

            FileStream _fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            byte[] _buf = new byte[_fs.Length];
            int _read = _fs.Read(_buf, 0, _buf.Length);

            if (_read < 0)
            {
                _fs.Close();
                return false;
            }

            string _content = System.Text.Encoding.UTF8.GetString(_buf);

            if (_content.Contains(@"<DisplayRule") && _content.Contains(@"</DisplayRule>"))
            {
                isValid = true;
            }
            else
            {
                byte[] _recryped = CryptoAES.Decrypt(_buf, "YOUR_FILE_KEY");
                string _strRecryped = System.Text.Encoding.UTF8.GetString(_recryped);
                if (_strRecryped.Contains(@"<DisplayRule") && _strRecryped.Contains(@"</DisplayRule>"))
                {
                    isValid = true;
                }
            }

            _fs.Close();

            return isValid;
        }

        /// <summary>
        /// Only the first line containing "RCV/" is examined. The text between its first and second
        /// '/' must contain a time such as 12:34:56.78. The dot in the pattern matches any
        /// character, so 12:34:56,78 is accepted too.
        /// </summary>
        public static bool ValidStartTime(string fileName)
        {
            if (!File.Exists(fileName)) return false;

            StreamReader _streamReader = new StreamReader(fileName);
            string _inputKey = "RCV/";
            _streamReader.BaseStream.Seek(0, SeekOrigin.Begin);

            while (!_streamReader.EndOfStream)
            {
                string _line = _streamReader.ReadLine();
                if (_line.Contains(_inputKey))
                {
                    string[] _token = _line.Split(new char[] { '/' });

                    string _valuePattern = @"\d{2}:\d{2}:\d{2}.\d{2}";

                    _streamReader.Close();

                    if (Regex.IsMatch(_token[1], _valuePattern)) return true;
                    return false;
                }
            }
            _streamReader.Close();
            return false;
        }
    }
}
