using System;
using TalbeNia.Shared;

namespace TalbeNia.Service
{
    /// <summary>
    /// Replays a recording: its project becomes current, the project's display is built and the
    /// file plays through the communication service at the recorded pace times ReplaySpeed.
    /// </summary>
    public class ReplayService
    {
        /// <summary>
        /// Raised when a recording has been opened and starts to play.
        /// </summary>
        public event EventHandler Started;

        /// <summary>
        /// Opens the recording if it is valid and its project is one of the shipped projects.
        /// </summary>
        public bool Open(string recordFilePath)
        {
            if (!FileControl.ValidDVRFile(recordFilePath))
            {
                return false;
            }
            Project project = ServiceManager.ConfigService.GetProjectByKey(FileControl.GetDVRModelKey(recordFilePath));
            if (project == null)
            {
                return false;
            }

            if (ServiceManager.CurrentProject != project)
            {
                ServiceManager.CurrentProject = project;
            }
            if (!ServiceManager.CommunicationService.OpenReplay(recordFilePath, project.ProtocolRulePath, ServiceManager.ConfigService.USER))
            {
                return false;
            }
            ServiceManager.ChangeState(ServiceState.Running);
            ServiceManager.DisplayService.Start(project.DisplayRulePath);

            if (Started != null)
            {
                Started(this, EventArgs.Empty);
            }
            return true;
        }

        public void Start()
        {
            ServiceManager.CommunicationService.FileCommunicator.Start();
        }

        public void Pause()
        {
            ServiceManager.CommunicationService.FileCommunicator.Pause();
        }

        /// <summary>
        /// Moves the replay to the time; shortMove tells a small step of the seek bar.
        /// </summary>
        public void ChangeTime(DateTime time, bool shortMove)
        {
            ServiceManager.CommunicationService.FileCommunicator.Move(time, shortMove);
        }

        /// <summary>
        /// How many times faster than recorded the file plays.
        /// </summary>
        public int ReplaySpeed
        {
            set { ServiceManager.CommunicationService.FileCommunicator.RecordFileAdapter.ReplaySpeed = value; }
        }

        public DateTime StartTime
        {
            get { return ServiceManager.CommunicationService.FileCommunicator.RecordFileAdapter.StartTime; }
        }

        public DateTime EndTime
        {
            get { return ServiceManager.CommunicationService.FileCommunicator.RecordFileAdapter.EndTime; }
        }

        /// <summary>
        /// Ends the replay.
        /// </summary>
        public void Close()
        {
            ServiceManager.EndProject();
        }
    }
}
