/*
 * Runs the base pipeline over a serial link and can log traffic to disk. StartBackup creates a
 * SaveRawData and subscribes to the tokenizer's raw and undefined data events, which are saved
 * tagged RCV/ and NOISE/. SendPacket logs a sent packet as SND/ when the adapter reports success.
 * Open and Close map the base result onto Connected and Closed, and StopBackup and Close dispose
 * the writer and set it to null.
 */
using System;
using TalbeNia.Shared;

namespace TalbeNia.Communicator
{
    public class SerialCommunicator : CommunicatorBase
    {
        /// <summary>
        /// Same object as the base _adapter, kept with its own type so SendPacket can call
        /// SerialAdapter.SendPacket without a cast.
        /// </summary>
        private SerialAdapter _serialAdapter;

        /// <summary>
        /// Null whenever no backup is running; each save path checks it before writing.
        /// </summary>
        private SaveRawData _saveRawData;

        /// <summary>
        /// SerialCommunicator 클래스의 인스턴스를 생성하는 함수
        /// </summary>
        /// <param name="baudRate">보드 레이트</param>
        /// <param name="port">포트 번호</param>
        public SerialCommunicator(int baudRate, int port)
        {
            _serialAdapter = new SerialAdapter(baudRate,port);
            _adapter = _serialAdapter;

            _saveRawData = null;
        }

        /// <summary>
        /// class를 초기화하는 함수
        /// </summary>
        /// <param name="protocolFilePath">프로토콜 파일 경로</param>
        public override void Initialize(string protocolFilePath)
        {
            base.Initialize(protocolFilePath);
        }

        public override bool Open()
        {
            if (base.Open())
            {
                // The status shows only whether the adapter opened; the base Open has already
                // wired the handlers.
                _status = CommunicationStatus.Connected;
                return true;
            }
            else
            {
                _status = CommunicationStatus.Closed;
                return false;
            }
        }

        public override void Close()
        {
            this._status = CommunicationStatus.Closed;

            // The backup handlers stay on the tokenizer, but with _saveRawData null they write
            // nothing.
            if (this._saveRawData != null)
            {
                this._saveRawData.Dispose();
                this._saveRawData = null;
            }

            base.Close();
        }

        /// <summary>
        /// A backup already running is stopped first, so its writer is closed and the handlers
        /// are subscribed once.
        /// </summary>
        public void StartBackup(BackupInfo info)
        {
            StopBackup();
            this._saveRawData = new SaveRawData(info);
            this._saveRawData.Initialize();
            
            // Subscribing after Initialize means no packet reaches SavePacket before the first
            // file is open.
            this._tokenizer.UndefinedDataReceived += new EventHandler<BytesReceiveEventArgs>(_tokenizer_UndefinedDataReceived);
            this._tokenizer.RawDataReceived +=new EventHandler<BytesReceiveEventArgs>(_tokenizer_RawDataReceived);
        }

        public void StopBackup()
        {
            // Removing a handler that was never added does nothing, so StopBackup can be called
            // before any StartBackup.
            this._tokenizer.UndefinedDataReceived -= new EventHandler<BytesReceiveEventArgs>(_tokenizer_UndefinedDataReceived);
            this._tokenizer.RawDataReceived -= new EventHandler<BytesReceiveEventArgs>(_tokenizer_RawDataReceived);

            if (this._saveRawData != null)
            {
                this._saveRawData.Dispose();
                this._saveRawData = null;
            }
        }

        /// <summary>
        /// 수신시 유효하고 정상적인 패킷을 가로채서 저장하는 이벤트
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">가로챈 바이트 배열의 모든 정보 </param>
        public void _tokenizer_RawDataReceived(object sender, BytesReceiveEventArgs e)
        {
            if (this._saveRawData != null)
            {
                this._saveRawData.SavePacket("RCV/", e);
            }
        }

        public void _tokenizer_UndefinedDataReceived(object sender, BytesReceiveEventArgs e)
        {
            if (this._saveRawData != null)
            {
                this._saveRawData.SavePacket("NOISE/",e);
            }
        }

        /// <summary>
        /// The packet is logged only after the adapter reports success, stamped with the current
        /// time; a failed send is not recorded and returns false.
        /// </summary>
        public bool SendPacket(byte[] data, int length)
        {
            if (this._serialAdapter.SendPacket(data, length))
            {
                if (this._saveRawData != null)
                {
                    this._saveRawData.SavePacket("SND/", new BytesReceiveEventArgs(data, DateTime.Now));
                }

                return true;
            }
            else
                return false;
        }
    }

}
