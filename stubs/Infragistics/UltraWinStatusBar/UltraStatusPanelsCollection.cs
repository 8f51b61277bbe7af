// Part of the stand-in for the unavailable commercial WinForms control suite (written from the project's callers).
using System.Collections.Generic;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinStatusBar
{
    /// <summary>
    /// The panels of an UltraStatusBar.
    /// </summary>
    public class UltraStatusPanelsCollection
    {
        private readonly StatusStrip _strip;
        private readonly List<UltraStatusPanel> _panels = new List<UltraStatusPanel>();

        internal UltraStatusPanelsCollection(StatusStrip strip)
        {
            _strip = strip;
        }

        /// <summary>
        /// The panel at a display position.
        /// </summary>
        public UltraStatusPanel this[int index]
        {
            get { return _panels[index]; }
        }

        /// <summary>
        /// Adds a panel at the right end.
        /// </summary>
        public void Add(UltraStatusPanel panel)
        {
            _panels.Add(panel);
            _strip.Items.Add(panel.Item);
        }
    }
}
