namespace TalbeNia.Shared
{
    /// <summary>
    /// Temperature unit, where None means no unit.
    /// </summary>
    public enum Measure
    {
        None, Celsius, Fahrenheit
    }
}
