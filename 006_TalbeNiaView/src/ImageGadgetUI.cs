using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalbeNia.Shared.Gadget;

namespace TalbeNia.View
{
    /// <summary>
    /// Shows an image gadget: its picture, and each factor's name and value at the factor's
    /// place, redrawn when a value changes.
    /// </summary>
    public class ImageGadgetUI : ScrollableControl
    {
        private ImageGadget _gadget;

        public ImageGadgetUI()
        {
            DoubleBuffered = true;
            BackColor = Color.White;
        }

        public ImageGadget Gadget
        {
            get { return _gadget; }
            set
            {
                _gadget = value;
                Size size = _gadget.DataSource != null ? _gadget.DataSource.Size : new Size(_gadget.ParentFrame.Width, _gadget.ParentFrame.Height);
                AutoScrollMinSize = size;
                Width = size.Width;
                foreach (FactorInfo factor in _gadget.FactorInfos)
                {
                    factor.PropertyChanged += new PropertyChangedEventHandler(factor_PropertyChanged);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
            if (_gadget.DataSource != null)
            {
                e.Graphics.DrawImage(_gadget.DataSource, 0, 0, _gadget.DataSource.Width, _gadget.DataSource.Height);
            }
            foreach (FactorInfo factor in _gadget.FactorInfos)
            {
                e.Graphics.DrawString(factor.Name + " : " + factor.Value.ToString(), Font, Brushes.Black, factor.LocationX, factor.LocationY);
            }
        }

        private void factor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsHandleCreated) return;
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(Invalidate));
            }
            else
            {
                Invalidate();
            }
        }
    }
}
