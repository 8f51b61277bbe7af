/*
 * Drives the main window's ribbon. It wires tool clicks to handlers, builds the project menu from
 * the configured categories, and changes tool states as the application moves between idle, a
 * serial connection and file replay. A connection runs ConnectButton → ConnectWork →
 * ConnectSerialPort, and DisconnectWork undoes it after stopping any running backup. Replay starts
 * from a record file picked in a dialog or from the recent-file list. Each successful open updates
 * a bounded most-recent-first list, which is mirrored to a registry key and to a ribbon list tool.
 * Tools carry integer flag tags that ApplyToolEnableCondition reads; the handlers share the
 * selected project, the backup flag and the last checked category popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;

using TalbeNia.View.Properties;
using TalbeNia.View;
using TalbeNia.Service;
using TalbeNia.Shared;
using Microsoft.Win32;

namespace TalbeNia.Controller
{
    /// <summary>
    /// Owns the handlers for the ribbon's tools and the child views they open. It is built from the
    /// main window's toolbar manager and frame, and raises events for project, port, disconnect,
    /// display and close requests.
    /// </summary>
    public class RibbonController
    {
        #region Types and Constants
        /// <summary>
        /// Bit flags stored as a boxed int in a tool's SharedProps.Tag. ApplyToolEnableCondition
        /// acts on a tool only when its tag holds every bit of the condition passed in. A tag may
        /// combine bits: 0x03 means disabled at launch and enabled again on replay.
        /// </summary>
        [Flags]
        enum ToolEnableCondition
        {
            /// <summary>
            /// Has no bits. Masking any tag with zero gives zero, so this condition would match
            /// every tool whose tag is an int.
            /// </summary>
            Enable = 0,
            DisableWhenLaunch = 0x01,
            EnableWhenReplay = 0x02,
            EnableWhen485Comm = 0x04,
            DisableWhenCommClosed = 0x08,
            DisableWhenReplay = 0x010
        }

        /// <summary>
        /// Caption and key of the placeholder items shown when there are no projects or no serial
        /// ports. portList_ToolClick compares the clicked key against it.
        /// </summary>
        static string _noExist = "Not exist";
        /// <summary>
        /// Capacity of the recent-file list. It is static, so GetRecentlyUsedRegistry replaces it
        /// for the whole process with the stored max value.
        /// </summary>
        static int _maxEntries = 10;
        #endregion

        #region Fields

        /// <summary>
        /// Progress window that is shown while an EEPROM error-history backup started from the
        /// backup tool is running.
        /// </summary>
        ProgressBarView _eepromPregressBar = null;

        RemoconController _remoconController = null;
        TestRunResultController _testRunResultController = null;
        ReportWizardController _reportWizardController = null;
        RawDataView _rawDataViewController = null;
        RefrigerantDetectView _refrigerantDetectController = null;

        /// <summary>
        /// Every tool is looked up from this manager by a string key. A missing key, or a tool of
        /// another type, makes the as-cast yield null.
        /// </summary>
        UltraToolbarsManager _thisToolbarManager = null;

        /// <summary>
        /// Holds the most recent file at the head. It stays within _maxEntries while
        /// InsertRecentlyUsedList is the only method adding to it.
        /// </summary>
        LinkedList<RecentlyUsedFileInfo> _recentlyUsedList = null;

        /// <summary>
        /// Passed to the report wizard, and disabled while an EEPROM backup runs.
        /// </summary>
        MainFrame _myMainFrame = null;

        /// <summary>
        /// True while backup recording runs. startBackupButton_ToolClick flips it, and
        /// DisconnectWork clears it.
        /// </summary>
        bool _isBackup = false;
        bool _isSelectReportWizard = false;
        Project _selectedProject = null;

        /// <summary>
        /// Category popup whose Checked state was set when a project inside it was picked.
        /// SelectProject unchecks it before marking a new selection.
        /// </summary>
        PopupMenuTool _lastCheckedCategory = null;

        #endregion

        #region Events
        /// <summary>
        /// 프로젝트를 성공적으로 open 하였을 때 발생
        /// </summary>
        public event EventHandler<ProjectEventArgs> ProjectOpen = null;

        /// <summary>
        /// 기본화면 버튼 클릭시 발생
        /// </summary>
        public event EventHandler DefaultDisplayChanged = null;

        /// <summary>
        /// COM port 연결 해제시 발생
        /// </summary>
        public event EventHandler SerialDisconneted = null;

        /// <summary>
        /// COM port 선택 변경시 발생
        /// </summary>
        public event EventHandler<MessageEventArgs> SelectedCOMPortChanged = null;

        /// <summary>
        /// 선택 프로젝트 변경시 발생
        /// </summary>
        public event EventHandler<ProjectEventArgs> SelectedProjectChanged = null;

        /// <summary>
        /// 어플리케이션을 종료할 필요가 있을 경우 발생
        /// </summary>
        public event EventHandler CloseApplication = null;

        #endregion

        #region Properties
        /// <summary>
        /// Project Object
        /// </summary>
        public Project SelectedProject
        {
            get { return _selectedProject; }
            set
            {
                // Only a different reference updates the menu checks; assigning the current
                // project again leaves the menu as it is.
                if (_selectedProject != value)
                {
                    _selectedProject = value;
                    SelectProject(_selectedProject);
                }
            }
        }

        #endregion

        #region Life Cycle
        public RibbonController(Infragistics.Win.UltraWinToolbars.UltraToolbarsManager ribbonToolbarManager,
                                                                             MainFrame mainFrame)
        {
            _thisToolbarManager = ribbonToolbarManager;
            _recentlyUsedList = new LinkedList<RecentlyUsedFileInfo>();

            _myMainFrame = mainFrame;

            // Initialize needs the toolbar manager and main-frame fields set above, because it
            // looks tools up and passes the frame to the report wizard.
            Initialize();
        }
        #endregion

        #region Public Method

        /// <summary>
        /// 기록 파일 선택 다이얼로그
        /// 파일패스 : 사용자가 선택한 리턴
        /// RegisterKey에 마지막 접근 디렉토리 저장
        /// </summary>
        public DialogResult openRecordFileDialog(out string selectFilePath)
        {
            OpenFileDialog openFileDlg = new OpenFileDialog();
            DialogResult result = DialogResult.None;
            selectFilePath = string.Empty;

            // 기록 파일 열기 - 마지막 RecordOpenDlgPath 사용
            RegistryKey pathKey = Registry.CurrentUser.OpenSubKey("Software\\S-NET pro\\FilePath", true);
            // The working directory is saved here and restored after the dialog, because
            // OpenFileDialog can change it while the user browses folders.
            string currentDir = Directory.GetCurrentDirectory();

            // When the key is missing it is created now, so the chosen folder can be stored later,
            // and the dialog starts in the application folder.
            if (pathKey == null)
            {
                pathKey = Registry.CurrentUser.CreateSubKey("Software\\S-NET pro\\FilePath");
                openFileDlg.InitialDirectory = Application.StartupPath;
            }
            else
            {
                // GetValue returns null when the value is missing, and Directory.Exists(null) is
                // false, so that case also falls back to the record-data folder under the user's
                // documents.
                string lastDir = (string)pathKey.GetValue("FilePath");
                if (Directory.Exists(lastDir))
                {
                    openFileDlg.InitialDirectory = lastDir;
                }
                else
                {
                    //파일이 없으면 기본 폴더로..
                    openFileDlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\S-NET pro\RecordData";
                }
            }

            openFileDlg.Title = LocalText.GetInstance().GetAppText("MainMenu_RecordOpenDlgTitle");
            // The filter is the localized label followed by the pattern, so the dialog lists only
            // .dvr files.
            openFileDlg.Filter = LocalText.GetInstance().GetAppText("MainMenu_RecordOpenDlgFilter") + " (*.dvr) |*.dvr";

            result = openFileDlg.ShowDialog();
            System.IO.Directory.SetCurrentDirectory(currentDir);

            // Only a confirmed choice stores its folder and returns the path; on cancel,
            // selectFilePath stays empty.
            if (DialogResult.OK == result)
            {
                // 선택기록 디렉토리 레지스트리에 저장
                pathKey.SetValue("FilePath", Path.GetDirectoryName(openFileDlg.FileName),
                                 RegistryValueKind.String);

                selectFilePath = openFileDlg.FileName;
            }

            // The key is closed on every path, cancel included.
            pathKey.Close();

            return result;
        }

        /// <summary>
        /// Keeps the list ordered by last use. A file already in the list moves to the head. A new
        /// file goes to the head, after the tail is evicted if the list is full. Example with
        /// capacity 10 and ten entries: opening a new file drops the tenth and makes the new one
        /// first, while reopening the fifth moves it to first and the count stays at ten.
        /// </summary>
        public void InsertRecentlyUsedList(string fileName)
        {
            RecentlyUsedFileInfo newInfo = new RecentlyUsedFileInfo();
            newInfo.SetMemberValue(fileName);

            bool flag = false;

            foreach (RecentlyUsedFileInfo recentInfo in _recentlyUsedList)
            {
                // The list is changed inside the foreach, which works only because the loop breaks
                // right afterwards; continuing would make the enumerator throw.
                if (newInfo.CompareTo(recentInfo))
                {
                    _recentlyUsedList.Remove(recentInfo);
                    _recentlyUsedList.AddFirst(recentInfo);
                    flag = true;
                    break;
                }
            }

            if (!flag)
            {
                // Eviction happens only when the count equals the capacity. Entries loaded from
                // the registry also count toward it.
                if (_recentlyUsedList.Count == _maxEntries)
                {
                    _recentlyUsedList.RemoveLast();
                }

                _recentlyUsedList.AddFirst(newInfo);
            }

        }

        /// <summary>
        /// Removes the first entry that matches by CompareTo; nothing changes when the file is not
        /// in the list. Breaking right after Remove keeps the enumeration valid.
        /// </summary>
        public void DeleteRecentlyUsedList(string fileName)
        {
            RecentlyUsedFileInfo deleteInfo = new RecentlyUsedFileInfo();
            deleteInfo.SetMemberValue(fileName);

            foreach (RecentlyUsedFileInfo recentInfo in _recentlyUsedList)
            {
                if (deleteInfo.CompareTo(recentInfo))
                {
                    _recentlyUsedList.Remove(recentInfo);
                    break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the ribbon list from scratch in list order, so the head shows first. Each
        /// item's key is the full path, which recentlyUsedList_ToolClick passes to StartReplay.
        /// </summary>
        public void AddLinkedListToToolList()
        {
            ListTool listTool = _thisToolbarManager.Tools["Recently used list"] as ListTool;
            listTool.ListToolItems.Clear();

            foreach (RecentlyUsedFileInfo info in _recentlyUsedList)
            {
                ListToolItem listMenu = new ListToolItem(info.FileName);
                listMenu.Key = info.FileName;
                listMenu.Text = info.FileName;
                listTool.ListToolItems.Add(listMenu);
            }
        }

        /// <summary>
        /// Swaps the backup button's image and caption, and starts or stops the communication
        /// backup and ExcelRecordService together. The true branch reads SelectedProject, so a
        /// project must be selected before backup starts. Callers set _isBackup first and pass it
        /// in.
        /// </summary>
        public void SetBackupButton(bool backup)
        {
            ButtonTool backupButton = _thisToolbarManager.Tools[
                 "Start Backup"] as ButtonTool;

            if (backup == false)
            {
                Infragistics.Win.Appearance appearance = new Infragistics.Win.Appearance();

                appearance.Image = Resources.Play_Backup;

                backupButton.SharedProps.AppearancesLarge.Appearance = appearance;
                backupButton.SharedProps.Caption = LocalText.GetInstance().GetAppText("MenuBackup_Network_Start");

                // Stop order mirrors start order: communication backup first, then
                // ExcelRecordService.
                ServiceManager.CommunicationService.StopBackupData();
                ServiceManager.ExcelRecordService.Stop();
            }
            else
            {
                Infragistics.Win.Appearance appearance = new Infragistics.Win.Appearance();

                appearance.Image = Resources.Stop_Backup;
                backupButton.SharedProps.AppearancesLarge.Appearance = appearance;
                backupButton.SharedProps.Caption = LocalText.GetInstance().GetAppText("MenuBackup_Network_Start_End");

                //백업 시작
                BackupInfo backupinfo = new BackupInfo();
                // A single BackupInfo, holding the folder, model name, key and version, is handed
                // to both services.
                backupinfo.BackupDirectory = ServiceManager.ConfigService.GetRecordFolderPath();
                backupinfo.ModelName = SelectedProject.RegionalName;
                backupinfo.ModelKey = SelectedProject.Key;
                backupinfo.Version = ServiceManager.ConfigService.Version;

                ServiceManager.CommunicationService.StartBackupData(backupinfo);
                ServiceManager.ExcelRecordService.Start(backupinfo);
            }
        }

        /// <summary>
        /// Returns the requested number if a port with that number is present. Otherwise it returns
        /// the number of the first port name after a string sort, or 0 when no serial port exists;
        /// ConnectWork treats 0 as no usable port. Example: asking for 3 with COM1 and COM3 present
        /// returns 3, and asking for 5 with the same ports returns 1.
        /// </summary>
        public int GetValidPort(int port)
        {
            int selectedPort = 0;
            bool findedPort = false;

            string[] portArray = SerialPort.GetPortNames();
            if (portArray.Length == 0)
            {
                return selectedPort;
            }

            // 사용가능한 Port 전체 검색 (숫자로 변경)
            foreach (string portName in portArray)
            {
                // StringConvert.ExtractValidPortNum turns each name into a number before it is
                // compared with the configured number.
                int currentPortNum = StringConvert.ExtractValidPortNum(portName);

                // Config에 설정된 Port가 사용가능한가?
                if (currentPortNum == port)
                {
                    selectedPort = port;
                    findedPort = true;
                }
            }

            // Config에 설정된 Port가 사용가능하지 않다면, 리스트중 가장 낮은 Port 설정
            if (findedPort == false)
            {
                ArrayList sortPortList = new ArrayList();

                foreach (string portName in portArray)
                {
                    sortPortList.Add(portName);
                }

                // Sort compares the names as strings, not as numbers.
                sortPortList.Sort();
                string[] _sortportArray = (string[])sortPortList.ToArray(typeof(string));
                selectedPort = StringConvert.ExtractValidPortNum(_sortportArray[0]);
            }

            return selectedPort;
        }

        /// <summary>
        /// Entry point for both connect tools, and works as a toggle. A connected link is closed. A
        /// closed or disconnected link is opened after the user confirms the port and unit. Any
        /// other status is treated as replay, which is ended before connecting. The selected
        /// project is made current first, so the connection starts for the project shown as
        /// selected.
        /// </summary>
        public void ConnectButton()
        {
            // 다른 프로젝트의 프로젝트가 선택 되어 있으면 ...
            if (ServiceManager.CurrentProject != SelectedProject)
            {
                // The project going idle clears the selection (MainController), so the selected
                // project is kept and selected again.
                Project selectedProject = SelectedProject;
                // 이전 프로젝트의 종속적인 객체(Config, Protocol, Simulator)들의 생성을 해제한다..
                ServiceManager.CurrentProject = null;
                SelectedProject = selectedProject;
                // 진행하고 있는 프로젝트를 바꾼다...
                ServiceManager.CurrentProject = SelectedProject;
            }

            bool result = false;

            //연결상태 
            if (ServiceManager.CommunicationService.Status == CommunicationStatus.Connected)
            {
                // The link is already connected, so this press means disconnect.
                DisconnectWork();
            }

            //연결해제 상태
            else if (ServiceManager.CommunicationService.Status == CommunicationStatus.Disconnected
                     || ServiceManager.CommunicationService.Status == CommunicationStatus.Closed)
            {
                if (SelectedProject != null)
                {
                    // The prompt shows the configured port and the unit name; only Yes goes on to
                    // connect.
                    if (DialogResult.Yes == MessageBox.Show(LocalText.GetInstance().GetAppText("MainMenu_StartSerialDlg_Msg")
                                              + "\n\n" + LocalText.GetInstance().GetAppText("Idiom_Port") + " : COM " + ServiceManager.ConfigService.SelectedPort.ToString() + "\n"
                                              + LocalText.GetInstance().GetDomainText("Idiom_OutdoorUnit") + ": " + SelectedProject.RegionalName,
                                              LocalText.GetInstance().GetAppText("Idiom_Connect"), MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                    {
                        // ConnectWork may connect on another port when the configured one is
                        // absent.
                        result = ConnectWork(ServiceManager.ConfigService.SelectedPort, SelectedProject.Key);

                        if (result == true)
                        { 
                            // Backup can be started only after a successful connection.
                            EnableBackupButton(true);
                            if (ServiceManager.ConfigService.GetAutoRecordEnable())
                            {
                                // Reuses the click handler, which flips _isBackup and applies it
                                // through SetBackupButton; when _isBackup is false, this starts
                                // backup.
                                startBackupButton_ToolClick(this, null);    
                            }                            
                        }
                    }
                }
                else
                {
                    // Project File이 설정되어 있지 않으면 ...
                    MessageBox.Show(LocalText.GetInstance().GetAppText("MainMenu_MsgSelectDevice"),
                                    LocalText.GetInstance().GetAppText("Idiom_Connect"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            // Replay 상태인 경우 ...
            else if (SelectedProject != null)
            {
                // Any status other than Connected, Disconnected or Closed is handled as replay.
                if (DialogResult.Yes == MessageBox.Show(LocalText.GetInstance().GetAppText("MainMenu_MsgStartSerial") + "\n\n" + LocalText.GetInstance().GetAppText("Idiom_Port") +
                                                        " : COM " + ServiceManager.ConfigService.SelectedPort.ToString() + "\n" +
                                                    LocalText.GetInstance().GetAppText("Idiom_Model") + ": " + SelectedProject.RegionalName,
                                                     LocalText.GetInstance().GetAppText("Idiom_SerialPort"),
                                                     MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
           
                {
                    // Replay must be closed before the serial port is opened.
                    EndReplay();
                    if (ConnectWork(ServiceManager.ConfigService.SelectedPort, SelectedProject.Key))
                    {
                        EnableBackupButton(true);
                    }
                }

            }
            else
            {
                // A replay with no project selected: as when closed.
                MessageBox.Show(LocalText.GetInstance().GetAppText("MainMenu_MsgSelectDevice"),
                                LocalText.GetInstance().GetAppText("Idiom_Connect"),
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Runs the enable pass before the disable pass, so a tool tagged with both
        /// EnableWhenReplay and DisableWhenReplay ends up disabled.
        /// </summary>
        public void SetReplayMode()
        {
            ApplyToolEnableCondition(ToolEnableCondition.EnableWhenReplay);
            ApplyToolEnableCondition(ToolEnableCondition.DisableWhenReplay);
        }

        public void ResetReplayMode()
        {
        }

        /// <summary>
        /// The replay tool states are applied only when Open succeeds.
        /// </summary>
        public void StartReplay(string fileName)
        {

            // On failure the file is dropped from the recent list and the registry, so a record
            // that cannot be opened is not offered again.
            if (ServiceManager.ReplayService.Open(fileName))
            {
                ApplyToolEnableCondition(ToolEnableCondition.EnableWhenReplay);
                ApplyToolEnableCondition(ToolEnableCondition.DisableWhenReplay);

                // Replay Mode 진입
                ((RibbonTab)_thisToolbarManager.Ribbon.Tabs["Replay"]).Visible = true;
                _thisToolbarManager.Ribbon.SelectedTab = ((RibbonTab)_thisToolbarManager.Ribbon.Tabs["Replay"]);
                //TestRun만 가능하게
                _thisToolbarManager.Tools["IndoorOptionWriter"].SharedProps.Enabled = false;
                _thisToolbarManager.Tools["EEPROM Writer"].SharedProps.Enabled = false;

                // After every change, the registry and then the ribbon list are refreshed from the
                // in-memory list, in that order.
                InsertRecentlyUsedList(fileName);
                SetRecentlyUsedRegistry("Software\\S-NET pro\\Recently");
                AddLinkedListToToolList();
            }
            else
            {
                // Replay Service Open 실패...
                DeleteRecentlyUsedList(fileName);
                SetRecentlyUsedRegistry("Software\\S-NET pro\\Recently");
                AddLinkedListToToolList();
            }
        }

        /// <summary>
        /// Reverses the ribbon changes made when replay started, then closes the replay service.
        /// </summary>
        public void EndReplay()
        {
            // Replay Mode 종료
            ((RibbonTab)_thisToolbarManager.Ribbon.Tabs["Replay"]).Visible = false;

            // Re-enables the writers that replay start disabled.
            _thisToolbarManager.Tools["EEPROM Writer"].SharedProps.Enabled = true;
            _thisToolbarManager.Tools["IndoorOptionWriter"].SharedProps.Enabled = true;

            ServiceManager.ReplayService.Close();
        }


        /// <summary>
        /// The key is used only to check that the project exists. The port is opened through
        /// ServiceManager.StartProject, and its result is returned.
        /// </summary>
        public bool ConnectSerialPort(int portNum, string projectKey)
        {
            Project selectedProject = ServiceManager.ConfigService.GetProjectByKey(projectKey);

            if (selectedProject != null)
            {
                return ServiceManager.StartProject(CommunicationType.SerialPort, portNum);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Subscribers are notified before ServiceManager.EndProject runs, while the project has
        /// not yet been ended.
        /// </summary>
        public void DisconnectSerialPort()
        {
            //Serial Port 연결끊어짐을 알림.
            if (SerialDisconneted != null)
            {
                SerialDisconneted(this, new EventArgs());
            }

            ServiceManager.EndProject();
        }

        public void EnableBackupButton(bool enable)
        {
            ButtonTool backupButton = _thisToolbarManager.Tools[
                    "Start Backup"] as ButtonTool;

            if (enable)
            {
                backupButton.SharedProps.Enabled = true;
            }
            else
            {
                backupButton.SharedProps.Enabled = false;
            }
        }

        public void EnableRefrigerantDetectButton(bool enable)
        {
            ButtonTool refrigerantButton = _thisToolbarManager.Tools[
                    "Refrigerant Detect"] as ButtonTool;

            if (enable)
            {
                refrigerantButton.SharedProps.Enabled = true;
            }
            else
            {
                refrigerantButton.SharedProps.Enabled = false;
            }
        }

        /// <summary>
        /// Walks the same layout that GenerateProjectMenu builds. A category with one project is a
        /// single state button keyed by the project key; a larger category is a popup keyed by
        /// CategoryKey, with one button per project. With no categories the loop does nothing, and
        /// the placeholder is left as it is.
        /// </summary>
        public void EnableProjectMenu(bool enable)
        {
            foreach (ProjectCategory projCat in ServiceManager.ConfigService.Categories)
            {
                if (projCat.Projects.Count == 1)
                {
                    StateButtonTool stateButton = _thisToolbarManager.Tools[projCat.Projects[0].Key] as StateButtonTool;
                    stateButton.SharedProps.Enabled = enable;
                }
                else
                {
                    PopupMenuTool popupButton = _thisToolbarManager.Tools[projCat.CategoryKey] as PopupMenuTool;
                    popupButton.SharedProps.Enabled = enable;

                    foreach (Project project in projCat.Projects)
                    {
                        StateButtonTool stateButton = _thisToolbarManager.Tools[project.Key] as StateButtonTool;
                        stateButton.SharedProps.Enabled = enable;
                    }
                }
            }
        }

        /// <summary>
        /// The connected state locks the record, writer, project, port and recent-list tools and
        /// shows Disconnect on both connect tools. The disconnected state unlocks them, re-enables
        /// every project entry, and shows Connect with the connect image.
        /// </summary>
        public void SetMenuAppearanceByConnection(bool isConnected)
        {
            ButtonTool recordButton = _thisToolbarManager.Tools["Open Record File"] as ButtonTool;
            ButtonTool openWriteIDUButton = _thisToolbarManager.Tools["IndoorOptionWriter"] as ButtonTool;
            ButtonTool eepromWriterButton = _thisToolbarManager.Tools["EEPROM Writer"] as ButtonTool;
            PopupMenuTool operProjectButton = _thisToolbarManager.Tools["Open Project"] as PopupMenuTool;
            PopupMenuTool selPortButton = _thisToolbarManager.Tools["Select Port"] as PopupMenuTool;
            ListTool recentlyListButton = _thisToolbarManager.Tools["Recently used list"] as ListTool;

            if (isConnected == true)
            {
                recordButton.SharedProps.Enabled = false;
                eepromWriterButton.SharedProps.Enabled = false;
                openWriteIDUButton.SharedProps.Enabled = false;
                operProjectButton.SharedProps.Enabled = false;
                selPortButton.SharedProps.Enabled = false;
                recentlyListButton.SharedProps.Enabled = false;

                ((ButtonTool)_thisToolbarManager.Tools["Connect"]).SharedProps.Caption = LocalText.GetInstance().GetAppText("Idiom_Disconnect");
                ((ButtonTool)_thisToolbarManager.Tools["MenuHome_SerialPort_Connect"]).SharedProps.Caption = LocalText.GetInstance().GetAppText("Idiom_Disconnect");
                ((ButtonTool)_thisToolbarManager.Tools["MenuHome_SerialPort_Connect"]).SharedProps.AppearancesLarge.Appearance.Image = Resources.Disconnect_Serial;
            }
            else
            {

                recordButton.SharedProps.Enabled = true;
                eepromWriterButton.SharedProps.Enabled = true;
                openWriteIDUButton.SharedProps.Enabled = true;
                operProjectButton.SharedProps.Enabled = true;
               
                selPortButton.SharedProps.Enabled = true;
                recentlyListButton.SharedProps.Enabled = true;

                // Re-enables each category popup and project button, not only the Open Project
                // popup.
                EnableProjectMenu(true);

                ((ButtonTool)_thisToolbarManager.Tools["Connect"]).SharedProps.Caption = LocalText.GetInstance().GetAppText("Idiom_Connect");
                ((ButtonTool)_thisToolbarManager.Tools["MenuHome_SerialPort_Connect"]).SharedProps.Caption = LocalText.GetInstance().GetAppText("Idiom_Connect");
                ((ButtonTool)_thisToolbarManager.Tools["MenuHome_SerialPort_Connect"]).SharedProps.AppearancesLarge.Appearance.Image = Resources.Connect_Serial;
            }
        }

        /// <summary>
        /// Adds the click handlers for the record and recent-list tools, shows them, and loads the
        /// recent list from the registry. A later call replaces the handlers it added.
        /// </summary>
        public void ReformApplicationMenuByPermission()
        {
            ButtonTool recordButton = _thisToolbarManager.Tools["Open Record File"] as ButtonTool;
            ListTool recentlyListButton = _thisToolbarManager.Tools["Recently used list"] as ListTool;
            LabelTool recentlyText = _thisToolbarManager.Tools["Recently Used"] as LabelTool;

            recordButton.ToolClick -= new ToolClickEventHandler(openRecordFileButton_ToolClick);
            recentlyListButton.ToolClick -= new ToolClickEventHandler(recentlyUsedList_ToolClick);
            recordButton.ToolClick += new ToolClickEventHandler(openRecordFileButton_ToolClick);
            recentlyListButton.ToolClick += new ToolClickEventHandler(recentlyUsedList_ToolClick);

            _thisToolbarManager.Tools["Open Record File"].SharedProps.Visible = true;

            recentlyListButton.SharedProps.Visible = true;
            recentlyText.SharedProps.Visible = true;

            // Loads the stored entries before the ribbon list is rebuilt from them.
            GetRecentlyUsedRegistry("Software\\S-NET pro\\Recently");
            AddLinkedListToToolList();
        }

        #endregion

        #region Private Method
        /// <summary>
        /// Runs before each Select Port drop-down, so the list shows the ports present at that
        /// moment. The port whose number matches the configured one is added checked. With no
        /// ports, a single placeholder item is shown.
        /// </summary>
        private void SetMenuPortList()
        {
            ListTool listTool = _thisToolbarManager.Tools["Port Name"] as ListTool;
            listTool.ListToolItems.Clear();

            List<string> portList = new List<string>(SerialPort.GetPortNames());
            portList.Sort();

            if (portList.Count == 0)
            {
                // Key and text are both the placeholder, which portList_ToolClick recognizes.
                listTool.ListToolItems.Add(_noExist, _noExist);
                return;
            }

            foreach (string portName in portList)
            {
                int portNum = StringConvert.ExtractValidPortNum(portName);
                
                if (portNum == ServiceManager.ConfigService.SelectedPort)
                {                    
                    listTool.ListToolItems.Add(portName, portName,true);
                }
                else
                {
                    listTool.ListToolItems.Add(portName, portName);
                }
            }
        }

        /// <summary>
        /// Enables or disables each tool whose int tag holds every bit of toolCondition, according
        /// to that condition. Tools with no tag or a non-int tag are skipped. Example: a tool
        /// tagged 0x0C (EnableWhen485Comm | DisableWhenCommClosed) is enabled by the connect pass
        /// and disabled by the disconnect pass.
        /// </summary>
        private void ApplyToolEnableCondition(ToolEnableCondition toolCondition)
        {
            foreach (ToolBase t in _thisToolbarManager.Tools)
            {
                // GetType() on the boxed tag must be exactly int, so a tag stored as an enum or a
                // long is ignored.
                if (t.SharedProps.Tag == null || t.SharedProps.Tag.GetType() != typeof(int))
                {
                    continue;
                }

                int toolTag = (int)t.SharedProps.Tag;
                // (tag & condition) == condition requires every bit of the condition; for a
                // single-bit condition it is a plain bit test. For tag 0x05 and condition 0x04,
                // 0x05 & 0x04 gives 0x04, which is a match.
                bool isValidToolCondition = (toolTag & (int)toolCondition) == (int)toolCondition;

                if (!isValidToolCondition)
                {
                    continue;
                }

                // The switch tests the condition passed in, not the tool's tag, so the tool's
                // other bits do not change what this pass does.
                switch (toolCondition)
                {
                    case ToolEnableCondition.Enable:
                    case ToolEnableCondition.EnableWhenReplay:
                    case ToolEnableCondition.EnableWhen485Comm:
                        t.SharedProps.Enabled = true;
                        break;


                    case ToolEnableCondition.DisableWhenLaunch:
                    case ToolEnableCondition.DisableWhenCommClosed:
                    case ToolEnableCondition.DisableWhenReplay:
                        t.SharedProps.Enabled = false;
                        break;



                    case ToolEnableCondition.DisableWhenLaunch | ToolEnableCondition.EnableWhenReplay:     // Replay에서 모니터링
                        break;

                    case ToolEnableCondition.DisableWhenLaunch | ToolEnableCondition.EnableWhen485Comm:    // launch또는 485에서 모니터
                        break;

                    case ToolEnableCondition.EnableWhenReplay | ToolEnableCondition.EnableWhen485Comm:     // Replay 또는 485에서 모니터링
                        break;

                    case ToolEnableCondition.DisableWhenLaunch | ToolEnableCondition.EnableWhenReplay | ToolEnableCondition.EnableWhen485Comm:    // launch또는 Replay 또는 485에서 모니터(예외)
                        break;
                        
                }
            }
        }

        /// <summary>
        /// Builds the child controllers, hooks service events and the tool clicks, then builds the
        /// project menu, loads the recent list and finally disables the launch-tagged tools.
        /// Running the DisableWhenLaunch pass last lets it override Enabled states set earlier in
        /// setup. It is called once, from the constructor, so each += here attaches one handler.
        /// </summary>
        private void Initialize()
        {
            _isBackup = false;

            //-- Remocon Controller 초기화
            _remoconController = new RemoconController();
            _remoconController.Initialize();

            //-- Raw Data Controller 초기화
            _rawDataViewController = new RawDataView();
            _rawDataViewController.Initialize();
            _rawDataViewController.VisibleChanged += new EventHandler(_rawDataViewController_VisibleChanged);

            //-- Test Run Result Controller 초기화
            _testRunResultController = new TestRunResultController();

            //-- Report Wizard Controller 초기화
            _reportWizardController = new ReportWizardController(_myMainFrame);
            // Re-enables Abnormal Data Backup when the wizard closes; reportWizardButton_ToolClick
            // disables it while the wizard is open.
            _reportWizardController.ReportWizardClosed += new EventHandler(_reportWizardController_ReportWizardClosed);
            _isSelectReportWizard = false;

            //-- Refrigerant detection Controller 초기화
            _refrigerantDetectController = new RefrigerantDetectView();

            ButtonTool refrigerantDetectButton =
                _thisToolbarManager.Tools["Refrigerant Detect"] as ButtonTool;
            refrigerantDetectButton.ToolClick += new ToolClickEventHandler(refrigerantButton_ToolClick);
            ServiceManager.CommunicationService.DetectedRefrigerantMode += new EventHandler<RefrigerantFactorEventArgs>(CommunicationService_DetectedRefrigerantMode);

            //-- ERROR History Initialize;
            ServiceManager.DeviceErrorHistoryService.ErrorHistoryBackupRun += new EventHandler<BoolEventArgs>(DeviceErrorHistoryService_ErrorHistoryBackupRun);
            // The controller, backup and report tools follow whether the service can send
            // commands.
            ServiceManager.CommunicationService.CanSendCommandChanged += new EventHandler<BoolEventArgs>(CommunicationService_CanSendCommandChanged);
            // Created once and reused for every EEPROM backup;
            // DeviceErrorHistoryService_ErrorHistoryBackupRun shows and hides it.
            _eepromPregressBar = new ProgressBarView(LocalText.GetInstance().GetAppText("DlgEEPROMWriter_ProgressBar"), LocalText.GetInstance().GetAppText("DlgEEPROMWriter_ProgressBarSubject"), LocalText.GetInstance().GetAppText("DlgEEPROMWriter_ProgressBarMessage"));

            ButtonTool reportWizardButton = _thisToolbarManager.Tools["Report Wizard"] as ButtonTool;
            reportWizardButton.ToolClick += new ToolClickEventHandler(reportWizardButton_ToolClick);

            ButtonTool outdoorRunButton = _thisToolbarManager.Tools["Auto Start Up Result"] as ButtonTool;
            outdoorRunButton.ToolClick += new ToolClickEventHandler(outdoorRunTestButton_ToolClick);

            ButtonTool writerButton = _thisToolbarManager.Tools["IndoorOptionWriter"] as ButtonTool;
            writerButton.ToolClick += new ToolClickEventHandler(IndoorOptionWriter_ToolClick);

            ButtonTool eepromWriterButton = _thisToolbarManager.Tools["EEPROM Writer"] as ButtonTool;
            eepromWriterButton.ToolClick += new ToolClickEventHandler(EEPROMWriter_ToolClick);

            ButtonTool backupButton = _thisToolbarManager.Tools["Abnormal Data Backup"] as ButtonTool;
            backupButton.ToolClick += new ToolClickEventHandler(EEPROMBackup_ToolClick);

            ButtonTool trackingDetectButton = _thisToolbarManager.Tools["Tracking Detect"] as ButtonTool;
            trackingDetectButton.ToolClick += new ToolClickEventHandler(trackingDetectButton_ToolClick);

            //_rawDataViewButton 이벤트
            ButtonTool _rawDataViewButton = _thisToolbarManager.Tools["RawdataViewer"] as ButtonTool;
            _rawDataViewButton.ToolClick += new ToolClickEventHandler(rawDataViewButton_ToolClick);
            //_remoteButton 이벤트
            ButtonTool remoteButton = _thisToolbarManager.Tools["Controller"] as ButtonTool;
            remoteButton.ToolClick += new ToolClickEventHandler(controllerButton_ToolClick);
            //_connectButton 이벤트
            ButtonTool connectButton = _thisToolbarManager.Tools["Connect"] as ButtonTool;
            connectButton.ToolClick += new ToolClickEventHandler(connectButton_ToolClick);
            //_aboutButton 이벤트
            ButtonTool aboutButton = _thisToolbarManager.Tools["AboutTalbeNia"] as ButtonTool;
            aboutButton.ToolClick += new ToolClickEventHandler(aboutButton_ToolClick);
            //_startBackupButton 이벤트
            ButtonTool startBackupButton = _thisToolbarManager.Tools["Start Backup"] as ButtonTool;
            startBackupButton.ToolClick += new ToolClickEventHandler(startBackupButton_ToolClick);
            //_errorCodeButton 이벤트
            ButtonTool errorButton = _thisToolbarManager.Tools["Error code"] as ButtonTool;
            errorButton.ToolClick += new ToolClickEventHandler(errorcodeButton_ToolClick);
            
            //_validValueButton 이벤트
            ButtonTool validValueButton = _thisToolbarManager.Tools["Range of valid value"] as ButtonTool;
            validValueButton.ToolClick += new ToolClickEventHandler(validValueButton_ToolClick);

            //_manualButton 이벤트
            ButtonTool manualButton = _thisToolbarManager.Tools["Manual"] as ButtonTool;
            manualButton.ToolClick += new ToolClickEventHandler(manualButton_ToolClick);


            //_openDirectoryButton 이벤트
            ButtonTool openDirectoryButton = _thisToolbarManager.Tools["Open directory"] as ButtonTool;
            openDirectoryButton.ToolClick += new ToolClickEventHandler(openStoreDirectory_ToolClick);

            //일반 접속 포트 연결 버튼
            ButtonTool _serialConnectButton = _thisToolbarManager.Tools["MenuHome_SerialPort_Connect"] as ButtonTool;
            // Both connect tools route to ConnectButton.
            _serialConnectButton.ToolClick += new ToolClickEventHandler(connectMainButton_ToolClick);

            //_standardViewButton 이벤트
            ButtonTool defaultDisplayButton = _thisToolbarManager.Tools["DefaultDisplay"] as ButtonTool;
            defaultDisplayButton.ToolClick += new ToolClickEventHandler(defaultDisplayButton_ToolClick);

            //COM 포트 선택 메뉴
            PopupMenuTool _selectPortMenu = _thisToolbarManager.Tools["Select Port"] as PopupMenuTool;
            // Port names are filled in when the menu is about to open, not at startup.
            _selectPortMenu.BeforeToolDropdown += new BeforeToolDropdownEventHandler(selectPortMenu_BeforeToolDropdown);

            //_|OPTION|-----------------------------
            ButtonTool _optionButton = _thisToolbarManager.Tools["Options"] as ButtonTool;
            _optionButton.ToolClick += new ToolClickEventHandler(optionButton_ToolClick);


            //Port Sub Menu
            ListTool _portList = _thisToolbarManager.Tools["Port Name"] as ListTool;
            _portList.ToolClick += new ToolClickEventHandler(portList_ToolClick);
            ((RibbonTab)_thisToolbarManager.Ribbon.Tabs["Replay"]).Visible = false;
            
            // The project tools must exist before any code looks them up by project key.
            GenerateProjectMenu();

            ReformApplicationMenuByPermission();

            ApplyToolEnableCondition(ToolEnableCondition.DisableWhenLaunch);

        }

        /// <summary>
        /// Enables the three command-dependent tools when the service can send commands, and
        /// disables them otherwise.
        /// </summary>
        void CommunicationService_CanSendCommandChanged(object sender, BoolEventArgs e)
        {
            if (e.Boolean == true)
            {
                _thisToolbarManager.Tools["Controller"].SharedProps.Enabled = true;
                _thisToolbarManager.Tools["Abnormal Data Backup"].SharedProps.Enabled = true;
                _thisToolbarManager.Tools["Report Wizard"].SharedProps.Enabled = true;
            }
            else
            {
                _thisToolbarManager.Tools["Controller"].SharedProps.Enabled = false;
                _thisToolbarManager.Tools["Abnormal Data Backup"].SharedProps.Enabled = false;
                _thisToolbarManager.Tools["Report Wizard"].SharedProps.Enabled = false;
            }
        }

        /// <summary>
        /// Opens the Korean manual when the UI culture's two-letter language is ko, and the English
        /// one otherwise. Any failure to start the viewer is ignored.
        /// </summary>
        private void manualButton_ToolClick(object sender, ToolClickEventArgs e)
        {
            try
            {
                if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals("ko"))
                    System.Diagnostics.Process.Start(System.Windows.Forms.Application.StartupPath + @"\HelpDoc\S-NET pro User Manual_kr.chm");
                else
                    System.Diagnostics.Process.Start(System.Windows.Forms.Application.StartupPath + @"\HelpDoc\S-NET pro User Manual_en.chm");
            }
            catch { }
        }


        void _reportWizardController_ReportWizardClosed(object sender, EventArgs e)
        {
            _thisToolbarManager.Tools["Abnormal Data Backup"].SharedProps.Enabled = true;
        }

        private void outdoorRunTestButton_ToolClick(object sender, ToolClickEventArgs e)
        {
            _testRunResultController.ToggleShow(true);
        }

        /// <summary>
        /// Tracks EEPROM error-history backups started from the backup tool. While one runs, the
        /// main frame is disabled and the progress bar shown. The end event hides the bar,
        /// re-enables the frame and reports completion. Runs that set IsReportWizard are left to
        /// the wizard and ignored here.
        /// </summary>
        void DeviceErrorHistoryService_ErrorHistoryBackupRun(object sender, BoolEventArgs e)
        {
            if (!ServiceManager.DeviceErrorHistoryService.IsReportWizard)
            {
                // EEPROM 읽기시 다른 명령어 입력 불가능하게 변경
                if (e.Boolean == true)
                {
                    _myMainFrame.Enabled = false;
                    _eepromPregressBar.Show();
                }
                else
                {
                    _eepromPregressBar.Hide();
                    _myMainFrame.Enabled = true;

                    MessageBox.Show(LocalText.GetInstance().GetAppText("DlgEEPROMWriter_BackupCompleted"), LocalText.GetInstance().GetAppText("DlgEEPROMWriter_ProgressBar"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }            
        }

        /// <summary>
        /// Needs a link that can send commands and a selected project, whose name and key go into
        /// BaseInfo. Setting IsReportWizard keeps the progress handler out of this run. Abnormal
        /// Data Backup stays disabled until ReportWizardClosed.
        /// </summary>
        private void reportWizardButton_ToolClick(object sender, ToolClickEventArgs e)
        {
            if (!ServiceManager.CommunicationService.CanSendCommand)
                return;

            BackupInfo info = new BackupInfo();
            info.BackupDirectory = ServiceManager.ConfigService.GetRecordFolderPath();
            info.ModelName = SelectedProject.RegionalName;
            info.ModelKey = SelectedProject.Key;
            info.Version = ServiceManager.ConfigService.Version;

            ServiceManager.DeviceErrorHistoryService.BaseInfo = info;
            ServiceManager.DeviceErrorHistoryService.IsReportWizard = true;

            _thisToolbarManager.Tools["Abnormal Data Backup"].SharedProps.Enabled = false;
            _reportWizardController.ToggleShow(true);
        }

        /// <summary>
        /// Adds a tool to the manager for each configured project. A category with one project
        /// becomes a direct state button; a larger category becomes a segmented popup holding one
        /// button per project. All project buttons share the Projects option set and use the
        /// project key as their tool key, which EnableProjectMenu, SelectProject and
        /// categoryPopMenu_ToolClick depend on. With no categories, a placeholder button with no
        /// click handler is added.
        /// </summary>
        private void GenerateProjectMenu()
        {
            PopupMenuTool projectMenu = _thisToolbarManager.Tools["Open Project"] as PopupMenuTool;

            if (ServiceManager.ConfigService.Categories.Count == 0)
            {
                StateButtonTool newStateButton = new StateButtonTool(_noExist);
                newStateButton.SharedProps.Caption = _noExist;
                _thisToolbarManager.Tools.Add(newStateButton);
                projectMenu.Tools.AddTool(_noExist);
            }
            else
            {
                foreach (ProjectCategory projCat in ServiceManager.ConfigService.Categories)
                {
                    if (projCat.Projects.Count == 1)
                    {
                        StateButtonTool newStateButton = new StateButtonTool(projCat.Projects[0].Key);
                        newStateButton.SharedProps.Caption = projCat.Projects[0].RegionalName;
                        newStateButton.OptionSet = _thisToolbarManager.OptionSets["Projects"];
                        newStateButton.MenuDisplayStyle = StateButtonMenuDisplayStyle.DisplayToolImage;
                        newStateButton.ToolClick += new ToolClickEventHandler(projectSelectMenuButton_ToolClick);
                        _thisToolbarManager.Tools.Add(newStateButton);
                        projectMenu.Tools.Add(newStateButton);
                    }
                    else
                    {
                        // The popup uses the category key, kept apart from the project keys its
                        // children use.
                        PopupMenuTool newPopupMenu = new PopupMenuTool(projCat.CategoryKey);
                        newPopupMenu.SharedProps.Caption = projCat.CategoryName;
                        newPopupMenu.DropDownArrowStyle = Infragistics.Win.UltraWinToolbars.DropDownArrowStyle.SegmentedStateButton;
                        newPopupMenu.ToolClick += new ToolClickEventHandler(categoryPopMenu_ToolClick);
                        _thisToolbarManager.Tools.Add(newPopupMenu);

                        foreach (Project prj in projCat.Projects)
                        {
                            StateButtonTool newStateButton = new StateButtonTool(prj.Key);
                            newStateButton.SharedProps.Caption = prj.RegionalName;
                            newStateButton.OptionSet = _thisToolbarManager.OptionSets["Projects"];
                            newStateButton.MenuDisplayStyle = StateButtonMenuDisplayStyle.DisplayToolImage;
                            newStateButton.ToolClick += new ToolClickEventHandler(projectSelectMenuButton_ToolClick);
                            _thisToolbarManager.Tools.Add(newStateButton);
                            newPopupMenu.Tools.Add(newStateButton);
                        }
                        projectMenu.Tools.Add(newPopupMenu);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors SelectedProject in the menu. Any remembered category check is cleared first.
        /// Null resets every project button. Otherwise the button whose key equals the project key
        /// is checked, and the search stops at the first match. Category popups themselves are not
        /// checked here.
        /// </summary>
        private void SelectProject(Project selectingProject)
        {
            PopupMenuTool projectMenu = _thisToolbarManager.Tools["Open Project"] as PopupMenuTool;

            if (_lastCheckedCategory != null)
            {
                _lastCheckedCategory.Checked = false;
                _lastCheckedCategory = null;
            }

            if (selectingProject == null)
            {
                foreach (ToolBase t in projectMenu.Tools)
                {
                    if (t is PopupMenuTool)
                    {
                        foreach (ToolBase subT in (t as PopupMenuTool).Tools)
                        {
                            (subT as StateButtonTool).ResetChecked();
                        }
                        // Skips the key test for the popup itself, since its key is a category
                        // key.
                        continue;
                    }

                    (t as StateButtonTool).ResetChecked();
                }
            }
            else
            {
                foreach (ToolBase t in projectMenu.Tools)
                {
                    if (t is PopupMenuTool)
                    {
                        foreach (ToolBase subT in (t as PopupMenuTool).Tools)
                        {
                            if (subT.Key == selectingProject.Key)
                            {
                                (subT as StateButtonTool).Checked = true;
                                return;
                            }
                        }
                        continue;
                    }

                    if (t.Key == selectingProject.Key)
                    {
                        (t as StateButtonTool).Checked = true;
                        return;
                    }
                }
            }

        }

        /// <summary>
        /// Validates project and port, opens the port, then switches the ribbon to connected state.
        /// A port that is not present gives way to the one GetValidPort finds. Returns false after
        /// showing a warning on any failure.
        /// </summary>
        private bool ConnectWork(int port, string projectKey)
        {
            if (ServiceManager.ConfigService.GetProjectByKey(projectKey) == null)
            {
                MessageBox.Show(LocalText.GetInstance().GetAppText("MainMenu_MsgInvalidProjectFile"), 
                                LocalText.GetInstance().GetAppText("Idiom_SerialPort"), 
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            else if ((port = GetValidPort(port)) == 0)
            {
                MessageBox.Show(LocalText.GetInstance().GetAppText("MainMenu_MsgInvalidPort"),
                                LocalText.GetInstance().GetAppText("Idiom_SerialPort"),
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            else if (!ConnectSerialPort(Convert.ToInt32(port), projectKey))
            {
                // The message names the port that was actually tried.
                MessageBox.Show("Open error: COM" + port.ToString(), 
                                LocalText.GetInstance().GetAppText("Idiom_SerialPort"), 
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            else
            {
                // The remote-control view is reinitialized for the new connection.
                _remoconController.Initialize();

                // The EnableWhen485Comm pass runs before SetMenuAppearanceByConnection, so for
                // tools that both touch, the connected-state disables win.
                ApplyToolEnableCondition(ToolEnableCondition.EnableWhen485Comm);
                SetMenuAppearanceByConnection(true);

                if (SelectedProject != null)
                {
                    // A project without test-run support keeps the Auto Start Up Result tool off,
                    // even if the 485 pass enabled it.
                    if (SelectedProject.IsTestRunSupport == false)
                    {
                        ButtonTool runButton = _thisToolbarManager.Tools["Auto Start Up Result"] as ButtonTool;
                        runButton.SharedProps.Enabled = false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Stops a running backup before closing the port, then applies the closed-link tool states
        /// and the disconnected menu look; that last step re-enables the project menu.
        /// </summary>
        private void DisconnectWork()
        {
            if (_isBackup == true)
            {
                _isBackup = false;
                SetBackupButton(_isBackup);
            }

            DisconnectSerialPort();

            ApplyToolEnableCondition(ToolEnableCondition.DisableWhenCommClosed);
            SetMenuAppearanceByConnection(false);
        }
        #endregion

        #region UI EventHandler
        /// <summary>
        /// Handles a click on a project button. The owner shows whether the button sits directly
        /// under Open Project or inside a category popup; in the latter case, the popup is also
        /// marked checked and stored in _lastCheckedCategory. The project then becomes both the
        /// selected and the current project.
        /// </summary>
        private void projectSelectMenuButton_ToolClick(object sender, ToolClickEventArgs e)
        {
            StateButtonTool selectedMenu = sender as StateButtonTool;
            Project selectedProject = ServiceManager.ConfigService.GetProjectByKey(selectedMenu.Key);

            // Every key created by GenerateProjectMenu is expected to resolve here; the
            // placeholder has no handler and never arrives here.
            Debug.Assert(selectedProject != null);

            if (_lastCheckedCategory != null)
            {
                _lastCheckedCategory.InitializeChecked(false);
            }

            if ((selectedMenu.Owner as PopupMenuTool).Key != "Open Project")
            {
                PopupMenuTool parentMenu = selectedMenu.Owner as PopupMenuTool;
                parentMenu.InitializeChecked(true);
                _lastCheckedCategory = parentMenu;
            }
            else
            {
                _lastCheckedCategory = null;
            }

            selectedMenu.InitializeChecked(true);

            SelectedProject = selectedProject;
            // Setting CurrentProject after the selection makes the picked project the one
            // ServiceManager works with.
            ServiceManager.CurrentProject = SelectedProject;
        }

        private void selectPortMenu_BeforeToolDropdown(object sender, BeforeToolDropdownEventArgs e)
        {
            SetMenuPortList();
        }

        /// <summary>
        /// The raw view's data is dropped whenever the view is hidden.
        /// </summary>
        private void _rawDataViewController_VisibleChanged(object sender, EventArgs e)
        {
            if (_rawDataViewController.Visible == false)
            {
                _rawDataViewController.Clear();
            }
        }

        /// <summary>
        /// Picks the Korean or English valid-range help file by UI language.
        /// </summary>
        private void validValueButton_ToolClick(object sender, ToolClickEventArgs e)
        {
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals("ko"))
                Process.Start(Application.StartupPath + @"\HelpDoc\Vaild_Range_kr.chm");
            else
                Process.Start(Application.StartupPath + @"\HelpDoc\Vaild_Range_en.chm");
        }

        /// <summary>
        /// Picks the Korean or English error-code help file by UI language.
        /// </summary>
        private void errorcodeButton_ToolClick(object sender, ToolClickEventArgs e)
        {
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals("ko"))
                Process.Start(Application.StartupPath + @"\HelpDoc\ErrorInfo_kr.chm");
            else
                Process.Start(Application.StartupPath + @"\HelpDoc\ErrorInfo_en.chm");
        }

        /// <summary>
        /// Flips the backup flag and applies it. ConnectButton also calls it, with null arguments,
        /// for auto record.
        /// </summary>
        private void startBackupButton_ToolClick(object sender, ToolClickEventArgs e)
        {
            if (_isBackup == true)
            {
                _isBackup = false;
            }
            else
            {
                _isBackup = true;
            }

            SetBackupButton(_isBackup);
        }

        private void aboutButton_ToolClick(object sender, ToolClickEventArgs e)
        {
            // The about box gets the current user level and version; its AdvancedUser event can
            // raise the level.
            AboutBox aboutDlg = new AboutBox(ServiceManager.ConfigService.USER,
                                             ServiceManager.ConfigService.Version);

            aboutDlg.AdvancedUser += new EventHandler(aboutDlg_AdvancedUser);

            aboutDlg.ShowDialog();
        }

        /// <summary>
        /// Raised by the about box. It raises the user level and reapplies the record and
        /// recent-file tools.
        /// </summary>
        private void aboutDlg_AdvancedUser(object sender, EventArgs e)
        {
            ServiceManager.ConfigService.USER = UserInfo.ServiceCenter;
            ReformApplicationMenuByPermission();
        }

        private void connectButton_ToolClick(object sender, ToolClickEventArgs e)
        {
            ConnectButton();
        }

        private void rawDataViewButton_ToolClick(object sender, ToolClickEventArgs e)
        {
            _rawDataViewController.ToggleShow();
        }

        /// <summary>
        /// The remote view opens only when commands can be sent; otherwise a warning says why.
        /// </summary>
        private void controllerButton_ToolClick(object sender, ToolClickEventArgs e)
        {
            if (ServiceManager.CommunicationService.CanSendCommand == true)
            {
                _remoconController.ToggleShow(ServiceManager.CommunicationService.CanSendCommand);
            }
            else
            {
                //명령을 보낼 수 없는 상태이면 에러 메시지 표시.
                MessageBox.Show(LocalText.GetInstance().GetAppText("MenuAddOn_Tools_Controller_NetworkError"),
                         LocalText.GetInstance().GetAppText("MenuAddOn_Tools_Controller"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        /// <summary>
        /// Opening a recent file while the status is anything but Closed asks first. On Yes, a live
        /// connection is closed, and any other state is treated as replay and ended. The clicked
        /// item's key is the full path stored by AddLinkedListToToolList. Declining leaves the
        /// current session as it is.
        /// </summary>
        private void recentlyUsedList_ToolClick(object sender, ToolClickEventArgs e)
        {

            string _fileName = string.Empty;

            if (ServiceManager.CommunicationService.Status != CommunicationStatus.Closed)
            {
                if (DialogResult.Yes == MessageBox.Show(LocalText.GetInstance().GetAppText("MainMenu_NewReplayStart"),
                                LocalText.GetInstance().GetAppText("MainMenu_RecentlyUsed"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                {
                    if (ServiceManager.CommunicationService.Status == CommunicationStatus.Connected)
                    {
                        DisconnectWork();
                    }
                    else
                    {

                    EndReplay();
                    }

                    _fileName = e.ListToolItem.Key;
                    StartReplay(_fileName);
                }
            }
            else
            {
                _fileName = e.ListToolItem.Key;
                StartReplay(_fileName);
            }
        }
        /// <summary>
        /// The file is chosen first, then closing the current session is confirmed, then the file
        /// is opened. A No answer returns without opening, and a failed Open leaves the recent list
        /// unchanged.
        /// </summary>
        private void openRecordFileButton_ToolClick(object sender, ToolClickEventArgs e)
        {
            string selectFileName = string.Empty;

            // Cancelling the dialog ends the handler with nothing changed.
            if (DialogResult.OK == openRecordFileDialog(out selectFileName))
            {
                if (ServiceManager.CommunicationService.Status != CommunicationStatus.Closed)
                {
                    if (DialogResult.Yes == MessageBox.Show(LocalText.GetInstance().GetAppText("MainMenu_CloseReplay"),
                                           "S-NET pro", MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                    {
                        if (ServiceManager.CommunicationService.Status == CommunicationStatus.Connected)
                        {
                            DisconnectWork();
                        }
                        else
                        {

                            EndReplay();
                        }
                    }
                    else
                    {
                        return;
                    }
                }

                if (ServiceManager.ReplayService.Open(selectFileName))
                {
                    // The recent list and registry are updated only after a successful open.
                    InsertRecentlyUsedList(selectFileName);
                    SetRecentlyUsedRegistry("Software\\S-NET pro\\Recently");
                    AddLinkedListToToolList();

                    // Replay Mode 진입
                    ((RibbonTab)_thisToolbarManager.Ribbon.Tabs["Replay"]).Visible = true;
                    _thisToolbarManager.Ribbon.SelectedTab = ((RibbonTab)_thisToolbarManager.Ribbon.Tabs["Replay"]);

                    // Same enable-then-disable order as SetReplayMode.
                    ApplyToolEnableCondition(ToolEnableCondition.EnableWhenReplay);
                    ApplyToolEnableCondition(ToolEnableCondition.DisableWhenReplay);
                }
            }
        }

        /// <summary>
        /// Stores a newly picked port number and raises SelectedCOMPortChanged with the port name.
        /// Picking the configured port again does nothing, and the placeholder item shows a
        /// warning.
        /// </summary>
        private void portList_ToolClick(object sender, ToolClickEventArgs e)
        {
            string selectPortName = e.ListToolItem.Key;

            if (selectPortName != _noExist)
            {
                int selectPortNum = StringConvert.ExtractValidPortNum(selectPortName);

                if (selectPortNum != ServiceManager.ConfigService.SelectedPort)
                {
                    ServiceManager.ConfigService.SelectedPort = selectPortNum;

                    if (SelectedCOMPortChanged != null)
                    {
                        SelectedCOMPortChanged(this, new MessageEventArgs(selectPortName));
                    }
                }
            }
            else
            {
                MessageBox.Show(LocalText.GetInstance().GetAppText("MainMenu_MsgInvalidPort"),
                                LocalText.GetInstance().GetAppText("Idiom_SerialPort"),
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// After a category popup click, recomputes each multi-project category's Checked state:
        /// checked when any of its project buttons is checked, unchecked otherwise. Single-project
        /// categories have no popup and are skipped.
        /// </summary>
        private void categoryPopMenu_ToolClick(object sender, ToolClickEventArgs e)
        {
            foreach (ProjectCategory projCat in ServiceManager.ConfigService.Categories)
            {
                if (projCat.Projects.Count == 1)
                {
                    continue;
                }

                PopupMenuTool parentTool = _thisToolbarManager.Tools[projCat.CategoryKey]
                                                        as PopupMenuTool;

                bool checkedCheck = false;

                foreach (Project project in projCat.Projects)
                {
                    StateButtonTool subTool = _thisToolbarManager.Tools[project.Key]
                                                        as StateButtonTool;

                    if (subTool.Checked == true)
                    {
                        checkedCheck = true;
                    }
                }

                if (checkedCheck == true)
                {
                    parentTool.Checked = true;
                }
                else
                {
                    parentTool.Checked = false;
                }
            }
        }

        /// <summary>
        /// Opens the record folder in the shell, or today's subfolder, named in year-month-day
        /// form, when it exists. Any failure to start the shell shows a warning.
        /// </summary>
        private void openStoreDirectory_ToolClick(object sender, ToolClickEventArgs e)
        {
            //Record Directory 경로를 가져온다
            string path = ServiceManager.ConfigService.GetRecordFolderPath();

            //Directory.exists with DateTime(today) : 오늘 날짜 폴더 없을 시 record folder 를 연다.
            string SavePath = path + "\\" + DateTime.Now.ToString("yyyy-MM-dd");

            try
            {
                if (Directory.Exists(SavePath) == true)
                {
                    //폴더가 있을 시에 오늘 날짜 폴더를 연다
                    Process.Start(SavePath);
                }
                else
                {
                    Process.Start(path);
                }
            }
            catch
            {
                MessageBox.Show(LocalText.GetInstance().GetAppText("MenuBackup_Directory_Open_ErrorExplorer"),
                               LocalText.GetInstance().GetAppText("Idiom_Warning"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void IndoorOptionWriter_ToolClick(object sender,ToolClickEventArgs e)
        {
            // Each click creates a new modal dialog.
            IndoorOptionWritingController _writer = new IndoorOptionWritingController();
            _writer.ShowDialog();
        }

        private void EEPROMWriter_ToolClick(object sender, ToolClickEventArgs e)
        {
            EepromWriterView EEPROMdlg = new EepromWriterView();

            EEPROMdlg.ShowDialog();
        }

        /// <summary>
        /// Shows the options with the current UI culture. A changed result saves the locale to the
        /// registry and offers a restart, which is requested by raising CloseApplication with null
        /// event data.
        /// </summary>
        private void optionButton_ToolClick(object sender, ToolClickEventArgs e)
        {
            CultureInfo previousCultureInfo = Thread.CurrentThread.CurrentUICulture;

            OptionDialog opDlg = new OptionDialog(previousCultureInfo);
            opDlg.StartPosition = FormStartPosition.CenterParent;

            opDlg.ShowDialog();

            if (opDlg.IsResultChanged == true)
            {
                ConfigurationRegistry.SetLocateRegistry("Software\\S-NET pro\\Locale", opDlg.LocaleInformation);

                DialogResult result = MessageBox.Show(LocalText.GetInstance().GetAppText("MainMenu_ProgramRestart"),
                                        LocalText.GetInstance().GetAppText("Idiom_Information"), MessageBoxButtons.YesNo);

                if (result == DialogResult.Yes)
                {
                    if (CloseApplication != null)
                    {
                        CloseApplication(this, null);
                    }
                }
            }
        }

        private void trackingDetectButton_ToolClick(object sender, ToolClickEventArgs e)
        {
            // Each click opens a new modeless window, so several can be open at once.
            TrackingDetect dialog = new TrackingDetect();
            dialog.Initialize();

            dialog.Show();
        }

        /// <summary>
        /// e.Run decides whether the refrigerant tool is usable, and the reported factor is passed
        /// to the view ahead of any opening.
        /// </summary>
        private void CommunicationService_DetectedRefrigerantMode(object sender, RefrigerantFactorEventArgs e)
        {
            EnableRefrigerantDetectButton(e.Run);

            // 현재 냉매모드가 다른경우
            _refrigerantDetectController.SetRefrigerantMode(e.RefrigerantFactor);
        }

        private void refrigerantButton_ToolClick(object sender, ToolClickEventArgs e)
        {
            // The view is reinitialized on every click before it is shown modally.
            _refrigerantDetectController.Initialize();
            _refrigerantDetectController.ShowDialog();
        }

        /// <summary>
        /// BaseInfo is assigned before the request, which starts the backup from it. IsReportWizard
        /// false routes progress to the progress-bar handler.
        /// </summary>
        private void EEPROMBackup_ToolClick(object sender, ToolClickEventArgs e)
        {
            // Does nothing, silently, without a link that can send commands. SelectedProject must
            // be set, because its name and key go into BaseInfo.
            if (!ServiceManager.CommunicationService.CanSendCommand)
                return;
            
            BackupInfo info = new BackupInfo();
            info.BackupDirectory = ServiceManager.ConfigService.GetRecordFolderPath();
            info.ModelName = SelectedProject.RegionalName;
            info.ModelKey = SelectedProject.Key;
            info.Version = ServiceManager.ConfigService.Version;

            ServiceManager.DeviceErrorHistoryService.BaseInfo = info;
            
            ServiceManager.DeviceErrorHistoryService.IsReportWizard = false;
            ServiceManager.DeviceErrorHistoryService.SendRequestErrorHistory();
        }

        private void defaultDisplayButton_ToolClick(object sender, ToolClickEventArgs e)
        {
            if (DefaultDisplayChanged != null)
            {
                DefaultDisplayChanged(this, new EventArgs());
            }
        }

        private void connectMainButton_ToolClick(object sender, ToolClickEventArgs e)
        {
            ConnectButton();
        }
        #endregion

        #region Registry
        /// <summary>
        /// Loads RecentlyNN values into the front of the list, from the highest slot down, so
        /// Recently01 ends up at the head. The list is emptied first, so a reload reads the same
        /// entries again. Missing files and duplicates are removed from the registry.
        /// </summary>
        public void GetRecentlyUsedRegistry(string keyName)
        {
            // A null key name reads nothing and leaves the list as it is.
            if (keyName != null)
            {
                       RegistryKey recRegKey = Registry.CurrentUser.OpenSubKey(keyName, true);

                if (recRegKey != null)
                {
                    // GetValue returns the current capacity when max is absent. A stored value
                    // must be an integer for the cast to succeed; SetRecentlyUsedRegistry writes
                    // it with the int overload of SetValue, which stores a DWORD.
                    _maxEntries = (int)recRegKey.GetValue("max", _maxEntries);
                    _recentlyUsedList.Clear();

                    // Example: with Recently01 = A and Recently02 = B, slot 2 puts B at the head,
                    // then slot 1 puts A ahead of it, giving A, B.
                    for (int i = _maxEntries; i > 0; i--)
                    {
                        // D2 pads the number to two digits, so slot 3 reads Recently03.
                        string _recentName = "Recently" + string.Format("{0:D2}", i);

                        string _recentPath = (string)recRegKey.GetValue(_recentName);

                        // Absent values are skipped and nothing changes.
                        if (_recentPath != null)
                        {
                            if (System.IO.File.Exists(_recentPath) == true)
                            {
                                bool bRes = false;
                                RecentlyUsedFileInfo recentInfo;

                                foreach (RecentlyUsedFileInfo info in _recentlyUsedList)
                                {
                                    recentInfo = info;
                                    
                                    if (recentInfo.FileName == _recentPath)
                                    {
                                        bRes = true;
                                        break;
                                    }
                                }

                                if (!bRes)
                                {
                                    recentInfo = new RecentlyUsedFileInfo();
                                    recentInfo.SetMemberValue(_recentPath);
                                    // AddFirst at each lower slot places the entry ahead of
                                    // entries read from higher slots.
                                    _recentlyUsedList.AddFirst(recentInfo);
                                }
                                else
                                {
                                    // A path already read from a higher slot is a duplicate, so
                                    // this lower slot is deleted.
                                    recRegKey.DeleteValue(_recentName);
                                    continue;
                                }
                            }
                            else
                            {
                                // Values that name no existing file are deleted from the key.
                                recRegKey.DeleteValue(_recentName);
                                continue;
                            }
                        }
                    }

                    recRegKey.Close();
                }

            }
        }
        /// <summary>
        /// Rewrites the whole key from the in-memory list. max is stored, every slot from 1 to max
        /// is blanked, then files that still exist are written from Recently01 on, in list order. A
        /// missing file takes no slot. Example: the list A, B (gone from disk), C gives Recently01
        /// = A, Recently02 = C, and blank slots after that.
        /// </summary>
        public void SetRecentlyUsedRegistry(string keyName)
        {
            if (keyName != null)
            {
                RegistryKey recRegKey = Registry.CurrentUser.OpenSubKey(keyName, true);

                // A missing key is created, so the first save works.
                if (recRegKey == null)
                {
                    recRegKey = Registry.CurrentUser.CreateSubKey(keyName);
                }

                // Connect 경로 등록..
                recRegKey.SetValue("max", _maxEntries);
                for (int i = 1; i <= _maxEntries; i++)
                {
                    // Blanking first clears slots left over from a longer earlier list.
                    recRegKey.SetValue("Recently" + string.Format("{0:D2}", i), "", RegistryValueKind.String);
                }

                // nIndex advances only when an entry is written, so the filled slots stay
                // contiguous.
                int nIndex = 1;
                foreach (RecentlyUsedFileInfo info in _recentlyUsedList)
                {
                    if (System.IO.File.Exists(info.FileName) == true)
                    {
                        recRegKey.SetValue("Recently" + string.Format("{0:D2}", nIndex), info.FileName, RegistryValueKind.String);
                        nIndex++;
                    }
                }

                recRegKey.Close();
            }
        }

        #endregion


    }
}
