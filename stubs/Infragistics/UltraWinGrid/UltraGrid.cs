// Part of the stand-in for the unavailable commercial control suite (written from the project's callers).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Shows a DataTable or DataView through the columns of DisplayLayout.Bands[0] (caption, width,
    /// position, Hidden); rows can be hidden and exist once DataSource is set. Read-only on screen.
    /// </summary>
    public class UltraGrid : Control, ISupportInitialize
    {
        /// <summary>
        /// The grid stays read-only and cannot add or delete rows, unlike the Infragistics grid,
        /// whose cells can be edited by default.
        /// </summary>
        private readonly DataGridView _view = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false };
        private readonly List<UltraGridRow> _rows = new List<UltraGridRow>();
        private object _dataSource;
        private DataView _dataView;
        private bool _rowsDirty;
        private int _initCount;
        private bool _refreshing;

        public UltraGrid()
        {
            Controls.Add(_view);
            DisplayLayout = new UltraGridLayout(this);
        }

        public UltraGridLayout DisplayLayout { get; }

        public object DataSource
        {
            get => _dataSource;
            set
            {
                // Any source other than a DataTable or DataView throws here, unlike Infragistics,
                // whose grid also binds a DataSet, lists and other binding sources.
                DataView view = value as DataView ?? (value as DataTable)?.DefaultView
                    ?? (value == null ? (DataView)null : throw new NotSupportedException("The grid shows a DataTable or a DataView."));
                if (_dataView != null)
                {
                    _dataView.ListChanged -= DataView_ListChanged;
                }
                _dataSource = value;
                _dataView = view;
                if (view != null)
                {
                    view.ListChanged += DataView_ListChanged;
                }
                _rowsDirty = true;
                RefreshView();
            }
        }

        public void BeginInit() => _initCount++;

        public void EndInit()
        {
            _initCount = Math.Max(0, _initCount - 1);
            RefreshView();
        }

        internal ReadOnlyCollection<UltraGridRow> GetRows()
        {
            SyncRows();
            return new List<UltraGridRow>(_rows).AsReadOnly();
        }

        internal void RefreshView()
        {
            if (_initCount > 0 || _refreshing)
            {
                return;
            }
            _refreshing = true;
            try
            {
                ShowData();
            }
            finally
            {
                _refreshing = false;
            }
        }

        private void ShowData()
        {
            SyncRows();
            Color back = DisplayLayout.Appearance.BackColor;
            _view.BackgroundColor = back.IsEmpty ? SystemColors.AppWorkspace : back;
            _view.DefaultCellStyle.BackColor = back.IsEmpty ? SystemColors.Window : back;
            _view.AutoSizeColumnsMode = DisplayLayout.AutoFitStyle == AutoFitStyle.ResizeAllColumns ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            _view.Rows.Clear();
            _view.Columns.Clear();
            UltraGridBand band = DisplayLayout.Bands.Count > 0 ? DisplayLayout.Bands[0] : new UltraGridBand("", -1);
            _view.RowHeadersVisible = band.Override.RowSelectors != DefaultableBoolean.False;
            List<UltraGridColumn> shown = band.Columns
                .Where(column => !column.Hidden && (_dataView == null || _dataView.Table.Columns.Contains(column.Key)))
                .OrderBy(column => column.Header.VisiblePosition).ToList();
            shown.ForEach(column => _view.Columns.Add(CreateViewColumn(column)));
            foreach (UltraGridRow row in _rows.Where(row => !row.Hidden))
            {
                _view.Rows[_view.Rows.Add(shown.Select(column => row.DataRow[column.Key]).ToArray())].Tag = row;
            }
        }

        private static DataGridViewColumn CreateViewColumn(UltraGridColumn column)
        {
            DataGridViewTextBoxColumn viewColumn = new DataGridViewTextBoxColumn
            {
                Name = column.Key,
                HeaderText = column.Header.Caption ?? column.Key,
                Width = Math.Max(column.Width, 5),
                FillWeight = Math.Max(column.Width, 1),
                SortMode = DataGridViewColumnSortMode.NotSortable
            };
            Appearance look = column.CellAppearance;
            if (!look.BackColor.IsEmpty)
            {
                viewColumn.DefaultCellStyle.BackColor = look.BackColor;
            }
            if (look.HasAlignment)
            {
                // Both enums number the nine alignments alike.
                viewColumn.DefaultCellStyle.Alignment = (DataGridViewContentAlignment)look.ToContentAlignment();
            }
            return viewColumn;
        }

        private void SyncRows()
        {
            if (_rowsDirty)
            {
                _rowsDirty = false;
                Dictionary<DataRow, UltraGridRow> known = _rows.ToDictionary(row => row.DataRow);
                _rows.Clear();
                foreach (DataRowView rowView in (IEnumerable)_dataView ?? new DataRowView[0])
                {
                    _rows.Add(known.TryGetValue(rowView.Row, out UltraGridRow row) ? row : new UltraGridRow(this, rowView.Row));
                }
            }
        }

        private void DataView_ListChanged(object sender, ListChangedEventArgs e)
        {
            _rowsDirty |= e.ListChangedType != ListChangedType.ItemChanged;
            RefreshView();
        }
    }
}
