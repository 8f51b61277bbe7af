using System;

namespace TalbeNia.Shared
{
    /// <summary>
    /// Bytes read from a link, stamped with the time they arrived.
    /// </summary>
    public class BytesReceiveEventArgs : EventArgs
    {
        private byte[] _data;
        private DateTime _timeStamp;

        public BytesReceiveEventArgs(byte[] data, DateTime timeStamp)
        {
            _data = data;
            _timeStamp = timeStamp;
        }

        public byte[] Data
        {
            get { return _data; }
        }

        public DateTime TimeStamp
        {
            get { return _timeStamp; }
        }
    }
}
