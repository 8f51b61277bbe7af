// Part of the stand-in for the unavailable commercial control suite (written from the project's callers).
using System.ComponentModel;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>Holds a window's tools, option sets and ribbon tabs, and shows the ribbon at the top of DockWithinContainer.</summary>
    public class UltraToolbarsManager : Component
    {
        private Control _dockWithinContainer;
        private RibbonView _view;

        public UltraToolbarsManager(IContainer container)
        {
            Tools = new KeyedList<ToolBase>(tool => tool.Key, tool => tool.Manager = this);
            OptionSets = new KeyedList<OptionSet>(optionSet => optionSet.Key, null);
            Ribbon = new Ribbon(this);
            container?.Add(this);
        }

        /// <summary>Raised before a tab the user picks becomes selected; sender is the manager.</summary>
        public event BeforeRibbonTabSelectedEventHandler BeforeRibbonTabSelected;

        public Control DockWithinContainer
        {
            get => _dockWithinContainer;
            set
            {
                _view = _view ?? new RibbonView(this);
                _dockWithinContainer?.Controls.Remove(_view);
                _dockWithinContainer = value;
                if (value != null)
                {
                    // The last child docks first: the ribbon stays outermost at the top.
                    value.Controls.Add(_view);
                    value.Controls.SetChildIndex(_view, value.Controls.Count - 1);
                }
            }
        }

        /// <summary>Every tool, found by key (null when missing).</summary>
        public KeyedList<ToolBase> Tools { get; }

        public KeyedList<OptionSet> OptionSets { get; }

        public Ribbon Ribbon { get; }

        internal void OnBeforeRibbonTabSelected(RibbonTab tab) => BeforeRibbonTabSelected?.Invoke(this, new BeforeRibbonTabSelectedEventArgs(tab));

        internal void InvalidateRibbon() => _view?.InvalidateStructure();

        internal void SyncRibbonTabs() => _view?.SyncTabs();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _view?.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>The tabs of a toolbars manager and the one selected.</summary>
    public class Ribbon
    {
        private readonly UltraToolbarsManager _manager;
        private RibbonTab _selectedTab;

        internal Ribbon(UltraToolbarsManager manager)
        {
            _manager = manager;
            Tabs = new KeyedList<RibbonTab>(tab => tab.Key, tab => { tab.Manager = manager; manager.InvalidateRibbon(); });
        }

        public KeyedList<RibbonTab> Tabs { get; }

        /// <summary>The tab shown; setting it raises no BeforeRibbonTabSelected.</summary>
        public RibbonTab SelectedTab
        {
            get => _selectedTab;
            set { _selectedTab = value; _manager.SyncRibbonTabs(); }
        }

        internal void SetSelectedTab(RibbonTab tab) => _selectedTab = tab;
    }

    /// <summary>A page of the ribbon; a hidden tab shown again comes back in its place.</summary>
    public class RibbonTab
    {
        private bool _visible = true;

        public RibbonTab(string key, string caption)
        {
            Key = key;
            Caption = caption;
            Groups = new KeyedList<RibbonGroup>(group => group.Key, group => { group.Tab = this; Manager?.InvalidateRibbon(); });
        }

        public string Key { get; }
        public string Caption { get; }
        public bool Visible { get => _visible; set { _visible = value; Manager?.SyncRibbonTabs(); } }
        public KeyedList<RibbonGroup> Groups { get; }
        internal UltraToolbarsManager Manager { get; set; }
    }

    /// <summary>A captioned group of tools on a ribbon tab, laid out left to right.</summary>
    public class RibbonGroup
    {
        public RibbonGroup(string key, string caption)
        {
            Key = key;
            Caption = caption;
            Tools = new ToolList(() => Tab?.Manager, null, () => Tab?.Manager?.InvalidateRibbon());
        }

        public string Key { get; }
        public string Caption { get; }

        public ToolList Tools { get; }

        internal RibbonTab Tab { get; set; }
    }
}
