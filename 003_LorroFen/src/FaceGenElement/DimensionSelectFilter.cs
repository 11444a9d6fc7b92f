/*
 * Selection filter that lets the user pick only floors and walls, and accepts any reference on
 * them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace FaceGenElement
{
    class DimensionSelectFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            return elem is Floor || elem is Wall;
        }
        //选择的图元表面都可以
        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }

    }
}
