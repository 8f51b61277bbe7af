// Part of the stand-in for the unavailable commercial control suite (written from the project's callers).
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinToolbars
{
    public class ButtonTool : ToolBase
    {
        public ButtonTool(string key) : base(key)
        {
        }
    }

    /// <summary>A tool that only shows its caption.</summary>
    public class LabelTool : ToolBase
    {
        public LabelTool(string key) : base(key)
        {
        }

        internal override Control CreateRibbonControl() => Bind(new Label { AutoSize = true, Padding = new Padding(0, 6, 0, 0) });

        internal override void AddMenuItems(List<ToolStripItem> items) => items.Add(new ToolStripLabel(SharedProps.Caption));
    }

    /// <summary>A tool showing a control of the caller in its ribbon group (not in menus).</summary>
    public class ControlContainerTool : ToolBase
    {
        private Control _control;

        public ControlContainerTool(string key) : base(key)
        {
            Changed += delegate
            {
                if (_control != null)
                {
                    _control.Enabled = SharedProps.Enabled;
                    _control.Visible = SharedProps.Visible;
                }
            };
        }

        public override Control Control
        {
            get => _control;
            set { _control = value; Manager?.InvalidateRibbon(); }
        }

        internal override Control CreateRibbonControl()
        {
            OnChanged();
            return _control ?? new Panel { Width = 0 };
        }

        internal override void AddMenuItems(List<ToolStripItem> items)
        {
        }
    }

    /// <summary>A tool with a checked state: a click checks it (in an OptionSet) or toggles it, then raises ToolClick.</summary>
    public class StateButtonTool : ToolBase
    {
        private bool _checked;
        private OptionSet _optionSet;

        public StateButtonTool(string key) : base(key)
        {
        }

        /// <summary>Checking unchecks the other tools of the OptionSet; raises no ToolClick.</summary>
        public bool Checked
        {
            get => _checked;
            set
            {
                foreach (StateButtonTool other in value && _optionSet != null ? _optionSet.Members.ToArray() : new StateButtonTool[0])
                {
                    if (other != this && other._checked)
                    {
                        other._checked = false;
                        other.OnChanged();
                    }
                }
                _checked = value;
                OnChanged();
            }
        }

        public OptionSet OptionSet
        {
            get => _optionSet;
            set
            {
                _optionSet?.Members.Remove(this);
                _optionSet = value;
                _optionSet?.Members.Add(this);
            }
        }

        /// <summary>
        /// Only stored: menus in this stub draw a check mark whatever this holds, unlike
        /// Infragistics, where DisplayToolImage shows the tool's image instead.
        /// </summary>
        public StateButtonMenuDisplayStyle MenuDisplayStyle { get; set; }

        public void ResetChecked() => Checked = false;

        /// <summary>
        /// Here this is the same as setting Checked, since the setter raises no ToolClick; in
        /// Infragistics, setting Checked raises ToolClick, and this method sets the state without
        /// it.
        /// </summary>
        public void InitializeChecked(bool value) => Checked = value;

        internal override void OnClicking() => Checked = _optionSet != null || !_checked;

        internal override Control CreateRibbonControl()
        {
            CheckBox box = new CheckBox { Appearance = System.Windows.Forms.Appearance.Button, AutoCheck = false };
            box.Click += delegate { PerformClick(null); };
            return Bind(box);
        }

        internal override void UpdateRibbonControl(Control control)
        {
            base.UpdateRibbonControl(control);
            ((CheckBox)control).Checked = _checked;
        }

        internal override void AddMenuItems(List<ToolStripItem> items)
        {
            ToolStripMenuItem item = CreateMenuItem();
            item.Checked = _checked;
            items.Add(item);
        }
    }

    /// <summary>A group of StateButtonTools of which at most one is checked.</summary>
    public class OptionSet
    {
        public OptionSet(string key)
        {
            Key = key;
        }

        public string Key { get; }

        internal List<StateButtonTool> Members { get; } = new List<StateButtonTool>();
    }

    /// <summary>Opens a menu of its Tools (their Owner), built after BeforeToolDropdown on each opening.</summary>
    public class PopupMenuTool : ToolBase
    {
        private bool _checked;

        public PopupMenuTool(string key) : base(key)
        {
            Tools = new ToolList(() => Manager, this, null);
        }

        public event BeforeToolDropdownEventHandler BeforeToolDropdown;

        public ToolList Tools { get; }

        public bool Checked { get => _checked; set { _checked = value; OnChanged(); } }

        /// <summary>
        /// Only stored: the ribbon button here opens the menu whatever this holds, while in
        /// Infragistics SegmentedStateButton splits the button into a checkable part and a
        /// drop-down arrow.
        /// </summary>
        public DropDownArrowStyle DropDownArrowStyle { get; set; }

        public void InitializeChecked(bool value) => Checked = value;

        internal ToolStripItem[] CreateDropDownItems()
        {
            BeforeToolDropdown?.Invoke(this, new BeforeToolDropdownEventArgs(this));
            List<ToolStripItem> items = new List<ToolStripItem>();
            foreach (ToolBase tool in Tools)
            {
                if (tool.SharedProps.Visible)
                {
                    tool.AddMenuItems(items);
                }
            }
            return items.ToArray();
        }

        internal override Control CreateRibbonControl() => CreateDropDownButton(CreateDropDownItems);

        internal override void AddMenuItems(List<ToolStripItem> items)
        {
            ToolStripMenuItem item = CreateMenuItem();
            item.Checked = _checked;
            item.DropDownItems.AddRange(CreateDropDownItems());
            items.Add(item);
        }
    }

    /// <summary>One menu item per ListToolItem; a click raises ToolClick with e.ListToolItem.</summary>
    public class ListTool : ToolBase
    {
        public ListTool(string key) : base(key)
        {
        }

        public ListToolItemsCollection ListToolItems { get; } = new ListToolItemsCollection();

        internal override Control CreateRibbonControl() => CreateDropDownButton(() =>
        {
            List<ToolStripItem> items = new List<ToolStripItem>();
            AddMenuItems(items);
            return items.ToArray();
        });

        internal override void AddMenuItems(List<ToolStripItem> items)
        {
            foreach (ListToolItem listItem in ListToolItems)
            {
                ListToolItem clicked = listItem;
                ToolStripMenuItem item = new ToolStripMenuItem(listItem.Text ?? listItem.Key) { Checked = listItem.IsChecked, Enabled = SharedProps.Enabled };
                item.Click += delegate { PerformClick(clicked); };
                items.Add(item);
            }
        }
    }

    public class ListToolItem
    {
        public ListToolItem(string key)
        {
            Key = key;
        }

        public string Key { get; set; }

        public string Text { get; set; }

        internal bool IsChecked { get; set; }
    }

    public class ListToolItemsCollection : IEnumerable<ListToolItem>
    {
        private readonly List<ListToolItem> _items = new List<ListToolItem>();

        internal ListToolItemsCollection()
        {
        }

        public void Clear() => _items.Clear();

        public ListToolItem Add(ListToolItem item)
        {
            _items.Add(item);
            return item;
        }

        public ListToolItem Add(string key, string text) => Add(key, text, false);

        public ListToolItem Add(string key, string text, bool isChecked) => Add(new ListToolItem(key) { Text = text, IsChecked = isChecked });

        public IEnumerator<ListToolItem> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
