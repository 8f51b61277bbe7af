namespace TalbeNia.Shared
{
    /// <summary>
    /// 수신한 Packet의 종류를 구분한다.
    /// </summary>
    public enum ReceivePacketType
    {
        /// <summary>
        /// 실지간 데이터
        /// </summary>
        GeneralPacket,
        /// <summary>
        /// 고장 이력 데이터
        /// </summary>
        ErrorHistoryPacket,

        General = GeneralPacket,
        MonitoringView = GeneralPacket,
        ErrorHistory = ErrorHistoryPacket,
        DebugError = ErrorHistoryPacket
    }
}
