// Part of the stand-in for the unavailable commercial control suite (written from the project's callers).
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinStatusBar
{
    /// <summary>A status bar docked at the bottom of its parent, showing its panels left to right.</summary>
    public class UltraStatusBar : Control
    {
        public UltraStatusBar()
        {
            StatusStrip strip = new StatusStrip { Dock = DockStyle.Fill, SizingGrip = false, ShowItemToolTips = true };
            Panels = new UltraStatusPanelsCollection(strip);
            Controls.Add(strip);
            Dock = DockStyle.Bottom;
            Height = 24;
        }

        public UltraStatusPanelsCollection Panels { get; }
    }

    public class UltraStatusPanelsCollection
    {
        private readonly StatusStrip _strip;
        private readonly List<UltraStatusPanel> _panels = new List<UltraStatusPanel>();

        internal UltraStatusPanelsCollection(StatusStrip strip)
        {
            _strip = strip;
        }

        public UltraStatusPanel this[int index] => _panels[index];

        public void Add(UltraStatusPanel panel)
        {
            _panels.Add(panel);
            _strip.Items.Add(panel.Item);
        }
    }

    /// <summary>A status bar panel; its Appearance.BackColor fills it (used as a lamp).</summary>
    public class UltraStatusPanel
    {
        private Appearance _appearance;

        public UltraStatusPanel()
        {
            _appearance = Appearance.Rebind(null, null, Appearance_Changed);
        }

        public string Text { get => Item.Text; set => Item.Text = value; }
        public string ToolTipText { get => Item.ToolTipText; set => Item.ToolTipText = value; }
        public bool Enabled { get => Item.Enabled; set => Item.Enabled = value; }
        public int Width { get => Item.Width; set => Item.Width = value; }

        public Appearance Appearance
        {
            get => _appearance;
            set { _appearance = Appearance.Rebind(_appearance, value, Appearance_Changed); Appearance_Changed(this, EventArgs.Empty); }
        }

        internal ToolStripStatusLabel Item { get; } = new ToolStripStatusLabel { AutoSize = false, Width = 100, BorderSides = ToolStripStatusLabelBorderSides.All };

        private void Appearance_Changed(object sender, EventArgs e) => Item.BackColor = _appearance.BackColor;
    }
}
