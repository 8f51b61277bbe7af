/*
 * Replays a recorded text log of timed "RCV" lines as if their packets were arriving live, pausing
 * between packets by the gaps between their time stamps. Construction scans the file for its start
 * and end times and for whether packets are stored encrypted. Open then starts a background worker
 * whose DoWork loop calls ReadFile line by line until the file ends or the worker is cancelled.
 * ReadFile takes the next valid line through ReadLine from the byte offset in _filePoint, sleeps
 * for the scaled gap, and hands the packet to ReportProgress, whose handler calls OnDataReceived
 * and raises RecordTimeStampReceived. Move and RunState are set from outside and read by the
 * worker between lines, so a jump or pause takes effect before the next line, and a jump is
 * resolved by a binary search over byte offsets.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;
using System.Threading;
using TalbeNia.Shared;
using System.Text;
using System.Text.RegularExpressions;

namespace TalbeNia.Communicator
{
    public class FileAdapter : Adapter
    {
        #region Field
        /// <summary>
        /// Replay stream opened by Open; ReadLine, ReadFile and ProcessBackwardDataOfMovingTime
        /// read through it, and Dispose closes it.
        /// </summary>
        private FileStream _fileReader;
        private DateTime _startTime;
        private DateTime _endTime;
        /// <summary>
        /// MinValue means no line has been sent yet, so ReadFile does not pause before the first
        /// line; afterwards it holds the last sent line's time, or the jump target after a Move.
        /// </summary>
        private DateTime _previousTimeStamp = DateTime.MinValue;
        /// <summary>
        /// Target time set by Move; ReadFile searches the file for it on the worker thread, and the
        /// progress handler compares incoming stamps with it.
        /// </summary>
        private DateTime _movingPoint;
        private String _filePath;
        /// <summary>
        /// Set by Move and cleared by ReadFile once the jump has been handled.
        /// </summary>
        private bool _movingOccurred = false;
        /// <summary>
        /// While false, the progress handler still passes data on but withholds
        /// RecordTimeStampReceived until a line within 100 ms of _movingPoint arrives.
        /// </summary>
        private bool _finishBackwardData = true;
        private long _targetCursur;
        /// <summary>
        /// Used both as the FileStream buffer size in Open and as the length of _buffer.
        /// </summary>
        private static int _bufferSize = 4096;
        private int _replaySpeed;
        /// <summary>
        /// Byte offset at which the next ReadLine starts; ReadLine advances it by every byte it
        /// reads, and a jump replaces it with a searched line start.
        /// </summary>
        private long _filePoint;
        private bool _shortMoved = false;
        private byte[] _buffer;
        /// <summary>
        /// Pause switch: while false, ReadFile polls every 100 ms before reading the next line.
        /// </summary>
        private bool _runState;
        private bool _isNextDate;
        /// <summary>
        /// Chosen once in Initialize by VerifyEncryptFile; when true, ReadLine decrypts each packet
        /// before checking it.
        /// </summary>
        private bool _isEncrypt;        
        #endregion

        #region Property
        /// <summary>
        /// Divisor applied to each time gap between lines, so 2 halves the pauses; 0 makes ReadFile
        /// throw inside its try, which ends the replay.
        /// </summary>
        public int ReplaySpeed
        {
            get { return _replaySpeed; }
            set { _replaySpeed = value; }
        }
        public long FilePoint
        {
            get { return _filePoint; }
            set { _filePoint = value; }
        }
        public DateTime StartTime
        {
            get { return _startTime; }
        }
        public DateTime EndTime
        {
            get { return _endTime; }
        }
        public bool RunState
        {
            get
            {
                return _runState;
            }
            set
            {
                _runState = value;
            }
        }
        public DateTime PrevTime
        {
            get { return _previousTimeStamp; }
            set { _previousTimeStamp = value; }
        }        
        #endregion

        #region Event
        public event EventHandler<DateTimeEventArgs> RecordTimeStampReceived;
        public event EventHandler<BoolEventArgs> ReplayFinished;
        #endregion

        #region Constructor
        public FileAdapter(String filePath, int speed)
        {
            this._filePath = filePath;
            this._fileReader = null;
            // The constructor reads the file three times through Initialize, so the file must
            // exist.
            this._targetCursur = -1;                      
            this._replaySpeed = speed;
            this._filePoint = 0;
            this._buffer = new byte[_bufferSize];
            this._isNextDate = false;

            Initialize(filePath);
        }
        /// <summary>
        /// Order matters: SetEndTime compares its result with _startTime, which SetStartTime must
        /// already have set.
        /// </summary>
        private void Initialize(String filePath)
        {
            this.SetStartTime(filePath);
            this.SetEndTime();
            this._isEncrypt = VerifyEncryptFile(filePath);
        }
        #endregion

        #region Method
        /// <summary>
        /// Runs once for each ReportProgress call; unwraps the packet and its time stamp and hands
        /// the data on through OnDataReceived before handling the time-stamp event.
        /// </summary>
        protected override void _backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            BackgroundWorkerParameter param = (BackgroundWorkerParameter)e.UserState;
            this.OnDataReceived(new BytesReceiveEventArgs(param.Data, param.TimeStamp));

            if (RecordTimeStampReceived != null)
            {
                if(_finishBackwardData)
                    RecordTimeStampReceived(this, new DateTimeEventArgs(param.TimeStamp));
                else
                {
                    // Example: with a target of 10:00:00.000, a line at 09:59:59.950 is 50 ms
                    // away, under the 100 ms limit, so stamps resume from the next line on; this
                    // line's own stamp is not raised.
                    TimeSpan timeInterval = _movingPoint - param.TimeStamp;
                    TimeSpan setTimeInterval = new TimeSpan(0, 0, 0, 0, 100);

                    // 사용자가 입력한 시간과 데이터의 시간 간격이 100m.s 이하일 경우 보여주기 시작
                    if (setTimeInterval.TotalMilliseconds > Math.Abs(timeInterval.TotalMilliseconds))
                        _finishBackwardData = true;
                }
            }
        }
        /// <summary>
        /// Reads and reports lines until ReadFile returns false (end of file or an exception) or
        /// cancellation is asked, then signals the end and closes the adapter from the worker
        /// thread.
        /// </summary>
        protected override void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            while (!_backgroundWorker.CancellationPending && ReadFile()) ;

            if (ReplayFinished != null)
                ReplayFinished(this, new BoolEventArgs(true));

            this.Close();
        }
        /// <summary>
        /// Opens the log for random-access reading while other processes may still read or write
        /// it; on failure it returns false and no worker starts, otherwise replay begins from byte
        /// 0 on the worker.
        /// </summary>
        public override bool Open()
        {
            try
            {
                _fileReader = new FileStream(_filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, _bufferSize, FileOptions.RandomAccess);
            }
            catch (Exception)
            {
                _fileReader = null;
                return false;
            }
            _filePoint = 0;
            _backgroundWorker.RunWorkerAsync();
            return true;
        }
        public override void Close()
        {
            this.Dispose();
        }
        public override void Dispose(bool manage)
        {
            // The _disPosed flag makes repeated Close or Dispose calls do nothing after the first.
            if (this._disPosed == true) return;

            this._disPosed = true;

            if (manage == true)
            {
                // Cancellation is only requested; the worker's loop sees it before its next line.
                this._backgroundWorker.CancelAsync();
                if (_fileReader != null) _fileReader.Dispose();
            }
        }
        /// <summary>
        /// Only records the request; the worker performs the search before its next line, so the
        /// jump is not immediate.
        /// </summary>
        public void Move(DateTime dateTime, bool shortMoved)
        {
            _movingPoint = dateTime;
            _movingOccurred = true;
            _shortMoved = shortMoved;
        }
        /// <summary>
        /// Takes the date from the first StartDateStamp line with a yyyy-mm-dd value, and the time
        /// from the last matching RCV line read up to the point both are known, which is the first
        /// one if the date line comes first; with no file, _startTime is left unchanged.
        /// </summary>
        public void SetStartTime(String fileName)
        {
            if (File.Exists(fileName))
            {
                bool modelFind = false;
                bool startFind = false;

                String textStart = String.Empty;
                String textTime = String.Empty;

                StreamReader streamReader = new StreamReader(fileName);
                streamReader.BaseStream.Seek(0, SeekOrigin.Begin);
                while (!streamReader.EndOfStream)
                {
                    string line = streamReader.ReadLine();

                    if (line.Contains("StartDateStamp"))
                    {
                        string[] lineSplit = line.Split('=');
                        string pattern = @"\d{4}-\d{2}-\d{2}";

                        if (Regex.IsMatch(lineSplit[1], pattern))
                        {
                            modelFind = true;
                            textStart = lineSplit[1];                          
                        }
                    }

                    if (line.Contains("RCV/"))
                    {
                        string[] lineSplit = line.Split('/');
                        string pattern = @"\d{2}:\d{2}:\d{2}.\d{2}";
                        if (Regex.IsMatch(lineSplit[1], pattern))
                        {
                            startFind = true;
                            textTime = lineSplit[1];                            
                        }
                    }

                    if (startFind && modelFind)
                        break;
                }
                streamReader.Close();
                // Lines carry a day count before the clock time, so MakeDateTime expects that
                // day-prefixed form; a value that does not match leaves the start time at
                // default(DateTime).
                _startTime = MakeDateTime(textStart, textTime);
            }
        }
        /// <summary>
        /// Reads the file twice: once from the top for the StartDateStamp date, once from the tail
        /// for the last clock time.
        /// </summary>
        public void SetEndTime()
        {
            string startDate = string.Empty;
            string endTime = string.Empty;
            string textLine = string.Empty;

            using (StreamReader streamReader = new StreamReader(this._filePath))
            {
                streamReader.BaseStream.Seek(0, SeekOrigin.Begin);
                while (!streamReader.EndOfStream)
                {
                    textLine = streamReader.ReadLine();
                    if (textLine.Contains("StartDateStamp"))
                    {
                        string[] lineSplit = textLine.Split('=');
                        string pattern = @"\d{4}-\d{2}-\d{2}";

                        if (Regex.IsMatch(lineSplit[1], pattern))
                        {
                            startDate = lineSplit[1];
                            break;
                        }
                    }
                }
            }

            // Only the last 250 bytes are scanned, so the last line must be short enough to fit;
            // the last complete "RCV/" line found there becomes the end time.
            using (StreamReader streamReader = new StreamReader(this._filePath))
            {
                // 종료파일의 시간을 읽기 위해 파일 맨 끝부분으로 이동하고 해당 줄을 가져온다.
                // 에러 발생가능성 원천차단, 혹시 250byte가 전체 파일사이즈보다 클경우..
                if (streamReader.BaseStream.Length < 250)
                {
                    // For a file shorter than 250 bytes this seeks to offset 0, so the whole file
                    // is scanned.
                    long seekPosition = -(streamReader.BaseStream.Length);
                    streamReader.BaseStream.Seek(seekPosition, SeekOrigin.End);
                }
                else
                {
                    streamReader.BaseStream.Seek(-250, SeekOrigin.End);
                }

                while (!streamReader.EndOfStream)
                {
                    textLine = streamReader.ReadLine();
                    if (textLine.Contains("RCV/"))
                    {
                        string[] lineSplit = textLine.Split('/');
                        string pattern = @"\d{2}:\d{2}:\d{2}.\d{2}";

                        if (Regex.IsMatch(lineSplit[1], pattern))
                        {
                            endTime = lineSplit[1];
                        }
                    }
                }
            }

            this._endTime = this.MakeDateTime(startDate, endTime);

            // A recording that crosses midnight has an end clock earlier than its start, such as
            // start 23:50 and end 00:10; one day is added to the end so the span stays positive.
            if (this._startTime > this._endTime)
            {
                _endTime = _endTime.AddDays(1);
                _isNextDate = true;
            }
        }
        /// <summary>
        /// Returns a byte offset for use as _filePoint; it opens its own stream, so the replay
        /// stream's position is untouched, and any exception is swallowed.
        /// </summary>
        public long SearchTimeInFile(DateTime findTime)
        {
            long position = -1;
            long readCount = 0;
            // The start of the line found; the current point when the search fails.
            long linePosition = _filePoint;
            Debug.WriteLine("SearchTimeInput   :   " + findTime.ToString("o"));
            
            try
            {
                using (FileStream fileStream = new FileStream(_filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1024, FileOptions.RandomAccess))
                {
                    byte[] readDataBuffer = new byte[100];

                    long fileLength = fileStream.Length;
                    string txtResult = string.Empty;
                    // Upper bound of the probe range; lowPosition is the lower bound.
                    long indexPosition = fileLength;           

                    long lowPosition = 0;
                    bool resultFind = false;

                    TimeSpan deferenceReadInputTime = new TimeSpan(0, 0, 0, 0, 500);
                    int logCount = 0;

                    // Binary search over byte offsets, starting at the middle of the file; each
                    // probe reads forward in 100-byte blocks until "RCV" appears within its first
                    // 80 characters. It ends at a line within 500 ms of the target, or at the
                    // nearest line when the range can no longer be halved (a target in a gap
                    // between lines, or before the first or after the last).
                    position = (indexPosition - lowPosition) / 2;
                    // Example: for a 1000-byte file the first probe is at 500; if that line is
                    // earlier than the target the range becomes 500 to 1000 and the next probe is
                    // 750, if later it becomes 0 to 500 and the next probe is 250.
                    while (!resultFind && indexPosition - lowPosition > 1)
                    {
                        readCount = 0;
                        fileStream.Seek(position, SeekOrigin.Begin);
                        
                        // need to move first valid position
                        int readLength;
                        do
                        {
                            readLength = fileStream.Read(readDataBuffer, 0, readDataBuffer.Length);
                            txtResult = Encoding.UTF8.GetString(readDataBuffer, 0, readLength);
                            readCount = txtResult.IndexOf("RCV");
                        } while (readLength > 0 && (readCount == -1 || readCount >= 80));

                        // A probe with no line after it lies beyond the target. A line starts at its
                        // "RCV", counted in the block it was found in, one byte per character.
                        DateTime lineTime = readLength > 0 ? this.GetLineTime(txtResult) : DateTime.MaxValue;
                        if (readLength > 0) linePosition = fileStream.Position - readLength + readCount;

                        // The Milliseconds part of a 500 ms span is 500, so a line within half a
                        // second of the target ends the search.
                        if (Math.Abs((findTime - lineTime).TotalMilliseconds) > Math.Abs(deferenceReadInputTime.Milliseconds))
                        {
                            // differnce great then Milliseconds
                            if (findTime > lineTime)
                            {
                                lowPosition = position;                                
                                // Target is later: the probe becomes the new lower bound and the
                                // next probe moves halfway toward the upper bound.
                                position += ((indexPosition - position) / 2);
                            }
                            else
                            {
                                indexPosition = position;                                
                                // Target is earlier, or the probe found no line: the probe becomes
                                // the upper bound and the next probe moves halfway back toward the
                                // lower bound.
                                position -= ((position - lowPosition) / 2);
                            }
                            logCount++;
                            Debug.WriteLine("Search Time:" + lineTime.ToString("o") + "/ count: " + logCount.ToString());
                        }
                        else
                        {
                            resultFind = true;
                            Debug.WriteLine("Result Time:" + lineTime.ToString("o") + "/ count: " + logCount.ToString());
                        }
                    }
                }                
            }
            catch (Exception)
            {
            }
            return linePosition;
        }
        /// <summary>
        /// Parses the day-prefixed clock time of an RCV line onto _startTime's date:
        /// "RCV/01:00:00:05.25/..." gives the 19 characters "RCV/01:00:00:05.25/", field 1
        /// "01:00:00:05.25", the time 00:00:05.25 on the start date, then one day added. If RCV is
        /// missing or starts past index 80 it returns default(DateTime); fewer than 19 characters
        /// from RCV throws to the caller.
        /// </summary>
        public DateTime GetLineTime(string lineTime)
        {
            DateTime setTime = default(DateTime);
            string[] splitArr = null;
            int indexPosition = 0;
            try
            {
                indexPosition = lineTime.IndexOf("RCV");
                if (indexPosition != -1 && indexPosition <= 80)
                {
                    char[] separator = { '/', '\t', '\r', '\n' };

                    string findInput = lineTime.Substring(indexPosition, 19);
                    splitArr = findInput.Split(separator);

                    string changeDatePoint = splitArr[1];

                    string splitKey = ":";
                    char[] charSeparator = splitKey.ToCharArray();
                    String[] splitTime = changeDatePoint.Split(charSeparator, 2);

                    // The date is written in the current culture's short date format and parsed
                    // back with the same culture.
                    setTime = DateTime.Parse(_startTime.ToString("d") + " " + splitTime[1]);
                    setTime = setTime.AddDays(Convert.ToInt32(splitTime[0]));
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            return setTime;
        }
        /// <summary>
        /// Builds a DateTime from a yyyy-mm-dd date and a time of the form DD:hh:mm:ss.ff, whose
        /// leading DD is a day count added afterwards; "02:13:00:00.50" gives 13:00:00.50 on aDate
        /// plus two days. A value failing either pattern, or failing to parse, gives
        /// default(DateTime).
        /// </summary>
        public DateTime MakeDateTime(String aDate, String aTime)
        {
            String pattern = @"\d{4}-\d{2}-\d{2}";
            string timePattern = @"\d{2}:\d{2}:\d{2}:\d{2}.\d{2}";
            DateTime time = default(DateTime);
            if (!Regex.IsMatch(aDate, pattern) || !Regex.IsMatch(aTime, timePattern)) return time;

            try
            {
                string splitKey = ":";
                char[] charSeparator = splitKey.ToCharArray();
                String[] splitTime = aTime.Split(charSeparator, 2);

                time = DateTime.Parse(aDate + " " + splitTime[1]);
                time = time.AddDays(Convert.ToInt32(splitTime[0]));
            }
            catch (Exception) { }

            return time;
        }
        /// <summary>
        /// Returns the field after the first '=' on the last line containing ModelName=, or an
        /// empty string when there is none.
        /// </summary>
        private String GetModelName(String fileName)
        {
            String returnValue = String.Empty;
            StreamReader streamReader = new StreamReader(fileName);
            string modelKey = "ModelName=";
            string separator = "\r\n/ ";

            char[] charSeparator = separator.ToCharArray();
            String[] splitTime = null;
            while (!streamReader.EndOfStream)
            {
                string line = streamReader.ReadLine();

                if (line.Contains(modelKey))
                {
                    string[] lineSplit = line.Split('=');

                    returnValue = lineSplit[1];
                }
            }
            streamReader.Close();
            return returnValue;
        }
        /// <summary>
        /// A packet counts as valid when, after trimming CR, LF, spaces, tabs and slashes from both
        /// ends, it begins with "32" and ends with "34"; "/320A34\r\n" passes and "330A34" fails.
        /// </summary>
        private bool CheckValidPacket(String packet)
        {
            char[] charSeparator = { '\r', '\n', ' ', '\t', '/' };

            string reg = packet.TrimEnd(charSeparator);
            reg = reg.TrimStart(charSeparator);

            int index2034 = reg.IndexOf("32");
            int index3234 = reg.LastIndexOf("34");

            if (index2034 == 0 && index3234 == (reg.Length - 2))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Handles one step of the replay: waits while paused, applies a pending jump, then reads
        /// and sends the next valid line. Returns false only at end of file or when the step
        /// throws; a line whose packet fails the check is skipped with true, so the loop goes on.
        /// </summary>
        private bool ReadFile()
        {
            String testPacket = String.Empty;
            while (!RunState && !_backgroundWorker.CancellationPending)
            {
                Thread.Sleep(100);
            }
            // 파일 커서가 조작된 경우
            if (_movingOccurred)
            {
                // The jump is handled here on the worker thread before reading, so the next line
                // comes from the found position; a jump asked for meanwhile is taken next.
                _movingOccurred = false;
                _filePoint = SearchTimeInFile(_movingPoint);
                // Pacing restarts from the jump target, so the first line after a jump waits only
                // for its gap from that time.
                _previousTimeStamp = _movingPoint;
            }

            try
            {
                string line = ReadLine();
                if (line == string.Empty)
                {
                    return false;
                }

                DateTime lineTime = GetLineTime(line);
                string[] tempArr = line.Split('/');
                string tempPacket = tempArr[2];
                testPacket = tempPacket;  // for Debug
                if (CheckValidPacket(tempPacket))
                {
                    if (_previousTimeStamp > DateTime.MinValue)
                    {
                        TimeSpan timeInterval = new TimeSpan(0);
                        timeInterval = lineTime - _previousTimeStamp;

                        if (timeInterval.Ticks > 0)
                        {
                            int sleepTimeMilliSecond = Convert.ToInt32(timeInterval.TotalMilliseconds) / _replaySpeed;
                            Thread.Sleep(sleepTimeMilliSecond);
                        }
                    }

                    // The position passed lies just past the line, since ReadLine consumed it byte
                    // by byte.
                    AssignDataToBackgroundWorker(_fileReader.Position, tempPacket, lineTime);
                    _previousTimeStamp = lineTime;
                }
                return true;
            }
            catch (Exception)
            {

                return false;
            }
        }
        /// <summary>
        /// Returns the next RCV line at or after _filePoint as "RCV/time/packet", with the packet
        /// already decrypted for an encrypted file, skipping lines that are not RCV lines or fail
        /// the time or packet checks. Returns an empty string at end of file, which also drops a
        /// final line with no trailing newline.
        /// </summary>
        public string ReadLine()
        {
            // 영역을 만들어 초기화.....
            byte[] buffer = new byte[512];
            byte[] readBytes = new byte[1];
            int bufferLength = 0;
            int readLength = 0;
            char changeDate;
           
            // 처리될 문자열을 구분
            char[] charSeparator = { '\t', ' ', '\0', '\r', '\n' };
            string[] logSplit = null;
            string testResult;

            String logPattern = @"\d{2}:\d{2}:\d{2}.\d{2}";
            // 실제 측정 데이타를 읽어서 처리
            _fileReader.Seek(_filePoint, SeekOrigin.Begin);

            try
            {
                // 파일의 끝에 도달할 때 까지 처리
                while (true)
                {
                    // Zeroes only the bytes the previous line used, so the full 512-byte decode
                    // below sees no leftover text; the trailing zeros are then trimmed as '\0'.
                    for (int i = 0; i < bufferLength; i++)
                    {
                        buffer[i] = 0;
                    }

                    bufferLength = 0;
                    readLength = 0;

                    do
                    {
                        readLength = _fileReader.Read(readBytes, 0, readBytes.Length);
                        _filePoint += readLength;

                        if (readLength == 0)
                        {
                            return string.Empty;
                        }

                        buffer[bufferLength] = readBytes[0];
                        bufferLength++;

                        // Each byte is taken as a character on its own; a line ends at '\n' or
                        // after 511 bytes, so a longer line is handled in pieces.
                        changeDate = Convert.ToChar(readBytes[0]);
                    } while (!(changeDate == '\n' || buffer.Length - 1 <= bufferLength));

                    // 가져온 데이타 중에 읽어들일 문자(ch) 앞부분을 읽어오기
                    string lineText = Encoding.UTF8.GetString(buffer);
                    lineText = lineText.TrimStart(charSeparator);
                    lineText = lineText.TrimEnd(charSeparator);
                    int dataStart = lineText.IndexOf("RCV");

                    //시험데이터 읽기
                    if (dataStart == 0)
                    {
                        string msgSeparator = "/";
                        char[] msgCharSeparator = msgSeparator.ToCharArray();
                        String testValue = String.Empty;
                        String result = string.Empty;
                        // Splitting into at most three fields keeps any '/' inside the packet.
                        logSplit = lineText.Split(msgCharSeparator, 3);
                        try
                        {
                            if (_isEncrypt)
                            {
                                // CryptoAES is given the packet field and a fixed key string; any
                                // exception propagates to the caller, and in ReadFile that ends
                                // the replay.
                                testValue = CryptoAES.Decrypt(logSplit[2], "<encryption-key>");
                            }
                            else
                            {
                                testValue = logSplit[2];
                            }

                            testValue = testValue.TrimStart(charSeparator);
                            testValue = testValue.TrimEnd(charSeparator);
                        }
                        catch (Exception err)
                        { throw err; }

                        // 옳바른 시험메시지만 전송하고 옳바른 시험 메시지인지는 ReadLine상위에서 뷰메소드 or 모델에서 판단함.
                        if (Regex.IsMatch(logSplit[1], logPattern) && CheckValidPacket(testValue))
                        {
                            // The time field is kept as read, while the packet is replaced by its
                            // trimmed form, decrypted when the file is encrypted.
                            testResult = logSplit[0] + "/" + logSplit[1] + "/" + testValue;
                            break;
                        }
                        else //옳바르지 못할경우 다음데이터 디코딩
                        {
                            continue;
                        }
                    }
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            return testResult;
        }
        /// <summary>
        /// Classifies the file by its first line starting with RCV: a third field that passes
        /// CheckValidPacket as it stands means plain text, anything else means encrypted.
        /// </summary>
        private bool VerifyEncryptFile(string fileName)
        {
            StreamReader streamReader = new StreamReader(fileName);
            bool returnValue = false;
            while (true)
            {
                string line = streamReader.ReadLine();
                // A file with no "RCV" line is read as plain.
                if (line == null) break;
                int tempNumber = line.IndexOf("RCV");

                if (tempNumber == 0)
                {
                    string def = "/";
                    char[] defDel = def.ToCharArray();
                    string[] dataSplit = line.Split(defDel, 3);
                    if (CheckValidPacket(dataSplit[2]))
                    {
                        returnValue = false;
                        break;
                    }
                    else
                    {
                        returnValue = true;
                        break;
                    }
                }
            }
            streamReader.Close();

            return returnValue;
        }
        /// <summary>
        /// Packs the packet bytes, file position and time stamp and passes them through
        /// ReportProgress, so the progress handler, not this thread, raises the events.
        /// </summary>
        public void AssignDataToBackgroundWorker(long position, string packet, DateTime timeStamp)
        {
            BackgroundWorkerParameter param = new BackgroundWorkerParameter();
            param.Data = ByteUtility.ConvertToByte(packet);
            param.Position = Convert.ToInt64(position);
            param.TimeStamp = timeStamp;

            _backgroundWorker.ReportProgress(1, param);
        }
        /// <summary>
        /// Sends the lines leading up to a jump: searching from five minutes before moveTime, or
        /// from the start when the jump lies within five minutes of it, it reports every valid line
        /// up to and including the first one at or after moveTime. Example: a start of 10:00 and a
        /// move to 10:12 search from 10:07, while a move to 10:03 searches from 10:00. It reads
        /// through _fileReader, so Open must have succeeded first.
        /// </summary>
        public void ProcessBackwardDataOfMovingTime(DateTime moveTime)
        {
            TimeSpan movingTime = moveTime - _startTime;
            TimeSpan baseTime = new TimeSpan(0, 5, 0);
            DateTime searchStartTime = new DateTime();
            DateTime timeStamp = new DateTime();

            // 이동 시간이 5분 안쪽일 경우 처음부터 보여주기..
            // 그렇지 않을 경우 이동시간-5분 을 검색 시작으로 검색 한다.
            if (movingTime.TotalSeconds > baseTime.TotalSeconds)
            {
                searchStartTime = moveTime - baseTime;
            }
            else
            {
                searchStartTime = _startTime;
            }

            _filePoint = SearchTimeInFile(searchStartTime);

            do
            {
                string line = ReadLine();

                string[] tempArr = line.Split('/');
                string tempPacket = tempArr[2];
                timeStamp = GetLineTime(line);

                if (CheckValidPacket(tempPacket))
                {
                    AssignDataToBackgroundWorker(_fileReader.Position, tempPacket, timeStamp);
                }

            } while (moveTime > timeStamp);
           
        }
        #endregion

        #region Class
        /// <summary>
        /// Carrier passed as UserState from AssignDataToBackgroundWorker to the progress handler.
        /// </summary>
        private struct BackgroundWorkerParameter
        {
            public long Position;
            public byte[] Data;
            public DateTime TimeStamp;
        }
        #endregion

    }
}
