// Part of the stand-in for the unavailable commercial WinForms control suite (written from the project's callers).
namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>
    /// How a StateButtonTool shows its state in a menu (kept only: the stand-in shows a check mark).
    /// </summary>
    public enum StateButtonMenuDisplayStyle
    {
        Default,
        DisplayToolImage
    }

    /// <summary>
    /// How a PopupMenuTool draws its drop-down arrow (kept only).
    /// </summary>
    public enum DropDownArrowStyle
    {
        Default,
        SegmentedStateButton
    }
}
