using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinDock;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.UltraWinToolbars;
using TalbeNia.Shared;

namespace TalbeNia.View
{
    partial class MainFrame
    {
        /// <summary>
        /// Bits of a tool's Tag that tell when the ribbon controller switches it: disabled at
        /// launch, enabled in replay, enabled on the RS-485 link, disabled when the link closes,
        /// disabled in replay.
        /// </summary>
        private const int DisableWhenLaunch = 0x01, EnableWhenReplay = 0x02, EnableWhen485Comm = 0x04,
                          DisableWhenCommClosed = 0x08, DisableWhenReplay = 0x10;
        private const int NeedsLink = DisableWhenLaunch | EnableWhen485Comm | DisableWhenCommClosed | DisableWhenReplay;
        private const int NeedsLinkOrReplay = DisableWhenLaunch | EnableWhenReplay | EnableWhen485Comm | DisableWhenCommClosed;

        /// <summary>
        /// Status bar panels; the command panel must stay at index 6.
        /// </summary>
        private const int ProjectPanel = 0, VersionPanel = 2, PortPanel = 3, LampPanel = 5, CommandPanel = 6;

        private System.ComponentModel.IContainer components = null;

        public UltraToolbarsManager _uiRibbonManager;
        public UltraDockManager _ultraDockManager;
        public UltraStatusBar _statusBar;
        private RecordPlayer _recordPlayer;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            _uiRibbonManager = new UltraToolbarsManager(components);
            _ultraDockManager = new UltraDockManager(components);
            _statusBar = new UltraStatusBar();
            _recordPlayer = new RecordPlayer();
            SuspendLayout();

            #region Tools
            AddTool(new PopupMenuTool("Open Project"), "MainFrame_OpenProject", null);
            AddTool(new ButtonTool("Connect"), "Idiom_Connect", null);
            AddTool(new ButtonTool("Open Record File"), "MainFrame_OpenRecordFile", null);
            AddTool(new LabelTool("Recently Used"), "MainMenu_RecentlyUsed", null);
            AddTool(new PopupMenuTool("Recently Used Files"), "MainFrame_RecentlyUsedFiles", null);
            AddTool(new ListTool("Recently used list"), "MainMenu_RecentlyUsed", null);
            AddTool(new ButtonTool("Options"), "Idiom_Option", null);
            AddTool(new ButtonTool("Close"), "MainFrame_Close", null);

            AddTool(new ButtonTool("MenuHome_SerialPort_Connect"), "Idiom_Connect", null);
            AddTool(new PopupMenuTool("Select Port"), "MainFrame_SelectPort", null);
            AddTool(new ListTool("Port Name"), "Idiom_Port", null);
            AddTool(new ButtonTool("DefaultDisplay"), "MainFrame_DefaultDisplay", null);
            AddTool(new ButtonTool("RawdataViewer"), "MainFrame_RawdataViewer", NeedsLinkOrReplay);

            AddTool(new ButtonTool("Start Backup"), "MenuBackup_Network_Start", NeedsLink);
            AddTool(new ButtonTool("Open directory"), "MainFrame_OpenDirectory", null);
            AddTool(new ButtonTool("Abnormal Data Backup"), "MainFrame_AbnormalDataBackup", NeedsLink);
            AddTool(new ButtonTool("Report Wizard"), "MainFrame_ReportWizard", NeedsLink);

            AddTool(new ButtonTool("Controller"), "MenuAddOn_Tools_Controller", NeedsLink);
            AddTool(new ButtonTool("Tracking Detect"), "MainFrame_TrackingDetect", DisableWhenLaunch | EnableWhen485Comm | DisableWhenCommClosed);
            AddTool(new ButtonTool("Auto Start Up Result"), "MainFrame_AutoStartUpResult", NeedsLinkOrReplay);
            AddTool(new ButtonTool("Refrigerant Detect"), "MainFrame_RefrigerantDetect", DisableWhenLaunch | DisableWhenCommClosed | DisableWhenReplay);
            AddTool(new ButtonTool("IndoorOptionWriter"), "MenuAddOn_Tools_IndoorOptionWriter", null);
            AddTool(new ButtonTool("EEPROM Writer"), "DlgEEPROMWriter_Title", null);

            AddTool(new ButtonTool("Manual"), "MainFrame_Manual", null);
            AddTool(new ButtonTool("Error code"), "MainFrame_ErrorCode", null);
            AddTool(new ButtonTool("Range of valid value"), "MainFrame_ValidRange", null);
            AddTool(new ButtonTool("AboutTalbeNia"), "MainFrame_About", null);

            ControlContainerTool playerTool = new ControlContainerTool("ReplayControlContainer");
            playerTool.Control = _recordPlayer;
            AddTool(playerTool, "MainFrame_Replay", null);
            AddTool(new ButtonTool("SpeedDown"), "MainFrame_SpeedDown", null);
            AddTool(new LabelTool("SpeedLabel"), "MainFrame_SpeedLabel", null);
            AddTool(new ButtonTool("SpeedUp"), "MainFrame_SpeedUp", null);

