// Part of the stand-in for the unavailable commercial WinForms control suite (written from the project's callers).
using System;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    /// <summary>
    /// A push button whose look comes from an Appearance (and a second one while it is pressed).
    /// </summary>
    public class UltraButton : Button
    {
        #region Fields
        private Infragistics.Win.Appearance _appearance;
        private Infragistics.Win.Appearance _pressedAppearance;
        private UIElementButtonStyle _buttonStyle;
        private bool _pressed;
        #endregion

        /// <summary>
        /// Creates the button with an empty default appearance.
        /// </summary>
        public UltraButton()
        {
            _appearance = Infragistics.Win.Appearance.Rebind(null, new Infragistics.Win.Appearance(), Appearance_Changed);
        }

        #region Properties
        /// <summary>
        /// The look of the button; never null. Changing it, or a setting of it, shows at once.
        /// </summary>
        public Infragistics.Win.Appearance Appearance
        {
            get { return _appearance; }
            set
            {
                _appearance = Infragistics.Win.Appearance.Rebind(_appearance, value ?? new Infragistics.Win.Appearance(), Appearance_Changed);
                ApplyAppearance();
            }
        }

        /// <summary>
        /// The look while the mouse button is held down on it; null uses Appearance.
        /// </summary>
        public Infragistics.Win.Appearance PressedAppearance
        {
            get { return _pressedAppearance; }
            set
            {
                _pressedAppearance = Infragistics.Win.Appearance.Rebind(_pressedAppearance, value, Appearance_Changed);
                ApplyAppearance();
            }
        }

        /// <summary>
        /// Flat draws a borderless flat button; the other styles draw a standard one.
        /// </summary>
        public UIElementButtonStyle ButtonStyle
        {
            get { return _buttonStyle; }
            set
            {
                _buttonStyle = value;
                FlatStyle = value == UIElementButtonStyle.Flat ? FlatStyle.Flat : FlatStyle.Standard;
                FlatAppearance.BorderSize = value == UIElementButtonStyle.Flat ? 0 : 1;
            }
        }

        /// <summary>
        /// Kept only.
        /// </summary>
        public bool UseAppStyling { get; set; }

        /// <summary>
        /// Kept only.
        /// </summary>
        public DefaultableBoolean UseFlatMode { get; set; }

        /// <summary>
        /// Kept only.
        /// </summary>
        public DefaultableBoolean UseOsThemes { get; set; }

        /// <summary>
        /// Kept only.
        /// </summary>
        public TextRenderingMode TextRenderingMode { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Shows the pressed appearance while the left button is down.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            base.OnMouseDown(mevent);
            if (mevent.Button == MouseButtons.Left && _pressedAppearance != null)
            {
                _pressed = true;
                ApplyAppearance();
            }
        }

        /// <summary>
        /// Goes back to the normal appearance.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            base.OnMouseUp(mevent);
            if (_pressed)
            {
                _pressed = false;
                ApplyAppearance();
            }
        }

        private void Appearance_Changed(object sender, EventArgs e)
        {
            ApplyAppearance();
        }

        /// <summary>
        /// Copies the current appearance onto the button's own properties.
        /// </summary>
        private void ApplyAppearance()
        {
            Infragistics.Win.Appearance look = _pressed && _pressedAppearance != null ? _pressedAppearance : _appearance;
            if (look.BackColor.IsEmpty)
            {
                ResetBackColor();
                UseVisualStyleBackColor = true;
            }
            else
            {
                BackColor = look.BackColor;
            }
            if (look.ForeColor.IsEmpty)
            {
                ResetForeColor();
            }
            else
            {
                ForeColor = look.ForeColor;
            }
            BackgroundImage = look.ImageBackground;
            BackgroundImageLayout = ImageLayout.Stretch;
            Image = look.Image;
            if (look.TextHAlign != HAlign.Default || look.TextVAlign != VAlign.Default)
            {
                TextAlign = look.ToContentAlignment();
            }
        }
        #endregion
    }
}
