namespace TalbeNia.Controller
{
    /// <summary>
    /// Whether a request reads a unit's option codes or writes them.
    /// </summary>
    public enum IndoorOptionOperation
    {
        ReadOrNA,
        Write
    }
}
