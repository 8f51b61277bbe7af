using System.Drawing;
using System.Windows.Forms;
using TalbeNia.Shared.Gadget;

namespace TalbeNia.View
{
    /// <summary>
    /// Shows a table gadget: a grid bound to its table, whose cells show their entities' text and
    /// follow their values.
    /// </summary>
    public class TableGadgetUI : UserControl
    {
        private DataGridView _grid;
        private TableGadgetBase _gadget;

        public TableGadgetUI()
        {
            _grid = new DataGridView();
            _grid.Dock = DockStyle.Fill;
            _grid.ReadOnly = true;
            _grid.AllowUserToAddRows = false;
            _grid.AllowUserToDeleteRows = false;
            _grid.RowHeadersVisible = false;
            _grid.BackgroundColor = SystemColors.Window;
            Controls.Add(_grid);
        }

        /// <summary>
        /// A table that fills its panel comes first in the panel's order, so the tables docked at
        /// its sides keep their place.
        /// </summary>
        protected override void OnParentChanged(System.EventArgs e)
        {
            base.OnParentChanged(e);
            if (Dock == DockStyle.Fill && Parent != null) BringToFront();
        }

        /// <summary>
        /// The gadget shown; setting it binds the grid and applies the widths and appearance of
        /// its rule.
        /// </summary>
        public TableGadgetBase Gadget
        {
            get { return _gadget; }
            set
            {
                _gadget = value;
                _grid.DataSource = _gadget.DataSource;
                for (int i = 0; i < _grid.Columns.Count && i < _gadget.ColumnInfos.Count; i++)
                {
                    if (_gadget.ColumnInfos[i].Width > 0) _grid.Columns[i].Width = _gadget.ColumnInfos[i].Width;
                }

                TableAppearance appearance = _gadget.MyTableAppearance;
                if (appearance.ColumnAutoFit) _grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                if (appearance.RowHeight > 0) _grid.RowTemplate.Height = appearance.RowHeight;
                Height = _grid.ColumnHeadersHeight + _grid.RowTemplate.Height * 5;
            }
        }
    }
}
