using System;
using System.Drawing;
using System.Windows.Forms;
using TalbeNia.Shared;

namespace TalbeNia.View
{
    /// <summary>
    /// The replay control: a Play/Pause toggle, a seek bar over [StartTime, EndTime] with one step a
    /// second, and the current and end time. The setters may be called from any thread.
    /// </summary>
    public class RecordPlayer : UserControl
    {
        #region Fields
        private bool _isPlayOn;
        private DateTime _startTime;
        private DateTime _endTime;
        private DateTime _currentTime;
        /// <summary>
        /// True while the user holds the bar with the mouse; CurrentTime does not move it then.
        /// </summary>
        private bool _isDragging;
        private int _valueAtMouseDown;
        /// <summary>
        /// The bar's value after the last change, to tell a keyboard step's size.
        /// </summary>
        private int _lastValue;

        private Button _playButton;
        private TrackBar _seekBar;
        private Label _timeLabel;
        #endregion

        #region Events
        /// <summary>
        /// The Play/Pause button was pressed; IsPlayOn already holds the new state.
        /// </summary>
        public event EventHandler<BoolEventArgs> PlayButtonPressed;
        /// <summary>
        /// The user moved the seek bar: raised when the mouse lets go of it or on a keyboard step.
        /// </summary>
        public event EventHandler<SeekBarMoveEventArgs> SeekBarMoved;
        #endregion

        #region Constructors
        public RecordPlayer()
        {
            InitializeComponent();
            ApplyState();
        }
        #endregion

        #region Properties
        public bool IsPlayOn
        {
            get { return _isPlayOn; }
            set { _isPlayOn = value; UpdateView(); }
        }

        public DateTime StartTime
        {
            set { _startTime = value; UpdateView(); }
        }

        public DateTime EndTime
        {
            set { _endTime = value; UpdateView(); }
        }

        /// <summary>
        /// Moves the bar, unless the user is dragging it, and the time shown.
        /// </summary>
        public DateTime CurrentTime
        {
            set { _currentTime = value; UpdateView(); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Shows the stored state on the UI thread; before the handle exists OnHandleCreated does.
        /// </summary>
        private void UpdateView()
        {
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }
            if (InvokeRequired)
            {
                try
                {
                    BeginInvoke(new MethodInvoker(ApplyState));
                }
                catch (InvalidOperationException)
                {
                    // The handle went away meanwhile.
                }
                return;
            }
            ApplyState();
        }

        private void ApplyState()
        {
            _playButton.Text = LocalText.GetInstance().GetAppText(_isPlayOn ? "RecordPlayer_PauseBtn" : "RecordPlayer_PlayBtn");

            int maximum = Math.Max(0, (int)(_endTime - _startTime).TotalSeconds);
            if (_seekBar.Maximum != maximum)
            {
                _seekBar.Value = Math.Min(_seekBar.Value, maximum);
                _seekBar.Maximum = maximum;
            }
            if (!_isDragging)
            {
                int value = (int)(_currentTime - _startTime).TotalSeconds;
                _seekBar.Value = Math.Max(0, Math.Min(maximum, value));
                _lastValue = _seekBar.Value;
            }
            ShowTime(_isDragging ? TimeAt(_seekBar.Value) : _currentTime);
        }

        private void ShowTime(DateTime time)
        {
            _timeLabel.Text = time.ToString("HH:mm:ss") + " / " + _endTime.ToString("HH:mm:ss");
        }

        private DateTime TimeAt(int value)
        {
            return _startTime.AddSeconds(value);
        }

        private void RaiseSeekBarMoved(bool shortMove)
        {
            _lastValue = _seekBar.Value;
            if (SeekBarMoved != null)
            {
                SeekBarMoved(this, new SeekBarMoveEventArgs(TimeAt(_seekBar.Value), shortMove));
            }
        }

        private void EndDrag()
        {
            if (!_isDragging)
            {
                return;
            }
            _isDragging = false;
            if (_seekBar.Value != _valueAtMouseDown)
            {
                RaiseSeekBarMoved(false);
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            ApplyState();
        }
        #endregion

        #region Component layout
        private void InitializeComponent()
        {
            _playButton = new Button();
            _seekBar = new TrackBar();
            _timeLabel = new Label();
            SuspendLayout();

            _playButton.Location = new Point(4, 16);
            _playButton.Size = new Size(70, 28);
            _playButton.Click += new EventHandler(_playButton_Click);

            _seekBar.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            _seekBar.LargeChange = 60;
            _seekBar.Location = new Point(78, 14);
            _seekBar.Maximum = 0;
            _seekBar.Size = new Size(210, 45);
            _seekBar.SmallChange = 1;
            _seekBar.TickStyle = TickStyle.None;
            _seekBar.MouseDown += new MouseEventHandler(_seekBar_MouseDown);
            _seekBar.MouseUp += new MouseEventHandler(_seekBar_MouseUp);
            _seekBar.MouseCaptureChanged += new EventHandler(_seekBar_MouseCaptureChanged);
            _seekBar.Scroll += new EventHandler(_seekBar_Scroll);

            _timeLabel.Anchor = AnchorStyles.Right | AnchorStyles.Top;
            _timeLabel.Location = new Point(292, 20);
            _timeLabel.Size = new Size(124, 20);
            _timeLabel.TextAlign = ContentAlignment.MiddleCenter;

            Controls.Add(_playButton);
            Controls.Add(_seekBar);
            Controls.Add(_timeLabel);
            Size = new Size(420, 60);
            ResumeLayout(false);
        }
        #endregion

        #region event
        private void _playButton_Click(object sender, EventArgs e)
        {
            _isPlayOn = !_isPlayOn;
            ApplyState();
            if (PlayButtonPressed != null)
            {
                PlayButtonPressed(this, new BoolEventArgs(_isPlayOn));
            }
        }

        private void _seekBar_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && !_isDragging)
            {
                _isDragging = true;
                _valueAtMouseDown = _lastValue;
            }
        }

        private void _seekBar_MouseUp(object sender, MouseEventArgs e)
        {
            EndDrag();
        }

        private void _seekBar_MouseCaptureChanged(object sender, EventArgs e)
        {
            if (!_seekBar.Capture)
            {
                EndDrag();
            }
        }

        private void _seekBar_Scroll(object sender, EventArgs e)
        {
            if (_isDragging)
            {
                // Only the time shown follows the drag; the move is reported on release.
                ShowTime(TimeAt(_seekBar.Value));
                return;
            }
            // A keyboard or wheel step: small when it is one small change.
            bool shortMove = Math.Abs(_seekBar.Value - _lastValue) <= _seekBar.SmallChange;
            ShowTime(TimeAt(_seekBar.Value));
            RaiseSeekBarMoved(shortMove);
        }
        #endregion
    }
}
