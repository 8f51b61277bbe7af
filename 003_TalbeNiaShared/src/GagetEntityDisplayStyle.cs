/*
 * Five display styles for a value: text, bool, hex, lamp, switch.
 */
namespace TalbeNia.Shared
{
    public enum GagetEntityDisplayStyle
    {
        Text,
        BOOL,
        HEX,
        LAMP,
        SWITCH
    }
}
