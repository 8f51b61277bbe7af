/*
 * Sends a table of byte values read from a text file to a device over a serial port, six bytes per
 * 14-byte frame, and shows the progress in a form. The Start button opens the port and runs a
 * background worker that only reads raw bytes. ProgressChanged brings those bytes to the UI
 * thread, where they are gathered into frames, checked and dispatched by ProcessRcvPacket. A
 * handshake frame from the device gets a reply and starts a 2-second timer that sends frame 0.
 * Each matching echo advances _packetNum and sends the next frame, while a 1-second timer resends
 * the current frame until MaxRetryCount is passed. After the last frame a completion frame goes
 * out, and the device's answer ends the run with a success or failure message.
 */
#define DEBUG

using System;
using System.Text;
using System.Data;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using TalbeNia.Service;
using TalbeNia.Shared;
using TalbeNia.Communicator;
using System.IO.Ports;
using System.IO;

namespace TalbeNia.View
{
    /// <summary>
    /// Holds both the protocol state and the UI. The worker thread touches only _serialPort,
    /// _receiveBuffer and _backgroundWorker. Every other step runs on the UI thread, through
    /// ProgressChanged and the WinForms timers.
    /// </summary>
    public class EepromWriterView : System.Windows.Forms.Form
    {
        /// <summary>
        /// Payload bytes per data frame. It is also the stride from frame index to list index, so
        /// frame n carries entries 6n to 6n+5, and it sets the row banding in SetListView.
        /// </summary>
        private const int WriteDataSize = 6;
        /// <summary>
        /// Resends the 1-second timer allows without an echo. The run fails on the first tick that
        /// finds _retry above this value, which comes after 101 resends.
        /// </summary>
        private const int MaxRetryCount = 100;

        /// <summary>
        /// Frame templates, each 14 bytes long, starting with 0x32 and ending with 0x34, with byte
        /// 12 as the checksum slot. This one is sent back each time the device's handshake frame
        /// arrives.
        /// </summary>
        private byte[] _writingResponsePacket = { 0x32, 0xF1, 0xC8, 0xE0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0xD9, 0x34 };
		/// <summary>
		/// Sent once after the last data frame. The device then answers with byte 4 equal to 0xC3
		/// or 0x3C, and that answer ends the run.
		/// </summary>
		private byte[] _writingCompletePacket = { 0x32, 0xF1, 0xC8, 0x9E, 0xC3, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x64, 0x34 };
		/// <summary>
		/// Template for data frames, changed in place by SendEEPROMPacket. Bytes 4 and 5 get the
		/// frame offset, bytes 6 to 11 the payload in reverse order and byte 12 the recomputed
		/// checksum.
		/// </summary>
		private byte[] _writingDataPacket = { 0x32, 0xF1, 0xC8, 0x9E, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0xA6, 0x34 };
        /// <summary>
        /// Sent unchanged by the reset button, which SettingDisplayPCBResetButton enables only in
        /// DVM mode while connected and not writing.
        /// </summary>
        private byte[] _pcbResetPacket = { 0x32, 0xEE, 0xC8, 0xDD, 0xAA, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x51, 0x34 };

        private System.Windows.Forms.Label _label_comPort;
        private System.Windows.Forms.ComboBox _comboBox_ComPort;
        private System.Windows.Forms.Label _label_baudRate;
        private System.Windows.Forms.ComboBox _comboBox_BaudRate;
        private System.Windows.Forms.Button _button_OpenFile;
        private System.Windows.Forms.TextBox _textBox_WriteFileName;
        private System.Windows.Forms.Button _button_Start;
        private System.Windows.Forms.OpenFileDialog _openFileDialog;
        private System.Windows.Forms.StatusStrip _statusStrip;
        private ListView _listView;
        private ColumnHeader columnHeader_Num;
        private ColumnHeader columnHeader_Addr;
        private ColumnHeader columnHeader_Name;
        private ColumnHeader columnHeader_Hex;
        private ColumnHeader columnHeader_Dec;
        private RichTextBox _richTextBox;
        private Button _button_Clear;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStripProgressBar _toolStripProgressBar;
        private Button _button_PcbReset;
        private CheckBox _checkBox_DVM;
        private GroupBox groupBox1;
        private NumericUpDown _numericUpDown_Delay;
        private Label label1;
        private Label label2;

        /// <summary>
        /// _isConnected is true from a successful port open until StopWritingProcess. _isWriting
        /// turns true at the first matching echo and false when the run finishes or stops; it gates
        /// the user delay in SendPacket.
        /// </summary>
        private bool _isConnected;
        private bool _isWriting;
        private int _comPort;
        private int _baudRate;
        /// <summary>
        /// _packetNum is the index of the frame awaiting its echo. _delay is in milliseconds.
        /// _retry counts resends since the last matching echo.
        /// </summary>
        private int _packetNum;
        private int _delay;
        private int _retry;
        private string _openFileName;

        /// <summary>
        /// Each timer exists only while needed. Its Create method builds and starts it only when
        /// the field is null, and its Dispose method sets the field back to null, so a second
        /// Create call while one runs does nothing.
        /// </summary>
        private Timer _waitingWriteModeTimer;
        private Timer _notifyNoRcvPacketTimer;

        /// <summary>
        /// WriteEEPROMData entries in address order with gaps filled, so the list index equals the
        /// address counted from 0.
        /// </summary>
        private ArrayList _writeDataList;

