namespace TalbeNia.Service
{
    /// <summary>
    /// Kinds of link a project can be started over.
    /// </summary>
    public enum CommunicationType
    {
        SerialPort
    }
}
