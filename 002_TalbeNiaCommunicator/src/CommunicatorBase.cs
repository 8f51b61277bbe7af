/*
 * Ties an Adapter, a PacketTokenizer and a ProtocolParser into one chain and re-raises the events
 * of each stage with this object as sender, so callers subscribe in one place. Initialize hands
 * _adapter to the tokenizer and the tokenizer to the parser, so a derived constructor sets
 * _adapter first, as SerialCommunicator does. The expected order is Initialize, then Open, then
 * Start or Pause as needed, then Close. Open wires most event handlers only once the adapter has
 * opened. _status holds the run state that Start and Pause test and that derived classes move
 * between Connected and Closed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TalbeNia.Shared;

namespace TalbeNia.Communicator
{
    public abstract class CommunicatorBase
    {
        /// <summary>
        /// Set to null by Close and by a failed Open; Close tests for null, so a later Close with
        /// no adapter does nothing.
        /// </summary>
        protected Adapter _adapter;
        protected PacketTokenizer _tokenizer;
        protected ProtocolParser _parser;
        /// <summary>
        /// The base class sets Undefined in the constructor and in Initialize, and Start and Pause
        /// move it between Start and Pause.
        /// </summary>
        protected CommunicationStatus _status;
        protected UserInfo _userInfo;

        /// <summary>
        /// Kept only on the tokenizer; this class stores no copy of its own.
        /// </summary>
        public ReceivePacketType ReceivePacketType
        {
            get { return this._tokenizer.RcvPacketType; }
            set { this._tokenizer.RcvPacketType = value; }
        }
        public Dictionary<int, string> DeviceRange
        {
            get { return _parser.DeviceRange; }
        }

        public UserInfo UserInfo
        {
            get { return _userInfo; }
            set { _userInfo = value; }
        }

        /// <summary>
        /// RuleEntityReceived is the one parser event wired here rather than in Open, so it is
        /// relayed even when Open is never called or returns false.
        /// </summary>
        public CommunicatorBase()
        {
            _tokenizer = new PacketTokenizer(70);
            _parser = new ProtocolParser();
            _parser.RuleEntityReceived += new EventHandler<RuleEntityEventArgs>(_parser_RuleEntityReceived);
            _status = CommunicationStatus.Undefined;
        }
        /// <summary>
        /// class를 초기화하는 함수
        /// </summary>
        /// <param name="protocolFilePath">프로토콜 파일 경로</param>
        public virtual void Initialize(string protocolFilePath)
        {
            // This builds the chain adapter to tokenizer to parser that the events later travel
            // back along.
            _tokenizer.Initialize(_adapter);
            _parser.Initialize(protocolFilePath, _tokenizer);
            // Leaving the status Undefined means the first Start goes straight to Start without
            // reopening the link.
            _status = CommunicationStatus.Undefined;
        }

        /// <summary>
        /// The handlers are added only after the adapter opens, so a failed open adds no
        /// subscriptions. On failure _adapter is set to null and false is returned. Derived classes
        /// set _status from this result.
        /// </summary>
        public virtual bool Open()
        {
            if (_adapter.Open())
            {
                _tokenizer.PacketReceived += new EventHandler<PacketReceivedEventArgs>(_tokenizer_PacketReceived);
                _tokenizer.ErrorHistoryBackupRun += new EventHandler<BoolEventArgs>(_tokenizer_ErrorHistoryBackupRun);
                _tokenizer.ErrorHistoryPacketReceived += new EventHandler<BytesReceiveEventArgs>(_tokenizer_ErrorHistoryPacketReceived);
                _tokenizer.DuplicateAddrPacketReceived += new EventHandler<PacketReceivedEventArgs>(_tokenizer_DuplicateAddrPacketReceived);
                _parser.EntityReceived += new EventHandler<DataEntityEventArgs>(_parser_EntityReceived);
                _parser.ErrorHistroyPacketParsed += new EventHandler<ParsedEEPROMPacketEventArgs>(_parser_ErrorHistroyPacketParsed);
                _parser.DetectedRefrigerantMode += new EventHandler<RefrigerantFactorEventArgs>(_parser_DetectedRefrigerantMode);
                return true;
            }
            else
            {
                _adapter = null;
                return false;
            }
        }
        /// <summary>
        /// Each relay handler re-raises the inner event with this object as sender and the same
        /// arguments. It raises nothing when no listener is attached.
        /// </summary>
        private void _tokenizer_ErrorHistoryBackupRun(object sender, BoolEventArgs e)
        {
            if (ErrorHistoryBackupRun != null)
            {
                this.ErrorHistoryBackupRun(this, e);
            }
        }
        private void _tokenizer_DuplicateAddrPacketReceived(object sender, PacketReceivedEventArgs e)
        {
            if (DuplicateAddrPacketReceived != null)
            {
                this.DuplicateAddrPacketReceived(this, e);
            }
        }
        private void _parser_DetectedRefrigerantMode(object sender, RefrigerantFactorEventArgs e)
        {
            if (this.DetectedRefrigerantMode != null)
            {
                this.DetectedRefrigerantMode(this, e);
            }
        }
        private void _parser_ErrorHistroyPacketParsed(object sender, ParsedEEPROMPacketEventArgs e)
        {
            if (this.ErrorHistroyPacketParsed != null)
            {
                this.ErrorHistroyPacketParsed(this, e);
            }
        }
        private void _tokenizer_ErrorHistoryPacketReceived(object sender, BytesReceiveEventArgs e)
        {
            if (this.ErrorHistoryPacketReceived != null)
            {
                this.ErrorHistoryPacketReceived(this, e);
            }
        }

        /// <summary>
        /// 통신을 시작하는 함수
        /// </summary>
        public void Start()
        {
            // A second Start while running returns at once. For example, with status NAK and
            // Open() returning false, the status stays NAK, so the next Start tries the open
            // again.
            if (_status == TalbeNia.Shared.CommunicationStatus.Start)
            {
                return;
            }
            else if (_status == TalbeNia.Shared.CommunicationStatus.NAK)
            {
                // After a NAK the link is reopened before resuming; a link that does not open
                // stays as it is.
                if (!this._adapter.Open()) return;
            }
            (_adapter as FileAdapter).RunState = true;
            _status = TalbeNia.Shared.CommunicationStatus.Start;
        }

        /// <summary>
        /// 통신을 일시정지하는 함수
        /// </summary>
        public void Pause()
        {
            // Only a running link is paused; from Undefined, NAK or Connected the call does
            // nothing. A later Start resumes from Pause without reopening, because only NAK leads
            // to a reopen.
            if (_status == TalbeNia.Shared.CommunicationStatus.Start)
            {
                (_adapter as FileAdapter).RunState = false;
                _status = TalbeNia.Shared.CommunicationStatus.Pause;
            }
        }

        /// <summary>
        /// Arms the tokenizer's error-history timeout as each record does, so that a request no
        /// record answers still ends the backup run.
        /// </summary>
        public void ArmErrorHistoryTimer()
        {
            _tokenizer.DisposeTimer();
            _tokenizer.CreateTimer(0, 0, 3);
        }

        /// <summary>
        /// 통신을 중지하는 함수
        /// </summary>
        public virtual void Close()
        {
            // The null check makes a repeated Close, or a Close after a failed Open, do nothing.
            if (_adapter != null)
            {
                // Each -= builds a new delegate, but removal matches the target and method, so the
                // handler added in Open or in the constructor is the one removed.
                this._tokenizer.PacketReceived -= new EventHandler<PacketReceivedEventArgs>(_tokenizer_PacketReceived);
                this._parser.RuleEntityReceived -= new EventHandler<RuleEntityEventArgs>(_parser_RuleEntityReceived);
                this._parser.EntityReceived -= new EventHandler<DataEntityEventArgs>(_parser_EntityReceived);
                this._tokenizer.ErrorHistoryPacketReceived -= new EventHandler<BytesReceiveEventArgs>(_tokenizer_ErrorHistoryPacketReceived);
                this._parser.ErrorHistroyPacketParsed -= new EventHandler<ParsedEEPROMPacketEventArgs>(_parser_ErrorHistroyPacketParsed);
                this._parser.DetectedRefrigerantMode -= new EventHandler<RefrigerantFactorEventArgs>(_parser_DetectedRefrigerantMode);

                // The adapter is closed and then dropped, so Open cannot run again until _adapter
                // is set anew.
                this._adapter.Close();
                this._adapter = null;
            }
        }

        /// <summary>
        /// The public setter changes the state that Start tests. For example, setting NAK makes the
        /// next Start reopen the adapter before it resumes.
        /// </summary>
        public CommunicationStatus Status
        {
            get { return this._status; }
            set { this._status = value; }
        }
        protected void _parser_RuleEntityReceived(object sender, RuleEntityEventArgs e)
        {
            if (this.RuleEntityReceived != null)
            {
                this.RuleEntityReceived(this, e);
            }
        }
        /// <summary>
        /// For a FileCommunicator used by anyone other than UserInfo.Service, an entity whose ID is
        /// a key in any of the parser's SecurityOptionID maps has its Data cleared. Its
        /// SecurityOptionTarget is set from the first map that matches, before listeners see it.
        /// For example, an ID found in the second map takes that map's value and the loop stops
        /// there. A SerialCommunicator is not a FileCommunicator, so it passes entities on
        /// unchanged.
        /// </summary>
        protected void _parser_EntityReceived(object sender, DataEntityEventArgs e)
        {
            if (this is FileCommunicator && _userInfo != UserInfo.Service)
            {
                foreach (var item in this._parser.SecurityOptionID.Values)
                {
                    if (item.ContainsKey(e.DataEntity.ID))
                    {
                        if (this is FileCommunicator)
                        {
                            e.DataEntity.Data = null;
                        }

                        e.DataEntity.SecurityOptionTarget = item[e.DataEntity.ID];
                        break;
                    }
                }
            }

            // Listeners receive the same argument object that was changed above, so they see the
            // cleared Data.
            if (this.EntityReceived != null)
            {
                this.EntityReceived(this, e);
            }
        }

        /// <summary>
        /// 인코딩된 데이타가 수신되었다는 이벤트
        /// </summary>
        public event EventHandler<DataEntityEventArgs> EntityReceived;

        /// <summary>
        /// 원천 패킷(Encoding 되지 않은 상태의 패킷)을 수신되었다는 이벤트
        /// </summary>
        public event EventHandler<PacketReceivedEventArgs> PacketReceived;

        /// <summary>
        /// 프로토콜정의 Rule에 정의된 Tag를 읽었다는 이벤트
        /// </summary>
        public event EventHandler<RuleEntityEventArgs> RuleEntityReceived;

        /// <summary>
        /// 외장기기 주소가 충돌되었을 경우
        /// </summary>
        public event EventHandler<PacketReceivedEventArgs> DuplicateAddrPacketReceived;

        /// <summary>
        /// 데이타가 인풋되었다는 이벤트
        /// </summary>
        protected void _tokenizer_PacketReceived(object sender, PacketReceivedEventArgs e)
        {
            // Raw packets reach callers only through this relay, which Open wires and Close
            // removes.
            if (PacketReceived != null)
            {
                this.PacketReceived(this, e);
            }
        }

        /// <summary>
        /// 에러이력 백업 진행을 알려주는 이벤트
        /// </summary>
        public event EventHandler<BoolEventArgs> ErrorHistoryBackupRun;
        /// <summary>
        /// 에러 이력 Packet을 전달 받았다는 은 이벤트
        /// </summary>
        public event EventHandler<BytesReceiveEventArgs> ErrorHistoryPacketReceived;
        /// <summary>
        /// 에러이력 노드Eeprom에서 수신을 받았다는 이벤트
        /// </summary>
        public event EventHandler<ParsedEEPROMPacketEventArgs> ErrorHistroyPacketParsed;
        /// <summary>
        /// 냉매가 Removal인 지 아닌지 알림
        /// </summary>
        public event EventHandler<RefrigerantFactorEventArgs> DetectedRefrigerantMode;
    }
}
