// Part of the stand-in for the unavailable commercial control suite (written from the project's callers).
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    /// <summary>Content goes into ClientArea, which fills the panel but scrolls below AutoScrollMinSize.</summary>
    public class UltraPanel : ScrollableControl
    {
        public UltraPanel()
        {
            Controls.Add(ClientArea);
        }

        public Panel ClientArea { get; } = new Panel { Dock = DockStyle.Fill };
    }
}
