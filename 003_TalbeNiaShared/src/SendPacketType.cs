namespace TalbeNia.Shared
{
    /// <summary>
    /// 송신하는 Packet의 종류를 정의한다.
    /// </summary>
    public enum SendPacketType
    {
        /// <summary>
        /// Device 식별정보 송신
        /// </summary>
        RegisterDevice = 0,
        /// <summary>
        /// Tracking 왕복 처리 이후 송신
        /// </summary>
        ResponseTracking = 1,
        /// <summary>
        /// IDU 제어
        /// </summary>
        RequestControl = 2,
        /// <summary>
        /// ODU EEPROM 데이터 요청
        /// </summary>
        RequestEEPROMData = 3,
    }
}
