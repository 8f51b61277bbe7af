/*
 * Changes list view clicking. When multi-select is on and something is already selected, a left
 * click toggles only the clicked item and the default handling is skipped.
 */
using System.Windows.Forms;

namespace TalbeNia.View
{
    public class MultiSelectListView : ListView
    {
        public const int WM_LBUTTONDOWN = 0x201;

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case WM_LBUTTONDOWN:
                    {
                        if (this.MultiSelect && this.SelectedItems.Count>0)
                        {
                            
                            // The click position is packed in LParam, with x in the low 16 bits
                            // and y in the high 16 bits.
                            int mouseX = m.LParam.ToInt32() & 0xFFFF;
                            int mouseY = (m.LParam.ToInt32() >> 16) & 0xFFFF;
                            ListViewHitTestInfo hitTest = this.HitTest(mouseX, mouseY);
                            if (hitTest != null && hitTest.Item!=null)
                            {
                                hitTest.Item.Selected = !hitTest.Item.Selected;
                            }

                            return;
                        }
                        break;
                    }
            }

            base.WndProc(ref m);
        }
    }

}
