/*
 * Adds interior finish to picked Revit rooms: thin finish walls along each boundary edge, optional
 * floor and ceiling slabs, and wall sweeps on the new walls. Execute gates on two licence checks,
 * then DecorateRooms makes a floor or engineering plan active, takes the room pick and a settings
 * dialog, and opens one transaction group for the run. Per room, GetRoomInnerObjects splits the
 * boundary into loops and offsets them by half the finish width through GetOutLine. Creat builds
 * the outer finish with slabs and sweeps, and CreatInner builds walls and sweeps round each inner
 * loop. Every wall, slab and sweep commits in its own transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Analysis;
using System.Windows.Forms;
using MyFuntions_struct_class;
using PipeBend;
using static PipeBend.PipeBend;
using View = Autodesk.Revit.DB.View;

namespace AutoDecorateRooms
{
    /// <summary>
    /// Manual mode means Revit opens no transaction around the command, so the code must start its
    /// own; every model change below runs inside a Transaction nested in the group opened in
    /// DecorateRooms.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class decorate : IExternalCommand
    {
        /// <summary>
        /// Passed to PickObjects so the pick prompt accepts room elements and nothing else; the
        /// filter holds no state, so a fresh instance per pick is enough.
        /// </summary>
        public class RoomSelectionFilter : ISelectionFilter
        {
            public bool AllowElement(Element element)
            {
                // Built-in category ids equal the integer values of the BuiltInCategory enum, so
                // the cast lets the test compare straight against OST_Rooms; any other category,
                // built-in or user-made, is refused.
                BuiltInCategory et = (BuiltInCategory)element.Category.Id.IntegerValue;
                if (et == BuiltInCategory.OST_Rooms)
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Returning false rejects sub-element references such as faces or edges; with
            /// ObjectType.Element in the pick call only whole rooms reach AllowElement.
            /// </summary>
            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }

        }


        /// <summary>
        /// Command entry point. When both licence checks return false it returns Cancelled, which
        /// Revit treats like a user cancel, and the model is not touched; otherwise the whole run
        /// happens in DecorateRooms and its result is passed back unchanged.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!PurchasedLicense.GetAdvance() && !License.HasADVGracePeriod())
            {
                return Result.Cancelled;
            }
            return DecorateRooms(commandData);
        }

        /// <summary>
        /// Runs the command in stages: plan view, room pick, type and height dialog, then geometry
        /// per room inside one TransactionGroup. A dialog cancel or an empty pick returns Failed
        /// before the model is changed. Dialog outputs are indexes into the type lists gathered
        /// here, so those lists and the name lists shown in the dialog must keep the same order.
        /// </summary>
        internal Result DecorateRooms(ExternalCommandData commandData)
        {
            UIApplication uiapp = commandData.Application;
            Document doc = uiapp.ActiveUIDocument.Document;
            UIDocument uidoc = commandData.Application.ActiveUIDocument;

            #region View-select

            // Room picking and the finish layout need a plan, so when the active view is anything
            // other than a floor or engineering plan the user is made to choose one before
            // picking.
            View activeView = doc.ActiveView;
            if (activeView.ViewType != ViewType.FloorPlan && activeView.ViewType != ViewType.EngineeringPlan)
            {
                FilteredElementCollector collectSel_Views = new FilteredElementCollector(doc);
                collectSel_Views.OfClass(typeof(View));
                IList<View> planViews = collectSel_Views.Cast<View>().ToList();
                List<View> viewForSelect = new List<View>();
                List<string> viewNameList = new List<string>();
                foreach (View view in planViews)
                {
                    // Only non-template ViewPlan views of the two plan types are offered, since a
                    // template cannot be made active. Each view and its name go into parallel
                    // lists in the same step, so the index the dialog returns points at the
                    // matching view.
                    if (view is ViewPlan && view.IsTemplate == false)
                    {
                        if (view.ViewType == ViewType.FloorPlan || view.ViewType == ViewType.EngineeringPlan)
                        {
                            viewForSelect.Add(view);
                            viewNameList.Add(view.ViewName.ToString());
                        }
                    }
                }
                FormJumpView formJumpView = new FormJumpView(viewNameList);
                formJumpView.ShowDialog();
                // A closed dialog without OK counts as a cancel and ends the command with Failed
                // before any view change.
                if (formJumpView.IsDisposed && !formJumpView.isPressOK)
                {
                    formJumpView.Dispose();
                    return Result.Failed;
                }
                // Setting ActiveView switches the open view so PickObjects runs in the chosen
                // plan; outSelViewIndex is used as an index into viewForSelect with no range
                // check.
                uidoc.ActiveView = viewForSelect[formJumpView.outSelViewIndex];
                formJumpView.Dispose();
            }
            #endregion
            #region Select-Obj
            IList<Reference> referList = null;
            try
            {
                Selection sel = uiapp.ActiveUIDocument.Selection;
                RoomSelectionFilter roomSelection = new RoomSelectionFilter();
                // PickObjects blocks until the user finishes or cancels; the prompt text asks for
                // rooms, and the filter makes only rooms pickable.
                referList = sel.PickObjects(ObjectType.Element, roomSelection, "请选择房间");
            }
            catch (Exception e)
            {
                // Pressing Esc during a pick throws OperationCanceledException; it and any other
                // pick failure end the command with Failed and no model change.
                if (e is System.OperationCanceledException)
                {
                    return Result.Failed;
                }
                return Result.Failed;
            }
            // Finishing the pick with nothing chosen gives an empty list rather than an exception,
            // so that case gets its own message box and Failed result.
            if (referList.Count == 0)
            {
                MessageBox.Show("没有选中一个或多个房间！");
                return Result.Failed;
            }
            #endregion
            #region Parameters-Prepare
            #region walls

            // The collector order fixes the order of wallTypes and wallTypeNames alike, and the
            // dialog's wall indexes are later used on wallTypes, so both lists must come from this
            // one loop.
            FilteredElementCollector collectorWallTypes = new FilteredElementCollector(doc);
            collectorWallTypes.OfClass(typeof(WallType));
            IList<WallType> wallTypes = collectorWallTypes.Cast<WallType>().ToList();
            List<string> wallTypeNames = new List<string>();
            foreach (WallType wt in wallTypes)
            {
                wallTypeNames.Add(wt.Name.ToString());
            }
            #endregion
            #region floors

            // The same floor type names fill two lists, one for the floor dropdown and one for a
            // ceiling dropdown; both keep the collector order used later to index floorTypes.
            FilteredElementCollector collectorFloorTypes = new FilteredElementCollector(doc);
            collectorFloorTypes.OfClass(typeof(FloorType));
            IList<FloorType> floorTypes = collectorFloorTypes.Cast<FloorType>().ToList();
            List<string> floorTypeNamesForFloor = new List<string>();
            List<string> floorTypeNamesForCeiling = new List<string>();
            foreach (FloorType ft in floorTypes)
            {
                floorTypeNamesForFloor.Add(ft.Name.ToString());
                floorTypeNamesForCeiling.Add(ft.Name.ToString());
            }
            #endregion
            #region ceilings

            // Ceilings are gathered as FloorType too, because they are built later as floor slabs
            // with a downward direction; this second collector keeps the same order as its two
            // name lists, which the ceiling indexes rely on.
            FilteredElementCollector collectorCeilingTypes = new FilteredElementCollector(doc);
            collectorCeilingTypes.OfClass(typeof(FloorType));
            IList<FloorType> ceilingTypes = collectorCeilingTypes.Cast<FloorType>().ToList();
            List<string> ceilingTypeNamesForCeiling = new List<string>();
            List<string> ceilingTypeNamesForCeilingSurface = new List<string>();
            foreach (FloorType cfs in ceilingTypes)
            {
                ceilingTypeNamesForCeiling.Add(cfs.Name.ToString());
                ceilingTypeNamesForCeilingSurface.Add(cfs.Name.ToString());
            }
            #endregion
            #region Level

            FilteredElementCollector collectorLevelTypes = new FilteredElementCollector(doc);
            collectorLevelTypes.OfClass(typeof(Level));
            IList<Level> levelTypes = collectorLevelTypes.Cast<Level>().ToList();
            List<string> levelTypeNames = new List<string>();
            List<string> levels = new List<string>();
            // Level elevations come in feet, Revit's internal unit; multiplying by 0.3048 turns
            // them into metres before they are stored as strings. Example: a level at 9.8425 ft
            // lists as about 3.0.
            foreach (Level lt in levelTypes)
            {
                levelTypeNames.Add(lt.Name.ToString());
                levels.Add((lt.Elevation * 0.3048).ToString());
            }
            string roomLevelName = "";
            double roomLevelElevation = 0;
            // Only the first picked room sets the default level for the dialog; the loop breaks
            // after one pass, so rooms on other levels do not affect it. That level's elevation is
            // also converted to metres.
            foreach (Reference roomRef in referList)
            {
                Element roomEle = doc.GetElement(roomRef);
                roomLevelName = VerTools.GetLevel(roomEle).Name.ToString();
                roomLevelElevation = VerTools.GetLevel(roomEle).Elevation * 0.3048;
                break;
            }
            // Yields -1 when no level name matches exactly; the index is handed to the dialog as
            // its default level choice.
            int roomLevelNameIndex = levelTypeNames.FindIndex(delegate(String s) { return s == roomLevelName; });
            #endregion
            // The dialog receives the name lists, level data and the document, and exposes its
            // choices as out fields: type indexes, heights, offsets, check-box flags, the sweep
            // family symbol and the boundary location code used below.
            FormProperty formProperty = new FormProperty(wallTypeNames, floorTypeNamesForFloor, floorTypeNamesForCeiling, ceilingTypeNamesForCeiling, ceilingTypeNamesForCeilingSurface, levelTypeNames, levels, roomLevelNameIndex, roomLevelElevation, doc.PathName, doc);
            formProperty.ShowDialog();
            // Same cancel rule as the view dialog: a disposed form without OK ends the command
            // before any transaction opens.
            if (formProperty.IsDisposed && !formProperty.isPressOK)
            {
                formProperty.Dispose();
                return Result.Failed;
            }
            #endregion
            #region 开启事务
            // All per-edge, per-slab and per-sweep transactions below are nested in this group, so
            // after Assimilate the whole run is one undo entry.
            TransactionGroup transGroup = new TransactionGroup(doc, "精装修");
            try
            {
                // If the group does not start, no room is processed and the method still falls
                // through to Succeeded.
                if (transGroup.Start() == TransactionStatus.Started)
                {
                    #region 循环房间
                    // Rooms are handled one by one in pick order; each room's geometry is gathered
                    // afresh, and nothing passes between rooms except the dialog settings.
                    foreach (Reference roomRef in referList)
                    {
                        Element roomEle = doc.GetElement(roomRef);
                        Room decorateRoom = roomEle as Room;
                        List<CurveArray> floorOpeningCurve = new List<CurveArray>();
                        List<InnerEdges> originalEdges = new List<InnerEdges>();
                        List<List<InnerEdges>> innerObjectOutLine = new List<List<InnerEdges>>();
                        // First pass uses code -1, which maps to the wall core centre boundary.
                        // Its return value is the outer loop offset by half the chosen finish-wall
                        // width, and the ref lists receive the opening loops, the raw outer loop
                        // and the offset inner loops.
                        List<InnerEdges> roomEdges = GetRoomInnerObjects(doc, decorateRoom, wallTypes[formProperty.outSelWallIndex], ref floorOpeningCurve, ref originalEdges, ref innerObjectOutLine, -1);
                        List<CurveArray> floorOpeningCurveForSurface = new List<CurveArray>();
                        List<InnerEdges> originalEdgesForSurface = new List<InnerEdges>();
                        List<List<InnerEdges>> innerObjectOutLineForSurface = new List<List<InnerEdges>>();
                        // Second pass uses the boundary location picked in the dialog; only its
                        // originalEdgesForSurface, the unshifted largest loop, is used afterwards,
                        // as the outline for the floor and ceiling slabs.
                        GetRoomInnerObjects(doc, decorateRoom, wallTypes[formProperty.outSelWallIndex], ref floorOpeningCurveForSurface, ref originalEdgesForSurface, ref innerObjectOutLineForSurface, formProperty.outFloorBoundaryLocation);
                        #region 创建

                        // Builds the outer finish walls, their join rules, the floor and ceiling
                        // slabs and the sweeps for this room; the openings found by the first pass
                        // go with it.
                        Creat(doc, uiapp, uidoc, formProperty.outDis_Wallsweep_and_Wall, formProperty.outDis_Wallsweep_and_Floor, wallTypes[formProperty.outSelWallIndex], wallTypes[formProperty.outSelWallforColumnsIndex], roomEdges, floorTypes[formProperty.outSelFloorIndex], formProperty.isCreatFloorSurfaceCheck, formProperty.isCreatCeilingSurfaceCheck, ceilingTypes[formProperty.outSelCeilingIndex], ceilingTypes[formProperty.outSelCeilingSurfaceIndex], formProperty.outCeilingElevation, formProperty.outDecoWallElevation, formProperty.outDecoWallBottomOffset, decorateRoom.Level, floorOpeningCurve, originalEdgesForSurface, formProperty.outFamilySymbol, formProperty.outIsDefaultSweep, formProperty.isCreatDecoWallCheck, formProperty.isCreatCeilingCheck, formProperty.isCreatFloorCheck, formProperty.isCreatWreepCheck, formProperty.outOffset_Floor);
                        // Each inner loop, such as the outline round a group of columns or walls
                        // standing inside the room, gets its own finish walls and sweeps through
                        // CreatInner, which makes no slabs.
                        for (int i = 0; i < innerObjectOutLine.Count; i++)
                        {
                            CreatInner(doc, uiapp, uidoc, formProperty.outDis_Wallsweep_and_Wall, formProperty.outDis_Wallsweep_and_Floor, wallTypes[formProperty.outSelWallIndex], wallTypes[formProperty.outSelWallforColumnsIndex], innerObjectOutLine[i], floorTypes[formProperty.outSelFloorIndex], formProperty.isCreatFloorSurfaceCheck, formProperty.isCreatCeilingSurfaceCheck, ceilingTypes[formProperty.outSelCeilingIndex], ceilingTypes[formProperty.outSelCeilingSurfaceIndex], formProperty.outCeilingElevation, formProperty.outDecoWallElevation, formProperty.outDecoWallBottomOffset, decorateRoom.Level, floorOpeningCurve, originalEdgesForSurface, formProperty.outFamilySymbol, formProperty.outIsDefaultSweep, formProperty.isCreatDecoWallCheck, formProperty.isCreatCeilingCheck, formProperty.isCreatFloorCheck, formProperty.isCreatWreepCheck, formProperty.outOffset_Floor);
                        }
                        #endregion
                    }
                    #endregion
                    // Assimilate merges every committed inner transaction into one named undo
                    // step. An exception before this line skips it and goes straight to the
                    // finally block.
                    transGroup.Assimilate();
                }
            }
            finally
            {
                // Disposing a group that was started and never assimilated rolls it back, so an
                // exception inside the room loop removes whatever this run had built.
                if (transGroup != null)
                {
                    transGroup.Dispose();
                }
            }
            #endregion
            return Result.Succeeded;
        }

        /// <summary>
        /// Builds the outer finish for one room. Phase one walks the offset edges, drops
        /// separation-line edges with no element close behind them, and makes one finish wall per
        /// remaining edge. Phase two sets end-join rules for those walls, phase three makes floor
        /// and ceiling slabs from originalEdges, and phase four adds a sweep per wall. The edge's
        /// category decides the wall curve: host walls follow the host curve and may be lengthened,
        /// columns use the column finish type and a shift, other edges run straight with joins off.
        /// </summary>
        private void Creat(Document doc, UIApplication app, UIDocument uiDoc, double dis_Wallsweep_and_Wall, double dis_Wallsweep_and_Floor, WallType decoWallType, WallType decoWallTypeForColumns, List<InnerEdges> roomEdges, FloorType ft, bool isFloorSurfaceCheck, bool isCeilingSurfaceCheck, FloorType ct, FloorType ctSurface, double CeilingHeight, double decoWallHeight, double decoWallBottomOffset, Level roomLevel, List<CurveArray> floorOpeningCurve, List<InnerEdges> originalEdges, FamilySymbol fs, bool IsDefaultSweep, bool isCreatDecoWallCheck, bool isCreatCeilingCheck, bool isCreatFloorCheck, bool isCreatWreepCheck, double floorOffset)
        {
            // These five lists are appended together, one entry per created finish wall, so an
            // index a means the same wall in each; the join phase relies on this, and skipped
            // edges leave no entry in any of them.
            List<int> wallSpec = new List<int> { };
            List<Wall> decoWalls = new List<Wall>();
            List<Wall> decoWalls_reverse = new List<Wall>();
            List<bool> isExtra = new List<bool>();
            List<MyLine> patternEdge = new List<MyLine>();
            if (isCreatDecoWallCheck)
            {
                #region 创建墙
                for (int i = 0; i < roomEdges.Count(); i++)
                {
                    #region 判断生成的墙体是否有效
                    // Only edges with no recognised bounding element, such as room separation
                    // lines, are probed; wall and column edges keep false and always go on to
                    // creation.
                    bool wallIsNotValid = false;
                    if (roomEdges[i].elemBIC == BuiltInCategory.INVALID)
                    {
                        // The midpoint is rebuilt from the start point plus half the length along
                        // the edge angle. Example: edge (0,0)-(4,0) has angle 0 and half length 2,
                        // giving (2,0).
                        double ajacentRoomEdgeAngle = LineAngleCalculation(roomEdges[i].myLine.pt2.X - roomEdges[i].myLine.pt1.X, roomEdges[i].myLine.pt2.Y - roomEdges[i].myLine.pt1.Y);
                        double midPointDisToWall = roomEdges[i].myLine.Length() / 2;

                        XYZ midPointPt = new XYZ(roomEdges[i].myLine.pt1.X + midPointDisToWall * Math.Cos(ajacentRoomEdgeAngle * Math.PI / 180), roomEdges[i].myLine.pt1.Y + midPointDisToWall * Math.Sin(ajacentRoomEdgeAngle * Math.PI / 180), roomEdges[i].myLine.pt1.Z);

                        // parallel_lines is given the first half of the edge and a distance of
                        // half the edge length; its LineEndL point is taken as the far end of a
                        // probe from the midpoint, so the probe is as long as half the edge.
                        parallel_lines simulativePerpendicularLineToIntersectWall = new parallel_lines(roomEdges[i].myLine.pt1.X, roomEdges[i].myLine.pt1.Y, midPointPt.X, midPointPt.Y, midPointDisToWall);
                        simulativePerpendicularLineToIntersectWall.Cal_parallel_lines();
                        XYZ SimulativePerpendicularLinePtToIntersectWall = new XYZ(simulativePerpendicularLineToIntersectWall.LineEndLX, simulativePerpendicularLineToIntersectWall.LineEndLY, midPointPt.Z);

                        #region 找离它最近的墙体
                        // The ray cast needs a View3D; the first view whose type is ThreeD is
                        // taken. The collector is rebuilt for each probed edge.
                        View3D view3d = null;
                        FilteredElementCollector collectSel_Views = new FilteredElementCollector(doc); 
                        collectSel_Views.OfClass(typeof(View));
                        IList<View> planViews = collectSel_Views.Cast<View>().ToList();
                        foreach (View view in planViews)
                        {
                            if (view.ViewType == ViewType.ThreeD)
                            {
                                view3d = view as View3D;
                                break;
                            }
                        }
                        Reference intersectRef = null;
                        // With no 3D view the intersector constructor throws, and when the ray
                        // hits nothing FindNearest returns null so GetReference throws; either way
                        // the catch skips this edge and no finish wall is made for it.
                        try
                        {
                            ReferenceIntersector find3dref = new ReferenceIntersector(view3d);
                            ReferenceWithContext referCon = find3dref.FindNearest(midPointPt, SimulativePerpendicularLinePtToIntersectWall - midPointPt);
                            intersectRef = referCon.GetReference();
                        }
                        catch (Exception e)
                        {
                            continue;
                        }
                        if (intersectRef == null)
                        {
                            continue;
                        }
                        #endregion

                        // The solids of the element the ray hit are searched for plan edges
                        // parallel to the room edge that the probe segment actually crosses; each
                        // crossing adds its plan distance from the midpoint.
                        Element intersectPointWallEle = doc.GetElement(intersectRef);
                        Options ops = new Options();
                        ops.ComputeReferences = true;
                        GeometryElement eles = intersectPointWallEle.get_Geometry(ops);
                        XYZ down = new XYZ(0, 0, -1);
                        XYZ up = new XYZ(0, 0, 1);
                        List<double> allyDisList = new List<double>();
                        foreach (GeometryObject geom in VerTools.GetGeometryElement(eles))
                        {
                            Solid solid = geom as Solid;
                            if (solid != null)
                            {
                                if (solid.Faces.Size == 0)
                                    continue;

                                foreach (Face face in solid.Faces)
                                {
                                    PlanarFace pface = face as PlanarFace;
                                    // Only top and bottom faces are read. Their edges trace the
                                    // element's plan outline, so their distance to the midpoint is
                                    // the plan gap between the room edge and the element face.
                                    // Non-planar faces make pface null here and are skipped.
                                    if (pface != null && (pface.Normal.AngleTo(down) < 0.01 || pface.Normal.AngleTo(up) < 0.01))
                                    {                                        
                                        EdgeArrayArray loops = face.EdgeLoops;
                                        foreach (EdgeArray loop in loops)
                                        {
                                            foreach (Edge edge in loop)
                                            {                                                
                                                // Tested with boParaLine, whose tolerance is on the
                                                // raw cross product, so long edges need a smaller
                                                // angle to count as parallel than short ones.
                                                MyLine tempRoomLine = roomEdges[i].myLine;
                                                if (boParaLine(tempRoomLine, new MyLine(VerTools.GetCurveEndPoint(edge.AsCurve(), 0), VerTools.GetCurveEndPoint(edge.AsCurve(), 1))))
                                                {
                                                    int outIntersectionFlag = 0;
                                                    // Flag 1 means the probe and the element edge cross
                                                    // inside both segments; crossings beyond the
                                                    // half-edge probe or off the element edge are not
                                                    // counted.
                                                    XYZ intersectionWhichIntersectTempRoomLine = LineCrossLine2D(new MyLine(midPointPt, SimulativePerpendicularLinePtToIntersectWall), new MyLine(VerTools.GetCurveEndPoint(edge.AsCurve(), 0), VerTools.GetCurveEndPoint(edge.AsCurve(), 1)), ref outIntersectionFlag);
                                                    if (outIntersectionFlag == 1)
                                                    {
                                                        allyDisList.Add(Math.Pow(Math.Pow(intersectionWhichIntersectTempRoomLine.X - midPointPt.X, 2) + Math.Pow(intersectionWhichIntersectTempRoomLine.Y - midPointPt.Y, 2), 0.5));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // The nearest crossing decides. The edge keeps its finish wall when that
                        // distance minus half the finish-wall width is under 0.0328084 ft (10 mm).
                        // Example: width 0.0656 ft and nearest face 0.0492 ft give 0.0164, so the
                        // wall is made; a face 0.164 ft away gives 0.131, so the edge is skipped.
                        // No crossing at all also skips it.
                        allyDisList.Sort(delegate(double x, double y) { return x.CompareTo(y); });
                        if (allyDisList.Count > 0 && allyDisList[0] - decoWallType.Width / 2 < 0.0328084)
                        {
                            wallIsNotValid = false;
                        }
                        else
                        {
                            wallIsNotValid = true;
                        }
                    }
                    #endregion
                    if (!wallIsNotValid)
                    {
                        #region 创建装饰墙
                        // Each edge gets its own transaction with a FailureHandler preprocessor
                        // and clear-after-rollback, so a failure on one edge rolls back only that
                        // edge. Every early exit below commits before continue, so no transaction
                        // is left open.
                        Transaction ts_1 = new Transaction(doc, "Creat DecoWalls");
                        FailureHandlingOptions failOp = ts_1.GetFailureHandlingOptions();
                        FailureHandler pPlugin = new FailureHandler();
                        failOp.SetFailuresPreprocessor(pPlugin);
                        failOp.SetClearAfterRollback(true);
                        ts_1.SetFailureHandlingOptions(failOp);
                        ts_1.Start();
                        // Wall edges read the host wall's location curve to choose between a
                        // straight and an arced finish wall, and the finish wall is joined to the
                        // host after creation.
                        if (roomEdges[i].elemBIC == BuiltInCategory.OST_Walls)
                        {
                            ElementId idWall = new ElementId(roomEdges[i].elemId);
                            Element eWall = VerTools.GetElement(doc, idWall);
                            Wall wall = eWall as Wall;
                            #region 因为装饰墙是沿墙边创建，面层不变，需要计算一下中心线

                            Curve wallCurve = null;
                            bool decoWallIsExtraBool = false;
                            LocationCurve wallCurveForCal = wall.Location as LocationCurve;
                            Curve wallCurveForCalNoFlip = wallCurveForCal.Curve;
                            Arc arc = null;
                            XYZ center = null;
                            // For an arced host the edge end points already lie on the offset
                            // outline; only a third point on the finish wall's centre line is
                            // needed to build the arc.
                            if (wallCurveForCalNoFlip is Arc)
                            {

                                XYZ arcBottomPt = VerTools.GetCurveEndPoint(wallCurveForCalNoFlip, 0);
                                XYZ arcTopPt = VerTools.GetCurveEndPoint(wallCurveForCalNoFlip, 1);
                                // A room edge shorter than 0.1 ft gets no arced finish wall; the
                                // transaction is committed empty and the edge skipped.
                                if (roomEdges[i].myLine.pt1.DistanceTo(roomEdges[i].myLine.pt2) < 0.1)
                                {
                                    ts_1.Commit();
                                    continue;
                                }
                                XYZ wallMidPoint = wallCurveForCalNoFlip.Evaluate(0.5, true);
                                arc = wallCurveForCalNoFlip as Arc;
                                center = arc.Center;
                                Line temCurve = VerTools.CreateLineBound(app.Application.Create, arcBottomPt, center);
                                // Dividing by the endpoint-to-centre distance, the radius, turns a
                                // length into a normalised parameter on that line. Example: radius
                                // 5 ft, host 0.6 ft and finish 0.1 ft give (0.05+0.3)/5 = 0.07, so
                                // the evaluated point sits 0.35 ft from the arc toward the centre.
                                double minusDistPercent = (decoWallType.Width * 0.5 + wall.Width * 0.5) / temCurve.Length;
                                arcBottomPt = VerTools.GetCurveEndPoint(VerTools.CreateLineBound(app.Application.Create, temCurve.Evaluate(minusDistPercent, true), center), 0);

                                temCurve = VerTools.CreateLineBound(app.Application.Create, arcTopPt, center);
                                arcTopPt = VerTools.GetCurveEndPoint(VerTools.CreateLineBound(app.Application.Create, temCurve.Evaluate(minusDistPercent, true), center), 0);

                                temCurve = VerTools.CreateLineBound(app.Application.Create, wallMidPoint, center);
                                wallMidPoint = VerTools.GetCurveEndPoint(VerTools.CreateLineBound(app.Application.Create, temCurve.Evaluate(minusDistPercent, true), center), 0);

                                // The finish arc passes through the offset edge's two end points
                                // and the host midpoint moved by half of each width toward the
                                // centre.
                                arc = VerTools.CreateArc(doc.Application.Create, roomEdges[i].myLine.pt1, roomEdges[i].myLine.pt2, wallMidPoint);
                            }
                            XYZ pt1 = null;
                            XYZ pt2 = null;
                            XYZ pt3 = null;
                            // pt3 is the far end of the next edge and pt4 the start of the
                            // previous one, wrapping at both ends of the list, so the first and
                            // last edges see each other as neighbours.
                            if (i != roomEdges.Count - 1)
                            {
                                pt3 = roomEdges[i + 1].myLine.pt2;
                            }
                            else
                            {
                                pt3 = roomEdges[0].myLine.pt2;
                            }
                            XYZ pt4 = null;
                            if (i != 0)
                            {
                                pt4 = roomEdges[i - 1].myLine.pt1;
                            }
                            else
                            {
                                pt4 = roomEdges[roomEdges.Count - 1].myLine.pt1;
                            }
                            // When both neighbours lie on the L side of this edge, the edge is
                            // lengthened at both ends; in every other case the finish wall runs
                            // exactly between the edge's end points.
                            if (MF.PointOnLineWhichSide2D(pt3, roomEdges[i].myLine) == "L" && MF.PointOnLineWhichSide2D(pt4, roomEdges[i].myLine) == "L")
                            {
                                double ajacentRoomEdgeAngle = LineAngleCalculation(roomEdges[i].myLine.pt2.X - roomEdges[i].myLine.pt1.X, roomEdges[i].myLine.pt2.Y - roomEdges[i].myLine.pt1.Y);
                                // A straight edge grows by one eighth of the finish width at each
                                // end along its own direction. Example: width 0.4 ft gives 0.05
                                // ft, so a 10 ft edge becomes 10.1 ft.
                                double dis = decoWallType.Width / 8;
                                if (wallCurveForCalNoFlip is Line)
                                {
                                    pt1 = new XYZ(roomEdges[i].myLine.pt1.X + (-dis) * Math.Cos(ajacentRoomEdgeAngle * Math.PI / 180), roomEdges[i].myLine.pt1.Y + (-dis) * Math.Sin(ajacentRoomEdgeAngle * Math.PI / 180), roomEdges[i].myLine.pt1.Z);
                                    pt2 = new XYZ(roomEdges[i].myLine.pt2.X + dis * Math.Cos(ajacentRoomEdgeAngle * Math.PI / 180), roomEdges[i].myLine.pt2.Y + dis * Math.Sin(ajacentRoomEdgeAngle * Math.PI / 180), roomEdges[i].myLine.pt2.Z);
                                    // Marks this finish wall so both end joins are switched off
                                    // right after creation, keeping the lengthened ends as drawn.
                                    decoWallIsExtraBool = true;
                                }
                                else
                                {
                                    Curve tem_curve = null;
                                    double minusDistPercent = dis / arc.Length;
                                    if (MF.PointOnLineWhichSide2D(arc.Evaluate(0.5, true), new MyLine(roomEdges[i].myLine.pt1, roomEdges[i].myLine.pt2)) == "L")
                                    {
                                        minusDistPercent *= -1;
                                    }
                                    tem_curve = VerTools.CreateLineBound(app.Application.Create, arc.GetEndPoint(0), arc.Center);
                                    pt1 = VerTools.GetCurveEndPoint(VerTools.CreateLineBound(app.Application.Create, tem_curve.Evaluate(minusDistPercent, true), arc.Center), 0);

                                    tem_curve = VerTools.CreateLineBound(app.Application.Create, arc.GetEndPoint(1), arc.Center);
                                    pt2 = VerTools.GetCurveEndPoint(VerTools.CreateLineBound(app.Application.Create, tem_curve.Evaluate(minusDistPercent, true), arc.Center), 0);
                                    arc = VerTools.CreateArc(doc.Application.Create, roomEdges[i].myLine.pt1, roomEdges[i].myLine.pt2, arc.Evaluate(minusDistPercent, true));
                                }
                            }
                            else
                            {
                                pt1 = roomEdges[i].myLine.pt1;
                                pt2 = roomEdges[i].myLine.pt2;
                            }
                            #endregion

                            #region 计算装饰墙两端的误差值
                            // Only when the room finish is wider than the column finish do column
                            // neighbours move this wall's ends; with equal or narrower types the
                            // pt1 and pt2 found above are used as they are.
                            if (decoWallType.Width > decoWallTypeForColumns.Width)
                            {
                                BuiltInCategory nextRoomEdgeBIC;
                                MyLine nextRoomLine;
                                if (i != roomEdges.Count - 1)
                                {
                                    nextRoomEdgeBIC = roomEdges[i + 1].elemBIC;
                                    nextRoomLine = roomEdges[i + 1].myLine;
                                }
                                else
                                {
                                    nextRoomEdgeBIC = roomEdges[0].elemBIC;
                                    nextRoomLine = roomEdges[0].myLine;
                                }
                                BuiltInCategory lastRoomEdgeBIC;
                                MyLine lastRoomLine;
                                if (i != 0)
                                {
                                    lastRoomEdgeBIC = roomEdges[i - 1].elemBIC;
                                    lastRoomLine = roomEdges[i - 1].myLine;
                                }
                                else
                                {
                                    lastRoomEdgeBIC = roomEdges[roomEdges.Count - 1].elemBIC;
                                    lastRoomLine = roomEdges[roomEdges.Count - 1].myLine;
                                }
                                // A previous edge on a column that meets this edge at an angle
                                // moves the start back by the full finish width, so the wall runs
                                // on past the corner toward the column finish.
                                if (lastRoomEdgeBIC == BuiltInCategory.OST_Columns || lastRoomEdgeBIC == BuiltInCategory.OST_StructuralColumns)
                                {
                                    if (!boParaLine(lastRoomLine, roomEdges[i].myLine))
                                    {
                                        double ajacentRoomEdgeAngle = LineAngleCalculation(roomEdges[i].myLine.pt2.X - roomEdges[i].myLine.pt1.X, roomEdges[i].myLine.pt2.Y - roomEdges[i].myLine.pt1.Y);
                                        double dis = decoWallType.Width;
                                        if (wallCurveForCalNoFlip is Line)
                                        {
                                            // Example: edge (0,0)-(5,0) with finish width 0.1 ft
                                            // gives pt1 = (-0.1,0).
                                            pt1 = new XYZ(roomEdges[i].myLine.pt1.X + (-dis) * Math.Cos(ajacentRoomEdgeAngle * Math.PI / 180), roomEdges[i].myLine.pt1.Y + (-dis) * Math.Sin(ajacentRoomEdgeAngle * Math.PI / 180), roomEdges[i].myLine.pt1.Z);
                                        }
                                        else
                                        {
                                            double minusDistPercent = dis / arc.Length;
                                            if (MF.PointOnLineWhichSide2D(arc.Evaluate(minusDistPercent, true), new MyLine(roomEdges[i].myLine.pt1, roomEdges[i].myLine.pt2)) == "R")
                                            {
                                                minusDistPercent *= -1;
                                            }
                                        }
                                    }
                                }
                                if (nextRoomEdgeBIC == BuiltInCategory.OST_Columns || nextRoomEdgeBIC == BuiltInCategory.OST_StructuralColumns)
                                {
                                    if (!boParaLine(nextRoomLine, roomEdges[i].myLine))
                                    {
                                        double ajacentRoomEdgeAngle = LineAngleCalculation(roomEdges[i].myLine.pt2.X - roomEdges[i].myLine.pt1.X, roomEdges[i].myLine.pt2.Y - roomEdges[i].myLine.pt1.Y);
                                        double dis = decoWallType.Width;
                                        if (wallCurveForCalNoFlip is Line)
                                        {
                                            pt2 = new XYZ(roomEdges[i].myLine.pt2.X + dis * Math.Cos(ajacentRoomEdgeAngle * Math.PI / 180), roomEdges[i].myLine.pt2.Y + dis * Math.Sin(ajacentRoomEdgeAngle * Math.PI / 180), roomEdges[i].myLine.pt2.Z);
                                        }
                                        else
                                        {
                                            double minusDistPercent = dis / arc.Length;
                                            if (MF.PointOnLineWhichSide2D(arc.Evaluate(0.5, true), new MyLine(roomEdges[i].myLine.pt1, roomEdges[i].myLine.pt2)) == "L")
                                            {
                                                minusDistPercent *= -1;
                                            }
                                        }
                                    }
                                }
                                // Straight hosts get a line between the final pt1 and pt2; arced
                                // hosts use the arc built above. If building the line throws, the
                                // transaction commits empty and the edge is skipped.
                                try
                                {
                                    if (wallCurveForCalNoFlip is Line)
                                    {
                                        wallCurve = VerTools.CreateLineBound(app.Application.Create, pt1, pt2);
                                    }
                                    else
                                    {
                                        wallCurve = arc;
                                    }
                                }
                                catch (Exception e)
                                {
                                    ts_1.Commit();
                                    continue;
                                }
                            }
                            else
                            {
                                try
                                {
                                    if (wallCurveForCalNoFlip is Line)
                                    {
                                        wallCurve = VerTools.CreateLineBound(app.Application.Create, pt1, pt2);
                                    }
                                    else
                                    {
                                        wallCurve = arc;
                                    }
                                }
                                catch (Exception e)
                                {
                                    ts_1.Commit();
                                    continue;
                                }
                            }
                            #endregion
                            #region 创建Wall
                            try
                            {
                                // Height is the smaller of the host wall's measured geometric
                                // height and the requested finish height. Example: host 9 ft and
                                // request 8.2 ft give 8.2 ft. A host with no solid geometry throws
                                // here, and the catch below skips the edge.
                                double wallHeight = GetWallHeightFromGeometry(doc, wall);
                                List<double> manyHeight = new List<double>();
                                manyHeight.Add(wallHeight);
                                manyHeight.Add(decoWallHeight);
                                manyHeight.Sort(delegate(double x, double y) { return x.CompareTo(y); });
                                double minHeight = manyHeight[0];
                                // A non-positive host height only warns the user; creation still
                                // goes ahead with the smaller value.
                                if (wallHeight <= 0)
                                {
                                    MessageBox.Show("墙高小于0！");
                                }
                                Wall decoWall = VerTools.CreateWall(doc, wallCurve, decoWallType, roomLevel, minHeight, 0, false, false);

                                Parameter decoWallSetLocationCurveOffset = decoWall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);
                                // The dialog gives the bottom offset in millimetres; dividing by
                                // 304.8 turns it into feet. Example: 50 mm sets 0.164 ft.
                                decoWallSetLocationCurveOffset.Set(decoWallBottomOffset / 304.8);

                                Parameter decoOrNonDecoFlip = decoWall.get_Parameter(BuiltInParameter.WALL_KEY_REF_PARAM);
                                decoOrNonDecoFlip.Set(0);//0为墙中心线与绘制线重合

                                if (decoWallIsExtraBool)
                                {
                                    // Joins are switched off at the lengthened ends right after
                                    // creation; the wall is still recorded with isExtra false, so
                                    // the join phase switches both ends back on once every finish
                                    // wall exists.
                                    WallUtils.DisallowWallJoinAtEnd(decoWall, 0);
                                    WallUtils.DisallowWallJoinAtEnd(decoWall, 1);
                                }
                                // JoinGeometry joins the finish wall's solid to the host's. Any
                                // exception from creation to the list updates is swallowed by the
                                // empty catch and leaves no list entry.
                                JoinGeometryUtils.JoinGeometry(doc, decoWall, wall);
                                // Recording happens only after creation and the host join have
                                // succeeded, keeping the five lists in step.
                                decoWalls_reverse.Add(decoWall);
                                decoWalls.Add(decoWall);
                                wallSpec.Add(wall.Id.IntegerValue);
                                isExtra.Add(false);
                                patternEdge.Add(roomEdges[i].myLine);
                            }
                            catch (Exception e)
                            { }
                            #endregion

                        }
                        else if (roomEdges[i].elemBIC == BuiltInCategory.OST_Columns || roomEdges[i].elemBIC == BuiltInCategory.OST_StructuralColumns)
                        {
                            Curve tem_Curve = null;
                            // Column faces take the column finish type. When the two finish widths
                            // match within 0.001 ft, the offset edge line is used as it is.
                            if (Math.Abs(decoWallType.Width - decoWallTypeForColumns.Width) < 0.001)
                            {
                                tem_Curve = VerTools.CreateLineBound(app.Application.Create, roomEdges[i].myLine.pt1, roomEdges[i].myLine.pt2);
                            }
                            else if (decoWallType.Width > decoWallTypeForColumns.Width)
                            {
                                // With a wider room finish the edge is shifted by half the width
                                // difference, using the L-side points from parallel_lines.
                                // Example: widths 0.3 and 0.1 ft shift it 0.1 ft.
                                parallel_lines pl = new parallel_lines(roomEdges[i].myLine.pt1.X, roomEdges[i].myLine.pt1.Y, roomEdges[i].myLine.pt2.X, roomEdges[i].myLine.pt2.Y, 0.5 * (decoWallType.Width - decoWallTypeForColumns.Width));
                                pl.Cal_parallel_lines();
                                XYZ decowallPoint01 = new XYZ(pl.LineStartLX, pl.LineStartLY, roomEdges[i].myLine.pt1.Z);
                                XYZ decowallPoint02 = new XYZ(pl.LineEndLX, pl.LineEndLY, roomEdges[i].myLine.pt2.Z);
                                XYZ decoWallIntersectPt = null;
                                BuiltInCategory lastWallToDecoWall;
                                XYZ lastWallIntersectPt = null;
                                BuiltInCategory nextWallToDecoWall;

                                if (i != roomEdges.Count - 1)
                                {
                                    decoWallIntersectPt = roomEdges[i + 1].myLine.pt2;
                                    nextWallToDecoWall = roomEdges[i + 1].elemBIC;
                                }
                                else
                                {
                                    decoWallIntersectPt = roomEdges[0].myLine.pt2;
                                    nextWallToDecoWall = roomEdges[0].elemBIC;
                                }
                                if (i != 0)
                                {
                                    lastWallIntersectPt = roomEdges[i - 1].myLine.pt1;
                                    lastWallToDecoWall = roomEdges[i - 1].elemBIC;
                                }
                                else
                                {
                                    lastWallIntersectPt = roomEdges[roomEdges.Count - 1].myLine.pt1;
                                    lastWallToDecoWall = roomEdges[roomEdges.Count - 1].elemBIC;
                                }
                                // Unless both neighbour end points test OL against this edge, and
                                // when both neighbours have a recognised category, the column wall
                                // is also shortened at each end by half the width difference.
                                if (!(MF.PointOnLineWhichSide2D(decoWallIntersectPt, roomEdges[i].myLine) == "OL" && MF.PointOnLineWhichSide2D(lastWallIntersectPt, roomEdges[i].myLine) == "OL"))
                                {
                                    if (lastWallToDecoWall != BuiltInCategory.INVALID && nextWallToDecoWall != BuiltInCategory.INVALID)
                                    {
                                        double ajacentRoomEdgeAngle = LineAngleCalculation(roomEdges[i].myLine.pt2.X - roomEdges[i].myLine.pt1.X, roomEdges[i].myLine.pt2.Y - roomEdges[i].myLine.pt1.Y);
                                        // Example: widths 0.3 and 0.1 ft give 0.1 ft; a 2 ft
                                        // column face becomes 1.8 ft, the start moving forward and
                                        // the end moving back along the edge direction.
                                        double dis = (decoWallType.Width - decoWallTypeForColumns.Width) / 2;
                                        XYZ Start = new XYZ(decowallPoint01.X + dis * Math.Cos(ajacentRoomEdgeAngle * Math.PI / 180), decowallPoint01.Y + dis * Math.Sin(ajacentRoomEdgeAngle * Math.PI / 180), decowallPoint01.Z);
                                        XYZ end = new XYZ(decowallPoint02.X + (-dis) * Math.Cos(ajacentRoomEdgeAngle * Math.PI / 180), decowallPoint02.Y + (-dis) * Math.Sin(ajacentRoomEdgeAngle * Math.PI / 180), decowallPoint02.Z);
                                        try
                                        {
                                            tem_Curve = VerTools.CreateLineBound(app.Application.Create, Start, end);
                                        }
                                        catch (Exception e)
                                        {
                                            ts_1.Commit();
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            tem_Curve = VerTools.CreateLineBound(app.Application.Create, decowallPoint01, decowallPoint02);
                                        }
                                        catch (Exception e)
                                        {
                                            ts_1.Commit();
                                            continue;
                                        }
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        tem_Curve = VerTools.CreateLineBound(app.Application.Create, decowallPoint01, decowallPoint02);
                                    }
                                    catch (Exception e)
                                    {
                                        ts_1.Commit();
                                        continue;
                                    }
                                }
                            }
                            else
                            {

                                // A column finish wider than the room finish is shifted the other
                                // way, to the R-side points of parallel_lines, by half the width
                                // difference, and keeps its full length.
                                parallel_lines pl = new parallel_lines(roomEdges[i].myLine.pt1.X, roomEdges[i].myLine.pt1.Y, roomEdges[i].myLine.pt2.X, roomEdges[i].myLine.pt2.Y, 0.5 * (decoWallTypeForColumns.Width - decoWallType.Width));
                                pl.Cal_parallel_lines();
                                XYZ Start = new XYZ(pl.LineStartRX, pl.LineStartRY, roomEdges[i].myLine.pt1.Z);
                                XYZ end = new XYZ(pl.LineEndRX, pl.LineEndRY, roomEdges[i].myLine.pt2.Z);
                                try
                                {
                                    tem_Curve = VerTools.CreateLineBound(app.Application.Create, Start, end);
                                }
                                catch (Exception e)
                                {
                                    ts_1.Commit();
                                    continue;
                                }
                            }

                            Wall wall_1 = null;
                            // Column walls use the requested finish height directly, with no cap
                            // from a host height, and are recorded with isExtra false so both ends
                            // may join.
                            wall_1 = VerTools.CreateWall(doc, tem_Curve, decoWallTypeForColumns, roomLevel, decoWallHeight, 0, false, false);

                            Parameter decoWallSetLocationCurveOffset = wall_1.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);
                            decoWallSetLocationCurveOffset.Set(decoWallBottomOffset / 304.8);
                            decoWalls_reverse.Add(wall_1);
                            decoWalls.Add(wall_1);

                            Parameter wallKeyRefParam = wall_1.get_Parameter(BuiltInParameter.WALL_KEY_REF_PARAM);
                            wallKeyRefParam.Set(0);//0为墙中心线与绘制线重合
                            wallSpec.Add(roomEdges[i].elemId);
                            isExtra.Add(false);

                            patternEdge.Add(roomEdges[i].myLine);
                        }
                        else
                        {
                            Curve tem_Curve = null;
                            try
                            {
                                // Edges on other elements, and separation lines that passed the
                                // probe, get a straight finish wall on the edge line with the room
                                // finish type.
                                tem_Curve = VerTools.CreateLineBound(app.Application.Create, roomEdges[i].myLine.pt1, roomEdges[i].myLine.pt2);
                            }
                            catch (Exception e)
                            {
                                ts_1.Commit();
                                continue;
                            }

                            Wall decoWall = VerTools.CreateWall(doc, tem_Curve, decoWallType, roomLevel, decoWallHeight, 0, false, false);

                            Parameter decoWallSetLocationCurveOffset = decoWall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);
                            decoWallSetLocationCurveOffset.Set(decoWallBottomOffset / 304.8);
                            // Both ends start unjoined and isExtra is true, so the join phase
                            // decides per end, from the neighbouring edges, which end may join
                            // again.
                            WallUtils.DisallowWallJoinAtEnd(decoWall, 0);
                            WallUtils.DisallowWallJoinAtEnd(decoWall, 1);
                            Parameter decoOrNonDecoFlip = decoWall.get_Parameter(BuiltInParameter.WALL_KEY_REF_PARAM);
                            decoOrNonDecoFlip.Set(0);//0为墙中心线与绘制线重合
                            decoWalls.Add(decoWall);
                            decoWalls_reverse.Add(decoWall);
                            wallSpec.Add(roomEdges[i].elemId);
                            isExtra.Add(true);
                            patternEdge.Add(roomEdges[i].myLine);
                        }
                        // Commits the edge's wall whichever branch built it; failures handled by
                        // the preprocessor affect only this edge.
                        ts_1.Commit();
                        #endregion
                    }
                }
                #endregion

                #region 连接墙体
                // One transaction sets the end-join rules for every finish wall made above, after
                // all of them exist, so each decision sees both neighbours in place.
                Transaction ts1 = new Transaction(doc, "Join Walls' Endings");
                FailureHandlingOptions failOp2 = ts1.GetFailureHandlingOptions();
                FailureHandler pPlugin2 = new FailureHandler();
                failOp2.SetFailuresPreprocessor(pPlugin2);
                failOp2.SetClearAfterRollback(true);
                ts1.SetFailureHandlingOptions(failOp2);
                ts1.Start();
                {
                    for (int a = 0; a < decoWalls_reverse.Count; a++)
                    {
                        // Wall and column finish walls may join at both ends; exceptions from the
                        // join calls are ignored wall by wall.
                        if (isExtra[a] == false)
                        {
                            #region 允许常规墙连接时的墙体相交关系
                            try
                            {
                                WallUtils.AllowWallJoinAtEnd(decoWalls_reverse[a], 0);
                                WallUtils.AllowWallJoinAtEnd(decoWalls_reverse[a], 1);
                            }
                            catch (Exception e)
                            { }
                            #endregion
                        }
                        else
                        {
                            #region 判断墙体连接顺序

                            // Neighbours here come from patternEdge, the edges that actually got a
                            // wall, so a skipped edge is passed over and the walls on either side
                            // count as adjacent; indexes wrap at both ends.
                            XYZ nextRoomEdgePoint = null;
                            if (a != decoWalls_reverse.Count - 1)
                            {
                                nextRoomEdgePoint = patternEdge[a + 1].pt2;
                            }
                            else
                            {
                                nextRoomEdgePoint = patternEdge[0].pt2;
                            }
                            XYZ lastRoomEdgePoint = null;
                            if (a != 0)
                            {
                                lastRoomEdgePoint = patternEdge[a - 1].pt1;
                            }
                            else
                            {
                                lastRoomEdgePoint = patternEdge[patternEdge.Count - 1].pt1;
                            }
                            // If both neighbour end points fall on the same side, L or R, of this
                            // wall's edge, both ends may join.
                            if (MF.PointOnLineWhichSide2D(nextRoomEdgePoint, patternEdge[a]) == "L" && MF.PointOnLineWhichSide2D(lastRoomEdgePoint, patternEdge[a]) == "L" || MF.PointOnLineWhichSide2D(nextRoomEdgePoint, patternEdge[a]) == "R" && MF.PointOnLineWhichSide2D(lastRoomEdgePoint, patternEdge[a]) == "R")
                            {
                                try
                                {
                                    WallUtils.AllowWallJoinAtEnd(decoWalls_reverse[a], 0);
                                    WallUtils.AllowWallJoinAtEnd(decoWalls_reverse[a], 1);
                                }
                                catch (Exception e)
                                { }
                            }
                            else
                            {
                                // Mixed sides: a next neighbour on R disallows the start and
                                // allows the end, a next neighbour on L does the opposite. Any
                                // other side result leaves both ends unjoined as created.
                                if (MF.PointOnLineWhichSide2D(nextRoomEdgePoint, patternEdge[a]) == "R")
                                {
                                    try
                                    {
                                        WallUtils.DisallowWallJoinAtEnd(decoWalls_reverse[a], 0);
                                        WallUtils.AllowWallJoinAtEnd(decoWalls_reverse[a], 1);
                                    }
                                    catch (Exception e)
                                    { }
                                }
                                else if (MF.PointOnLineWhichSide2D(nextRoomEdgePoint, patternEdge[a]) == "L")
                                {
                                    try
                                    {
                                        WallUtils.AllowWallJoinAtEnd(decoWalls_reverse[a], 0);
                                        WallUtils.DisallowWallJoinAtEnd(decoWalls_reverse[a], 1);
                                    }
                                    catch (Exception e)
                                    { }
                                }

                            }
                            #endregion
                        }
                    }
                    ts1.Commit();
                }
                #endregion
            }
            #region 界面出发这个事务，容错机制，不加会报错

            double flor_ceiliong_DeltaH = 0;
            isFloorSurfaceCheck = true;

            Parameter genLimitOffset = null;
            #endregion
            #region 创建楼板、吊顶等
            // The floor slab uses the unshifted largest boundary loop and the dialog's floor
            // offset; slabs are made whether or not finish walls were.
            if (isCreatFloorCheck)
            {
                CreatFloor_or_Ceiling(doc, originalEdges, ft, roomLevel, true, floorOffset, floorOpeningCurve);
            }
            if (isCreatCeilingCheck)
            {
                // Unchecked, two slabs are made, the surface type and then the ceiling type.
                // Offsets are in millimetres and each adds the thickness of its own layer.
                // Example: height 9.8425 ft (3000 mm), surface 10 mm and ceiling 100 mm give
                // offsets 3010 and 3110.
                if (!isCeilingSurfaceCheck)
                {
                    CreatFloor_or_Ceiling(doc, originalEdges, ctSurface, roomLevel, false, CeilingHeight * 304.8 + ctSurface.get_Parameter(BuiltInParameter.FLOOR_ATTR_DEFAULT_THICKNESS_PARAM).AsDouble() * 304.8 /*向下为正*/, floorOpeningCurve);
                    CreatFloor_or_Ceiling(doc, originalEdges, ct, roomLevel, false, (CeilingHeight * 304.8 + ctSurface.get_Parameter(BuiltInParameter.FLOOR_ATTR_DEFAULT_THICKNESS_PARAM).AsDouble() * 304.8 + ct.get_Parameter(BuiltInParameter.FLOOR_ATTR_DEFAULT_THICKNESS_PARAM).AsDouble() * 304.8)/*向下为正*/, floorOpeningCurve);
                }
                else
                {
                    // Checked, only the ceiling type is made, offset by the ceiling height plus
                    // its own thickness, both in millimetres.
                    CreatFloor_or_Ceiling(doc, originalEdges, ct, roomLevel, false, CeilingHeight * 304.8 + ct.get_Parameter(BuiltInParameter.FLOOR_ATTR_DEFAULT_THICKNESS_PARAM).AsDouble() * 304.8 /*向下为正*/, floorOpeningCurve);
                }
            }
            #region 创建踢脚线/天花线
            // Sweeps follow every finish wall recorded above, in creation order; a wall that never
            // reached the lists gets no sweep.
            if (isCreatWreepCheck)
            {
                genLimitOffset = ft.get_Parameter(BuiltInParameter.FLOOR_ATTR_DEFAULT_THICKNESS_PARAM);
                flor_ceiliong_DeltaH = genLimitOffset.AsDouble();
                flor_ceiliong_DeltaH = flor_ceiliong_DeltaH * 304.8;

                flor_ceiliong_DeltaH = 0;
                for (int i2 = 0; i2 < decoWalls_reverse.Count; i2++)
                {
                    // Each sweep has its own transaction and preprocessor, so a failed sweep rolls
                    // back only itself.
                    Transaction ts2 = new Transaction(doc, "Creat WallSweep");
                    FailureHandlingOptions failOp3 = ts2.GetFailureHandlingOptions();
                    FailureHandler pPlugin3 = new FailureHandler();
                    failOp3.SetFailuresPreprocessor(pPlugin3);
                    failOp3.SetClearAfterRollback(true);
                    ts2.SetFailureHandlingOptions(failOp3);
                    ts2.Start();
                    // The sweep gets the floor distance, the wall distance, the family symbol, the
                    // default-sweep flag and the room level, all taken from the dialog.
                    MF.CreatWallSweep(doc, decoWalls_reverse[i2], (dis_Wallsweep_and_Floor + flor_ceiliong_DeltaH), dis_Wallsweep_and_Wall, fs, IsDefaultSweep, roomLevel);
                    ts2.Commit();
                }
            }
        #endregion
            #endregion
        }

        /// <summary>
        /// Builds finish walls and sweeps round one inner loop of the room, using the same per-edge
        /// rules, probe, join phase and one transaction per element as Creat. Floor and ceiling
        /// slabs are left to Creat, so only walls, join rules and sweeps are made here.
        /// </summary>
        private void CreatInner(Document doc, UIApplication app, UIDocument uiDoc, double dis_Wallsweep_and_Wall, double dis_Wallsweep_and_Floor, WallType decoWallType, WallType decoWallTypeForColumns, List<InnerEdges> roomEdges, FloorType ft, bool isFloorSurfaceCheck, bool isCeilingSurfaceCheck, FloorType ct, FloorType ctSurface, double CeilingHeight, double decoWallHeight, double decoWallBottomOffset, Level roomLevel, List<CurveArray> floorOpeningCurve, List<InnerEdges> originalEdges, FamilySymbol fs, bool IsDefaultSweep, bool isCreatDecoWallCheck, bool isCreatCeilingCheck, bool isCreatFloorCheck, bool isCreatWreepCheck, double floorOffset)
        {
            List<int> wallSpec = new List<int> { };
            List<Wall> decoWalls = new List<Wall>();
            List<Wall> decoWalls_reverse = new List<Wall>();
            List<bool> isExtra = new List<bool>();
            List<MyLine> patternEdge = new List<MyLine>();
            if (isCreatDecoWallCheck)
            {
                #region 创建墙
                // Edges come from GetOutLine on an inner loop, already offset by half the
                // finish-wall width, and carry the category and id of the element they follow.
                for (int i = 0; i < roomEdges.Count(); i++)
                {
                    #region 判断生成的墙体是否有效
                    bool wallIsNotValid = false;
                    // Separation-line edges of the inner loop are probed as in Creat: a ray from
                    // the edge midpoint, then the nearest parallel element face must lie within
                    // half the finish width plus 0.0328084 ft.
                    if (roomEdges[i].elemBIC == BuiltInCategory.INVALID)
                    {
                        double ajacentRoomEdgeAngle = LineAngleCalculation(roomEdges[i].myLine.pt2.X - roomEdges[i].myLine.pt1.X, roomEdges[i].myLine.pt2.Y - roomEdges[i].myLine.pt1.Y);
                        double midPointDisToWall = roomEdges[i].myLine.Length() / 2;

                        XYZ midPointPt = new XYZ(roomEdges[i].myLine.pt1.X + midPointDisToWall * Math.Cos(ajacentRoomEdgeAngle * Math.PI / 180), roomEdges[i].myLine.pt1.Y + midPointDisToWall * Math.Sin(ajacentRoomEdgeAngle * Math.PI / 180), roomEdges[i].myLine.pt1.Z);

                        parallel_lines simulativePerpendicularLineToIntersectWall = new parallel_lines(roomEdges[i].myLine.pt1.X, roomEdges[i].myLine.pt1.Y, midPointPt.X, midPointPt.Y, midPointDisToWall);
                        simulativePerpendicularLineToIntersectWall.Cal_parallel_lines();
                        XYZ SimulativePerpendicularLinePtToIntersectWall = new XYZ(simulativePerpendicularLineToIntersectWall.LineEndLX, simulativePerpendicularLineToIntersectWall.LineEndLY, midPointPt.Z);

                        #region 找离它最近的墙体
                        View3D view3d = null;
                        FilteredElementCollector collectSel_Views = new FilteredElementCollector(doc);
                        collectSel_Views.OfClass(typeof(View));
                        IList<View> planViews = collectSel_Views.Cast<View>().ToList();
                        foreach (View view in planViews)
                        {
                            if (view.ViewType == ViewType.ThreeD)
                            {
                                view3d = view as View3D;
                                break;
                            }
                        }
                        Reference intersectRef = null;
                        try
                        {
                            ReferenceIntersector find3dref = new ReferenceIntersector(view3d);
                            // With no 3D view, or a ray that hits nothing, this block throws and
                            // the edge is skipped without a wall.
                            ReferenceWithContext referCon = find3dref.FindNearest(midPointPt, SimulativePerpendicularLinePtToIntersectWall - midPointPt);
                            intersectRef = referCon.GetReference();
                        }
                        catch (Exception e)
                        {
                            continue;
                        }
                        if (intersectRef == null)
                        {
                            continue;
                        }

                        #endregion

                        Element intersectPointWallEle = doc.GetElement(intersectRef);
                        Options ops = new Options();
                        ops.ComputeReferences = true;
                        GeometryElement eles = intersectPointWallEle.get_Geometry(ops);
                        XYZ down = new XYZ(0, 0, -1);
                        XYZ up = new XYZ(0, 0, 1); 
                        List<double> allyDisList = new List<double>();
                        foreach (GeometryObject geom in VerTools.GetGeometryElement(eles))
                        {
                            Solid solid = geom as Solid;
                            if (solid != null)
                            {
                                if (solid.Faces.Size == 0)
                                    continue;

                                foreach (Face face in solid.Faces)
                                {
                                    PlanarFace pface = face as PlanarFace;
                                    if (pface != null && (pface.Normal.AngleTo(down) < 0.01 || pface.Normal.AngleTo(up) < 0.01))
                                    {
                                        EdgeArrayArray loops = face.EdgeLoops;
                                        foreach (EdgeArray loop in loops)
                                        {
                                            foreach (Edge edge in loop)
                                            {
                                                MyLine tempRoomLine = roomEdges[i].myLine;
                                                if (boParaLine(tempRoomLine, new MyLine(VerTools.GetCurveEndPoint(edge.AsCurve(), 0), VerTools.GetCurveEndPoint(edge.AsCurve(), 1))))
                                                {
                                                    int outIntersectionFlag = 0;
                                                    XYZ intersectionWhichIntersectTempRoomLine = LineCrossLine2D(new MyLine(midPointPt, SimulativePerpendicularLinePtToIntersectWall), new MyLine(VerTools.GetCurveEndPoint(edge.AsCurve(), 0), VerTools.GetCurveEndPoint(edge.AsCurve(), 1)), ref outIntersectionFlag);
                                                    if (outIntersectionFlag == 1)
                                                    {
                                                        allyDisList.Add(Math.Pow(Math.Pow(intersectionWhichIntersectTempRoomLine.X - midPointPt.X, 2) + Math.Pow(intersectionWhichIntersectTempRoomLine.Y - midPointPt.Y, 2), 0.5));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        allyDisList.Sort(delegate(double x, double y) { return x.CompareTo(y); });
                        // Example: finish width 0.2 ft and nearest face 0.12 ft give 0.02, below
                        // 0.0328084, so the wall is made; a face 0.2 ft away gives 0.1 and the
                        // edge is skipped.
                        if (allyDisList.Count > 0 && allyDisList[0] - decoWallType.Width / 2 < 0.0328084)
                        {
                            wallIsNotValid = false;
                        }
                        else
                        {
                            wallIsNotValid = true;
                        }
                    }
                    #endregion

                    if (!wallIsNotValid)
                    {
                        #region 创建装饰墙
                        Transaction ts_1 = new Transaction(doc, "Creat DecoWalls");
                        FailureHandlingOptions failOp = ts_1.GetFailureHandlingOptions();
                        FailureHandler pPlugin = new FailureHandler();
                        failOp.SetFailuresPreprocessor(pPlugin);
                        failOp.SetClearAfterRollback(true);
                        ts_1.SetFailureHandlingOptions(failOp);
                        // One transaction per inner edge; every skip below commits it first so no
                        // transaction stays open.
                        ts_1.Start();
                        if (roomEdges[i].elemBIC == BuiltInCategory.OST_Walls)
                        {
                            ElementId idWall = new ElementId(roomEdges[i].elemId);
                            Element eWall = VerTools.GetElement(doc, idWall);
                            Wall wall = eWall as Wall;
                            #region 因为装饰墙是沿墙边创建，面层不变，需要计算一下中心线

                            Curve wallCurve = null;
                            bool decoWallIsExtraBool = false;
                            LocationCurve wallCurveForCal = wall.Location as LocationCurve;
                            Curve wallCurveForCalNoFlip = wallCurveForCal.Curve;
                            Arc arc = null;
                            XYZ center = null;
                            if (wallCurveForCalNoFlip is Arc)
                            {

                                XYZ arcBottomPt = VerTools.GetCurveEndPoint(wallCurveForCalNoFlip, 0);
                                XYZ arcTopPt = VerTools.GetCurveEndPoint(wallCurveForCalNoFlip, 1);
                                // Arced host edges shorter than 0.1 ft are skipped, as in Creat.
                                if (roomEdges[i].myLine.pt1.DistanceTo(roomEdges[i].myLine.pt2) < 0.1)
                                {
                                    ts_1.Commit();
                                    continue;
                                }
                                XYZ wallMidPoint = wallCurveForCalNoFlip.Evaluate(0.5, true);
                                arc = wallCurveForCalNoFlip as Arc;
                                center = arc.Center;
                                Line temCurve = VerTools.CreateLineBound(app.Application.Create, arcBottomPt, center);
                                double minusDistPercent = (decoWallType.Width * 0.5 + wall.Width * 0.5) / temCurve.Length;
                                arcBottomPt = VerTools.GetCurveEndPoint(VerTools.CreateLineBound(app.Application.Create, temCurve.Evaluate(minusDistPercent, true), center), 0);

                                temCurve = VerTools.CreateLineBound(app.Application.Create, arcTopPt, center);
                                arcTopPt = VerTools.GetCurveEndPoint(VerTools.CreateLineBound(app.Application.Create, temCurve.Evaluate(minusDistPercent, true), center), 0);

                                temCurve = VerTools.CreateLineBound(app.Application.Create, wallMidPoint, center);
                                wallMidPoint = VerTools.GetCurveEndPoint(VerTools.CreateLineBound(app.Application.Create, temCurve.Evaluate(minusDistPercent, true), center), 0);

                                // The arc runs through the offset edge ends and the host midpoint
                                // moved toward the centre by half of both widths.
                                arc = VerTools.CreateArc(app.Application.Create, roomEdges[i].myLine.pt1, roomEdges[i].myLine.pt2, wallMidPoint);
                            }
                            XYZ pt1 = null;
                            XYZ pt2 = null;
                            XYZ pt3 = null;
                            if (i != roomEdges.Count - 1)
                            {
                                pt3 = roomEdges[i + 1].myLine.pt2;
                            }
                            else
                            {
                                pt3 = roomEdges[0].myLine.pt2;
                            }
                            XYZ pt4 = null;
                            if (i != 0)
                            {
                                pt4 = roomEdges[i - 1].myLine.pt1;
                            }
                            else
                            {
                                pt4 = roomEdges[roomEdges.Count - 1].myLine.pt1;
                            }
                            // Both neighbours on the L side lengthen a straight edge by one eighth
                            // of the finish width at each end and switch its joins off after
                            // creation.
                            if (MF.PointOnLineWhichSide2D(pt3, roomEdges[i].myLine) == "L" && MF.PointOnLineWhichSide2D(pt4, roomEdges[i].myLine) == "L")
                            {
                                double ajacentRoomEdgeAngle = LineAngleCalculation(roomEdges[i].myLine.pt2.X - roomEdges[i].myLine.pt1.X, roomEdges[i].myLine.pt2.Y - roomEdges[i].myLine.pt1.Y);
                                double dis = decoWallType.Width / 8;
                                if (wallCurveForCalNoFlip is Line)
                                {
                                    pt1 = new XYZ(roomEdges[i].myLine.pt1.X + (-dis) * Math.Cos(ajacentRoomEdgeAngle * Math.PI / 180), roomEdges[i].myLine.pt1.Y + (-dis) * Math.Sin(ajacentRoomEdgeAngle * Math.PI / 180), roomEdges[i].myLine.pt1.Z);
                                    pt2 = new XYZ(roomEdges[i].myLine.pt2.X + dis * Math.Cos(ajacentRoomEdgeAngle * Math.PI / 180), roomEdges[i].myLine.pt2.Y + dis * Math.Sin(ajacentRoomEdgeAngle * Math.PI / 180), roomEdges[i].myLine.pt2.Z);
                                    decoWallIsExtraBool = true;
                                }
                                else
                                {
                                    Curve tem_curve = null;
                                    double minusDistPercent = dis / arc.Length;
                                    if (MF.PointOnLineWhichSide2D(arc.Evaluate(0.5, true), new MyLine(roomEdges[i].myLine.pt1, roomEdges[i].myLine.pt2)) == "L")
                                    {
                                        minusDistPercent *= -1;
                                    }
                                    tem_curve = VerTools.CreateLineBound(app.Application.Create, arc.GetEndPoint(0), arc.Center);
                                    pt1 = VerTools.GetCurveEndPoint(VerTools.CreateLineBound(app.Application.Create, tem_curve.Evaluate(minusDistPercent, true), arc.Center), 0);

                                    tem_curve = VerTools.CreateLineBound(app.Application.Create, arc.GetEndPoint(1), arc.Center);
                                    pt2 = VerTools.GetCurveEndPoint(VerTools.CreateLineBound(app.Application.Create, tem_curve.Evaluate(minusDistPercent, true), arc.Center), 0);
                                    arc = VerTools.CreateArc(app.Application.Create, roomEdges[i].myLine.pt1, roomEdges[i].myLine.pt2, arc.Evaluate(minusDistPercent, true));
                                }
                            }
                            else
                            {
                                pt1 = roomEdges[i].myLine.pt1;
                                pt2 = roomEdges[i].myLine.pt2;
                            }
                            #endregion

                            #region 计算装饰墙两端的误差值
                            // Column neighbours move this wall's ends only when the room finish is
                            // wider than the column finish; the end moved is the one next to the
                            // column.
                            if (decoWallType.Width > decoWallTypeForColumns.Width)
                            {
                                BuiltInCategory nextRoomEdgeBIC;
                                MyLine nextRoomLine;
                                if (i != roomEdges.Count - 1)
                                {
                                    nextRoomEdgeBIC = roomEdges[i + 1].elemBIC;
                                    nextRoomLine = roomEdges[i + 1].myLine;
                                }
                                else
                                {
                                    nextRoomEdgeBIC = roomEdges[0].elemBIC;
                                    nextRoomLine = roomEdges[0].myLine;
                                }
                                BuiltInCategory lastRoomEdgeBIC;
                                MyLine lastRoomLine;
                                if (i != 0)
                                {
                                    lastRoomEdgeBIC = roomEdges[i - 1].elemBIC;
                                    lastRoomLine = roomEdges[i - 1].myLine;
                                }
                                else
                                {
                                    lastRoomEdgeBIC = roomEdges[roomEdges.Count - 1].elemBIC;
                                    lastRoomLine = roomEdges[roomEdges.Count - 1].myLine;
                                }
                                if (lastRoomEdgeBIC == BuiltInCategory.OST_Columns || lastRoomEdgeBIC == BuiltInCategory.OST_StructuralColumns)
                                {
                                    if (!boParaLine(lastRoomLine, roomEdges[i].myLine))
                                    {
                                        double ajacentRoomEdgeAngle = LineAngleCalculation(roomEdges[i].myLine.pt2.X - roomEdges[i].myLine.pt1.X, roomEdges[i].myLine.pt2.Y - roomEdges[i].myLine.pt1.Y);
                                        double dis = decoWallType.Width;
                                        if (wallCurveForCalNoFlip is Line)
                                        {
                                            // Example: edge (2,2)-(2,6) has angle 90; with width
                                            // 0.1 ft pt1 moves to (2,1.9).
                                            pt1 = new XYZ(roomEdges[i].myLine.pt1.X + (-dis) * Math.Cos(ajacentRoomEdgeAngle * Math.PI / 180), roomEdges[i].myLine.pt1.Y + (-dis) * Math.Sin(ajacentRoomEdgeAngle * Math.PI / 180), roomEdges[i].myLine.pt1.Z);
                                        }
                                        else
                                        {
                                            double minusDistPercent = dis / arc.Length;
                                            if (MF.PointOnLineWhichSide2D(arc.Evaluate(minusDistPercent, true), new MyLine(roomEdges[i].myLine.pt1, roomEdges[i].myLine.pt2)) == "R")
                                            {
                                                minusDistPercent *= -1;
                                            }
                                        }
                                    }
                                }
                                if (nextRoomEdgeBIC == BuiltInCategory.OST_Columns || nextRoomEdgeBIC == BuiltInCategory.OST_StructuralColumns)
                                {
                                    if (!boParaLine(nextRoomLine, roomEdges[i].myLine))
                                    {
                                        double ajacentRoomEdgeAngle = LineAngleCalculation(roomEdges[i].myLine.pt2.X - roomEdges[i].myLine.pt1.X, roomEdges[i].myLine.pt2.Y - roomEdges[i].myLine.pt1.Y);
                                        double dis = decoWallType.Width;
                                        if (wallCurveForCalNoFlip is Line)
                                        {
                                            // Example: the same edge with a column after it moves
                                            // pt2 from (2,6) to (2,6.1).
                                            pt2 = new XYZ(roomEdges[i].myLine.pt2.X + dis * Math.Cos(ajacentRoomEdgeAngle * Math.PI / 180), roomEdges[i].myLine.pt2.Y + dis * Math.Sin(ajacentRoomEdgeAngle * Math.PI / 180), roomEdges[i].myLine.pt2.Z);
                                        }
                                        else
                                        {
                                            double minusDistPercent = dis / arc.Length;
                                            if (MF.PointOnLineWhichSide2D(arc.Evaluate(0.5, true), new MyLine(roomEdges[i].myLine.pt1, roomEdges[i].myLine.pt2)) == "L")
                                            {
                                                minusDistPercent *= -1;
                                            }
                                        }
                                    }
                                }
                                try
                                {
                                    if (wallCurveForCalNoFlip is Line)
                                    {
                                        wallCurve = VerTools.CreateLineBound(app.Application.Create, pt1, pt2);
                                    }
                                    else
                                    {
                                        wallCurve = arc;
                                    }
                                }
                                catch (Exception e)
                                {
                                    ts_1.Commit();
                                    continue;
                                }
                            }
                            else
                            {
                                try
                                {
                                    if (wallCurveForCalNoFlip is Line)
                                    {
                                        wallCurve = VerTools.CreateLineBound(app.Application.Create, pt1, pt2);
                                    }
                                    else
                                    {
                                        wallCurve = arc;
                                    }
                                }
                                catch (Exception e)
                                {
                                    ts_1.Commit();
                                    continue;
                                }
                            }
                            #endregion
                            #region 创建Wall
                            try
                            {
                                // Finish height is capped at the host's geometric height; an
                                // exception here, as for a host with no solids, drops the edge
                                // through the empty catch.
                                double wallHeight = GetWallHeightFromGeometry(doc, wall);
                                List<double> manyHeight = new List<double>();
                                manyHeight.Add(wallHeight);
                                manyHeight.Add(decoWallHeight);
                                manyHeight.Sort(delegate(double x, double y) { return x.CompareTo(y); });
                                double minHeight = manyHeight[0];
                                if (wallHeight <= 0)
                                {
                                    MessageBox.Show("墙高小于0！");
                                }
                                Wall decoWall = VerTools.CreateWall(doc, wallCurve, decoWallType, roomLevel, minHeight, 0, false, false);

                                Parameter decoWallSetLocationCurveOffset = decoWall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);
                                decoWallSetLocationCurveOffset.Set(decoWallBottomOffset / 304.8);

                                Parameter decoOrNonDecoFlip = decoWall.get_Parameter(BuiltInParameter.WALL_KEY_REF_PARAM);
                                decoOrNonDecoFlip.Set(0);//0为墙中心线与绘制线重合

                                if (decoWallIsExtraBool)
                                {
                                    WallUtils.DisallowWallJoinAtEnd(decoWall, 0);
                                    WallUtils.DisallowWallJoinAtEnd(decoWall, 1);
                                }
                                JoinGeometryUtils.JoinGeometry(doc, decoWall, wall);
                                decoWalls_reverse.Add(decoWall);
                                decoWalls.Add(decoWall);
                                wallSpec.Add(wall.Id.IntegerValue);
                                isExtra.Add(false);
                                patternEdge.Add(roomEdges[i].myLine);
                            }
                            catch (Exception e)
                            { }
                            #endregion

                        }
                        else if (roomEdges[i].elemBIC == BuiltInCategory.OST_Columns || roomEdges[i].elemBIC == BuiltInCategory.OST_StructuralColumns)
                        {
                            Curve tem_Curve = null;
                            // Column edges follow the same three width cases as in Creat: equal
                            // widths keep the edge, a wider room finish shifts and may shorten it,
                            // a narrower one shifts it to the R side.
                            if (Math.Abs(decoWallType.Width - decoWallTypeForColumns.Width) < 0.001)
                            {
                                tem_Curve = VerTools.CreateLineBound(app.Application.Create, roomEdges[i].myLine.pt1, roomEdges[i].myLine.pt2);
                            }
                            else if (decoWallType.Width > decoWallTypeForColumns.Width)
                            {
                                parallel_lines pl = new parallel_lines(roomEdges[i].myLine.pt1.X, roomEdges[i].myLine.pt1.Y, roomEdges[i].myLine.pt2.X, roomEdges[i].myLine.pt2.Y, 0.5 * (decoWallType.Width - decoWallTypeForColumns.Width));
                                pl.Cal_parallel_lines();
                                XYZ decowallPoint01 = new XYZ(pl.LineStartLX, pl.LineStartLY, roomEdges[i].myLine.pt1.Z);
                                XYZ decowallPoint02 = new XYZ(pl.LineEndLX, pl.LineEndLY, roomEdges[i].myLine.pt2.Z);
                                XYZ decoWallIntersectPt = null;
                                BuiltInCategory lastWallToDecoWall;
                                XYZ lastWallIntersectPt = null;
                                BuiltInCategory nextWallToDecoWall;

                                if (i != roomEdges.Count - 1)
                                {
                                    decoWallIntersectPt = roomEdges[i + 1].myLine.pt2;
                                    nextWallToDecoWall = roomEdges[i + 1].elemBIC;
                                }
                                else
                                {
                                    decoWallIntersectPt = roomEdges[0].myLine.pt2;
                                    nextWallToDecoWall = roomEdges[0].elemBIC;
                                }
                                if (i != 0)
                                {
                                    lastWallIntersectPt = roomEdges[i - 1].myLine.pt1;
                                    lastWallToDecoWall = roomEdges[i - 1].elemBIC;
                                }
                                else
                                {
                                    lastWallIntersectPt = roomEdges[roomEdges.Count - 1].myLine.pt1;
                                    lastWallToDecoWall = roomEdges[roomEdges.Count - 1].elemBIC;
                                }
                                if (!(MF.PointOnLineWhichSide2D(decoWallIntersectPt, roomEdges[i].myLine) == "OL" && MF.PointOnLineWhichSide2D(lastWallIntersectPt, roomEdges[i].myLine) == "OL"))
                                {
                                    if (lastWallToDecoWall != BuiltInCategory.INVALID && nextWallToDecoWall != BuiltInCategory.INVALID)
                                    {
                                        double ajacentRoomEdgeAngle = LineAngleCalculation(roomEdges[i].myLine.pt2.X - roomEdges[i].myLine.pt1.X, roomEdges[i].myLine.pt2.Y - roomEdges[i].myLine.pt1.Y);
                                        double dis = (decoWallType.Width - decoWallTypeForColumns.Width) / 2;
                                        XYZ Start = new XYZ(decowallPoint01.X + dis * Math.Cos(ajacentRoomEdgeAngle * Math.PI / 180), decowallPoint01.Y + dis * Math.Sin(ajacentRoomEdgeAngle * Math.PI / 180), decowallPoint01.Z);
                                        XYZ end = new XYZ(decowallPoint02.X + (-dis) * Math.Cos(ajacentRoomEdgeAngle * Math.PI / 180), decowallPoint02.Y + (-dis) * Math.Sin(ajacentRoomEdgeAngle * Math.PI / 180), decowallPoint02.Z);
                                        try
                                        {
                                            tem_Curve = VerTools.CreateLineBound(app.Application.Create, Start, end);
                                        }
                                        catch (Exception e)
                                        {
                                            ts_1.Commit();
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            tem_Curve = VerTools.CreateLineBound(app.Application.Create, decowallPoint01, decowallPoint02);
                                        }
                                        catch (Exception e)
                                        {
                                            ts_1.Commit();
                                            continue;
                                        }
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        tem_Curve = VerTools.CreateLineBound(app.Application.Create, decowallPoint01, decowallPoint02);
                                    }
                                    catch (Exception e)
                                    {
                                        ts_1.Commit();
                                        continue;
                                    }
                                }
                            }
                            else
                            {

                                parallel_lines pl = new parallel_lines(roomEdges[i].myLine.pt1.X, roomEdges[i].myLine.pt1.Y, roomEdges[i].myLine.pt2.X, roomEdges[i].myLine.pt2.Y, 0.5 * (decoWallTypeForColumns.Width - decoWallType.Width));
                                pl.Cal_parallel_lines();
                                XYZ Start = new XYZ(pl.LineStartRX, pl.LineStartRY, roomEdges[i].myLine.pt1.Z);
                                XYZ end = new XYZ(pl.LineEndRX, pl.LineEndRY, roomEdges[i].myLine.pt2.Z);
                                try
                                {
                                    tem_Curve = VerTools.CreateLineBound(app.Application.Create, Start, end);
                                }
                                catch (Exception e)
                                {
                                    ts_1.Commit();
                                    continue;
                                }
                            }

                            Wall wall_1 = null;
                            // Column finish walls take the full requested height and the column
                            // finish type.
                            wall_1 = VerTools.CreateWall(doc, tem_Curve, decoWallTypeForColumns, roomLevel, decoWallHeight, 0, false, false);

                            Parameter decoWallSetLocationCurveOffset = wall_1.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);
                            decoWallSetLocationCurveOffset.Set(decoWallBottomOffset / 304.8);
                            decoWalls_reverse.Add(wall_1);
                            decoWalls.Add(wall_1);

                            Parameter wallKeyRefParam = wall_1.get_Parameter(BuiltInParameter.WALL_KEY_REF_PARAM);
                            wallKeyRefParam.Set(0);//0为墙中心线与绘制线重合
                            wallSpec.Add(roomEdges[i].elemId);
                            isExtra.Add(false);

                            patternEdge.Add(roomEdges[i].myLine);
                        }
                        else
                        {
                            Curve tem_Curve = null;
                            try
                            {
                                tem_Curve = VerTools.CreateLineBound(app.Application.Create, roomEdges[i].myLine.pt1, roomEdges[i].myLine.pt2);
                            }
                            catch (Exception e)
                            {
                                ts_1.Commit();
                                continue;
                            }

                            // Other-category edges get a straight wall with both joins off and
                            // isExtra true.
                            Wall decoWall = VerTools.CreateWall(doc, tem_Curve, decoWallType, roomLevel, decoWallHeight, 0, false, false);

                            Parameter decoWallSetLocationCurveOffset = decoWall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);
                            decoWallSetLocationCurveOffset.Set(decoWallBottomOffset / 304.8);
                            WallUtils.DisallowWallJoinAtEnd(decoWall, 0);
                            WallUtils.DisallowWallJoinAtEnd(decoWall, 1);
                            Parameter decoOrNonDecoFlip = decoWall.get_Parameter(BuiltInParameter.WALL_KEY_REF_PARAM);
                            decoOrNonDecoFlip.Set(0);//0为墙中心线与绘制线重合
                            decoWalls.Add(decoWall);
                            decoWalls_reverse.Add(decoWall);
                            wallSpec.Add(roomEdges[i].elemId);
                            isExtra.Add(true);
                            patternEdge.Add(roomEdges[i].myLine);
                        }
                        ts_1.Commit();
                        #endregion
                    }
                }
                #endregion

                #region 连接墙体
                // End-join rules for the inner walls are set in one transaction after all of them
                // exist.
                Transaction ts1 = new Transaction(doc, "Join Walls' Endings");
                FailureHandlingOptions failOp2 = ts1.GetFailureHandlingOptions();
                FailureHandler pPlugin2 = new FailureHandler();
                failOp2.SetFailuresPreprocessor(pPlugin2);
                failOp2.SetClearAfterRollback(true);
                ts1.SetFailureHandlingOptions(failOp2);
                ts1.Start();
                {
                    for (int a = 0; a < decoWalls_reverse.Count; a++)
                    {
                        if (isExtra[a] == false)
                        {
                            #region 允许常规墙连接时的墙体相交关系
                            try
                            {
                                WallUtils.AllowWallJoinAtEnd(decoWalls_reverse[a], 0);
                                WallUtils.AllowWallJoinAtEnd(decoWalls_reverse[a], 1);
                            }
                            catch (Exception e)
                            { }
                            #endregion
                        }
                        else
                        {
                            #region 判断墙体连接顺序

                            XYZ nextRoomEdgePoint = null;
                            // Neighbour end points come from the created walls' edges with
                            // wrap-around, so skipped edges do not break adjacency.
                            if (a != decoWalls_reverse.Count - 1)
                            {
                                nextRoomEdgePoint = patternEdge[a + 1].pt2;
                            }
                            else
                            {
                                nextRoomEdgePoint = patternEdge[0].pt2;
                            }
                            XYZ lastRoomEdgePoint = null;
                            if (a != 0)
                            {
                                lastRoomEdgePoint = patternEdge[a - 1].pt1;
                            }
                            else
                            {
                                lastRoomEdgePoint = patternEdge[patternEdge.Count - 1].pt1;
                            }
                            // Same side for both neighbours allows both ends; mixed sides allow
                            // only one end, chosen by the side of the next neighbour.
                            if (MF.PointOnLineWhichSide2D(nextRoomEdgePoint, patternEdge[a]) == "L" && MF.PointOnLineWhichSide2D(lastRoomEdgePoint, patternEdge[a]) == "L" || MF.PointOnLineWhichSide2D(nextRoomEdgePoint, patternEdge[a]) == "R" && MF.PointOnLineWhichSide2D(lastRoomEdgePoint, patternEdge[a]) == "R")
                            {
                                try
                                {
                                    WallUtils.AllowWallJoinAtEnd(decoWalls_reverse[a], 0);
                                    WallUtils.AllowWallJoinAtEnd(decoWalls_reverse[a], 1);
                                }
                                catch (Exception e)
                                { }
                            }
                            else
                            {
                                if (MF.PointOnLineWhichSide2D(nextRoomEdgePoint, patternEdge[a]) == "R")
                                {
                                    try
                                    {
                                        WallUtils.DisallowWallJoinAtEnd(decoWalls_reverse[a], 0);
                                        WallUtils.AllowWallJoinAtEnd(decoWalls_reverse[a], 1);
                                    }
                                    catch (Exception e)
                                    { }
                                }
                                else if (MF.PointOnLineWhichSide2D(nextRoomEdgePoint, patternEdge[a]) == "L")
                                {
                                    try
                                    {
                                        WallUtils.AllowWallJoinAtEnd(decoWalls_reverse[a], 0);
                                        WallUtils.DisallowWallJoinAtEnd(decoWalls_reverse[a], 1);
                                    }
                                    catch (Exception e)
                                    { }
                                }

                            }
                            #endregion
                        }
                    }
                    ts1.Commit();
                }
                #endregion
            }
            #region 界面出发这个事务，为了下面创建踢脚线的容错机制，不加会报错
            {
                Parameter genLimitOffset = null;
                double flor_ceiliong_DeltaH = 0;
            #endregion

                #region 创建楼板、吊顶等
                #region 创建踢脚线/天花线
                // Each inner finish wall gets a sweep in its own transaction with the dialog's
                // distances, family symbol and room level.
                if (isCreatWreepCheck)
                {
                    genLimitOffset = ft.get_Parameter(BuiltInParameter.FLOOR_ATTR_DEFAULT_THICKNESS_PARAM);
                    flor_ceiliong_DeltaH = genLimitOffset.AsDouble();
                    flor_ceiliong_DeltaH = 0;
                    for (int i2 = 0; i2 < decoWalls_reverse.Count; i2++)
                    {
                        Transaction ts2 = new Transaction(doc, "Creat WallSweep");
                        FailureHandlingOptions failOp3 = ts2.GetFailureHandlingOptions();
                        FailureHandler pPlugin3 = new FailureHandler();
                        failOp3.SetFailuresPreprocessor(pPlugin3);
                        failOp3.SetClearAfterRollback(true);
                        ts2.SetFailureHandlingOptions(failOp3);
                        ts2.Start();
                        MF.CreatWallSweep(doc, decoWalls_reverse[i2], (dis_Wallsweep_and_Floor + flor_ceiliong_DeltaH), dis_Wallsweep_and_Wall, fs, IsDefaultSweep, roomLevel);
                        ts2.Commit();
                    }
                }
            }
            #endregion
            #endregion
        }

        /// <summary>
        /// One boundary edge as the methods here need it: plan segment, category of the element
        /// behind it, and an id. Category stays INVALID when the segment has no element or the
        /// element's category is none of walls, columns or structural columns.
        /// </summary>
        private struct InnerEdges
        {
            public MyLine myLine;
            public BuiltInCategory elemBIC;
            /// <summary>
            /// For walls this is the wall instance id, which Creat resolves to the host wall; for
            /// columns and other elements it is the id of the element's type; zero when the segment
            /// has no element.
            /// </summary>
            public int elemId;
            public InnerEdges(MyLine myLine, BuiltInCategory elemBIC, int elemId)
            {
                this.myLine = myLine;
                this.elemBIC = elemBIC;
                this.elemId = elemId;
            }
        }
        
        /// <summary>
        /// Reads the room boundary with the chosen location, regroups the segments into closed
        /// loops and treats the loop with the largest area as the outer outline. The unshifted
        /// outer loop goes to originalEdges, each other loop becomes a floor opening and an offset
        /// inner outline, and the offset outer loop is returned. The ref lists are appended to, so
        /// callers pass fresh lists.
        /// </summary>
        private List<InnerEdges> GetRoomInnerObjects(Document doc, Room room, WallType decoWall, ref List<CurveArray> floorOpeningCurve, ref List<InnerEdges> originalEdges, ref List<List<InnerEdges>> innerObjectOutLine, int floorBoundaryLocation)
        {
            List<InnerEdges> outEdges = new List<InnerEdges>();
            SpatialElementBoundaryOptions spatialElementBoundaryOptions = new SpatialElementBoundaryOptions();
            // Codes 1, 2 and 3 pick Center, CoreBoundary and Finish; -1 picks CoreCenter. Any
            // other value leaves the options' default location.
            if (floorBoundaryLocation == 1)
            {
                spatialElementBoundaryOptions.SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Center;
            }
            else if (floorBoundaryLocation == 2)
            {
                spatialElementBoundaryOptions.SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.CoreBoundary;
            }
            else if (floorBoundaryLocation == 3)
            {
                spatialElementBoundaryOptions.SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish;
            }
            else if (floorBoundaryLocation == -1)
            {
                spatialElementBoundaryOptions.SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.CoreCenter;
            }
            // Revit returns one list per boundary loop, but the code below flattens them and
            // regroups by end points.
            IList<IList<BoundarySegment>> segments = room.GetBoundarySegments(spatialElementBoundaryOptions);
            foreach (IList<BoundarySegment> loop in segments)
            {
                foreach (BoundarySegment segment in loop)
                {
                    BuiltInCategory bic = BuiltInCategory.INVALID;
                    int elemId = 0;
                    // Segments with no bounding element, such as room separation lines, keep
                    // category INVALID and id 0.
                    if (segment.Element != null)
                    {
                        // The category test runs on the type element of the bounding element, not
                        // on the element itself.
                        Element e = VerTools.GetElement(doc, segment.Element.GetTypeId());
                        // When no type element is found the segment is not recorded at all.
                        if (e == null)
                            continue;
                        if (e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls)
                        {
                            bic = BuiltInCategory.OST_Walls;
                            elemId = segment.Element.Id.IntegerValue;
                        }
                        else if (e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns)
                        {
                            bic = BuiltInCategory.OST_Columns;
                            elemId = e.Id.IntegerValue;
                        }
                        else if (e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns)
                        {
                            bic = BuiltInCategory.OST_StructuralColumns;
                            elemId = e.Id.IntegerValue;
                        }
                        else
                        {
                            elemId = e.Id.IntegerValue;
                        }

                    }
                    // Only the segment's end points are stored, so an arced segment is kept as its
                    // chord here; arcs are rebuilt later from the host wall curve.
                    outEdges.Add(new InnerEdges(new MyLine(VerTools.GetCurveEndPoint(segment.Curve, 0), VerTools.GetCurveEndPoint(segment.Curve, 1)), bic, elemId));
                }
            }
            List<List<InnerEdges>> outEdgesGrup = new List<List<InnerEdges>>();
            // Loops are cut off the front of the flat list: the first edge whose pt2 meets pt1 of
            // edge 0 within 0.001 ft in plan closes a loop. Example: edges A(0,0)-(4,0),
            // B(4,0)-(4,3), C(4,3)-(0,0) close at i = 2, giving [A,B,C].
            for (int i = 1; i < outEdges.Count; i++)
            {
                if (MF.PointToPoint2DDis(outEdges[0].myLine.pt1, outEdges[i].myLine.pt2) < 0.001)
                {
                    List<InnerEdges> insetList = new List<InnerEdges>();
                    for (int j = 0; j <= i; j++)
                    {
                        insetList.Add(outEdges[j]);
                    }
                    outEdgesGrup.Add(insetList);
                    // The closed loop is removed and i reset to 0, so after the increment the
                    // search resumes at index 1 of what is left. Edges that never close a loop
                    // stay in outEdges and are not used.
                    outEdges.RemoveRange(0, i + 1);
                    i = 0;
                }
            }
            List<double> area = new List<double>();
            List<MyLine> edge3D = null;
            for (int i = 0; i < outEdgesGrup.Count; i++)
            {
                edge3D = new List<MyLine>();
                for (int j = 0; j < outEdgesGrup[i].Count(); j++)
                {
                    edge3D.Add(outEdgesGrup[i][j].myLine);
                }
                // Each loop's area is computed from the start points of its edges.
                area.Add(PolygonArea(edge3D));
            }
            // The first loop with the largest area is the outer boundary. With no closed loop,
            // FindIndex returns -1 and the indexing below throws.
            int maxAreaindex = area.FindIndex(delegate(double index) { return index == area.Max(); });
            // A copy of the unshifted outer loop becomes originalEdges, later the slab outline.
            originalEdges = new List<InnerEdges>(outEdgesGrup[maxAreaindex]);
            edge3D = new List<MyLine>();
            for (int i = 0; i < outEdgesGrup[maxAreaindex].Count(); i++)
            {
                edge3D.Add(outEdgesGrup[maxAreaindex][i].myLine);
            }
            MF.TxtOutPutSingle(edge3D, "groundOutS", 0);
            // Every non-outer loop becomes one CurveArray of straight lines in floorOpeningCurve,
            // in loop order.
            for (int i = 0; i < outEdgesGrup.Count(); i++)
            {
                CurveArray tempMaxFloorOpenCurveArray = new CurveArray();
                if (i != maxAreaindex)
                {
                    List<MyLine> edge3DOpen = new List<MyLine>();
                    for (int j = 0; j < outEdgesGrup[i].Count; j++)
                    {
                        Curve tempCurve = VerTools.CreateLineBound(doc.Application.Create, outEdgesGrup[i][j].myLine.pt1, outEdgesGrup[i][j].myLine.pt2);
                        MyLine tempLine = new MyLine(outEdgesGrup[i][j].myLine.pt1, outEdgesGrup[i][j].myLine.pt2);
                        edge3DOpen.Add(tempLine);
                        tempMaxFloorOpenCurveArray.Append(tempCurve);
                    }
                    floorOpeningCurve.Add(tempMaxFloorOpenCurveArray);
                    MF.TxtOutPutSingle(edge3DOpen, "open-" + i.ToString(), 0);
                }
            }
            for (int i = 0; i < outEdgesGrup.Count(); i++)
            {
                if (i != maxAreaindex)
                {
                    // Inner loops are offset by half the finish width like the outer one and
                    // appended to innerObjectOutLine, one list per loop.
                    innerObjectOutLine.Add(GetOutLine(outEdgesGrup[i], decoWall.Width / 2));
                }
            }
            List<InnerEdges> tempO;
            // The outer loop is offset by the same half width; the result is the edge list Creat
            // builds walls on.
            try
            {
                tempO = GetOutLine(outEdgesGrup[maxAreaindex], decoWall.Width / 2);
            }
            catch (Exception e)
            {
                tempO = GetOutLine(outEdgesGrup[maxAreaindex], decoWall.Width / 2);
            }
            return tempO;
        }

        /// <summary>
        /// Offsets every edge of a closed loop by offsetWidth to the R side given by
        /// parallel_lines, then trims neighbouring offset lines to meet at their crossing point so
        /// the offset loop stays closed. Collinear neighbours are left as they are. Category and id
        /// of each edge are carried over.
        /// </summary>
        private List<InnerEdges> GetOutLine(List<InnerEdges> loop, double offsetWidth)
        {
            List<InnerEdges> toolEdges = new List<InnerEdges>();
            double setBack = offsetWidth;
            // The first edge is offset on its own; its offset line seeds both the running previous
            // line and the copy kept for closing the loop at the end.
            parallel_lines pl = new parallel_lines(loop[0].myLine.pt1.X, loop[0].myLine.pt1.Y, loop[0].myLine.pt2.X, loop[0].myLine.pt2.Y, setBack);
            pl.Cal_parallel_lines();
            MyLine tempFirstOutLine = new MyLine(new XYZ(pl.LineStartRX, pl.LineStartRY, loop[0].myLine.pt1.Z), new XYZ(pl.LineEndRX, pl.LineEndRY, loop[0].myLine.pt2.Z));//谁跟谁相交，就取该内跨位置的外边界用于求交点
            MyLine lastOutLine = new MyLine(new XYZ(pl.LineStartRX, pl.LineStartRY, loop[0].myLine.pt1.Z), new XYZ(pl.LineEndRX, pl.LineEndRY, loop[0].myLine.pt2.Z));
            toolEdges.Add(new InnerEdges(tempFirstOutLine, loop[0].elemBIC, loop[0].elemId));
            MyLine nextOutLine = new MyLine();
            for (int i = 1; i < loop.Count(); i++)
            {
                pl = new parallel_lines(loop[i].myLine.pt1.X, loop[i].myLine.pt1.Y, loop[i].myLine.pt2.X, loop[i].myLine.pt2.Y, setBack);
                pl.Cal_parallel_lines();
                nextOutLine = new MyLine(new XYZ(pl.LineStartRX, pl.LineStartRY, loop[i].myLine.pt1.Z), new XYZ(pl.LineEndRX, pl.LineEndRY, loop[i].myLine.pt2.Z));
                toolEdges.Add(new InnerEdges(nextOutLine, loop[i].elemBIC, loop[i].elemId));
                // Direction angles in degrees are compared; a difference under 0.001 or over
                // 359.999 means both offset lines run the same way and no corner is cut, and the
                // previous line simply moves on.
                double deltaAgnle = LineAngleCalculation(tempFirstOutLine.pt2.X - tempFirstOutLine.pt1.X, tempFirstOutLine.pt2.Y - tempFirstOutLine.pt1.Y) - LineAngleCalculation(nextOutLine.pt2.X - nextOutLine.pt1.X, nextOutLine.pt2.Y - nextOutLine.pt1.Y);
                if (Math.Abs(deltaAgnle) < 0.001 || Math.Abs(deltaAgnle) > 359.999)
                {
                    tempFirstOutLine = nextOutLine;
                }
                else
                {
                    int outIntersectionFlag = 0;//表示不相交
                    // Any non-zero flag means the infinite lines cross, even beyond the segments,
                    // so lines that overshoot or fall short are both brought to the corner.
                    // Example: offsets (0,0.1)-(4,0.1) and (3.9,0)-(3.9,3) meet at (3.9,0.1). Flag
                    // 0 changes nothing.
                    XYZ tempsectionPoint = LineCrossLine2D(tempFirstOutLine, nextOutLine, ref outIntersectionFlag);
                    if (outIntersectionFlag != 0)
                    {
                        // The previous edge keeps its start and ends at the crossing; the current
                        // edge starts there and keeps its end.
                        toolEdges[i - 1] = new InnerEdges(new MyLine(new XYZ(toolEdges[i - 1].myLine.pt1.X, toolEdges[i - 1].myLine.pt1.Y, toolEdges[i - 1].myLine.pt1.Z), tempsectionPoint), loop[i - 1].elemBIC, loop[i - 1].elemId);
                        toolEdges[i] = new InnerEdges(new MyLine(tempsectionPoint, new XYZ(toolEdges[i].myLine.pt2.X, toolEdges[i].myLine.pt2.Y, toolEdges[i].myLine.pt2.Z)), loop[i].elemBIC, loop[i].elemId);
                        tempFirstOutLine = nextOutLine;
                    }
                }
            }
            #region 末尾较线
            // Closes the loop: the last offset line is trimmed against the first one with the same
            // angle and crossing rules.
            double deltaLastAgnle = LineAngleCalculation(lastOutLine.pt2.X - lastOutLine.pt1.X, lastOutLine.pt2.Y - lastOutLine.pt1.Y) - LineAngleCalculation(nextOutLine.pt2.X - nextOutLine.pt1.X, nextOutLine.pt2.Y - nextOutLine.pt1.Y);
            if (!(Math.Abs(deltaLastAgnle) < 0.001) && !(Math.Abs(deltaLastAgnle) > 359.999))
            {
                int outIntersectionFlag = 0;//表示不相交
                XYZ tempsectionPoint = LineCrossLine2D(lastOutLine, nextOutLine, ref outIntersectionFlag);
                if (outIntersectionFlag != 0)
                {
                    toolEdges[loop.Count() - 1] = new InnerEdges(new MyLine(new XYZ(toolEdges[loop.Count() - 1].myLine.pt1.X, toolEdges[loop.Count() - 1].myLine.pt1.Y, toolEdges[loop.Count() - 1].myLine.pt1.Z), tempsectionPoint), loop[loop.Count() - 1].elemBIC, loop[loop.Count() - 1].elemId);
                    toolEdges[0] = new InnerEdges(new MyLine(tempsectionPoint, new XYZ(toolEdges[0].myLine.pt2.X, toolEdges[0].myLine.pt2.Y, toolEdges[0].myLine.pt2.Z)), loop[0].elemBIC, loop[0].elemId);
                }
            }
            #endregion
            return toolEdges;
        }

        /// <summary>
        /// Builds one slab from a boundary loop. Curves are chained end to end, host walls with
        /// arced location curves become arcs, and the slab is made with NewFloor, then given
        /// offsetV as its height offset. Exceptions inside the slab call are swallowed and the
        /// transaction commits anyway, so one failed slab does not stop the run.
        /// </summary>
        private void CreatFloor_or_Ceiling(Document doc, List<InnerEdges> roomEdges, FloorType ft, Level roomLevel, bool bofloor, double offsetV, List<CurveArray> floorOpeningCurve)
        {
            CurveArray curvaray = new CurveArray();
            // Each curve starts where the previous one ended, firstPT, and ends at the current
            // edge's pt2, so the chain stays connected even when boundary segments do not meet
            // exactly.
            XYZ firstPT = roomEdges[0].myLine.pt1;
            for (int i = 0; i < roomEdges.Count; i++)
            {
                if (roomEdges[i].elemBIC == BuiltInCategory.OST_Walls)
                {
                    #region 填充楼板轮廓
                    ElementId idWall = new ElementId(roomEdges[i].elemId);
                    Element eWall = VerTools.GetElement(doc, idWall);
                    Wall wall = eWall as Wall;
                    LocationCurve lo = wall.Location as LocationCurve;
                    Curve wallCurve = lo.Curve;
                    Arc arc = null;
                    XYZ center = null;
                    // Arced host walls replace their chord with an arc through the chain point,
                    // the next edge's start and the host midpoint moved toward the centre.
                    if (wallCurve is Arc)
                    {
                        XYZ firstPt = VerTools.GetCurveEndPoint(wallCurve, 0);
                        XYZ secondPt = VerTools.GetCurveEndPoint(wallCurve, 1);
                        // Arced edges shorter than 0.1 ft are left out of the chain; the next
                        // curve then starts from the old chain point.
                        if (roomEdges[i].myLine.pt1.DistanceTo(roomEdges[i].myLine.pt2) < 0.1)
                        {
                            continue;
                        }
                        XYZ wallMidPoint = wallCurve.Evaluate(0.5, true);
                        arc = wallCurve as Arc;
                        center = arc.Center;
                        Line l = VerTools.CreateLineBound(doc.Application.Create, firstPt, center);
                        // Example: radius 6 ft and wall width 0.5 ft give 0.25/6, so the midpoint
                        // moves 0.25 ft toward the centre.
                        double minusDistPercent = wall.Width * 0.5 / l.Length;
                        firstPt = VerTools.GetCurveEndPoint(VerTools.CreateLineBound(doc.Application.Create, l.Evaluate(minusDistPercent, true), center), 0);
                        l = VerTools.CreateLineBound(doc.Application.Create, secondPt, center);
                        secondPt = VerTools.GetCurveEndPoint(VerTools.CreateLineBound(doc.Application.Create, l.Evaluate(minusDistPercent, true), center), 0);
                        l = VerTools.CreateLineBound(doc.Application.Create, wallMidPoint, center);
                        wallMidPoint = VerTools.GetCurveEndPoint(VerTools.CreateLineBound(doc.Application.Create, l.Evaluate(minusDistPercent, true), center), 0);

                        // The last edge wraps to the first edge's start, closing the loop.
                        if (i != roomEdges.Count - 1)
                        {
                            arc = VerTools.CreateArc(doc.Application.Create, firstPT, roomEdges[i + 1].myLine.pt1, wallMidPoint);
                        }
                        else
                        {
                            arc = VerTools.CreateArc(doc.Application.Create, firstPT, roomEdges[0].myLine.pt1, wallMidPoint);
                        }

                        curvaray.Append(arc);
                        // The chain point advances to the arc's end so the next curve starts
                        // exactly there.
                        firstPT = VerTools.GetCurveEndPoint(arc, 1);
                    }
                    else
                    {
                        curvaray.Append(VerTools.CreateLineBound(doc.Application.Create, firstPT, roomEdges[i].myLine.pt2));
                        firstPT = roomEdges[i].myLine.pt2;
                    }
                    #endregion
                }
                else
                {
                    curvaray.Append(VerTools.CreateLineBound(doc.Application.Create, firstPT, roomEdges[i].myLine.pt2));
                    firstPT = roomEdges[i].myLine.pt2;
                }
            }
            XYZ extrudeDir = null;
            // The direction vector passed to NewFloor is +Z for floors and -Z for ceilings.
            if (bofloor)
            {
                extrudeDir = new XYZ(0, 0, 1);//floor
            }
            else
            {
                extrudeDir = new XYZ(0, 0, -1);//ceiling
            }
            // Own transaction with a FailureHandler preprocessor; it commits even when slab
            // creation threw and nothing was made.
            Transaction ts1 = new Transaction(doc, "Floor");
            FailureHandlingOptions failOp2 = ts1.GetFailureHandlingOptions();
            FailureHandler pPlugin2 = new FailureHandler();
            failOp2.SetFailuresPreprocessor(pPlugin2);
            failOp2.SetClearAfterRollback(true);
            ts1.SetFailureHandlingOptions(failOp2);
            ts1.Start();
            Floor flr = null;
            try
            {
                // NewFloor takes the chained curves, slab type, level and the non-structural flag;
                // the level is resolved through VerTools.GetLevel.
                flr = doc.Create.NewFloor(curvaray, ft, VerTools.GetLevel(roomLevel), false, extrudeDir);
                Parameter genLimitOffset = flr.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
                // The offset is set as a string, which Revit parses in the project's display
                // units; the callers build it in millimetres.
                genLimitOffset.SetValueString(offsetV.ToString());
            }
            catch (Exception e)
            {

            }
            ts1.Commit();
        }
        #region 几何计算函数体
        /// <summary>
        /// Shared helper instance used by the methods above for side-of-line tests, plan distances
        /// and sweep creation.
        /// </summary>
        private MyFuntions_struct_class.MyFuntions MF = new MyFuntions_struct_class.MyFuntions();

        /// <summary>
        /// Height from base constraint plus base offset to top constraint plus top offset. When the
        /// top parameter exists but names no level, as for an unconnected wall, the user height is
        /// returned instead; when the wall has no such parameter the result is 0.
        /// </summary>
        public double GetWallHeight(Document doc, Wall wall)
        {
            Parameter baseLevelP = wall.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT);
            ElementId baseLevelId = baseLevelP.AsElementId();
            Level baseLevel = VerTools.GetElement(doc, baseLevelId) as Level;
            Parameter baseOffsetP = wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);
            double baseLevelElevation = baseLevel.Elevation + baseOffsetP.AsDouble();
            double wallHeight = 0;
            Parameter topLevelP = wall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE);
            if (topLevelP != null)
            {
                ElementId topLevelId = topLevelP.AsElementId();
                Level topLevel = VerTools.GetElement(doc, topLevelId) as Level;
                if (topLevel != null)
                {
                    Parameter topoffsetP = wall.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET);
                    double topLevelElevation = topLevel.Elevation + topoffsetP.AsDouble();
                    // Example: base level 0 with offset 0.5 ft and top level 10 ft with offset -1
                    // ft give 9 - 0.5 = 8.5 ft.
                    wallHeight = topLevelElevation - baseLevelElevation;
                }
                else
                {
                    wallHeight = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble();
                }
            }
            return wallHeight;
        }
        /// <summary>
        /// Measures a wall as the spread between the highest and lowest edge end point Z of its
        /// solids, the full vertical extent of its geometry. A wall with no solid edges leaves the
        /// list empty and the indexing throws.
        /// </summary>
        public double GetWallHeightFromGeometry(Document doc, Wall wall) //高程差
        {
            Options op = new Options();
            op.ComputeReferences = true;
            GeometryElement eles = wall.get_Geometry(op);
            List<double> allVertexsZpoint = new List<double>();
            foreach (GeometryObject geom in VerTools.GetGeometryElement(eles))
            {
                Solid solid = geom as Solid;
                if (solid != null)
                {
                    if (solid.Faces.Size == 0)
                        continue;
                    foreach (Face face in solid.Faces)
                    {
                        EdgeArrayArray loops = face.EdgeLoops;
                        foreach (EdgeArray loop in loops)
                        {
                            foreach (Edge edge in loop)
                            {
                                allVertexsZpoint.Add(VerTools.GetCurveEndPoint(edge.AsCurve(), 0).Z);
                                allVertexsZpoint.Add(VerTools.GetCurveEndPoint(edge.AsCurve(), 1).Z);
                            }
                        }
                    }
                }
            }
            // Sorted descending, so index 0 is the top and the last entry the bottom. Example: Z
            // values 0, 3 and 9.5 give 9.5.
            allVertexsZpoint.Sort(delegate(double x, double y) { return y.CompareTo(x); });
            return allVertexsZpoint[0] - allVertexsZpoint[allVertexsZpoint.Count - 1];
        }
        /// <summary>
        /// Direction angle of (DeltaX, DeltaY) in degrees, from 0 up to but not including 360,
        /// anticlockwise from +X. Axis directions are handled first so no division by zero happens
        /// there; both deltas zero fall through to the arctangent of 0/0, which yields NaN.
        /// </summary>
        public double LineAngleCalculation(double DeltaX, double DeltaY)
        {
            double AngleC = 0;
            //判断直线的斜率是否存在
            if (DeltaY == 0 && DeltaX > 0)//C点在x轴正向
            {
                AngleC = 0;
            }
            else if (DeltaY == 0 && DeltaX < 0)//C点在x轴负向
            {
                AngleC = 180;
            }
            else if (DeltaX == 0 && DeltaY > 0)//C点在y正向轴上
            {
                AngleC = 90;
            }
            else if (DeltaX == 0 && DeltaY < 0)//C点在y轴负向
            {
                AngleC = 270;
            }
            else//斜率存在
            {
                // Atan gives -90 to 90 degrees; the quadrant branches below map it onto the full
                // circle. Example: (-1,1) gives -45 + 180 = 135, and (1,-1) gives -45 + 360 = 315.
                AngleC = Math.Atan(DeltaY / DeltaX) * 180.0 / Math.PI;
                if (DeltaX > 0 && DeltaY > 0)//1象限
                {
                }
                else if (DeltaX < 0 && DeltaY > 0)//2象限
                {
                    AngleC = 180 + AngleC;
                }
                else if (DeltaX < 0 && DeltaY < 0)//3象限
                {
                    AngleC = 180 + AngleC;
                }
                else if (DeltaX > 0 && DeltaY < 0)//4象限
                {
                    AngleC = 360 + AngleC;
                }
            }
            return AngleC;
        }
        /// <summary>
        /// Solves two segments as parametric lines and returns the crossing of the infinite lines,
        /// with Z from line1's start. The flag tells where it lies: 0 parallel (point left at
        /// origin), 1 inside both segments, 2 only on line1, 3 only on line2, 4 outside both.
        /// Example: (0,0)-(2,0) and (1,-1)-(1,1) give parameters 0.5 and 0.5, point (1,0), flag 1.
        /// </summary>
        private XYZ LineCrossLine2D(MyLine line1, MyLine line2, ref int intersectionFlag)//直线cd于线段ab的交点坐标ca、cb、da、db任意两个的REF比值相等，且都在0~1范围内
        {
            XYZ pointIntersectioned = new XYZ();
            double tempLeft = (line2.pt2.X - line2.pt1.X) * (line1.pt2.Y - line1.pt1.Y) - (line1.pt2.X - line1.pt1.X) * (line2.pt2.Y - line2.pt1.Y);
            // The parallel test uses the raw cross product of the two direction vectors, so its
            // strictness depends on segment lengths; short segments count as parallel at steeper
            // angles.
            if (Math.Abs(tempLeft) < 0.001)
            {
                intersectionFlag = 0;
            }
            else
            {
                double tempCA_Ref = ((line2.pt2.X - line2.pt1.X) * (line2.pt1.Y - line1.pt1.Y) - (line2.pt1.X - line1.pt1.X) * (line2.pt2.Y - line2.pt1.Y)) / tempLeft;
                double tempDA_Ref = ((line1.pt2.X - line1.pt1.X) * (line2.pt1.Y - line1.pt1.Y) - (line2.pt1.X - line1.pt1.X) * (line1.pt2.Y - line1.pt1.Y)) / tempLeft;
                // tempCA_Ref is the parameter along line1 and tempDA_Ref the one along line2, each
                // 0 at the start and 1 at the end of its segment.
                pointIntersectioned = new XYZ(line1.pt1.X + (line1.pt2.X - line1.pt1.X) * tempCA_Ref, line1.pt1.Y +  (line1.pt2.Y - line1.pt1.Y) * tempCA_Ref, line1.pt1.Z);
                if (tempCA_Ref >= 0 && tempCA_Ref <= 1)
                {
                    if (tempDA_Ref >= 0 && tempDA_Ref <= 1)
                    {
                        intersectionFlag = 1;
                    }
                    else
                    {
                        intersectionFlag = 2;
                    }
                }
                else if (tempDA_Ref >= 0 && tempDA_Ref <= 1)
                {
                    intersectionFlag = 3;
                }
                else
                {
                    intersectionFlag = 4;
                }
            }
            return pointIntersectioned;
        }
        /// <summary>
        /// True when the plan directions of both lines are parallel or opposite, by a cross product
        /// under 0.001. The product is not normalised, so the allowed angle grows as lines get
        /// shorter, and a zero-length line counts as parallel to anything.
        /// </summary>
        public bool boParaLine(MyLine L1, MyLine L2)
        {
            
            double L1Y = L1.pt2.Y - L1.pt1.Y;
            double L1X = L1.pt1.X - L1.pt2.X;

            double L2Y = L2.pt2.Y - L2.pt1.Y;
            double L2X = L2.pt1.X - L2.pt2.X;

            // With the X terms stored negated, D equals dx1*dy2 - dy1*dx2. Example: (0,0)-(1,0)
            // against (0,1)-(3,1.0002) gives 0.0002, so they count as parallel.
            double D = L1Y * L2X - L2Y * L1X;

            if (Math.Abs(D) < 0.001)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Shoelace area of the polygon formed by the edges' start points in order; fewer than
        /// three edges give 0. Direction of travel does not matter because the absolute value is
        /// taken.
        /// </summary>
        private double PolygonArea(List<MyLine> edge3D)
        {
            double area = 0;
            if (edge3D.Count < 3) // 不能构成一个多边形
                return 0;
            // The term for vertex 0 uses the last and the second vertex as its neighbours; the
            // loop handles the rest with wrap-around through the modulo.
            area = edge3D[0].pt1.Y * (edge3D[edge3D.Count - 1].pt1.X - edge3D[1].pt1.X);
            for (int i = 1; i < edge3D.Count; i++)
            {
                // Example: square (0,0),(2,0),(2,2),(0,2) gives terms 0, 0, 2*(2-0) = 4 and
                // 2*(2-0) = 4; 8 halved is 4.
                area += edge3D[i].pt1.Y * (edge3D[i - 1].pt1.X - edge3D[(i + 1) % edge3D.Count].pt1.X);
            }
            return area = Math.Abs(area) * 0.5;
        }
        #endregion
    }
}
