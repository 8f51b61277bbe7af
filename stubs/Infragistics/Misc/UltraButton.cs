// Part of the stand-in for the unavailable commercial control suite (written from the project's callers).
using System;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    /// <summary>A button drawn from Appearance (back colour, images), and from PressedAppearance while held down.</summary>
    public class UltraButton : Button
    {
        private Appearance _appearance;
        private Appearance _pressedAppearance;
        private UIElementButtonStyle _buttonStyle;
        private bool _pressed;

        public UltraButton()
        {
            _appearance = Appearance.Rebind(null, null, Appearance_Changed);
        }

        public Appearance Appearance
        {
            get => _appearance;
            set { _appearance = Appearance.Rebind(_appearance, value, Appearance_Changed); ApplyAppearance(); }
        }

        public Appearance PressedAppearance
        {
            get => _pressedAppearance;
            set => _pressedAppearance = Appearance.Rebind(_pressedAppearance, value, Appearance_Changed);
        }

        public UIElementButtonStyle ButtonStyle
        {
            get => _buttonStyle;
            set
            {
                _buttonStyle = value;
                FlatStyle = value == UIElementButtonStyle.Flat ? FlatStyle.Flat : FlatStyle.Standard;
                FlatAppearance.BorderSize = value == UIElementButtonStyle.Flat ? 0 : 1;
            }
        }

        // Kept only.
        public bool UseAppStyling { get; set; }
        /// <summary>
        /// UseFlatMode, UseOsThemes and TextRenderingMode are stored but never read in this stub,
        /// whereas in Infragistics they change how the button is drawn.
        /// </summary>
        public DefaultableBoolean UseFlatMode { get; set; }
        public DefaultableBoolean UseOsThemes { get; set; }
        public TextRenderingMode TextRenderingMode { get; set; }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            base.OnMouseDown(mevent);
            _pressed = mevent.Button == MouseButtons.Left && _pressedAppearance != null;
            if (_pressed)
            {
                ApplyAppearance();
            }
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            base.OnMouseUp(mevent);
            if (_pressed)
            {
                _pressed = false;
                ApplyAppearance();
            }
        }

        private void Appearance_Changed(object sender, EventArgs e) => ApplyAppearance();

        private void ApplyAppearance()
        {
            Appearance look = _pressed ? _pressedAppearance : _appearance;
            if (look.BackColor.IsEmpty)
            {
                ResetBackColor();
                UseVisualStyleBackColor = true;
            }
            else
            {
                BackColor = look.BackColor;
            }
            BackgroundImage = look.ImageBackground;
            BackgroundImageLayout = ImageLayout.Stretch;
            Image = look.Image;
        }
    }
}
