/*
 * Splits the byte stream from an adapter into packets and raises an event for each kind found.
 * Initialize attaches the tokenizer to one adapter, and each received byte is appended to _buffer.
 * Each ENDMARK byte triggers a parse of what has piled up: a general packet, or, when
 * RcvPacketType is ErrorHistory, one part of an error history. Bytes that never form a packet are
 * flushed as undefined data once a buffer is full. Error-history payloads gather in _eepromBuffer
 * across parts, and a Windows Forms timer tracks the gap between parts.
 */
using System;
using System.Windows.Forms;

using TalbeNia.Shared;

namespace TalbeNia.Communicator
{
    public class PacketTokenizer
    {
        /// <summary>
        /// General packet layout: byte 0 STARTMARK, bytes 1 to 11 content, byte 12 the XOR of bytes
        /// 1 to 11, byte 13 ENDMARK.
        /// </summary>
        private const int PacketLength = 14;
        /// <summary>
        /// Duplicate-address layout: byte 0 STARTMARK, bytes 1 to 4, byte 5 the XOR of bytes 1 to
        /// 4, byte 6 ENDMARK.
        /// </summary>
        private const int PacketLength_DuplicateAddr = 7;
        private const byte STARTMARK = (byte) '2';
        private const byte ENDMARK = (byte) '4';
        /// <summary>
        /// Picks the parser each ENDMARK triggers; Initialize resets it to General, and only
        /// ErrorHistory routes to ProcessEEPROMPacket.
        /// </summary>
        private ReceivePacketType _receivePacketType = ReceivePacketType.General;
        private Adapter _adapter;

        // 來不及丟出去或是先收進來的資料
        private DataBuffer _buffer;

        // ERROR HISTORY專用tempBuffer
        private DataBuffer _eepromBuffer;
        /// <summary>
        /// Armed by the request and after each accepted error-history part; if it fires before the
        /// next part, ErrorHistoryBackupRun is raised.
        /// </summary>
        private Timer _eepromTimer;

        #region events
        public event EventHandler<PacketReceivedEventArgs> PacketReceived;
        public event EventHandler<PacketReceivedEventArgs> DuplicateAddrPacketReceived;
        public event EventHandler<PacketReceivedEventArgs> EntireErrorHistoryPacketReceived;
        public event EventHandler<BytesReceiveEventArgs> ErrorHistoryPacketReceived;
        public event EventHandler<BytesReceiveEventArgs> RawDataReceived;
        public event EventHandler<BytesReceiveEventArgs> UndefinedDataReceived;
        public event EventHandler<BoolEventArgs> ErrorHistoryBackupRun;
        #endregion

        public ReceivePacketType RcvPacketType
        {
            get { return _receivePacketType; }
            set { _receivePacketType = value; }
        }

        public PacketTokenizer(int bufferSize)
        {
            _buffer = new DataBuffer(bufferSize);
            // Error-history payload is gathered here across parts; this fixed 140-byte size bounds
            // it.
            _eepromBuffer = new DataBuffer(140);
        }

        public void Initialize(Adapter adapter)
        {
            _buffer.Clear();
            _eepromBuffer.Clear();
            // A timer left from an earlier session is stopped, and the earlier adapter no longer
            // feeds this tokenizer.
            DisposeTimer();
            if (_adapter != null) _adapter.DataReceived -= _adapter_DataReceived;
            _adapter = adapter;
            _receivePacketType = ReceivePacketType.General;

            // register a function to receive data from adapter
            _adapter.DataReceived += _adapter_DataReceived;
        }

