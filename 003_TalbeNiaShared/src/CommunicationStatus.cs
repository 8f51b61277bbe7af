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
        IndoorOptionWriting = 6,
        Replay = 7,
        Waiting = 8,
        NotSupportProtocol = 9,
        NAK = 10,

        /// <summary>
        /// Names the callers use for the members above: a replay file running is Start.
        /// </summary>
        Undefined = NotDefine,
        Connect = Connected,
        Disconnected = Disconnect,
        Closed = Disconnect,
        Communicating = Start,
        Open = Start,
        OnLine = IndoorOptionWriting
    }
}
