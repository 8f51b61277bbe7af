/*
 * Fan speed choices, which ExecuteRemocon turns into packet fan bits.
 */
namespace TalbeNia.View
{
    public enum FanSpeed
    {
        AUTO = 0x01, LOW = 0x02, MIDDLE = 0x03, HIGH = 0x04
    }
}
