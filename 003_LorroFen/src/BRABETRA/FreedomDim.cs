/*
 * Places linear dimensions in the active view for walls found near the elements the user picked.
 * AutoDimension builds a box from the picked elements' view bounding boxes and collects the walls,
 * grids and window, door or generic-model instances that touch it. It then chooses two points from
 * the picked curves and, for each wall, DimCurrentWall gathers references into a ReferenceArray
 * and draws one dimension along the line between those points. References come from new reference
 * planes at wall ends and opening edges, each made in its own transaction, so no other transaction
 * may be open while AutoDimension runs.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


namespace BRABETRA
{
    /// <summary>
    /// Doc and DimEnts must be set through the properties before AutoDimension; every collector and
    /// new reference plane uses m_doc's active view.
    /// </summary>
    class FreedomDim
    {
        /// <summary>
        /// Set through Dist, then replaced in AutoDimension by the distance from the first
        /// collected wall's location curve to the dimension point.
        /// </summary>
        private double m_dist;
        private Document m_doc;
        /// <summary>
        /// Picked elements: their bounding boxes bound the search region and their curve endpoints
        /// fix the dimension line, so this list must be non-null before AutoDimension.
        /// </summary>
        private List<Element> m_lstEnt;
        /// <summary>
        /// Offset limit compared in GetGridDimReference; nothing in this class assigns it, so it
        /// holds the default 0.
        /// </summary>
        private double m_dist_to_grid;

        public List<Element> DimEnts
        {
            get { return m_lstEnt; }
            set { m_lstEnt = value; }
        }
        public Document Doc
        {
            get { return m_doc; }
            set { m_doc = value; }
        }
        /// <summary>
        /// AutoDimension overwrites any value set here.
        /// </summary>
        public double Dist
        {
            get { return m_dist; }
            set { m_dist = value; }
        }
        public FreedomDim()
        {
        }

        /// <summary>
        /// 自动选择的两设计面之间的墙体、门窗进行尺寸标注
        /// 需自行确定本操作视图为立面视图，两设计面的外轮廓大于所选墙体
        /// </summary>
        /// <param name="uiDocument"></param>
        /// <returns></returns>
        public void AutoDimension(UIDocument uiDocument)
        {
            XYZ pt_min = null;
            XYZ pt_max = null;
            // FindMinMaxPoint fills both corners by ref; if no picked element has a box in the
            // active view, both come back as the origin.
            FindMinMaxPoint(ref pt_min, ref pt_max);
            Outline outline = new Outline(pt_min, pt_max);
            //获取范围内图元
            //范围内墙
            List<Wall> lst_wall = new FilteredElementCollector(m_doc, m_doc.ActiveView.Id)
                .OfClass(typeof(Wall))
                .WherePasses(new BoundingBoxIntersectsFilter(outline))
                .Select(ele => ele as Wall)
                .ToList();
            //轴网
            List<Autodesk.Revit.DB.Grid> lst_grid = new FilteredElementCollector(m_doc, m_doc.ActiveView.Id)
                .OfClass(typeof(Autodesk.Revit.DB.Grid))
                .WherePasses(new BoundingBoxIntersectsFilter(outline))
                .Select(ele => ele as Autodesk.Revit.DB.Grid)
                .ToList();
            //范围内门窗
            List<FamilyInstance> lst_win_door = new FilteredElementCollector(m_doc, m_doc.ActiveView.Id)
                .OfClass(typeof(FamilyInstance))
                .WherePasses(new BoundingBoxIntersectsFilter(outline))
                .Select(ele => ele as FamilyInstance)
                .Where(ele => IsOpening(ele) == true)
                .ToList();
            // With no wall in the box nothing is drawn; grids and openings are only used through
            // the walls.
            if (lst_wall.Count == 0) return;

            //获取新的中心点
            XYZ pt_new_center = null;
            // Picks one endpoint of the picked curve elements: an endpoint replaces the current
            // pick when it is lower in any one of X, Y or Z, so the result is a single endpoint,
            // not a per-axis minimum. Example: current (0,5,0) and endpoint (3,2,0) has smaller Y,
            // so it replaces it although X grows.
            foreach (var ent in m_lstEnt)
            {
                LocationCurve entCurve = ent.Location as LocationCurve;
                // Elements located by a point rather than a curve are skipped here and in the next
                // loop.
                if (null == entCurve) continue;
                for (int i = 0; i < 2; i++)
                {
                    XYZ pt = entCurve.Curve.GetEndPoint(i);
                    if (pt_new_center == null) pt_new_center = pt;
                    if (pt.X < pt_new_center.X) pt_new_center = pt;
                    if (pt.Y < pt_new_center.Y) pt_new_center = pt;
                    if (pt.Z < pt_new_center.Z) pt_new_center = pt;
                }
            }
            // Falls back to the search box's min corner when no picked element has a location
            // curve.
            if (pt_new_center == null) pt_new_center = pt_min;

            XYZ pt_dimension = null;
            // Chooses the picked endpoint nearest the walls: the first endpoint seeds the choice,
            // and each later endpoint replaces it whenever some wall's curve is closer to it than
            // to the current choice, checked wall by wall.
            foreach (var ent in m_lstEnt)
            {
                LocationCurve entCurve = ent.Location as LocationCurve;
                if (null == entCurve) continue;
                for (int i = 0; i < 2; i++)
                {
                    XYZ pt = entCurve.Curve.GetEndPoint(i);
                    if (pt_dimension == null) { pt_dimension = pt; }
                    foreach (var wall in lst_wall)
                    {
                        Curve wallCurve = (wall.Location as LocationCurve).Curve;
                        if (wallCurve.Distance(pt) < wallCurve.Distance(pt_dimension))
                            pt_dimension = pt;
                    }
                }
            }
            // Falls back to the search box's max corner when no picked element has a location
            // curve.
            if (pt_dimension == null) pt_dimension = pt_max;

            //计算标注线到墙上参考线的距离
            Wall example_wall = lst_wall[0];
            LocationCurve curve = example_wall.Location as LocationCurve;
            // Measured only against the first collected wall and stored in m_dist.
            m_dist = Math.Abs(curve.Curve.Distance(pt_dimension));

            //对每一段墙进行尺寸标注操作
            foreach (var wall in lst_wall)
            {
                // An error on one wall is swallowed so the remaining walls are still dimensioned.
                try
                {
                    // Every wall is given the same two points, so all dimensions lie on one line
                    // from pt_new_center to pt_dimension.
                    DimCurrentWall(wall, pt_new_center, lst_wall, lst_grid, lst_win_door, pt_dimension);
                }
                catch (Exception)
                {

                }
            }
        }


        /// <summary>
        /// Per-axis union of the picked elements' bounding boxes in the active view. Example: boxes
        /// (0,0,0)-(2,1,3) and (-1,0.5,0)-(1,4,2) give (-1,0,0)-(2,4,3).
        /// </summary>
        private void FindMinMaxPoint(ref XYZ pt_min, ref XYZ pt_max)
        {
            double min_x = 0, min_y = 0, min_z = 0;
            double max_x = 0, max_y = 0, max_z = 0;
            bool first = true;
            foreach (Element ent in m_lstEnt)
            {
                Autodesk.Revit.DB.BoundingBoxXYZ bounding = ent.get_BoundingBox(m_doc.ActiveView);
                // Elements without a box in this view add nothing.
                if (bounding == null) continue;
                XYZ min = bounding.Min;
                XYZ max = bounding.Max;
                if (first)
                {
                    min_x = min.X; min_y = min.Y; min_z = min.Z;
                    max_x = max.X; max_y = max.Y; max_z = max.Z;
                    first = false;
                    // The first box seeds all six values so the starting zeros never take part in
                    // the comparisons.
                    continue;
                }
                if (min_x > min.X) min_x = min.X;
                if (min_y > min.Y) min_y = min.Y;
                if (min_z > min.Z) min_z = min.Z;
                if (max_x < max.X) max_x = max.X;
                if (max_y < max.Y) max_y = max.Y;
                if (max_z < max.Z) max_z = max.Z;
            }
            pt_min = new XYZ(min_x, min_y, min_z);
            pt_max = new XYZ(max_x, max_y, max_z);
        }

        /// <summary>
        /// Collects references for one wall, planes at both its ends plus two per opening it hosts,
        /// and draws a single linear dimension through them.
        /// </summary>
        private void DimCurrentWall(Wall wall, XYZ pt_center, List<Wall> lst_wall, List<Autodesk.Revit.DB.Grid> lst_grid, List<FamilyInstance> lst_win_door, XYZ pt_dimension)
        {
            //step1 创建二维尺寸标注
            DimensionType dim_type = new FilteredElementCollector(m_doc)
                .OfClass(typeof(DimensionType))
                .Cast<DimensionType>()
                .FirstOrDefault(t => t.StyleType == DimensionStyleType.Linear);

            //获取墙边标注引用

            ReferenceArray ref_array = new ReferenceArray();
            try
            {
                // Both end flags are true, so a plane is made at each end of the wall's location
                // curve; a failure still lets opening references be added.
                GetWallDimReference(wall, lst_wall, ref_array, true, true);
            }
            catch (Exception e)
            { }
            //获取门窗引用
            try
            {
                // Only openings whose host is this wall contribute.
                List<FamilyInstance> win_door_in_wall = GetWallWinDoor(wall, lst_win_door);
                foreach (FamilyInstance win_door in win_door_in_wall)
                {
                    GetOpeningDimReference(win_door, ref_array);
                }
            }
            catch (Exception e)
            { }

            // Line.CreateBound throws when the two points coincide; that exception leaves this
            // method and is caught per wall in AutoDimension.
            Line lnDim2 = Line.CreateBound(pt_center, pt_dimension);
            // Any non-empty array is passed on; a failure in NewDimension rolls back only this
            // transaction.
            if (ref_array.Size > 0)
            {
                Transaction trans = new Transaction(m_doc);
                try
                {
                    trans.Start("refDim");
                    // The reference planes were committed in earlier transactions, so a rollback
                    // here removes the dimension but leaves the planes in the document.
                    m_doc.Create.NewDimension(m_doc.ActiveView, lnDim2, ref_array, dim_type);
                    trans.Commit();
                }
                catch (Exception e)
                {
                    trans.RollBack();
                }
            }
        }


        //墙宽度标注
        private void DimWallWidth(Wall wall, XYZ pt_center)
        {
            //step0 墙构件几何对象获取
            Parameter para = wall.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM);
            // Wall thickness from the built-in width parameter, later used as the dimension line's
            // length.
            double width = para.AsDouble();
            ReferenceArray ref_array = new ReferenceArray();
            Curve curve = (wall.Location as LocationCurve).Curve;
            XYZ pt0 = curve.GetEndPoint(0);
            XYZ pt1 = curve.GetEndPoint(1);
            try
            {
                Transaction trans1 = new Transaction(m_doc);
                trans1.Start("createRefPlace");
                // Two reference planes through the wall's location line with endpoints in opposite
                // order, both passed pt_center as the cut vector.
                ReferencePlane ref1 = m_doc.Create.NewReferencePlane(pt0, pt1, pt_center, m_doc.ActiveView);
                ReferencePlane ref2 = m_doc.Create.NewReferencePlane(pt1, pt0, pt_center, m_doc.ActiveView);
                trans1.Commit();

                // References are appended only after the commit, so if plane creation fails the
                // array stays short and no dimension is made.
                ref_array.Append(ref1.GetReference());
                ref_array.Append(ref2.GetReference());
            }
            catch (Exception e) { }

            // Start point mapped by TransformPoint through the inverse of the wall's orientation
            // transform.
            XYZ pt_dim = TransformPoint(pt0, wall.OrientationTransform.Inverse);
            // The dimension line runs one wall width along +X from that mapped point.
            Line lnDim3 = Line.CreateBound(pt_dim, pt_dim + XYZ.BasisX * width);

            // Needs both planes, since a dimension needs at least two references.
            if (ref_array.Size > 1)
            {
                Transaction trans = new Transaction(m_doc);
                try
                {
                    trans.Start("widthDim");
                    DimensionType dim_type = new FilteredElementCollector(m_doc)
                        .OfClass(typeof(DimensionType))
                        .Cast<DimensionType>()
                        .FirstOrDefault(t => t.StyleType == DimensionStyleType.Linear);
                    m_doc.Create.NewDimension(m_doc.ActiveView, lnDim3, ref_array, dim_type);
                    trans.Commit();
                }
                catch (Exception e)
                {
                    trans.RollBack();
                }
            }
        }

        //获取墙上洞口标注引用
        private List<FamilyInstance> GetWallWinDoor(Wall wall, List<FamilyInstance> lst_win_door)
        {
            List<FamilyInstance> lstWinDoor = new List<FamilyInstance>();
            foreach (FamilyInstance fi in lst_win_door)
            {
                // Instances without a host are skipped; matching is by element id.
                if (fi.Host != null && fi.Host.Id == wall.Id)
                {
                    lstWinDoor.Add(fi);
                }
            }
            return lstWinDoor;

        }


        //洞口引用
        private void GetOpeningDimReference(FamilyInstance fi, ReferenceArray ref_array)
        {
            // Uses the rough width; families lacking that parameter add no references.
            Parameter widthPara = fi.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.FAMILY_ROUGH_WIDTH_PARAM);
            if (widthPara == null) return;
            double width = widthPara.AsDouble();//获取洞口宽度
            Wall wall = fi.Host as Wall;
            LocationPoint location = fi.Location as LocationPoint;

            XYZ pt = location.Point;
            // In-plan direction along the wall: the wall normal crossed with up. Example:
            // Orientation (0,1,0) × (0,0,1) = (1,0,0).
            XYZ dir = wall.Orientation.CrossProduct(XYZ.BasisZ).Normalize();

            // Edges lie half the rough width either side of the insertion point. Example: width 3
            // at (10,0,0) with dir (1,0,0) gives edges at x = 11.5 and 8.5.
            XYZ rightPt = pt + dir * width / 2.0;
            XYZ leftPt = pt - dir * width / 2.0;
            Transaction trans1 = new Transaction(m_doc);
            try
            {
                trans1.Start("op");
                // Each plane holds an edge point and the point one unit above it, so it is
                // vertical, with the wall normal as cut vector.
                ReferencePlane ref1 = m_doc.Create.NewReferencePlane(rightPt, rightPt + XYZ.BasisZ,
                    wall.Orientation, m_doc.ActiveView);
                ReferencePlane ref2 = m_doc.Create.NewReferencePlane(leftPt, leftPt + XYZ.BasisZ,
                    wall.Orientation, m_doc.ActiveView);
                ref_array.Append(ref1.GetReference());
                ref_array.Append(ref2.GetReference());
                trans1.Commit();
            }
            catch (Exception e)
            {
                trans1.RollBack();
            }
        }

        //墙两端引用
        private void GetWallEndDimReference(Wall wall, ReferenceArray ref_array)
        {
            LocationCurve curve = wall.Location as LocationCurve;
            // Only the wall's start point is tested.
            XYZ pt = curve.Curve.GetEndPoint(0);

            Autodesk.Revit.DB.Options opt = new Autodesk.Revit.DB.Options();
            // References must be computed and hidden geometry included so the wall's faces can be
            // examined.
            opt.ComputeReferences = true;
            opt.IncludeNonVisibleObjects = true;
            List<Solid> lstSolid = new List<Solid>();

            foreach (GeometryObject geomObj in wall.get_Geometry(opt))
            {
                Solid solid = geomObj as Solid;
                if (solid != null)
                {
                    lstSolid.Add(solid);
                }
            }
            bool isEnd0 = false, isEnd1 = false;
            // The start point is mapped through the inverse of the wall's orientation transform
            // before projecting onto faces.
            XYZ ptTemp = TransformPoint(pt, wall.OrientationTransform.Inverse);
            foreach (Solid solid in lstSolid)
            {
                foreach (Face face1 in solid.Faces)
                {
                    if (face1 is PlanarFace)
                    {
                        PlanarFace face = face1 as PlanarFace;
                        Autodesk.Revit.DB.UV uvmin = face.GetBoundingBox().Min;
                        Autodesk.Revit.DB.UV uvmax = face.GetBoundingBox().Max;
                        IntersectionResult result = face.Project(ptTemp);
                        if (result != null)
                        {
                            // If the projection lands on the face's UV min corner the start end
                            // counts as already bounded; a projection on the UV max corner sets
                            // the other flag.
                            if (result.UVPoint.IsAlmostEqualTo(uvmin))
                            {
                                isEnd0 = true;
                                break;
                            }
                        }
                        result = face.Project(ptTemp);
                        if (result != null)
                        {
                            if (result.UVPoint.IsAlmostEqualTo(uvmax))
                            {
                                isEnd1 = true;
                                break;
                            }
                        }
                    }
                }
                // The first corner match ends the search over all solids.
                if (isEnd0 == true || isEnd1 == true)
                {
                    break;
                }
            }

            // Only when no face corner matched are planes added at both ends.
            if (isEnd0 == false && isEnd1 == false)
            {
                // GetWallDimReference does not read lst_wall, so null is accepted there.
                GetWallDimReference(wall, null, ref_array, true, true);
            }
        }

        /// <summary>
        /// Adds up to two vertical reference planes, at the start and/or end of the location curve
        /// as end0 and end1 select. Each plane runs from the endpoint along wall.Orientation with
        /// up as cut vector, so it stands across the wall and a dimension along the wall measures
        /// between the planes. lst_wall is not read.
        /// </summary>
        private void GetWallDimReference(Wall wall, List<Wall> lst_wall, ReferenceArray ref_array, bool end0, bool end1)
        {
            //在墙两端建立垂直于墙的参照平面作为标注引用
            Curve curve = (wall.Location as LocationCurve).Curve;
            XYZ ptStart = curve.GetEndPoint(0);
            XYZ ptEnd = curve.GetEndPoint(1);
            XYZ dir = wall.Orientation;
            // One transaction covers both planes, so a failure rolls back both.
            Transaction trans1 = new Transaction(m_doc);
            try
            {
                trans1.Start("createCrossRef");
                if (end0)
                {
                    ReferencePlane ref1 = m_doc.Create.NewReferencePlane(ptStart, ptStart + dir, XYZ.BasisZ, m_doc.ActiveView);
                    ref_array.Append(ref1.GetReference());
                }
                if (end1)
                {
                    ReferencePlane ref2 = m_doc.Create.NewReferencePlane(ptEnd, ptEnd + dir, XYZ.BasisZ, m_doc.ActiveView);
                    ref_array.Append(ref2.GetReference());
                }
                trans1.Commit();
            }
            catch (Exception e)
            {
                trans1.RollBack();
            }
        }

        //避免与轴线重合
        private Boolean IsDimed(Curve curve, List<Curve> lst_gridCurve)
        {
            foreach (Curve gridcurve in lst_gridCurve)
            {
                // Only an exact match of curves counts; crossings and partial overlaps give false.
                if (curve.Intersect(gridcurve) == SetComparisonResult.Equal)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds at most one plane where a grid crosses near the wall start and one near its end;
        /// the ref flags record what was added and carry over between calls, so true for both
        /// returns at once.
        /// </summary>
        private void GetGridDimReference(Wall wall, List<Autodesk.Revit.DB.Grid> lst_grid, ReferenceArray ref_array, ref Boolean addStartGrid, ref Boolean addEndGrid)
        {
            if (addStartGrid && addEndGrid)
            {
                return;
            }
            Curve wallcurve = (wall.Location as LocationCurve).Curve;
            XYZ pt0 = wallcurve.GetEndPoint(0);
            XYZ pt1 = wallcurve.GetEndPoint(1);
            // The wall curve is rebuilt as a straight line between its two ends.
            Curve thisWallCurve = Line.CreateBound(pt0, pt1);
            foreach (Autodesk.Revit.DB.Grid grid in lst_grid)
            {
                Curve gridCurve = grid.Curve;
                double gridelev = gridCurve.GetEndPoint(0).Z;
                // A grid whose tangent at mid-parameter points along +X or -X counts as
                // horizontal.
                bool gridHorizonal = gridCurve.ComputeDerivatives(0.5, true).BasisY.Normalize().IsAlmostEqualTo(new XYZ(1, 0, 0)) || gridCurve.ComputeDerivatives(0.5, true).BasisY.Normalize().IsAlmostEqualTo(new XYZ(-1, 0, 0));
                // Compares the Z of the grid's first endpoint with pt0.X for horizontal grids and
                // with pt0.Y for the rest.
                double offsetElev = gridHorizonal ? Math.Abs(pt0.X - gridelev) : Math.Abs(pt0.Y - gridelev);
                // Only grids within m_dist_to_grid by that comparison go on.
                if (offsetElev <= m_dist_to_grid)
                {
                    try
                    {
                        // The grid curve is moved to Z = 1 before intersecting with the wall line.
                        Curve curve = MakeElevationZero(gridCurve);
                        XYZ intesectPt0, intesectPt1;
                        bool inThisWall;

                        IntersectionResultArray results;
                        // Only an Overlap result is used; the first two entries of the result
                        // array are taken as the two crossing points, and any other result skips
                        // this grid.
                        if (thisWallCurve.Intersect(curve, out results) == SetComparisonResult.Overlap)
                        {
                            IEnumerator ie = results.GetEnumerator();
                            ie.MoveNext();
                            IntersectionResult result0 = ie.Current as IntersectionResult;
                            ie.MoveNext();
                            IntersectionResult result1 = ie.Current as IntersectionResult;
                            intesectPt0 = result0 == null ? null : result0.XYZPoint;
                            intesectPt1 = result1 == null ? null : result1.XYZPoint;
                            try
                            {
                                // Orders the two points so intesectPt0 has the larger X in the
                                // wall's local frame; if a point is null TransformPoint throws and
                                // the order stays as read.
                                if (this.TransformPoint(intesectPt1, wall.OrientationTransform.Inverse).X > this.TransformPoint(intesectPt0, wall.OrientationTransform.Inverse).X)
                                {
                                    XYZ vector = intesectPt1;
                                    intesectPt1 = intesectPt0;
                                    intesectPt0 = vector;
                                }
                            }
                            catch (Exception ex)
                            { }
                        }
                        else
                        {
                            continue;
                        }


                        // Wall ends and crossings are compared by their X in the wall's local
                        // frame.
                        double ptX0 = this.TransformPoint(pt0, wall.OrientationTransform.Inverse).X;
                        double ptX1 = this.TransformPoint(pt1, wall.OrientationTransform.Inverse).X;
                        double itX0 = this.TransformPoint(intesectPt0, wall.OrientationTransform.Inverse).X;
                        double itX1 = this.TransformPoint(intesectPt1, wall.OrientationTransform.Inverse).X;
                        // The crossing span must meet the wall span, with the wall running either
                        // way along local X.
                        inThisWall = (itX1 >= ptX0 && itX0 <= ptX1) || (itX1 <= ptX0 && itX0 >= ptX1);

                        if (inThisWall == false)
                        {
                            continue;
                        }

                        XYZ intersectPt;
                        // This range test, like the one for crossing 1, expects ptX0 ≤ ptX1.
                        if (itX0 >= ptX0 && itX0 <= ptX1)
                        {
                            if (addStartGrid == false)
                            {
                                intersectPt = intesectPt0;
                                XYZ dir = wall.OrientationTransform.BasisY;
                                // A two-unit line across the wall through the crossing, along the
                                // transform's BasisY, moved so its start sits at Z = 1; its
                                // midpoint becomes the plane's cut vector.
                                Curve lineTemp = Line.CreateBound(intersectPt - dir, intersectPt + dir);
                                lineTemp = lineTemp.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * (1 - lineTemp.GetEndPoint(0).Z)));
                                Transaction trans = new Transaction(m_doc);
                                // Each plane has its own transaction; an error here is swallowed
                                // by the outer catch and the loop moves to the next grid.
                                trans.Start("create a reference");
                                ReferencePlane ref1 = m_doc.Create.NewReferencePlane(lineTemp.GetEndPoint(0), lineTemp.GetEndPoint(1), lineTemp.Evaluate(0.5, true), m_doc.ActiveView);
                                ref_array.Append(ref1.GetReference());
                                trans.Commit();
                                addStartGrid = true;
                                // Continuing here means one grid can never supply both the start
                                // and the end plane.
                                continue;
                            }
                            // Marks the start as handled even when no plane is added on this pass.
                            addStartGrid = true;
                        }


                        if (itX1 >= ptX0 && itX1 <= ptX1)
                        {
                            if (addEndGrid == false)
                            {
                                intersectPt = intesectPt1;
                                XYZ dir = wall.OrientationTransform.BasisY;
                                Curve lineTemp = Line.CreateBound(intersectPt - dir, intersectPt + dir);
                                lineTemp = lineTemp.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * (1 - lineTemp.GetEndPoint(0).Z)));
                                Transaction trans = new Transaction(m_doc);
                                trans.Start("create a reference");
                                ReferencePlane ref1 = m_doc.Create.NewReferencePlane(lineTemp.GetEndPoint(0), lineTemp.GetEndPoint(1), lineTemp.Evaluate(0.5, true), m_doc.ActiveView);
                                ref_array.Append(ref1.GetReference());
                                trans.Commit();
                                addEndGrid = true;
                                continue;
                            }
                            addEndGrid = true;
                        }

                    }
                    catch (Exception e) { }
                }
            }
        }


        /*调整curve的高度为1*/
        private Curve MakeElevationZero(Curve curve)
        {
            // Moves a curve so its first endpoint sits at Z = 1, shifting by (1 − z); a curve
            // already at exactly 1 is returned unchanged. Example: z = 4 shifts it by −3.
            if (curve.GetEndPoint(0).Z == 1)
            {
                return curve;
            }
            return curve.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * (1 - curve.GetEndPoint(0).Z)));
        }

        //判断门窗构件是否为开洞构建
        private Boolean IsOpening(FamilyInstance fi)
        {
            int category = fi.Category.Id.IntegerValue;
            // Generic models count along with windows and doors, so a hosted generic-model
            // instance also gets edge references.
            return (category == (int)Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel
                || category == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Windows
                || category == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Doors);
        }

        //向量围绕axis旋转angle度，右手定则定义旋转方向
        //XYZ axis 标准化
        private XYZ RotateBy(XYZ vec, XYZ axis, double angle)
        {
            // Splits vec into its part along axis and the perpendicular remainder, turns the
            // remainder in the plane of it and axis×it, then adds the axial part back; angle goes
            // straight to Math.Cos/Sin and so is in radians. Example: vec (1,0,0), axis (0,0,1),
            // angle π/2 gives (0,1,0).
            XYZ zVec = vec.DotProduct(axis) * axis;
            XYZ xVec = vec - zVec;
            XYZ yVec = axis.CrossProduct(xVec);
            return xVec * (Math.Cos(angle)) + yVec * (Math.Sin(angle)) + zVec;
        }

        /// 以pt为原点的局部坐标系到实际坐标系之间的变换矩阵为T'，求pt在实际坐标系下的坐标
        private XYZ TransformPoint(XYZ point, Transform transform)
        {
            // Multiplies the point by the matrix whose columns are BasisX, BasisY and BasisZ, then
            // adds Origin. Example: BasisX (0,1,0), BasisY (−1,0,0), BasisZ (0,0,1), Origin
            // (5,0,0) maps (1,2,0) to (3,1,0).
            double x = point.X;
            double y = point.Y;
            double z = point.Z;
            double m11 = transform.BasisX.X;
            double m12 = transform.BasisY.X;
            double m13 = transform.BasisZ.X;
            double m21 = transform.BasisX.Y;
            double m22 = transform.BasisY.Y;
            double m23 = transform.BasisZ.Y;
            double m31 = transform.BasisX.Z;
            double m32 = transform.BasisY.Z;
            double m33 = transform.BasisZ.Z;
            double a = transform.Origin.X;
            double b = transform.Origin.Y;
            double c = transform.Origin.Z;
            XYZ vec = new XYZ(
                x * m11 + y * m12 + z * m13 + a,
                x * m21 + y * m22 + z * m23 + b,
                x * m31 + y * m32 + z * m33 + c
                );
            return vec;
        }
    }
}
