// Stand-in for the SourceGrid grid control library (not it): a DataGridView addressed by [row, column], whose cells are
// SourceGrid.Cells.Cell objects with a value and a tag; rows are inserted and removed by index, the selection is read as a region.
using System;
using System.Linq;
using System.Windows.Forms;

namespace SourceGrid
{
    public enum GridSelectionMode { Cell, Row, Column }
    public enum CellOptimizeMode { ForRows }
    [Flags] public enum GridSpecialKeys { None = 0, Default = 1 }
    /// <summary>Whether a cell's editor opens: never, or on any key.</summary>
    public enum EditableMode { None, AnyKey }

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
            CellBeginEdit += (s, e) => { Cells.Editors.EditorBase ed = this[e.RowIndex, e.ColumnIndex]?.Editor; e.Cancel = ed == null || !ed.EnableEdit || ed.EditableMode == EditableMode.None; };
            CellValidating += (s, e) => { Cells.Editors.EditorBase ed = this[e.RowIndex, e.ColumnIndex]?.Editor; e.Cancel = IsCurrentCellInEditMode && ed != null && !ed.IsValid(Convert.ToString(e.FormattedValue)); };
        }

        /// <summary>Enter moves to the next cell, as Tab does.</summary>
        public bool EnterAsTab { get; set; }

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

        Views.Cell view;

        public object Tag { get; set; }
        /// <summary>The editor that edits the value in the grid; with none the cell is not edited.</summary>
        public Editors.EditorBase Editor { get; set; }
        public Views.Cell View
        {
            get { return view; }
            set { view = value; if (cell != null && value != null) cell.Style.BackColor = value.BackColor; }
        }
        public object Value
        {
            get { return cell != null ? cell.Value : value; }
            set { this.value = value; if (cell != null) cell.Value = value; }
        }

        internal void Attach(DataGridViewCell cell)
        {
            this.cell = cell;
            cell.Value = value;
            View = view;
        }
    }

    /// <summary>A header cell: in the stand-in a cell with its caption as value.</summary>
    public class ColumnHeader : Cell
    {
        public ColumnHeader(object value) : base(value) { }
    }
}

namespace SourceGrid.Cells.Views
{
    /// <summary>The look of a cell: its background colour.</summary>
    public class Cell
    {
        public System.Drawing.Color BackColor { get; set; } = System.Drawing.SystemColors.Window;
    }
}

namespace SourceGrid.Cells.Editors
{
    /// <summary>Edits a cell's value as text that must convert to the value type.</summary>
    public abstract class EditorBase
    {
        protected EditorBase(Type valueType) { ValueType = valueType; }

        public Type ValueType { get; }
        public EditableMode EditableMode { get; set; } = EditableMode.AnyKey;
        public bool EnableEdit { get; set; } = true;
        public bool UseEnterAsTab { get; set; }
        /// <summary>The property of the editing control whose changes are the new value.</summary>
        public string ControlToHandleValueChanges { get; set; }

        public virtual bool IsValid(string text)
        {
            try { Convert.ChangeType(text, ValueType, System.Globalization.CultureInfo.CurrentCulture); return true; }
            catch (Exception) { return false; }
        }
    }

    public class TextBox : EditorBase
    {
        public TextBox(Type type) : base(type) { }
    }

    /// <summary>Picks the value from a list; with limitToList nothing else is taken.</summary>
    public class ComboBox : EditorBase
    {
        readonly bool limitToList;

        public ComboBox(Type type, Array standardValues, bool limitToList) : base(type)
        {
            this.limitToList = limitToList;
            Control.Items.AddRange(standardValues.Cast<object>().ToArray());
        }

        public DevAge.Windows.Forms.DevAgeComboBox Control { get; } = new DevAge.Windows.Forms.DevAgeComboBox();

        public override bool IsValid(string text)
        {
            return base.IsValid(text) && (!limitToList || Control.Items.Contains(text));
        }
    }
}

namespace DevAge.Windows.Forms
{
    public class DevAgeComboBox : System.Windows.Forms.ComboBox
    {
    }
}

namespace SourceGrid
{
    /// <summary>The cell an event is about: its position and its grid.</summary>
    public struct CellContext
    {
        public CellContext(Grid grid, Position position) { Grid = grid; Position = position; }
        public Grid Grid { get; }
        public Position Position { get; }
    }
}

namespace SourceGrid.Cells.Controllers
{
    /// <summary>A cell's behaviour: told of the mouse going up over the cell.</summary>
    public class ControllerBase
    {
        public virtual void OnMouseUp(CellContext sender, System.Windows.Forms.MouseEventArgs e) { }
    }
}
