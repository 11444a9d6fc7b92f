/*
 * Sizes and fills a SourceGrid table for hard and soft clash results, and names element types.
 * WriteHardGrid and WriteSoftGrid only add empty rows, one per conflict counted in
 * MyCommand.hardlist or MyCommand.usefullinklist. The import methods copy cell text from the first
 * worksheet of an Excel file through EPPlus. GetTypeName is also used by the tree-view painter to
 * label element types.
 */
using System.Collections.Generic;
using System.IO;
using OfficeOpenXml;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using SourceGrid.Cells.Controllers;

namespace ClashDetection
{
    class BLLPaintGrid
    {
        public SourceGrid.Grid grid { get; set; }


        public void WriteHardGrid()
        {
            // Row 0 is inserted as a header row and gets a column header at column 1. The body
            // rows are appended after it, one per element id across all hardlist values, and are
            // left empty.
            SourceGrid.Cells.ColumnHeader head = new SourceGrid.Cells.ColumnHeader("编号");
            grid.Rows.Insert(0);
            grid[0, 1] = head;
            int rowsCount = 0;
            foreach (ICollection<ElementId> conflictIds in MyCommand.hardlist.Values)
            {
                rowsCount += conflictIds.Count;
            }
            for (int i = 0; i < rowsCount; i++)
            {
                grid.Rows.Insert(grid.RowsCount);
            }
        }

        public void WriteImportHardGrid(string filename)
        {
            FileInfo fileInfo = new FileInfo(filename);
            OfficeOpenXml.ExcelPackage excelPackage = new OfficeOpenXml.ExcelPackage(fileInfo);
            ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets[1];
            int row = worksheet.Dimension.End.Row;
            int column = worksheet.Dimension.End.Column;
            // Sheet row 1 is skipped as a header, and sheet cell (i, j) lands in grid cell (i-1,
            // j-1). So sheet row 2, column 1 becomes grid row 1, column 0. Each row is inserted
            // before it is written, and null cell values become empty strings through
            // Convert.ToString.
            for (int i = 2; i <= row; i++)
            {
                grid.Rows.Insert(i - 1);
                for (int j = 1; j <= column; j++)
                {
                    grid[i - 1, j - 1] = new SourceGrid.Cells.Cell(System.Convert.ToString(worksheet.Cells[i, j].Value));
                }
            }
        }

        public void WriteSoftGrid()
        {
            // Counts one row per entry across every inner list of usefullinklist and appends that
            // many empty rows. No header row is added here.
            int rowsCount = 0;
            for (int i = 0; i < MyCommand.usefullinklist.Count; i++)
            {
                rowsCount += MyCommand.usefullinklist[i].Count;
            }
            for (int i = 0; i < rowsCount; i++)
            {
                grid.Rows.Insert(grid.RowsCount);
            }
        }

        public void WriteImportSoftGrid(string filename)
        {
            FileInfo newFile = new FileInfo(filename);
            OfficeOpenXml.ExcelPackage package = new OfficeOpenXml.ExcelPackage(newFile);
            ExcelWorksheet waiceSheet = package.Workbook.Worksheets[1];
            int rowCount = waiceSheet.Dimension.End.Row;
            int columnCount = waiceSheet.Dimension.End.Column;
            // Unlike the hard import, this inserts no rows. The grid must already hold at least as
            // many rows and columns as the sheet's used range, for example after WriteSoftGrid.
            for (int rowNumber = 2; rowNumber <= rowCount; rowNumber++)
            {
                for (int columnNumber = 1; columnNumber <= columnCount; columnNumber++)
                {
                    grid[rowNumber - 1, columnNumber - 1] = new SourceGrid.Cells.Cell(System.Convert.ToString(waiceSheet.Cells[rowNumber, columnNumber].Value));
                }
            }
        }

        public string GetTypeName(Element elem)
        {
            // Family instances take the name parameter of their type element, walls and floors
            // take the name of their wall or floor type, and any other element uses its own Name.
            bool flag = elem is FamilyInstance;
            string result;
            if (flag)
            {
                FamilyInstance earninstance = elem as FamilyInstance;
                ElementType parameterType = earninstance.Document.GetElement(elem.GetTypeId()) as ElementType;
                Parameter parameter = parameterType.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
                result = parameter.AsString();
            }
            else
            {
                bool flag2 = elem is Wall;
                if (flag2)
                {
                    Wall ew = elem as Wall;
                    result = ew.WallType.Name;
                }
                else
                {
                    bool flag3 = elem is Floor;
                    if (flag3)
                    {
                        Floor ew2 = elem as Floor;
                        result = ew2.FloorType.Name;
                    }
                    else
                    {
                        result = elem.Name;
                    }
                }
            }
            return result;
        }
    }
}
