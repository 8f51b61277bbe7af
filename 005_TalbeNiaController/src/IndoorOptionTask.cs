namespace TalbeNia.Controller
{
    /// <summary>
    /// What a request to an indoor unit is for.
    /// </summary>
    public enum IndoorOptionTask
    {
        Initial,
        Read,
        Write
    }
}
