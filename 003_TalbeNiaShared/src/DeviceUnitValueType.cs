/*
 * Four counters numbered from zero, with a second set of names aliasing the same values.
 */
namespace TalbeNia.Shared
{
    public enum DeviceUnitValueType
    {
        ComSendNum,
        ComRcvNum,
        OutdoorNum,
        IndoorNum,

        CommunicationSent = ComSendNum,
        CommunicationReceived = ComRcvNum,
        DeviceTopNum = OutdoorNum,
        DeviceBottomNum = IndoorNum
    }
}
