/*
 * Temperature scale choice; the Temperature_ names alias Celsius and Fahrenheit.
 */
namespace TalbeNia.Shared
{
    public enum Measure
    {
        None, Celsius, Fahrenheit,
        Temperature_Celsius = Celsius,
        Temperature_Fahrenheit = Fahrenheit
    }
}
