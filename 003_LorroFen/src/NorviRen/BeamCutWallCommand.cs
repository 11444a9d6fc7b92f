/*
 * Lowers the tops of selected walls so that each one stops at the underside of a beam or floor
 * found above it, in either the host model or a linked model. Execute gathers walls from the
 * preselection or an interactive pick. It then opens one transaction and hands each wall to
 * BeamCutWall or LinkedBeamCutWall, according to the dialog's beamFloorHost value. Both methods
 * extrude a small square around the wall's midpoint from its base to past its top, and collect the
 * structural framing that touches that solid. They keep beams running parallel to the wall, or
 * concentric with it for arcs, and fall back to the highest floor underside when no beam is hit.
 * The chosen elevation is written back as a new top offset or unconnected height; the linked path
 * maps points through the link transform using lists that Execute builds once.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ColumnGrid;


namespace NorviRen
{
    /// <summary>
    /// 梁裁剪墙. 
    /// 只能裁剪与梁同方向的墙,否则会出问题
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class BeamCutWallCommand : IExternalCommand
    {
        /// <summary>
        /// Returns Cancelled when the licence check fails, when the dialog is cancelled, or when
        /// picking throws. Otherwise it returns Succeeded even if some walls were left unchanged,
        /// because the bool results of the two cutting methods are ignored.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
        {
            if (License.HaveLicense() == false)
            {
                return Result.Cancelled;
            }
            UIApplication uiApp = commandData.Application;
            Document doc = uiApp.ActiveUIDocument.Document;
            FormBeamFloorCutWall frm = new FormBeamFloorCutWall();
            // The dialog must close with a result other than Cancel; its beamFloorHost field is
            // read later to choose between the host path and the linked path.
            if (frm.ShowDialog() == DialogResult.Cancel) { return Result.Cancelled; }
            Selection sel = uiApp.ActiveUIDocument.Selection;
            List<Wall> wallList = new List<Wall>();
            List<Wall> topJoinList = new List<Wall>();   //存放与限制高度墙附着的墙
            // The preselection is read first, and elements that are not walls are skipped. The
            // IsWallJoinedToTop check happens only here, so walls picked interactively below never
            // reach topJoinList or the report dialog.
            if (VerTools.GetSelectionSet(sel, doc).Size > 0)
            {
                foreach (Element ele in VerTools.GetSelectionSet(sel, doc))
                {
                    if (ele as Wall != null)
                    {
                        wallList.Add(ele as Wall);
                        Wall wall = ele as Wall;
                        // A wall flagged here is still cut like the others; it is only remembered
                        // so the user can be told about it after the commit.
                        bool isJoinedToTop = Autodesk.Revit.DB.IFC.ExporterIFCUtils.IsWallJoinedToTop(wall);
                        if (isJoinedToTop == true)
                        {
                            topJoinList.Add(wall);
                        }
                    }
                }
            }
            // The interactive pick runs only when the preselection held no walls. WallFilter
            // limits what can be picked; pressing Esc throws OperationCanceledException, and both
            // catch blocks end the command before any transaction exists.
            if (wallList.Count < 1)
            {
                try
                {
                    IList<Reference> pkrs = sel.PickObjects(ObjectType.Element, new WallFilter(), "请选择需要被梁和板切割的墙，可窗选，点选。选择结束后点击选项栏的 结束 按钮");
                    foreach (Reference pkref in pkrs)
                    {
                        Wall w = doc.GetElement(pkref) as Wall;
                        if (w != null)
                        {
                            wallList.Add(w);
                        }
                    }

                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    return Result.Cancelled;
                }
                catch (Exception)
                {
                    return Result.Cancelled;
                }
            }
            // The transaction starts only after selection has finished, and all walls are changed
            // inside it, so the whole batch commits as one step.
            Transaction t = new Transaction(doc);
            t.Start("BeamCutWall");


            //链接模型提取
            List<ElementId> linkedModelList = new List<ElementId>();
            List<XYZ> linkedMaxList = new List<XYZ>();
            List<XYZ> linkedMinList = new List<XYZ>();
            // Every RevitLinkInstance with a bounding box in the active view is recorded, and the
            // three lists stay parallel by index. A link whose box is null in that view is left
            // out, so walls lying over it can never be matched in LinkedBeamCutWall.
            if (frm.beamFloorHost == 1)
            {
                FilteredElementCollector linkedModel = new FilteredElementCollector(doc);
                linkedModel.OfClass(typeof(RevitLinkInstance));
                foreach (Element e in linkedModel)
                {
                    BoundingBoxXYZ bound = e.get_BoundingBox(doc.ActiveView);
                    if (bound != null)
                    {
                        linkedModelList.Add(e.Id);
                        linkedMaxList.Add(bound.Max);
                        linkedMinList.Add(bound.Min);
                    }
                }
            }
            ///批量裁剪墙,循环核心
            int colorfulTree = 0;
            // Each wall is handled on its own. A beamFloorHost value other than 0 or 1 leaves
            // every wall unchanged while still running the loop.
            foreach (Wall wall in wallList)
            {
                if (frm.beamFloorHost == 1)
                {
                    LinkedBeamCutWall(doc, wall, linkedModelList, linkedMaxList, linkedMinList, frm.beamFloorHost);
                }
                else if (frm.beamFloorHost == 0)
                {
                    BeamCutWall(doc, wall);
                }

                //让Revit显示最新的修改
                if (colorfulTree >= 10)
                {
                    colorfulTree = 0;
                    doc.Regenerate();
                }
                colorfulTree++;
            }
            t.Commit();
            // This runs after the commit, so the highlighted walls already carry their new
            // heights; answering Yes replaces the current selection with the attached walls.
            if (topJoinList.Count > 0)
            {
                TaskDialogResult r = TaskDialog.Show("结果报告", "由于一些墙与上部的天花板或楼板或屋顶做了附着，导致从视觉上这些墙没有被剪切。\r\n手动解除墙的附着属性，就会看到墙的高度自动贴到墙或板底\r\n高亮显示这些墙吗？", TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No);
                if (r == TaskDialogResult.Yes)
                {
                    VerTools.ClearSelection(sel);
                    foreach (Wall wa in topJoinList)
                    {
                        VerTools.AddToSelection(sel, wa);
                    }

                }
            }

            return Result.Succeeded;


        }


        /// <summary>
        /// 链接的梁切割墙
        /// </summary>
        /// <param name="wall">被批量切割的墙</param>
        /// <param name="beamFloorHost">1.梁板在链接模型中 0.梁板在主模型中</param>
        public bool LinkedBeamCutWall(Document doc, Wall wall, List<ElementId> linkedModelList, List<XYZ> linkedMaxList, List<XYZ> linkedMinList, int beamFloorHost)
        {
            bool jud = true;
            Level baseLevel = doc.GetElement(wall.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT).AsElementId()) as Level;
            double baseofset = wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble();
            // The base elevation is the base level plus the base offset; for example, a level at
            // 3.0 ft with an offset of 0.5 gives z = 3.5.
            double z = baseLevel.Elevation + baseofset;
            Parameter TopLevelCon = wall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE);
            ElementId TopLevelConValue = TopLevelCon.AsElementId();
            Level topLevel = null;
            double topofset = 0;
            double topz = 0;
            // An invalid WALL_HEIGHT_TYPE id means the wall has an unconnected height, so the top
            // is the base plus the user height: 3.5 + 10 = 13.5. Otherwise the top is the top
            // level's elevation plus the top offset.
            if (TopLevelConValue != ElementId.InvalidElementId)
            {
                topLevel = VerTools.GetElement(doc, TopLevelConValue) as Level;
                topofset = wall.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET).AsDouble();
                topz = topLevel.Elevation + topofset;
            }
            else
            {
                double twlheight = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble();
                topz = z + twlheight;
            }

            double height = topz - z;
            // The type width serves as the half-size of the search square, so thicker walls search
            // a wider area.
            double w = wall.WallType.Width;
            //获取墙的中心
            LocationCurve lc = wall.Location as LocationCurve;
            Curve wallCurve = lc.Curve;//判断圆弧还是直线
            XYZ pa = VerTools.GetCurveEndPoint(lc.Curve, 0);
            XYZ pb = VerTools.GetCurveEndPoint(lc.Curve, 1);
            //主对象是墙,梁和结构板均为连接model的元素
            RevitLinkInstance linkedModel = null;//获取墙的中心点在哪个文件中
            // With several links, the wall's start point pa must lie strictly inside a link's XY
            // box. If boxes overlap, the last matching link in the list wins, and a point lying
            // exactly on a box edge matches none.
            if (linkedModelList.Count == 1)//如果只有一个链接文档，则毋需判断在哪个链接文件中
            {
                linkedModel = VerTools.GetElement(doc, linkedModelList[0]) as RevitLinkInstance;
            }
            else//如果有多个链接文件，则需判断,因为元素不可能属于两个模型
            {
                for (int i = 0; i < linkedModelList.Count; i++)
                {
                    if (pa.X > linkedMinList[i].X && pa.Y > linkedMinList[i].Y && pa.X < linkedMaxList[i].X && pa.Y < linkedMaxList[i].Y)
                    {
                        linkedModel = VerTools.GetElement(doc, linkedModelList[i]) as RevitLinkInstance;
                    }
                }
            }

            if (linkedModel == null)
            {
                return false;
            }

            ElementId typeId = linkedModel.GetTypeId();
            RevitLinkType linkedType = VerTools.GetElement(doc, typeId) as RevitLinkType;
            string Lname = linkedType.Name;
            Document linkedDoc = null;
            linkedDoc = linkedModel.GetLinkDocument();
            // FromLinkTrans maps link coordinates to host coordinates; its inverse maps host
            // points into the link, where the beams and floors live.
            Transform FromLinkTrans = linkedModel.GetTransform();
            Transform ToLinkTrans = FromLinkTrans.Inverse;

            XYZ centerpoint = (pa + pb) * 0.5 + new XYZ(0, 0, baseofset);//墙的中心点
            // Maps the host-space midpoint with the link's inverse transform, so the search box is
            // placed in the link's coordinates.
            XYZ RvtcenterPoint = ToLinkTrans.OfPoint(centerpoint);//墙的中心点
            // The square is axis-aligned, with half-side w + 0.1 ft; a 0.656 ft (200 mm) wall
            // gives a half-side of 0.756, so the square is 1.512 ft across, centred on the
            // midpoint.
            XYZ big = new XYZ(RvtcenterPoint.X + w + 0.1, RvtcenterPoint.Y + w + 0.1, RvtcenterPoint.Z);
            XYZ min = new XYZ(RvtcenterPoint.X - w - 0.1, RvtcenterPoint.Y - w - 0.1, RvtcenterPoint.Z);

            // The four edges are listed head to tail at the same Z, so the loop closes and can be
            // extruded.
            Line lineTop = VerTools.CreateLineBound(doc.Application.Create, new XYZ(min.X, big.Y, big.Z), new XYZ(big.X, big.Y, big.Z));//上边线
            Line lineRight = VerTools.CreateLineBound(doc.Application.Create, new XYZ(big.X, big.Y, big.Z), new XYZ(big.X, min.Y, big.Z));//右边线
            Line lineBottom = VerTools.CreateLineBound(doc.Application.Create, new XYZ(big.X, min.Y, big.Z), new XYZ(min.X, min.Y, big.Z));//下边线
            Line lineLeft = VerTools.CreateLineBound(doc.Application.Create, new XYZ(min.X, min.Y, big.Z), new XYZ(min.X, big.Y, big.Z));//左边线


            CurveLoop baseLoop = new CurveLoop();
            baseLoop.Append(lineTop);
            baseLoop.Append(lineRight);
            baseLoop.Append(lineBottom);
            baseLoop.Append(lineLeft);

            IList<CurveLoop> curveLoopList = new List<CurveLoop>();
            curveLoopList.Add(baseLoop);

            // double.Parse throws if the stored setting is not numeric. The value extends the
            // solid above the wall top so that elements slightly higher are still caught; a
            // setting of 4 makes a 10 ft wall search a 14 ft tall solid.
            double emptyDis =double.Parse( OTSetting.Read("WallAlignBeamFloor", "EmptyDistance", "4", 500));
            Solid profileSolid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopList, new XYZ(0, 0, 1), height + emptyDis);//拉伸之前的矩形。添加循环的目标是将最下面的矩形向上拉伸

            // The collector runs on the link document, which matches the link-space solid built
            // above.
            FilteredElementCollector beamCollector = new FilteredElementCollector(linkedDoc);
            beamCollector.OfClass(typeof(Autodesk.Revit.DB.FamilyInstance)).OfCategory(BuiltInCategory.OST_StructuralFraming);
            ElementIntersectsSolidFilter Filter1 = new ElementIntersectsSolidFilter(profileSolid);
            beamCollector.WherePasses(Filter1);
            int i1 = beamCollector.ToElementIds().Count;
            FamilyInstance beam = null;
            double zz = 0;
            // The number of framing elements touching the solid picks the case: one beam is
            // checked directly, none falls back to floors, and several are filtered to the lowest
            // suitable one.
            if (i1 == 1)//如果等于1表示这区域只有一根梁。如果大于1，则表示有多根梁，为了考虑到这区域可能有柱，特此取的最下面板底为基准//如果是0则可能没有梁，需要采集最低的板，求得Z值
            {
                beam = beamCollector.FirstElement() as FamilyInstance;
                Curve bcurve = (beam.Location as LocationCurve).Curve;
                // A single beam must match the wall's curve type. Arcs count as matching when
                // their centres are less than 0.5 ft apart, and lines when they are nearly
                // parallel. A mismatch returns false without trying floors.
                if (wallCurve is Arc && bcurve is Arc)
                {
                    Arc arc1 = wallCurve as Arc;
                    Arc arc2 = bcurve as Arc;
                    if (arc1.Center.DistanceTo(arc2.Center) >= 0.5)
                    {
                        jud = false;
                        return jud;
                    }
                }
                else if (wallCurve is Line && bcurve is Line)
                {
                    XYZ p1 = VerTools.GetCurveEndPoint(wallCurve, 0) - VerTools.GetCurveEndPoint(wallCurve, 1);
                    XYZ p2 = VerTools.GetCurveEndPoint(bcurve, 0) - VerTools.GetCurveEndPoint(bcurve, 1);
                    // |sin| is near zero for both parallel and opposite directions, so reversed
                    // beams pass; 0.05 allows about 2.9 degrees of skew.
                    double angleN = System.Math.Abs(System.Math.Sin(p1.AngleTo(p2)));//判断墙和梁是否平行///一个向量叉乘另外一个向量等于0 表示两个向量平行
                    if (angleN > 0.05)
                    {
                        jud = false;
                        return jud;
                    }
                }
                else
                {
                    jud = false;
                    return jud;
                }
                // The beam's underside is the minimum Z of its model bounding box, in the link's
                // coordinates.
                BoundingBoxXYZ beamB = beam.get_BoundingBox(null);
                XYZ beamBmin = beamB.Min;
                zz = beamBmin.Z;
            }
            else
            {
                // Among the floors touching the solid, only the first bottom face of each is read,
                // and only planar faces count. The highest face origin wins, and it must be above
                // -50; if no face qualifies, the method returns false.
                if (i1 < 1)//用来求板
                {
                    FilteredElementCollector floorCollector = new FilteredElementCollector(linkedDoc);
                    floorCollector.OfClass(typeof(Floor));
                    floorCollector.WherePasses(Filter1);
                    double maxfloorz = -50;
                    PlanarFace pf = null;
                    foreach (Element ele in floorCollector)
                    {
                        Floor flo = ele as Floor;
                        IList<Reference> rs = HostObjectUtils.GetBottomFaces(flo);
                        Reference rf = rs[0];
                        PlanarFace bpf = ele.GetGeometryObjectFromReference(rf) as PlanarFace;
                        if (bpf != null && bpf.Origin.Z > maxfloorz)
                        {
                            maxfloorz = bpf.Origin.Z;
                            pf = bpf;
                        }

                    }
                    if (pf != null)
                    {
                        zz = pf.Origin.Z;
                    }
                    else
                    {
                        jud = false;
                        return jud;
                    }
                }
                else
                {
                    //求得多根梁，并求得最下面的梁的Z值为ZZ，判断下梁是不是与墙平行
                    double Zz = 100000;
                    double Zzu = 0;
                    //获取墙底标高
                    ElementId beLevelume = wall.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT).AsElementId();
                    Level le = VerTools.GetElement(doc, beLevelume) as Level;
                    double beOffset = wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble();
                    Zzu = le.Elevation + beOffset;

                    foreach (Element e3 in beamCollector)
                    {
                        beam = e3 as FamilyInstance;
                        Curve bcurve = (beam.Location as LocationCurve).Curve;
                        if (wallCurve is Arc && bcurve is Arc)
                        {
                            Arc arc1 = wallCurve as Arc;
                            Arc arc2 = bcurve as Arc;
                            if (arc1.Center.DistanceTo(arc2.Center) >= 0.5)
                            {
                                continue;
                            }
                        }
                        else if (wallCurve is Line && bcurve is Line)
                        {
                            XYZ p1 = VerTools.GetCurveEndPoint(wallCurve, 0) - VerTools.GetCurveEndPoint(wallCurve, 1);
                            XYZ p2 = VerTools.GetCurveEndPoint(bcurve, 0) - VerTools.GetCurveEndPoint(bcurve, 1);
                            double angleN = System.Math.Abs(System.Math.Sin(p1.AngleTo(p2)));//判断墙和梁是否平行///一个向量叉乘另外一个向量等于0 表示两个向量平行
                            if (angleN > 0.05)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            continue;
                        }
                        BoundingBoxXYZ beamB = beam.get_BoundingBox(null);
                        XYZ beamBmin = beamB.Min;
                        // For example, with Zzu = 0 and beam bottoms at 9.5, 10.8 and -1.0, the
                        // last is ignored because it is below the base, and Zz becomes 9.5.
                        if (Zz > beamBmin.Z && beamBmin.Z > Zzu)
                        {
                            Zz = beamBmin.Z;
                        }
                    }
                    // Zz is still above 99999 only if no beam passed both the curve test and the
                    // height test, so the wall is left untouched.
                    if (Zz > 99999)
                    {
                        jud = false;
                        return jud;
                    }
                    else
                    {
                        zz = Zz;
                    }
                }
            }
            // Only the Z value of the transformed point is kept. For a link that is only moved and
            // turned about the vertical axis, this is zz plus the link's vertical offset.
            XYZ ZZ = new XYZ(0, 0, zz);//只有主模型中的X和Y值，主模型的Z值是相对高度，而连接模型的Z值用主模型的任意XY都可以加上自身的Z值进行相对运算
            {
                XYZ RealPoint = FromLinkTrans.OfPoint(ZZ); //转换一下,论验证连接文件对于主文件为原点偏移，转成了经验值，关于其他的转换的方式，往后如果真有用到移来源VerT的blockTransferConv
                zz = RealPoint.Z;
                Parameter TopLevelConed = wall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE);
                Parameter twlheight = wall.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET);
                ElementId TopLevelConVal = TopLevelConed.AsElementId();
                // With a top level the new top offset is zz minus the level's elevation; zz = 9.5
                // under a level at 10 gives an offset of -0.5.
                if (TopLevelConVal != ElementId.InvalidElementId)
                {
                    Level tpl = VerTools.GetElement(doc, TopLevelConVal) as Level;
                    double newoffSet = zz - tpl.Elevation;
                    twlheight.Set(newoffSet);

                }
                else
                {

                    // The new unconnected height is the current height minus the distance from the
                    // wall's bounding-box top (in the active view) down to zz: 12 - (12 - 9.5) =
                    // 9.5.
                    Parameter uheight = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);
                    BoundingBoxXYZ wallB = wall.get_BoundingBox(doc.ActiveView);
                    double offset = uheight.AsDouble() - (wallB.Max.Z - zz);
                    uheight.Set(offset);
                }
                return true;
            }
        }

        /// <summary>
        /// 梁切割墙
        /// </summary>
        public bool BeamCutWall(Document doc, Wall wall)
        {
            bool jud = true;
            Level baseLevel = VerTools.GetElement(doc, wall.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT).AsElementId()) as Level;
            double baseofset = wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble();
            double z = baseLevel.Elevation + baseofset;
            Parameter TopLevelCon = wall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE);
            ElementId TopLevelConValue = TopLevelCon.AsElementId();
            Level topLevel = null;
            double topofset = 0;
            double topz = 0;
            if (TopLevelConValue != ElementId.InvalidElementId)
            {
                topLevel = VerTools.GetElement(doc, TopLevelConValue) as Level;
                topofset = wall.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET).AsDouble();
                topz = topLevel.Elevation + topofset;
            }
            else
            {
                double twlheight = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble();
                topz = z + twlheight;
            }

            double height = topz - z;
            LocationCurve lc = wall.Location as LocationCurve;
            Curve wallCurve = lc.Curve;//墙边线曲线
            XYZ pa = VerTools.GetCurveEndPoint(lc.Curve, 0);
            XYZ pb = VerTools.GetCurveEndPoint(lc.Curve, 1);
            double w = wall.WallType.Width;
            // For a 0.656 ft wall the half-side is 0.706, so the square is 1.412 ft across.
            double addw = 0.05;//每边扩大0.05外面；
            XYZ p = (pa + pb) * 0.5 + new XYZ(0, 0, baseofset);
            XYZ big = new XYZ(p.X + w + addw, p.Y + w + addw, p.Z);
            XYZ min = new XYZ(p.X - w - addw, p.Y - w - addw, p.Z);
            Line lineTop = VerTools.CreateLineBound(doc.Application.Create, new XYZ(min.X, big.Y, big.Z), new XYZ(big.X, big.Y, big.Z));
            Line lineRight = VerTools.CreateLineBound(doc.Application.Create, new XYZ(big.X, big.Y, big.Z), new XYZ(big.X, min.Y, big.Z));
            Line lineBottom = VerTools.CreateLineBound(doc.Application.Create, new XYZ(big.X, min.Y, big.Z), new XYZ(min.X, min.Y, big.Z));
            Line lineLeft = VerTools.CreateLineBound(doc.Application.Create, new XYZ(min.X, min.Y, big.Z), new XYZ(min.X, big.Y, big.Z));


            CurveLoop baseLoop = new CurveLoop();
            baseLoop.Append(lineTop);
            baseLoop.Append(lineRight);
            baseLoop.Append(lineBottom);
            baseLoop.Append(lineLeft);

            IList<CurveLoop> curveLoopList = new List<CurveLoop>();
            curveLoopList.Add(baseLoop);
            // Same setting and parsing as the linked path; a non-numeric value throws inside the
            // open transaction.
            double emptyDis = double.Parse(OTSetting.Read("WallAlignBeamFloor", "EmptyDistance", "4", 500));

            Solid profileSolid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopList, new XYZ(0, 0, 1), height + emptyDis);//拉伸矩形


            ElementIntersectsSolidFilter Filter1 = new ElementIntersectsSolidFilter(profileSolid);
            FilteredElementCollector allBeam = new FilteredElementCollector(doc);
            allBeam.OfClass(typeof(Autodesk.Revit.DB.FamilyInstance)).OfCategory(BuiltInCategory.OST_StructuralFraming);
            allBeam.WherePasses(Filter1);
            FamilyInstance beam = null;
            double zz = 0;//待选出的梁或板的标高(中间变量)
            int i1 = allBeam.ToElementIds().Count;
            // With no framing in the solid, the highest planar bottom face among the intersecting
            // floors supplies the height, using the same -50 starting value as the linked path.
            if (i1 < 1)
            {
                FilteredElementCollector beamCollector = new FilteredElementCollector(doc);
                beamCollector.OfClass(typeof(Floor));
                beamCollector.WherePasses(Filter1);
                double maxfloorz = -50;
                PlanarFace bfSelect = null;
                foreach (Element ele in beamCollector)
                {
                    Floor flo = ele as Floor;
                    IList<Reference> rs = HostObjectUtils.GetBottomFaces(flo);
                    Reference rf = rs[0];
                    PlanarFace bpf = ele.GetGeometryObjectFromReference(rf) as PlanarFace;
                    if (bpf != null)
                    {
                        if (bpf.Origin.Z > maxfloorz)
                        {
                            maxfloorz = bpf.Origin.Z;
                            bfSelect = bpf;
                        }
                    }
                }
                if (bfSelect != null)
                {
                    zz = bfSelect.Origin.Z;
                }
                else
                {
                    jud = false;
                    return jud;
                }
            }
            else if (i1 == 1)
            {
                beam = allBeam.FirstElement() as FamilyInstance;
                Curve bcurve = (beam.Location as LocationCurve).Curve;
                if (wallCurve is Arc && bcurve is Arc)
                {
                    Arc arc1 = wallCurve as Arc;
                    Arc arc2 = bcurve as Arc;
                    if (arc1.Center.DistanceTo(arc2.Center) >= 0.5)
                    {
                        jud = false;
                        return jud;
                    }
                }
                else if (wallCurve is Line && bcurve is Line)
                {
                    XYZ p1 = VerTools.GetCurveEndPoint(wallCurve, 0) - VerTools.GetCurveEndPoint(wallCurve, 1);
                    XYZ p2 = VerTools.GetCurveEndPoint(bcurve, 0) - VerTools.GetCurveEndPoint(bcurve, 1);
                    double angleN = System.Math.Abs(System.Math.Sin(p1.AngleTo(p2)));//判断墙和梁是否平行///一个向量叉乘另外一个向量等于0 表示两个向量平行
                    // 0.01 allows about 0.57 degrees of skew, tighter than the 0.05 used for
                    // linked beams.
                    if (angleN > 0.01)
                    {
                        jud = false;
                        return jud;
                    }
                }
                else
                {
                    jud = false;
                    return jud;
                }
                // This box comes from the active view in host coordinates, so zz needs no
                // conversion before it is written.
                BoundingBoxXYZ beamB = beam.get_BoundingBox(doc.ActiveView);
                XYZ beamBmin = beamB.Min;
                zz = beamBmin.Z;
            }
            else
            {
                // Same lowest-beam-above-base search as the linked path, using the wall base
                // elevation Zzu as the lower limit and 100000 as the sentinel.
                double Zz = 100000;
                double Zzu = 0;

                ElementId beLevelume = wall.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT).AsElementId();
                Level le = VerTools.GetElement(doc, beLevelume) as Level;
                double beOffset = wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble();
                Zzu = le.Elevation + beOffset;

                Autodesk.Revit.DB.FamilyInstance beamIn = null;
                foreach (Element e in allBeam)
                {
                    beamIn = e as FamilyInstance;
                    Curve bcurve = (beamIn.Location as LocationCurve).Curve;
                    if (wallCurve is Arc && bcurve is Arc)
                    {
                        Arc arc1 = wallCurve as Arc;
                        Arc arc2 = bcurve as Arc;
                        if (arc1.Center.DistanceTo(arc2.Center) >= 0.5)
                        {
                            continue;
                        }
                    }
                    else if (wallCurve is Line && bcurve is Line)
                    {

                        XYZ p1 = VerTools.GetCurveEndPoint(wallCurve, 0) - VerTools.GetCurveEndPoint(wallCurve, 1);
                        XYZ p2 = VerTools.GetCurveEndPoint(bcurve, 0) - VerTools.GetCurveEndPoint(bcurve, 1);
                        double angleN = System.Math.Abs(System.Math.Sin(p1.AngleTo(p2)));//判断墙和梁是否平行///一个向量叉乘另外一个向量等于0 表示两个向量平行
                        if (angleN > 0.01)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }
                    BoundingBoxXYZ beamBIn = beamIn.get_BoundingBox(doc.ActiveView);
                    XYZ beamBinm = beamBIn.Min;
                    if (Zz > beamBinm.Z && beamBinm.Z > Zzu)
                    {
                        Zz = beamBinm.Z;
                    }
                }
                // No beam passed both tests, so the method returns false before any parameter is
                // changed.
                if (Zz > 99999)
                {
                    jud = false;
                    return jud;
                }
                zz = Zz;
            }
            // Writes the result the same way as the linked path: a top offset relative to the top
            // level, or a reduced unconnected height measured from the wall's active-view box.
            Parameter TopLevelConed = wall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE);
            Parameter topOffset = wall.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET);
            ElementId TopLevelConVal = TopLevelConed.AsElementId();
            if (TopLevelConVal != ElementId.InvalidElementId)
            {
                Level tpl = VerTools.GetElement(doc, TopLevelConVal) as Level;
                double newoffSet = zz - tpl.Elevation;
                topOffset.Set(newoffSet);

            }
            else
            {
                Parameter uheight = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);
                BoundingBoxXYZ wallB = wall.get_BoundingBox(doc.ActiveView);
                double offset = uheight.AsDouble() - (wallB.Max.Z - zz);
                uheight.Set(offset);
            }
            // jud is still true here, because every false case has already returned.
            return jud;
        }
    }
}
