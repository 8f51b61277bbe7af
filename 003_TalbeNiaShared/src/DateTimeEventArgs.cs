using System;

namespace TalbeNia.Shared
{
    /// <summary>
    /// Carries one point in time, such as the time stamp of a replayed packet.
    /// </summary>
    public class DateTimeEventArgs : EventArgs
    {
        private DateTime _dateTime;

        public DateTimeEventArgs(DateTime dateTime)
        {
            _dateTime = dateTime;
        }

        public DateTime DateTime
        {
            get { return _dateTime; }
        }
    }
}
