using System;
using TalbeNia.Communicator;
using TalbeNia.Shared;

namespace TalbeNia.Service
{
    /// <summary>
    /// The one link of the program: a serial communicator while the bus is connected, or a file
    /// communicator while a recording is replayed. Its events are those of the link open at the
    /// time.
    /// </summary>
    public class CommunicationService
    {
        /// <summary>
        /// Baud rate of the monitoring bus.
        /// </summary>
        public const int BusBaudRate = 9600;

        private SerialCommunicator _serialCommunicator;
        private FileCommunicator _fileCommunicator;

        #region Events
        public event EventHandler<PacketReceivedEventArgs> PacketReceived;
        public event EventHandler<DataEntityEventArgs> EntityReceived;
        public event EventHandler<RuleEntityEventArgs> RuleReceived;
        public event EventHandler<BytesReceiveEventArgs> ErrorHistoryPacketReceived;
        public event EventHandler<ParsedEEPROMPacketEventArgs> ErrorHistroyPacketParsed;
        public event EventHandler<BoolEventArgs> ErrorHistoryBackupRun;
        public event EventHandler<RefrigerantFactorEventArgs> DetectedRefrigerantMode;
        public event EventHandler<DateTimeEventArgs> RecordTimeStampReceived;
        public event EventHandler<BoolEventArgs> ReplayFinished;
        /// <summary>
        /// Raised when the serial link opens (true) or closes (false).
        /// </summary>
        public event EventHandler<BoolEventArgs> CanSendCommandChanged;
        #endregion

        #region Properties
        /// <summary>
        /// Connected while the serial link is open, the replay's status while a recording is
        /// replayed, Closed otherwise.
        /// </summary>
        public CommunicationStatus Status
        {
            get
            {
                if (_serialCommunicator != null) return CommunicationStatus.Connected;
                if (_fileCommunicator != null) return _fileCommunicator.Status;
                return CommunicationStatus.Closed;
            }
        }

        /// <summary>
        /// Commands can be sent while the serial link is open.
        /// </summary>
        public bool CanSendCommand
        {
            get { return _serialCommunicator != null; }
        }

        public ReceivePacketType ReceivePacketType
        {
            get { return Communicator != null ? Communicator.ReceivePacketType : ReceivePacketType.General; }
            set { if (Communicator != null) Communicator.ReceivePacketType = value; }
        }

        /// <summary>
        /// The recording being replayed, or null.
        /// </summary>
        internal FileCommunicator FileCommunicator
        {
            get { return _fileCommunicator; }
        }

        private CommunicatorBase Communicator
        {
            get { return _serialCommunicator != null ? (CommunicatorBase)_serialCommunicator : _fileCommunicator; }
        }
        #endregion

        #region Open and close
        /// <summary>
        /// Closes any link, then opens the serial port with the protocol file. The units of the
        /// last link are forgotten first, since the protocol names their categories again.
        /// </summary>
        public bool Open(CommunicationStatus mode, string protocolFilePath, int port, int baudRate)
        {
            Close();
            ServiceManager.ChangeState(ServiceState.Ready);

            SerialCommunicator communicator = new SerialCommunicator(baudRate, port);
            Attach(communicator);
            communicator.Initialize(protocolFilePath);
            if (!communicator.Open())
            {
                return false;
            }

            _serialCommunicator = communicator;
            OnCanSendCommandChanged(true);
            return true;
        }

        /// <summary>
        /// Closes any link, then opens the recording with the protocol file and starts playing it.
        /// </summary>
        public bool OpenReplay(string recordFilePath, string protocolFilePath, UserInfo user)
        {
            Close();
            ServiceManager.ChangeState(ServiceState.Ready);

            FileCommunicator communicator = new FileCommunicator(recordFilePath, 1, user);
            Attach(communicator);
            communicator.ReplayFinished += (sender, e) => Raise(ReplayFinished, e);
            communicator.RecordTimeStampReceived += (sender, e) => Raise(RecordTimeStampReceived, e);
            communicator.Initialize(protocolFilePath);
            if (!communicator.Open())
            {
                return false;
            }

            _fileCommunicator = communicator;
            return true;
        }

        public void Close(CommunicationStatus mode)
        {
            Close();
        }

        /// <summary>
        /// Closes the link that is open, if any.
        /// </summary>
        public void Close()
        {
            if (_serialCommunicator != null)
            {
                _serialCommunicator.Close();
                _serialCommunicator = null;
                OnCanSendCommandChanged(false);
            }
            if (_fileCommunicator != null)
            {
                _fileCommunicator.Close();
                _fileCommunicator = null;
            }
        }
        #endregion

        #region Commands and recording
        /// <summary>
        /// Writes the frame to the serial link.
        /// </summary>
        public void Remocon_PacketSent(object sender, PacketSentEventArgs e)
        {
            if (_serialCommunicator != null)
            {
                _serialCommunicator.SendPacket(e.Packet, e.Packet.Length);
            }
        }

        /// <summary>
        /// Asks the first outdoor unit for its error history (SendPacketType.RequestEEPROMData:
        /// mode F4 from this PC, F1, to C8). The backup run starts before the request goes out, so
        /// the records that answer it are read as error history; the tokenizer's timeout ends it
        /// when none does.
        /// </summary>
        public void SendRequestErrorHistory()
        {
            Raise(ErrorHistoryBackupRun, new BoolEventArgs(true));

            byte[] request = { 0x32, 0xF1, 0xC8, 0xF4, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x34 };
            for (int i = 1; i <= 11; i++) request[12] ^= request[i];
            Remocon_PacketSent(this, new PacketSentEventArgs(request));
            if (_serialCommunicator != null) _serialCommunicator.ArmErrorHistoryTimer();
        }

        public void StartBackupData(BackupInfo info)
        {
            if (_serialCommunicator != null) _serialCommunicator.StartBackup(info);
        }

        public void StopBackupData()
        {
            if (_serialCommunicator != null) _serialCommunicator.StopBackup();
        }
        #endregion

        private void Attach(CommunicatorBase communicator)
        {
            communicator.PacketReceived += (sender, e) => Raise(PacketReceived, e);
            communicator.EntityReceived += (sender, e) => Raise(EntityReceived, e);
            communicator.RuleEntityReceived += (sender, e) => Raise(RuleReceived, e);
            communicator.ErrorHistoryPacketReceived += (sender, e) => Raise(ErrorHistoryPacketReceived, e);
            communicator.ErrorHistroyPacketParsed += (sender, e) => Raise(ErrorHistroyPacketParsed, e);
            communicator.ErrorHistoryBackupRun += (sender, e) => Raise(ErrorHistoryBackupRun, e);
            communicator.DetectedRefrigerantMode += (sender, e) => Raise(DetectedRefrigerantMode, e);
        }

        private void Raise<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnCanSendCommandChanged(bool canSend)
        {
            Raise(CanSendCommandChanged, new BoolEventArgs(canSend));
        }
    }
}
