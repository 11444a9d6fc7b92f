/*
 * Selection filter that lets the user pick only walls whose Structural flag is set, and accepts
 * any reference on them.
 */
namespace ColumnGrid
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Selection;
    public class StructWallFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            if (elem is Wall)
            {
                Wall wall = elem as Wall;
                // A wall with Structural false is refused even though it is a Wall.
                return wall.Structural;
            }
            else
            {
                return false;
            }
        }
        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }
}
