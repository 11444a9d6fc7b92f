/*
 * Cuts a floor's top outline with a set of lines and rebuilds the remaining pieces as new floors.
 * Execute finds the upward face and turns its edge loops and the clip lines into integer polygons
 * for the Clipper library. It takes their difference and converts each top-level result contour
 * back into Revit lines at the floor's lowest Z. It then creates one floor per piece on the source
 * floor's level. Subclasses provide GetClipLine, and clipLines and scale must be in place before
 * Execute runs, because both conversions read them.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ClipperLib;
using LorroVel.ClipFloor.SelectionFilter;
using LorroVel.ClipFloor.GetInformation;

namespace LorroVel.ClipFloor.ClipperTool
{
    public abstract class ClipFloorTool
    {
        protected Document mydoc;
        protected Floor floor;

        protected List<Line> clipLines;
        /// <summary>
        /// Multiplier from document units to Clipper's integer coordinates. Its reciprocal is used
        /// on the way back, so both directions must see the same value.
        /// </summary>
        protected double scale;
        /// <summary>
        /// Shift subtracted before scaling and added back after, shared by both conversion
        /// directions.
        /// </summary>
        int offset;

        public abstract List<Line> GetClipLine();

        public ClipFloorTool(Floor f)
        {
            mydoc = f.Document;
            floor = f;
        }

        /// <summary>
        /// Creates elements, so the caller needs an open Revit transaction.
        /// </summary>
        public void Execute()
        {
            Face face = GetFloorFace(floor);
            // With no matching top face the method returns before any geometry work, leaving the
            // document unchanged.
            if (face == null) return;
            List<List<Curve>> boundaryLoops = GetBoundaryLoops(face);
            List<List<IntPoint>> subjects = AddElemToSubjects(boundaryLoops);
            List<List<IntPoint>> clips = AddElemToClips(clipLines);
            Clipper clipper = new Clipper();
            // Both subject loops and clip paths are treated as closed. With even-odd filling, an
            // inner boundary loop of the floor acts as a hole in the subject.
            clipper.AddPaths(subjects, PolyType.ptSubject, true);
            clipper.AddPaths(clips, PolyType.ptClip, true);

            ClipType clipType = ClipType.ctDifference;
            PolyFillType subPolyFillType = PolyFillType.pftEvenOdd;
            PolyFillType clipPolyFillType = PolyFillType.pftEvenOdd;

            // StrictlySimple asks Clipper for contours without touching or self-intersecting edges
            // before they are turned into Revit lines.
            clipper.StrictlySimple = true;

            PolyTree polyTree = new PolyTree();
            List<List<List<IntPoint>>> intPointList = new List<List<List<IntPoint>>>();
            List<List<List<Curve>>> newLoopsList = new List<List<List<Curve>>>();
            clipper.Execute(clipType, polyTree, subPolyFillType, clipPolyFillType);

            // The new boundaries sit at the bottom of the source floor's bounding box.
            double z = floor.get_BoundingBox(null).Min.Z;
            // Only the outer contour of each top-level node is kept, and each becomes its own
            // single-loop piece. Child nodes, which hold holes or nested islands, are not
            // converted.
            foreach (PolyNode node in polyTree.Childs)
            {
                intPointList.Add(new List<List<IntPoint>>() { node.Contour });
            }
            newLoopsList = PolygonToLoops(intPointList, z);

            CreateFloor(mydoc, floor, newLoopsList);
        }

        private Face GetFloorFace(Floor floor)
        {
            Solid s = MySolid.GetSolid(floor);
            double area = floor.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED).AsDouble();
            // The face must point straight up, with normal Z within 0.0001 of 1 at the UV origin.
            // Its area must also be within 0.0001 of the floor's computed area parameter. The
            // first face meeting both tests is returned, otherwise null.
            return s.Faces.Cast<Face>().FirstOrDefault(e => System.Math.Abs(e.ComputeNormal(UV.Zero).Z - 1) < 0.0001 && System.Math.Abs(e.Area - area) < 0.0001);

        }

        private List<List<Curve>> GetBoundaryLoops(Face face)
        {
            List<List<Curve>> result = new List<List<Curve>>();
            foreach (EdgeArray edgeArr in face.EdgeLoops)
            {
                List<Curve> edgeloops = new List<Curve>();
                foreach (Edge edge in edgeArr)
                {
                    Curve curve = edge.AsCurve();
                    edgeloops.Add(curve);
                }
                result.Add(edgeloops);
            }
            return result;
        }

        private List<List<IntPoint>> AddElemToSubjects(List<List<Curve>> curveListList)
        {
            List<List<IntPoint>> ip = new List<List<IntPoint>>();
            List<IntPoint> intPoints;
            foreach (List<Curve> curveList in curveListList)
            {
                intPoints = new List<IntPoint>();
                foreach (Curve c in curveList)
                {

                    // Each edge contributes only its start point, so curved edges become straight
                    // chords between vertices. Because a loop is closed, the start points alone
                    // give every corner.
                    List<XYZ> pList = new List<XYZ>()
                    {
                        c.GetEndPoint(0)
                    };

                    foreach (XYZ p in pList)
                    {
                        IntPoint tempPoint = PointToIntPoint(p);

                        intPoints.Add(tempPoint);

                    }
                }
                ip.Add(intPoints);
            }
            return ip;
        }

        private List<List<IntPoint>> AddElemToClips(List<Line> clipLines)
        {
            List<List<IntPoint>> ip = new List<List<IntPoint>>();
            foreach (Line line in clipLines)
            {
                XYZ p1 = line.GetEndPoint(0);
                XYZ p2 = line.GetEndPoint(1);
                // Each clip line becomes a closed five-point path: start, midpoint and end, then
                // the end and start raised 5 units along Z.
                XYZ p3 = p2 + XYZ.BasisZ * 5;
                XYZ p4 = p1 + XYZ.BasisZ * 5;
                XYZ p5 = p1 + (p2 - p1) / 2;

                List<IntPoint> intPoints = new List<IntPoint>()
                {
                    PointToIntPoint(p1),
                    PointToIntPoint(p5),
                    PointToIntPoint(p2),
                    PointToIntPoint(p3),
                    PointToIntPoint(p4)
                 };

                ip.Add(intPoints);
            }
            return ip;
        }

        private IntPoint PointToIntPoint(XYZ point)
        {
            // Only X and Y are kept. Example with offset 0 and scale 100: X 0.125 gives 12.5,
            // which rounds away from zero to 13, and -0.125 gives -13.
            double offset = this.offset;
            IntPoint intPoint = new IntPoint(System.Math.Round((point.X - offset) * scale, System.MidpointRounding.AwayFromZero),
                System.Math.Round((point.Y - offset) * scale, System.MidpointRounding.AwayFromZero));
            return intPoint;
        }

        public List<List<List<Curve>>> PolygonToLoops(List<List<List<IntPoint>>> pygListList, double z)
        {
            List<List<List<Curve>>> result = new List<List<List<Curve>>>();
            foreach (List<List<IntPoint>> pygList in pygListList)
            {
                List<List<Curve>> newBoundaryLoops = new List<List<Curve>>();
                foreach (List<IntPoint> pyg in pygList)
                {
                    List<Curve> _curve3dList = new List<Curve>();
                    List<XYZ> xyzList = new List<XYZ>();
                    foreach (IntPoint item in pyg)
                    {
                        // Inverts PointToIntPoint by dividing by scale and adding offset, with
                        // every point fixed at height z. Example with scale 100: 13 maps back to
                        // 0.13, so a round trip can shift a point by up to half of 1/scale.
                        XYZ xyz = new XYZ((double)item.X / scale + offset, (double)item.Y / scale + offset, z);
                        xyzList.Add(xyz);
                    }
                    for (int i = 0; i < xyzList.Count; i++)
                    {
                        // Each point links to the next, and the last wraps to the first through
                        // the modulo, so four points give up to four lines. Near-equal neighbours
                        // are skipped because Line.CreateBound rejects lines that are too short.
                        if (xyzList[i].IsAlmostEqualTo(xyzList[(i + 1) % xyzList.Count])) continue;
                        _curve3dList.Add(Line.CreateBound(new XYZ(xyzList[i].X, xyzList[i].Y, z), new XYZ(xyzList[(i + 1) % xyzList.Count].X, xyzList[(i + 1) % xyzList.Count].Y, z)));
                    }
                    newBoundaryLoops.Add(_curve3dList);
                }
                result.Add(newBoundaryLoops);
            }

            return result;
        }

        private List<Floor> CreateFloor(Document doc, Floor clipFloor, List<List<List<Curve>>> newBoundaryLoopsList)
        {
            List<Floor> newFloorList = new List<Floor>();

            // The level comes from the source floor's level parameter, so every new floor sits on
            // the same level.
            Level level = doc.GetElement(clipFloor.get_Parameter(BuiltInParameter.LEVEL_PARAM).AsElementId()) as Level;
            Parameter typeParameter = clipFloor.get_Parameter(BuiltInParameter.STRUCTURAL_FLOOR_CORE_THICKNESS);
            string typeThickness = typeParameter.AsValueString();
            // The thickness display string must be a plain integer, or int.Parse throws a
            // FormatException before any floor is made.
            int typ1 = int.Parse(typeThickness);
            foreach (List<List<Curve>> item in newBoundaryLoopsList)
            {
                // Only the first loop of each piece becomes the floor boundary. The floor type is
                // fetched by a fixed element id chosen from typ, and the final argument creates
                // the floor as structural.
                Floor newFloor;
                // Example: 300 divided by 304.8 is about 0.98, which rounds to 1.
                int typ = System.Math.Abs((int)System.Math.Round((double)typ1 / 304.8));
                if ((double)typ == 0.3)
                {
                    newFloor = doc.Create.NewFloor(ListToArray(item[0]), doc.GetElement(new ElementId(2696208)) as FloorType, level, true);
                }
                else if ((double)typ == 0.1)
                {
                    newFloor = doc.Create.NewFloor(ListToArray(item[0]), doc.GetElement(new ElementId(2601622)) as FloorType, level, true);
                }
                else
                {
                    newFloor = doc.Create.NewFloor(ListToArray(item[0]), doc.GetElement(new ElementId(2603555)) as FloorType, level, true);
                }
                newFloorList.Add(newFloor);
            }
            return newFloorList;
        }

        private CurveArray ListToArray(List<Curve> curveList)
        {
            CurveArray result = new CurveArray();
            // Curves are appended in list order, which keeps the loop's end-to-end connection.
            curveList.ForEach(e => result.Append(e));
            return result;
        }

    }
}
