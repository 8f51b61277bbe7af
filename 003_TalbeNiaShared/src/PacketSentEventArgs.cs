using System;

namespace TalbeNia.Shared
{
    /// <summary>
    /// A whole frame to be written to the link.
    /// </summary>
    public class PacketSentEventArgs : EventArgs
    {
        private byte[] _packet;

        public PacketSentEventArgs(byte[] packet)
        {
            _packet = packet;
        }

        public byte[] Packet
        {
            get { return _packet; }
        }
    }
}
