/*
 * Replays recorded traffic from a file through the communicator base. The constructor builds a
 * FileAdapter from the path and speed and installs it as the base adapter, along with the user
 * info. Open first needs the base open to succeed; it then subscribes to the adapter's
 * replay-finished and time-stamp events, sets RunState true and marks the status open. Close
 * removes those handlers before the base close. Both adapter events are re-raised with this
 * communicator as sender.
 */
using System;

using TalbeNia.Shared;

namespace TalbeNia.Communicator
{
    public class FileCommunicator : CommunicatorBase
    {
        /// <summary>
        /// Kept with its own type so Move can reach the adapter; unlike _adapter, Open and Close
        /// never set it to null.
        /// </summary>
        private FileAdapter _fileAdapter;

        public FileAdapter RecordFileAdapter
        {
            get { return _fileAdapter; }
        }

        #region events
        public event EventHandler<BoolEventArgs> ReplayFinished;
        public event EventHandler<DateTimeEventArgs> RecordTimeStampReceived;
        #endregion

        public FileCommunicator(string filePath, int speed, UserInfo thisUserInfo)
        {
            _fileAdapter = new FileAdapter(filePath, speed);
            this._adapter = _fileAdapter;
            this._userInfo = thisUserInfo;
        }

        public override bool Open()
        {
            if (base.Open())
            {
                (_adapter as FileAdapter).ReplayFinished += FileCommunicator_ReplayFinished;
                (_adapter as FileAdapter).RecordTimeStampReceived += FileCommunicator_RecordTimeStampReceived;
                (_adapter as FileAdapter).RunState = true;
                
                _status = CommunicationStatus.Open;
                return true;
            }

            // A failed open drops only the base reference, so a later Close does nothing, while
            // Move still reaches _fileAdapter.
            _adapter = null;
            return false;
        }

        public override void Close()
        {
            if (_adapter != null)
            {
                (_adapter as FileAdapter).ReplayFinished -= FileCommunicator_ReplayFinished;
                (_adapter as FileAdapter).RecordTimeStampReceived -= FileCommunicator_RecordTimeStampReceived;
                _status = CommunicationStatus.Closed;
                base.Close();
                _adapter = null;
            }
        }

        public void Move(DateTime dateTime, bool shortMoved)
        {
            _fileAdapter.Move(dateTime, shortMoved);
        }

        #region event handling functions
        private void FileCommunicator_ReplayFinished(object sender, BoolEventArgs e)
        {
            // The end of the replay marks the communicator closed, but the handlers stay attached
            // until Close.
            _status = CommunicationStatus.Closed;

            // Return replay finished event to the application
            if (ReplayFinished != null)
            {
                ReplayFinished(this, e);
            }
        }

        private void FileCommunicator_RecordTimeStampReceived(object sender, DateTimeEventArgs e)
        {
            // Return time stamp to the application
            if (RecordTimeStampReceived != null)
            {
                RecordTimeStampReceived(this, e);
            }
        }
        #endregion
    }
}
