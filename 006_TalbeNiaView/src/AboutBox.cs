using System;
using System.Drawing;
using System.Windows.Forms;
using TalbeNia.Shared;

namespace TalbeNia.View
{
    /// <summary>
    /// Shows the program name, its version and the user level. Double-clicking the version while
    /// holding Ctrl and Shift is the hidden service unlock: it raises AdvancedUser once.
    /// </summary>
    public class AboutBox : Form
    {
        #region Fields
        private UserInfo _user;
        private string _version;

        private Label _programNameLabel;
        private Label _versionLabel;
        private Label _userLevelLabel;
        private Button _okButton;
        #endregion

        #region Events
        /// <summary>
        /// The service unlock was done; the handler raises the user level. The licence is left as
        /// it is.
        /// </summary>
        public event EventHandler AdvancedUser;
        #endregion

        #region Constructors
        public AboutBox(UserInfo user, string version)
        {
            _user = user;
            _version = version;

            InitializeComponent();
            ShowUserLevel();
        }
        #endregion

        #region Component layout
        private void InitializeComponent()
        {
            LocalText text = LocalText.GetInstance();

            _programNameLabel = new Label();
            _versionLabel = new Label();
            _userLevelLabel = new Label();
            _okButton = new Button();
            SuspendLayout();

            _programNameLabel.Font = new Font(Font.FontFamily, 14F, FontStyle.Bold);
            _programNameLabel.Location = new Point(16, 16);
            _programNameLabel.Size = new Size(300, 30);
            _programNameLabel.Text = text.GetAppText("Idiom_ProgramName");

            _versionLabel.Location = new Point(18, 56);
            _versionLabel.Size = new Size(298, 20);
            _versionLabel.Text = text.GetAppText("DlgAbout_Version") + " " + _version;
            _versionLabel.DoubleClick += new EventHandler(_versionLabel_DoubleClick);

            _userLevelLabel.Location = new Point(18, 80);
            _userLevelLabel.Size = new Size(298, 20);

            _okButton.DialogResult = DialogResult.OK;
            _okButton.Location = new Point(236, 116);
            _okButton.Size = new Size(80, 26);
            _okButton.Text = text.GetAppText("Idiom_OK");

            AcceptButton = _okButton;
            CancelButton = _okButton;
            ClientSize = new Size(332, 156);
            Controls.Add(_programNameLabel);
            Controls.Add(_versionLabel);
            Controls.Add(_userLevelLabel);
            Controls.Add(_okButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = text.GetAppText("DlgAbout_Title");
            ResumeLayout(false);
        }
        #endregion

        #region Methods
        private void ShowUserLevel()
        {
            string level;
            switch (_user)
            {
                case UserInfo.General:
                    level = "DlgAbout_UserLicensed";
                    break;
                case UserInfo.Advanced:
                    level = "DlgAbout_UserService";
                    break;
                default:
                    level = "DlgAbout_UserUnlicensed";
                    break;
            }
            LocalText text = LocalText.GetInstance();
            _userLevelLabel.Text = text.GetAppText("DlgAbout_UserLevel") + ": " + text.GetAppText(level);
        }
        #endregion

        #region event
        private void _versionLabel_DoubleClick(object sender, EventArgs e)
        {
            Keys both = Keys.Control | Keys.Shift;
            if ((Control.ModifierKeys & both) != both || _user == UserInfo.Advanced)
            {
                return;
            }

            _user = UserInfo.Advanced;
            ShowUserLevel();

            if (AdvancedUser != null)
            {
                AdvancedUser(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
