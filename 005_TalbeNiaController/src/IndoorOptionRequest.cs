using System;
using System.Timers;
using TalbeNia.Shared;

namespace TalbeNia.Controller
{
    /// <summary>
    /// One request to an indoor unit of the option writer, and the one timer that tells when its
    /// reply is late.
    /// </summary>
    public class IndoorOptionRequest
    {
        /// <summary>
        /// The PC's address on the bus.
        /// </summary>
        private const byte OwnAddress = 0xF1;

        private static Timer _timeoutTimer;

        private int _destAddress;
        private IndoorOptionModeType _mode;
        private IndoorOptionOperation _operation;
        private IndoorOptionType _optionType;
        private IndoorOptionTask _task;
        private byte[] _optionData;
        private int _priority;
        private int _remainingRetry = 2;
        private bool _mustWriteCycleOption;
        private bool _mustWriteProductOption;
        private bool _mustWriteInstallationOption;

        /// <summary>
        /// Raised every second from StartTimeoutTimer until StopTimeoutTimer.
        /// </summary>
        public static event EventHandler TimeOutRaised;

        public IndoorOptionRequest(int destAddress, IndoorOptionModeType mode, IndoorOptionOperation operation, IndoorOptionType optionType, IndoorOptionTask task)
        {
            _destAddress = destAddress;
            _mode = mode;
            _operation = operation;
            _optionType = optionType;
            _task = task;
        }

        #region Properties
        public int DestAddress
        {
            get { return _destAddress; }
        }

        public IndoorOptionModeType Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        public IndoorOptionOperation Operation
        {
            get { return _operation; }
            set { _operation = value; }
        }

        public IndoorOptionType OptionType
        {
            get { return _optionType; }
            set { _optionType = value; }
        }

        public IndoorOptionTask Task
        {
            get { return _task; }
        }

        /// <summary>
        /// The five code bytes a write sends.
        /// </summary>
        public byte[] OptionData
        {
            get { return _optionData; }
            set { _optionData = value; }
        }

        /// <summary>
        /// A higher priority is sent first.
        /// </summary>
        public int Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }

        /// <summary>
        /// How many more times the request is sent again when its reply is late.
        /// </summary>
        public int RemainingRetry
        {
            get { return _remainingRetry; }
            set { _remainingRetry = value; }
        }

        public bool MustWriteCycleOption
        {
            get { return _mustWriteCycleOption; }
            set { _mustWriteCycleOption = value; }
        }

        public bool MustWriteProductOption
        {
            get { return _mustWriteProductOption; }
            set { _mustWriteProductOption = value; }
        }

        public bool MustWriteWriteInstallationOption
        {
            get { return _mustWriteInstallationOption; }
            set { _mustWriteInstallationOption = value; }
        }
        #endregion

        /// <summary>
        /// The frame: 32 F1 unit MODE operation group code0..code4 00 CRC 34, where MODE is 0A for
        /// the entry, 08 for the general part and 09 for the extend part; the code bytes are sent
        /// only by a write.
        /// </summary>
        public byte[] GeneratePacket()
        {
            byte[] packet = new byte[14];
            packet[0] = 0x32;
            packet[1] = OwnAddress;
            packet[2] = (byte)_destAddress;
            packet[3] = _mode == IndoorOptionModeType.SendGeneral ? (byte)0x08 : _mode == IndoorOptionModeType.SendExtend ? (byte)0x09 : (byte)0x0A;
            packet[4] = (byte)_operation;
            packet[5] = (byte)_optionType;
            if (_operation == IndoorOptionOperation.Write && _optionData != null)
            {
                Array.Copy(_optionData, 0, packet, 6, Math.Min(_optionData.Length, 5));
            }
            packet[12] = CalculateCRC(packet);
            packet[13] = 0x34;
            return packet;
        }

        /// <summary>
        /// XOR of the content bytes 1 to 11, as in every frame of the bus.
        /// </summary>
        public static byte CalculateCRC(byte[] packet)
        {
            byte crc = 0;
            for (int i = 1; i <= 11; i++)
            {
                crc ^= packet[i];
            }
            return crc;
        }

        public static void StartTimeoutTimer()
        {
            _timeoutTimer = new Timer(1000);
            _timeoutTimer.Elapsed += (sender, e) =>
            {
                if (TimeOutRaised != null) TimeOutRaised(null, EventArgs.Empty);
            };
            _timeoutTimer.Start();
        }

        public static void StopTimeoutTimer()
        {
            if (_timeoutTimer != null)
            {
                _timeoutTimer.Dispose();
                _timeoutTimer = null;
            }
        }
    }
}
