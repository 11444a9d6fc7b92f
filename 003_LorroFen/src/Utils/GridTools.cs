/*
 * Works with grids in a Revit document. It splits grid names into a text prefix and a trailing
 * number, walks grids with consecutive names, finds each grid's intersections with other grids,
 * orders them by distance along the grid curve, and builds line or arc pieces between them,
 * optionally offset to one side, for placing elements along grids. The document-wide path runs
 * GetIntersectingGrids, then GetSortedIntersectingPoints, then FindCloseAndFarIntersections, and
 * ends in CalculateGridSegments. The selection path runs GetSortedIntersectingPointsSelection and
 * FindFarIntersections into CalculateGridSegmentsWindow. Every sorted point list fills
 * distanceToStart through GetDistancetoCurveStart before List.Sort orders it by PointOnGrid's own
 * comparison. The name, type and bubble-suffix lookups stand apart and share no state.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Transform = Autodesk.Revit.DB.Transform;

namespace Utils
{
    /// <summary>
    /// Holds only static helpers, except OffsetPointAlongLine, which needs an instance. The class
    /// has no fields, so calls share nothing between them.
    /// </summary>
    class GridTools
    {
        /// <summary>
        /// Scans backwards from the last character, growing the digit tail by one character per
        /// pass until it meets a non-digit. That character and everything before it become prefix,
        /// and the digits become surfix. Example 'A12': the tails '2' and '12' start with digits
        /// and 'A12' starts with 'A', so prefix is 'A', surfix is 12 and the result is true. 'AB'
        /// stops at once: prefix is 'AB', surfix is -1 and the result is false. An all-digit name
        /// such as '12' is parsed whole, leaves prefix null and returns true. An empty name throws
        /// from Substring.
        /// </summary>
        public static bool HasNumberSufix(string gridName, out string prefix, out int surfix)
        {
            bool res = false;
            bool bHasSufix = false;
            int len = 0;
            prefix = null;
            surfix = -1;
            while (!bHasSufix)
            {
                // Only the first character of the growing tail is tested, which is the one new
                // character added in this pass.
                string num = gridName.Substring(gridName.Length - len - 1, len + 1);
                char[] chars = num.ToCharArray();
                char char0 = chars[0];
                if (char.IsNumber(char0)) //如果是数字
                {
                    bHasSufix = false;
                    len++;
                    // The whole name is digits, so nothing is left for a prefix and the entire
                    // string is parsed.
                    if (len >= gridName.Length)
                    {
                        bHasSufix = true;
                        surfix = int.Parse(gridName);
                        break;
                    }
                    continue;
                }
                else
                {
                    prefix = gridName.Substring(0, gridName.Length - len);
                    // len is 0 when the last character is not a digit, which means there is no
                    // numeric tail at all.
                    if (len > 0)
                    {
                        // A digit tail too long for an int makes int.Parse throw
                        // OverflowException.
                        surfix = int.Parse(gridName.Substring(gridName.Length - len, len));
                    }
                    else
                    {
                        surfix = -1;
                    }
                    bHasSufix = true;
                    break;
                }
            }
            // A tail of '0' gives surfix 0 and still counts as a number suffix; only the -1 marker
            // means there is none.
            if (surfix >= 0)
            {
                res = true;
            }
            else
            {
                res = false;
            }
            return res;
        }

        /// <summary>
        /// Probes prefix+gridNumber, prefix+(gridNumber+1) and so on, with one document query each,
        /// collecting grids until the first name that has no grid. That missing name is returned as
        /// topName. Example: prefix 'A', gridNumber 3, with A3 and A4 present but not A5, returns
        /// [A3, A4] and topName 'A5'. If the starting name is missing, the list is empty and
        /// topName is that name.
        /// </summary>
        public static List<Grid> RetrieveGreaterGrid(Document doc, string prefix, int gridNumber, out string topName)
        {
            List<Grid> res = new List<Grid>();
            topName = null;
            bool bReachTop = false;
            Grid grid = null;
            int iterator = 0;
            while (!bReachTop)
            {
                string gridName = prefix + (gridNumber + iterator).ToString();
                if (HasThisGrid(doc, gridName, out grid))
                {
                    res.Add(grid);
                    iterator++;
                }
                else //最大一根轴网
                {
                    topName = gridName;
                    bReachTop = true;
                    break;
                }
            }
            return res;
        }

        /// <summary>
        /// Same walk as the numeric overload, but it advances the last character's code instead of
        /// a number. For 'B' (66) it tries names ending in 'B', 'C', 'D' and so on, and stops at
        /// the first missing one, which becomes topName. The starting name itself is the first
        /// probe, so a missing start yields an empty list.
        /// </summary>
        public static List<Grid> RetrieveGreaterGrid(Document doc, string gridName, out string topName)
        {
            List<Grid> res = new List<Grid>();
            topName = null;
            bool bReachTop = false;
            Grid grid = null;
            char[] chars = gridName.ToCharArray(gridName.Length - 1, 1);
            char char0 = chars[0];
            int iterator = 0;
            while (!bReachTop)
            {
                int asii = char0;
                // The character code plus iterator is turned into one byte and decoded as UTF-8.
                // byte.Parse throws OverflowException once the sum passes 255. A single byte above
                // 127 decodes to the replacement character U+FFFD rather than to that code.
                string currentStr = System.Text.Encoding.UTF8.GetString(new byte[1] { byte.Parse((asii + iterator).ToString()) });
                string prefix = gridName.Substring(0, gridName.Length - 1);
                string currentName = prefix + currentStr;
                if (HasThisGrid(doc, currentName, out grid))
                {
                    res.Add(grid);
                }
                else
                {
                    topName = currentName;
                    break;
                }
                iterator++;
            }
            return res;
        }

        /// <summary>
        /// Returns true when any element in the document has a DATUM_TEXT value equal to gridName.
        /// The comparison is case-insensitive because the last FilterStringRule argument is false,
        /// so 'a1' matches a grid named 'A1'. The out grid is the first match, cast with as.
        /// </summary>
        public static bool HasThisGrid(Document doc, string gridName, out Grid grid)
        {
            bool res = true;
            grid = null;
            ParameterValueProvider provider = new ParameterValueProvider(new ElementId(BuiltInParameter.DATUM_TEXT));
            FilterStringRuleEvaluator evaluator = new FilterStringEquals();
            FilterStringRule rule = new FilterStringRule(provider, evaluator, gridName, false);
            ElementParameterFilter filter = new ElementParameterFilter(rule);
            FilteredElementCollector collecor = new FilteredElementCollector(doc).WherePasses(filter);
            // ToElements builds the full list of matches only to count them.
            if (collecor.ToElements().Count < 1)
            {
                res = false;
            }
            else
            {
                res = true;
                grid = collecor.FirstElement() as Grid;
            }
            return res;
        }

        /// <summary>
        /// Locates where the clicked point falls among the grid's sorted intersections. It projects
        /// pt onto the grid curve and gives a marker PointOnGrid the projected distance but the
        /// original pt. The marker goes in with grid null, the list is re-sorted, and the marker's
        /// neighbours are taken. The result is [before, after, first, last, marker]. Before or
        /// after is null when the click lies outside the outermost intersections, which also sets
        /// axisExtend. Returns null when the grid meets fewer than two other grids.
        /// </summary>
        public static List<PointOnGrid> FindCloseAndFarIntersections(Document doc, Grid grid, XYZ pt, ref bool axisExtend)
        {
            // Reset first so a caller's earlier value never survives an early null return.
            axisExtend = false;
            List<PointOnGrid> intersections = GetSortedIntersectingPoints(doc, grid);
            if (intersections == null)
            {
                return null;
            }
            if (intersections.Count < 1)
            {
                return null;
            }
            // Captured before the marker is inserted, so the outermost entries are always real
            // intersections.
            PointOnGrid farP1 = intersections[0];
            PointOnGrid farP2 = intersections[intersections.Count - 1];
            Curve curveX = grid.Curve;
            // Project finds the nearest point on the bounded curve, so a click past an end maps to
            // that end.
            IntersectionResult projResult = curveX.Project(pt);
            XYZ gridP = projResult.XYZPoint;
            PointOnGrid selectP = new PointOnGrid();
            selectP.distanceToStart = GetDistancetoCurveStart(grid.Curve, gridP);
            selectP.grid = null;
            selectP.pt = pt;
            // The marker is the only entry with a null grid, which is how the loop below finds it
            // after sorting.
            intersections.Add(selectP);
            intersections.Sort();
            PointOnGrid p1 = null;
            PointOnGrid p2 = null;
            int iter = 0;
            foreach (PointOnGrid p in intersections)
            {
                if (p.grid == null)
                {
                    // The marker sorted first: the click is before the first intersection, so
                    // there is no lower neighbour.
                    if (iter == 0)
                    {
                        p1 = null;
                        p2 = intersections[iter + 1];
                        axisExtend = true;
                        break;
                    }
                    else if (iter == intersections.Count - 1)
                    {
                        p1 = intersections[iter - 1];
                        p2 = null;
                        axisExtend = true;
                        break;
                    }
                    else
                    {
                        // Example: intersections at distances 2, 5 and 9 and a click projecting to
                        // 6 sort as 2, 5, 6, 9, so the neighbours are the points at 5 and 9.
                        p1 = intersections[iter - 1];
                        p2 = intersections[iter + 1];
                        axisExtend = false;
                        break;
                    }
                }
                iter++;
            }

            List<PointOnGrid> resultList = new List<PointOnGrid>();
            resultList.Add(p1);
            resultList.Add(p2);
            resultList.Add(farP1);
            resultList.Add(farP2);
            // grid is set only after the search, because a non-null grid would have hidden the
            // marker from it. Callers read the grid at index 4 to learn the curve type.
            selectP.grid = grid;
            resultList.Add(selectP);
            return resultList;

        }

        /// <summary>
        /// Reduces the selection-based intersection list to its first and last sorted entries.
        /// Returns null when fewer than two intersection points exist, so callers get either null
        /// or exactly two points.
        /// </summary>
        public static List<PointOnGrid> FindFarIntersections(IList<Grid> grids, Grid grid)
        {
            List<PointOnGrid> intersections = GetSortedIntersectingPointsSelection(grids, grid);
            if (intersections.Count < 2)
            {
                return null;
            }
            else
            {
                PointOnGrid farP1 = intersections[0];
                PointOnGrid farP2 = intersections[intersections.Count - 1];
                return new List<PointOnGrid>() { farP1, farP2 };
            }
        }

        /// <summary>
        /// Collects every intersection point of grid with the other grids in the document, tags
        /// each with the crossing grid and its distance from the curve start, then sorts them.
        /// Returns null when zero or one grid crosses. The test counts grids, not points, so a
        /// single arc grid crossing a line twice still returns null.
        /// </summary>
        public static List<PointOnGrid> GetSortedIntersectingPoints(Document doc, Grid grid)
        {
            List<Grid> interSectingGrids = GetIntersectingGrids(doc, grid, true);
            Curve gridCurve = grid.Curve;
            List<PointOnGrid> intersectionPoints = new List<PointOnGrid>();
            if (interSectingGrids.Count == 0)
            {
                return null;
            }
            else if (interSectingGrids.Count == 1)
            {
                return null;
            }
            else
            {
                foreach (Grid GridSub in interSectingGrids)
                {
                    Curve lineSub = GridSub.Curve;
                    // intersectArray stays null when the curves do not meet, so only real
                    // crossings are added.
                    gridCurve.Intersect(lineSub, out IntersectionResultArray intersectArray);
                    if (intersectArray != null)
                    {
                        foreach (IntersectionResult intersectResult in intersectArray)
                        {
                            PointOnGrid ptOnGrid = new PointOnGrid();
                            ptOnGrid.pt = intersectResult.XYZPoint;
                            ptOnGrid.grid = GridSub;
                            ptOnGrid.distanceToStart = GetDistancetoCurveStart(gridCurve, intersectResult.XYZPoint);
                            intersectionPoints.Add(ptOnGrid);
                        }

                    }
                }
                intersectionPoints.Sort();
                return intersectionPoints;
            }
        }

        /// <summary>
        /// Selection version of GetSortedIntersectingPoints. It skips grid by Id and intersects it
        /// with every other list entry without filtering them first. It returns an empty list,
        /// never null, when nothing crosses.
        /// </summary>
        public static List<PointOnGrid> GetSortedIntersectingPointsSelection(IList<Grid> grids, Grid grid)
        {
            IList<Grid> interSectingGrids = grids;
            Curve gridCurve = grid.Curve;
            List<PointOnGrid> intersectionPoints = new List<PointOnGrid>();
            foreach (Grid GridSub in interSectingGrids)
            {
                if (GridSub.Id.IntegerValue != grid.Id.IntegerValue)
                {
                    Curve lineSub = GridSub.Curve;
                    gridCurve.Intersect(lineSub, out IntersectionResultArray intersectArray);
                    if (intersectArray != null)
                    {
                        foreach (IntersectionResult intersectResult in intersectArray)
                        {
                            PointOnGrid ptOnGrid = new PointOnGrid();
                            ptOnGrid.pt = intersectResult.XYZPoint;
                            ptOnGrid.grid = GridSub;
                            ptOnGrid.distanceToStart = GetDistancetoCurveStart(gridCurve, intersectResult.XYZPoint);
                            intersectionPoints.Add(ptOnGrid);
                        }
                    }
                }
            }
            intersectionPoints.Sort();
            return intersectionPoints;
        }

        /// <summary>
        /// Tests each unordered pair once, since j starts after i, so n grids mean n(n-1)/2 curve
        /// tests. For a crossing pair only the first intersection point is kept, together with the
        /// two grids. Every element must be a Grid; any other element becomes null through the as
        /// cast and fails on Curve.
        /// </summary>
        public static List<GridNetPoint> GetIntersectingPointsofNetGrid(IList<Element> grids)
        {
            List<GridNetPoint> intersectingPoints = new List<GridNetPoint>();
            Grid gridX = null;
            Grid gridY = null;
            GridNetPoint netPoint = null;
            for (int i = 0; i < grids.Count; i++)
            {
                gridX = grids[i] as Grid;
                for (int j = i + 1; j < grids.Count; j++)
                {
                    gridY = grids[j] as Grid;
                    SetComparisonResult compResult = gridX.Curve.Intersect(gridY.Curve, out IntersectionResultArray intersectPts);
                    if (compResult == SetComparisonResult.Overlap)
                    {
                        netPoint = new GridNetPoint();
                        netPoint.pt = intersectPts[0].XYZPoint;
                        netPoint.GridX = gridX;
                        netPoint.GridY = gridY;
                        intersectingPoints.Add(netPoint);
                    }
                }
            }
            return intersectingPoints;
        }

        /// <summary>
        /// Gives a distance used to order points along the curve. Lines use the straight distance
        /// from endpoint 0, and so do arcs shorter than Radius × Constant.Pi(). A full circle
        /// (length within 0.001 of 2πr) uses the angle from the +X axis, turned into an arc length
        /// measured counterclockwise. Other arcs go to GeoTools. A curve that is neither a Line nor
        /// an Arc fails at arc.Length, since the as cast gives null.
        /// </summary>
        public static double GetDistancetoCurveStart(Curve curve1, XYZ point)
        {
            bool bIsLine = true;
            if (curve1 is Line)
            {
                bIsLine = true;
            }
            else
            {
                bIsLine = false;
            }
            double distance = 0;
            if (bIsLine)
            {
                distance = point.DistanceTo(VerTools.GetCurveEndPoint(curve1, 0));
            }
            else
            {
                Arc arc = curve1 as Arc;
                if (arc.Length < arc.Radius * Constant.Pi())
                {
                    distance = point.DistanceTo(VerTools.GetCurveEndPoint(curve1, 0));
                }
                else if (Math.Abs(arc.Length - 2.0 * Math.PI * arc.Radius) < 0.001)
                {
                    XYZ v = point - arc.Center;
                    // AngleTo returns only 0 to π, so the sign of v.Y tells the upper half from
                    // the lower. Example: radius 2 and a point straight below the center give
                    // angle π/2 with Y negative, so the distance is (2π − π/2)·2 = 3π.
                    double angle = v.AngleTo(XYZ.BasisX);
                    if (v.Y > 0)
                    {
                        distance = angle * arc.Radius;
                    }
                    else
                    {
                        distance = (2 * Math.PI - angle) * arc.Radius;
                    }

                }
                else
                {
                    distance = GeoTools.GetDistanceToMoreThanHalfArcStart(arc, point);
                }
            }
            return distance;
        }

        /// <summary>
        /// Returns every other grid in the document whose curve crosses grid's curve. Intersect
        /// reports a crossing as Overlap, and every other result is skipped.
        /// </summary>
        public static List<Grid> GetIntersectingGrids(Document doc, Grid grid, bool IsLine)
        {
            List<Grid> intersectingGridsTopush = new List<Grid>();
            List<ElementId> gridIdGrid = new List<ElementId>();
            gridIdGrid.Add(grid.Id);
            FilteredElementCollector gridCollector = new FilteredElementCollector(doc);
            gridCollector.OfClass(typeof(Grid));
            // Excluding the grid's own Id keeps it from matching itself.
            gridCollector.Excluding(gridIdGrid);
            Curve gridCurveX = grid.Curve;
            foreach (Grid gridX in gridCollector)
            {
                Curve gridCurveY = gridX.Curve;
                SetComparisonResult compResult = gridCurveX.Intersect(gridCurveY);
                SetComparisonResult res = compResult;
                switch (res)
                {
                    case SetComparisonResult.Overlap:
                        intersectingGridsTopush.Add(gridX);
                        break;
                    default:
                        break;
                }
            }
            return intersectingGridsTopush;
        }

        /// <summary>
        /// Same crossing test as GetIntersectingGrids, but over a given list, skipping grid by
        /// comparing Ids.
        /// </summary>
        public static List<Grid> GetIntersectingGridsInSelection(IList<Grid> grids, Grid grid, bool IsLine)
        {
            List<Grid> intersectingGridsTopush = new List<Grid>();
            List<ElementId> gridIdGrid = new List<ElementId>();
            gridIdGrid.Add(grid.Id);
            Curve gridCurveX = grid.Curve;
            foreach (Grid gridX in grids)
            {
                if (grid.Id.IntegerValue != gridX.Id.IntegerValue)
                {
                    Curve gridCurveY = gridX.Curve;
                    SetComparisonResult compResult = gridCurveX.Intersect(gridCurveY);
                    SetComparisonResult res = compResult;
                    switch (res)
                    {
                        case SetComparisonResult.Overlap:
                            intersectingGridsTopush.Add(gridX);
                            break;
                        default:
                            break;
                    }
                }
            }
            return intersectingGridsTopush;
        }

        /// <summary>
        /// 计算当前空间段的位置
        /// </summary>
        /// <param name="insertGridMode">放置轴网的模式，当前空间段，全轴线，全自动</param>
        /// <param name="grid">点击鼠标的轴线</param>
        /// <param name="pt">点击鼠标的点</param>
        public static List<Curve> CalculateGridSegments(CurveDriveInsertMode insertGridMode, Document doc, Grid grid, XYZ pt, double elementOffset)
        {
            XYZ closerPt = null;
            XYZ fatPt = null;
            double offset = 0;
            List<Curve> curvestopush = new List<Curve>();
            if (insertGridMode != CurveDriveInsertMode.ByDividedSegments)
            {
                bool axisExtend = false;
                List<PointOnGrid> intersectionPoints = FindCloseAndFarIntersections(doc, grid, pt, ref axisExtend);
                if (intersectionPoints == null)
                {
                    return curvestopush;
                }
                // axisExtend means one neighbour is null, so no bounded piece exists around the
                // click.
                if (axisExtend || intersectionPoints.Count < 4)
                {
                    System.Windows.Forms.MessageBox.Show("所选中的点不在两个相交轴线段之间，无法创建构件");
                    return curvestopush;
                }
                Line leftTransformLine = null;
                if (intersectionPoints[4].grid.Curve is Line)
                {

                    // fatPt is the end nearer the click and closerPt is the other end. Any mode
                    // other than these two leaves both null.
                    if (insertGridMode == CurveDriveInsertMode.ByCurrentSegment)
                    {
                        if (pt.DistanceTo(intersectionPoints[0].pt) < pt.DistanceTo(intersectionPoints[1].pt))
                        {
                            fatPt = intersectionPoints[0].pt;
                            closerPt = intersectionPoints[1].pt;
                        }
                        else
                        {
                            fatPt = intersectionPoints[1].pt;
                            closerPt = intersectionPoints[0].pt;
                        }
                    }
                    else if (insertGridMode == CurveDriveInsertMode.ByExtireCurve)
                    {
                        if (pt.DistanceTo(intersectionPoints[2].pt) < pt.DistanceTo(intersectionPoints[3].pt))
                        {
                            fatPt = intersectionPoints[2].pt;
                            closerPt = intersectionPoints[3].pt;
                        }
                        else
                        {
                            fatPt = intersectionPoints[3].pt;
                            closerPt = intersectionPoints[2].pt;
                        }
                    }
                    // Pieces of 0.03 or less are skipped.
                    if (fatPt.DistanceTo(closerPt) > 0.03)
                    {
                        XYZ vector = fatPt - closerPt;
                        offset = Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y);
                        XYZ verticalVecorNormal = new XYZ(-1 * vector.Y / offset, vector.X / offset, 0);
                        XYZ ptNew1 = closerPt + verticalVecorNormal * elementOffset;
                        XYZ ptNew2 = fatPt + verticalVecorNormal * elementOffset;
                        leftTransformLine = VerTools.CreateLineBound(doc.Application.Create, ptNew1, ptNew2);
                        curvestopush.Add(leftTransformLine);
                    }
                }
                else if (intersectionPoints[4].grid.Curve is Arc)
                {
                    // As in the line case, postpoint is the end nearer the click and partpoint is
                    // the other. Other modes leave both null.
                    PointOnGrid partpoint = null;
                    PointOnGrid postpoint = null;
                    if (insertGridMode == CurveDriveInsertMode.ByCurrentSegment)
                    {
                        if (pt.DistanceTo(intersectionPoints[0].pt) < pt.DistanceTo(intersectionPoints[1].pt))
                        {
                            postpoint = intersectionPoints[0];
                            partpoint = intersectionPoints[1];
                        }
                        else
                        {
                            postpoint = intersectionPoints[1];
                            partpoint = intersectionPoints[0];
                        }
                    }
                    else if (insertGridMode == CurveDriveInsertMode.ByExtireCurve)
                    {
                        if (pt.DistanceTo(intersectionPoints[2].pt) < pt.DistanceTo(intersectionPoints[3].pt))
                        {
                            postpoint = intersectionPoints[2];
                            partpoint = intersectionPoints[3];
                        }
                        else
                        {
                            postpoint = intersectionPoints[3];
                            partpoint = intersectionPoints[2];
                        }
                    }
                    closerPt = partpoint.pt; fatPt = postpoint.pt;
                    // The click is lifted to the arc center's height, so the plan vector and the
                    // ray below lie in the arc's plane.
                    XYZ tempClick = new XYZ(pt.X, pt.Y, (intersectionPoints[4].grid.Curve as Arc).Center.Z);
                    XYZ vector = fatPt - tempClick;
                    offset = Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y);
                    XYZ verticalVecorNormal = new XYZ(-1 * vector.Y / offset, vector.X / offset, 0);
                    Arc oldArc = intersectionPoints[4].grid.Curve as Arc;
                    XYZ vector2 = fatPt - oldArc.Center;
                    double offsetArcRadius = 0;
                    // If the left normal of click-to-fatPt points within Constant.Pi() × 0.5 of
                    // the outward radius at fatPt, the offset arc grows by elementOffset;
                    // otherwise it shrinks. So, as with lines, the click's position picks the
                    // side.
                    if (verticalVecorNormal.AngleTo(vector2) < Constant.Pi() * 0.5)
                    {
                        offsetArcRadius = 1 * elementOffset + oldArc.Radius;
                    }
                    else
                    {
                        offsetArcRadius = oldArc.Radius - 1 * elementOffset;
                    }
                    Plane offsetArcplane = doc.Application.Create.NewPlane(new XYZ(0, 0, 1), oldArc.Center);
                    // A full circle at the new radius is intersected with the neighbouring grids,
                    // so endpoints are found wherever those grids cross it.
                    Arc offsetArc = VerTools.CreateArc(doc.Application.Create, offsetArcplane, offsetArcRadius, 0, 2 * Math.PI);
                    XYZ parPtemp = null;
                    // Each neighbouring grid may cross the circle twice; the crossing nearer its
                    // original intersection is kept.
                    GetArcLineIntersectPt(offsetArc, partpoint.grid.Curve, closerPt, out parPtemp);
                    XYZ postPtemp = null;
                    GetArcLineIntersectPt(offsetArc, postpoint.grid.Curve, fatPt, out postPtemp);
                    // A ray from the center through the click, extended twenty times its length,
                    // meets the circle once. That gives the middle point for the three-point arc;
                    // basePt matters only if two crossings come back.
                    Line centerLine = VerTools.CreateLineBound(doc.Application.Create, oldArc.Center, tempClick + 20 * (tempClick - oldArc.Center));
                    XYZ centerPt = null;
                    XYZ basePt = new XYZ(0, 0, 0);
                    GetArcLineIntersectPt(offsetArc, centerLine, basePt, out centerPt);
                    if (parPtemp != null && postPtemp != null && centerPt != null)
                    {
                        // Arcs whose endpoints lie within 0.02 total of the middle point are
                        // skipped.
                        if (parPtemp.DistanceTo(centerPt) + postPtemp.DistanceTo(centerPt) > 0.02)
                        {
                            Arc newArc = VerTools.CreateArc(doc.Application.Create, parPtemp, postPtemp, centerPt);
                            curvestopush.Add(newArc);
                        }
                    }
                }
            }
            else if (insertGridMode == CurveDriveInsertMode.ByDividedSegments)
            {
                // null here means fewer than two grids cross, so nothing is built.
                List<PointOnGrid> intersectionPoints = GetSortedIntersectingPoints(doc, grid);
                if (intersectionPoints == null)
                {
                    return curvestopush;
                }
                List<PointOnGrid> intersectionPointsTemp = new List<PointOnGrid>();
                PointOnGrid endPt = null;
                PointOnGrid startPt = null;
                // Orders the points so the list runs from the outermost intersection far from the
                // click to the one near it. fatPt is always the end nearer the click and closerPt
                // the far end. Example: sorted distances 0, 4, 9 with the click near 0 make the
                // list 9, 4, 0, with fatPt at 0 and closerPt at 9.
                if (pt.DistanceTo(intersectionPoints[0].pt) < pt.DistanceTo(intersectionPoints[intersectionPoints.Count - 1].pt))
                {
                    for (int i = intersectionPoints.Count - 1; i >= 0; i--)
                    {
                        intersectionPointsTemp.Add(intersectionPoints[i]);
                    }
                    endPt = intersectionPoints[intersectionPoints.Count - 1];
                    startPt = intersectionPoints[0];
                }
                else
                {
                    for (int i = 0; i < intersectionPoints.Count; i++)
                    {
                        intersectionPointsTemp.Add(intersectionPoints[i]);
                    }
                    endPt = intersectionPoints[0];
                    startPt = intersectionPoints[intersectionPoints.Count - 1];
                }
                fatPt = startPt.pt;
                closerPt = endPt.pt;
                if (grid.Curve is Line)
                {
                    // One normal, taken from the overall far-to-near direction, is used for every
                    // piece, so all pieces shift to the same side.
                    XYZ vector = fatPt - closerPt;
                    offset = Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y);
                    XYZ verticalVecorNormal = new XYZ(-1 * vector.Y / offset, vector.X / offset, 0);
                    // n points give at most n − 1 lines; pieces of 0.03 or less are dropped.
                    for (int i = 0; i < intersectionPointsTemp.Count - 1; i++)
                    {
                        XYZ ptNew1 = intersectionPointsTemp[i].pt + verticalVecorNormal * elementOffset;
                        XYZ ptNew2 = intersectionPointsTemp[i + 1].pt + verticalVecorNormal * elementOffset;
                        if (ptNew1.DistanceTo(ptNew2) > 0.03)
                        {
                            Line gridLine = VerTools.CreateLineBound(doc.Application.Create, ptNew1, ptNew2);
                            curvestopush.Add(gridLine);
                        }
                    }
                }
                else if (grid.Curve is Arc)
                {
                    // Here the click's Z is set to 0 rather than to the arc center's height.
                    XYZ tempClick = new XYZ(pt.X, pt.Y, 0);
                    XYZ vector = fatPt - tempClick;
                    offset = Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y);
                    XYZ verticalVecorNormal = new XYZ(-1 * vector.Y / offset, vector.X / offset, 0);
                    Arc oldArc = grid.Curve as Arc;
                    XYZ vector2 = fatPt - oldArc.Center;
                    double offsetArcRadius = 0;
                    // The radius side is chosen as in the single-segment arc case, once for all
                    // pieces.
                    if (verticalVecorNormal.AngleTo(vector2) < Constant.Pi() * 0.5)
                    {
                        offsetArcRadius = 1 * elementOffset + oldArc.Radius;
                    }
                    else
                    {
                        offsetArcRadius = oldArc.Radius - 1 * elementOffset;
                    }
                    Plane offsetArcplane = doc.Application.Create.NewPlane(new XYZ(0, 0, 1), oldArc.Center);
                    Arc offsetArc = VerTools.CreateArc(doc.Application.Create, offsetArcplane, offsetArcRadius, 0, 2 * Math.PI);
                    XYZ parPtemp = null;
                    XYZ postPtemp = null;
                    XYZ middlePt = null;
                    XYZ centerPt = null;
                    Line centerLine = null;
                    Arc newArc = null;
                    for (int i = 0; i < intersectionPointsTemp.Count - 1; i++)
                    {
                        // Each piece's ends are where the offset circle crosses the grids at its
                        // two intersections, taking the crossing nearest the original point. A
                        // piece is skipped when either end is missing.
                        GetArcLineIntersectPt(offsetArc, intersectionPointsTemp[i].grid.Curve, intersectionPointsTemp[i].pt, out parPtemp);
                        GetArcLineIntersectPt(offsetArc, intersectionPointsTemp[i + 1].grid.Curve, intersectionPointsTemp[i + 1].pt, out postPtemp);
                        if (parPtemp != null && postPtemp != null)
                        {
                            // The chord midpoint, pushed out along the ray from the center
                            // (extended thirty times), gives the point on the circle between the
                            // ends for the three-point arc.
                            middlePt = 0.5 * (parPtemp + postPtemp);
                            centerLine = VerTools.CreateLineBound(doc.Application.Create, offsetArc.Center, middlePt + 30 * (middlePt - offsetArc.Center));
                            GetArcLineIntersectPt(offsetArc, centerLine, middlePt, out centerPt);
                            if (parPtemp.DistanceTo(middlePt) + postPtemp.DistanceTo(middlePt) > 0.02)
                            {
                                newArc = VerTools.CreateArc(doc.Application.Create, parPtemp, postPtemp, centerPt);
                                curvestopush.Add(newArc);
                            }
                        }
                    }
                }
            }
            return curvestopush;
        }

        /// <summary>
        /// Moves pt by offset along the line, in the direction from the endpoint nearer basePoint
        /// toward the other endpoint. Example: a line from (0,0,0) to (10,0,0), basePoint at
        /// (1,0,0), pt (5,0,0) and offset 2 give dir (1,0,0) and the result (7,0,0). A negative
        /// offset moves toward basePoint's end.
        /// </summary>
        public XYZ OffsetPointAlongLine(Line line, XYZ basePoint, XYZ pt, double offset)
        {
            XYZ resXYZ = null;
            var endPt = VerTools.GetCurveEndPoint(line, 0);
            var endPt1 = VerTools.GetCurveEndPoint(line, 1);
            XYZ dir;
            if (endPt.DistanceTo(basePoint) < endPt1.DistanceTo(basePoint))
            {
                dir = (endPt1 - endPt).Normalize();
            }
            else
            {
                dir = (endPt - endPt1).Normalize();
            }

            resXYZ = pt + dir * offset;
            return resXYZ;
        }

        /// <summary>
        /// Builds curves from a set of selected grids, intersecting each grid only with the others
        /// in the set and applying no offset. ByExtireNet gives one curve per grid between its
        /// outermost crossings, and ByDividedNet cuts each grid at every crossing. Grids with fewer
        /// than two crossings add nothing, and any other mode returns an empty list.
        /// </summary>
        public static List<Curve> CalculateGridSegmentsWindow(CurveDriveInsertMode insertGridMode, Document doc, IList<Grid> grids)
        {
            XYZ closerPt = null;
            XYZ fatPt = null;
            List<Curve> curvestopush = new List<Curve>();
            Grid grid = null;
            if (insertGridMode == CurveDriveInsertMode.ByExtireNet)
            {
                for (int i = 0; i < grids.Count; i++)
                {
                    grid = grids[i];
                    List<PointOnGrid> intersectionPoints = FindFarIntersections(grids, grid);
                    if (intersectionPoints != null)
                    {
                        Line onlyLine = null;
                        if (grid.Curve is Line)
                        {
                            // A line whose outermost crossings share X within 0.001 is treated as
                            // vertical and drawn from lower Y to higher Y. Any other line is drawn
                            // from its last sorted crossing back to its first.
                            if (Math.Abs(intersectionPoints[0].pt.X - intersectionPoints[1].pt.X) < 0.001)
                            {
                                if (intersectionPoints[0].pt.Y < intersectionPoints[1].pt.Y)
                                {
                                    fatPt = intersectionPoints[0].pt;
                                    closerPt = intersectionPoints[1].pt;
                                }
                                else
                                {
                                    fatPt = intersectionPoints[1].pt;
                                    closerPt = intersectionPoints[0].pt;
                                }
                            }
                            else
                            {
                                fatPt = intersectionPoints[1].pt;
                                closerPt = intersectionPoints[0].pt;
                            }
                            if (fatPt.DistanceTo(closerPt) > 0.03)
                            {
                                onlyLine = VerTools.CreateLineBound(doc.Application.Create, fatPt, closerPt);
                                curvestopush.Add(onlyLine);
                            }

                        }
                        else if (grid.Curve is Arc)
                        {
                            PointOnGrid partpoint = intersectionPoints[0];
                            PointOnGrid postpoint = intersectionPoints[1];
                            closerPt = partpoint.pt; fatPt = postpoint.pt;
                            XYZ middlePt = 0.5 * (closerPt + fatPt);
                            Arc oldArc = grid.Curve as Arc;
                            // The ray from the center through the chord midpoint, extended twenty
                            // times, meets the grid's own arc to give the third point; the arc is
                            // not offset here.
                            Line centerLine = VerTools.CreateLineBound(doc.Application.Create, oldArc.Center, middlePt + 20 * (middlePt - oldArc.Center));
                            XYZ centerPt = null;
                            XYZ basePt = new XYZ(0, 0, 0);
                            GetArcLineIntersectPt(oldArc, centerLine, basePt, out centerPt);
                            if (closerPt.DistanceTo(centerPt) + postpoint.pt.DistanceTo(centerPt) > 0.02)
                            {
                                Arc newArc = VerTools.CreateArc(doc.Application.Create, closerPt, fatPt, centerPt);
                                curvestopush.Add(newArc);
                            }

                        }
                    }
                }

            }
            else if (insertGridMode == CurveDriveInsertMode.ByDividedNet)
            {
                for (int i = 0; i < grids.Count; i++)
                {
                    grid = grids[i];
                    List<PointOnGrid> intersectionPoints = GetSortedIntersectingPointsSelection(grids, grid);
                    // Two crossings are needed to form at least one piece.
                    if (intersectionPoints.Count >= 2)
                    {
                        List<PointOnGrid> intersectionPointsTemp = new List<PointOnGrid>();
                        PointOnGrid endPt = null;
                        PointOnGrid startPt = null;
                        for (int ii = 0; ii < intersectionPoints.Count; ii++)
                        {
                            intersectionPointsTemp.Add(intersectionPoints[ii]);
                        }
                        endPt = intersectionPoints[0];
                        startPt = intersectionPoints[intersectionPoints.Count - 1];
                        fatPt = endPt.pt;
                        closerPt = startPt.pt;
                        if (grid.Curve is Line)
                        {
                            // Each consecutive pair of sorted crossings becomes a line in the
                            // grid's own order; pieces of 0.03 or less are skipped.
                            for (int ii = 0; ii < intersectionPointsTemp.Count - 1; ii++)
                            {
                                if (intersectionPointsTemp[ii].pt.DistanceTo(intersectionPointsTemp[ii + 1].pt) > 0.03)
                                {
                                    Line gridLine = VerTools.CreateLineBound(doc.Application.Create, intersectionPointsTemp[ii].pt, intersectionPointsTemp[ii + 1].pt);
                                    curvestopush.Add(gridLine);
                                }
                            }
                        }
                        else if (grid.Curve is Arc)
                        {
                            Arc oldArc = grid.Curve as Arc;
                            XYZ middlePt = null;
                            XYZ centerPt = null;
                            Line centerLine = null;
                            Arc newArc = null;
                            for (int ii = 0; ii < intersectionPointsTemp.Count - 1; ii++)
                            {
                                // The third point for each piece is the chord midpoint pushed out
                                // along the ray from the center until it meets the grid's arc,
                                // choosing the crossing nearest the midpoint.
                                middlePt = 0.5 * (intersectionPointsTemp[ii].pt + intersectionPointsTemp[ii + 1].pt);
                                centerLine = VerTools.CreateLineBound(doc.Application.Create, oldArc.Center, middlePt + 30 * (middlePt - oldArc.Center));
                                GetArcLineIntersectPt(oldArc, centerLine, middlePt, out centerPt);
                                if (intersectionPointsTemp[ii].pt.DistanceTo(centerPt) + intersectionPointsTemp[ii + 1].pt.DistanceTo(centerPt) > 0.02)
                                {
                                    newArc = VerTools.CreateArc(doc.Application.Create, intersectionPointsTemp[ii].pt, intersectionPointsTemp[ii + 1].pt, centerPt);
                                    curvestopush.Add(newArc);
                                }
                            }
                        }
                    }
                }

            }



            return curvestopush;

        }

        /// <summary>
        /// 获取弧线与线的交点之解
        /// </summary>
        /// <param name="offsetArc">弧线</param>
        /// <param name="line">线</param>
        /// <param name="ptClosePt">近似值，如果交点不止一个的情况下，选两个交点中的哪一个</param>
        /// <param name="resultPt">输出的交点坐标</param>
        /// <returns>是否相交</returns>
        public static bool GetArcLineIntersectPt(Arc offsetArc, Curve line, XYZ ptClosePt, out XYZ resultPt)
        {
            resultPt = null;
            SetComparisonResult compResult = offsetArc.Intersect(line, out IntersectionResultArray arrArc);
            if (compResult == SetComparisonResult.Disjoint)
            {
                return false;
            }
            else if (compResult == SetComparisonResult.Overlap)
            {
                if (arrArc.Size == 1)
                {
                    resultPt = arrArc[0].XYZPoint;
                }
                else
                {
                    if (ptClosePt.DistanceTo(arrArc[0].XYZPoint) < ptClosePt.DistanceTo(arrArc[1].XYZPoint))
                    {
                        resultPt = arrArc[0].XYZPoint;
                    }
                    else
                    {
                        resultPt = arrArc[1].XYZPoint;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Scans every grid and compares Element.Name with ==, so matching is exact and
        /// case-sensitive, unlike HasThisGrid. Returns the first match or null.
        /// </summary>
        public static Grid GetGridByName(Document doc, string name)
        {
            FilteredElementCollector col1 = new FilteredElementCollector(doc);
            col1.OfClass(typeof(Grid));
            List<Element> ColList =
                        (from elem1 in col1
                         where elem1.Name == name
                         select elem1).ToList<Element>();
            Grid resultElement = null;
            if (ColList.Count() > 0)
            {
                resultElement = ColList.First() as Grid;
            }
            return resultElement;
        }

        /// <summary>
        /// Same exact-name scan over grid types; returns null when none matches.
        /// </summary>
        public static GridType GetGridTypeByName(Document doc, string name)
        {
            FilteredElementCollector col1 = new FilteredElementCollector(doc);
            col1.OfClass(typeof(GridType));
            List<Element> ColList =
                        (from elem1 in col1
                         where elem1.Name == name
                         select elem1).ToList<Element>();
            GridType resultElement = null;
            if (ColList.Count() > 0)
            {
                resultElement = ColList.First() as GridType;
            }
            return resultElement;
        }

        /// <summary>
        /// Duplicate copies sourceType's settings under typeName and changes the document, so it
        /// must run inside an open transaction.
        /// </summary>
        public static GridType CreateGridType(Document doc, GridType sourceType, string typeName)
        {
            GridType gridType = sourceType.Duplicate(typeName) as GridType;
            return gridType;
        }


        /// <summary>
        /// Four bubble-suffix strings, each starting with a space, in a fixed order: none, start,
        /// end, both. The list is rebuilt on every call.
        /// </summary>
        public static List<string> GetAllBubbleSuffix()
        {
            List<string> suffix = new List<string>();
            for (int i = 0; i < 4; i++)
            {
                suffix.Add("");
            }
            suffix[0] = " GLSNone";
            suffix[1] = " GLSStart";
            suffix[2] = " GLSEnd";
            suffix[3] = " GLSBoth";

            return suffix;
        }

        /// <summary>
        /// The enum's integer value indexes the list directly, so a value outside 0 to 3 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string GetBubbleSuffix(BubbleSuffix type)
        {
            List<string> suffix = GetAllBubbleSuffix();
            return suffix[(int)type];
        }
    }
}
