// Part of the stand-in for the unavailable commercial WinForms control suite (written from the project's callers).
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    /// <summary>
    /// A scrolling panel whose children go into ClientArea. ClientArea fills the panel and never gets
    /// smaller than AutoScrollMinSize, so a smaller panel scrolls instead of squeezing its content.
    /// </summary>
    public class UltraPanel : ScrollableControl
    {
        private readonly Panel _clientArea;

        /// <summary>
        /// Creates the panel with its client area.
        /// </summary>
        public UltraPanel()
        {
            _clientArea = new Panel();
            _clientArea.Dock = DockStyle.Fill;
            Controls.Add(_clientArea);
        }

        /// <summary>
        /// The panel that holds the content: add controls to ClientArea.Controls.
        /// </summary>
        public Panel ClientArea
        {
            get { return _clientArea; }
        }
    }
}
