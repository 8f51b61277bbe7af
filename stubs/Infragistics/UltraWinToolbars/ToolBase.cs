// Part of the stand-in for the unavailable commercial control suite (written from the project's callers).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>A tool of the toolbars manager, shown in ribbon groups and menus; raises ToolClick when used.</summary>
    public abstract class ToolBase
    {
        private ContextMenuStrip _dropDown;

        protected ToolBase(string key)
        {
            Key = key;
            SharedProps = new ToolSharedProps(this);
        }

        /// <summary>Raised when the tool is used (never while disabled); sender is the tool.</summary>
        public event ToolClickEventHandler ToolClick;

        internal event EventHandler Changed;

        public string Key { get; }

        public ToolSharedProps SharedProps { get; }

        /// <summary>The PopupMenuTool whose Tools hold the tool, else null.</summary>
        public object Owner { get; internal set; }

        /// <summary>The hosted control of a ControlContainerTool (null for the others).</summary>
        public virtual Control Control
        {
            get => null;
            set => throw new NotSupportedException("Only a ControlContainerTool hosts a control.");
        }

        internal UltraToolbarsManager Manager { get; set; }

        internal void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        internal void PerformClick(ListToolItem item)
        {
            if (SharedProps.Enabled)
            {
                OnClicking();
                ToolClick?.Invoke(this, new ToolClickEventArgs(this, item));
            }
        }

        internal virtual void OnClicking()
        {
        }

        internal virtual Control CreateRibbonControl()
        {
            Button button = new Button();
            button.Click += delegate { PerformClick(null); };
            return Bind(button);
        }

        internal Control Bind(Control control)
        {
            if (control is ButtonBase button)
            {
                button.AutoSize = true;
                button.MinimumSize = new Size(48, 0);
                button.TextImageRelation = TextImageRelation.ImageAboveText;
            }
            EventHandler handler = delegate { UpdateRibbonControl(control); };
            Changed += handler;
            control.Disposed += delegate { Changed -= handler; };
            UpdateRibbonControl(control);
            return control;
        }

        internal virtual void UpdateRibbonControl(Control control)
        {
            control.Text = SharedProps.Caption + control.Tag;
            control.Enabled = SharedProps.Enabled;
            control.Visible = SharedProps.Visible;
            if (control is ButtonBase button)
            {
                button.Image = SharedProps.AppearancesLarge.Appearance.Image;
            }
        }

        internal virtual void AddMenuItems(List<ToolStripItem> items) => items.Add(CreateMenuItem());

        internal ToolStripMenuItem CreateMenuItem()
        {
            // Menu items here take the large image, the only one this stub keeps, whereas
            // Infragistics menus show a tool's small image.
            ToolStripMenuItem item = new ToolStripMenuItem(SharedProps.Caption, SharedProps.AppearancesLarge.Appearance.Image) { Enabled = SharedProps.Enabled };
            item.Click += delegate { PerformClick(null); };
            return item;
        }

        internal Control CreateDropDownButton(Func<ToolStripItem[]> buildItems)
        {
            Button button = new Button { Tag = " \u25BE" };
            button.Click += delegate
            {
                if (SharedProps.Enabled)
                {
                    _dropDown?.Dispose();
                    _dropDown = new ContextMenuStrip();
                    _dropDown.Items.AddRange(buildItems());
                    _dropDown.Show(button, new Point(0, button.Height));
                }
            };
            return Bind(button);
        }
    }

    /// <summary>The settings of a tool shown wherever it is placed; a change shows at once everywhere.</summary>
    public class ToolSharedProps
    {
        private readonly ToolBase _tool;
        private string _caption = string.Empty;
        private bool _enabled = true;
        private bool _visible = true;

        internal ToolSharedProps(ToolBase tool)
        {
            _tool = tool;
            AppearancesLarge = new ToolAppearances(tool);
        }

        public string Caption { get => _caption; set { _caption = value ?? string.Empty; _tool.OnChanged(); } }
        public bool Enabled { get => _enabled; set { _enabled = value; _tool.OnChanged(); } }
        public bool Visible { get => _visible; set { _visible = value; _tool.OnChanged(); } }
        public object Tag { get; set; }
        public ToolAppearances AppearancesLarge { get; }
    }

    public class ToolAppearances
    {
        private readonly ToolBase _tool;
        private Appearance _appearance;

        internal ToolAppearances(ToolBase tool)
        {
            _tool = tool;
            _appearance = Appearance.Rebind(null, null, Appearance_Changed);
        }

        /// <summary>Never null; replacing it or changing its Image shows at once.</summary>
        public Appearance Appearance
        {
            get => _appearance;
            set { _appearance = Appearance.Rebind(_appearance, value, Appearance_Changed); _tool.OnChanged(); }
        }

        private void Appearance_Changed(object sender, EventArgs e) => _tool.OnChanged();
    }
}
