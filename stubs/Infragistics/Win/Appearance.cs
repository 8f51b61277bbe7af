// Part of the stand-in for the unavailable commercial WinForms control suite (written from the project's callers).
using System;
using System.Drawing;

namespace Infragistics.Win
{
    /// <summary>
    /// A set of look settings that a control or tool applies. Owners listen to its changes and redraw.
    /// </summary>
    public class Appearance
    {
        #region Fields
        private readonly object _fontData = new object();
        private Image _image;
        private Image _imageBackground;
        private string _forceApplyResources;
        private Color _backColor;
        private Color _backColor2;
        private Color _foreColor;
        private HAlign _textHAlign;
        private VAlign _textVAlign;
        #endregion

        /// <summary>
        /// Raised whenever a setting changes, so that owners redraw.
        /// </summary>
        internal event EventHandler Changed;

        #region Properties
        /// <summary>
        /// The image shown with the text.
        /// </summary>
        public Image Image
        {
            get { return _image; }
            set { _image = value; OnChanged(); }
        }

        /// <summary>
        /// The image stretched over the background.
        /// </summary>
        public Image ImageBackground
        {
            get { return _imageBackground; }
            set { _imageBackground = value; OnChanged(); }
        }

        /// <summary>
        /// The font settings object the designer applies resources to. The stand-in keeps no font settings.
        /// </summary>
        public object FontData
        {
            get { return _fontData; }
        }

        /// <summary>
        /// The designer's list of sub-objects to apply resources to. Kept only.
        /// </summary>
        public string ForceApplyResources
        {
            get { return _forceApplyResources; }
            set { _forceApplyResources = value; }
        }

        /// <summary>
        /// The background colour; Color.Empty keeps the owner's default.
        /// </summary>
        public Color BackColor
        {
            get { return _backColor; }
            set { _backColor = value; OnChanged(); }
        }

        /// <summary>
        /// The gradient end colour. The stand-in paints no gradients, so it is kept only.
        /// </summary>
        public Color BackColor2
        {
            get { return _backColor2; }
            set { _backColor2 = value; OnChanged(); }
        }

        /// <summary>
        /// The text colour; Color.Empty keeps the owner's default.
        /// </summary>
        public Color ForeColor
        {
            get { return _foreColor; }
            set { _foreColor = value; OnChanged(); }
        }

        /// <summary>
        /// The horizontal text alignment.
        /// </summary>
        public HAlign TextHAlign
        {
            get { return _textHAlign; }
            set { _textHAlign = value; OnChanged(); }
        }

        /// <summary>
        /// The vertical text alignment.
        /// </summary>
        public VAlign TextVAlign
        {
            get { return _textVAlign; }
            set { _textVAlign = value; OnChanged(); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Puts every setting back to its default.
        /// </summary>
        public void Reset()
        {
            _image = null;
            _imageBackground = null;
            _backColor = Color.Empty;
            _backColor2 = Color.Empty;
            _foreColor = Color.Empty;
            _textHAlign = HAlign.Default;
            _textVAlign = VAlign.Default;
            OnChanged();
        }

        /// <summary>
        /// Maps the alignments to a WinForms ContentAlignment (middle-left when both are default).
        /// </summary>
        internal ContentAlignment ToContentAlignment()
        {
            int column = _textHAlign == HAlign.Center ? 1 : _textHAlign == HAlign.Right ? 2 : 0;
            int row = _textVAlign == VAlign.Top ? 0 : _textVAlign == VAlign.Bottom ? 2 : 1;
            return (ContentAlignment)(1 << (row * 4 + column));
        }

        /// <summary>
        /// Moves a change handler from one appearance to another; returns the new one.
        /// </summary>
        internal static Appearance Rebind(Appearance oldValue, Appearance newValue, EventHandler handler)
        {
            if (oldValue != null)
            {
                oldValue.Changed -= handler;
            }
            if (newValue != null)
            {
                newValue.Changed += handler;
            }
            return newValue;
        }

        private void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
