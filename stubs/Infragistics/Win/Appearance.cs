// Part of the stand-in for the unavailable commercial control suite (written from the project's callers).
using System;
using System.Drawing;

namespace Infragistics.Win
{
    /// <summary>Look settings of a control or tool; owners redraw on Changed.</summary>
    public class Appearance
    {
        private Image _image;
        private Image _imageBackground;
        private Color _backColor;
        private Color _backColor2;
        private Color _foreColor;
        private HAlign _textHAlign;
        private VAlign _textVAlign;

        internal event EventHandler Changed;

        public Image Image { get => _image; set { _image = value; OnChanged(); } }

        public Image ImageBackground { get => _imageBackground; set { _imageBackground = value; OnChanged(); } }

        /// <summary>The object the designer applies font resources to (no font is kept).</summary>
        public object FontData { get; } = new object();

        public string ForceApplyResources { get; set; }

        public Color BackColor { get => _backColor; set { _backColor = value; OnChanged(); } }

        public Color BackColor2 { get => _backColor2; set { _backColor2 = value; OnChanged(); } }

        public Color ForeColor { get => _foreColor; set { _foreColor = value; OnChanged(); } }

        public HAlign TextHAlign { get => _textHAlign; set { _textHAlign = value; OnChanged(); } }

        public VAlign TextVAlign { get => _textVAlign; set { _textVAlign = value; OnChanged(); } }

        internal bool HasAlignment => _textHAlign != HAlign.Default || _textVAlign != VAlign.Default;

        public void Reset()
        {
            _image = _imageBackground = null;
            _backColor = _backColor2 = _foreColor = Color.Empty;
            _textHAlign = HAlign.Default;
            _textVAlign = VAlign.Default;
            OnChanged();
        }

        internal ContentAlignment ToContentAlignment()
        {
            int column = _textHAlign == HAlign.Center ? 1 : _textHAlign == HAlign.Right ? 2 : 0;
            int row = _textVAlign == VAlign.Top ? 0 : _textVAlign == VAlign.Bottom ? 2 : 1;
            return (ContentAlignment)(1 << (row * 4 + column));
        }

        internal static Appearance Rebind(Appearance oldValue, Appearance newValue, EventHandler handler)
        {
            if (oldValue != null)
            {
                oldValue.Changed -= handler;
            }
            newValue = newValue ?? new Appearance();
            newValue.Changed += handler;
            return newValue;
        }

        private void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    public enum DefaultableBoolean { Default, True, False }

    public enum UIElementButtonStyle { Default, Flat, WindowsSoftCommand }

    public enum TextRenderingMode { GDI, GDIPlus }

    public enum HAlign { Default, Left, Center, Right }

    public enum VAlign { Default, Top, Middle, Bottom }

    public enum UIElementBorderStyle { Default, None, Solid }
}

// The two namespaces below appear only in the callers' using lines; an internal type makes each exist.
namespace Infragistics.Win.UltraWinToolTip
{
    internal static class NamespaceMarker { }
}

namespace Infragistics.Win.UltraWinDataSource
{
    internal static class NamespaceMarker { }
}
