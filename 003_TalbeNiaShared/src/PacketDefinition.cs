namespace TalbeNia.Shared
{
    /// <summary>
    /// Packet Length 및 StartMark, EndMark를 정의한다.
    /// </summary>
    public static class PacketDefinition
    {
        /// <summary>
        /// Packet 길이
        /// </summary>
        public const int PACKETLENGTH = 14;
        /// <summary>
        /// Length of the shorter packet for duplicate addresses. Framing uses STARTMARK and
        /// ENDMARK.
        /// </summary>
        public const int PACKETLENGTH_DUPLICATEADDR = 7;
        /// <summary>
        /// Sart Mark
        /// </summary>
        public const byte STARTMARK = 0x32;
        /// <summary>
        /// End Mark
        /// </summary>
        public const byte ENDMARK = 0x34;
    }
}
