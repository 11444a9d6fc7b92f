/*
 * Selection filter for the point pick in CmdByPoint: it lets through only walls, both when an
 * element is hovered and when a reference on it is chosen.
 */
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;

namespace LorroFen.ClipWall.SelectionFilter
{
    public class PtInWallSelectionFilter:ISelectionFilter
    {
        Document myDoc = null;
        public PtInWallSelectionFilter(Document doc)
        {
            myDoc = doc;
        }
        public bool AllowElement(Element elem)
        {
            return elem is Wall;
        }
        public bool AllowReference(Reference reference, XYZ position)
        {
            Element pickEle = myDoc.GetElement(reference);
            if (pickEle is Wall)
                return true;
            else
                return false;
        }
    }
}
