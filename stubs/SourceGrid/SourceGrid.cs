// Stand-in for the SourceGrid grid control library (not it): a DataGridView addressed by [row, column], whose cells are
// SourceGrid.Cells.Cell objects with a value and a tag; rows are inserted and removed by index, the selection is read as a region.
using System;
using System.Linq;
using System.Windows.Forms;

namespace SourceGrid
{
    public enum GridSelectionMode { Cell, Row, Column }
    public enum CellOptimizeMode { None, ForRows, ForColumns }
    [Flags] public enum GridSpecialKeys { None = 0, Default = 1 }

    public struct Position
    {
        public Position(int row, int column) { Row = row; Column = column; }
        public int Row { get; }
        public int Column { get; }
    }

    public class Grid : DataGridView
    {
        public Grid()
        {
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            RowHeadersVisible = false;
            ColumnHeadersVisible = false;
            Rows = new RowsCollection(this);
            Selection = new SelectionBase(this);
        }

        public int ColumnsCount { get { return ColumnCount; } set { ColumnCount = value; } }
        public int RowsCount { get { return RowCount; } set { RowCount = value; } }
        /// <summary>The first rows and columns stay in place while the grid scrolls.</summary>
        public int FixedRows { get; set; }
        public int FixedColumns { get; set; }
        public bool EnableSort { get; set; }
        public bool AutoStretchColumnsToFitWidth { get { return AutoSizeColumnsMode == DataGridViewAutoSizeColumnsMode.Fill; } set { AutoSizeColumnsMode = value ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None; } }
        public bool AutoStretchRowsToFitHeight { get; set; }
        public int AutoSizeMinHeight { get; set; }
        public int AutoSizeMinWidth { get; set; }
        public CellOptimizeMode OptimizeMode { get; set; }
        public GridSpecialKeys SpecialKeys { get; set; }
        public new GridSelectionMode SelectionMode
        {
            get { return base.SelectionMode == DataGridViewSelectionMode.FullRowSelect ? GridSelectionMode.Row : base.SelectionMode == DataGridViewSelectionMode.FullColumnSelect ? GridSelectionMode.Column : GridSelectionMode.Cell; }
            set { base.SelectionMode = value == GridSelectionMode.Row ? DataGridViewSelectionMode.FullRowSelect : value == GridSelectionMode.Column ? DataGridViewSelectionMode.FullColumnSelect : DataGridViewSelectionMode.CellSelect; }
        }

        public new RowsCollection Rows { get; }
        public SelectionBase Selection { get; }

        /// <summary>The cell at a row and a column; null where none was set.</summary>
        public Cells.Cell this[int row, int column]
        {
            get { return base.Rows[row].Cells[column].Tag as Cells.Cell; }
            set
            {
                DataGridViewCell cell = base.Rows[row].Cells[column];
                cell.Tag = value;
                value?.Attach(cell);
            }
        }

        internal DataGridViewRowCollection GridRows => base.Rows;
    }

    public class RowsCollection
    {
        readonly Grid grid;
        internal RowsCollection(Grid grid) { this.grid = grid; }

        public int Count => grid.GridRows.Count;
        public void Insert(int index) { grid.GridRows.Insert(index, 1); }
        public void Remove(int index) { grid.GridRows.RemoveAt(index); }
        public void Remove(int startIndex, int count) { for (int i = 0; i < count; i++) grid.GridRows.RemoveAt(startIndex); }
        public void Clear() { grid.GridRows.Clear(); }
    }

    public class SelectionBase
    {
        readonly Grid grid;
        internal SelectionBase(Grid grid) { this.grid = grid; }

        public RangeRegion GetSelectionRegion()
        {
            return new RangeRegion(grid.SelectedCells.Cast<DataGridViewCell>().Select(c => new Position(c.RowIndex, c.ColumnIndex))
                .OrderBy(p => p.Row).ThenBy(p => p.Column).ToArray());
        }

        public void SelectRow(int row, bool select)
        {
            foreach (DataGridViewCell cell in grid.GridRows[row].Cells) cell.Selected = select;
        }
    }

    /// <summary>The selected cells, ordered by row and column.</summary>
    public class RangeRegion
    {
        readonly Position[] cells;
        internal RangeRegion(Position[] cells) { this.cells = cells; }

        public Position[] GetCellsPositions() { return cells; }
        public int[] GetRowsIndex() { return cells.Select(p => p.Row).Distinct().OrderBy(r => r).ToArray(); }
        public int[] GetColumnsIndex() { return cells.Select(p => p.Column).Distinct().OrderBy(c => c).ToArray(); }
    }
}

namespace SourceGrid.Cells
{
    /// <summary>A cell's value (edited in the grid once it is placed) and a tag of the caller's.</summary>
    public class Cell
    {
        object value;
        DataGridViewCell cell;

        public Cell(object value) { this.value = value; }
        public Cell(object value, Type type) : this(value) { }

        public object Tag { get; set; }
        public object Value
        {
            get { return cell != null ? cell.Value : value; }
            set { this.value = value; if (cell != null) cell.Value = value; }
        }

        internal void Attach(DataGridViewCell cell)
        {
            this.cell = cell;
            cell.Value = value;
        }
    }

    /// <summary>A header cell: in the stand-in a cell with its caption as value.</summary>
    public class ColumnHeader : Cell
    {
        public ColumnHeader(object value) : base(value) { }
    }
}
