using System;
using System.IO;

namespace TalbeNia.Shared
{
    /// <summary>
    /// One entry of the recently used file list.
    /// </summary>
    public class RecentlyUsedFileInfo
    {
        private string _fileName;
        private RecentlyUsedFileType _fileType = RecentlyUsedFileType.NOTDEFINE;

        /// <summary>
        /// The full path of the file.
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
        }

        public RecentlyUsedFileType FileType
        {
            get { return _fileType; }
        }

        /// <summary>
        /// Takes the path and the kind of file its extension tells.
        /// </summary>
        public void SetMemberValue(string fileName)
        {
            _fileName = fileName;
            switch (Path.GetExtension(fileName).ToUpper())
            {
                case ".DVR":
                    _fileType = RecentlyUsedFileType.DVR;
                    break;
                case ".DVP":
                    _fileType = RecentlyUsedFileType.DVP;
                    break;
                default:
                    _fileType = RecentlyUsedFileType.NOTDEFINE;
                    break;
            }
        }

        /// <summary>
        /// True when both entries name the same file.
        /// </summary>
        public bool CompareTo(RecentlyUsedFileInfo other)
        {
            return string.Equals(_fileName, other._fileName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
