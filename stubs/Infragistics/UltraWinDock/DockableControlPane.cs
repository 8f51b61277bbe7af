// Part of the stand-in for the unavailable commercial WinForms control suite (written from the project's callers).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinDock
{
    /// <summary>
    /// A captioned pane that shows one control, docked by an UltraDockManager.
    /// </summary>
    public class DockableControlPane
    {
        #region Fields
        private const int DefaultSize = 220;
        private readonly string _key;
        private readonly PaneSettings _settings = new PaneSettings();
        private Control _control;
        private string _text;
        private Panel _frame;
        private Label _caption;
        private Splitter _splitter;
        private DockedLocation _location;
        private int _size = DefaultSize;
        #endregion

        /// <summary>
        /// Creates a pane with the key the dock manager finds it by.
        /// </summary>
        public DockableControlPane(string key)
        {
            _key = key;
        }

        #region Properties
        /// <summary>
        /// The key of the pane.
        /// </summary>
        public string Key
        {
            get { return _key; }
        }

        /// <summary>
        /// The control the pane shows, filling it below the caption.
        /// </summary>
        public Control Control
        {
            get { return _control; }
            set
            {
                if (_frame != null && _control != null)
                {
                    _frame.Controls.Remove(_control);
                }
                _control = value;
                if (_frame != null && _control != null)
                {
                    AttachControl();
                }
            }
        }

        /// <summary>
        /// The caption shown above the control.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                if (_caption != null)
                {
                    _caption.Text = value;
                }
            }
        }

        /// <summary>
        /// Per-pane settings.
        /// </summary>
        public PaneSettings Settings
        {
            get { return _settings; }
        }

        /// <summary>
        /// The side the pane is docked to.
        /// </summary>
        internal DockedLocation Location
        {
            get { return _location; }
            set { _location = value; }
        }

        /// <summary>
        /// Width (left, right) or height (top, bottom) in pixels.
        /// </summary>
        internal int Size
        {
            get { return _size; }
            set
            {
                _size = value;
                if (_frame != null)
                {
                    if (IsVertical)
                    {
                        _frame.Width = value;
                    }
                    else
                    {
                        _frame.Height = value;
                    }
                }
            }
        }

        private bool IsVertical
        {
            get { return _location == DockedLocation.DockedLeft || _location == DockedLocation.DockedRight; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Puts the pane into host as the innermost control on its side, before any Fill control.
        /// </summary>
        internal void AttachTo(Control host)
        {
            if (_frame == null)
            {
                _frame = new Panel();
                _caption = new Label();
                _caption.Dock = DockStyle.Top;
                _caption.Height = 18;
                _caption.TextAlign = ContentAlignment.MiddleLeft;
                _caption.BackColor = SystemColors.ActiveCaption;
                _caption.ForeColor = SystemColors.ActiveCaptionText;
                _caption.Text = _text;
                _frame.Controls.Add(_caption);
                _frame.SizeChanged += Frame_SizeChanged;
                _splitter = new Splitter();
                if (_control != null)
                {
                    AttachControl();
                }
            }
            DockStyle dock = _location == DockedLocation.DockedLeft ? DockStyle.Left
                : _location == DockedLocation.DockedRight ? DockStyle.Right
                : _location == DockedLocation.DockedTop ? DockStyle.Top : DockStyle.Bottom;
            _frame.Dock = dock;
            _splitter.Dock = dock;
            Size = _size;
            host.Controls.Add(_frame);
            host.Controls.Add(_splitter);
            // Docking runs from the last child to the first: the splitter just before the frame
            // docks right inside it, and Fill controls (kept first) take what is left.
            host.Controls.SetChildIndex(_frame, 0);
            host.Controls.SetChildIndex(_splitter, 0);
            List<Control> fills = new List<Control>();
            foreach (Control child in host.Controls)
            {
                if (child.Dock == DockStyle.Fill)
                {
                    fills.Add(child);
                }
            }
            for (int index = fills.Count - 1; index >= 0; index--)
            {
                host.Controls.SetChildIndex(fills[index], 0);
            }
        }

        /// <summary>
        /// Takes the pane out of its host; keepView false also drops the frame (the control is kept).
        /// </summary>
        internal void Detach(bool keepView)
        {
            if (_frame == null)
            {
                return;
            }
            if (_frame.Parent != null)
            {
                _frame.Parent.Controls.Remove(_splitter);
                _frame.Parent.Controls.Remove(_frame);
            }
            if (!keepView)
            {
                if (_control != null)
                {
                    _frame.Controls.Remove(_control);
                }
                _splitter.Dispose();
                _frame.Dispose();
                _frame = null;
                _caption = null;
                _splitter = null;
            }
        }

        private void AttachControl()
        {
            _control.Dock = DockStyle.Fill;
            _frame.Controls.Add(_control);
            _frame.Controls.SetChildIndex(_control, 0);
        }

        private void Frame_SizeChanged(object sender, EventArgs e)
        {
            _size = IsVertical ? _frame.Width : _frame.Height;
        }
        #endregion
    }
}
