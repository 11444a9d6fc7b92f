/*
 * Selection filter that accepts any wall element and, once an element has passed, any reference on
 * it.
 */
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;

namespace LorroFen.ClipWall.SelectionFilter
{
    public class WallSelectionFilter:ISelectionFilter
    {

        public bool AllowElement(Element elem)
        {
            return elem is Wall;
        }
        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }
}
