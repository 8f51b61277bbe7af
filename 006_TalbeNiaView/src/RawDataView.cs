using System;
using System.Drawing;
using System.Windows.Forms;
using TalbeNia.Service;
using TalbeNia.Shared;

namespace TalbeNia.View
{
    /// <summary>
    /// Shows each received frame as a line of its time and content bytes in hex, newest last.
    /// Lines are added only while the window is visible; closing it only hides it.
    /// </summary>
    public class RawDataView : Form
    {
        #region Fields
        /// <summary>
        /// The oldest lines are dropped past this many.
        /// </summary>
        private const int MaxLines = 2000;

        private bool _isSubscribed;

        private ListBox _listBox;
        #endregion

        #region Constructors
        public RawDataView()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Starts following the received frames.
        /// </summary>
        public void Initialize()
        {
            if (!_isSubscribed)
            {
                ServiceManager.CommunicationService.PacketReceived += new EventHandler<PacketReceivedEventArgs>(CommunicationService_PacketReceived);
                _isSubscribed = true;
            }
        }

        public void Clear()
        {
            _listBox.Items.Clear();
        }

        /// <summary>
        /// Shows the window if it is hidden, hides it otherwise.
        /// </summary>
        public void ToggleShow()
        {
            if (Visible)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }

        private void AddLine(string line)
        {
            if (!Visible)
            {
                return;
            }

            _listBox.BeginUpdate();
            _listBox.Items.Add(line);
            while (_listBox.Items.Count > MaxLines)
            {
                _listBox.Items.RemoveAt(0);
            }
            _listBox.EndUpdate();
            _listBox.TopIndex = _listBox.Items.Count - 1;
        }
        #endregion

        #region Component layout
        private void InitializeComponent()
        {
            _listBox = new ListBox();
            SuspendLayout();

            _listBox.Dock = DockStyle.Fill;
            _listBox.Font = new Font(FontFamily.GenericMonospace, 9F);
            _listBox.IntegralHeight = false;

            ClientSize = new Size(520, 360);
            Controls.Add(_listBox);
            ShowInTaskbar = false;
            Text = LocalText.GetInstance().GetAppText("DlgRawData_Title");
            FormClosing += new FormClosingEventHandler(RawDataView_FormClosing);
            ResumeLayout(false);
        }
        #endregion

        #region event
        private void CommunicationService_PacketReceived(object sender, PacketReceivedEventArgs e)
        {
            if (e.Packet == null || IsDisposed || !IsHandleCreated || !Visible)
            {
                return;
            }

            string line = e.TimeStamp.ToString("HH:mm:ss.ff") + "  " + e.Packet.ToString(e.Packet.Length, " ");
            if (InvokeRequired)
            {
                try
                {
                    BeginInvoke(new Action<string>(AddLine), line);
                }
                catch (InvalidOperationException)
                {
                    // The handle went away meanwhile.
                }
            }
            else
            {
                AddLine(line);
            }
        }

        private void RawDataView_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing by the user only hides the window, so it can be shown again; the program's
            // own closing goes through.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
        #endregion
    }
}
