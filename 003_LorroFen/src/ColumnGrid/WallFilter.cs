/*
 * Selection filter that accepts any Wall element, structural or not, and refuses every other kind
 * of element.
 */
namespace ColumnGrid
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Selection;

    public class WallFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            if (elem is Wall)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// No restriction at the reference level, so the choice rests entirely on AllowElement.
        /// </summary>
        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }
}
