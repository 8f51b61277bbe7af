using System;

namespace TalbeNia.View
{
    /// <summary>
    /// The replay time the seek bar was moved to; ShortMove tells a small step.
    /// </summary>
    public class SeekBarMoveEventArgs : EventArgs
    {
        private DateTime _dateTime;
        private bool _shortMove;

        public SeekBarMoveEventArgs(DateTime dateTime, bool shortMove)
        {
            _dateTime = dateTime;
            _shortMove = shortMove;
        }

        public DateTime DateTime
        {
            get { return _dateTime; }
        }

        public bool ShortMove
        {
            get { return _shortMove; }
        }
    }
}
