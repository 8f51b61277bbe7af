// Part of the stand-in for the unavailable commercial WinForms control suite (written from the project's callers).
using System;

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>
    /// Handles a tool click; sender is the tool.
    /// </summary>
    public delegate void ToolClickEventHandler(object sender, ToolClickEventArgs e);

    /// <summary>
    /// Handles the opening of a PopupMenuTool; sender is the tool.
    /// </summary>
    public delegate void BeforeToolDropdownEventHandler(object sender, BeforeToolDropdownEventArgs e);

    /// <summary>
    /// Handles the user picking a ribbon tab; sender is the toolbars manager.
    /// </summary>
    public delegate void BeforeRibbonTabSelectedEventHandler(object sender, BeforeRibbonTabSelectedEventArgs e);

    /// <summary>
    /// Data of a tool click.
    /// </summary>
    public class ToolClickEventArgs : EventArgs
    {
        private readonly ToolBase _tool;
        private readonly ListToolItem _listToolItem;

        internal ToolClickEventArgs(ToolBase tool, ListToolItem listToolItem)
        {
            _tool = tool;
            _listToolItem = listToolItem;
        }

        /// <summary>
        /// The tool clicked.
        /// </summary>
        public ToolBase Tool
        {
            get { return _tool; }
        }

        /// <summary>
        /// The item clicked when the tool is a ListTool, else null.
        /// </summary>
        public ListToolItem ListToolItem
        {
            get { return _listToolItem; }
        }
    }

    /// <summary>
    /// Data of a PopupMenuTool about to open.
    /// </summary>
    public class BeforeToolDropdownEventArgs : EventArgs
    {
        private readonly ToolBase _tool;

        internal BeforeToolDropdownEventArgs(ToolBase tool)
        {
            _tool = tool;
        }

        /// <summary>
        /// The tool about to open.
        /// </summary>
        public ToolBase Tool
        {
            get { return _tool; }
        }
    }

    /// <summary>
    /// Data of a ribbon tab about to be selected.
    /// </summary>
    public class BeforeRibbonTabSelectedEventArgs : EventArgs
    {
        private readonly RibbonTab _tab;

        internal BeforeRibbonTabSelectedEventArgs(RibbonTab tab)
        {
            _tab = tab;
        }

        /// <summary>
        /// The tab the user picked.
        /// </summary>
        public RibbonTab Tab
        {
            get { return _tab; }
        }
    }
}
