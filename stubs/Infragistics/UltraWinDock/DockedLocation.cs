// Part of the stand-in for the unavailable commercial WinForms control suite (written from the project's callers).
namespace Infragistics.Win.UltraWinDock
{
    /// <summary>
    /// The side of the host a pane is docked to.
    /// </summary>
    public enum DockedLocation
    {
        DockedLeft,
        DockedRight,
        DockedTop,
        DockedBottom
    }
}
