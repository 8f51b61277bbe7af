/*
 * Links the ribbon replay controls with the replay service. Play, pause and seek actions from the
 * RecordPlayer control go to ReplayService. The speed buttons double or halve the speed, starting
 * from 1x and capped at 16x, and push each new value to the service. Timestamp and finish events
 * from the communication service move the player display. When replay starts, the player takes the
 * recording's start and end times and the speed returns to 1x.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using TalbeNia.Shared;
using Infragistics.Win.UltraWinToolbars;
using TalbeNia.View;
using TalbeNia.Service;

namespace TalbeNia.Controller
{
    public class ReplayController
    {
        // Fields...
        private int _replaySpeed;
        private RecordPlayer _uiRecordPlayer;
        private UltraToolbarsManager _thisToolbarManager;

        // Event Handlers...
        public event EventHandler<ReplayEventArgs> ActionPerformed;

        // Constructors...
        public ReplayController(UltraToolbarsManager ribbonToolbarManager)
        {
            _thisToolbarManager = ribbonToolbarManager;
            // The player is the control hosted in the "ReplayControlContainer" ribbon tool.
            this._uiRecordPlayer = _thisToolbarManager.Tools["ReplayControlContainer"].Control as RecordPlayer;
            this._uiRecordPlayer.PlayButtonPressed += new EventHandler<BoolEventArgs>(_uiRecordPlayer_PlayButtonPressed);
            this._uiRecordPlayer.SeekBarMoved += new EventHandler<SeekBarMoveEventArgs>(_uiRecordPlayer_SeekBarMoved);

            ButtonTool _brSpeedUpButton = _thisToolbarManager.Tools["SpeedUp"] as ButtonTool;
            _brSpeedUpButton.ToolClick += new ToolClickEventHandler(replaySpeedUpButton_ToolClick);

            ButtonTool _brSpeedDownButton = _thisToolbarManager.Tools["SpeedDown"] as ButtonTool;
            _brSpeedDownButton.ToolClick += new ToolClickEventHandler(replaySpeedDownButton_ToolClick);

            ServiceManager.ReplayService.Started += new EventHandler(ReplayService_Started);
            ServiceManager.CommunicationService.RecordTimeStampReceived += new EventHandler<DateTimeEventArgs>(CommunicationService_RecordTimeStampReceived);
            ServiceManager.CommunicationService.ReplayFinished += new EventHandler<BoolEventArgs>(CommunicationService_ReplayFinished);

            Initialize();

        }

        // Properties...
        public int ReplaySpeed
        {
            get { return _replaySpeed; }
            // Updates only the field and the speed label, for example 4 shows as "4x". Callers
            // push the value to the service separately.
            set
            {
                _replaySpeed = value;
                LabelTool _brSpeedLabel = _thisToolbarManager.Tools["SpeedLabel"] as LabelTool;
                _brSpeedLabel.SharedProps.Caption = _replaySpeed.ToString() + "x";
            }
        }

        // Methods...
        private void Initialize()
        {
            ReplaySpeed = 1;
        }

        void _uiRecordPlayer_IncDecButtonClicked(object sender, BoolEventArgs e)
        {
            if (e.Boolean)
            {
                ServiceManager.ReplayService.Start();
            }
            else
            {
                ServiceManager.ReplayService.Pause();
            }
        }

        void _uiRecordPlayer_SeekBarMoved(object sender, SeekBarMoveEventArgs e)
        {
            ServiceManager.ReplayService.ChangeTime(e.DateTime, e.ShortMove);
        }

        /// <summary>
        /// Reads the player's IsPlayOn rather than the event value. Replay starts only when not
        /// already communicating, and pauses only when communicating.
        /// </summary>
        void _uiRecordPlayer_PlayButtonPressed(object sender, BoolEventArgs e)
        {
            if (_uiRecordPlayer.IsPlayOn)
            {
                if (ServiceManager.CommunicationService.Status != CommunicationStatus.Communicating)
                    ServiceManager.ReplayService.Start();
            }
            else
            {
                if (ServiceManager.CommunicationService.Status == CommunicationStatus.Communicating)
                    ServiceManager.ReplayService.Pause();
            }
        }

        void replaySpeedDownButton_ToolClick(object sender, ToolClickEventArgs e)
        {
            // Integer halving stops at 1. Starting from 16 the steps are 8, 4, 2 and then 1, and a
            // value of 3 would drop straight to 1.
            if (ReplaySpeed > 1)
            {
                ReplaySpeed = ReplaySpeed / 2;
                ServiceManager.ReplayService.ReplaySpeed = ReplaySpeed;
            }
        }

        void replaySpeedUpButton_ToolClick(object sender, ToolClickEventArgs e)
        {
            // Doubling stops once the speed reaches 16. From 1 the steps are 2, 4, 8 and then 16.
            if (ReplaySpeed < 16)
            {
                ReplaySpeed = ReplaySpeed * 2;
                ServiceManager.ReplayService.ReplaySpeed = ReplaySpeed;
            }
        }

        void CommunicationService_RecordTimeStampReceived(object sender, DateTimeEventArgs e)
        {
            _uiRecordPlayer.CurrentTime = e.DateTime;
        }

        void CommunicationService_ReplayFinished(object sender, BoolEventArgs e)
        {
            // A finish event carrying true switches the player's play state off.
            _uiRecordPlayer.IsPlayOn = !e.Boolean;
        }


        void ReplayService_Started(object sender, EventArgs e)
        {
            _uiRecordPlayer.IsPlayOn = true;
            // Gives the seek bar the recording's time range.
            _uiRecordPlayer.StartTime = ServiceManager.ReplayService.StartTime;
            _uiRecordPlayer.EndTime = ServiceManager.ReplayService.EndTime;
            ReplaySpeed = 1;
        }
    }
}
