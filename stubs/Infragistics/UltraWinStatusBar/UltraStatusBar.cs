// Part of the stand-in for the unavailable commercial WinForms control suite (written from the project's callers).
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinStatusBar
{
    /// <summary>
    /// A status bar docked at the bottom of its parent, showing its panels left to right.
    /// </summary>
    public class UltraStatusBar : Control
    {
        private readonly StatusStrip _strip;
        private readonly UltraStatusPanelsCollection _panels;

        /// <summary>
        /// Creates an empty status bar docked at the bottom.
        /// </summary>
        public UltraStatusBar()
        {
            _strip = new StatusStrip();
            _strip.Dock = DockStyle.Fill;
            _strip.SizingGrip = false;
            _strip.ShowItemToolTips = true;
            _panels = new UltraStatusPanelsCollection(_strip);
            Controls.Add(_strip);
            Dock = DockStyle.Bottom;
            Height = 24;
        }

        /// <summary>
        /// The panels, in display order.
        /// </summary>
        public UltraStatusPanelsCollection Panels
        {
            get { return _panels; }
        }
    }
}
