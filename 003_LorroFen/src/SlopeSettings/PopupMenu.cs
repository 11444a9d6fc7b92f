/*
 * Shows a right-click menu for a SourceGrid grid whose add item appends a row to that grid. The
 * constructor keeps the grid and builds the two-item menu once, and OnMouseUp reuses that menu on
 * each qualifying click.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using SourceGrid;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Editors;
using SourceGrid.Cells.Views;
using System.Drawing.Printing;
using Point = System.Drawing.Point;

namespace SlopeSettings
{
    public partial class slopeSettings
    {
        public partial class PopupMenu : ControllerBase
        {
            /// <summary>
            /// Grid whose RowsCount the add handler increments; it is the grid passed to the
            /// constructor.
            /// </summary>
            private Grid grid1;
            private ContextMenu menu;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public PopupMenu(Grid grid_slope)
            {
                grid1 = grid_slope;

                menu = new ContextMenu();
                menu.MenuItems.Add("添加管材", Add_Click);
                menu.MenuItems.Add("取消", Cancle_Click);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void OnMouseUp(CellContext sender, MouseEventArgs e)
            {
                bool p = e.Button == MouseButtons.Right;
                if (p)
                {
                    Position position = sender.Position;
                    // Only the corner cell at row 0, column 0 opens the menu; right-clicks on any
                    // other cell are ignored.
                    bool value = position.Row == 0 && position.Column == 0;
                    if (value)
                    {
                        bool value2 = e.Button == MouseButtons.Right;
                        if (value2)
                        {
                            // The mouse X and Y are used as coordinates relative to sender.Grid,
                            // so the menu appears at the click point.
                            menu.Show(sender.Grid, new System.Drawing.Point(e.X, e.Y));
                        }
                    }
                }
            }

            /// <summary>
            /// 添加管材：表格末尾添一行
            /// </summary>
            private void Add_Click(object sender, System.EventArgs e)
            {
                // Raises the row count by one, for example from 5 to 6, which adds an empty row at
                // the end; this handler creates no cells in it.
                grid1.RowsCount++;
            }

            private void Cancle_Click(object sender, System.EventArgs e)
            {
            }
        }
    }
}
