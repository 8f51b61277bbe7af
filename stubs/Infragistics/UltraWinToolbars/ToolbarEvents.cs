// Part of the stand-in for the unavailable commercial control suite (written from the project's callers).
using System;

namespace Infragistics.Win.UltraWinToolbars
{
    public enum StateButtonMenuDisplayStyle { Default, DisplayToolImage }

    public enum DropDownArrowStyle { Default, SegmentedStateButton }

    /// <summary>Handles a tool click; sender is the tool.</summary>
    public delegate void ToolClickEventHandler(object sender, ToolClickEventArgs e);

    /// <summary>Handles a PopupMenuTool about to open; sender is the tool.</summary>
    public delegate void BeforeToolDropdownEventHandler(object sender, BeforeToolDropdownEventArgs e);

    /// <summary>Handles the user picking a ribbon tab; sender is the toolbars manager.</summary>
    public delegate void BeforeRibbonTabSelectedEventHandler(object sender, BeforeRibbonTabSelectedEventArgs e);

    public class ToolClickEventArgs : EventArgs
    {
        internal ToolClickEventArgs(ToolBase tool, ListToolItem listToolItem)
        {
            Tool = tool;
            ListToolItem = listToolItem;
        }

        public ToolBase Tool { get; }

        /// <summary>The item clicked when the tool is a ListTool, else null.</summary>
        public ListToolItem ListToolItem { get; }
    }

    public class BeforeToolDropdownEventArgs : EventArgs
    {
        internal BeforeToolDropdownEventArgs(ToolBase tool)
        {
            Tool = tool;
        }

        public ToolBase Tool { get; }
    }

    public class BeforeRibbonTabSelectedEventArgs : EventArgs
    {
        internal BeforeRibbonTabSelectedEventArgs(RibbonTab tab)
        {
            Tab = tab;
        }

        public RibbonTab Tab { get; }
    }
}
