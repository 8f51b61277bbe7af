// Part of the stand-in for the unavailable commercial WinForms control suite (written from the project's callers).
namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>
    /// The settings of a tool shown wherever the tool is placed. A change shows at once everywhere.
    /// </summary>
    public class ToolSharedProps
    {
        private readonly ToolBase _tool;
        private readonly ToolAppearances _appearancesLarge;
        private string _caption = string.Empty;
        private bool _enabled = true;
        private bool _visible = true;

        internal ToolSharedProps(ToolBase tool)
        {
            _tool = tool;
            _appearancesLarge = new ToolAppearances(tool);
        }

        /// <summary>
        /// The text shown.
        /// </summary>
        public string Caption
        {
            get { return _caption; }
            set { _caption = value ?? string.Empty; _tool.OnChanged(); }
        }

        /// <summary>
        /// A disabled tool is shown greyed and raises nothing.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; _tool.OnChanged(); }
        }

        /// <summary>
        /// A hidden tool takes no room.
        /// </summary>
        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; _tool.OnChanged(); }
        }

        /// <summary>
        /// Free data of the caller.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// The appearance (image) of the tool.
        /// </summary>
        public ToolAppearances AppearancesLarge
        {
            get { return _appearancesLarge; }
        }
    }
}
