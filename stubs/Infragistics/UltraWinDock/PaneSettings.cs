// Part of the stand-in for the unavailable commercial WinForms control suite (written from the project's callers).
namespace Infragistics.Win.UltraWinDock
{
    /// <summary>
    /// Per-pane settings.
    /// </summary>
    public class PaneSettings
    {
        /// <summary>
        /// Kept only: the stand-in's panes have no close button.
        /// </summary>
        public DefaultableBoolean AllowClose { get; set; }
    }
}
