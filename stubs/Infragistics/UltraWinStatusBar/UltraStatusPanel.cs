// Part of the stand-in for the unavailable commercial WinForms control suite (written from the project's callers).
using System;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinStatusBar
{
    /// <summary>
    /// One panel of the status bar. Its Appearance back colour fills the panel (used as a lamp).
    /// </summary>
    public class UltraStatusPanel
    {
        private readonly ToolStripStatusLabel _item;
        private Infragistics.Win.Appearance _appearance;

        /// <summary>
        /// Creates an empty panel 100 pixels wide.
        /// </summary>
        public UltraStatusPanel()
        {
            _item = new ToolStripStatusLabel();
            _item.AutoSize = false;
            _item.Width = 100;
            _item.BorderSides = ToolStripStatusLabelBorderSides.All;
            _item.BorderStyle = Border3DStyle.SunkenOuter;
            _appearance = Infragistics.Win.Appearance.Rebind(null, new Infragistics.Win.Appearance(), Appearance_Changed);
        }

        #region Properties
        /// <summary>
        /// The text shown.
        /// </summary>
        public string Text
        {
            get { return _item.Text; }
            set { _item.Text = value; }
        }

        /// <summary>
        /// The tooltip shown over the panel.
        /// </summary>
        public string ToolTipText
        {
            get { return _item.ToolTipText; }
            set { _item.ToolTipText = value; }
        }

        /// <summary>
        /// A disabled panel shows its text greyed.
        /// </summary>
        public bool Enabled
        {
            get { return _item.Enabled; }
            set { _item.Enabled = value; }
        }

        /// <summary>
        /// Width in pixels.
        /// </summary>
        public int Width
        {
            get { return _item.Width; }
            set { _item.Width = value; }
        }

        /// <summary>
        /// The look of the panel; never null.
        /// </summary>
        public Infragistics.Win.Appearance Appearance
        {
            get { return _appearance; }
            set
            {
                _appearance = Infragistics.Win.Appearance.Rebind(_appearance, value ?? new Infragistics.Win.Appearance(), Appearance_Changed);
                Appearance_Changed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The strip item that shows the panel.
        /// </summary>
        internal ToolStripStatusLabel Item
        {
            get { return _item; }
        }
        #endregion

        private void Appearance_Changed(object sender, EventArgs e)
        {
            if (_appearance.BackColor.IsEmpty)
            {
                _item.ResetBackColor();
            }
            else
            {
                _item.BackColor = _appearance.BackColor;
            }
            if (_appearance.ForeColor.IsEmpty)
            {
                _item.ResetForeColor();
            }
            else
            {
                _item.ForeColor = _appearance.ForeColor;
            }
            _item.Image = _appearance.Image;
            _item.TextAlign = _appearance.ToContentAlignment();
        }
    }
}
