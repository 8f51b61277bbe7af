namespace TalbeNia.Shared
{
    /// <summary>
    /// 최근 사용한 파일 목록에서 파일의 종류를 확인하는 Enumeration
    /// </summary>
    public enum RecentlyUsedFileType
    {
        /// <summary>
        /// Recent file kinds, with explicit values.
        /// </summary>
        NOTDEFINE = 0,
        DVR = 1,
        DVP = 2
    }
}
