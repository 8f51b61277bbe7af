// Part of the stand-in for the unavailable commercial WinForms control suite (written from the project's callers).
using System;

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>
    /// The appearance a tool is shown with (its image).
    /// </summary>
    public class ToolAppearances
    {
        private readonly ToolBase _tool;
        private Infragistics.Win.Appearance _appearance;

        internal ToolAppearances(ToolBase tool)
        {
            _tool = tool;
            _appearance = Infragistics.Win.Appearance.Rebind(null, new Infragistics.Win.Appearance(), Appearance_Changed);
        }

        /// <summary>
        /// The appearance; never null. Replacing it or changing its Image shows at once.
        /// </summary>
        public Infragistics.Win.Appearance Appearance
        {
            get { return _appearance; }
            set
            {
                _appearance = Infragistics.Win.Appearance.Rebind(_appearance, value ?? new Infragistics.Win.Appearance(), Appearance_Changed);
                _tool.OnChanged();
            }
        }

        private void Appearance_Changed(object sender, EventArgs e)
        {
            _tool.OnChanged();
        }
    }
}
