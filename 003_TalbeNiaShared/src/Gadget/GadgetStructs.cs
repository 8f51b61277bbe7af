/*
 * Two plain value structs for layout: card-view label and cell widths, and table header, autofit
 * and row height.
 */
using Infragistics.Win;

namespace TalbeNia.Shared.Gadget
{
    public struct CardViewAppearance
    {
        public bool ApplyCardView;
        public int LabelWidth;
        public int CellWidth;
    }

    public struct TableAppearance
    {
        public bool VerticalHeader;
        public bool ColumnAutoFit;
        public int RowHeight;
    }
}
