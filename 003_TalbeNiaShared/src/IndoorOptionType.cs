/*
 * Byte-sized option kinds; Inverter and Heater alias Product and Installation.
 */
namespace TalbeNia.Shared
{
    public enum IndoorOptionType : byte
    {
        None = 0,
        Product = 1,
        Installation = 2,
        Cycle = 3,
        Inverter = Product,
        Heater = Installation,
    }
}
