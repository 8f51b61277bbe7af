using System;

namespace TalbeNia.Shared
{
    /// <summary>
    /// The content bytes of a received packet: sender address, destination address and mode come
    /// first, then the data bytes.
    /// </summary>
    public class PacketReceivedEventArgs : EventArgs
    {
        private byte[] _packet;
        private DateTime _timeStamp;

        public PacketReceivedEventArgs(byte[] packet, DateTime timeStamp)
        {
            _packet = packet;
            _timeStamp = timeStamp;
        }

        public byte[] Packet
        {
            get { return _packet; }
        }

        public DateTime TimeStamp
        {
            get { return _timeStamp; }
        }

        public int SenderAddress
        {
            get { return _packet[0]; }
        }

        public int DestAddress
        {
            get { return _packet[1]; }
        }

        public int Mode
        {
            get { return _packet[2]; }
        }
    }
}