        /// <summary>
        /// Works byte by byte, so one chunk may finish several packets and one packet may span
        /// several chunks; every event raised carries the chunk's time stamp.
        /// </summary>
        private void _adapter_DataReceived(object sender, BytesReceiveEventArgs e)
        {
            byte[] dataReceived = e.Data;

            for (int i = 0; i < dataReceived.Length; i++)
            {
                byte currentDataByte = dataReceived[i];
                _buffer.Write(currentDataByte);

                // ENDMARK can also occur inside a packet body; a parse that finds no valid packet
                // leaves the bytes in place, so the next ENDMARK retries over the longer span.
                if (currentDataByte == ENDMARK)
                {
                    switch (_receivePacketType)
                    {
                        case ReceivePacketType.ErrorHistory:

                            ProcessEEPROMPacket(e.TimeStamp);
                            break;

                        case ReceivePacketType.General:
                        default:

                            ProcessGeneralPacket(e.TimeStamp);
                            break;
                    }
                }
                else
                {
                    // If _buffer is full, but either condition still isn't satisfied.
                    if (_buffer.UsedLength == _buffer.Size)
                    {
                        byte[] undefined =
                                _buffer.Read(_buffer.UsedLength);

                        string xs = ByteUtility.ToString(undefined,
                                undefined.Length, " ");
                        _buffer.Clear();

                        // 沒找到STARTMARK
                        if (UndefinedDataReceived != null)
                        {
                            UndefinedDataReceived(this,
                                    new BytesReceiveEventArgs(undefined,
                                    e.TimeStamp));
                        }
                    }
                    else if (_eepromBuffer.UsedLength == _eepromBuffer.Size)
                    {
                        byte[] undefined = _eepromBuffer.Read(
                                _eepromBuffer.UsedLength);

                        string xs = ByteUtility.ToString(undefined,
                                undefined.Length, " ");
                        _eepromBuffer.Clear();

                        // 沒找到STARTMARK
                        if (UndefinedDataReceived != null)
                        {
                            UndefinedDataReceived(this,
                                    new BytesReceiveEventArgs(undefined,
                                    e.TimeStamp));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks for the latest error-history part ending at the ENDMARK just written: the scan
        /// runs backwards over all held bytes and stops at the first start that passes the
        /// checksum. Example: with 20 bytes held and a start at index 5, bytes 6 to 17 are XORed
        /// and compared with byte 18, and byte 19 is the ENDMARK.
        /// </summary>
        private void ProcessEEPROMPacket(DateTime timeStamp)
        {
            byte[] contents = _buffer.ReadUntilPosition(
                    _buffer.UsedLength);
            int index = _buffer.UsedLength;
            int mark = _buffer.UsedLength;

            // 當開頭是0x32, 0xc8, 0xf5時, 依長達測試ErrorHistory有沒有收到
            while (index-- != 0)
            {
                // The 7-byte minimum keeps index + 3 and the checksum at mark - 2 inside the held
                // bytes; byte index + 2 is not tested.
                if (mark - index >= 7
                        && contents[index] == 50
                        && contents[index + 1] == 200
                        && contents[index + 3] == 245)
                {
                    // checksum calculation
                    byte checksum = 0;
                    int checkIndex;
                    for (checkIndex = index + 1; checkIndex < mark - 2;
                            checkIndex++)
                    {
                        checksum ^= contents[checkIndex];
                    }
                    if (checksum == contents[mark - 2])
                    {
                        // The running timer is stopped only once a valid part is in hand; a
                        // candidate that fails the checksum leaves it armed.
                        DisposeTimer();

                        // begin of packet ~ end of packet
                        byte[] x = _buffer.Read(index,
                                mark - index);

                        // read packet contents
                        for (checkIndex = 7; checkIndex < x.Length - 2;
                                checkIndex++)
                        {
                            _eepromBuffer.Write(x[checkIndex]);
                        }

                        // if last packet is exist
                        if (x[5] == x[6])
                        {
                            if (EntireErrorHistoryPacketReceived != null)
                            {
                                EntireErrorHistoryPacketReceived(
                                    this,
                                    new PacketReceivedEventArgs(
                                        _eepromBuffer.Read(
                                            _eepromBuffer.UsedLength),
                                        timeStamp));
                            }
                            _eepromBuffer.Clear();
                        }

                        // event raise
                        if (ErrorHistoryPacketReceived != null)
                        {
                            ErrorHistoryPacketReceived(
                                this,
                                new BytesReceiveEventArgs(
                                    _buffer.Read(_buffer.UsedLength),
                                    timeStamp));
                        }
                        _buffer.Clear();

                        // next
                        CreateTimer(0, 0, 3);
                        break;
                    }
                }
            }
        }

        #region ProcessPacket Related Methods

        /// <summary>
        /// 處理一般封包
        /// </summary>
        private void ProcessGeneralPacket(DateTime timeStamp)
        {
            // With fewer than 7 bytes neither packet form can be there yet.
            if (_buffer.UsedLength < PacketLength_DuplicateAddr)
            {
                return;
            }

            // Takes the last 14 bytes, or all there are, ending at the ENDMARK just written.
            byte[] packetCandidate =
                        _buffer.ReadUntilPosition(Math.Min(PacketLength, _buffer.UsedLength));

            // A full 14-byte packet is tried first; only if that fails are the last 7 bytes tested
            // as a duplicate-address packet. If both fail, every byte stays buffered for the next
            // ENDMARK.
            if (IsValidGeneralPacket(packetCandidate))
            {
                // Bytes held ahead of the packet (20 held gives 6) are reported as undefined
                // before the packet itself.
                int undefinedNumber =
                        _buffer.UsedLength - PacketLength;
                System.Diagnostics.Debug.Assert(undefinedNumber >= 0);

                // 若有多餘的沒讀，先送到undefined event去
                if (undefinedNumber > 0)
                {
                    byte[] undefined =
                            _buffer.Read(
                                    _buffer.UsedLength - PacketLength);

                    if (UndefinedDataReceived != null)
                    {
                        UndefinedDataReceived(this,
                                new BytesReceiveEventArgs(undefined,
                                    timeStamp));
                    }
                }

                // 送到RawDataReceivedEvent去
                if (RawDataReceived != null)
                {
                    RawDataReceived(this,
                            new BytesReceiveEventArgs(packetCandidate,
                            timeStamp));
                }

                // 送到PacketReceivedEvent去
                if (PacketReceived != null)
                {
                    // PacketReceived gets only the 11 content bytes, while RawDataReceived above
                    // gets all 14 bytes with marks and checksum.
                    byte[] packet =
                            GetPacketContent(packetCandidate);

                    PacketReceived(this,
                            new PacketReceivedEventArgs(packet,
                            timeStamp));
                }
                _buffer.Clear();
            }
            else
            {
                packetCandidate =
                        _buffer.ReadUntilPosition(PacketLength_DuplicateAddr);

                // No undefined event is raised here; bytes held before these 7 are dropped by the
                // clear below.
                if (IsValidDuplicateAddrPacket(packetCandidate))
                {
                    if (DuplicateAddrPacketReceived != null)
                    {
                        DuplicateAddrPacketReceived(this,
                                new PacketReceivedEventArgs(packetCandidate,
                                timeStamp));
                    }

                    if (RawDataReceived != null)
                    {
                        RawDataReceived(this, new BytesReceiveEventArgs(
                            packetCandidate, timeStamp));
                    }
                    _buffer.Clear();
                }
            }
        }

        private void OccurPacketEvent(DateTime timeStamp, byte[] packetCandidate)
        {
            int undefinedNumber =
                    _buffer.UsedLength - PacketLength;
            System.Diagnostics.Debug.Assert(undefinedNumber >= 0);

            // 若有多餘的沒讀，先送到undefined event去
            if (undefinedNumber > 0)
            {
                byte[] undefined =
                        _buffer.Read(
                                _buffer.UsedLength - PacketLength);

                if (UndefinedDataReceived != null)
                {
                    UndefinedDataReceived(this,
                            new BytesReceiveEventArgs(undefined,
                                timeStamp));
                }
            }

            // 送到PacketReceivedEvent去
            if (PacketReceived != null)
            {
                byte[] packet =
                        GetPacketContent(packetCandidate);

                PacketReceived(this,
                        new PacketReceivedEventArgs(packet,
                        timeStamp));
            }

            // 送到RawDataReceivedEvent去
            if (RawDataReceived != null)
            {
                RawDataReceived(this,
                        new BytesReceiveEventArgs(packetCandidate,
                        timeStamp));
            }
            _buffer.Clear();
        }

        /// <summary>
        /// 檢查封包格式(STX,ETX,checksum)
        /// </summary>
        /// <param name="packet">封包內容</param>
        /// <returns>封包內容是否正確</returns>
        private bool IsValidGeneralPacket(byte[] packet)
        {
            // Candidates arrive with 7 to 14 bytes, so index 0 exists; the length test then
            // rejects anything short of 14.
            if (packet[0] != STARTMARK) return false;
            if (packet.Length != PacketLength) return false;
            if (packet[packet.Length - 1] != ENDMARK) return false;

            byte calcChecksum = 0;

            // Example: content bytes 0x01, 0x02, 0x03 followed by eight zeros give 0x01 ^ 0x02 ^
            // 0x03 = 0x00, so byte 12 must be 0x00.
            for (int i = 1; i <= 11; i++)
            {
                calcChecksum ^= packet[i];
            }

            if (calcChecksum != packet[12])
            {
                return false;
            }
            return true;
        }

        private bool IsValidDuplicateAddrPacket(byte[] packet)
        {
            if (packet[0] != STARTMARK) return false;
            if (packet.Length != PacketLength_DuplicateAddr) return false;
            if (packet[packet.Length - 1] != ENDMARK) return false;

            byte calcChecksum = 0;

            for (int i = 1; i <= 4; i++)
            {
                calcChecksum ^= packet[i];
            }

            if (calcChecksum != packet[5])
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 取出封包內容
        /// </summary>
        /// <param name="packet">封包</param>
        /// <returns>封包內容</returns>
        private byte[] GetPacketContent(byte[] packet)
        {
            // Returns bytes 1 to 11, dropping STARTMARK, checksum and ENDMARK.
            byte[] temp = new byte[11];

            for (int i = 0; i < 11; i++)
            {
                temp[i] = packet[i + 1];
            }

            return temp;
        }
        #endregion

        #region Timer Relative Methods
        /// <summary>
        /// The interval is in milliseconds, so (0, 0, 3) gives 3000. A Windows Forms timer raises
        /// Tick through the UI message loop of the thread that created it.
        /// </summary>
        public void CreateTimer(int hour, int minute, int second)
        {
            _eepromTimer = new Timer();

            _eepromTimer.Interval = (hour * 60 * 60 * 1000)
                    + (minute * 60 * 1000) + (second * 1000);
            _eepromTimer.Tick += _eepromTimer_Tick;
            _eepromTimer.Start();
        }

        private void _eepromTimer_Tick(object sender, EventArgs e)
        {
            // Disposed first so each arming fires once; ErrorHistoryBackupRun then always carries
            // false.
            DisposeTimer();

            if (ErrorHistoryBackupRun != null)
            {
                ErrorHistoryBackupRun(this, new BoolEventArgs(false));
            }
        }

        public void DisposeTimer()
        {
            if (_eepromTimer != null)
            {
                // Nulling the field turns later calls into no-ops until CreateTimer arms a new
                // timer.
                _eepromTimer.Dispose();
                _eepromTimer = null;
            }
        }
        #endregion
    }
}
