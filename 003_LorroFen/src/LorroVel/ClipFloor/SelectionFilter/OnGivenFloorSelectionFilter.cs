/*
 * Lets a pick accept elements, other than one given floor, whose solid's first face points upward,
 * meaning its normal at the UV origin has Z above 0.9999. Elements without a positive-volume solid
 * are refused, as are all references.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using LorroVel.ClipFloor.GetInformation;

namespace LorroVel.ClipFloor.SelectionFilter
{
    public class OnGivenFloorSelectionFilter : ISelectionFilter
    {
        private Document mydoc;
        private Autodesk.Revit.DB.Floor floor;

        public OnGivenFloorSelectionFilter(Autodesk.Revit.DB.Floor f)
        {
            mydoc = f.Document;
            floor = f;
        }

        public bool AllowElement(Element elem)
        {
            if (elem.Id == floor.Id) return false;
            Solid solid = MySolid.GetSolid(elem);
            if (solid == null) return false;
            // Only the first face of the solid is tested, so the result depends on the face order
            // the solid returns.
            Face face = solid.Faces.get_Item(0);
            if (face.ComputeNormal(UV.Zero).Z > 0.9999) return true;
            else return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        { return false; }

    }
}
