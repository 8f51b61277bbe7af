namespace TalbeNia.Shared
{
    /// <summary>
    /// 실행 상태 인디케이터의 색상
    /// </summary>
    public enum CommunicationStatusColor
    {
        /// <summary>
        /// 닫힘
        /// </summary>
        Mark_Red,
        /// <summary>
        /// 통신중
        /// </summary>
        Mark_Green,
        /// <summary>
        /// 연결됨
        /// </summary>
        Mark_Blue,
        /// <summary>
        /// 통신 준비
        /// </summary>
        Mark_Yellow,
        /// <summary>
        /// 사용 안함
        /// </summary>
        Mark_Gray,
        /// <summary>
        /// 한 번 깜박임: 패킷 수신
        /// </summary>
        Update = Mark_Green,
        /// <summary>
        /// 켜짐: 연결 또는 재생 중
        /// </summary>
        Normal,
        /// <summary>
        /// 깜박임: 연결 안 됨
        /// </summary>
        Shuffle
    }
}
