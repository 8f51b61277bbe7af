/*
 * Steps of an option download exchange, numbered 0 to 7; Entry aliases EnterDownload.
 */
namespace TalbeNia.Shared
{
    public enum IndoorOptionModeType
    {
        None = 0,
        EnterDownload = 1,
        SendGeneral = 2,
        SendExtend = 3,
        SendCompleteDownload = 4,
        ResponseGeneal = 5,
        ResponseExtend = 6,
        ResponseCompleteDownload = 7,
        Entry = EnterDownload
    }
}
