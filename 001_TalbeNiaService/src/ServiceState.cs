namespace TalbeNia.Service
{
    /// <summary>
    /// States the service manager passes through.
    /// </summary>
    public enum ServiceState
    {
        /// <summary>
        /// No project is current.
        /// </summary>
        Idle,
        /// <summary>
        /// A link is about to open; the units of the last link are forgotten.
        /// </summary>
        Ready,
        /// <summary>
        /// A project is current and no link is open.
        /// </summary>
        Loaded,
        /// <summary>
        /// A link is open and the project's display is being built.
        /// </summary>
        Running
    }
}
