namespace TalbeNia.Shared
{
    /// <summary>
    /// 재생 관련 컨트롤에서 발생하는 이벤트를 구별하기 위한 Enumeration
    /// </summary>
    public enum ReplayActionType
    {
        /// <summary>
        /// 파일 선택 버튼을 누름
        /// </summary>
        PathButtonClick,
        /// <summary>
        /// 재생 버튼을 누름
        /// </summary>
        PlayButtonClick,
        /// <summary>
        /// 일시정지 버튼을 누름
        /// </summary>
        PauseButtonClick,
        /// <summary>
        /// 중지 버튼을 누름
        /// </summary>
        StopButtonClick,
        /// <summary>
        /// 슬라이더을 통해 재생 시간을 바꿈
        /// </summary>
        SimulationTimeChange,
        /// <summary>
        /// 마우스 누름
        /// </summary>
        MouseDown,
        /// <summary>
        /// 마우스 뗌
        /// </summary>
        MouseUp,
        /// <summary>
        /// 재생이 시작됨
        /// </summary>
        Started
    }
}
