// Part of the stand-in for the unavailable commercial WinForms control suite (written from the project's callers).
namespace Infragistics.Win
{
    /// <summary>
    /// A boolean setting that can also be left at its default.
    /// </summary>
    public enum DefaultableBoolean
    {
        Default,
        True,
        False
    }

    /// <summary>
    /// How a button is drawn.
    /// </summary>
    public enum UIElementButtonStyle
    {
        Default,
        Flat,
        WindowsSoftCommand
    }

    /// <summary>
    /// Which text renderer a control asks for (kept only).
    /// </summary>
    public enum TextRenderingMode
    {
        GDI,
        GDIPlus
    }

    /// <summary>
    /// Horizontal text alignment.
    /// </summary>
    public enum HAlign
    {
        Default,
        Left,
        Center,
        Right
    }

    /// <summary>
    /// Vertical text alignment.
    /// </summary>
    public enum VAlign
    {
        Default,
        Top,
        Middle,
        Bottom
    }

    /// <summary>
    /// Border style of an element.
    /// </summary>
    public enum UIElementBorderStyle
    {
        Default,
        None,
        Solid
    }
}
