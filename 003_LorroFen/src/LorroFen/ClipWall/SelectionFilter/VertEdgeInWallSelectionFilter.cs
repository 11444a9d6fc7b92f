/*
 * Selection filter for the edge pick in the distance-based clip commands, tied to one wall given
 * at construction. Elements pass when they are walls or rebars. A reference passes only when it
 * resolves to a straight edge: on a rebar the edge must run along the stored wall's location
 * curve, and on a wall it must be vertical.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Selection;

namespace LorroFen.ClipWall.SelectionFilter
{
    public class VertEdgeInWallSelectionFilter:ISelectionFilter
    {
        Document myDoc;
        Wall myWall;
        public VertEdgeInWallSelectionFilter(Document doc, Wall wall)
        {
            myDoc = doc;
            myWall = wall;
        }
        public bool AllowElement(Element elem)
        {
            return elem is Wall || elem is Rebar;
        }
        public bool AllowReference(Reference reference, XYZ position)
        {
            Element pickedElem = myDoc.GetElement(reference);
            if (pickedElem is Rebar)
            {
                Line edgeLine = (myDoc.GetElement(reference)
                    .GetGeometryObjectFromReference(reference) as Edge)?.AsCurve() as Line;
                if (edgeLine == null) return false;
                Curve wallCurve = (myWall.Location as LocationCurve).Curve;
                // The wall's direction is the first derivative at raw curve parameter 0.1. Both it
                // and its negation are tried, so an edge running either way passes.
                if (edgeLine.Direction.IsParallel(wallCurve.ComputeDerivatives(0.1,false).BasisX)
                    || edgeLine.Direction.IsParallel(-wallCurve.ComputeDerivatives(0.1,false).BasisX))
                    return true;
                else return false;
            }

            else if(pickedElem is Wall)
            {
                Line edgeLine = (myDoc.GetElement(reference)
                    .GetGeometryObjectFromReference(reference) as Edge)?.AsCurve() as Line;
                if (edgeLine == null) return false;
                if (edgeLine.Direction.IsParallel(XYZ.BasisZ))
                    return true;
                else return false;
            }
            else return false;
        }
    }
}
