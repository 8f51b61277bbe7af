using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalbeNia.View
{
    /// <summary>
    /// A small modeless "busy" box with a running marquee bar. It has no close box: the caller
    /// shows it with Show() and hides it with Hide(), and may show it again.
    /// </summary>
    public class ProgressBarView : Form
    {
        #region Fields
        private Label _subjectLabel;
        private Label _messageLabel;
        private ProgressBar _progressBar;
        /// <summary>
        /// Mono draws a marquee bar from its Value and does not move it; this timer moves the Value
        /// while the box is shown. Windows ignores the Value of a marquee bar.
        /// </summary>
        private Timer _marqueeTimer;
        #endregion

        #region Constructors
        public ProgressBarView(string title, string subject, string message)
        {
            // The caption is set before the size: a form with no control box and no text has no
            // caption, and one added later would take its height from the client area.
            Text = title;
            InitializeComponent();

            _subjectLabel.Text = subject;
            _messageLabel.Text = message;
        }
        #endregion

        #region Methods
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _marqueeTimer.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component layout
        private void InitializeComponent()
        {
            _subjectLabel = new Label();
            _messageLabel = new Label();
            _progressBar = new ProgressBar();
            _marqueeTimer = new Timer();
            SuspendLayout();

            _subjectLabel.Font = new Font(Font, FontStyle.Bold);
            _subjectLabel.Location = new Point(14, 12);
            _subjectLabel.Size = new Size(332, 20);

            _messageLabel.Location = new Point(14, 36);
            _messageLabel.Size = new Size(332, 36);

            _progressBar.Location = new Point(14, 78);
            _progressBar.Size = new Size(332, 20);
            _progressBar.Style = ProgressBarStyle.Marquee;
            _progressBar.MarqueeAnimationSpeed = 30;

            _marqueeTimer.Interval = 100;
            _marqueeTimer.Tick += new EventHandler(_marqueeTimer_Tick);

            ClientSize = new Size(360, 112);
            Controls.Add(_subjectLabel);
            Controls.Add(_messageLabel);
            Controls.Add(_progressBar);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            FormClosing += new FormClosingEventHandler(ProgressBarView_FormClosing);
            VisibleChanged += new EventHandler(ProgressBarView_VisibleChanged);
            ResumeLayout(false);
        }
        #endregion

        #region event
        private void ProgressBarView_VisibleChanged(object sender, EventArgs e)
        {
            _marqueeTimer.Enabled = Visible;
        }

        private void _marqueeTimer_Tick(object sender, EventArgs e)
        {
            _progressBar.Value = (_progressBar.Value + 5) % (_progressBar.Maximum + 1);
        }

        private void ProgressBarView_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The user cannot close the box (e.g. with Alt+F4): the caller hides it when the work ends.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
            }
        }
        #endregion
    }
}
