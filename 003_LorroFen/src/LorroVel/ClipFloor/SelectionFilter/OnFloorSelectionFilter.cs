/*
 * Lets a pick accept only elements in the Floors category, skips any element without a category,
 * and refuses every reference such as a face or edge.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace LorroVel.ClipFloor.SelectionFilter
{
    public class OnFloorSelectionFilter:ISelectionFilter
    {
        private Document mydoc;

        public OnFloorSelectionFilter(Document doc)
        {
            mydoc = doc;
        }

        public bool AllowElement(Element elem)
        {
            if (elem.Category != null && elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Floors)
                return true;
            return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
