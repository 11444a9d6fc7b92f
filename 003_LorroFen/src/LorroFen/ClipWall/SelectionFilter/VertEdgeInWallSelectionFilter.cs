using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Selection;

namespace LorroFen.ClipWall.SelectionFilter
{
    /// <summary>
    /// Accepts a rebar edge parallel to the wall line, or a vertical edge of a wall.
    /// </summary>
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
            Element eleHmm = myDoc.GetElement(reference);
            if (eleHmm is Rebar)
            {
                Line hmmEdge = (myDoc.GetElement(reference)
                    .GetGeometryObjectFromReference(reference) as Edge)?.AsCurve() as Line;
                if (hmmEdge == null) return false;
                Curve wallCurve = (myWall.Location as LocationCurve).Curve;
                // The tangent is taken at raw curve parameter 0.1, since normalized is false.
                // Either direction of the edge is accepted.
                if (hmmEdge.Direction.IsParallel(wallCurve.ComputeDerivatives(0.1,false).BasisX)
                    || hmmEdge.Direction.IsParallel(-wallCurve.ComputeDerivatives(0.1,false).BasisX))
                    return true;
                else return false;
            }

            else if(eleHmm is Wall)
            {
                Line hmmEdge = (myDoc.GetElement(reference)
                    .GetGeometryObjectFromReference(reference) as Edge)?.AsCurve() as Line;
                if (hmmEdge == null) return false;
                // Only wall edges parallel to the Z axis are accepted. A wall edge need not belong
                // to the wall passed in.
                if (hmmEdge.Direction.IsParallel(XYZ.BasisZ))
                    return true;
                else return false;
            }
            else return false;
        }
    }
}
