using System;

namespace TalbeNia.Service
{
    /// <summary>
    /// Builds the services and holds the current project; starting a project opens its link and
    /// builds its display.
    /// </summary>
    public static class ServiceManager
    {
        private static ConfigurationService _configService;
        private static CommunicationService _communicationService;
        private static DeviceUnitService _deviceUnitService;
        private static DisplayService _displayService;
        private static DeviceErrorHistoryService _deviceErrorHistoryService;
        private static ReplayService _replayService;
        private static ExcelRecordService _excelRecordService;
        private static ReportDataService _reportDataService;
        private static Project _currentProject;

        public static event EventHandler<ServiceStateEventArgs> ServiceStateChanged;

        #region Services
        public static ConfigurationService ConfigService
        {
            get { return _configService; }
        }

        public static CommunicationService CommunicationService
        {
            get { return _communicationService; }
        }

        public static DeviceUnitService DeviceUnitService
        {
            get { return _deviceUnitService; }
        }

        public static DisplayService DisplayService
        {
            get { return _displayService; }
        }

        public static DeviceErrorHistoryService DeviceErrorHistoryService
        {
            get { return _deviceErrorHistoryService; }
        }

        public static ReplayService ReplayService
        {
            get { return _replayService; }
        }

        public static ExcelRecordService ExcelRecordService
        {
            get { return _excelRecordService; }
        }

        public static ReportDataService ReportDataService
        {
            get { return _reportDataService; }
        }
        #endregion

        /// <summary>
        /// Builds the services in the order their constructors need: each subscribes to those
        /// before it.
        /// </summary>
        public static void Initialize()
        {
            _configService = new ConfigurationService();
            _communicationService = new CommunicationService();
            _deviceUnitService = new DeviceUnitService();
            _displayService = new DisplayService();
            _deviceErrorHistoryService = new DeviceErrorHistoryService();
            _replayService = new ReplayService();
            _excelRecordService = new ExcelRecordService();
            _excelRecordService.Interval = _configService.GetExcelRecordInterval();
            _reportDataService = new ReportDataService();
        }

        /// <summary>
        /// Setting a project makes it current (Loaded) and remembers it for the next start; null
        /// unloads the current one (Idle).
        /// </summary>
        public static Project CurrentProject
        {
            get { return _currentProject; }
            set
            {
                if (value == _currentProject) return;

                _currentProject = value;
                if (value == null)
                {
                    ChangeState(ServiceState.Idle);
                }
                else
                {
                    _configService.SaveRecentlyUsedProject(value);
                    ChangeState(ServiceState.Loaded);
                }
            }
        }

        /// <summary>
        /// Opens the current project's link on the port, then builds its display. False when the
        /// port cannot be opened.
        /// </summary>
        public static bool StartProject(CommunicationType type, int port)
        {
            if (!_communicationService.Open(Shared.CommunicationStatus.Connect, _currentProject.ProtocolRulePath, port, CommunicationService.BusBaudRate))
            {
                ChangeState(ServiceState.Loaded);
                return false;
            }

            ChangeState(ServiceState.Running);
            _displayService.Start(_currentProject.DisplayRulePath);
            return true;
        }

        /// <summary>
        /// Closes the link and drops the display; the project stays current.
        /// </summary>
        public static void EndProject()
        {
            _communicationService.Close();
            _displayService.Stop();
            ChangeState(_currentProject != null ? ServiceState.Loaded : ServiceState.Idle);
        }

        /// <summary>
        /// Stops what runs, when the program closes.
        /// </summary>
        public static void CloseService()
        {
            _excelRecordService.Stop();
            _communicationService.Close();
        }

        internal static void ChangeState(ServiceState state)
        {
            if (ServiceStateChanged != null)
            {
                ServiceStateChanged(null, new ServiceStateEventArgs(state));
            }
        }
    }
}