        /// <summary>
        /// _buffer gathers incoming bytes into frames. _writeData holds the six payload bytes of
        /// the frame in flight and is compared against each echo.
        /// </summary>
        private DataBuffer _buffer;
        private DataBuffer _writeData;

        /// <summary>
        /// Filled by the worker thread on each read; only the bytes actually read are handed to
        /// ReportProgress.
        /// </summary>
        private byte[] _receiveBuffer;
        private SerialPort _serialPort;
        private System.ComponentModel.BackgroundWorker _backgroundWorker;
        
        /// <summary> 
        /// 필요한 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows 폼 디자이너에서 생성한 코드

        /// <summary> 
        /// 디자이너 지원에 필요한 메서드입니다. 
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EepromWriterView));
            this._label_comPort = new System.Windows.Forms.Label();
            this._comboBox_ComPort = new System.Windows.Forms.ComboBox();
            this._label_baudRate = new System.Windows.Forms.Label();
            this._comboBox_BaudRate = new System.Windows.Forms.ComboBox();
            this._button_OpenFile = new System.Windows.Forms.Button();
            this._textBox_WriteFileName = new System.Windows.Forms.TextBox();
            this._button_Start = new System.Windows.Forms.Button();
            this._openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this._statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this._toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this._listView = new System.Windows.Forms.ListView();
            this.columnHeader_Num = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader_Addr = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader_Name = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader_Hex = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader_Dec = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this._richTextBox = new System.Windows.Forms.RichTextBox();
            this._button_Clear = new System.Windows.Forms.Button();
            this._button_PcbReset = new System.Windows.Forms.Button();
            this._checkBox_DVM = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this._numericUpDown_Delay = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this._statusStrip.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._numericUpDown_Delay)).BeginInit();
            this.SuspendLayout();
            // 
            // _label_comPort
            // 
            resources.ApplyResources(this._label_comPort, "_label_comPort");
            this._label_comPort.Name = "_label_comPort";
            // 
            // _comboBox_ComPort
            // 
            resources.ApplyResources(this._comboBox_ComPort, "_comboBox_ComPort");
            this._comboBox_ComPort.FormattingEnabled = true;
            this._comboBox_ComPort.Name = "_comboBox_ComPort";
            this._comboBox_ComPort.SelectedIndexChanged += new System.EventHandler(this._comboBox_ComPort_SelectedIndexChanged);
            // 
            // _label_baudRate
            // 
            resources.ApplyResources(this._label_baudRate, "_label_baudRate");
            this._label_baudRate.BackColor = System.Drawing.Color.Transparent;
            this._label_baudRate.Name = "_label_baudRate";
            // 
            // _comboBox_BaudRate
            // 
            resources.ApplyResources(this._comboBox_BaudRate, "_comboBox_BaudRate");
            this._comboBox_BaudRate.FormattingEnabled = true;
            this._comboBox_BaudRate.Items.AddRange(new object[] {
            resources.GetString("_comboBox_BaudRate.Items"),
            resources.GetString("_comboBox_BaudRate.Items1"),
            resources.GetString("_comboBox_BaudRate.Items2"),
            resources.GetString("_comboBox_BaudRate.Items3"),
            resources.GetString("_comboBox_BaudRate.Items4")});
            this._comboBox_BaudRate.Name = "_comboBox_BaudRate";
            this._comboBox_BaudRate.SelectedIndexChanged += new System.EventHandler(this._comboBox_BaudRate_SelectedIndexChanged);
            // 
            // _button_OpenFile
            // 
            resources.ApplyResources(this._button_OpenFile, "_button_OpenFile");
            this._button_OpenFile.Name = "_button_OpenFile";
            this._button_OpenFile.UseVisualStyleBackColor = true;
            this._button_OpenFile.Click += new System.EventHandler(this._button_OpenFile_Click);
            // 
            // _textBox_WriteFileName
            // 
            resources.ApplyResources(this._textBox_WriteFileName, "_textBox_WriteFileName");
            this._textBox_WriteFileName.Name = "_textBox_WriteFileName";
            this._textBox_WriteFileName.ReadOnly = true;
            // 
            // _button_Start
            // 
            resources.ApplyResources(this._button_Start, "_button_Start");
            this._button_Start.Name = "_button_Start";
            this._button_Start.UseVisualStyleBackColor = true;
            this._button_Start.Click += new System.EventHandler(this._button_Start_Click);
            // 
            // _openFileDialog
            // 
            resources.ApplyResources(this._openFileDialog, "_openFileDialog");
            this._openFileDialog.RestoreDirectory = true;
            // 
            // _statusStrip
            // 
            this._statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this._toolStripProgressBar});
            resources.ApplyResources(this._statusStrip, "_statusStrip");
            this._statusStrip.Name = "_statusStrip";
            // 
            // toolStripStatusLabel1
            // 
            resources.ApplyResources(this.toolStripStatusLabel1, "toolStripStatusLabel1");
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            // 
            // _toolStripProgressBar
            // 
            this._toolStripProgressBar.Name = "_toolStripProgressBar";
            resources.ApplyResources(this._toolStripProgressBar, "_toolStripProgressBar");
            // 
            // _listView
            // 
            this._listView.BackColor = System.Drawing.SystemColors.Window;
            this._listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader_Num,
            this.columnHeader_Addr,
            this.columnHeader_Name,
            this.columnHeader_Hex,
            this.columnHeader_Dec});
            resources.ApplyResources(this._listView, "_listView");
            this._listView.GridLines = true;
            this._listView.Name = "_listView";
            this._listView.UseCompatibleStateImageBehavior = false;
            this._listView.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader_Num
            // 
            resources.ApplyResources(this.columnHeader_Num, "columnHeader_Num");
            // 
            // columnHeader_Addr
            // 
            resources.ApplyResources(this.columnHeader_Addr, "columnHeader_Addr");
            // 
            // columnHeader_Name
            // 
            resources.ApplyResources(this.columnHeader_Name, "columnHeader_Name");
            // 
            // columnHeader_Hex
            // 
            resources.ApplyResources(this.columnHeader_Hex, "columnHeader_Hex");
            // 
            // columnHeader_Dec
            // 
            resources.ApplyResources(this.columnHeader_Dec, "columnHeader_Dec");
            // 
            // _richTextBox
            // 
            resources.ApplyResources(this._richTextBox, "_richTextBox");
            this._richTextBox.Name = "_richTextBox";
            // 
            // _button_Clear
            // 
            resources.ApplyResources(this._button_Clear, "_button_Clear");
            this._button_Clear.Name = "_button_Clear";
            this._button_Clear.UseVisualStyleBackColor = true;
            this._button_Clear.Click += new System.EventHandler(this._button_Clear_Click);
            // 
            // _button_PcbReset
            // 
            resources.ApplyResources(this._button_PcbReset, "_button_PcbReset");
            this._button_PcbReset.Name = "_button_PcbReset";
            this._button_PcbReset.UseVisualStyleBackColor = true;
            this._button_PcbReset.Click += new System.EventHandler(this._button_PcbReset_Click);
            // 
            // _checkBox_DVM
            // 
            resources.ApplyResources(this._checkBox_DVM, "_checkBox_DVM");
            this._checkBox_DVM.Name = "_checkBox_DVM";
            this._checkBox_DVM.UseVisualStyleBackColor = true;
            this._checkBox_DVM.CheckedChanged += new System.EventHandler(this._checkBox_DVM_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this._numericUpDown_Delay);
            this.groupBox1.Controls.Add(this.label1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _numericUpDown_Delay
            // 
            resources.ApplyResources(this._numericUpDown_Delay, "_numericUpDown_Delay");
            this._numericUpDown_Delay.DecimalPlaces = 3;
            this._numericUpDown_Delay.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this._numericUpDown_Delay.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this._numericUpDown_Delay.Name = "_numericUpDown_Delay";
            this._numericUpDown_Delay.ValueChanged += new System.EventHandler(this._numericUpDown_Delay_ValueChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // EepromWriterView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this._button_Clear);
            this.Controls.Add(this._button_PcbReset);
            this.Controls.Add(this._richTextBox);
            this.Controls.Add(this._checkBox_DVM);
            this.Controls.Add(this._listView);
            this.Controls.Add(this._statusStrip);
            this.Controls.Add(this._button_Start);
            this.Controls.Add(this._textBox_WriteFileName);
            this.Controls.Add(this._button_OpenFile);
            this.Controls.Add(this._comboBox_BaudRate);
            this.Controls.Add(this._label_baudRate);
            this.Controls.Add(this._comboBox_ComPort);
            this.Controls.Add(this._label_comPort);
            this.Name = "EepromWriterView";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EepromWriterView_FormClosed);
            this._statusStrip.ResumeLayout(false);
            this._statusStrip.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._numericUpDown_Delay)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #endregion

        public int ComPort
        {
            get { return _comPort; }
            set { _comPort = value; }
        }

        public int BaudRate
        {
            get { return _baudRate; }
            set { _baudRate = value; }
        }

        /// <summary>
        /// Setting this also shows the path in the read-only text box. The list itself is loaded
        /// separately by SetWriteEEPROMDataList.
        /// </summary>
        public string OpenFileName
        {

            get { return _openFileName; }
            set
            {
                _openFileName = value;
                _textBox_WriteFileName.Text = _openFileName;
            }
        }

        /// <summary>
        /// The buffers and the worker must exist before Initialize runs, because Initialize clears
        /// them.
        /// </summary>
        public EepromWriterView()
        {
            //
            // Windows Form 디자이너 지원에 필요합니다.
            //
            InitializeComponent();

            _serialPort = new SerialPort();

            _receiveBuffer = new byte[2048];
            _isConnected = false;
            _buffer = new DataBuffer(512);
            _writeData = new DataBuffer(WriteDataSize);
            _writeDataList = new ArrayList();
            
            CreateBackGroundWorker();

            Initialize();

            Text = LocalText.GetInstance().GetAppText("DlgEEPROMWriter_Title");
            _button_OpenFile.Text = LocalText.GetInstance().GetAppText("DlgEEPROMWriter_OpenFileBtn");
            _button_Start.Text = LocalText.GetInstance().GetAppText("Idiom_Connect");
            groupBox1.Text = "[" + LocalText.GetInstance().GetAppText("Idiom_Option") + "]";
            label1.Text = LocalText.GetInstance().GetAppText("DlgEEPROMWriter_DelayLbl");
            _checkBox_DVM.Text = LocalText.GetInstance().GetAppText("DlgEEPROMWriter_InstallUnitCbx");
            _button_PcbReset.Text = LocalText.GetInstance().GetAppText("DlgEEPROMWriter_ResetBtn");
            _button_Clear.Text = LocalText.GetInstance().GetAppText("Idiom_Clear");
            toolStripStatusLabel1.Text = LocalText.GetInstance().GetAppText("DlgEEPROMWriter_ProgressBar");
        }

        /// <summary>
        /// Resets the counters and the data, refills the port list and reads the baud rate from the
        /// combo box's current text. That text must be a number for Convert.ToInt32 to succeed.
        /// </summary>
        public void Initialize()
        {
            _packetNum = 0;
            _delay = 0;
            _retry = 0;
            _openFileName = string.Empty;
            _waitingWriteModeTimer = null;

            _buffer.Clear();
            _writeData.Clear();
            _writeDataList.Clear();

            _toolStripProgressBar.Value = 0;

            InitComPortList();
            BaudRate = Convert.ToInt32(_comboBox_BaudRate.Text);
        }

        /// <summary>
        /// Lists the ports the system reports and selects the first one, setting ComPort from its
        /// name. The index check lets only that first entry set the selection. With no ports the
        /// list stays empty and ComPort keeps its value.
        /// </summary>
        private void InitComPortList()
        {
            string[] comPorts = System.IO.Ports.SerialPort.GetPortNames();

            _comboBox_ComPort.Items.Clear();
            if (comPorts.Length > 0)
            {
                int index = 0;

                foreach (string comPort in comPorts)
                {
                    _comboBox_ComPort.Items.Add(comPort);
                    if (index == 0)
                    {
                        _comboBox_ComPort.Text = comPort;
                        ComPort = _comboBox_ComPort.Text.ExtractValidPortNum();
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Configures 8 data bits, even parity and the chosen baud rate on the port named "COM"
        /// plus ComPort, so 3 gives "COM3". It reports false instead of throwing when Open raises a
        /// SystemException, such as for a port already in use.
        /// </summary>
        private bool SerialOpen()
        {
            _serialPort.DataBits = 8;
            _serialPort.Parity = Parity.Even;
            _serialPort.BaudRate = BaudRate;
            _serialPort.PortName = string.Concat("COM", ComPort);

            try
            {
                _serialPort.Open();
            }
            catch (SystemException e)
            {
                Debug.WriteLine(e.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Progress reporting is how received bytes reach the UI thread. Cancellation is requested
        /// by Close.
        /// </summary>
        private void CreateBackGroundWorker()
        {
            _backgroundWorker = new System.ComponentModel.BackgroundWorker();
            _backgroundWorker.WorkerReportsProgress = true;
            _backgroundWorker.WorkerSupportsCancellation = true;
            _backgroundWorker.DoWork += new DoWorkEventHandler(_backgroundWorker_DoWork);
            _backgroundWorker.ProgressChanged +=
                new ProgressChangedEventHandler(_backgroundWorker_ProgressChanged);
        }

        /// <summary>
        /// Runs on the UI thread with the bytes of one read, each written into _buffer. A 0x34
        /// byte, once at least 14 bytes are held, is taken as a possible frame end. A frame that
        /// passes CheckValidPacket clears _buffer, is logged and is dispatched; a frame that fails
        /// does not clear _buffer here, so a later 0x34 can try again.
        /// </summary>
        private void _backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            byte[] buffer = (byte[])e.UserState;
            foreach (byte data in buffer)
            {
                if (_buffer.Write(data))
                {
                    if (_buffer.UsedLength >= 14 && data == 0x34)
                    {
                        byte[] packet = _buffer.ReadUntilPosition(14);
						Debug.WriteLine("RCV: " + packet.ToString(packet.Length, " "));

                        if (CheckValidPacket(packet))
                        {
                            _buffer.Clear();

                            string message = packet.ToString(packet.Length, " ");
                            _richTextBox.AppendText("RCV: " + message + "\n");
                            _richTextBox.ScrollToCaret();

                            ProcessRcvPacket(packet);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loops on the worker thread until cancellation is requested or the port is closed. Read
        /// waits for data, and any exception, including one from a port closed during Read, is
        /// swallowed so that the loop rechecks its exit conditions.
        /// </summary>
        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            while (true)
            {
                if (_backgroundWorker.CancellationPending == true)
                {
                    break;
                }

                if (!_serialPort.IsOpen)
                {
                    break;
                }

                try
                {
                    int length = _serialPort.Read(_receiveBuffer, 0, _receiveBuffer.Length);
                    // The progress value 1 carries no meaning; UserState carries the bytes.
                    _backgroundWorker.ReportProgress(1, _receiveBuffer.SubBytes(length));
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// Started after each handshake reply. Every 2 seconds it sends frame 0, until the first
        /// matching echo disposes it.
        /// </summary>
        private void CreateWaitingWriteModeTimer()
        {
            if (_waitingWriteModeTimer == null)
            {
                _waitingWriteModeTimer = new Timer();
                _waitingWriteModeTimer.Interval = 2000;
                _waitingWriteModeTimer.Tick += new EventHandler(_waitingWriteModeTimer_Tick);
                _waitingWriteModeTimer.Start();
            }
        }

        private void DisposeWaitingWriteModeTimer()
        {
            if (_waitingWriteModeTimer != null)
            {
                _waitingWriteModeTimer.Dispose();
                _waitingWriteModeTimer = null;

                Debug.WriteLine("DisposeWaitingWriteModeTimer");
            }
        }

        private void _waitingWriteModeTimer_Tick(object sender, EventArgs e)
        {
            // Refills and sends frame 0 whatever _packetNum holds.
            FillWriteBuffer(0);
            SendEEPROMPacket();
        }

        /// <summary>
        /// Started again after each matching echo, so it times the wait for the next echo. Each
        /// second without one, it resends the current frame.
        /// </summary>
        private void CreateNotifyNoRcvPacketTimer()
        {
            if (_notifyNoRcvPacketTimer == null)
            {
                _notifyNoRcvPacketTimer = new Timer();
                _notifyNoRcvPacketTimer.Interval = 1000;
                _notifyNoRcvPacketTimer.Tick += new EventHandler(_notifyNoRcvPacketTimer_Tick);
                _notifyNoRcvPacketTimer.Start();
            }
        }

        private void DisposeNotifyNoRcvPacketTimer()
        {
            if (_notifyNoRcvPacketTimer != null)
            {
                _notifyNoRcvPacketTimer.Dispose();
                _notifyNoRcvPacketTimer = null;
            }
        }

        /// <summary>
        /// Example: with _retry starting at 0, ticks 1 to 101 each resend and raise it to 101. Tick
        /// 102 finds 101 &gt; 100 and stops the connection with a failure message.
        /// </summary>
        private void _notifyNoRcvPacketTimer_Tick(object sender, EventArgs e)
        {
            if (_retry > MaxRetryCount)
            {
                _retry = 0;
                _packetNum = 0;
                // Closes the port and resets the UI. Close disposes this timer, so no further
                // ticks follow.
                StopWritingProcess();

                MessageBox.Show(LocalText.GetInstance().GetAppText("DlgEEPROMWriter_MsgWritingFailed")
                    , LocalText.GetInstance().GetAppText("DlgEEPROMWriter_Title")
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Warning);
            }
            else
            {
                _retry++;
                FillWriteBuffer(_packetNum);
                SendEEPROMPacket();
            }
        }

        /// <summary>
        /// Copies list entries start to start+5 into _writeData, using 0 past the end of the list.
        /// Example: 100 entries and packet 16 give start 96, so entries 96 to 99 are copied
        /// followed by two zero bytes. A packet whose start is at or past the end writes nothing.
        /// </summary>
        private void FillWriteBuffer(int packetNum)
        {
            int start = packetNum * WriteDataSize;
            if (start < _writeDataList.Count)
            {
                for (int i = start; i < (start + WriteDataSize); i++)
                {
                    byte value = 0;
                    if (i < _writeDataList.Count)
                    {
                        WriteEEPROMData data = (WriteEEPROMData)_writeDataList[i];
                        value = data.Value;
                    }
                    _writeData.Write(value);
                }
            }
        }

        /// <summary>
        /// True once packetNum starts at or past the end of the list. With 100 entries, packet 16
        /// is the last data frame and 17 means done.
        /// </summary>
        private bool ComfirmEndOfWriteData(int packetNum)
        {
            int start = packetNum * WriteDataSize;
            if (start >= _writeDataList.Count)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The offset field is _packetNum * 3, split into a high part and a low byte. The high part
        /// goes in the upper nibble of byte 4, above a low nibble of 0x01, and the low byte goes in
        /// byte 5. Example: packet 100 gives 300, so byte 4 is 0x11 and byte 5 is 0x2C.
        /// </summary>
        private void SendEEPROMPacket()
        {

            int packetNumUpper = ((_packetNum * 3) / 256);
            int packetNumLower = ((_packetNum * 3) % 256);

            // The shifted value is cast to byte, so only high parts 0 to 15 keep all their bits.
            // That covers offsets up to 4095, that is, packets up to 1365.
            _writingDataPacket[4] = (byte)((Convert.ToByte(packetNumUpper) << 4) | 0x01);
            _writingDataPacket[5] = Convert.ToByte(packetNumLower);

            // The payload goes in reversed: _writeData byte 0 lands in byte 11 and byte 5 in byte
            // 6. GetReverseContent undoes this on the echo.
            for (int i = 0; i < WriteDataSize; i++)
            {
                _writingDataPacket[11 - i] = _writeData.ReadByte(i);
            }

            byte CheckSum = GetCheckSumOfPacket(_writingDataPacket);
            _writingDataPacket[12] = CheckSum;

            SendPacket(true, _writingDataPacket, _writingDataPacket.Length);
        }

        /// <summary>
        /// XOR of bytes 1 to 11, leaving out the 0x32 start, the checksum slot and the 0x34 end.
        /// CheckValidPacket applies the same rule to received frames.
        /// </summary>
        private byte GetCheckSumOfPacket(byte[] packet)
        {
            byte CheckSum = 0;

            for (int i = 1; i <= 11; i++)
            {
                CheckSum ^= packet[i];
            }

            return CheckSum;
        }

        /// <summary>
        /// Writes only while the port is open and returns whether it wrote. Each write waits 10 ms,
        /// plus the user delay once _isWriting is set. These sleeps run on the calling thread,
        /// which for every caller in this form is the UI thread.
        /// </summary>
        private bool SendPacket(bool bShowPacketNum, byte[] data, int length)
        {
            if (_serialPort.IsOpen)
            {
                if (_isWriting)
                {
                    System.Threading.Thread.Sleep(_delay);
                }

                System.Threading.Thread.Sleep(10);
                _serialPort.Write(data, 0, length);

                if (bShowPacketNum)
                {
                    _richTextBox.AppendText("SND: "
                    + data.ToString(length, " ")
                    + "(" + _packetNum.ToString() + ")\n");
                }
                else
                {
                    _richTextBox.AppendText("SND: "
                    + data.ToString(length, " ") + "\n");
                }

                Debug.WriteLine("SND: " + data.ToString(length));
                _richTextBox.ScrollToCaret();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Dispatches on bytes 1 to 4 of a valid frame and ignores frames that match no branch.
        /// Both handshake forms are handled alike: byte 2 0xF1 with byte 3 0xE0, or byte 2 up to
        /// 0x03 with byte 3 from 0xC0 to 0xC3. Each disposes the 2-second timer before the reply
        /// and creates a new one after it, so that timer always counts from the latest handshake.
        /// </summary>
        private void ProcessRcvPacket(byte[] rcvPacket)
        {
            if (rcvPacket[1] == 0xC8)
            {
                if (rcvPacket[2] == 0xF1 && rcvPacket[3] == 0xE0)
                {
                    DisposeWaitingWriteModeTimer();
                    SendPacket(false, _writingResponsePacket, _writingResponsePacket.Length);
                    CreateWaitingWriteModeTimer();
					Debug.WriteLine("CreateWaitingWriteModeTimer: Inverter");
                }
                else if (rcvPacket[2] >= 0x00 && rcvPacket[2] <= 0x03)
                {
                    if (rcvPacket[3] >= 0xC0 && rcvPacket[3] <= 0xC3)
                    {
                        DisposeWaitingWriteModeTimer();
                        SendPacket(false, _writingResponsePacket, _writingResponsePacket.Length);
                        CreateWaitingWriteModeTimer();
						Debug.WriteLine("CreateWaitingWriteModeTimer: DVM");
                    }
                }
				else if(rcvPacket[2] == 0xF1 && rcvPacket[3] == 0xAE)
				{
					if ((rcvPacket[4] & 0x0F) == 0x01)	// Response Packet
					{
						// Stopping both timers before handling the echo and creating the retry
						// timer afterwards makes its one-second wait start at this echo.
						DisposeWaitingWriteModeTimer();
						DisposeNotifyNoRcvPacketTimer();
						ProcessEEPROMRcvPacket(rcvPacket);
						CreateNotifyNoRcvPacketTimer();
					}
					else if (rcvPacket[4] == 0xC3)	// Writing Complete Response Packet
					{
						// The completion and failure answers only count while a run is active;
						// before the first matching echo they are ignored.
						if (_isWriting == true)
						{
							FinishWritingEEPROM(true);
						}
					}
					else if (rcvPacket[4] == 0x3C)	// Writing Fail Response Packet
					{
						if (_isWriting == true)
						{
							FinishWritingEEPROM(false);
						}
					}
				}
            }
        }

        private void ProcessEEPROMRcvPacket(byte[] rcvPacket)
        {
            // The echo is compared against the pending 6 bytes. A match advances to the next
            // packet and starts its retry count afresh; a mismatch resends the same packet without
            // touching _retry, so repeated bad echoes never trigger the failure limit.
            byte[] tmp = GetReverseContent(rcvPacket);
            
            if (_writeData.Compare(tmp))
            {
                _writeData.Clear();
                _retry = 0;
                _packetNum++;
                // Set here rather than on connect, so the user delay and the reset-button lock
                // apply only once the device has echoed frame 0.
                _isWriting = true;

                if (!ComfirmEndOfWriteData(_packetNum))
                {
                    FillWriteBuffer(_packetNum);
                    _toolStripProgressBar.Value = _packetNum;
                    SendEEPROMPacket();
                }
                else
                {
                    // Forced to Maximum because _packetNum can end one short of it. Example: 96
                    // entries give Maximum 17 but only 16 frames, so _packetNum ends at 16.
                    _toolStripProgressBar.Value = _toolStripProgressBar.Maximum;
                    SendPacket(true, _writingCompletePacket, _writingCompletePacket.Length);
                }
            }
            else
            {
                SendEEPROMPacket();
            }
        }

        /// <summary>
        /// Ends a run on the device's answer but leaves the port open and _isConnected set, so a
        /// later handshake can begin another run. Only the retry timer is disposed here.
        /// </summary>
        private void FinishWritingEEPROM(bool success)
        {
            _packetNum = 0;
            _retry = 0;
            _writeData.Clear();
            _isWriting = false;
            _toolStripProgressBar.Value = 0;

            DisposeNotifyNoRcvPacketTimer();

            SettingDisplayPCBResetButton();

            if (success == true)
            {
                _richTextBox.AppendText("[Success / " + DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss") + " ]: EEPROM Writing\n");
                _richTextBox.AppendText("-------------------------------------------------------\n");

                MessageBox.Show(LocalText.GetInstance().GetAppText("DlgEEPROMWriter_MsgWritingSucceeded")
                    , LocalText.GetInstance().GetAppText("DlgEEPROMWriter_Title")
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Information);
            }
            else
            {
                _richTextBox.AppendText("[Fail / " + DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss") + " ]: EEPROM Writing\n");
                _richTextBox.AppendText("-------------------------------------------------------\n");

                MessageBox.Show(LocalText.GetInstance().GetAppText("DlgEEPROMWriter_MsgWritingFailed")
                    , LocalText.GetInstance().GetAppText("DlgEEPROMWriter_Title")
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Warning);
            }            
        }

        /// <summary>
        /// Accepts only a 14-byte frame that starts with 0x32, ends with 0x34 and has byte 12 equal
        /// to the XOR of bytes 1 to 11.
        /// </summary>
        private bool CheckValidPacket(byte[] packet)
        {
            if (packet[0] != 0x32 || packet.Length != 14 || packet[packet.Length - 1] != 0x34)
            {
                return false;
            }

            byte checkSum = 0;
            for (int i = 1; i <= 11; i++)
            {
                checkSum ^= packet[i];
            }

            if (checkSum != packet[12])
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Example: echo bytes 6 to 11 reading F E D C B A come out as A B C D E F. That is the
        /// order in which SendEEPROMPacket took them from _writeData.
        /// </summary>
        private byte[] GetReverseContent(byte[] packet)
        {
            byte[] tmp = new byte[6];

            for (int i = 0; i < 6; i++)
            {
                tmp[5 - i] = packet[i + 6];
            }

            return tmp;
        }

        /// <summary>
        /// Called by the Start button while connected and by the retry limit. It closes everything
        /// first, then resets the state and the UI so Start can reconnect.
        /// </summary>
        private void StopWritingProcess()
        {
            _retry = 0;
            _packetNum = 0;
            _writeData.Clear();
            Close();
            _button_Start.Text = LocalText.GetInstance().GetAppText("Idiom_Connect");
            EnableUIComponent();
            _isConnected = false;
            _isWriting = false;
            _toolStripProgressBar.Value = 0;

            SettingDisplayPCBResetButton();
        }

        /// <summary>
        /// Stops both timers, asks the worker to cancel and closes the port. The worker ends at its
        /// next loop check, when it sees the cancellation or the closed port.
        /// </summary>
        public void Close()
        {
            DisposeWaitingWriteModeTimer();
            DisposeNotifyNoRcvPacketTimer();
            _backgroundWorker.CancelAsync();
            _serialPort.Close();
        }

        /// <summary>
        /// Reads a file of address, name and decimal value separated by tabs or semicolons. Lines
        /// are skipped until one whose first field is 0; from there the inner loop reads to the
        /// end, so the outer loop stops at that line. With no such line the list stays empty.
        /// Returns false only for a missing file; a bad field on a kept line makes Convert throw.
        /// </summary>
        public bool SetWriteEEPROMDataList(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return false;
            }

            _writeDataList.Clear();
            
            using (StreamReader reader = new StreamReader(fileName))
            {
                string chars = "\t;";
                char[] delimiterChars = chars.ToCharArray();
                string[] words = null;

                reader.BaseStream.Seek(0, SeekOrigin.Begin);

                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    // At most 4 fields, so any further separators stay inside the fourth field.
                    words = line.Split(delimiterChars, 4);

                    int lastNum;
                    try
                    {
                        lastNum = Convert.ToInt32(words[0]);
                    }
                    catch (Exception)
                    {
                        lastNum = -1;
                    }

                    if (lastNum == 0)
                    {
                        AddWriteDataList(words);

                        lastNum++;
                        while (!reader.EndOfStream)
                        {
                            line = reader.ReadLine();
                            words = line.Split(delimiterChars, 4);

                            // After the first line with address 0, a line that does not start with
                            // an integer (a blank or comment line) is skipped. Gaps in addresses are
                            // filled with empty zero-value entries, so list position equals address;
                            // for example, after 3, a line with 6 inserts 4 and 5. A repeated or lower
                            // address adds no filler and appends as is.
                            int newNum;
                            if (!int.TryParse(words[0], out newNum))
                            {
                                continue;
                            }
                            if (lastNum != newNum)
                            {
                                for (int i = lastNum; i < newNum; i++)
                                {
                                    WriteEEPROMData data = new WriteEEPROMData(i, string.Empty, 0x00);
                                    _writeDataList.Add(data);
                                }
                            }

                            AddWriteDataList(words);
                            lastNum = newNum + 1;
                        }
                    }
                }
            }

            Debug.WriteLine("EEPROM Data Index: " + _writeDataList.Count);
            
            return true;
        }

        /// <summary>
        /// Needs at least three fields, and the value must be a decimal number from 0 to 255.
        /// </summary>
        private void AddWriteDataList(string[] words)
        {
            WriteEEPROMData eepromData = new WriteEEPROMData();
            eepromData.Addr = Convert.ToInt32(words[0]);
            eepromData.Name = words[1];
            eepromData.Value = Convert.ToByte(words[2]);

            _writeDataList.Add(eepromData);
        }
        
        /// <summary>
        /// The last entry is overwritten with the two's complement of the low byte of all the
        /// others, so the whole table sums to 0 mod 256. Example: other values summing to 0x1F4
        /// give low byte 0xF4, so the last value becomes 0x0C. An empty list is left empty.
        /// </summary>
        private void CalcCheckSumEEPROMData()
        {
            int CheckSum = 0;

            if (_writeDataList.Count == 0)
            {
                return;
            }

            for (int i = 0; i < _writeDataList.Count - 1; i++)
            {
                WriteEEPROMData eepromData = (WriteEEPROMData)_writeDataList[i];
                CheckSum += eepromData.Value;
            }

            WriteEEPROMData lastEEPROMData = (WriteEEPROMData)_writeDataList[_writeDataList.Count - 1];
            byte lastValue = (byte)(CheckSum & 0xFF);
            lastValue = (byte)(~lastValue + 0x01);

            lastEEPROMData.Value = lastValue;
        }

        public void EnableUIComponent()
        {
            _button_OpenFile.Enabled = true;
            _comboBox_BaudRate.Enabled = true;
            _comboBox_ComPort.Enabled = true;
        }

        /// <summary>
        /// Locks the port, baud rate and file choice while connected.
        /// </summary>
        public void DisableUIComponent()
        {
            _button_OpenFile.Enabled = false;
            _comboBox_BaudRate.Enabled = false;
            _comboBox_ComPort.Enabled = false;
        }

        /// <summary>
        /// Enabled only when DVM is checked, the port is connected and no run is writing; every
        /// other case disables it.
        /// </summary>
        private void SettingDisplayPCBResetButton()
        {
            if (_checkBox_DVM.Checked == true)
            {
                if (_isConnected == true)
                {
                    if (_isWriting == true)
                    {
                        _button_PcbReset.Enabled = false;
                    }
                    else
                    {
                        _button_PcbReset.Enabled = true;
                    }
                }
                else
                {
                    _button_PcbReset.Enabled = false;
                }
            }
            else
            {
                _button_PcbReset.Enabled = false;
            }
        }

        /// <summary>
        /// One row per entry, where num is the frame that carries the entry. Shading alternates
        /// every six rows, so each frame forms one band. Example: entries 0 to 5 are shaded and
        /// numbered 0, and entries 6 to 11 are plain and numbered 1.
        /// </summary>
        private void SetListView()
        {
            int num = 0;
            int index = 0;

            _listView.Items.Clear();

            foreach (WriteEEPROMData data in _writeDataList)
            {
                ListViewItem row;

                if ((index / WriteDataSize) % 2 == 0)
                {
                    String[] rowDataArray = { num.ToString()
                                            , data.Addr.ToString()
                                            , data.Name
                                            , string.Format("{0:X2}", data.Value)
                                            , data.Value.ToString()
                                            };

                    row = new ListViewItem(rowDataArray, -1, Color.Empty, System.Drawing.SystemColors.InactiveBorder, null);
                }
                else
                {

                    String[] rowDataArray = { num.ToString()
                                            , data.Addr.ToString()
                                            , data.Name
                                            , string.Format("{0:X2}", data.Value)
                                            , data.Value.ToString()
                                            };

                    row = new ListViewItem(rowDataArray);
                }

                _listView.Items.Add(row);

                index++;
                if ((index) % WriteDataSize == 0)
                {
                    num++;
                }
            }
        }

        #region EventHandler

        private void _button_Start_Click(object sender, EventArgs e)
        {
            if (!_isConnected)
            {
                // Only the file's existence is checked here; the list was loaded when the file was
                // chosen.
                if (File.Exists(OpenFileName))
                {
                    if (SerialOpen())
                    {
                        _isConnected = true;
                        _isWriting = false;
                        _button_Start.Text = LocalText.GetInstance().GetAppText("Idiom_Disconnect");
                        DisableUIComponent();

                        _buffer.Clear();

                        // One more than the count of whole frames. Example: 100 entries give 16 +
                        // 1 = 17, the number of frames needed.
                        _toolStripProgressBar.Maximum = (_writeDataList.Count / WriteDataSize) + 1;
                        _toolStripProgressBar.Value = 0;

                        SettingDisplayPCBResetButton();

                        // The worker starts last, after _buffer is cleared, so received bytes meet
                        // fresh frame state.
                        _backgroundWorker.RunWorkerAsync();

                    }
                    else
                    {
                        MessageBox.Show(LocalText.GetInstance().GetAppText("GeneralMsg_CheckCommunication")
                                , LocalText.GetInstance().GetAppText("DlgEEPROMWriter_Title")
                                , MessageBoxButtons.OK
                                , MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    MessageBox.Show(LocalText.GetInstance().GetAppText("DlgEEPROMWriter_MsgSelectFile")
                                , LocalText.GetInstance().GetAppText("DlgEEPROMWriter_Title")
                                , MessageBoxButtons.OK
                                , MessageBoxIcon.Warning);
                }
            }
            else
            {
                StopWritingProcess();
            }
        }

        private void _button_OpenFile_Click(object sender, EventArgs e)
        {
            if (_openFileDialog.ShowDialog() == DialogResult.OK)
            {
                OpenFileName = _openFileDialog.FileName;

                // The checksum pass overwrites the last loaded entry's value before the rows are
                // shown. The list view and the sent frames both carry that computed value.
                SetWriteEEPROMDataList(OpenFileName);
                CalcCheckSumEEPROMData();
                SetListView();
            }
        }

        private void _comboBox_ComPort_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComPort = _comboBox_ComPort.Text.ExtractValidPortNum();
        }

        private void _comboBox_BaudRate_SelectedIndexChanged(object sender, EventArgs e)
        {
            BaudRate = Convert.ToInt32(_comboBox_BaudRate.Text);
        }

        private void _button_Clear_Click(object sender, System.EventArgs e)
        {
            _richTextBox.Clear();
        }

        private void _button_PcbReset_Click(object sender, EventArgs e)
        {
            SendPacket(false, _pcbResetPacket, _pcbResetPacket.Length);
        }

        private void _checkBox_DVM_CheckedChanged(object sender, EventArgs e)
        {
            SettingDisplayPCBResetButton();
        }

        private void EepromWriterView_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Closing the form releases the timers, the worker and the port through Close.
            Close();
        }

        private void _numericUpDown_Delay_ValueChanged(object sender, EventArgs e)
        {
            // The control holds seconds with three decimals, up to 10, so 0.25 becomes 250 ms. The
            // delay applies before each write once writing has begun.
            _delay = (int)(Convert.ToDouble(_numericUpDown_Delay.Value) * 1000);
        }
        #endregion

        private void EepromWriterView_Load(object sender, EventArgs e)
        {

        }
    }
}