            _uiRibbonManager.Tools["MenuHome_SerialPort_Connect"].SharedProps.AppearancesLarge.Appearance.Image = Properties.Resources.Connect_Serial;
            _uiRibbonManager.Tools["Start Backup"].SharedProps.AppearancesLarge.Appearance.Image = Properties.Resources.Play_Backup;
            ((PopupMenuTool)_uiRibbonManager.Tools["Select Port"]).Tools.AddTool("Port Name");
            ((PopupMenuTool)_uiRibbonManager.Tools["Recently Used Files"]).Tools.AddTool("Recently used list");
            _uiRibbonManager.OptionSets.Add(new OptionSet("Projects"));
            #endregion

            #region Ribbon
            AddTab("File", "MainFrame_TabFile",
                   AddGroup("Project", "MainFrame_GroupProject", "Open Project", "Connect"),
                   AddGroup("Record", "MainFrame_GroupRecord", "Open Record File", "Recently Used", "Recently Used Files"),
                   AddGroup("Program", "MainFrame_GroupProgram", "Options", "Close"));
            AddTab("Home", "MainFrame_TabHome",
                   AddGroup("Communication", "MainFrame_GroupCommunication", "MenuHome_SerialPort_Connect", "Select Port"),
                   AddGroup("Display", "MainFrame_GroupDisplay", "DefaultDisplay", "RawdataViewer"));
            AddTab("Backup", "MainFrame_TabBackup",
                   AddGroup("Network", "MainFrame_GroupNetwork", "Start Backup", "Open directory"),
                   AddGroup("Unit", "MainFrame_GroupUnit", "Abnormal Data Backup", "Report Wizard"));
            AddTab("AddOn Tools", "MainFrame_TabAddOnTools",
                   AddGroup("Monitoring", "MainFrame_GroupMonitoring", "Controller", "Tracking Detect", "Auto Start Up Result", "Refrigerant Detect"),
                   AddGroup("Writing", "MainFrame_GroupWriting", "IndoorOptionWriter", "EEPROM Writer"));
            AddTab("Help", "MainFrame_TabHelp",
                   AddGroup("Documents", "MainFrame_GroupDocuments", "Manual", "Error code", "Range of valid value"),
                   AddGroup("About", "MainFrame_GroupAbout", "AboutTalbeNia"));
            AddTab("Replay", "MainFrame_TabReplay",
                   AddGroup("Player", "MainFrame_GroupPlayer", "ReplayControlContainer", "SpeedDown", "SpeedLabel", "SpeedUp"));
            _uiRibbonManager.Ribbon.Tabs["Replay"].Visible = false;
            _uiRibbonManager.DockWithinContainer = this;
            #endregion

            #region Status bar and panes
            string[] panelTexts = { "", "", "", "", LocalText.GetInstance().GetAppText("MainFrame_StatusCommunication"), "", LocalText.GetInstance().GetAppText("MainFrame_StatusCommand") };
            int[] panelWidths = { 300, 200, 120, 100, 100, 24, 90 };
            for (int i = 0; i < panelTexts.Length; i++)
            {
                UltraStatusPanel panel = new UltraStatusPanel();
                panel.Text = panelTexts[i];
                panel.Width = panelWidths[i];
                _statusBar.Panels.Add(panel);
            }
            _statusBar.Panels[CommandPanel].Enabled = false;
            _statusBar.Panels[CommandPanel].ToolTipText = LocalText.GetInstance().GetAppText("MainFrame_StatusPanel_CommandDisableToolTip");
            _statusBar.Dock = DockStyle.Bottom;
            _ultraDockManager.HostControl = this;
            #endregion

            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1280, 800);
            Controls.Add(_statusBar);
            Name = "MainFrame";
            StartPosition = FormStartPosition.CenterScreen;
            Text = LocalText.GetInstance().GetAppText("Idiom_ProgramName");
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Adds a tool captioned by the text of captionKey; tag holds its enable bits, if any.
        /// </summary>
        private void AddTool(ToolBase tool, string captionKey, int? tag)
        {
            tool.SharedProps.Caption = LocalText.GetInstance().GetAppText(captionKey);
            if (tag.HasValue)
            {
                tool.SharedProps.Tag = tag.Value;
            }
            _uiRibbonManager.Tools.Add(tool);
        }

        private RibbonGroup AddGroup(string key, string captionKey, params string[] toolKeys)
        {
            RibbonGroup group = new RibbonGroup(key, LocalText.GetInstance().GetAppText(captionKey));
            foreach (string toolKey in toolKeys)
            {
                group.Tools.AddTool(toolKey);
            }
            return group;
        }

        private void AddTab(string key, string captionKey, params RibbonGroup[] groups)
        {
            RibbonTab tab = new RibbonTab(key, LocalText.GetInstance().GetAppText(captionKey));
            foreach (RibbonGroup group in groups)
            {
                tab.Groups.Add(group);
            }
            _uiRibbonManager.Ribbon.Tabs.Add(tab);
        }
    }
}
