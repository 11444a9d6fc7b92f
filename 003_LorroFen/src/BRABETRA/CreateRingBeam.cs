/*
 * Revit external command that places ring beams, which are instances of the family named "圈梁",
 * along the tops and at intermediate heights of basic walls, and then joins each beam to its host
 * wall. Execute checks the licence and hands off to AddRingBeams. AddRingBeams opens one manual
 * transaction, gathers walls and wall widths, shows RingBeamForm, converts the chosen spacing and
 * passes the still-open transaction to PlaceRingBeams. PlaceRingBeams picks the walls and loads
 * the family. For each wall it probes the space below and above the top face to decide whether a
 * top beam is allowed, sizes the beam from m_sizes and builds it through CreateBeam. Middle and
 * lower beams go through ChangeIntersectedBeam, which lifts, trims, splits or deletes them around
 * doors, windows and rectangular openings. Settings travel through public static fields shared
 * with the form, so the form must run before placement reads them, and each return after the
 * transaction starts either commits or rolls it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using Autodesk.Revit.DB.IFC;

namespace BRABETRA
{
    /// <summary>
    /// 圈梁生成 命令
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CreateRingBeam : IExternalCommand
    {
        #region 成员
        /// <summary>
        /// 墙体宽度
        /// </summary>
        public static double m_width_wall = 0;
        /// <summary>
        /// 顶部生成圈梁
        /// </summary>
        public static bool m_isTop = false;
        /// <summary>
        /// 首先是否顶部生成圈梁
        /// </summary>
        public static bool m_first_isTop = false;
        /// <summary>
        /// 中部生成圈梁
        /// </summary>
        public static bool m_isMiddle = false;
        /// <summary>
        /// 底部生成圈梁
        /// </summary>
        public static bool m_isDouble = false;
        /// <summary>
        /// Document of the active UI document, set at the start of AddRingBeams; it is static so
        /// that the static ChangeIntersectedBeam can reach it, and it always holds the document of
        /// the most recent run.
        /// </summary>
        private static Document m_doc;
        /// <summary>
        /// Full path of the ring beam family file, built in PlaceRingBeams from the folder of the
        /// add-in assembly.
        /// </summary>
        private string familyDir1;
        /// <summary>
        /// Start point of the wall that ChangeIntersectedBeam is handling; it must be assigned
        /// before the sort there, because CompareFamilyInstanceDistance measures every element's
        /// distance from it.
        /// </summary>
        private static XYZ m_pt_wall_s;
        /// <summary>
        /// Set when the probe beam's default vertical justification is not 2; CreateBeam then sets
        /// every new beam to 2.
        /// </summary>
        private bool m_changeBeamLineToCenter;
        /// <summary>
        /// Set when a test extrusion over a wall top fails; after the commit it makes the collected
        /// m_strCannotCreateBeam text appear.
        /// </summary>
        private bool m_isCannotCreateBeam;
        #endregion

        #region API方法
        /// <summary>
        /// Runs the command only when one of the two licence checks passes; otherwise it shows a
        /// message and cancels before any transaction is opened.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            
            if (!(PurchasedLicense.GetAdvance() || License.HasADVGracePeriod()))
            {
                MessageBox.Show("本机没有模型深化功能授权");
                return Result.Cancelled;
            }
            return AddRingBeams(commandData);
        }

        /// <summary>
        /// 许可检查之后：窗体、再次检查许可、生成圈梁
        /// </summary>
        internal Result AddRingBeams(ExternalCommandData commandData)
        {
            UIApplication uiapp = commandData.Application;
            Autodesk.Revit.ApplicationServices.Application app = uiapp.Application;
            UIDocument uidoc = uiapp.ActiveUIDocument;
            // Stored in the static field so the static helpers below work on the same document.
            m_doc = uidoc.Document;

            // A single transaction spans the whole command; it stays open across the form and is
            // ended by PlaceRingBeams or by the early returns here.
            Transaction trans = new Transaction(m_doc, "创建圈梁");
            trans.Start();
            // m_list_beam collects the beams that are joined to their walls at the end, so each
            // run starts it empty.
            m_list_beam.Clear();
            FailureHandlingOptions failOps = trans.GetFailureHandlingOptions();
            // The preprocessor is attached to this transaction only, so it receives the failures
            // raised by the beam creation, moves and joins done inside it.
            DisappearJoinGeoWarning preproccessor = new DisappearJoinGeoWarning();
            failOps.SetFailuresPreprocessor(preproccessor);
            trans.SetFailureHandlingOptions(failOps);

            #region 获取Element变量
            // Only walls that pass the filter for the active design option are collected.
            ElementId activeDesignOption = DesignOption.GetActiveDesignOptionId(m_doc);
            ElementDesignOptionFilter designFilter = new ElementDesignOptionFilter(activeDesignOption);
            FilteredElementCollector wallCollector = new FilteredElementCollector(m_doc).OfClass(typeof(Wall)).WherePasses(designFilter);
            List<Wall> walls = new List<Wall>();
            foreach (Element e in wallCollector)
            {
                Wall wall = e as Wall;
                // Only WallKind.Basic walls are kept, the same rule the manual selection applies
                // later when it rejects other wall kinds.
                if (wall.WallType.Kind == WallKind.Basic)
                {
                    walls.Add(wall);
                }
            }
            //主体结构基础中墙体的类型名称和厚度
            foreach (Wall wall in walls)
            {
                // Records each distinct basic wall type name and its width in millimetres; the
                // type width is in feet, so the factor 304.8 converts it, e.g. 0.656 ft gives
                // about 200 mm. These static lists are never cleared in this class, so they keep
                // growing across runs in one session.
                if (wall.WallType.Kind == WallKind.Basic && !m_wallTypeNames.Contains(wall.WallType.Name))
                {
                    double width = wall.WallType.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM).AsDouble() * 304.8;
                    // Types thinner than 150 mm are skipped before their name is recorded, so the
                    // test repeats for every wall of such a type.
                    if (width < 150)
                        continue;
                    m_wallTypeNames.Add(wall.WallType.Name);
                    if (wall.WallType.Kind == WallKind.Basic)
                    {
                        if (!m_wallWidthes.Contains(width))
                        {
                            m_wallWidthes.Add(width);
                        }
                    }
                }
            }
            // Widths end up in ascending order, e.g. 240, 200, 370 become 200, 240, 370.
            m_wallWidthes.Sort();
            #endregion

            //基础层
            m_levels = new FilteredElementCollector(m_doc).OfClass(typeof(Level)).Cast<Level>().ToList<Level>();

            // The modal form passes its choices back through the public static fields that
            // PlaceRingBeams reads. Cancelling it commits the transaction, which holds no changes
            // yet, and returns Failed.
            using (RingBeamForm ringBeamForm = new RingBeamForm())
            {
                //预备：打开窗体界面 
                if (DialogResult.OK != ringBeamForm.ShowDialog())
                {
                    trans.Commit();
                    return Result.Failed;
                }
            }
            // The spacing is read as metres: multiplying by 1000 gives millimetres, and MmToFeet
            // then gives feet. For example, 1.2 becomes 1200 mm, about 3.937 ft. From here on
            // m_length_space is compared with heights in feet.
            m_length_space = BRABETRAUtils.MmToFeet(m_length_space * 1000);
            // The licence is checked a second time after the dialog; if that check fails, the
            // transaction is rolled back instead of committed.
            if (!(PurchasedLicense.GetAdvance() || License.HasADVGracePeriod()))
            {
                trans.RollBack();
                return Result.Failed;
            }
            // Hands over the open transaction and the collected walls; every return path in
            // PlaceRingBeams commits or rolls back the transaction.
            return PlaceRingBeams(uidoc, trans, walls);
        }

        /// <summary>
        /// 第二次许可检查之后：选墙（不是自动时），在所给墙的顶部与中部生成圈梁，并提交所给事务
        /// </summary>
        internal Result PlaceRingBeams(UIDocument uidoc, Transaction trans, List<Wall> walls)
        {
            // Used to create geometry options and bound lines during the face search.
            Autodesk.Revit.ApplicationServices.Application app = uidoc.Application.Application;
            //第二步:选择墙
            if (!m_isAuto)
            {
                #region 手动选择墙
                // SelectWalls is the selection filter passed to PickObjects.
                SelectWalls filter = new SelectWalls();
                IList<Reference> references = null;
                try
                {
                    // PickObjects throws when the user cancels, so the catch below commits the
                    // unchanged transaction and returns Failed.
                    references = uidoc.Selection.PickObjects(ObjectType.Element, filter, "请选择需要添加圈梁的墙体");
                    if (references.Count == 0)
                    {
                        TaskDialog.Show("error", "没有选择任何墙！");
                        trans.Commit();
                        return Result.Failed;
                    }
                }
                catch
                {
                    trans.Commit();
                    return Result.Failed;
                }

                // In manual mode the picked walls replace the collected ones. Only basic walls are
                // kept, and the message about other wall kinds appears at most once, however many
                // of them were picked.
                walls.Clear();
                bool flag = false;
                foreach (Reference r in references)
                {
                    Element e = m_doc.GetElement(r);
                    if (e is Wall)
                    {
                        Wall wall = e as Wall;
                        if (wall.WallType.Kind == WallKind.Basic)
                        {
                            walls.Add(wall);
                        }
                        else
                        {
                            if (!flag)
                            {
                                TaskDialog.Show("层叠墙无法添加圈梁", "层叠墙和幕墙无法添加圈梁");
                                flag = true;
                            }
                        }
                    }
                }
                #endregion
            }
            // Looks for a family named 圈梁 already in the document; it is loaded from familyDir1
            // only when it is absent, but the file must exist in either case.
            Family girdFamily = BRABETRAUtils.FindElement(m_doc, typeof(Family), "圈梁") as Family;

            // The family file is expected in a Family folder inside the parent of the folder that
            // holds the AddBeamInWall assembly. For X:\Root\Bin\a.dll the path becomes
            // X:\Root\Family\圈梁.rfa.
            string addinDir = Path.GetDirectoryName(Assembly.GetAssembly(typeof(AddBeamInWall)).Location);
            string pathOfDllFolder = Path.GetDirectoryName(addinDir);
            familyDir1 = pathOfDllFolder + "\\Family\\圈梁.rfa";
            if (familyDir1 == null || !File.Exists(familyDir1))
            {
                TaskDialog.Show("添加圈梁", string.Format("未找到圈梁族文件“圈梁”该族路径为：\n{0}", familyDir1));
                trans.RollBack();
                return Result.Failed;
            }
            if (girdFamily == null)
                m_doc.LoadFamily(familyDir1);
            // The first wall only hosts a probe beam; with no walls at all, the transaction is
            // rolled back and the command fails.
            Wall firstWall = walls.FirstOrDefault();
            if (firstWall == null)
            {
                trans.RollBack();
                return Result.Failed;
            }
            double wallWidth = firstWall.WallType.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM).AsDouble();
            // Symbol for the probe beam: the width is passed in feet (200 mm) and the height as
            // the plain number 300, the same pattern used later for sRLTarget with m_width_beam
            // and m_height_beam.
            FamilySymbol sRL = BRABETRAUtils.CreateNewSymbol(m_doc, BRABETRAUtils.MmToFeet(200), 300, "圈梁", "圈梁 ");

            // A temporary beam is placed only to read the family's default vertical justification
            // and is deleted right after. Per the comment below, any value other than 2 (centre)
            // sets m_changeBeamLineToCenter, so CreateBeam switches each new beam to centre.
            FamilyInstance oldRL = m_doc.Create.NewFamilyInstance(XYZ.Zero, sRL, firstWall, Autodesk.Revit.DB.Structure.StructuralType.Beam);
            int height_orientation = oldRL.get_Parameter(BuiltInParameter.BEAM_V_JUSTIFICATION).AsInteger();
            //descrip = 0 基底；= 1顶部；=2中心
            if (height_orientation != 2)
            {
                m_changeBeamLineToCenter = true;
            }
            m_doc.Delete(oldRL.Id);
            // Collects, in millimetres, the wall widths that have no row in m_sizes; isShowMb
            // records that at least one such wall was met.
            string str_widthes = "（墙宽包含有：";
            bool isShowMb = false;
            foreach (Wall wall in walls)
            {
                // m_isTop is reset for each wall from the form's choice, because the probes below
                // can clear it for the current wall only.
                m_isTop = m_first_isTop;
                if (wall.WallType.Kind == WallKind.Basic)
                {
                    // Only walls whose type name is listed in m_wallTypeNeeded are processed.
                    if (m_wallTypeNeeded.Contains(wall.WallType.Name))
                    {
                        #region 机械选择墙
                        // In automatic mode the wall's level, as returned by
                        // VerTools.GetWallLevel, must match one of m_levelNums by name. With an
                        // empty m_levelNums every wall is skipped.
                        if (m_isAuto)
                        {
                            bool right = false;
                            if (m_levelNums.Count > 0)
                            {
                                foreach (Level l in m_levelNums)
                                {
                                    Level levelOfWall = VerTools.GetWallLevel(wall);
                                    if (levelOfWall.Name.Equals(l.Name))
                                    {
                                        right = true;
                                    }
                                    if (right)
                                    {
                                        break;
                                    }
                                }
                            }
                            if (!right)
                            {
                                continue;
                            }
                        }
                        #endregion
                        // Absolute top of the wall is the unconnected height plus the base offset
                        // plus the level elevation. Example: a level at 3.0 m, offset 0 and height
                        // 3.6 m give a top at 6.6 m and a base at 3.0 m, so length_wall is 3.6 m,
                        // held in feet.
                        double height_wall = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble() + wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble() + VerTools.GetWallLevel(wall).Elevation;
                        double height_wall_s = (wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble() + VerTools.GetWallLevel(wall).Elevation);
                        double length_wall = height_wall - height_wall_s;
                        // Only walls at least m_height_limit tall get beams; the limit is read as
                        // metres, so 2.4 means 2400 mm.
                        if (height_wall - height_wall_s >= BRABETRAUtils.MmToFeet(1000 * m_height_limit))
                        {
                            #region 根据墙宽加载族
                            // Wall width in feet, stored in the static field that CreateBeamLine
                            // reads for its end offsets; it must be set before CreateBeam is
                            // called for this wall.
                            m_width_wall = wall.WallType.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM).AsDouble();
                            double arcLength = wall.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsDouble();
                            // Walls whose location curve is 200 mm long or shorter get no beams.
                            if (arcLength > BRABETRAUtils.MmToFeet(200))
                            {
                                Options options = app.Create.NewGeometryOptions();
                                if (options != null)
                                {
                                    options.DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Medium;
                                }

                                GeometryElement geomElem = wall.get_Geometry(options);
                                PlanarFace planarFace = null;
                                // The search starts at the bottom of the wall's bounding box in
                                // the active view and keeps the highest horizontal planar face,
                                // which is then treated as the wall top.
                                double maxFaceZ = wall.get_BoundingBox(m_doc.ActiveView).Min.Z;


                                // Everything from the face search down to the beam creation sits
                                // inside this loop over geometry objects. The tests and the
                                // creation therefore run for each object once a top face is known,
                                // and a break inside leaves the loop and moves on to the next
                                // wall.
                                foreach (GeometryObject obj in VerTools.GetGeometryElement(geomElem))
                                {
                                    if (obj is Solid)
                                    {
                                        Solid solid = obj as Solid;
                                        if (solid.Faces.Size > 0)
                                        {
                                            FaceArray faceArry = solid.Faces;
                                            foreach (Face face in faceArry)
                                            {
                                                if (face is CylindricalFace)
                                                {
                                                    continue;
                                                }
                                                PlanarFace pFace = face as PlanarFace;
                                                if (pFace != null)
                                                {
                                                    // The dot product of the unit normal with -Z is
                                                    // close to 1 or -1 only for faces pointing straight
                                                    // down or up; 0.001 allows for rounding.
                                                    double vecz = pFace.Normal.Normalize().DotProduct((new XYZ(0, 0, -1)).Normalize());
                                                    if (Math.Abs(vecz - 1) < 0.001 || Math.Abs(vecz - (-1)) < 0.001)
                                                    {
                                                        if (pFace.Origin.Z > maxFaceZ)
                                                        {
                                                            maxFaceZ = pFace.Origin.Z;
                                                            planarFace = pFace;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    IList<Curve> curvesFace = new List<Curve>();
                                    List<XYZ> pointsFace = new List<XYZ>();
                                    EdgeArrayArray edgeLoops = null;
                                    // While no horizontal face has been found, planarFace is null,
                                    // so reading EdgeLoops throws and the catch moves on to the
                                    // next geometry object.
                                    try
                                    {
                                        edgeLoops = planarFace.EdgeLoops;
                                    }
                                    catch { continue; }
                                    // The test outline starts with the two ends of the wall's
                                    // location line, raised to the height of the top face.
                                    Curve curveWall = (wall.Location as LocationCurve).Curve;
                                    XYZ startPWall = VerTools.GetCurveEndPoint(curveWall, 0);
                                    XYZ endPWall = VerTools.GetCurveEndPoint(curveWall, 1);
                                    XYZ vectorWall = (endPWall - startPWall).Normalize();
                                    XYZ startPFace = new XYZ(startPWall.X, startPWall.Y, planarFace.Origin.Z);
                                    XYZ endPFace = new XYZ(endPWall.X, endPWall.Y, startPFace.Z);
                                    pointsFace.Add(startPFace);
                                    pointsFace.Add(endPFace);


                                    // Adds the first edge end point of the top face that
                                    // BRABETRAUtils.ExistPoints does not find in the list, then
                                    // stops. With the closing point appended below, the outline
                                    // runs start, end, that point, start: a triangle lying on the
                                    // wall top.
                                    foreach (EdgeArray loop in edgeLoops)
                                    {
                                        bool flag2 = false;
                                        foreach (Edge row in loop)
                                        {
                                            if (edgeLoops.Size > 1 && loop.Size == 0)
                                            {
                                                break;
                                            }

                                            Curve curveFace = row.AsCurveFollowingFace(planarFace);

                                            for (int i = 0; i < 2; i++)
                                            {
                                                XYZ point = VerTools.GetCurveEndPoint(curveFace, i);

                                                if (BRABETRAUtils.ExistPoints(point, pointsFace))
                                                {
                                                    continue;
                                                }
                                                pointsFace.Add(point);
                                                flag2 = true;
                                                break;
                                            }



                                            if (flag2)
                                            {
                                                break;
                                            }
                                        }
                                        if (flag2)
                                        {
                                            break;
                                        }
                                    }
                                    pointsFace.Add(pointsFace[0]);
                                    // Joins consecutive points into lines; a segment that fails is
                                    // reported together with the wall id and is left out of the
                                    // loop.
                                    for (int i = 0; i < pointsFace.Count - 1; i++)
                                    {
                                        try
                                        {
                                            Line lineRL = VerTools.CreateLineBound(app.Create, pointsFace[i], pointsFace[i + 1]);
                                            curvesFace.Add(lineRL);
                                        }
                                        catch (Exception e)
                                        {
                                            TaskDialog.Show("error", wall.Id.ToString() + e.Message);
                                        }
                                    }
                                    // The outline is extruded one foot (about 305 mm) down and one
                                    // foot up. firstSolid probes the wall just below its top, and
                                    // secondSolid probes the space just above it.
                                    CurveLoop curveLoop = CurveLoop.Create(curvesFace);
                                    IList<CurveLoop> curveLoopList = new List<CurveLoop>();
                                    curveLoopList.Add(curveLoop);
                                    Solid firstSolid = null;
                                    Solid secondSolid = null;
                                    bool createSolidFlag = true;
                                    try
                                    {
                                        firstSolid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopList, -XYZ.BasisZ, 1);
                                        secondSolid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopList, XYZ.BasisZ, 1);
                                    }
                                    catch (Exception e)
                                    {
                                        // When an extrusion cannot be built, the message and the
                                        // wall id go into the final report. No top beam is placed
                                        // for this object, but middle and lower beams can still
                                        // be.
                                        m_strCannotCreateBeam += (e.Message + "\n");
                                        m_isCannotCreateBeam = true;
                                        m_strCannotCreateBeam += ("\n" + wall.Id.IntegerValue.ToString());
                                        createSolidFlag = false;
                                        m_isTop = false;
                                    }
                                    if (createSolidFlag)
                                    {
                                        // A null solid ends the whole command with a commit, which
                                        // keeps the beams created so far without joining them.
                                        if (firstSolid == null)
                                        {
                                            TaskDialog.Show("error", "创建向下拉伸体失败，所在平面HashCode为：" + planarFace.GetHashCode().ToString());
                                            trans.Commit();
                                            return Result.Failed;
                                        }
                                        if (secondSolid == null)
                                        {
                                            TaskDialog.Show("error", "创建向上拉伸体失败，所在平面HashCode为：" + planarFace.GetHashCode().ToString());
                                            trans.Commit();
                                            return Result.Failed;
                                        }
                                        // Checks structural framing inside the downward probe. A
                                        // member hosted on another wall whose name contains 圈梁
                                        // stops the scan; a member hosted on another wall with any
                                        // other name clears m_isTop. A member checked that runs
                                        // parallel or antiparallel to the wall, within 0.0001 rad
                                        // of 0 or π, also clears m_isTop, and so does an arc
                                        // member over an arc wall.
                                        ElementIntersectsSolidFilter ftlSolid = new ElementIntersectsSolidFilter(firstSolid);
                                        IList<Element> elementsInSolid = new FilteredElementCollector(m_doc).OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_StructuralFraming).WherePasses(ftlSolid).ToElements();
                                        if (elementsInSolid.Count > 0)
                                        {
                                            bool flag3 = false;
                                            foreach (Element e in elementsInSolid)
                                            {
                                                FamilyInstance fi = e as FamilyInstance;
                                                if (fi.Host != null && fi.Host.Id != wall.Id)
                                                {
                                                    if (fi.Name.Contains("圈梁"))
                                                        break;
                                                    else
                                                        m_isTop = false;
                                                }
                                                Curve templCurve = (fi.Location as LocationCurve).Curve;
                                                if (curveWall is Arc && templCurve is Arc)
                                                {
                                                    flag3 = true;
                                                    break;
                                                }
                                                if (templCurve == null)
                                                {
                                                    break;
                                                }
                                                XYZ vector = (VerTools.GetCurveEndPoint(templCurve, 1) - VerTools.GetCurveEndPoint(templCurve, 0)).Normalize();
                                                double angleVector = Math.Abs(vectorWall.AngleTo(vector));
                                                if (angleVector < 0.0001)
                                                {
                                                    flag3 = true;
                                                }

                                                else if (Math.Abs(angleVector - Math.PI) < 0.0001)
                                                {
                                                    flag3 = true;
                                                }


                                            }
                                            if (flag3)
                                            {
                                                m_isTop = false;
                                            }
                                        }
                                        // Any window, door or opening element inside the downward
                                        // probe also rules out the top beam.
                                        IList<Element> elementsInWindow = new FilteredElementCollector(m_doc).OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_Windows).WherePasses(ftlSolid).ToElements();
                                        if (elementsInWindow.Count > 0)
                                        {
                                            m_isTop = false;
                                        }
                                        IList<Element> elementsInDoor = new FilteredElementCollector(m_doc).OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_Doors).WherePasses(ftlSolid).ToElements();
                                        if (elementsInDoor.Count > 0)
                                        {
                                            m_isTop = false;
                                        }
                                        IList<Element> elementsInOpening = new FilteredElementCollector(m_doc).OfClass(typeof(Opening)).WhereElementIsNotElementType().WherePasses(ftlSolid).ToElements();
                                        if (elementsInOpening.Count > 0)
                                        {
                                            m_isTop = false;
                                        }
                                        // Above the top face only framing is checked. The scan
                                        // stops at the first member whose name contains 圈梁, and
                                        // any earlier member that is parallel or antiparallel, or
                                        // an arc over an arc wall, clears m_isTop.
                                        ElementIntersectsSolidFilter ftlSolidTop = new ElementIntersectsSolidFilter(secondSolid);
                                        IList<Element> elementsInSolidTop = new FilteredElementCollector(m_doc).OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_StructuralFraming).WherePasses(ftlSolidTop).ToElements();
                                        if (elementsInSolidTop.Count > 0)
                                        {
                                            bool flag3 = false;
                                            foreach (Element e in elementsInSolidTop)
                                            {
                                                FamilyInstance fi = e as FamilyInstance;
                                                if (fi.Name.Contains("圈梁"))
                                                    break;
                                                Curve templCurve = (fi.Location as LocationCurve).Curve;
                                                if (curveWall is Arc && templCurve is Arc)
                                                {
                                                    flag3 = true;
                                                    break;
                                                }
                                                if (templCurve == null)
                                                {
                                                    break;
                                                }
                                                XYZ vector = (VerTools.GetCurveEndPoint(templCurve, 1) - VerTools.GetCurveEndPoint(templCurve, 0)).Normalize();
                                                double angleVector = Math.Abs(vectorWall.AngleTo(vector));
                                                if (angleVector < 0.0001)
                                                {
                                                    flag3 = true;
                                                }

                                                else if (Math.Abs(angleVector - Math.PI) < 0.0001)
                                                {
                                                    flag3 = true;
                                                }
                                            }
                                            if (flag3)
                                            {
                                                m_isTop = false;
                                            }
                                        }


                                    }

                                    // Finds the m_sizes row whose wall width, converted from
                                    // millimetres, equals this wall's width within 1e-6 ft; when
                                    // several rows match, the last one wins. A beam width of -1
                                    // makes the beam as wide as the wall, and m_height_beam is
                                    // kept in millimetres.
                                    bool flagNotIn = false;
                                    foreach (RingBeamSize size in m_sizes)
                                    {
                                        if (Math.Abs(m_width_wall - BRABETRAUtils.MmToFeet(size.Width_Wall)) < 0.000001)
                                        {
                                            flagNotIn = true;
                                            if (size.Width_Beam == -1)
                                            {
                                                m_width_beam = m_width_wall;
                                            }
                                            else
                                            {
                                                m_width_beam = BRABETRAUtils.MmToFeet(size.Width_Beam);
                                            }
                                            m_height_beam = size.Height;
                                        }

                                    }

                                    // Without a matching row, the wall's width is added once to
                                    // the warning text and the loop over geometry objects is left,
                                    // so this wall gets no beams.
                                    if (!flagNotIn)
                                    {
                                        isShowMb = true;
                                        if (!str_widthes.Contains(BRABETRAUtils.FeetToMm(m_width_wall).ToString()))
                                        {
                                            str_widthes += BRABETRAUtils.FeetToMm(m_width_wall).ToString() + " mm;";
                                        }
                                        
                                        break;
                                    }

                                    
                                    FamilyInstance newRingBeam = null;
                                    // Symbol for this size: the width is passed in feet and the
                                    // height as the millimetre value, following the probe symbol's
                                    // pattern.
                                    FamilySymbol sRLTarget = BRABETRAUtils.CreateNewSymbol(m_doc, m_width_beam, m_height_beam, "圈梁", "圈梁 ");
                                    #endregion

                                    #region 生成mRL
                                    //top
                                    if (m_isTop)
                                    {
                                        // The top beam is placed at the wall top without going
                                        // through ChangeIntersectedBeam; openings and framing near
                                        // the top were already handled by the probes, which clear
                                        // m_isTop.
                                        newRingBeam = CreateBeam(m_doc, wall, sRLTarget, height_wall);
                                        m_list_beam.Add(newRingBeam);
                                    }

                                    //middle
                                    if (m_isMiddle && ((length_wall - m_length_space) > 0.000001))
                                    {
                                        // For middle beams, the wall height and the spacing are
                                        // rounded to whole millimetres and divided with integer
                                        // division. resultNum beams split the wall into
                                        // resultNum+1 equal parts, and each height given is the
                                        // beam top, one beam height above its division line.
                                        // Example: a 3600 mm wall with 1200 mm spacing gives
                                        // resultNum 3 and beam tops at 900, 1800 and 2700 mm above
                                        // the base, plus 300 mm for a 300 mm beam.
                                        int i = Convert.ToInt32(BRABETRAUtils.FeetToMm(length_wall));
                                        int j = Convert.ToInt32(BRABETRAUtils.FeetToMm(m_length_space));
                                        int resultNum = i / j;
                                        if (resultNum > 1)
                                        {
                                            // Clearing the static m_isDouble means no lower beam
                                            // is added for this wall or for any later wall in the
                                            // same run.
                                            m_isDouble = false;
                                            // Places the beams for k = 1 to resultNum−1; the beam
                                            // for k = resultNum is placed after the loop with the
                                            // same formula.
                                            for (int k = 1; k < resultNum; k++)
                                            {
                                                double height_in_wall = height_wall_s + length_wall / (resultNum + 1) * k + BRABETRAUtils.MmToFeet(m_height_beam);
                                                newRingBeam = CreateBeam(m_doc, wall, sRLTarget, height_in_wall);
                                                // A false result means no opening needed trimming or
                                                // splitting, so the beam is queued here. When the
                                                // result is true, the method has already dealt with
                                                // the beam itself or has stopped on an opening it
                                                // cannot handle.
                                                bool Irearrange = ChangeIntersectedBeam(wall, newRingBeam, height_in_wall, this);
                                                if (!Irearrange)
                                                {
                                                    m_list_beam.Add(newRingBeam);
                                                }

                                            }
                                            double height_in_wall_Final = height_wall_s + length_wall / (resultNum + 1) * resultNum + BRABETRAUtils.MmToFeet(m_height_beam);
                                            newRingBeam = CreateBeam(m_doc, wall, sRLTarget, height_in_wall_Final);
                                            bool IrearrangeFinal = ChangeIntersectedBeam(wall, newRingBeam, height_in_wall_Final, this);
                                            if (!IrearrangeFinal)
                                            {
                                                m_list_beam.Add(newRingBeam);
                                            }
                                        }
                                        else if (resultNum == 1)
                                        {
                                            m_isDouble = false;
                                            // With exactly one division the beam top sits one beam
                                            // height above mid-height. For example, a 3000 mm wall
                                            // with 2000 mm spacing and a 300 mm beam gives a top
                                            // at 1800 mm above the base.
                                            double height_in_wall = height_wall_s + length_wall / 2 + BRABETRAUtils.MmToFeet(m_height_beam);
                                            newRingBeam = CreateBeam(m_doc, wall, sRLTarget, height_in_wall);
                                            // Errors are shown together with the wall id; in that
                                            // case the beam stays in the model but is not queued
                                            // for joining.
                                            try
                                            {
                                                bool Irearrange = ChangeIntersectedBeam(wall, newRingBeam, height_in_wall, this);
                                                if (!Irearrange)
                                                {
                                                    m_list_beam.Add(newRingBeam);
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                TaskDialog.Show("error", e.Message + wall.Id.IntegerValue.ToString());
                                            }
                                        }
                                    }

                                    //down
                                    if (m_isDouble && length_wall > 2 * arcLength)
                                    {
                                        // A lower beam is added only while m_isDouble is still set
                                        // and the wall is more than twice as tall as it is long.
                                        // Its top goes one beam height below mid-height, e.g. 1500
                                        // − 300 = 1200 mm above the base of a 3000 mm wall.
                                        double height_in_wall_down = height_wall - length_wall / 2 - BRABETRAUtils.MmToFeet(m_height_beam);
                                        newRingBeam = CreateBeam(m_doc, wall, sRLTarget, height_in_wall_down);
                                        bool Irearrange = ChangeIntersectedBeam(wall, newRingBeam, height_in_wall_down, this);
                                        if (!Irearrange)
                                        {
                                            m_list_beam.Add(newRingBeam);
                                        }
                                    }
                                    #endregion
                                }
                            }
                        }
                    }
                }
            }
                    
            // The width list is closed off and the user is asked whether to go on. Answering No
            // commits, which keeps the beams already created, and skips the joining step.
            str_widthes += ")\n" + " 如果继续，上述墙宽将不会生成圈梁。";
            if (isShowMb)
            {
                DialogResult dlgResult = MessageBox.Show("存在墙宽值不在条件范围内，请检查，是否继续执行命令？\n" + str_widthes, "墙宽有误", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (DialogResult.No == dlgResult)
                {
                    trans.Commit();
                    return Result.Failed;
                }
            }
            // Regenerates so that the new beams and their moved or trimmed curves are up to date
            // before the joins.
            m_doc.Regenerate();

            bool flagRedirect = false;
            string strRedirect = "出现不可连接的梁与墙(ctrl + c可复制）。";
            // Each queued beam is joined with its host wall, and the join order is switched when
            // the beam is not the cutting element, so that the beam cuts the wall. Failures are
            // listed with beam and wall ids and do not stop the loop. m_fi_beam is left pointing
            // at the last beam in the list.
            foreach (FamilyInstance fi in m_list_beam)
            {
                m_fi_beam = fi;
                if (fi != null)
                {
                    Wall w = fi.Host as Wall;
                    try
                    {
                        JoinGeometryUtils.JoinGeometry(m_doc, w, fi);
                        if (!JoinGeometryUtils.IsCuttingElementInJoin(m_doc, fi, w))
                        {
                            JoinGeometryUtils.SwitchJoinOrder(m_doc, w, fi);
                        }
                    }
                    catch
                    {
                        flagRedirect = true;
                        strRedirect += "\n梁ID为："+fi.Id + "墙ID为：" + w.Id;

                    }
                }
            }
            // The dialogs appear only after the commit, so they report on changes already made to
            // the model.
            trans.Commit();
            if (flagRedirect)
            {
                TaskDialog.Show("无法连接", strRedirect);
            }
            // m_isShow and m_isCannotJoinShow are only read in this class; they decide whether the
            // preset texts are shown.
            if (m_isShow)
            {
                TaskDialog.Show("无法剪切", str_failIds);
            }
            if (m_isCannotJoinShow)
            {
                TaskDialog.Show("无法保持连接", str_cannotJoinFailIds);
            }
            if (m_isCannotCreateBeam)
            {
                TaskDialog.Show("无法生成拉伸体", m_strCannotCreateBeam);
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// 当圈梁发生相交情况，改变圈梁
        /// </summary>
        /// <param name="wall"></param>
        /// <param name="beam"></param>
        /// <param name="h_beam_top"></param>
        private static bool ChangeIntersectedBeam(Wall wall, FamilyInstance beam, double h_beam_top, CreateRingBeam c_beam)
        {
            // Compares the beam's vertical band, from h_beam_top down one beam height, with the
            // sill-to-head band of each door, window and wall opening hosted on the wall, taking
            // the one nearest the wall start first. For an overlapping opening, the beam is either
            // lifted to sit on the opening head, when that takes at most one beam height, or cut
            // at the opening sides. Each remaining piece longer than the configured minimum is
            // kept and recursed on. c_beam is the command whose m_list_beam receives the kept
            // pieces.
            bool result = false;
            double wall_thick = wall.WallType.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM).AsDouble();
            // Bottom of the beam; for example, a top at 2400 mm with a 300 mm beam gives a bottom
            // at 2100 mm.
            double h_beam_low = h_beam_top - BRABETRAUtils.MmToFeet(m_height_beam);
            // These hold the last band computed, so an element whose host check fails below reuses
            // the previous opening's band.
            double ele_opening_high = 0;
            double ele_opening_low = 0;
            //门窗、洞口筛选器
            IList<ElementFilter> filters = new List<ElementFilter>();
            // Doors, windows and rectangular wall openings are collected from the whole document;
            // the loop below keeps only those hosted on this wall.
            ElementCategoryFilter fliterWindow = new ElementCategoryFilter(BuiltInCategory.OST_Doors);
            filters.Add(fliterWindow);
            ElementCategoryFilter fliterDoor = new ElementCategoryFilter(BuiltInCategory.OST_Windows);
            filters.Add(fliterDoor);
            ElementCategoryFilter fliterOpening = new ElementCategoryFilter(BuiltInCategory.OST_SWallRectOpening);
            filters.Add(fliterOpening);

            LogicalOrFilter allFilter = new LogicalOrFilter(filters);
            IList<Element> eles = new FilteredElementCollector(m_doc).WherePasses(allFilter).ToElements();

            List<Element> eleNeeds = new List<Element>();
            // Set before the sort because the comparer measures each element's distance from this
            // wall start point.
            m_pt_wall_s = VerTools.GetCurveEndPoint((wall.Location as LocationCurve).Curve, 0);
            foreach (Element e in eles)
            {
                //筛选出主体为目标墙体
                if (e is FamilyInstance)
                {
                    FamilyInstance fi = e as FamilyInstance;
                    if (fi.Host != null && fi.Host.Id == wall.Id)
                    {
                        eleNeeds.Add(fi);
                    }
                }
                else if (e is Opening)
                {
                    Opening fi = e as Opening;
                    if (fi.Host != null && fi.Host.Id == wall.Id)
                    {
                        eleNeeds.Add(fi);
                    }
                }
            }
            eleNeeds.Sort(CompareFamilyInstanceDistance);
            if (eleNeeds.Count > 0)
            {
                // ind counts openings that leave the beam as it is: those with no vertical
                // overlap, or whose sides do not cross the beam in plan. When every opening is
                // counted, the result is false.
                int ind = 0;
                bool stopAll = false;
                foreach (Element e in eleNeeds)
                {

                    FamilyInstance f = null;
                    Opening openingF = null;
                    if (e is FamilySymbol)
                    {
                        ind++;
                        continue;
                    }
                    if (e is Opening)
                    {
                        openingF = e as Opening;
                        if (openingF.Host.Id == wall.Id)
                        {
                            // Band of an opening: the level elevation plus its base offset, up to
                            // the level elevation plus its top offset.
                            ele_opening_low = (m_doc.GetElement(openingF.LevelId) as Level).Elevation + openingF.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble();
                            ele_opening_high = (m_doc.GetElement(openingF.LevelId) as Level).Elevation + openingF.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET).AsDouble();
                        }

                    }
                    else if (e is FamilyInstance)
                    {
                        f = e as FamilyInstance;
                        if (f.Host.Id == wall.Id)
                        {
                            // Band of a door or window: the level elevation plus the sill height,
                            // up to the level elevation plus the head height.
                            ele_opening_low = VerTools.GetLevel(f).Elevation + f.get_Parameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM).AsDouble();
                            ele_opening_high = VerTools.GetLevel(f).Elevation + f.get_Parameter(BuiltInParameter.INSTANCE_HEAD_HEIGHT_PARAM).AsDouble();
                        }
                    }
                    // Repeats so that a lifted beam is tested again against the same opening with
                    // its new heights; every other path leaves with break.
                    while (1 == 1)
                    {
                        // Overlap test with strict comparisons on either beam face: a beam whose
                        // top is exactly at the sill, or whose bottom is exactly at the head,
                        // counts as clear. Example: with a sill at 900 and a head at 2100, a beam
                        // from 1950 to 2250 overlaps because 1950 lies between them.
                        if ((h_beam_top > ele_opening_low && h_beam_top < ele_opening_high) || (h_beam_low > ele_opening_low && h_beam_low < ele_opening_high))
                        {
                            XYZ p_intersect = null;
                            result = true;
                            Curve curveMRL = null;
                            try
                            {
                                curveMRL = (beam.Location as LocationCurve).Curve;
                            }
                            catch { break; }
                            XYZ start = VerTools.GetCurveEndPoint(curveMRL, 0);
                            XYZ end = VerTools.GetCurveEndPoint(curveMRL, 1);
                            XYZ vector = (end - start).Normalize();
                            //弧形厚度修改
                            Curve curveMRLDrawing = curveMRL;
                            if (curveMRL is Line)
                            {
                                XYZ start1 = BRABETRAUtils.MmToFeet(20) * vector.Negate() + start;
                                XYZ end1 = BRABETRAUtils.MmToFeet(20) * vector + end;
                                curveMRLDrawing = VerTools.CreateLineBound(m_doc.Application.Create, start1, end1);
                            }

                            CurveLoop curveLoopOpening = null;
                            try
                            {
                                if (f != null)
                                {
                                    // For doors and windows, ExporterIFCUtils supplies the cutout
                                    // loop in the wall and, through p_intersect, the direction
                                    // used below to cross the wall.
                                    curveLoopOpening = ExporterIFCUtils.GetInstanceCutoutFromWall(m_doc, wall, f, out p_intersect);
                                }
                                else if (openingF != null)
                                {
                                    if (openingF.IsRectBoundary)
                                    {
                                        // The two stored corners of a rectangular opening are
                                        // combined into the other two corners, giving a closed
                                        // rectangle in the wall plane.
                                        XYZ one = openingF.BoundaryRect.First<XYZ>();
                                        XYZ two = openingF.BoundaryRect.Last<XYZ>();
                                        XYZ three = new XYZ(one.X, one.Y, two.Z);
                                        XYZ four = new XYZ(two.X, two.Y, one.Z);
                                        IList<Curve> curvesOpening = new List<Curve>();
                                        Line lineOne = Line.CreateBound(one, three);
                                        Line lineTwo = Line.CreateBound(three, two);
                                        Line lineT = Line.CreateBound(two, four);
                                        Line lineF = Line.CreateBound(four, one);
                                        curvesOpening.Add(lineOne);
                                        curvesOpening.Add(lineTwo);
                                        curvesOpening.Add(lineT);
                                        curvesOpening.Add(lineF);
                                        curveLoopOpening = CurveLoop.Create(curvesOpening);
                                        // The normal comes from the cross product of the rectangle
                                        // diagonal with the vertical axis. It
                                        // is later used as the direction across the wall
                                        // thickness.
                                        p_intersect = (two - one).CrossProduct(XYZ.BasisZ).Normalize();
                                    }
                                    else
                                    {
                                        // A non-rectangular opening shows a message and stops the
                                        // whole scan; the result stays true, so the caller does
                                        // not queue the beam.
                                        TaskDialog.Show("洞口", "发现非矩形洞口，请手动处理。");
                                        stopAll = true;
                                        break;
                                    }

                                }
                            }
                            catch (Exception ex)
                            {

                                // When the cutout cannot be read, a message with the wall id is
                                // shown and this opening is left; the result stays true.
                                MessageBox.Show(ex.Message + "无法获知生成的圈梁是否与门窗相交（ctrl + c可复制），墙ID为："+wall.Id);
                                break;
                            }

                            bool moved = false;
                            // Only horizontal cutout edges are used. Each end is dropped to the
                            // beam start's height, and a segment one wall thickness long is drawn
                            // across the wall, first against p_intersect and then along it if the
                            // first try misses. The points where the two segments cross the beam
                            // curve mark the opening sides on the beam.
                            foreach (Curve row in curveLoopOpening)
                            {
                                XYZ start_cur = VerTools.GetCurveEndPoint(row, 0);
                                XYZ end_cur = VerTools.GetCurveEndPoint(row, 1);
                                if ((end_cur - start_cur).Z == 0)
                                {
                                    XYZ ptStart1 = new XYZ(start_cur.X, start_cur.Y, start.Z);
                                    XYZ ptEnd1 = new XYZ(end_cur.X, end_cur.Y, ptStart1.Z);
                                    XYZ ptStart2 = ptStart1 + wall_thick * (p_intersect.Negate().Normalize());
                                    XYZ ptEnd2 = ptEnd1 + wall_thick * (p_intersect.Negate().Normalize());
                                    Line line1 = VerTools.CreateLineBound(m_doc.Application.Create, ptStart1, ptStart2);
                                    Line line2 = VerTools.CreateLineBound(m_doc.Application.Create, ptEnd1, ptEnd2);
                                    IList<XYZ> ppsIntersection = new List<XYZ>();
                                    IntersectionResultArray resultsArray;
                                    SetComparisonResult setComparsionRes = line1.Intersect(curveMRLDrawing, out resultsArray);
                                    if (resultsArray == null)
                                    {
                                        ptStart2 = ptStart1 + wall_thick * p_intersect.Normalize();
                                        ptEnd2 = ptEnd1 + wall_thick * p_intersect.Normalize();
                                        line1 = VerTools.CreateLineBound(m_doc.Application.Create, ptStart1, ptStart2);
                                        line2 = VerTools.CreateLineBound(m_doc.Application.Create, ptEnd1, ptEnd2);
                                        setComparsionRes = line1.Intersect(curveMRLDrawing, out resultsArray);
                                    }
                                    // A side is accepted only when its segment crosses the beam in
                                    // exactly one point.
                                    if (setComparsionRes == SetComparisonResult.Overlap && resultsArray.Size == 1)
                                    {
                                        IntersectionResult ptOne = resultsArray[0];
                                        XYZ result1 = ptOne.XYZPoint;
                                        ppsIntersection.Add(result1);
                                    }
                                    XYZ p1 = ppsIntersection.FirstOrDefault<XYZ>();
                                    IList<XYZ> ppsIntersection2 = new List<XYZ>();
                                    SetComparisonResult setComparsionRes2 = line2.Intersect(curveMRLDrawing, out resultsArray);
                                    if (setComparsionRes2 == SetComparisonResult.Overlap && resultsArray.Size == 1)
                                    {
                                        IntersectionResult ptOne = resultsArray[0];
                                        XYZ result1 = ptOne.XYZPoint;
                                        ppsIntersection2.Add(result1);
                                    }
                                    XYZ p2 = ppsIntersection2.FirstOrDefault<XYZ>();

                                    // When either side misses the beam, this opening is counted as
                                    // clear and the edge scan ends.
                                    if (p1 == null || p2 == null)
                                    {
                                        ind++;
                                        break;
                                    }
                                    // When the opening head lies above the beam bottom by no more
                                    // than one beam height, the beam is lifted so its bottom meets
                                    // the head and the while loop tests again. Example: a head at
                                    // 2100 and a 300 mm beam from 1950 to 2250 give a lift of 150,
                                    // to 2100–2400.
                                    if (ele_opening_high - h_beam_low <= BRABETRAUtils.MmToFeet(m_height_beam) && ele_opening_high - h_beam_low > 0)
                                    {
                                        ElementTransformUtils.MoveElement(m_doc, beam.Id, new XYZ(0, 0, ele_opening_high - h_beam_low));
                                        h_beam_top += (ele_opening_high - h_beam_low);
                                        h_beam_low = h_beam_top - BRABETRAUtils.MmToFeet(m_height_beam);
                                        moved = true;
                                        break;
                                    }
                                    // Minimum length of a piece that is kept: a setting read with
                                    // the default 1000, taken as millimetres and converted to
                                    // feet.
                                    double big = BRABETRAUtils.MmToFeet(double.Parse(OTSetting.Read("圈梁", "与门窗间最小距离", "1000", 10)));

                                    //加入首尾情况
                                    XYZ p1beam = null;
                                    XYZ p2beam = null;
                                    // p1beam becomes the side nearer the beam start and p2beam the
                                    // farther one, whatever the direction of the edge.
                                    if (p1.DistanceTo(start) > p2.DistanceTo(start))
                                    {
                                        p1beam = p2;
                                        p2beam = p1;
                                    }
                                    else
                                    {
                                        p1beam = p1;
                                        p2beam = p2;
                                    }
                                    if (curveMRL is Line)
                                    {
                                        // Straight beam with a piece before the opening longer
                                        // than 0.01 ft (about 3 mm). If that piece is longer than
                                        // the minimum, the beam is cut down to it and recursed on.
                                        // A copy of the beam then becomes the piece after the
                                        // opening when that piece is long enough; otherwise the
                                        // copy is deleted.
                                        if (start.DistanceTo(p1beam) > 0.01)
                                        {

                                            Line line1beam = VerTools.CreateLineBound(m_doc.Application.Create, start, p1beam);
                                            if (line1beam.Length > big)
                                            {
                                                LocationCurve mflc = beam.Location as LocationCurve;
                                                mflc.Curve = line1beam;
                                                // The recursion tests the shortened beam against
                                                // every opening again; when it reports no change,
                                                // the piece is queued here.
                                                bool changed = ChangeIntersectedBeam(wall, beam, h_beam_top, c_beam);
                                                if (!changed)
                                                {
                                                    c_beam.m_list_beam.Add(beam);

                                                }

                                                // The copy is offset one foot along the beam, since
                                                // the vector is normalised, but when the copy is
                                                // kept its curve is replaced immediately after.
                                                ICollection<ElementId> eis = ElementTransformUtils.CopyElement(m_doc, beam.Id, (p2beam - start).Normalize());
                                                foreach (ElementId ei in eis)
                                                {
                                                    Element e1 = VerTools.GetElement(m_doc, ei);
                                                    if (e1 is FamilyInstance)
                                                    {
                                                        FamilyInstance fi = e1 as FamilyInstance;
                                                        if (p2beam.DistanceTo(end) > 0.01)
                                                        {
                                                            Line line2beam = VerTools.CreateLineBound(m_doc.Application.Create, p2beam, end);
                                                            if (line2beam.Length > big)
                                                            {
                                                                LocationCurve mflcfi = fi.Location as LocationCurve;
                                                                mflcfi.Curve = line2beam;
                                                                bool changedfi = ChangeIntersectedBeam(wall, fi, h_beam_top, c_beam);
                                                                if (!changedfi)
                                                                {
                                                                    c_beam.m_list_beam.Add(fi);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                m_doc.Delete(fi.Id);
                                                                break;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            m_doc.Delete(fi.Id);
                                                            break;
                                                        }
                                                    }
                                                }
                                                break;
                                            }
                                            else
                                            {
                                                // The piece before the opening is too short. The
                                                // beam itself becomes the piece after the opening,
                                                // or is deleted when that piece is too short as
                                                // well.
                                                if (p2beam.DistanceTo(end) > 0.01)
                                                {
                                                    Line line2beam = VerTools.CreateLineBound(m_doc.Application.Create, p2beam, end);
                                                    if (line2beam.Length > big)
                                                    {
                                                        LocationCurve mflc = beam.Location as LocationCurve;
                                                        mflc.Curve = line2beam;
                                                        bool changed = ChangeIntersectedBeam(wall, beam, h_beam_top, c_beam);
                                                        if (changed)
                                                        {
                                                            break;
                                                        }
                                                        c_beam.m_list_beam.Add(beam);
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        m_doc.Delete(beam.Id);
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    m_doc.Delete(beam.Id);
                                                    break;
                                                }
                                            }

                                        }
                                        else
                                        {
                                            // The beam starts at the opening side, so only the
                                            // piece after the opening can remain.
                                            if (p2beam.DistanceTo(end) > 0.01)
                                            {
                                                Line line2beam = VerTools.CreateLineBound(m_doc.Application.Create, p2beam, end);
                                                if (line2beam.Length > big)
                                                {
                                                    LocationCurve mflc = beam.Location as LocationCurve;
                                                    mflc.Curve = line2beam;
                                                    bool changed = ChangeIntersectedBeam(wall, beam, h_beam_top, c_beam);
                                                    if (changed)
                                                    {
                                                        break;
                                                    }
                                                    c_beam.m_list_beam.Add(beam);
                                                    break;
                                                }
                                                else
                                                {
                                                    m_doc.Delete(beam.Id);
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                m_doc.Delete(beam.Id);
                                                break;
                                            }
                                        }
                                    }
                                    else if (curveMRL is Arc)
                                    {
                                        // For arcs, each piece is rebuilt as an arc through its
                                        // two ends and the projection of their midpoint onto the
                                        // beam arc, so the piece keeps the original curvature.
                                        Arc arcWall = curveMRL as Arc;
                                        Arc curveArcDraw = VerTools.CreateArc(m_doc.Application.Create, VerTools.GetCurveEndPoint(arcWall, 0), VerTools.GetCurveEndPoint(arcWall, 1), arcWall.Evaluate(0.5, true));
                                        if (start.DistanceTo(p1beam) > 0.01)
                                        {
                                            XYZ p12Middle = (start + p1beam) / 2;
                                            IntersectionResult projPoint = curveArcDraw.Project(p12Middle);
                                            XYZ maxMiddle = projPoint.XYZPoint;
                                            Arc arc1 = VerTools.CreateArc(m_doc.Application.Create, start, p1beam, maxMiddle);
                                            if (arc1.Length > big)
                                            {
                                                LocationCurve mflc = beam.Location as LocationCurve;
                                                mflc.Curve = arc1;
                                                bool changed = ChangeIntersectedBeam(wall, beam, h_beam_top, c_beam);
                                                if (!changed)
                                                {
                                                    c_beam.m_list_beam.Add(beam);
                                                }

                                                // The copy is made with zero offset and then
                                                // receives the arc that follows the opening.
                                                ICollection<ElementId> eis = ElementTransformUtils.CopyElement(m_doc, beam.Id, new XYZ(0, 0, 0));
                                                foreach (ElementId ei in eis)
                                                {
                                                    Element e1 = VerTools.GetElement(m_doc, ei);
                                                    if (e1 is FamilyInstance)
                                                    {
                                                        FamilyInstance fi = e1 as FamilyInstance;
                                                        if (p2beam.DistanceTo(end) > 0.01)
                                                        {
                                                            XYZ p23Middle = (p2beam + end) / 2;
                                                            IntersectionResult projPoint2 = curveArcDraw.Project(p23Middle);
                                                            XYZ maxMiddle2 = projPoint2.XYZPoint;
                                                            Arc arc2 = VerTools.CreateArc(m_doc.Application.Create, p2beam, end, maxMiddle2);
                                                            if (arc2.Length > big)
                                                            {
                                                                LocationCurve mflcfi = fi.Location as LocationCurve;
                                                                mflcfi.Curve = arc2;
                                                                bool changedfi = ChangeIntersectedBeam(wall, fi, h_beam_top, c_beam);
                                                                if (changedfi)
                                                                {
                                                                    // A copy that the recursion changed is not queued
                                                                    // here.
                                                                    continue;
                                                                }
                                                                c_beam.m_list_beam.Add(fi);
                                                            }
                                                            else
                                                            {
                                                                m_doc.Delete(fi.Id);
                                                                break;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            m_doc.Delete(fi.Id);
                                                            break;
                                                        }
                                                    }
                                                }
                                                break;
                                            }
                                            else
                                            {
                                                // The piece before the opening is too short. The
                                                // beam becomes the arc after the opening when that
                                                // arc is long enough and is deleted when it is too
                                                // short; when the opening reaches the beam end, the
                                                // beam is left unchanged.
                                                if (p2beam.DistanceTo(end) > 0.01)
                                                {
                                                    XYZ p23Middle = (p2beam + end) / 2;
                                                    IntersectionResult projPoint3 = curveArcDraw.Project(p23Middle);
                                                    XYZ maxMiddle3 = projPoint3.XYZPoint;
                                                    Arc arc3 = VerTools.CreateArc(m_doc.Application.Create, p2beam, end, maxMiddle3);
                                                    if (arc3.Length > big)
                                                    {
                                                        LocationCurve mflc = beam.Location as LocationCurve;
                                                        mflc.Curve = arc3;
                                                        bool changed = ChangeIntersectedBeam(wall, beam, h_beam_top, c_beam);
                                                        if (changed)
                                                        {
                                                            break;
                                                        }
                                                        c_beam.m_list_beam.Add(beam);
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        m_doc.Delete(beam.Id);
                                                        break;
                                                    }
                                                }
                                                else
                                                {

                                                    break;
                                                }
                                            }

                                        }
                                        else
                                        {
                                            // The beam starts at the opening side; the arc after
                                            // the opening follows the same keep, delete or leave
                                            // rule as above.
                                            if (p2beam.DistanceTo(end) > 0.01)
                                            {
                                                XYZ p23Middle = (p2beam + end) / 2;
                                                IntersectionResult projPoint3 = curveArcDraw.Project(p23Middle);
                                                XYZ maxMiddle3 = projPoint3.XYZPoint;
                                                Arc arc3 = VerTools.CreateArc(m_doc.Application.Create, p2beam, end, maxMiddle3);
                                                if (arc3.Length > big)
                                                {
                                                    LocationCurve mflc = beam.Location as LocationCurve;
                                                    mflc.Curve = arc3;
                                                    bool changed = ChangeIntersectedBeam(wall, beam, h_beam_top, c_beam);
                                                    if (changed)
                                                    {
                                                        break;
                                                    }
                                                    c_beam.m_list_beam.Add(beam);
                                                    break;
                                                }
                                                else
                                                {
                                                    m_doc.Delete(beam.Id);
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Beams on curves other than lines and arcs are left
                                        // unchanged.
                                        break;
                                    }



                                }
                            }
                            // Only a lift repeats the test against the same opening; every other
                            // outcome moves on to the next opening.
                            if (moved)
                            {
                                continue;
                            }
                            break;
                        }
                        else
                        {
                            ind++;
                            break;
                        }
                    }
                    if (stopAll)
                    {
                        break;
                    }
                }
                // When every opening was counted as clear, the beam is reported as unchanged even
                // if an earlier pass lifted it, so the caller queues it.
                if (ind == eleNeeds.Count)
                    result = false;
            }



            return result;
        }
        /// <summary>
        /// Sort order for eleNeeds is ascending distance from m_pt_wall_s. Doors and windows use
        /// their insertion point lowered to the wall start height. Openings use the first rectangle
        /// corner, or the start of their first boundary curve, at its own height.
        /// </summary>
        private static int CompareFamilyInstanceDistance(Element x, Element y)
        {
            XYZ xPt = null, yPt = null;
            if (x is FamilyInstance)
            {
                FamilyInstance xt = x as FamilyInstance;
                XYZ pt = (xt.Location as LocationPoint).Point;
                xPt = new XYZ(pt.X, pt.Y, m_pt_wall_s.Z);

            }
            else
            {
                Opening xt = x as Opening;
                if (xt.IsRectBoundary)
                {
                    xPt = xt.BoundaryRect.FirstOrDefault<XYZ>();
                }
                else
                {
                    CurveArray cv = xt.BoundaryCurves;
                    xPt = cv[0].GetEndPoint(0);
                }
            }


            if (y is FamilyInstance)
            {
                FamilyInstance xt = y as FamilyInstance;
                XYZ pt = (xt.Location as LocationPoint).Point;
                // The instance point of y takes the height of xPt, so for two instances only their
                // plan distance from the wall start decides the order.
                yPt = new XYZ(pt.X, pt.Y, xPt.Z);

            }
            else
            {
                Opening xt = y as Opening;
                if (xt.IsRectBoundary)
                {
                    yPt = xt.BoundaryRect.FirstOrDefault<XYZ>();
                }
                else
                {
                    CurveArray cv = xt.BoundaryCurves;
                    yPt = cv[0].GetEndPoint(0);
                }
            }
            double ls = xPt.DistanceTo(m_pt_wall_s);
            double ll = yPt.DistanceTo(m_pt_wall_s);
            if (ls > ll)
            {
                return 1;
            }
            else if (ls < ll)
            {
                return -1;

            }
            else
            {
                return 0;

            }
        }
        /// <summary>
        /// 创建直线圈梁
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="wall"></param>
        /// <param name="sym_target"></param>
        /// <param name="height_loc"></param>
        /// <returns></returns>
        private FamilyInstance CreateBeamLine(Document doc, Wall wall, FamilySymbol sym_target, double height_loc)
        {
            // The beam curve follows the wall's location line. Each end where the connection data
            // from ExporterIFCUtils reports an arc wall is moved by 0.55 of the wall width through
            // AddBeamGeometry.GetTransformPoint, e.g. 110 mm for a 200 mm wall. Only the first arc
            // wall found at each end is used.
            LocationCurve lc = wall.Location as LocationCurve;
            XYZ start = VerTools.GetCurveEndPoint(lc.Curve, 0);
            XYZ end = VerTools.GetCurveEndPoint(lc.Curve, 1);
            XYZ vector = (end - start).Normalize();
            //墙连接处与圈梁连接点修改
            IList<IFCConnectedWallData> connectedWallsStart = ExporterIFCUtils.GetConnectedWalls(wall, IFCConnectedWallDataLocation.Start);
            if (connectedWallsStart.Count > 0)
            {
                foreach (IFCConnectedWallData connectedWallsColumn in connectedWallsStart)
                {

                    if (connectedWallsColumn.ElementId != wall.Id)
                    {
                        Wall connectedWallStart = VerTools.GetElement(m_doc, connectedWallsColumn.ElementId) as Wall;

                        if ((connectedWallStart.Location as LocationCurve).Curve is Arc)
                        {
                            bool isxPostive = false;
                            // The flag is true for directions pointing toward negative X, or
                            // straight along positive Y.
                            if (vector.X < 0 || (vector.X == 0 && vector.Y > 0))
                            {
                                isxPostive = true;
                            }
                            // Uses the static m_width_wall that PlaceRingBeams set for the current
                            // wall.
                            start = AddBeamGeometry.GetTransformPoint(start, 0.55 * m_width_wall, wall, isxPostive, vector);

                            break;
                        }
                    }

                }

            }
            IList<IFCConnectedWallData> connectedWallsEnd = ExporterIFCUtils.GetConnectedWalls(wall, IFCConnectedWallDataLocation.End);
            if (connectedWallsEnd.Count > 0)
            {
                foreach (IFCConnectedWallData connectedWallsColumn in connectedWallsEnd)
                {
                    if (connectedWallsColumn.ElementId != wall.Id)
                    {
                        Wall connectedWallEnd = VerTools.GetElement(m_doc, connectedWallsColumn.ElementId) as Wall;
                        if ((connectedWallEnd.Location as LocationCurve).Curve is Arc)
                        {
                            bool isxPostive = false;
                            if (vector.X < 0 || (vector.X == 0 && vector.Y > 0))
                            {
                                isxPostive = true;
                            }
                            end = AddBeamGeometry.GetTransformPoint(end, 0.55 * m_width_wall, wall, isxPostive, vector);

                            break;
                        }

                    }

                }

            }
            // Both ends are put at height_loc, so the beam is level.
            XYZ p1 = new XYZ(start.X, start.Y, height_loc);
            XYZ p2 = new XYZ(end.X, end.Y, p1.Z);
            Curve curve_target = VerTools.CreateLineBound(m_doc.Application.Create, p1, p2);
            // The instance is hosted on the wall at the curve start and then given the full curve
            // through its LocationCurve.
            FamilyInstance fi_target = doc.Create.NewFamilyInstance(VerTools.GetCurveEndPoint(curve_target, 0), sym_target, wall, Autodesk.Revit.DB.Structure.StructuralType.Beam);
            LocationCurve l = fi_target.Location as LocationCurve;
            l.Curve = curve_target;

            // Horizontal justification is set to 0 whenever the parameter exists.
            Parameter descrip = fi_target.get_Parameter(BuiltInParameter.BEAM_H_JUSTIFICATION);
            if (descrip != null)
            {
                descrip.Set(0);
            }

            return fi_target;
        }
        /// <summary>
        /// 创建圈梁
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="wall"></param>
        /// <param name="sym_target"></param>
        /// <param name="height_loc"></param>
        /// <returns></returns>
        private FamilyInstance CreateBeam(Document doc, Wall wall, FamilySymbol sym_target, double height_loc)
        {
            // Picks the builder according to the wall's location curve; walls on any other curve
            // type leave fi_target null.
            LocationCurve lc = wall.Location as LocationCurve;
            Curve curve = lc.Curve;
            FamilyInstance fi_target = null;
            if (curve is Line)
            {
                fi_target = CreateBeamLine(doc, wall, sym_target, height_loc);
            }
            else if (curve is Arc)
            {
                fi_target = CreateBeamArc(doc, wall, sym_target, curve, height_loc);
            }
            // Applies the centre vertical justification decided by the probe in PlaceRingBeams.
            if (m_changeBeamLineToCenter)
            {
                fi_target.get_Parameter(BuiltInParameter.BEAM_V_JUSTIFICATION).Set(2);
            }

            return fi_target;
        }
        /// <summary>
        /// 创建弧形圈梁
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="wall"></param>
        /// <param name="sym_target"></param>
        /// <param name="curve_wall"></param>
        /// <param name="height_loc"></param>
        /// <returns></returns>
        private FamilyInstance CreateBeamArc(Document doc, Wall wall, FamilySymbol sym_target, Curve curve_wall, double height_loc)
        {
            // Builds an arc beam through the wall arc's ends and its midpoint, raised to
            // height_loc. Unlike the straight case, an end is pulled back by 0.55 of the wall
            // thickness through AddBeamGeometry.NewArcToPoint whenever any other wall connects
            // there, not only an arc wall.
            Arc arc_mrl = curve_wall as Arc;
            XYZ start = VerTools.GetCurveEndPoint(arc_mrl, 0);
            XYZ end = VerTools.GetCurveEndPoint(arc_mrl, 1);
            XYZ vector = (end - start).Normalize();
            XYZ middle = arc_mrl.Evaluate(0.5, true);
            double wall_thick = wall.WallType.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM).AsDouble();
            //墙连接处与圈梁连接点修改
            IList<IFCConnectedWallData> connectedWallsStart = ExporterIFCUtils.GetConnectedWalls(wall, IFCConnectedWallDataLocation.Start);
            if (connectedWallsStart.Count > 0)
            {
                foreach (IFCConnectedWallData connectedWallsColumn in connectedWallsStart)
                {

                    if (connectedWallsColumn.ElementId != wall.Id)
                    {
                        {
                            bool isxPostive = false;
                            if (vector.X < 0 || (vector.X == 0 && vector.Y > 0))
                            {
                                isxPostive = true;
                            }
                            start = AddBeamGeometry.NewArcToPoint(arc_mrl, 0.55 * wall_thick, start, isxPostive);

                            break;
                        }
                    }

                }

            }
            IList<IFCConnectedWallData> connectedWallsEnd = ExporterIFCUtils.GetConnectedWalls(wall, IFCConnectedWallDataLocation.End);
            if (connectedWallsEnd.Count > 0)
            {
                foreach (IFCConnectedWallData connectedWallsColumn in connectedWallsEnd)
                {
                    if (connectedWallsColumn.ElementId != wall.Id)
                    {
                        {
                            bool isxPostive = false;
                            // The end uses the opposite direction test to the start: the flag is
                            // true for directions toward positive X, or straight along negative Y.
                            if (vector.X > 0 || (vector.X == 0 && vector.Y < 0))
                            {
                                isxPostive = true;
                            }
                            end = AddBeamGeometry.NewArcToPoint(arc_mrl, 0.55 * wall_thick, end, isxPostive);

                            break;
                        }

                    }

                }

            }

            XYZ p1 = new XYZ(start.X, start.Y, height_loc);
            XYZ p2 = new XYZ(end.X, end.Y, p1.Z);
            XYZ mm = new XYZ(middle.X, middle.Y, p1.Z);
            Arc curve_target = VerTools.CreateArc(m_doc.Application.Create, p1, p2, mm);
            FamilyInstance fi_target = doc.Create.NewFamilyInstance(VerTools.GetCurveEndPoint(curve_target, 0), sym_target, wall, Autodesk.Revit.DB.Structure.StructuralType.Beam);
            LocationCurve l = fi_target.Location as LocationCurve;
            l.Curve = curve_target;

            Parameter descrip = fi_target.get_Parameter(BuiltInParameter.BEAM_H_JUSTIFICATION);
            if (descrip != null)
            {
                descrip.Set(0);
            }

            return fi_target;
        }

        #endregion

        #region 静态变量
        /// <summary>
        /// Only read in this class; when set, the text in str_failIds is shown after the commit.
        /// </summary>
        public static bool m_isShow = false;
        /// <summary>
        /// Only read in this class; when set, the text in str_cannotJoinFailIds is shown after the
        /// commit.
        /// </summary>
        public static bool m_isCannotJoinShow = false;
        /// <summary>
        /// When true, walls come from the collection in AddRingBeams and are filtered by level;
        /// when false, the user picks them.
        /// </summary>
        public static bool m_isAuto = true;
        /// <summary>
        /// Beam currently being joined in PlaceRingBeams; it is left on the last queued beam.
        /// </summary>
        public static FamilyInstance m_fi_beam = null;
        public static string str_failIds = "由于弧形墙体与其他墙体相交，导致生成的圈梁无法与墙体连接。建议用户手动缩短该圈梁的长度。（ctrl + c 可复制） \n出现问题的图元id有：\n";
        public static string str_cannotJoinFailIds = "由于未知原因导致生成的圈梁无法与墙体保持连接，建议用户手动处理。（ctrl + c 可复制）\n出现问题的图元id有：\n";
        /// <summary>
        /// Distinct basic wall type names of at least 150 mm, gathered in AddRingBeams; this class
        /// never clears them.
        /// </summary>
        public static List<string> m_wallTypeNames = new List<string>();
        /// <summary>
        /// Distinct widths in millimetres of those types, sorted ascending.
        /// </summary>
        public static List<double> m_wallWidthes = new List<double>();
        /// <summary>
        /// Wall type names that may receive beams; only read in this class.
        /// </summary>
        public static List<string> m_wallTypeNeeded = new List<string>();
        /// <summary>
        /// Levels whose walls qualify in automatic mode, compared by name.
        /// </summary>
        public static List<Level> m_levelNums = new List<Level>();
        /// <summary>
        /// All levels of the document, collected again on each run.
        /// </summary>
        public static List<Level> m_levels = new List<Level>();
        /// <summary>
        /// Minimum wall height, read as metres by the check in PlaceRingBeams.
        /// </summary>
        public static double m_height_limit = 0;
        /// <summary>
        /// Beam height in millimetres, taken from the matching m_sizes row and converted to feet
        /// wherever heights are computed.
        /// </summary>
        public static double m_height_beam = 0;
        /// <summary>
        /// Beam width in feet, or the wall width when the row gives -1.
        /// </summary>
        public static double m_width_beam = 0;
        /// <summary>
        /// Spacing of the middle beams: in metres as given, and in feet after AddRingBeams converts
        /// it.
        /// </summary>
        public static double m_length_space = 0;
        /// <summary>
        /// Size table matched on wall width in millimetres; each row gives the beam width and
        /// height.
        /// </summary>
        public static List<RingBeamSize> m_sizes = new List<RingBeamSize>();
        #endregion
        #region 成员
        /// <summary>
        /// Beams to be joined with their walls at the end; ChangeIntersectedBeam adds pieces to it
        /// through its c_beam argument.
        /// </summary>
        private List<FamilyInstance> m_list_beam = new List<FamilyInstance>();
        /// <summary>
        /// Report for walls whose test extrusion failed; error messages and wall ids are appended
        /// to it.
        /// </summary>
        private string m_strCannotCreateBeam = "由于未知原因,不能够确定该位置是否应当生成圈梁，建议用户手动添加（ctrl + c 可复制）。所在墙体id为：";
        #endregion
    }
}
