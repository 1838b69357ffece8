// Stand-in for ComponentOne's C1FlexGrid, which no registry here serves: a DataGridView that
// offers, under their C1FlexGrid names, only the members this project calls. Row 0 and
// column 0 are the fixed header row and column (the DataGridView's own headers), so grid
// row r is DataGridView row r - 1 and grid column c is DataGridView column c - 1
// (FixedCount).
using System;
using System.Windows.Forms;
using C1.Win.C1FlexGrid.Util;

namespace C1.Win.C1FlexGrid
{
    public delegate void RangeEventHandler(object sender, RangeEventArgs e);

    /// <summary>
    /// Carries no data in this stub, unlike C1FlexGrid's RangeEventArgs, which reports the old and
    /// new ranges.
    /// </summary>
    public class RangeEventArgs : EventArgs
    {
    }

    public class C1FlexGrid : DataGridView
    {
        public C1FlexGrid()
        {
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            Rows = new RowCollection(this);
            Cols = new ColumnCollection(this);
            CurrentCellChanged += delegate
            {
                if (AfterRowColChange != null)
                    AfterRowColChange(this, new RangeEventArgs());
            };
        }

        public new RowCollection Rows { get; private set; }

        public ColumnCollection Cols { get; private set; }

        // 当前单元格移动之后
        public event RangeEventHandler AfterRowColChange;

        public int Row
        {
            get { return CurrentCell == null ? -1 : CurrentCell.RowIndex + FixedCount.Value; }
        }

        public int Col
        {
            get { return CurrentCell == null ? -1 : CurrentCell.ColumnIndex + FixedCount.Value; }
        }

        public bool AllowEditing
        {
            get { return !ReadOnly; }
            set { ReadOnly = !value; }
        }

        public object this[int row, string colName]
        {
            get { return base.Rows[row - FixedCount.Value].Cells[colName].Value; }
            set { base.Rows[row - FixedCount.Value].Cells[colName].Value = value; }
        }

        public void Select(int row, int col)
        {
            CurrentCell = base.Rows[row - FixedCount.Value].Cells[col - FixedCount.Value];
        }
    }

    public class RowCollection
    {
        private DataGridView Grid;

        internal RowCollection(DataGridView grid)
        {
            Grid = grid;
        }

        /// <summary>
        /// Fixed at one and read-only here, whereas C1FlexGrid lets Rows.Fixed be set.
        /// </summary>
        public int Fixed
        {
            get { return FixedCount.Value; }
        }

        public int Count
        {
            get { return Grid.RowCount + FixedCount.Value; }
            set { Grid.RowCount = value - FixedCount.Value; }
        }
    }

    public class ColumnCollection
    {
        private DataGridView Grid;

        internal ColumnCollection(DataGridView grid)
        {
            Grid = grid;
        }

        public int Count
        {
            get { return Grid.ColumnCount + FixedCount.Value; }
        }

        public Column this[int index]
        {
            get { return new Column(Grid.Columns[index - FixedCount.Value]); }
        }

        public Column this[string name]
        {
            get { return new Column(Grid.Columns[name]); }
        }

        public Column Add()
        {
            return this[Grid.Columns.Add(new DataGridViewTextBoxColumn()) + FixedCount.Value];
        }
    }

    public class Column
    {
        private DataGridViewColumn GridColumn;

        internal Column(DataGridViewColumn gridColumn)
        {
            GridColumn = gridColumn;
        }

        public int Index
        {
            get { return GridColumn.Index + FixedCount.Value; }
        }

        public string Name
        {
            get { return GridColumn.Name; }
            set { GridColumn.Name = value; }
        }

        public string Caption
        {
            get { return GridColumn.HeaderText; }
            set { GridColumn.HeaderText = value; }
        }

        public bool AllowEditing
        {
            get { return !GridColumn.ReadOnly; }
            set { GridColumn.ReadOnly = !value; }
        }
    }
}

namespace C1.Win.C1FlexGrid.Util
{
    // The one fixed row and column: the DataGridView's column headers and row headers.
    internal static class FixedCount
    {
        public const int Value = 1;
    }
}
