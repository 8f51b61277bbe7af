// Part of the stand-in for the unavailable commercial control suite (written from the project's callers).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>A page per visible tab, a captioned box per group; rebuilt after tabs, groups or their tools change.</summary>
    internal sealed class RibbonView : TabControl
    {
        private readonly UltraToolbarsManager _manager;
        private readonly Dictionary<RibbonTab, TabPage> _pages = new Dictionary<RibbonTab, TabPage>();
        private bool _dirty = true;
        private bool _rebuildPosted;
        private bool _syncing;

        internal RibbonView(UltraToolbarsManager manager)
        {
            _manager = manager;
            Dock = DockStyle.Top;
            Height = 124;
        }

        internal void InvalidateStructure()
        {
            _dirty = true;
            if (IsHandleCreated && !_rebuildPosted)
            {
                _rebuildPosted = true;
                BeginInvoke((MethodInvoker)RebuildIfDirty);
            }
        }

        internal void SyncTabs()
        {
            if (_dirty)
            {
                return;
            }
            _syncing = true;
            TabPage[] wanted = _manager.Ribbon.Tabs.Where(tab => tab.Visible).Select(tab => _pages[tab]).ToArray();
            if (!wanted.SequenceEqual(TabPages.Cast<TabPage>()))
            {
                // Mono moves the form's active control out of a page as it goes and then reads the
                // old selected index, past the pages left: make the ribbon itself active first.
                Form form = FindForm();
                if (form != null && Contains(form.ActiveControl))
                {
                    form.ActiveControl = this;
                }
                TabPages.Clear();
                TabPages.AddRange(wanted);
            }
            RibbonTab selected = _manager.Ribbon.SelectedTab;
            if (selected != null && selected.Visible && _pages.ContainsKey(selected))
            {
                SelectedTab = _pages[selected];
            }
            _manager.Ribbon.SetSelectedTab(SelectedTab?.Tag as RibbonTab);
            _syncing = false;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            RebuildIfDirty();
        }

        protected override void OnSelecting(TabControlCancelEventArgs e)
        {
            base.OnSelecting(e);
            if (!_syncing && e.TabPage != null)
            {
                _manager.OnBeforeRibbonTabSelected(e.TabPage.Tag as RibbonTab);
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (!_syncing)
            {
                _manager.Ribbon.SetSelectedTab(SelectedTab?.Tag as RibbonTab);
            }
        }

        private void RebuildIfDirty()
        {
            _rebuildPosted = false;
            if (!_dirty || IsDisposed)
            {
                return;
            }
            _syncing = true;
            // Hosted controls belong to the caller: take them out before the old pages go.
            foreach (ToolBase tool in _manager.Tools.Where(tool => tool.Control != null && Contains(tool.Control)))
            {
                tool.Control.Parent.Controls.Remove(tool.Control);
            }
            TabPages.Clear();
            foreach (TabPage page in _pages.Values)
            {
                page.Dispose();
            }
            _pages.Clear();
            foreach (RibbonTab tab in _manager.Ribbon.Tabs)
            {
                FlowLayoutPanel groups = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };
                groups.Controls.AddRange(tab.Groups.Select(CreateGroupBox).ToArray());
                _pages[tab] = new TabPage(tab.Caption) { Tag = tab };
                _pages[tab].Controls.Add(groups);
            }
            _dirty = _syncing = false;
            SyncTabs();
        }

        private static Control CreateGroupBox(RibbonGroup group)
        {
            FlowLayoutPanel tools = new FlowLayoutPanel { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false, Location = new Point(3, 16) };
            tools.Controls.AddRange(group.Tools.Select(tool => tool.CreateRibbonControl()).ToArray());
            GroupBox box = new GroupBox { Text = group.Caption, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
            box.Controls.Add(tools);
            return box;
        }
    }
}
