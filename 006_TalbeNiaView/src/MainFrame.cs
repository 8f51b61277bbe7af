using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinDock;
using TalbeNia.Shared;

namespace TalbeNia.View
{
    /// <summary>
    /// The main window: the ribbon, the dock panes of the gadget frames and the status bar with
    /// the version, the port, the communication lamp and the command panel.
    /// </summary>
    public partial class MainFrame : Form
    {
        private bool _isFlickering;

        public MainFrame()
        {
            InitializeComponent();
            FlickerTimer.FlickerToggled += new System.EventHandler<BoolEventArgs>(FlickerTimer_FlickerToggled);
        }

        /// <summary>
        /// Removes the panes of the gadget frames.
        /// </summary>
        public void Initialize()
        {
            _ultraDockManager.RemoveAllPanes();
        }

        public void DisplayVersionAtStatusBar(string version)
        {
            _statusBar.Panels[VersionPanel].Text = "Ver. " + version;
        }

        public void DisplayCOMPortAtStatusBar(string port)
        {
            _statusBar.Panels[PortPanel].Text = port;
        }

        /// <summary>
        /// The title shows the current project.
        /// </summary>
        public void DisplayMainTitle(string title)
        {
            Text = LocalText.GetInstance().GetAppText("Idiom_ProgramName") + " - " + title;
            _statusBar.Panels[ProjectPanel].Text = title;
        }

        public void AddPanel(DockableControlPane pane, DockedLocation location)
        {
            _ultraDockManager.DockControlPane(pane, location);
        }

        /// <summary>
        /// The communication lamp: Update flashes it green, Normal keeps it blue, Shuffle makes it
        /// blink red.
        /// </summary>
        public void ShowStatusCommunication(CommunicationStatusColor color)
        {
            switch (color)
            {
                case CommunicationStatusColor.Update:
                    StopFlicker();
                    SetLamp(Color.LimeGreen);
                    break;
                case CommunicationStatusColor.Normal:
                    StopFlicker();
                    SetLamp(Color.RoyalBlue);
                    break;
                case CommunicationStatusColor.Shuffle:
                    if (!_isFlickering)
                    {
                        _isFlickering = true;
                        FlickerTimer.Start();
                    }
                    break;
            }
        }

        /// <summary>
        /// The lamp's blinking is shared by the program, so a closed window leaves it.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            StopFlicker();
            FlickerTimer.FlickerToggled -= new System.EventHandler<BoolEventArgs>(FlickerTimer_FlickerToggled);
            base.OnFormClosed(e);
        }

        private void StopFlicker()
        {
            if (_isFlickering)
            {
                _isFlickering = false;
                FlickerTimer.Stop();
            }
        }

        private void SetLamp(Color color)
        {
            _statusBar.Panels[LampPanel].Appearance.BackColor = color;
        }

        private void FlickerTimer_FlickerToggled(object sender, BoolEventArgs e)
        {
            SetLamp(e.Boolean ? Color.Red : Color.DarkGray);
        }
    }
}
