namespace TalbeNia.Shared
{
    /// <summary>
    /// Connection and run state. The values are explicit, so existing numbers must stay unchanged.
    /// </summary>
    public enum CommunicationStatus
    {
        NotDefine = 0,
        Connected = 1,
        Disconnect = 2,
        Start = 3,
        Stop = 4,
        Pause = 5,
        IndoorOptionWriting = 6
    }
}
