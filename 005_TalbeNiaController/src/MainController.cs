/*
 * Connects the main window to the service layer and builds the docking UI for display frames. The
 * constructor initialises ServiceManager and hooks window events, then InitializeSystem creates
 * the ribbon, replay and trend controllers and subscribes to communication and display service
 * events. When the display service adds a GadgetFrame, a docked pane with a scrolling panel is
 * created for it, and its child collection is watched so each added gadget gets a table control or
 * an image tab in that pane. The layout is saved on entering Running with a project, on serial
 * disconnect and on closing, and it is reopened once frames finish adding. A 250 ms timer and
 * packet events together drive the status-bar communication lamp.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TalbeNia.View;
using Infragistics.Win.UltraWinStatusBar;
using TalbeNia.Service;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinDock;
using TalbeNia.Shared.Gadget;
using TalbeNia.Shared;

namespace TalbeNia.Controller
{
    class MainController
    {
        private MainFrame _mainFrame;
        private ReplayController _replayController;
        private TrendController _trendController;
        private RibbonController _ribbonController;
        /// <summary>
        /// A Windows Forms timer, so its ticks run on the UI thread. Each packet sets the lamp to
        /// Update, and the next tick puts it back to Normal or Shuffle according to the status, so
        /// traffic shows as flashing.
        /// </summary>
        private Timer _packetLampTimer;
        /// <summary>
        /// Null means no recording file was given on the command line.
        /// </summary>
        private string _replayFilePathByArgument = null;

        public MainController(MainFrame mainFrame, string replayFile)
        {
            

            // ServiceManager must be initialised before any service is subscribed to, and before
            // InitializeSystem, which uses its services.
            ServiceManager.Initialize();
            ServiceManager.ServiceStateChanged += new EventHandler<ServiceStateEventArgs>(ServiceManager_ServiceStateChanged);
            System.Threading.Thread.CurrentThread.Name = "UI Thread";
            this._mainFrame = mainFrame;
            this._mainFrame.Load += new EventHandler(_mainFrame_Load);
            this._mainFrame.FormClosing += new FormClosingEventHandler(_mainFrame_FormClosing);
            // Start by command line argument: set before InitializeSystem, which reads it.
            _replayFilePathByArgument = replayFile;
            this.InitializeSystem();
        }



       


        #region Event handlers
        /// <summary>
        /// Ends the project, reinitialises the window, and then tells the user the project could
        /// not start.
        /// </summary>
        void DisplayService_StartFailed(object sender, EventArgs e)
        {
             ServiceManager.EndProject();
            _mainFrame.Initialize();


            MessageBox.Show(LocalText.GetInstance().GetAppText("MainMenu_FailStartProject"), LocalText.GetInstance().GetAppText("MainMenu_FailStartProjectLong"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        #endregion

        public MainController(MainFrame mainFrame)
            : this(mainFrame, null)
        {
        }

        /// <summary>
        /// Does nothing while replaying. Otherwise it gives the main window focus.
        /// </summary>
        public void Start(CommunicationType commType)
        {
            if (ServiceManager.CommunicationService.Status == CommunicationStatus.Replay)
                return;

            this._mainFrame.Focus();
        }


        

        private void InitializeSystem()
        {
            _packetLampTimer = new Timer();
            _packetLampTimer.Tick += new EventHandler(_flashPacketTimer_Tick);
            _packetLampTimer.Interval = 250;
            _packetLampTimer.Start();


            ServiceManager.CommunicationService.PacketReceived += new EventHandler<PacketReceivedEventArgs>(CommunicationService_PacketReceived);
            ServiceManager.CommunicationService.CanSendCommandChanged += new EventHandler<BoolEventArgs>(CommunicationService_CanSendCommandChanged);
            ServiceManager.DisplayService.ServiceStarted += new EventHandler(DisplayService_FrameAddingFinished);

            ServiceManager.DisplayService.StartFailed += new EventHandler(DisplayService_StartFailed);

            // Each frame added to the display service gets its docked pane through
            // Frames_ItemChanged.
            ServiceManager.DisplayService.Frames.ItemChanged += new EventHandler<NotificationCollectionItemChangedEventArgs<FrameBase>>(Frames_ItemChanged);

            _mainFrame._uiRibbonManager.BeforeRibbonTabSelected += new BeforeRibbonTabSelectedEventHandler(_uiRibbonManager_BeforeRibbonTabSelected);

            _mainFrame.DisplayVersionAtStatusBar(ServiceManager.ConfigService.Version);

            
            #region Event from Controllers
            _ribbonController = new RibbonController(_mainFrame._uiRibbonManager,_mainFrame);
            _ribbonController.CloseApplication += new EventHandler(_ribbonController_CloseApplication);
            _ribbonController.DefaultDisplayChanged += new EventHandler(_ribbonController_ChangeDefaultDisplay);
            _ribbonController.SerialDisconneted += new EventHandler(_ribbonController_SerialDisconneted);
            _ribbonController.SelectedCOMPortChanged += new EventHandler<MessageEventArgs>(_ribbonController_ChangeSeletedCOMPort);
            _ribbonController.SelectedProjectChanged += new EventHandler<ProjectEventArgs>(_ribbonController_SelectedProjectChanged);

            _replayController = new ReplayController(_mainFrame._uiRibbonManager);
            _trendController = new TrendController(_mainFrame);

            // The port number is formatted as a decimal integer. For example, port 3 shows as "COM
            // 3".
            _mainFrame.DisplayCOMPortAtStatusBar(string.Format("COM {0:D}", ServiceManager.ConfigService.SelectedPort));
            _mainFrame._uiRibbonManager.Tools["Close"].ToolClick += new ToolClickEventHandler(MainController_CloseToolClick);
          

            #endregion


            // A replay file is honoured only for a Guest user. Any other user gets the most
            // recently saved project instead, and the argument is ignored.
            if (_replayFilePathByArgument != null && ServiceManager.ConfigService.USER == UserInfo.Guest)
            {
                // If argument (replay file),  then go to replay state...
                _ribbonController.StartReplay(_replayFilePathByArgument);
            }
            else
            {
                // Else, just last opened project...
                Project project = ServiceManager.ConfigService.GetProjectFromRecentlySaved();
                // Null when there is no recent project, in which case no project is selected.
                if (project != null)
                {
                    _ribbonController.SelectedProject = project;
                }

            }



           
        }

        /// <summary>
        /// The status panel at index 6 is enabled, and its tooltip is chosen, according to whether
        /// commands can currently be sent.
        /// </summary>
        void CommunicationService_CanSendCommandChanged(object sender, BoolEventArgs e)
        {
            _mainFrame._statusBar.Panels[6].Enabled = e.Boolean;
            if (e.Boolean)
                _mainFrame._statusBar.Panels[6].ToolTipText = LocalText.GetInstance().GetAppText("MainFrame_StatusPanel_CommandEnableToolTip");
            else
                _mainFrame._statusBar.Panels[6].ToolTipText = LocalText.GetInstance().GetAppText("MainFrame_StatusPanel_CommandDisableToolTip");

        }

        /// <summary>
        /// Creates a pane keyed by the frame ID. ReferenceFrameUI is stored on the frame so that
        /// CreateGadget can find the pane later. The panel's AutoScrollMinSize equals the frame
        /// size, so the pane scrolls when it is shown smaller than the frame.
        /// </summary>
        private void CreateGadgetFrame(GadgetFrame thisGadgetFrame)
        {
            // Create Infragistics control pane...
            DockableControlPane thisPaneUI = new DockableControlPane(thisGadgetFrame.ID);
            thisGadgetFrame.ReferenceFrameUI = thisPaneUI;

            // Create UI...
            UltraPanel containerUI = new UltraPanel();
            containerUI.AutoScrollMinSize = new System.Drawing.Size(thisGadgetFrame.Width, thisGadgetFrame.Height);
            containerUI.AutoScroll = true;                       
            thisPaneUI.Control = containerUI;
            // The pane's control carries the frame ID as well, matching the key that
            // DisplayService_FrameAddingFinished uses to look the pane up.
            thisPaneUI.Control.Name = thisGadgetFrame.ID;

            // Attaching UI...
            thisPaneUI.Settings.AllowClose = Infragistics.Win.DefaultableBoolean.False;


            // Frame own child gadget...
            thisGadgetFrame.ChildGadgets.ItemChanged += new EventHandler<NotificationCollectionItemChangedEventArgs<GadgetBase>>(ChildGadgets_ItemChanged);
            
            // Every frame pane is docked on the right.
            _mainFrame.AddPanel(thisPaneUI, DockedLocation.DockedRight);
        }

       
        /// <summary>
        /// Finds the pane through ParentFrame.ReferenceFrameUI, so the parent frame must already
        /// have passed through CreateGadgetFrame. Table gadgets are docked directly in the panel,
        /// image gadgets become tabs, and any other gadget type gets no control.
        /// </summary>
        private static void CreateGadget(GadgetBase thisGadget)
        {

            DockableControlPane paneUI = thisGadget.ParentFrame.ReferenceFrameUI as DockableControlPane;


            if (thisGadget is PairTableGadget || thisGadget is ColumnTableGadget)
            {
                TableGadgetUI thisTableGadgetUI = new TableGadgetUI();
                thisTableGadgetUI.Gadget = thisGadget as TableGadgetBase;
                // The dock side comes from the gadget's Layout.
                thisTableGadgetUI.Dock = MeasureConverter.ConvertToDockStyle(thisTableGadgetUI.Gadget.Layout);

                (paneUI.Control as UltraPanel).ClientArea.Controls.Add(thisTableGadgetUI);
            


            }
            else if (thisGadget is ImageGadget)
            {

                

                // Rebuilds the scrolling panel at the frame's size if the pane has no control.
                if (paneUI.Control == null)
                {
                    UltraPanel control = new UltraPanel();
                    control.AutoScrollMinSize = new System.Drawing.Size(thisGadget.ParentFrame.Width, thisGadget.ParentFrame.Height);
                    control.AutoScroll = true;
                    paneUI.Control = control;
                }


                TabControl _thisTabUI = null;
                // The first image gadget creates the TabControl, and later ones find it beside any
                // table gadgets of the same frame. It fills the panel, so it comes first in the
                // panel's order and the tables docked at its sides keep their place.
                if (!(paneUI.Control as UltraPanel).ClientArea.Controls.OfType<TabControl>().Any())
                {
                    _thisTabUI = new TabControl();
                    _thisTabUI.Dock = DockStyle.Fill;
                    (paneUI.Control as UltraPanel).ClientArea.Controls.Add(_thisTabUI);
                    _thisTabUI.BringToFront();
                }
                else
                {
                    _thisTabUI = (paneUI.Control as UltraPanel).ClientArea.Controls.OfType<TabControl>().First();
                }

                
                ImageGadgetUI thisImageGadgetUI = new ImageGadgetUI();
                thisImageGadgetUI.Gadget = thisGadget as ImageGadget;
                // Inside its tab page the image is docked left, and the page scrolls when the
                // image is larger.
                thisImageGadgetUI.Dock = DockStyle.Left;
                thisImageGadgetUI.AutoScroll = true;

                // One tab page per image gadget, titled with the gadget's Name.
                TabPage _thisTabPageUI = new TabPage(thisGadget.Name);
                _thisTabPageUI.AutoScroll = true;
                _thisTabPageUI.Controls.Add(thisImageGadgetUI);
                _thisTabUI.Controls.Add(_thisTabPageUI);
            }

            
        }



       

        private void _mainFrame_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// On Idle the ribbon's project selection is cleared. On Running with a project, the layout
        /// is saved and the window reinitialised. On Loaded, the project's RegionalName goes to the
        /// title bar, which assumes CurrentProject is set in that state.
        /// </summary>
        private void ServiceManager_ServiceStateChanged(object sender, ServiceStateEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("MainController Get State Change message from Service Manager : " + e.State.ToString());
            switch (e.State)
            {
                case ServiceState.Idle:
                    _ribbonController.SelectedProject = null;
                    break;
                case ServiceState.Running:
                    // Refresh the screen...
                    if (ServiceManager.CurrentProject != null)
                    {
                        // The layout is saved before the window is reinitialised.
                        // DisplayService_FrameAddingFinished reopens a saved layout once the
                        // frames are rebuilt.
                        InfragisticsLayoutManager.SaveLayout(_mainFrame, this._trendController);
                        _mainFrame.Initialize();
                    }
                    break;


                case ServiceState.Loaded:

                    // Display on title bar...
                    _mainFrame.DisplayMainTitle(ServiceManager.CurrentProject.RegionalName);
                    break;
                
                
                default:
                    break;
            }
        }

        void _ribbonController_SerialDisconneted(object sender, EventArgs e)
        {
            // Save the layout...
            if (ServiceManager.CurrentProject != null)
            {
                InfragisticsLayoutManager.SaveLayout(_mainFrame, this._trendController);
            }
        }

        void _ribbonController_SelectedProjectChanged(object sender, ProjectEventArgs e)
        {

        }

        void _ribbonController_ChangeSeletedCOMPort(object sender, MessageEventArgs e)
        {
            _mainFrame.DisplayCOMPortAtStatusBar(e.Message);
        }

        void _ribbonController_CloseApplication(object sender, EventArgs e)
        {
            //Close App...
            _mainFrame.Close();
        }

        /// <summary>
        /// Both the ribbon close event and the Close tool call _mainFrame.Close, so either path
        /// saves the layout and closes the services here.
        /// </summary>
        void _mainFrame_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Save the layout...
            if (ServiceManager.CurrentProject != null)
            {
                InfragisticsLayoutManager.SaveLayout(_mainFrame, this._trendController);

            }

            ServiceManager.CloseService();



        }


        void MainController_CloseToolClick(object sender, ToolClickEventArgs e)
        {
            _mainFrame.Close();
        }

        void _ribbonController_ChangeDefaultDisplay(object sender, EventArgs e)
        {
            // Restores the default arrangement of the window and the trend controller.
            InfragisticsLayoutManager.Reset(_mainFrame, _trendController);





        }

        void _ribbonController_StartProject(object sender, EventArgs e)
        {

        }

        void _uiRibbonManager_BeforeRibbonTabSelected(object sender, BeforeRibbonTabSelectedEventArgs e)
        {
            // Each ribbon tab change resets which gadget entities can be selected.
            ServiceManager.DisplayService.ResetGadgetEntitySelectable();
        }

        /// <summary>
        /// Opens the saved layout first, then titles each frame pane. Panes are found by frame ID,
        /// which CreateGadgetFrame used as the pane key.
        /// </summary>
        void DisplayService_FrameAddingFinished(object sender, EventArgs e)
        {
            InfragisticsLayoutManager.OpenLayout(_trendController, _mainFrame);


            // Set FrameUI titles...

            foreach(FrameBase thisFrame in ServiceManager.DisplayService.Frames)
            {
                (_mainFrame._ultraDockManager.ControlPanes[thisFrame.ID] as DockableControlPane).Text = thisFrame.Title;
            }
           
        }


        void CommunicationService_PacketReceived(object sender, PacketReceivedEventArgs e)
        {
            _mainFrame.ShowStatusCommunication(CommunicationStatusColor.Update);
        }

        /// <summary>
        /// Replay, Connect and Communicating show Normal. Disconnect, Waiting, NotSupportProtocol
        /// and any other status show Shuffle.
        /// </summary>
        void _flashPacketTimer_Tick(object sender, EventArgs e)
        {
            switch (ServiceManager.CommunicationService.Status)
            {
                case CommunicationStatus.Replay:
                case CommunicationStatus.Connect:
                case CommunicationStatus.Communicating:
                    _mainFrame.ShowStatusCommunication(CommunicationStatusColor.Normal);
                    break;

                case CommunicationStatus.Disconnect:
                case CommunicationStatus.Waiting:
                case CommunicationStatus.NotSupportProtocol:
                    _mainFrame.ShowStatusCommunication(CommunicationStatusColor.Shuffle);
                    break;

                default:
                    _mainFrame.ShowStatusCommunication(CommunicationStatusColor.Shuffle);
                    break;
            }
        }

        #region GadgetFrame Event Handler 

        void Frames_ItemChanged(object sender, NotificationCollectionItemChangedEventArgs<FrameBase> e)
        {
            switch (e.ChangeType)
            {
                case ChangeType.Adding:
                    // Frames reaching this handler are expected to be GadgetFrames. Anything else
                    // is passed on as null by the cast.
                    System.Diagnostics.Debug.Assert(e.ChangedItem is GadgetFrame);
                    CreateGadgetFrame(e.ChangedItem as GadgetFrame);
                    break;

                case ChangeType.Removing:
                    break;

                default:
                    break;
            }
        }

        #endregion
        #region GadgetBase Event Handler 
        private void ChildGadgets_ItemChanged(object sender, NotificationCollectionItemChangedEventArgs<GadgetBase> e)
        {
            // Adding or removing a gadget in frame...
            switch (e.ChangeType)
            {
                case ChangeType.Adding:
                    // Gadgets added to any watched frame get their control here.
                    CreateGadget(e.ChangedItem);
                    break;

                case ChangeType.Removing:
                    break;

                default:
                    break;
            }
        }
        #endregion

    }
}
