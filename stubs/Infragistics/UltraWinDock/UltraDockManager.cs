// Part of the stand-in for the unavailable commercial WinForms control suite (written from the project's callers).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;

namespace Infragistics.Win.UltraWinDock
{
    /// <summary>
    /// Docks captioned panes on the sides of a host control, each with a splitter to resize it, and
    /// saves or restores their layout (side, size and order of each pane key) as XML.
    /// </summary>
    public class UltraDockManager : Component
    {
        #region Fields
        private readonly List<DockableControlPane> _panes = new List<DockableControlPane>();
        private readonly DockableControlPanesCollection _controlPanes;
        private Control _hostControl;
        #endregion

        /// <summary>
        /// Creates the manager and adds it to a components container.
        /// </summary>
        public UltraDockManager(IContainer container)
        {
            _controlPanes = new DockableControlPanesCollection(_panes);
            if (container != null)
            {
                container.Add(this);
            }
        }

        #region Properties
        /// <summary>
        /// The control (the form) the panes are docked in. Set it before docking panes.
        /// </summary>
        public Control HostControl
        {
            get { return _hostControl; }
            set { _hostControl = value; }
        }

        /// <summary>
        /// The docked panes, found by key.
        /// </summary>
        public DockableControlPanesCollection ControlPanes
        {
            get { return _controlPanes; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Shows a pane docked on one side of the host, inside the panes already on that side. A pane
        /// already docked moves there. Its key must be unique.
        /// </summary>
        public void DockControlPane(DockableControlPane pane, DockedLocation location)
        {
            if (pane == null)
            {
                throw new ArgumentNullException("pane");
            }
            if (_hostControl == null)
            {
                throw new InvalidOperationException("Set HostControl before docking panes.");
            }
            DockableControlPane existing = _controlPanes[pane.Key];
            if (existing != null && existing != pane)
            {
                throw new ArgumentException("A pane with the key '" + pane.Key + "' is already docked.", "pane");
            }
            pane.Detach(true);
            _panes.Remove(pane);
            _panes.Add(pane);
            pane.Location = location;
            _hostControl.SuspendLayout();
            pane.AttachTo(_hostControl);
            _hostControl.ResumeLayout(true);
        }

        /// <summary>
        /// Takes every pane out of the host. The panes' controls are not disposed.
        /// </summary>
        public void RemoveAllPanes()
        {
            foreach (DockableControlPane pane in _panes)
            {
                pane.Detach(false);
            }
            _panes.Clear();
        }

        /// <summary>
        /// Writes, for each pane, its key, side, size and order.
        /// </summary>
        public void SaveAsXml(string path)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                writer.WriteStartElement("DockLayout");
                for (int order = 0; order < _panes.Count; order++)
                {
                    writer.WriteStartElement("Pane");
                    writer.WriteAttributeString("Key", _panes[order].Key);
                    writer.WriteAttributeString("Location", _panes[order].Location.ToString());
                    writer.WriteAttributeString("Size", _panes[order].Size.ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("Order", order.ToString(CultureInfo.InvariantCulture));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Applies a layout written by SaveAsXml to the panes present; unknown keys are ignored and
        /// panes the file does not name keep their order after the named ones.
        /// </summary>
        public void LoadFromXml(string path)
        {
            if (_hostControl == null)
            {
                throw new InvalidOperationException("Set HostControl before loading a layout.");
            }
            XmlDocument document = new XmlDocument();
            document.Load(path);
            Dictionary<DockableControlPane, int> orders = new Dictionary<DockableControlPane, int>();
            foreach (XmlElement element in document.SelectNodes("/DockLayout/Pane"))
            {
                DockableControlPane pane = _controlPanes[element.GetAttribute("Key")];
                if (pane == null)
                {
                    continue;
                }
                pane.Location = (DockedLocation)Enum.Parse(typeof(DockedLocation), element.GetAttribute("Location"));
                pane.Size = int.Parse(element.GetAttribute("Size"), CultureInfo.InvariantCulture);
                orders[pane] = int.Parse(element.GetAttribute("Order"), CultureInfo.InvariantCulture);
            }
            List<DockableControlPane> sorted = new List<DockableControlPane>(_panes);
            Dictionary<DockableControlPane, int> current = new Dictionary<DockableControlPane, int>();
            for (int index = 0; index < sorted.Count; index++)
            {
                current[sorted[index]] = index;
            }
            sorted.Sort((a, b) =>
            {
                long keyA = orders.ContainsKey(a) ? orders[a] : int.MaxValue + (long)current[a];
                long keyB = orders.ContainsKey(b) ? orders[b] : int.MaxValue + (long)current[b];
                return keyA.CompareTo(keyB);
            });
            _hostControl.SuspendLayout();
            foreach (DockableControlPane pane in sorted)
            {
                pane.Detach(true);
            }
            _panes.Clear();
            foreach (DockableControlPane pane in sorted)
            {
                _panes.Add(pane);
                pane.AttachTo(_hostControl);
            }
            _hostControl.ResumeLayout(true);
        }
        #endregion
    }
}
