using System;
using System.IO;
using System.Timers;
using TalbeNia.Shared;
using TalbeNia.Shared.IO;

namespace TalbeNia.Communicator
{
    /// <summary>
    /// Writes received and sent packets to a backup file, one encrypted line per packet, and can
    /// roll over to a new numbered file on a timer.
    /// </summary>
    public class SaveRawData
    {
        private const string _recordDirectory = "\\S-NET pro\\RecordData";
        private StreamWriter _streamWriter;
        private DateTime _startTime;
        private string _version;
        private Timer _saveFileTimer;
        private int _countFile;

        private bool _waitforCreateFile;

        /// <summary>
        /// Held while a packet is written and while the timer swaps the file, which it does on a
        /// pool thread.
        /// </summary>
        private readonly object _fileLock = new object();

        private string _filePath;

        private string _modelKey;

        private string _backupDirectory;

        private BackupInfo _backupInfo;

        public StreamWriter RawDataWriter
        {
            get { return _streamWriter; }
            set { _streamWriter = value; }
        }

        public DateTime StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        public SaveRawData(BackupInfo info)
        {
            _backupInfo = info;
            _modelKey = info.ModelKey;
            _version = info.Version;
            _startTime = DateTime.Now;
            _backupDirectory = info.BackupDirectory;
            // File counter starts at 1 and is advanced by each successful CreateFile, so names
            // carry 1, 2, 3 and so on.
            _countFile = 1;
            _saveFileTimer = null;
            _waitforCreateFile = false;
        }

        public void Initialize()
        {
            // Must run before CreateTimer fires, since the timer handler reuses _filePath.
            _filePath = IOPath.GenerateRecordDirectory(_backupDirectory, _backupInfo.ModelName);

            CreateFile(_filePath + "\\" + IOPath.GenerateFileName(_backupInfo.ModelName, "dvr", _countFile.ToString(), true));
        }

        /// <summary>
        /// 백업 파일 갱신 타이머 이벤트 핸들러
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _saveFileTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (_fileLock)
            {
                // A tick that was already under way when Dispose stopped the timer opens no file.
                if (_saveFileTimer == null) return;

                // Stays raised while no new file could be opened, so SavePacket drops packets
                // instead of writing to a closed or null writer; the next tick tries again.
                _waitforCreateFile = true;
                CloseFile();
                _waitforCreateFile = !CreateFile(_filePath + "\\" + IOPath.GenerateFileName(_backupInfo.ModelName, "dvr", _countFile.ToString(), true));
            }
        }

        /// <summary>
        /// 타이머를 생성한다
        /// </summary>
        /// <param name="hour">시</param>
        /// <param name="minute">분</param>
        /// <param name="second">초</param>
        public void CreateTimer(int hour, int minute, int second)
        {
            try
            {
                this._saveFileTimer = new Timer();
                // Interval in milliseconds, e.g. 1 h 30 min 0 s gives 3,600,000 + 1,800,000 =
                // 5,400,000. All zero makes the Timer throw, which the catch swallows and leaves
                // no rollover.
                this._saveFileTimer.Interval = hour * (60 * 60 * 1000) + minute * (60 * 1000) + second * 1000;
                this._saveFileTimer.Elapsed += _saveFileTimer_Elapsed;
                this._saveFileTimer.Start();
            }
            catch (Exception )
            {
                
            }
        }

        /// <summary>
        /// 타이머를 소멸시킨다
        /// </summary>
        public void DisposeTimer()
        {
            if (this._saveFileTimer != null)
            {
                this._saveFileTimer.Close();
                this._saveFileTimer = null;
            }
        }

        /// <summary>
        /// 지정 파일에 Stream을 연다
        /// </summary>
        /// <param name="fileName">파일명</param>
        /// <returns>true : 정상, false :비정상</returns>
        public bool CreateFile(string fileName)
        {
            try
            {
                if (this._streamWriter != null)
                {
                    this._streamWriter.Close();
                    this._streamWriter = null;
                }

                // Opens in append mode, so an existing file with the same name is extended rather
                // than replaced.
                this._streamWriter = new StreamWriter(fileName, true);
                // Every file starts with the header block before any packet line.
                SaveDVRFileInfo();
                // Counter only advances when opening and header writing did not throw.
                this._countFile++;

                return true;
            }
            catch (Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// 파일에 대한 Stream을 닫는다
        /// </summary>
        public void CloseFile()
        {
            try
            {
                if (this._streamWriter != null)
                {
                    this._streamWriter.Close();
                    this._streamWriter = null;
                }
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// 클래스를 소멸한다
        /// </summary>
        public void Dispose()
        {
            lock (_fileLock)
            {
                this.DisposeTimer();
                this.CloseFile();
            }
        }

        /// <summary>
        /// 지정된 패킷 정보를 파일로 저장
        /// </summary>
        /// <param name="packetSeparate"></param>
        /// <param name="e"></param>
        public void SavePacket(string packetSeparate, BytesReceiveEventArgs e)
        {
            lock (_fileLock)
            {
                if (!_waitforCreateFile)
                {
                    // Whole days since the backup started, e.g. started Monday, packet on Wednesday
                    // gives 2, written as "02".
                    int day = (e.TimeStamp.Date - _startTime.Date).Days;

                    string tempString = packetSeparate + string.Format("{0,2:D2}", day) + ":" + e.TimeStamp.ToString("HH:mm:ss.ff") + "/";
                    // tempString is used as a format string, so a brace in packetSeparate would throw
                    // here.
                    string recordTime = string.Format(tempString);

                    // Bytes are joined with a tab before encryption.
                    string assciiChar = ByteUtility.ToString(e.Data, e.Data.Length, "\t");

                    string cryptString = CryptoAES.Encrypt(assciiChar, "<encryption-key>");

                    _streamWriter.WriteLine(recordTime + cryptString);
                    _streamWriter.Flush();
                }
            }
        }
        /// <summary>
        /// 백업 파일 정보 저장
        /// </summary>
        public void SaveDVRFileInfo()
        {
            try
            {
                // Date is written as yyyy-MM-dd with zero padding, e.g. 2-digit month and day.
                string stampDate = string.Format("{0,4:D4}-{1,2:D2}-{2,2:D2}", System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);

                _streamWriter.WriteLine("S-NET pro Version=" + this._version);
                _streamWriter.WriteLine("ModelName=" + this._modelKey);
                _streamWriter.WriteLine("Locale=" + System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);
                _streamWriter.WriteLine("StartDateStamp=" + stampDate);
                _streamWriter.WriteLine("");
                _streamWriter.Flush();
            }
            catch (Exception )
            {
                // CreateFile reports a file without its header as not created.
                throw;
            }
        }
    }
}
