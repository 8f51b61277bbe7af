// Part of the stand-in for the unavailable commercial control suite (written from the project's callers).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Infragistics.Win.UltraWinDock
{
    /// <summary>
    /// Docks captioned panes on the sides of HostControl, each with a splitter to resize it, and saves
    /// or restores their layout (side, size and order of each pane key) as XML.
    /// </summary>
    public class UltraDockManager : Component
    {
        private readonly List<DockableControlPane> _panes = new List<DockableControlPane>();

        public UltraDockManager(IContainer container)
        {
            ControlPanes = new DockableControlPanesCollection(_panes);
            container?.Add(this);
        }

        /// <summary>The control (the form) the panes dock in; set it before docking.</summary>
        public Control HostControl { get; set; }

        public DockableControlPanesCollection ControlPanes { get; }

        /// <summary>Shows a pane on a side of the host, inside the panes already there (a docked pane moves).</summary>
        public void DockControlPane(DockableControlPane pane, DockedLocation location)
        {
            pane.Detach(true);
            _panes.Remove(pane);
            pane.Location = location;
            Attach(new[] { pane });
        }

        /// <summary>Takes every pane out of the host; their controls are not disposed.</summary>
        public void RemoveAllPanes()
        {
            _panes.ForEach(pane => pane.Detach(false));
            _panes.Clear();
        }

        public void SaveAsXml(string path)
        {
            new XElement("DockLayout", _panes.Select((pane, order) => new XElement("Pane",
                new XAttribute("Key", pane.Key), new XAttribute("Location", pane.Location),
                new XAttribute("Size", pane.Size), new XAttribute("Order", order)))).Save(path);
        }

        /// <summary>Applies a SaveAsXml layout to the panes present; unknown keys are ignored, unnamed panes go last.</summary>
        public void LoadFromXml(string path)
        {
            Dictionary<DockableControlPane, int> orders = new Dictionary<DockableControlPane, int>();
            foreach (XElement element in XElement.Load(path).Elements("Pane"))
            {
                DockableControlPane pane = ControlPanes[(string)element.Attribute("Key")];
                if (pane != null)
                {
                    pane.Location = (DockedLocation)Enum.Parse(typeof(DockedLocation), (string)element.Attribute("Location"));
                    pane.Size = (int)element.Attribute("Size");
                    orders[pane] = (int)element.Attribute("Order");
                }
            }
            List<DockableControlPane> sorted = _panes.OrderBy(pane => orders.TryGetValue(pane, out int order) ? order : int.MaxValue).ToList();
            sorted.ForEach(pane => pane.Detach(true));
            _panes.Clear();
            Attach(sorted);
        }

        private void Attach(IEnumerable<DockableControlPane> panes)
        {
            if (HostControl == null)
            {
                throw new InvalidOperationException("Set HostControl first.");
            }
            HostControl.SuspendLayout();
            foreach (DockableControlPane pane in panes)
            {
                _panes.Add(pane);
                pane.AttachTo(HostControl);
            }
            HostControl.ResumeLayout(true);
        }
    }

    public class DockableControlPanesCollection : IEnumerable<DockableControlPane>
    {
        private readonly List<DockableControlPane> _panes;

        internal DockableControlPanesCollection(List<DockableControlPane> panes)
        {
            _panes = panes;
        }

        public DockableControlPane this[string key] => _panes.Find(pane => pane.Key == key);

        public IEnumerator<DockableControlPane> GetEnumerator() => _panes.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public enum DockedLocation { DockedLeft, DockedRight, DockedTop, DockedBottom }

    /// <summary>A captioned pane showing one control, docked by an UltraDockManager.</summary>
    public class DockableControlPane
    {
        private static readonly DockStyle[] Docks = { DockStyle.Left, DockStyle.Right, DockStyle.Top, DockStyle.Bottom };
        private Control _control;
        private string _text;
        private Panel _frame;
        private Label _caption;
        private Splitter _splitter;
        private int _size = 220;

        public DockableControlPane(string key)
        {
            Key = key;
        }

        public string Key { get; }

        public Control Control
        {
            get => _control;
            set
            {
                RemoveControl();
                _control = value;
                AttachControl();
            }
        }

        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                if (_caption != null)
                {
                    _caption.Text = value;
                }
            }
        }

        public PaneSettings Settings { get; } = new PaneSettings();

        internal DockedLocation Location { get; set; }

        internal int Size
        {
            get => _size;
            set
            {
                _size = value;
                if (_frame != null)
                {
                    _frame.Size = IsVertical ? new Size(value, _frame.Height) : new Size(_frame.Width, value);
                }
            }
        }

        private bool IsVertical => Location == DockedLocation.DockedLeft || Location == DockedLocation.DockedRight;

        internal void AttachTo(Control host)
        {
            if (_frame == null)
            {
                _frame = new Panel();
                _caption = new Label { Dock = DockStyle.Top, Height = 18, Text = _text, BackColor = SystemColors.ActiveCaption, ForeColor = SystemColors.ActiveCaptionText };
                _frame.Controls.Add(_caption);
                _frame.SizeChanged += delegate { _size = IsVertical ? _frame.Width : _frame.Height; };
                _splitter = new Splitter();
                AttachControl();
            }
            _frame.Dock = _splitter.Dock = Docks[(int)Location];
            Size = _size;
            host.Controls.Add(_frame);
            host.Controls.Add(_splitter);
            // Docking runs from the last child to the first: the splitter just before the frame docks
            // right inside it, and the Fill controls, moved to the front, take what is left.
            host.Controls.SetChildIndex(_frame, 0);
            host.Controls.SetChildIndex(_splitter, 0);
            foreach (Control fill in host.Controls.Cast<Control>().Where(child => child.Dock == DockStyle.Fill).Reverse().ToList())
            {
                host.Controls.SetChildIndex(fill, 0);
            }
        }

        internal void Detach(bool keepFrame)
        {
            _frame?.Parent?.Controls.Remove(_splitter);
            _frame?.Parent?.Controls.Remove(_frame);
            if (!keepFrame && _frame != null)
            {
                RemoveControl();
                _splitter.Dispose();
                _frame.Dispose();
                _frame = null;
                _caption = null;
            }
        }

        private void RemoveControl()
        {
            if (_frame != null && _control != null)
            {
                _frame.Controls.Remove(_control);
            }
        }

        private void AttachControl()
        {
            if (_frame != null && _control != null)
            {
                _control.Dock = DockStyle.Fill;
                _frame.Controls.Add(_control);
                _frame.Controls.SetChildIndex(_control, 0);
            }
        }
    }

    public class PaneSettings
    {
        public DefaultableBoolean AllowClose { get; set; }
    }
}
