/*
 * Builds a three-page wizard form in code and moves through it with Back and Next, using the
 * ReportWizardDisplayStage value as the index of the visible page. Each opening resets the date
 * and the auto-check state. The device page is refilled from DeviceUnitService on every visit. The
 * auto-check page asks DeviceErrorHistoryService for the history, and that service's
 * ErrorHistoryBackupRun event then moves the state to Receiving or Completed. On the last page
 * Next stays disabled until Completed and acts as Save, writing the installation fields, the
 * devices and the first error table as tab-separated text.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using TalbeNia.Service;
using TalbeNia.Shared;
using TalbeNia.View;

namespace TalbeNia.Controller
{
    /// <summary>
    /// The report wizard: the installation data, the devices found, and the auto-check result read
    /// from the first outdoor unit's error history, then a report of the three pages saved in the
    /// report folder.
    /// </summary>
    public class ReportWizardController
    {
        private MainFrame _mainFrame;
        private Form _wizard;
        private Panel[] _pages;
        private Button _backButton;
        private Button _nextButton;
        private Label _statusLabel;
        private TextBox _siteTextBox;
        private TextBox _installerTextBox;
        private TextBox _dateTextBox;
        private ListView _deviceListView;
        private DataGridView _autoCheckGrid;
        /// <summary>
        /// Also used as the index into _pages, so the enum's order must match the order in which
        /// the pages are put into _pages.
        /// </summary>
        private ReportWizardDisplayStage _stage;
        private AutoCheckModeState _autoCheckState;

        /// <summary>
        /// Raised when the wizard is closed.
        /// </summary>
        public event EventHandler ReportWizardClosed;

        public ReportWizardController(MainFrame mainFrame)
        {
            _mainFrame = mainFrame;
            // Must run before any history event can arrive, because ShowAutoCheckState uses the
            // label and the Next button that CreateWizard makes.
            CreateWizard();
            ServiceManager.DeviceErrorHistoryService.ErrorHistoryBackupRun += new EventHandler<BoolEventArgs>(DeviceErrorHistoryService_ErrorHistoryBackupRun);
        }

        public ReportWizardDisplayStage Stage
        {
            get { return _stage; }
        }

        public AutoCheckModeState AutoCheckState
        {
            get { return _autoCheckState; }
        }

        /// <summary>
        /// Shows the wizard at its first page, or hides it.
        /// </summary>
        public void ToggleShow(bool show)
        {
            if (show)
            {
                _dateTextBox.Text = DateTime.Today.ToString("yyyy-MM-dd");
                // Reset on every opening, so the first visit to the auto-check page sends a fresh
                // history request.
                _autoCheckState = AutoCheckModeState.NotCompleted;
                ShowStage(ReportWizardDisplayStage.InstallationDisplay);
                // Modeless, with the main frame as its owner.
                _wizard.Show(_mainFrame);
            }
            else
            {
                _wizard.Hide();
            }
        }

        /// <summary>
        /// Goes to a page; the device page lists the units found, and the auto-check page asks the
        /// outdoor unit for its history the first time it is shown.
        /// </summary>
        public void ShowStage(ReportWizardDisplayStage stage)
        {
            _stage = stage;
            for (int i = 0; i < _pages.Length; i++)
            {
                // Exactly one page is visible: page i shows when i equals the stage value, so the
                // second stage shows the second panel.
                _pages[i].Visible = i == (int)stage;
            }
            // Back is disabled on the first page, so the Back handler's _stage - 1 cannot go below
            // the first stage.
            _backButton.Enabled = stage != ReportWizardDisplayStage.InstallationDisplay;
            // On the last page Next is relabelled Save; _nextButton_Click checks the same stage to
            // decide between saving and moving on.
            _nextButton.Text = LocalText.GetInstance().GetAppText(stage == ReportWizardDisplayStage.AutoCheckResult ? "DlgReportWizard_Save" : "DlgReportWizard_Next");

            if (stage == ReportWizardDisplayStage.DeviceDisplay)
            {
                // Rebuilt on every visit so it matches the devices known now. Address is shown as
                // two hex digits and UserAddress as two decimal digits, so 32 and 5 give "20" and
                // "05".
                _deviceListView.Items.Clear();
                foreach (DeviceUnit device in ServiceManager.DeviceUnitService.Devices.Values)
                {
                    _deviceListView.Items.Add(new ListViewItem(new string[] { device.DeviceType, string.Format("{0:X2}", device.Address), string.Format("{0:D2}", device.UserAddress) }));
                }
            }
            else if (stage == ReportWizardDisplayStage.AutoCheckResult && _autoCheckState == AutoCheckModeState.NotCompleted)
            {
                // Sent only while NotCompleted, so coming back to this page while Receiving or
                // after Completed does not ask again.
                ServiceManager.DeviceErrorHistoryService.SendRequestErrorHistory();
            }
            // Runs for every stage, so the Next button's enabled state follows the page just
            // shown.
            ShowAutoCheckState();
        }

        /// <summary>
        /// Writes the three pages to a text file in the report folder and gives its path.
        /// </summary>
        public string SaveReport()
        {
            StringBuilder report = new StringBuilder();
            // Sections follow the page order, each headed by its localized title in brackets.
            report.AppendLine("[" + LocalText.GetInstance().GetAppText("DlgReportWizard_Installation") + "]");
            report.AppendLine(LocalText.GetInstance().GetAppText("Idiom_Model") + "\t" + ServiceManager.CurrentProject.RegionalName);
            report.AppendLine(LocalText.GetInstance().GetAppText("DlgReportWizard_Site") + "\t" + _siteTextBox.Text);
            report.AppendLine(LocalText.GetInstance().GetAppText("DlgReportWizard_Installer") + "\t" + _installerTextBox.Text);
            report.AppendLine(LocalText.GetInstance().GetAppText("DlgReportWizard_Date") + "\t" + _dateTextBox.Text);
            report.AppendLine();
            report.AppendLine("[" + LocalText.GetInstance().GetAppText("DlgReportWizard_Devices") + "]");
            foreach (DeviceUnit device in ServiceManager.DeviceUnitService.Devices.Values)
            {
                // Writes only the type and the hex address; the unit number shown on the device
                // page is not included.
                report.AppendLine(device.DeviceType + "\t" + string.Format("{0:X2}", device.Address));
            }
            report.AppendLine();
            report.AppendLine("[" + LocalText.GetInstance().GetAppText("DlgReportWizard_AutoCheck") + "]");
            // The status text is copied from the label, so it reflects the state at the moment of
            // saving.
            report.AppendLine(_statusLabel.Text);
            // This is the same table the grid is bound to. Its columns are read by name, and a
            // name the table lacks makes the DataRow indexer throw.
            DataTable table = ServiceManager.DeviceErrorHistoryService.ErrorDataTable[0];
            foreach (DataRow row in table.Rows)
            {
                report.AppendLine(row["시간"] + "\t" + row["Error Code"] + "\t" + row["Error Unit"] + "\t" + row["냉난방"]);
            }

            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + FilePathName.reportDirectory;
            Directory.CreateDirectory(folder);
            // The time stamp goes to the second, so two saves within the same second produce the
            // same path, and File.WriteAllText replaces the first file.
            string path = folder + "\\Report_" + ServiceManager.CurrentProject.Key + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".txt";
            File.WriteAllText(path, report.ToString(), Encoding.UTF8);
            // Returned so that _nextButton_Click can show it in a message box.
            return path;
        }

        private void DeviceErrorHistoryService_ErrorHistoryBackupRun(object sender, BoolEventArgs e)
        {
            // Ignores history runs that were not started for the wizard.
            if (!ServiceManager.DeviceErrorHistoryService.IsReportWizard)
            {
                return;
            }
            // True means a run is under way and false means it has ended. Only ToggleShow sets the
            // state back to NotCompleted.
            _autoCheckState = e.Boolean ? AutoCheckModeState.Receiving : AutoCheckModeState.Completed;
            ShowAutoCheckState();
        }

        private void ShowAutoCheckState()
        {
            // Receiving and NotCompleted each have their own text; in any other state the text is
            // chosen by the service's IsErrorData flag.
            string key = _autoCheckState == AutoCheckModeState.Receiving ? "DlgReportWizard_AutoCheckReceiving"
                       : _autoCheckState == AutoCheckModeState.NotCompleted ? "DlgReportWizard_AutoCheckNotCompleted"
                       : ServiceManager.DeviceErrorHistoryService.IsErrorData ? "DlgReportWizard_AutoCheckNotFound" : "DlgReportWizard_AutoCheckFound";
            _statusLabel.Text = LocalText.GetInstance().GetAppText(key);
            // Next is disabled only on the auto-check page and only until the run has completed,
            // so Save cannot be pressed during a run.
            _nextButton.Enabled = _stage != ReportWizardDisplayStage.AutoCheckResult || _autoCheckState == AutoCheckModeState.Completed;
        }

        #region Window
        private void CreateWizard()
        {
            LocalText text = LocalText.GetInstance();
            // The form must exist before NewPage and NewButton run, because they read its Font and
            // add to its Controls.
            _wizard = new Form();
            _wizard.Text = text.GetAppText("DlgReportWizard_Title");
            _wizard.ClientSize = new Size(520, 360);
            _wizard.FormBorderStyle = FormBorderStyle.FixedDialog;
            _wizard.MaximizeBox = false;
            _wizard.MinimizeBox = false;
            _wizard.StartPosition = FormStartPosition.CenterParent;
            _wizard.FormClosing += new FormClosingEventHandler(_wizard_FormClosing);

            // All pages share the bounds 0, 0, 520, 310 and lie on top of each other; only their
            // visibility decides which one shows.
            Panel installation = NewPage(text.GetAppText("DlgReportWizard_Installation"));
            _siteTextBox = AddField(installation, text.GetAppText("DlgReportWizard_Site"), 40);
            _installerTextBox = AddField(installation, text.GetAppText("DlgReportWizard_Installer"), 75);
            _dateTextBox = AddField(installation, text.GetAppText("DlgReportWizard_Date"), 110);

            Panel devices = NewPage(text.GetAppText("DlgReportWizard_Devices"));
            _deviceListView = new ListView();
            _deviceListView.View = System.Windows.Forms.View.Details;
            _deviceListView.FullRowSelect = true;
            _deviceListView.Columns.Add(text.GetAppText("DlgReportWizard_DeviceType"), 200);
            _deviceListView.Columns.Add(text.GetDomainText("Idiom_Address"), 100);
            _deviceListView.Columns.Add(text.GetAppText("DlgReportWizard_UnitNumber"), 100);
            _deviceListView.SetBounds(10, 40, 480, 250);
            devices.Controls.Add(_deviceListView);

            Panel autoCheck = NewPage(text.GetAppText("DlgReportWizard_AutoCheck"));
            _statusLabel = new Label();
            _statusLabel.SetBounds(10, 40, 480, 20);
            _autoCheckGrid = new DataGridView();
            _autoCheckGrid.ReadOnly = true;
            _autoCheckGrid.AllowUserToAddRows = false;
            _autoCheckGrid.RowHeadersVisible = false;
            // Bound once here; rows added later to this same table appear in the grid without
            // rebinding.
            _autoCheckGrid.DataSource = ServiceManager.DeviceErrorHistoryService.ErrorDataTable[0];
            _autoCheckGrid.SetBounds(10, 65, 480, 225);
            autoCheck.Controls.Add(_statusLabel);
            autoCheck.Controls.Add(_autoCheckGrid);

            // The order must match ReportWizardDisplayStage, because ShowStage compares each index
            // with the stage value.
            _pages = new Panel[] { installation, devices, autoCheck };
            foreach (Panel page in _pages)
            {
                _wizard.Controls.Add(page);
            }

            // The buttons sit at y 320, just below the 310-high pages, inside the 360-high client
            // area.
            _backButton = NewButton(text.GetAppText("DlgReportWizard_Back"), 250);
            _backButton.Click += (sender, e) => ShowStage(_stage - 1);
            _nextButton = NewButton(text.GetAppText("DlgReportWizard_Next"), 340);
            _nextButton.Click += new EventHandler(_nextButton_Click);
            Button closeButton = NewButton(text.GetAppText("DlgReportWizard_Close"), 430);
            // Closing leads to _wizard_FormClosing, which hides the wizard instead of disposing
            // it.
            closeButton.Click += (sender, e) => _wizard.Close();
        }

        private Panel NewPage(string title)
        {
            Panel page = new Panel();
            page.SetBounds(0, 0, 520, 310);
            Label titleLabel = new Label();
            titleLabel.Text = title;
            titleLabel.Font = new Font(_wizard.Font, FontStyle.Bold);
            titleLabel.SetBounds(10, 10, 480, 20);
            page.Controls.Add(titleLabel);
            return page;
        }

        private TextBox AddField(Panel page, string caption, int top)
        {
            Label label = new Label();
            label.Text = caption;
            label.SetBounds(10, top + 3, 120, 20);
            TextBox textBox = new TextBox();
            textBox.SetBounds(140, top, 350, 20);
            page.Controls.Add(label);
            page.Controls.Add(textBox);
            return textBox;
        }

        private Button NewButton(string caption, int left)
        {
            Button button = new Button();
            button.Text = caption;
            button.SetBounds(left, 320, 80, 28);
            _wizard.Controls.Add(button);
            return button;
        }

        private void _nextButton_Click(object sender, EventArgs e)
        {
            if (_stage == ReportWizardDisplayStage.AutoCheckResult)
            {
                // The message shows the saved file's path, and the wizard stays open afterwards.
                MessageBox.Show(SaveReport(), _wizard.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                ShowStage(_stage + 1);
            }
        }

        /// <summary>
        /// Closing only hides the wizard, so it can be shown again.
        /// </summary>
        private void _wizard_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user close is turned into a hide; other close reasons, such as the
            // application exiting, let the form close for real.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                _wizard.Hide();
                if (ReportWizardClosed != null)
                {
                    ReportWizardClosed(this, EventArgs.Empty);
                }
            }
        }
        #endregion
    }
}
