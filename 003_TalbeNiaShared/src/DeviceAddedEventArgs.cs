using System;

namespace TalbeNia.Shared
{
    /// <summary>
    /// A device found on the bus for the first time.
    /// </summary>
    public class DeviceAddedEventArgs : EventArgs
    {
        private int _address;
        private DateTime _timeStamp;

        public DeviceAddedEventArgs(int address, DateTime timeStamp)
        {
            _address = address;
            _timeStamp = timeStamp;
        }

        public int Address
        {
            get { return _address; }
        }

        public DateTime TimeStamp
        {
            get { return _timeStamp; }
        }
    }
}
