// Part of the stand-in for the unavailable commercial control suite (written from the project's callers).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Only None and ResizeAllColumns exist here, while Infragistics also offers ExtendLastColumn.
    /// </summary>
    public enum AutoFitStyle { None, ResizeAllColumns }

    public enum Activation { AllowEdit, NoEdit }

    public enum AllowColMoving { Default, NotAllowed }

    public enum RowSizing { Default, AutoFixed }

    public enum SelectType { Default, None }

    /// <summary>Bands (Bands[0] is shown), look settings read at each refresh, and the rows.</summary>
    public class UltraGridLayout
    {
        private readonly UltraGrid _grid;

        internal UltraGridLayout(UltraGrid grid)
        {
            _grid = grid;
            Bands = new UltraGridBandsCollection(this);
        }

        public Appearance Appearance { get; set; } = new Appearance();

        public AutoFitStyle AutoFitStyle { get; set; }

        public UltraGridBandsCollection BandsSerializer => Bands;

        public UltraGridBandsCollection Bands { get; }


        /// <summary>
        /// The grid never reads this layout-wide Override, so setting RowSelectors here does not
        /// hide the row headers, unlike Infragistics, where the layout Override applies to every
        /// band that does not set its own.
        /// </summary>
        public UltraGridOverride Override { get; } = new UltraGridOverride();

        /// <summary>The rows of the data source, hidden ones included, in the order of its view.</summary>
        public ReadOnlyCollection<UltraGridRow> Rows => _grid.GetRows();

        // Kept only.
        public UIElementBorderStyle BorderStyle { get; set; }
        /// <summary>
        /// In Infragistics, CaptionVisible shows a caption area above the grid and BorderStyle sets
        /// the grid's border; in this stub neither one is drawn.
        /// </summary>
        public DefaultableBoolean CaptionVisible { get; set; }

        internal void Refresh() => _grid.RefreshView();
    }

    /// <summary>Grid or band behaviour settings; RowSelectors False hides the row headers, the rest are kept only.</summary>
    public class UltraGridOverride
    {
        internal UltraGridOverride()
        {
        }

        public DefaultableBoolean RowSelectors { get; set; }
        public AllowColMoving AllowColMoving { get; set; }
        public int CellPadding { get; set; }
        public int CellSpacing { get; set; }
        public RowSizing RowSizing { get; set; }
        public SelectType SelectTypeCell { get; set; }
        public SelectType SelectTypeCol { get; set; }
        public SelectType SelectTypeRow { get; set; }
    }

    public class UltraGridBandsCollection
    {
        private readonly UltraGridLayout _layout;
        private readonly List<UltraGridBand> _bands = new List<UltraGridBand>();

        internal UltraGridBandsCollection(UltraGridLayout layout)
        {
            _layout = layout;
        }

        public UltraGridBand this[int index] => _bands[index];

        internal int Count => _bands.Count;

        public void Add(UltraGridBand band)
        {
            band.Layout = _layout;
            _bands.Add(band);
            _layout.Refresh();
        }
    }

    /// <summary>A band: the columns of one level of the data.</summary>
    public class UltraGridBand
    {
        /// <summary>
        /// The parentIndex argument is ignored in this stub, so no band becomes the child of
        /// another, unlike Infragistics, where it gives the index of the parent band.
        /// </summary>
        public UltraGridBand(string key, int parentIndex)
        {
            Key = key;
            Columns = new UltraGridColumnsCollection(this);
        }

        public string Key { get; }
        public UltraGridColumnsCollection Columns { get; }
        public UltraGridOverride Override { get; } = new UltraGridOverride();
        internal UltraGridLayout Layout { get; set; }

        internal void Refresh() => Layout?.Refresh();
    }

    /// <summary>A column of a band, shown when the data source has a column of the same key.</summary>
    public class UltraGridColumn
    {
        private Appearance _cellAppearance;
        private int _width = 100;
        private bool _hidden;

        public UltraGridColumn(string key)
        {
            Key = key;
            Header = new UltraGridColumnHeader(Refresh);
            _cellAppearance = Appearance.Rebind(null, null, Appearance_Changed);
        }

        public string Key { get; }

        public UltraGridColumnHeader Header { get; }


        public Appearance CellAppearance
        {
            get => _cellAppearance;
            set { _cellAppearance = Appearance.Rebind(_cellAppearance, value, Appearance_Changed); Refresh(); }
        }

        public int Width { get => _width; set { _width = value; Refresh(); } }

        public bool Hidden { get => _hidden; set { _hidden = value; Refresh(); } }

        // Kept only: the grid is read-only and no maximum applies.
        public Activation CellActivation { get; set; }
        public int MaxWidth { get; set; }
        public RowLayoutColumnInfo RowLayoutColumnInfo { get; } = new RowLayoutColumnInfo();

        internal UltraGridBand Band { get; set; }

        private void Refresh() => Band?.Refresh();

        private void Appearance_Changed(object sender, EventArgs e) => Refresh();
    }

    public class UltraGridColumnHeader
    {
        private readonly Action _changed;
        private string _caption;
        private int _visiblePosition;

        internal UltraGridColumnHeader(Action changed)
        {
            _changed = changed;
        }

        public string Caption { get => _caption; set { _caption = value; _changed(); } }

        public int VisiblePosition { get => _visiblePosition; set { _visiblePosition = value; _changed(); } }
    }

    /// <summary>Kept only: plain columns are shown.</summary>
    public class RowLayoutColumnInfo
    {
        internal RowLayoutColumnInfo()
        {
        }

        public int OriginX { get; set; }
        public int OriginY { get; set; }
        public Size PreferredCellSize { get; set; }
        public int SpanX { get; set; }
        public int SpanY { get; set; }
    }

    public class UltraGridColumnsCollection : IEnumerable<UltraGridColumn>
    {
        private readonly UltraGridBand _band;
        private readonly List<UltraGridColumn> _columns = new List<UltraGridColumn>();

        internal UltraGridColumnsCollection(UltraGridBand band)
        {
            _band = band;
        }

        public void AddRange(object[] columns)
        {
            foreach (UltraGridColumn column in columns)
            {
                Add(column);
            }
        }

        public IEnumerator<UltraGridColumn> GetEnumerator() => _columns.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal void Add(UltraGridColumn column)
        {
            column.Band = _band;
            _columns.Add(column);
            _band.Refresh();
        }
    }

    /// <summary>One row of the data source as the grid shows it.</summary>
    public class UltraGridRow
    {
        private readonly UltraGrid _grid;
        private bool _hidden;

        internal UltraGridRow(UltraGrid grid, DataRow dataRow)
        {
            _grid = grid;
            DataRow = dataRow;
            Cells = new UltraGridCellsCollection(dataRow);
        }

        public UltraGridCellsCollection Cells { get; }

        public bool Hidden
        {
            get => _hidden;
            set
            {
                if (_hidden != value)
                {
                    _hidden = value;
                    _grid.RefreshView();
                }
            }
        }

        internal DataRow DataRow { get; }
    }

    public class UltraGridCellsCollection
    {
        private readonly DataRow _dataRow;

        internal UltraGridCellsCollection(DataRow dataRow)
        {
            _dataRow = dataRow;
        }

        public UltraGridCell this[string key] => new UltraGridCell(_dataRow, key);
    }

    public class UltraGridCell
    {
        private readonly DataRow _dataRow;
        private readonly string _key;

        internal UltraGridCell(DataRow dataRow, string key)
        {
            _dataRow = dataRow;
            _key = key;
        }

        /// <summary>Reads or writes the data row (ArgumentException for a column it lacks).</summary>
        public object Value
        {
            get => _dataRow[_key];
            set => _dataRow[_key] = value ?? DBNull.Value;
        }
    }
}
