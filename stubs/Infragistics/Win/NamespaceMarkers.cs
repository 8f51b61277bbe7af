// Part of the stand-in for the unavailable commercial WinForms control suite (written from the project's callers).
// These namespaces appear only in `using` lines of the callers; one internal type makes each exist.

namespace Infragistics.Win.UltraWinToolTip
{
    /// <summary>
    /// Keeps the namespace in the assembly; nothing of it is used.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Infragistics.Win.UltraWinDataSource
{
    /// <summary>
    /// Keeps the namespace in the assembly; nothing of it is used.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
