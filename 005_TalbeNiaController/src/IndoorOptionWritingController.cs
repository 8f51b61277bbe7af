/*
 * Drives a modal dialog that finds indoor units on a serial link, reads their cycle, product and
 * installation option codes, and writes new codes to the units the user ticks. Each entity from
 * the communication service registers a unit and queues a read, and the Execute button queues
 * writes built from the dialog's text boxes. A background loop takes a queued request while none
 * is in flight, resets the packet state machine and sends the first packet. After that, each
 * matching reply is fed to the state machine: its current state decides what to store and its next
 * state decides which packet goes out next on the same request object. A shared timeout resends
 * the request in flight and, once the retries are spent, marks the unit failed or incompatible and
 * frees the slot. Unit states live in one dictionary keyed by address and reach the list view
 * through UpdateUI, which the worker's ProgressChanged event calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using TalbeNia.Service;
using TalbeNia.Shared;
using TalbeNia.View;
using Mode = TalbeNia.Shared.IndoorOptionModeType;
using Operation = TalbeNia.Controller.IndoorOptionOperation;

namespace TalbeNia.Controller
{
    /// <summary>
    /// The worker starts a request only while the queue's ItemOnRequest is null, and the reply and
    /// timeout handlers all act on that ItemOnRequest, so requests are worked through one after
    /// another and share one state machine and one timer.
    /// </summary>
    public class IndoorOptionWritingController
    {
        #region Constant

        // 시리얼 통신 속도
        private const int baudRate = 9600;
        /// <summary>
        /// Switch for every Debug.WriteLineIf(Print, ...) trace in this class; while it is false
        /// none of those lines are written.
        /// </summary>
        private const Boolean Print = false;

        #endregion

        #region Fields

        // 스레드 백그라운드 워커를 종료하기 위함.
        private Boolean _isDisposing;

        // 읽기 쓰기를 수행하는데 가장중요한 쓰레드.
        private BackgroundWorker _queueProcessThread;

        // 읽기, 쓰기, 리셋에 대한 요청 객체들이 들어있는 큐
        private RequestQueue _queue;

        // 옵션 읽기, 쓰기, 리셋을 수행하기 위한 상태 머신
        private IndoorOptionPacketStateMachine _packetStateMachine;

        // 옵션 리딩한 결과 객체를 담고있는 
        private Dictionary<Int32, SelectedIndoor> _foundIndoorUnits;

        // Writing용 UI
        private IndoorOptionWritingView _uiView;

        // OnLine 에서 쓰이는 패킷을 발사하기 위한 이벤트
        public event EventHandler<PacketSentEventArgs> SendQueuePushed;

        // INDOOR 옵션 Code 타입 리스트 (쓰기 데이터 생성을 위함)
        private List<IndoorOptionCode> _indoorOptionCodeList;

        // 쓰기용 인도어 옵션 코드의 객체 (IndoorOptionWritingView 의 textBox 에서 입력받음)
        private IndoorOptionCode _cycleOptionCode;
        /// <summary>
        /// Like the cycle code above it, this object is shared by every queued write: Execute
        /// copies the text boxes into it, and DoNextOperation reads its GeneralData and ExtendData
        /// only when the matching write step is sent.
        /// </summary>
        private IndoorOptionCode _installationOptionCode;
        /// <summary>
        /// Third shared write code; its data goes out in the WriteProductGeneral and
        /// WriteProductExtend steps.
        /// </summary>
        private IndoorOptionCode _productOptionCode;

        #endregion

        #region Function

        /// <summary>
        /// The link, view, timeout and worker are all wired here, and the worker starts polling
        /// before ShowDialog opens the line; nothing is sent until an entity or an Execute click
        /// puts a request in the queue.
        /// </summary>
        public IndoorOptionWritingController()
        {
            _isDisposing = false;

            // 인도어 유닛이 선택됨.
            _foundIndoorUnits = new Dictionary<Int32, SelectedIndoor>();

            _packetStateMachine = new IndoorOptionPacketStateMachine();
            // Replies and unit entities from the shared communication service both arrive through
            // these two handlers; the FormClosing handler removes them again so a closed writer
            // ignores later traffic.
            ServiceManager.CommunicationService.PacketReceived += _communicationService_PacketReceived;
            ServiceManager.CommunicationService.EntityReceived += _communicationService_EntityReceived;
            // SendRequest and SendResetPacket hand every outgoing packet to the service through
            // this event, so this subscription is what makes a send reach the line.
            SendQueuePushed += ServiceManager.CommunicationService.Remocon_PacketSent;

            _uiView = new IndoorOptionWritingView(ServiceManager.ConfigService.USER);
            _uiView.OptionCodeWriting += _uiView_OptionCodeWriting;
            // Closing the view, whether by the user or through ShowDialog's failure path, runs the
            // teardown that stops the worker loop and closes the line.
            _uiView.FormClosing += _indoorOptionWritingView_FormClosing;

            _queue = new RequestQueue();

            // One code object per option type, filled from the text boxes on Execute and read when
            // write packets are built.
            _cycleOptionCode = new IndoorOptionCode(IndoorOptionType.Cycle);
            _installationOptionCode = new IndoorOptionCode(IndoorOptionType.Installation);
            _productOptionCode = new IndoorOptionCode(IndoorOptionType.Product);

            _indoorOptionCodeList = new List<IndoorOptionCode>();
            _indoorOptionCodeList.Add(_cycleOptionCode);
            _indoorOptionCodeList.Add(_installationOptionCode);
            _indoorOptionCodeList.Add(_productOptionCode);


            _queueProcessThread = new BackgroundWorker();
            _queueProcessThread.DoWork += TaskQueueProcessProc;
            _queueProcessThread.ProgressChanged += _queueProcessThread_ProgressChanged;
            // ReportProgress throws InvalidOperationException unless this is true, and
            // ReportProgress is the only route by which the loop and the handlers reach UpdateUI
            // and the waiting states.
            _queueProcessThread.WorkerReportsProgress = true;
            // The loop runs until _isDisposing is set; BackgroundWorker raises ProgressChanged
            // through the SynchronizationContext current at this call, so list view updates land
            // on the constructing thread when that thread has one.
            _queueProcessThread.RunWorkerAsync();

            // A static event shared by all requests, so one timer covers whichever request is in
            // flight; the handler is removed on close so a later tick does not reach this
            // controller.
            IndoorOptionRequest.TimeOutRaised += IndoorOptionRequest_TimeOutRaised;
        }

        /// <summary>
        /// A unit is registered the first time its address is seen, with a dictionary entry and a
        /// list row, and an Entry read is queued on every call; a repeat call for a known address
        /// adds no row but still queues another read.
        /// </summary>
        private void ReadIndoorUnitOption(DataEntity entity)
        {
            // 옵션 리딩의 첫 단계는 엔트리
            // 엔트리의 데이터필드 -> sp 200은 실내기 전체로 broadCast, 다른 데이터는 실내기로 부터 온 데이터.

            byte senderAddress = Convert.ToByte(entity.SenderAddress);

            // The byte widens to the Int32 key, so SenderAddress 0x05 is stored and found under
            // key 5.
            if (!this._foundIndoorUnits.ContainsKey(senderAddress))
            {
                SelectedIndoor newIndoor = new SelectedIndoor(senderAddress);
                this._foundIndoorUnits.Add(entity.SenderAddress, newIndoor);
                AddListViewItem(entity);
            }

            // A read always starts at the Entry step with no option type; the state machine then
            // walks it through the option reads by way of DoNextOperation, on this same request
            // object.
            IndoorOptionRequest request = new IndoorOptionRequest( //
                                                                  entity.SenderAddress, // 보내는 사람 주소
                                                                  Mode.Entry, // 엔트리이므로 Entry
                                                                  Operation.ReadOrNA, // 옵션 읽기
                                                                  IndoorOptionType.None, // 옵션 읽기이므로 None
                                                                  IndoorOptionTask.Read); // 내가 conuter 하려는 작업은 옵션 Read
            // Reads queued here use priority 2, a write from Execute uses 3 and a read requeued
            // after a timeout uses 1; RequestQueue decides how these values order the queue.
            request.Priority = 2;

            this._queue.Enqueue(request);
        }

        /// <summary>
        /// Blocks until the view closes; the view is disposed on both paths, after which it cannot
        /// be shown again.
        /// </summary>
        public void ShowDialog()
        {
            String script = Application.StartupPath + "\\Projects\\RuleScript\\IndoorOption\\IndoorOptionWriting.ptc";

            // Only a successful Open shows the view; by the time ShowDialog returns, the
            // FormClosing handler has already closed the line.
            if (ServiceManager.CommunicationService.Open(CommunicationStatus.OnLine, script, ServiceManager.ConfigService.SelectedPort, baudRate))
            {
                _uiView.ShowDialog();
            }
            else
            {
                _uiView.ShowWarningMessageBox(LocalText.GetInstance().GetAppText("MenuAddOn_Tools_IndoorOptionWriter"), LocalText.GetInstance().GetAppText("DlgIndoorOption_CheckCommSetting"));
                // A writer that could not open stops as a closed one does, so it sends nothing on
                // a later link.
                _indoorOptionWritingView_FormClosing(_uiView, null);
            }
            _uiView.Dispose();
        }

        /// <summary>
        /// Each known unit's row is repainted from its IsIncompatible flag and State. The flag is
        /// tested first, so an incompatible unit stays gray and unchecked whatever its state. A
        /// state with no branch here, such as Read_Failed, leaves the row as it was.
        /// </summary>
        private void UpdateUI()
        {
            // Writing is turned back on only when no write request remains queued; the Wait_Write
            // branch below also turns it off, so a unit that is still being written keeps it off.
            this._uiView.IsWritable = !this._queue.HasWriteRequest;
            String index;
            foreach (SelectedIndoor indoor in this._foundIndoorUnits.Values)
            {
                // Rows are looked up by a two-digit key, so address 5 gives "05", the same text
                // AddListViewItem formats; the row must already exist under that key.
                index = string.Format("{0:D2}", indoor.Addr);

                // DB에 등록되지 않은 기종
                if (indoor.IsIncompatible)
                {
                    // Gray rows are unchecked, so Execute, which takes only checked rows, queues
                    // no write for them.
                    this._uiView._uiListView.Items[index].Checked = false;

                    this._uiView._uiListView.Items[index].Tag = "Uncheck";

                    this._uiView._uiListView.Items[index].SubItems[0].ForeColor = Color.Gray; // Address
                    this._uiView._uiListView.Items[index].SubItems[1].ForeColor = Color.Gray; // Product ID
                    this._uiView._uiListView.Items[index].SubItems[2].ForeColor = Color.Gray; // Product Option Code
                    this._uiView._uiListView.Items[index].SubItems[3].ForeColor = Color.Gray; // Installation Option Code
                    this._uiView._uiListView.Items[index].SubItems[2].Text = LocalText.GetInstance().GetAppText("DlgIndoorOption_NotSupportMsg1");
                    this._uiView._uiListView.Items[index].SubItems[3].Text = LocalText.GetInstance().GetAppText("DlgIndoorOption_NotSupportMsg2");

                    // The cycle column is optional in the view, so here and in every branch below
                    // it is touched only when a column keyed CycleCode exists.
                    if (this._uiView._uiListView.Columns.ContainsKey("CycleCode"))
                    {
                        this._uiView._uiListView.Items[index].SubItems["CycleCode"].ForeColor = Color.Gray;
                        this._uiView._uiListView.Items[index].SubItems["CycleCode"].Text = "";
                    }
                }
                else if (indoor.State == TaskState.Wait_Read)
                {
                    // Being checked, this row is picked up by an Execute click even before its
                    // read has finished.
                    this._uiView._uiListView.Items[index].Checked = true;
                    this._uiView._uiListView.Items[index].Tag = "";

                    this._uiView._uiListView.Items[index].SubItems[0].ForeColor = Color.Black;
                    this._uiView._uiListView.Items[index].SubItems[1].ForeColor = Color.Black;
                    this._uiView._uiListView.Items[index].SubItems[2].ForeColor = Color.Black;
                    this._uiView._uiListView.Items[index].SubItems[3].ForeColor = Color.Black;
                    this._uiView._uiListView.Items[index].SubItems[2].Text = LocalText.GetInstance().GetAppText("DlgIndoorOption_ReadingOptionWait");
                    this._uiView._uiListView.Items[index].SubItems[3].Text = LocalText.GetInstance().GetAppText("DlgIndoorOption_ReadingOptionWait");

                    if (this._uiView._uiListView.Columns.ContainsKey("CycleCode"))
                    {
                        this._uiView._uiListView.Items[index].SubItems["CycleCode"].ForeColor = Color.Black;
                        this._uiView._uiListView.Items[index].SubItems["CycleCode"].Text = LocalText.GetInstance().GetAppText("DlgIndoorOption_ReadingOptionWait");
                    }
                }
               
                else if (indoor.State == TaskState.Wait_Write)
                {
                    // Unchecking the row keeps Execute from queuing a second write for a unit
                    // whose write is still waiting or running.
                    this._uiView._uiListView.Items[index].Checked = false;
                    this._uiView._uiListView.Items[index].Tag = "Uncheck";

                    this._uiView._uiListView.Items[index].SubItems[0].ForeColor = Color.Gray;
                    this._uiView._uiListView.Items[index].SubItems[1].ForeColor = Color.Gray;
                    this._uiView._uiListView.Items[index].SubItems[2].ForeColor = Color.Gray;
                    this._uiView._uiListView.Items[index].SubItems[3].ForeColor = Color.Gray;
                    this._uiView._uiListView.Items[index].SubItems[2].Text = LocalText.GetInstance().GetAppText("DlgIndoorOption_WriteOptionWait");
                    this._uiView._uiListView.Items[index].SubItems[3].Text = LocalText.GetInstance().GetAppText("DlgIndoorOption_WriteOptionWait");

                    this._uiView.IsWritable = false;

                    if (this._uiView._uiListView.Columns.ContainsKey("CycleCode"))
                    {
                        this._uiView._uiListView.Items[index].SubItems["CycleCode"].ForeColor = Color.Gray;
                        this._uiView._uiListView.Items[index].SubItems["CycleCode"].Text = LocalText.GetInstance().GetAppText("DlgIndoorOption_WriteOptionWait");
                    }
                }
                else if (indoor.State == TaskState.Write_Finished)
                {
                    // After a finished or failed write the row is checked again; the next entity
                    // from that unit also queues a fresh read, which replaces these messages with
                    // the codes read back.
                    this._uiView._uiListView.Items[index].Checked = true;
                    this._uiView._uiListView.Items[index].Tag = "";

                    this._uiView._uiListView.Items[index].SubItems[0].ForeColor = Color.Black;
                    this._uiView._uiListView.Items[index].SubItems[1].ForeColor = Color.Black;
                    this._uiView._uiListView.Items[index].SubItems[2].ForeColor = Color.Black;
                    this._uiView._uiListView.Items[index].SubItems[3].ForeColor = Color.Black;
                    this._uiView._uiListView.Items[index].SubItems[2].Text = LocalText.GetInstance().GetAppText("DlgIndoorOption_WriteFinishMsg1");
                    this._uiView._uiListView.Items[index].SubItems[3].Text = LocalText.GetInstance().GetAppText("DlgIndoorOption_WriteFinishMsg2");

                    if (this._uiView._uiListView.Columns.ContainsKey("CycleCode"))
                    {
                        this._uiView._uiListView.Items[index].SubItems["CycleCode"].ForeColor = Color.Black;
                        this._uiView._uiListView.Items[index].SubItems["CycleCode"].Text = "";
                    }
                }
                else if (indoor.State == TaskState.Write_Failed)
                {
                    this._uiView._uiListView.Items[index].Checked = true;
                    this._uiView._uiListView.Items[index].Tag = "";

                    this._uiView._uiListView.Items[index].SubItems[0].ForeColor = Color.Black;
                    this._uiView._uiListView.Items[index].SubItems[1].ForeColor = Color.Black;
                    this._uiView._uiListView.Items[index].SubItems[2].ForeColor = Color.Black;
                    this._uiView._uiListView.Items[index].SubItems[3].ForeColor = Color.Black;
                    this._uiView._uiListView.Items[index].SubItems[2].Text = LocalText.GetInstance().GetAppText("DlgIndoorOption_WriteFailed");
                    this._uiView._uiListView.Items[index].SubItems[3].Text = LocalText.GetInstance().GetAppText("DlgIndoorOption_WriteFailed");

                    if (this._uiView._uiListView.Columns.ContainsKey("CycleCode"))
                    {
                        this._uiView._uiListView.Items[index].SubItems["CycleCode"].ForeColor = Color.Black;
                        this._uiView._uiListView.Items[index].SubItems["CycleCode"].Text = "";
                    }
                }
                else if (indoor.State == TaskState.Read_Finished) //읽기 완료
                {
                    // Read_Finished leaves the checkbox as it is and shows the codes stored by
                    // DoCurrentOperation, product in column 2 and installation in column 3.
                    this._uiView._uiListView.Items[index].Tag = "";

                    this._uiView._uiListView.Items[index].SubItems[0].ForeColor = Color.Black;
                    this._uiView._uiListView.Items[index].SubItems[1].ForeColor = Color.Black;
                    this._uiView._uiListView.Items[index].SubItems[2].ForeColor = Color.Black;
                    this._uiView._uiListView.Items[index].SubItems[3].ForeColor = Color.Black;
                    this._uiView._uiListView.Items[index].SubItems[2].Text = indoor.ProductOptionCode;
                    this._uiView._uiListView.Items[index].SubItems[3].Text = indoor.InstallationOptionCode;

                    if (this._uiView._uiListView.Columns.ContainsKey("CycleCode"))
                    {
                        this._uiView._uiListView.Items[index].SubItems["CycleCode"].ForeColor = Color.Black;
                        this._uiView._uiListView.Items[index].SubItems["CycleCode"].Text = indoor.CycleOptionCode;
                    }
                }
            }
        }

        /// <summary>
        /// Only the first packet of each request is sent from this worker loop; every later packet,
        /// retry and completion is handled in the reply and timeout handlers.
        /// </summary>
        private void TaskQueueProcessProc(Object sender, DoWorkEventArgs e)
        {
            Debug.WriteLineIf(Print, "TaskQueueProcessProc Started");

            // The flag is checked once per pass, so closing the view ends the loop within about
            // one 100 ms sleep.
            while (this._isDisposing != true)
            {
                Thread.Sleep(100);

                if (this._queue.ItemOnRequest == null && this._queue.Count > 0)
                {
                    IndoorOptionRequest request = this._queue.Dequeue();
                    // Passing the request makes ProgressChanged mark its unit Wait_Read or
                    // Wait_Write before the list is refreshed.
                    _queueProcessThread.ReportProgress(1, request);

                    Debug.Assert(request is IndoorOptionRequest);

                    // The machine is reset before the first packet so the new request is not
                    // matched against states left by the previous conversation.
                    this._packetStateMachine.Reset();
                    this.SendRequest(request);
                }
            }

            Debug.WriteLineIf(Print, "TaskQueueProcessProc Finished");
        }

        /// <summary>
        /// Used for the first packet of a request and for every follow-on step and retry; each call
        /// restarts the shared timeout, so it always counts from the latest send.
        /// </summary>
        private void SendRequest(IndoorOptionRequest request)
        {
            Boolean debugStackTrace = false;

            Debug.WriteLineIf(debugStackTrace, "요청 발사 : " + request.Mode + request.Operation + request.OptionType + request.RemainingRetry);
            IndoorOptionRequest.StopTimeoutTimer();
            IndoorOptionRequest.StartTimeoutTimer();

            // Set before the packet leaves so that a reply arriving at once is matched against
            // this request.
            this._packetStateMachine.Request = request; // 요청 발사 직전에 바꾼다
            // The packet is built from the request as it stands now, after DoNextOperation has set
            // its fields for this step.
            this.SendQueuePushed.Invoke(this, new PacketSentEventArgs(request.GeneratePacket()));
        }

        /// <summary>
        /// Adds the row for a newly seen unit: a two-digit address key (7 gives "07"), the product
        /// ID and the entity's data as text.
        /// </summary>
        private void AddListViewItem(DataEntity entity)
        {
            string addr;
            addr = string.Format("{0:D2}", entity.SenderAddress);
            string productID = entity.ID;
            string cycleOption = entity.Data.ToString();

            this._uiView.AddListViewItem(addr, productID, entity.Data.ToString());
        }

        private void UpdateListViewItem(DataEntity entity)
        {
            this._uiView.UpdateListViewItem(entity);
        }

        /// <summary>
        /// Sends a fixed reset frame to one unit after its write completes; it goes straight to the
        /// event and touches neither the timeout nor the state machine, so no reply is awaited.
        /// </summary>
        private void SendResetPacket(byte rcvAddr)
        {
            byte[] packetReset = new byte[] {0x32, 0xEE, 0x00, 0xDF, 0xAA, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x34};
            // Byte 2 carries the receiving unit's address, for example 0x05 for unit 5.
            packetReset[2] = rcvAddr; //받는사람
            // The CRC is computed after the address is placed, so byte 12 reflects the address
            // actually sent.
            packetReset[12] = IndoorOptionRequest.CalculateCRC(packetReset);

            if (this.SendQueuePushed != null)
            {
                this.SendQueuePushed.Invoke(this, new PacketSentEventArgs(packetReset));
            }
        }

        /// <summary>
        /// STATE_MACHINE의 STATE에 따른 EXECUTE
        /// </summary>
        /// <param name="indoorOptionState"></param>
        private void DoCurrentOperation(IndoorOptionState indoorOptionState, PacketReceivedEventArgs e)
        {
            Debug.WriteLineIf(Print, "CurrentState :  " + indoorOptionState);
            //엔트리의 응답을 받음
            IndoorOptionRequest.StopTimeoutTimer();
            // Each accepted reply restores the retry budget to 2, so every step of a conversation
            // gets three attempts: its own send plus two resends by the timeout handler.
            this._queue.ItemOnRequest.RemainingRetry = 2;

            switch (indoorOptionState)
            {
                // The Entry reply carries nothing to store; DoNextOperation picks the first read
                // or write step from the state machine's next state.
                case IndoorOptionState.EntryReceived:
                    break;
                case IndoorOptionState.ReadCycleGeneralReceived:
                    // Each read reply is stored on the unit it came from, under its option type,
                    // with the General and Extend halves stored separately.
                    this._foundIndoorUnits[e.SenderAddress].SetGeneralOptionCode(IndoorOptionType.Cycle, e.Packet);
                    break;
                case IndoorOptionState.ReadCycleExtendReceived:
                    this._foundIndoorUnits[e.SenderAddress].SetExtendOptionCode(IndoorOptionType.Cycle, e.Packet);
                    break;
                case IndoorOptionState.ReadProductGeneralReceived:
                    this._foundIndoorUnits[e.SenderAddress].SetGeneralOptionCode(IndoorOptionType.Product, e.Packet);
                    break;
                case IndoorOptionState.ReadProductExtendReceived:
                    this._foundIndoorUnits[e.SenderAddress].SetExtendOptionCode(IndoorOptionType.Product, e.Packet);
                    break;
                case IndoorOptionState.ReadInstallGeneralReceived:
                    this._foundIndoorUnits[e.SenderAddress].SetGeneralOptionCode(IndoorOptionType.Installation, e.Packet);
                    break;
                case IndoorOptionState.ReadInstallExtendReceived:
                    this._foundIndoorUnits[e.SenderAddress].SetExtendOptionCode(IndoorOptionType.Installation, e.Packet);
                    // Installation Extend is the last read reply, so the unit is marked compatible
                    // and Read_Finished and the slot is cleared; the worker can then start the
                    // next queued request, and the report with no request only refreshes the list.
                    this._foundIndoorUnits[e.SenderAddress].IsIncompatible = false;
                    this._foundIndoorUnits[e.SenderAddress].State = TaskState.Read_Finished;
                    this._queue.ClearItemOnRequest();
                    this._queueProcessThread.ReportProgress(1);

                    Debug.WriteLineIf(Print, "Read Finished");
                    Debug.WriteLineIf(Print, "");
                    Debug.WriteLineIf(Print, "");
                    break;
            }
        }

        /// <summary>
        /// STATE_MACHINE의 STATE에 따른 REQUEST
        /// </summary>
        /// <param name="nextStep"></param>
        private void DoNextOperation(IndoorOptionState nextStep)
        {
            Debug.WriteLineIf(Print, "NextState :  " + nextStep);
            // Every step reuses the in-flight request object, changing its Mode, OptionType,
            // Operation and, for writes, OptionData before sending; the destination address
            // carries over unchanged.
            switch (nextStep)
            {
                case IndoorOptionState.ReadCycleGeneral:
                    this._queue.ItemOnRequest.Mode = Mode.SendGeneral;
                    this._queue.ItemOnRequest.OptionType = IndoorOptionType.Cycle;
                    this._queue.ItemOnRequest.Operation = Operation.ReadOrNA;
                    SendRequest(this._queue.ItemOnRequest);
                    break;
                case IndoorOptionState.ReadCycleExtend:
                    this._queue.ItemOnRequest.Mode = Mode.SendExtend;
                    this._queue.ItemOnRequest.OptionType = IndoorOptionType.Cycle;
                    this._queue.ItemOnRequest.Operation = Operation.ReadOrNA;
                    SendRequest(this._queue.ItemOnRequest);
                    break;
                case IndoorOptionState.ReadProductGeneral:
                    this._queue.ItemOnRequest.Mode = Mode.SendGeneral;
                    this._queue.ItemOnRequest.OptionType = IndoorOptionType.Product;
                    this._queue.ItemOnRequest.Operation = Operation.ReadOrNA;
                    SendRequest(this._queue.ItemOnRequest);
                    break;
                case IndoorOptionState.ReadProductExtend:
                    this._queue.ItemOnRequest.Mode = Mode.SendExtend;
                    this._queue.ItemOnRequest.OptionType = IndoorOptionType.Product;
                    this._queue.ItemOnRequest.Operation = Operation.ReadOrNA;
                    SendRequest(this._queue.ItemOnRequest);
                    break;
                case IndoorOptionState.ReadInstallGeneral:
                    this._queue.ItemOnRequest.Mode = Mode.SendGeneral;
                    this._queue.ItemOnRequest.OptionType = IndoorOptionType.Installation;
                    this._queue.ItemOnRequest.Operation = Operation.ReadOrNA;
                    SendRequest(this._queue.ItemOnRequest);
                    break;
                case IndoorOptionState.ReadInstallExtend:
                    this._queue.ItemOnRequest.Mode = Mode.SendExtend;
                    this._queue.ItemOnRequest.OptionType = IndoorOptionType.Installation;
                    this._queue.ItemOnRequest.Operation = Operation.ReadOrNA;
                    SendRequest(this._queue.ItemOnRequest);
                    break;
                case IndoorOptionState.WriteCycleGeneral:
                    this._queue.ItemOnRequest.Mode = Mode.SendGeneral;
                    this._queue.ItemOnRequest.OptionType = IndoorOptionType.Cycle;
                    // Write data is read from the shared option code objects at send time, so a
                    // write step sends whatever Execute last stored in them.
                    this._queue.ItemOnRequest.OptionData = this._cycleOptionCode.GeneralData;
                    this._queue.ItemOnRequest.Operation = Operation.Write;
                    SendRequest(this._queue.ItemOnRequest);
                    break;
                case IndoorOptionState.WriteCycleExtend:
                    this._queue.ItemOnRequest.Mode = Mode.SendExtend;
                    this._queue.ItemOnRequest.OptionType = IndoorOptionType.Cycle;
                    this._queue.ItemOnRequest.OptionData = this._cycleOptionCode.ExtendData;
                    this._queue.ItemOnRequest.Operation = Operation.Write;
                    SendRequest(this._queue.ItemOnRequest);
                    break;
                case IndoorOptionState.WriteProductGeneral:
                    this._queue.ItemOnRequest.Mode = Mode.SendGeneral;
                    this._queue.ItemOnRequest.OptionType = IndoorOptionType.Product;
                    this._queue.ItemOnRequest.OptionData = this._productOptionCode.GeneralData;
                    this._queue.ItemOnRequest.Operation = Operation.Write;
                    SendRequest(this._queue.ItemOnRequest);
                    break;
                case IndoorOptionState.WriteProductExtend:
                    this._queue.ItemOnRequest.Mode = Mode.SendExtend;
                    this._queue.ItemOnRequest.OptionType = IndoorOptionType.Product;
                    this._queue.ItemOnRequest.OptionData = this._productOptionCode.ExtendData;
                    this._queue.ItemOnRequest.Operation = Operation.Write;
                    SendRequest(this._queue.ItemOnRequest);
                    break;
                case IndoorOptionState.WriteInstallGeneral:
                    this._queue.ItemOnRequest.Mode = Mode.SendGeneral;
                    this._queue.ItemOnRequest.OptionType = IndoorOptionType.Installation;
                    this._queue.ItemOnRequest.OptionData = this._installationOptionCode.GeneralData;
                    this._queue.ItemOnRequest.Operation = Operation.Write;
                    SendRequest(this._queue.ItemOnRequest);
                    break;
                case IndoorOptionState.WriteInstallExtend:
                    this._queue.ItemOnRequest.Mode = Mode.SendExtend;
                    this._queue.ItemOnRequest.OptionType = IndoorOptionType.Installation;
                    this._queue.ItemOnRequest.OptionData = this._installationOptionCode.ExtendData;
                    this._queue.ItemOnRequest.Operation = Operation.Write;
                    SendRequest(this._queue.ItemOnRequest);
                    break;
                case IndoorOptionState.WriteComplete:
                    // Once the state machine reports the write complete, a reset frame goes to the
                    // unit and the unit is marked Write_Finished and released from the slot; the
                    // next entity from that unit then triggers a re-read.
                    this.SendResetPacket((byte) this._queue.ItemOnRequest.DestAddress);
                    this._foundIndoorUnits[this._queue.ItemOnRequest.DestAddress].IsDirtyBytes = true;
                    this._foundIndoorUnits[this._queue.ItemOnRequest.DestAddress].State = TaskState.Write_Finished;
                    this._queue.ClearItemOnRequest();
                    this._queueProcessThread.ReportProgress(1);

                    Debug.WriteLineIf(Print, "Write Finished");
                    Debug.WriteLineIf(Print, "");
                    Debug.WriteLineIf(Print, "");
                    break;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// 실행(Execute) 버튼 클릭(Writing)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _uiView_OptionCodeWriting(Object sender, EventArgs e)
        {
            // Each checked row becomes one write request; rows that UpdateUI grayed out and
            // unchecked are skipped.
            foreach (ListViewItem item in this._uiView._uiListView.Items)
            {
                if (item.Checked)
                {
                    // A code group is stored only when its boxes pass the view's format check, and
                    // the same three checks become the request's MustWrite flags below; a group
                    // that fails keeps its earlier contents.
                    if (this._uiView.IsValidCycleFormat) // 숫자 체크
                    {
                        // The four segment boxes are joined in order, segment 0 first, and passed
                        // to SetSegmentArray as one string; every checked row stores the same text
                        // again.
                        this._cycleOptionCode.SetSegmentArray( //
                                                              this._uiView._maskedTextBox_Cycle0.Text + //Cycle Option 의 입력형식에 맞게 Array를 초기화
                                                              this._uiView._maskedTextBox_Cycle1.Text + //
                                                              this._uiView._maskedTextBox_Cycle2.Text + //
                                                              this._uiView._maskedTextBox_Cycle3.Text //
                            );
                    }

                    if (this._uiView.IsValidProductFormat) // 숫자 체크
                    {
                        this._productOptionCode.SetSegmentArray( //
                                                                this._uiView._maskedTextBox_Product0.Text + //Product Option 의 입력형식에 맞게 Array를 초기화
                                                                this._uiView._maskedTextBox_Product1.Text + //
                                                                this._uiView._maskedTextBox_Product2.Text + //
                                                                this._uiView._maskedTextBox_Product3.Text //
                            );
                    }

                    if (this._uiView.IsValidInstallFormat) // 숫자 체크
                    {
                        this._installationOptionCode.SetSegmentArray( //
                                                                     this._uiView._maskedTextBox_Installation0.Text + //Installation Option 의 입력형식에 맞게 Array를 초기화
                                                                     this._uiView._maskedTextBox_Installation1.Text + //
                                                                     this._uiView._maskedTextBox_Installation2.Text + //
                                                                     this._uiView._maskedTextBox_Installation3.Text //
                            );
                    }

                    // Rows are written as two-digit decimal (AddListViewItem).
                    Int32 sourceAddress = Int32.Parse(item.SubItems[0].Text);

                    // A write also opens with an Entry exchange; its Write task is what the
                    // timeout handler and ProgressChanged use to treat it as a write.
                    IndoorOptionRequest request =
                        new IndoorOptionRequest(sourceAddress, Mode.Entry, Operation.ReadOrNA, IndoorOptionType.None, IndoorOptionTask.Write);

                    request.MustWriteCycleOption = this._uiView.IsValidCycleFormat;
                    request.MustWriteProductOption = this._uiView.IsValidProductFormat;
                    request.MustWriteWriteInstallationOption = this._uiView.IsValidInstallFormat;
                    request.Priority = 3;

                    this._queue.Enqueue(request);
                    // Writing is disabled as soon as a write is queued; UpdateUI turns it back on
                    // once no write request remains.
                    this._uiView.IsWritable = !this._queue.HasWriteRequest;
                }
            }
        }

        /// <summary>
        /// 폼 종료 시 발생 (FormClosing)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _indoorOptionWritingView_FormClosing(Object sender, FormClosingEventArgs e)
        {
            // On close the timeout and link handlers are detached first, then the worker loop is
            // told to stop, then the timer and the line are closed. Once the port is closed, no
            // later timeout or reply can try to send on it or on a later link.
            IndoorOptionRequest.TimeOutRaised -= IndoorOptionRequest_TimeOutRaised;
            ServiceManager.CommunicationService.PacketReceived -= _communicationService_PacketReceived;
            ServiceManager.CommunicationService.EntityReceived -= _communicationService_EntityReceived;
            // The loop sees this flag on its next pass and returns, and requests still in the
            // queue are left unsent.
            this._isDisposing = true;
            IndoorOptionRequest.StopTimeoutTimer();
            ServiceManager.CommunicationService.Close(CommunicationStatus.OnLine);
        }

        private void IndoorOptionRequest_TimeOutRaised(Object sender, EventArgs e)
        {
            Debug.WriteLineIf(Print, "타임 아웃 발생");

            if (this._queue.ItemOnRequest.RemainingRetry == 0) // 1초마다 들어옴. 3초간지나면 실행되게됨
            {
                Debug.WriteLineIf(Print, "3회 전송 실패");
                // An Entry read that never gets a reply marks the unit incompatible, shown as a
                // gray, unchecked row. A write that runs out at any step becomes Write_Failed. A
                // read that fails after its Entry step becomes Read_Failed.
                if (this._queue.ItemOnRequest.Mode == Mode.Entry
                    && this._queue.ItemOnRequest.Task == IndoorOptionTask.Read)
                {
                    this._foundIndoorUnits[this._queue.ItemOnRequest.DestAddress].IsIncompatible = true;
                }
                else if (this._queue.ItemOnRequest.Task == IndoorOptionTask.Write)
                {
                    this._foundIndoorUnits[this._queue.ItemOnRequest.DestAddress].IsIncompatible = false;
                    this._foundIndoorUnits[this._queue.ItemOnRequest.DestAddress].State = TaskState.Write_Failed;
                }
                else
                {
                    this._foundIndoorUnits[this._queue.ItemOnRequest.DestAddress].IsIncompatible = false;
                    this._foundIndoorUnits[this._queue.ItemOnRequest.DestAddress].State = TaskState.Read_Failed;
                }

                this._queueProcessThread.ReportProgress(1);

                // The request is held in tmp so that it can be requeued after the slot is cleared.
                IndoorOptionRequest tmp = this._queue.ItemOnRequest;
                this._queue.ClearItemOnRequest();
                this._packetStateMachine.Reset();

                // Only reads are retried: the request is rewound to Entry and queued again, so a
                // silent unit keeps being polled, and its row stays gray until a full read clears
                // IsIncompatible. A failed write is dropped and shows Write_Failed until the
                // unit's next entity queues a fresh read.
                if (tmp.Task == IndoorOptionTask.Read)
                {
                    tmp.Mode = Mode.Entry;
                    tmp.Operation = Operation.ReadOrNA;
                    tmp.OptionType = IndoorOptionType.None;
                    tmp.RemainingRetry = 2; //entry 응답 받았으나 요청에 실패한 경우 잔여회수를 2로 설정
                    tmp.OptionData = null;
                    tmp.Priority = 1;

                    this._queue.Enqueue(tmp);
                }
            }
            else
            {
                // With RemainingRetry at 2, the first timeout leaves 1 and resends, the second
                // leaves 0 and resends, and the third finds 0 and gives up.
                this._queue.ItemOnRequest.RemainingRetry--;
                this.SendRequest(this._queue.ItemOnRequest);
            }
        }

        /// <summary>
        /// 처음 Entry를 받는 곳.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _communicationService_EntityReceived(Object sender, DataEntityEventArgs e)
        {
            //인도어 뷰에 패킷을 AddItem에 넣어준다.
            //갱신이 필요한 송신자 주소인지 확인
            byte senderAddress = Convert.ToByte(e.DataEntity.SenderAddress);

            // A unit is read again when its address is new or its last write has finished or
            // failed; otherwise only its row is refreshed, so repeated entities do not each queue
            // a read.
            if (!this._foundIndoorUnits.ContainsKey(senderAddress) //
                || this._foundIndoorUnits[senderAddress].State == TaskState.Write_Finished //
                || this._foundIndoorUnits[senderAddress].State == TaskState.Write_Failed)
            {
                ReadIndoorUnitOption(e.DataEntity);
                // This must follow ReadIndoorUnitOption, which adds the dictionary entry for a new
                // address; in the other order the lookup would throw KeyNotFoundException.
                this._foundIndoorUnits[senderAddress].State = TaskState.Wait_Read;
            }
            else
            {
                UpdateListViewItem(e.DataEntity);
            }
        }

        private void _communicationService_PacketReceived(Object sender, PacketReceivedEventArgs e)
        {
            if (this._queue.ItemOnRequest == null)
            {
                // With no request in flight there is no state to advance, so the packet is
                // dropped.
                return;
            }

            if (this._queue.ItemOnRequest.DestAddress == e.SenderAddress // 요청에 보낸 주소와 받은 패킷 보낸 주소가 같으면서
                && e.DestAddress == 0xF1 //자신의 주소로 들어온 경우
                )
            {
                Boolean debugStackTrace = false;
                Debug.WriteLineIf(debugStackTrace, "Packet Received : Sender : " + e.SenderAddress + "   Dest : " + e.DestAddress + "  " + e.Mode + "Data : " + ByteUtility.ToString(e.Packet, e.Packet.Length));

                // The state machine takes the reply first; DoCurrentOperation then acts on the
                // state it reached, and DoNextOperation sends the packet for the state after that,
                // all on the same request.
                this._packetStateMachine.ResultPacket = e;
                this.DoCurrentOperation(this._packetStateMachine.CurrentState, e);
                this.DoNextOperation(this._packetStateMachine.NextState);
            }
        }

        private void _queueProcessThread_ProgressChanged(Object sender, ProgressChangedEventArgs e)
        {
            // Two kinds of report arrive here: the worker's, which carries the dequeued request
            // and sets its unit's waiting state, and the handlers', which carry no request and
            // only refresh the view.
            IndoorOptionRequest request = e.UserState as IndoorOptionRequest;

            if (request != null)
            {
                if (request.Task == IndoorOptionTask.Read)
                {
                    this._foundIndoorUnits[request.DestAddress].State = TaskState.Wait_Read;
                }
                else if (request.Task == IndoorOptionTask.Write)
                {
                    this._foundIndoorUnits[request.DestAddress].State = TaskState.Wait_Write;
                }
            }

            UpdateUI();
        }

        #endregion
    }
}
