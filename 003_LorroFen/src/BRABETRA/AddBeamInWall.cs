/*
 * Adds lintels (过梁) above door, window and opening holes in basic walls, and optionally sill caps
 * (窗户压顶) under windows, as structural framing instances in one manual transaction. Execute checks
 * the licence and then calls AddBeams. AddBeams starts the transaction, gathers levels and basic
 * walls of the active design option, shows AddBeamForm, checks the licence again and passes the
 * open transaction to PlaceLintels. PlaceLintels either commits it or rolls it back on every
 * return path. PlaceLintels scans each wall's horizontal planar faces, probes above and below each
 * face with thin extrusions to find existing framing and hosted openings, and sizes each piece
 * from m_sizes. It then creates instances through CreateBeam and joins them into their host walls.
 * Placement is driven by public static settings (m_sizes, m_wallTypeNeeded, m_levelNums, m_isPick,
 * m_isBeam, m_isYD, m_isDoor, m_isWindow, m_isOpening), which this class reads only after the
 * dialog returns OK.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Selection;

namespace BRABETRA
{
    /// <summary>
    /// Manual transaction mode lets the command open, commit and roll back its own Transaction;
    /// AddBeams and PlaceLintels rely on this because they share one transaction across the dialog
    /// and the geometry scan.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class AddBeamInWall : IExternalCommand
    {
        /// <summary>
        /// Entry point: it refuses to run unless either a purchased advanced licence or an advanced
        /// grace period is available, in which case it shows a no-licence message and returns
        /// Failed without touching the document.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {


            if (!PurchasedLicense.GetAdvance() && !License.HasADVGracePeriod())
            {
                MessageBox.Show("本机没有模型深化功能授权");
                return Result.Failed;
            }
            // The licence is checked again inside AddBeams after the dialog, so both checks must
            // pass before anything is created.
            return AddBeams(commandData);
        }

        /// <summary>
        /// 许可检查之后：窗体、再次检查许可、生成过梁与压顶
        /// </summary>
        internal Result AddBeams(ExternalCommandData commandData)
        {
            UIApplication app = commandData.Application;
            Autodesk.Revit.ApplicationServices.Application appOnwer = app.Application;
            UIDocument uiDoc = app.ActiveUIDocument;
            Document doc = uiDoc.Document;
            // The transaction is started before the dialog is shown, so every later exit path must
            // commit or roll it back; nothing is modified before the dialog, so committing on
            // cancel leaves the model unchanged.
            Transaction trans = new Transaction(doc);
            trans.Start("创建过梁与压顶");
            // The DisappearJoinGeoWarning preprocessor is attached to this transaction, so every
            // failure raised by the creation, deletion and join calls made in PlaceLintels passes
            // through it before Revit reports anything.
            FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();
            DisappearJoinGeoWarning dJGW = new DisappearJoinGeoWarning();
            failOpt.SetFailuresPreprocessor(dJGW);
            trans.SetFailureHandlingOptions(failOpt);
            // All levels are cached in the static m_levels, and their count in LevelSize; this
            // method itself does not read either of them back.
            m_levels = new FilteredElementCollector(doc).OfClass(typeof(Level))
                                                        .ToElements();
            LevelSize = m_levels.Count;
            // Only walls in the active design option are collected, so walls in inactive options
            // never get lintels even if they are visible.
            ElementId activeID = DesignOption.GetActiveDesignOptionId(doc);
            ElementDesignOptionFilter activeFilter = new ElementDesignOptionFilter(activeID);
            IList<Element> walls = new FilteredElementCollector(doc).OfClass(typeof(Wall)).WherePasses(activeFilter).ToElements();
            // The loop runs over a ToList copy because walls.Remove changes the original list;
            // removing items from the list being enumerated would throw.
            foreach (Element e_wall in walls.ToList())
            {
                Wall wall = e_wall as Wall;
                // Curtain, stacked and other non-basic walls are dropped here, leaving only basic
                // walls that have the compound layer structure used for core sizing.
                if (wall.WallType.Kind != WallKind.Basic)
                {
                    walls.Remove(wall);
                    continue;
                }
                // Distinct wall type names are appended to the static list; it is never cleared
                // here, so names from earlier runs in the same session remain.
                if (!m_wallTypeNames.Contains(wall.WallType.Name))
                {
                    m_wallTypeNames.Add(wall.WallType.Name);
                }
            }
            using (AddBeamForm form = new AddBeamForm())
            {
                // Any result other than OK (closing the dialog included) ends the command as
                // Cancelled; the empty transaction is committed rather than left open.
                if (DialogResult.OK != form.ShowDialog())
                {
                    trans.Commit();
                    return Result.Cancelled;
                }
            }
            // Rechecking after the modal dialog covers a licence or grace period that lapsed while
            // the dialog was open; the rollback then discards the still-empty transaction.
            if (!PurchasedLicense.GetAdvance() && !License.HasADVGracePeriod())
            {
                trans.RollBack();
                return Result.Cancelled;
            }
            // Ownership of the started transaction passes to PlaceLintels, which is responsible
            // for finishing it.
            return PlaceLintels(uiDoc, trans, walls);
        }

        /// <summary>
        /// 第二次许可检查之后：在所给墙的门窗洞口上生成过梁、窗下生成压顶，并提交所给事务
        /// </summary>
        internal Result PlaceLintels(UIDocument uiDoc, Transaction trans, IList<Element> walls)
        {
            Document doc = uiDoc.Document;
            Autodesk.Revit.ApplicationServices.Application appOnwer = uiDoc.Application.Application;
            // Category filters come from m_isDoor, m_isWindow and m_isOpening; if all three are
            // off the list is empty and the scan stops at its first candidate face.
            IList<ElementFilter> filters = FilterCategory();
            // Both families are looked up by name first, so a project that already contains them
            // keeps its loaded versions instead of reloading from disk.
            Autodesk.Revit.DB.Family beamFamily = BRABETRAUtils.FindElement(doc, typeof(Family), "过梁") as Autodesk.Revit.DB.Family;
            Autodesk.Revit.DB.Family ydFamily = BRABETRAUtils.FindElement(doc, typeof(Family), "窗户压顶") as Autodesk.Revit.DB.Family;
            // Family files are expected in a Family folder beside the assembly's own folder: an
            // assembly in <root>\bin resolves to <root>\Family\过梁.rfa and <root>\Family\窗户压顶.rfa.
            string exePath = Path.GetDirectoryName(Assembly.GetAssembly(typeof(AddBeamInWall)).Location);
            string exeParentPath = Path.GetDirectoryName(exePath);
            familyDir1 = exeParentPath + "\\Family\\过梁.rfa";
            familyDir2 = exeParentPath + "\\Family\\窗户压顶.rfa";
            // Both files must exist even when the families are already loaded, and a missing file
            // rolls the transaction back before any change is made.
            if (familyDir1 == null || !File.Exists(familyDir1))
            {
                TaskDialog.Show("添加过梁", string.Format("未找到过梁族文件“过梁”,该族路径为：\n{0}", familyDir1));
                trans.RollBack();
                return Result.Cancelled;
            }

            if (familyDir2 == null || !File.Exists(familyDir2))
            {
                TaskDialog.Show("添加窗户压顶", string.Format("未找到过梁族文件“窗户压顶,该族路径为：\n{0}”", familyDir2)); ;
                trans.RollBack();
                return Result.Cancelled;
            }
            // LoadFamily is called only for a family the name lookup did not find; its result is
            // not checked here.
            if (beamFamily == null)
            {
                doc.LoadFamily(familyDir1);
            }
            if (ydFamily == null)
            {
                doc.LoadFamily(familyDir2);
            }
            // The first collected wall serves only as the host for a probe beam; with no walls at
            // all there is nothing to do and the transaction is rolled back.
            Wall wallE = walls.FirstOrDefault() as Wall;
            if (wallE == null)
            {
                trans.RollBack();
                return Result.Cancelled;
            }
            double wallDepth = wallE.WallType.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM).AsDouble();
            // A temporary 200 mm by 300 lintel symbol is placed at the origin on that wall solely
            // to read the default STRUCTURAL_MIRRORED value this family produces.
            FamilySymbol sym_beam_getAttri = BRABETRAUtils.CreateNewSymbol(doc, BRABETRAUtils.MmToFeet(200), 300, "过梁", "过梁 ");
            FamilyInstance beam_getAttri = doc.Create.NewFamilyInstance(XYZ.Zero, sym_beam_getAttri, wallE, StructuralType.Beam);
            int beamGetParameter = beam_getAttri.get_Parameter(BuiltInParameter.STRUCTURAL_MIRRORED).AsInteger();
            // When the default value is not 2, m_changeBeamLineToCenter is set and CreateBeam will
            // write 2 onto every beam it makes; the flag is static and never reset to false, so it
            // stays on for later runs in the session.
            if (beamGetParameter != 2)
            {
                m_changeBeamLineToCenter = true;
            }
            // The probe instance is deleted right away, so it never appears in the committed
            // result.
            doc.Delete(beam_getAttri.Id);
            // In pick mode the user's selection replaces the collected wall list; the SelectWalls
            // filter decides what may be picked, and the type and kind checks below still apply to
            // the picks.
            if (m_isPick)
            {
                SelectWalls sw = new SelectWalls();
                IList<Reference> refs = null;
                try
                {
                    // PickObjects throws when the user cancels the selection, which is why the
                    // catch below ends the command as Cancelled instead of failing.
                    refs = uiDoc.Selection.PickObjects(ObjectType.Element, sw, "请选择需要添加过梁或压顶的墙体");
                    if (refs.Count == 0)
                    {
                        TaskDialog.Show("error", "没有选择任何梁！");
                        trans.Commit();
                        return Result.Cancelled;
                    }
                }
                catch
                {
                    trans.Commit();
                    return Result.Cancelled;
                }
                // The list is cleared and refilled with only the picked elements that are walls,
                // so non-wall references are ignored.
                walls.Clear();
                foreach (Reference r in refs)
                {
                    Element e = doc.GetElement(r);
                    if (e is Wall)
                    {
                        Wall w = e as Wall;
                        walls.Add(w);
                    }
                }
            }
            // Created instances are collected so they can be joined to their host walls after a
            // single regeneration at the end.
            List<FamilyInstance> createBeams = new List<FamilyInstance>();
            bool isBeamSizeOut = false;
            // Accumulates each out-of-range opening width in millimetres for the confirmation
            // message; the closing text is appended after the scan.
            string beamLengthSize = "（门窗洞宽包含有：";
            foreach (Wall wall in walls)
            {
                // Picked walls can be of any kind, so non-basic walls are skipped again here.
                if (wall.WallType.Kind != WallKind.Basic) continue;


                // The wall type name must exactly equal (case-sensitive) one entry of
                // m_wallTypeNeeded; otherwise the wall is ignored.
                bool hasWalls = false;
                foreach (string allowableWall in m_wallTypeNeeded)
                {
                    if (wall.WallType.Name.Equals(allowableWall))
                    {
                        hasWalls = true;
                        break;
                    }
                }
                if (!hasWalls)
                {
                    continue;
                }
                // Level filtering applies only when walls were not picked; a wall passes when its
                // level name equals one in m_levelNums, and when m_levelNums is empty no wall
                // passes.
                if (!m_isPick)
                {
                    bool isMatchLevel = false;
                    if (m_levelNums.Count > 0)
                    {
                        foreach (Level matchLevel in m_levelNums)
                        {
                            Level level = VerTools.GetWallLevel(wall);
                            if (level.Name.Equals(matchLevel.Name))
                            {
                                isMatchLevel = true;
                            }
                            if (isMatchLevel)
                            {
                                break;
                            }
                        }
                    }
                    if (!isMatchLevel)
                    {
                        continue;
                    }
                }
                wall.WallType.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM).AsDouble().ToString();
                // m_width_wall holds the width of the wall currently being scanned, in feet; it
                // feeds the -1 width rule, the core-width comparison and the sill cap symbol
                // width.
                m_width_wall = wall.WallType.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM).AsDouble();
                // Top of wall = base offset + unconnected height + level elevation, all in feet;
                // faces lying at this height are skipped below.
                double wall_top = wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble() + wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble() + VerTools.GetWallLevel(wall).Elevation;
                double wall_bottom = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble() + VerTools.GetWallLevel(wall).Elevation; //墙底位置
                // Medium detail is requested so the wall solid includes its openings; the null
                // check only guards the option assignment.
                Options opt = appOnwer.Create.NewGeometryOptions();
                if (opt != null)
                {
                    opt.DetailLevel = ViewDetailLevel.Medium;
                }
                GeometryElement ge = wall.get_Geometry(opt);
                foreach (GeometryObject go in VerTools.GetGeometryElement(ge))
                {
                    // Only solids are inspected; each face of each solid is tested separately as a
                    // possible opening head or sill.
                    if (go is Solid)
                    {
                        Solid s = go as Solid;
                        if (s.Faces.Size > 0)
                        {
                            FaceArray faces = s.Faces;
                            foreach (Face face in faces)
                            {
                                // Both values are reset for every face; m_len_beam then collects
                                // the longest edge of this face only.
                                isBeamSizeOut = false;
                                m_len_beam = 0;
                                // Curved faces cannot be opening heads or sills here and are
                                // skipped; other faces are then treated as planar.
                                if (face is CylindricalFace)
                                {
                                    continue;
                                }
                                else
                                {

                                    IList<Curve> curves = new List<Curve>();
                                    IList<XYZ> list_pt_curve_end = new List<XYZ>();
                                    bool canCreateBeam = false;
                                    PlanarFace pf = face as PlanarFace;
                                    XYZ pt_pf = pf.Origin;//染色面
                                    // The dot product of the unit normal with -Z is exactly 1 for
                                    // a face pointing down and -1 for one pointing up, so only
                                    // exactly horizontal faces continue.
                                    double angelZ = pf.Normal.Normalize().DotProduct(new XYZ(0, 0, -1).Normalize());
                                    if (angelZ == 1 || angelZ == -1)
                                    {
                                        // Horizontal faces equal to the computed bottom value or
                                        // within 0.00001 ft of the wall top are skipped, leaving
                                        // the horizontal faces cut into the wall by openings.
                                        if (pf.Origin.Z != wall_bottom)
                                        {
                                            if (System.Math.Abs(pf.Origin.Z - wall_top) <= 0.00001)
                                            {
                                                continue;
                                            }
                                            EdgeArrayArray ea_list_face = pf.EdgeLoops;
                                            // Only faces with a single edge loop are used; a face
                                            // with inner loops (holes) is ignored.
                                            if (ea_list_face.Size <= 1)
                                            {
                                                foreach (EdgeArray ea in ea_list_face)
                                                {
                                                    foreach (Edge edge in ea)
                                                    {
                                                        // Following the face keeps the edges oriented along
                                                        // the loop, which CurveLoop.Create needs to build a
                                                        // closed, continuous loop.
                                                        Curve c = edge.AsCurveFollowingFace(face);

                                                        XYZ xyz0 = VerTools.GetCurveEndPoint(c, 0);
                                                        XYZ xyz1 = VerTools.GetCurveEndPoint(c, 1);
                                                        // A face qualifies only if at least one edge exceeds
                                                        // 300 mm; the longest edge length (feet) becomes the
                                                        // opening width that is matched against m_sizes.
                                                        if (c.Length > BRABETRAUtils.MmToFeet(300))
                                                        {
                                                            canCreateBeam = true;
                                                        }
                                                        if (c.Length > m_len_beam)
                                                        {
                                                            m_len_beam = c.Length;
                                                        }
                                                        curves.Add(c);

                                                    }
                                                }

                                                CurveLoop cl = CurveLoop.Create(curves);
                                                IList<CurveLoop> List_cl = new List<CurveLoop>();
                                                List_cl.Add(cl);
                                                if (canCreateBeam)
                                                {
                                                    Solid new_so = null;
                                                    //创建向上拉伸体
                                                    try
                                                    {
                                                        // The face outline is extruded 0.5 ft upward to
                                                        // probe what sits above it; when the extrusion
                                                        // throws, the wall id is recorded for the final
                                                        // report and the next face is tried.
                                                        new_so = GeometryCreationUtilities.CreateExtrusionGeometry(List_cl, XYZ.BasisZ, 0.5);
                                                    }
                                                    catch
                                                    {
                                                        m_isCannotCreateBeam = true;
                                                        m_strCannotCreateBeam += "\n" + wall.Id.IntegerValue.ToString();
                                                        continue;
                                                    }
                                                    if (new_so == null)
                                                    {
                                                        TaskDialog.Show("error", "创建向上拉伸体失败，所在平面HashCode为：" + pf.GetHashCode());
                                                        trans.Commit();
                                                        return Result.Cancelled;
                                                    }
                                                    // Any structural framing already inside the upward
                                                    // probe means this face is already covered, so
                                                    // nothing is created for it.
                                                    ElementIntersectsSolidFilter filter_so = new ElementIntersectsSolidFilter(new_so);
                                                    IList<Element> beamInstances = new FilteredElementCollector(doc)
                                                                                    .OfClass(typeof(FamilyInstance))
                                                                                    .OfCategory(BuiltInCategory.OST_StructuralFraming)
                                                                                    .WherePasses(filter_so)
                                                                                    .ToElements();
                                                    if (beamInstances.Count <= 0)
                                                    {
                                                        // With sill caps enabled, a window above the face
                                                        // marks it as a sill (m_isDoYD true) and a door
                                                        // above it clears the mark; when neither is found
                                                        // the field keeps its value from the previous face.
                                                        if (m_isYD)
                                                        {
                                                            IList<Element> windows = new FilteredElementCollector(doc)
                                                                                            .OfClass(typeof(FamilyInstance))
                                                                                            .OfCategory(BuiltInCategory.OST_Windows)
                                                                                            .WherePasses(filter_so)
                                                                                            .ToElements();
                                                            if (windows.Count > 0)
                                                            {
                                                                m_isDoYD = true;
                                                            }
                                                            IList<Element> doors = new FilteredElementCollector(doc)
                                                                                            .OfClass(typeof(FamilyInstance))
                                                                                            .OfCategory(BuiltInCategory.OST_Doors)
                                                                                            .WherePasses(filter_so)
                                                                                            .ToElements();
                                                            if (doors.Count > 0)
                                                            {
                                                                m_isDoYD = false;
                                                            }
                                                        }
                                                        //创建向下拉伸体
                                                        Solid so_ = GeometryCreationUtilities.CreateExtrusionGeometry(List_cl, -XYZ.BasisZ, 0.5);
                                                        if (so_ == null)
                                                        {
                                                            TaskDialog.Show("error", "创建向下拉伸体失败，所在平面HashCode为：" + pf.GetHashCode());
                                                            trans.Commit();
                                                            return Result.Cancelled;
                                                        }
                                                        ElementIntersectsSolidFilter filter_so_ = new ElementIntersectsSolidFilter(so_);

                                                        // The empty-category check runs before the category
                                                        // filters are combined into a LogicalOrFilter; it
                                                        // commits and ends the command at the first
                                                        // qualifying face.
                                                        if (filters.Count == 0)
                                                        {
                                                            TaskDialog.Show("error", "请选择需要添加过梁的图元类型后，重新执行命令。");
                                                            trans.Commit();
                                                            return Result.Cancelled;
                                                        }
                                                        IList<Element> beamInstances_ = new FilteredElementCollector(doc)
                                                                                    .OfClass(typeof(FamilyInstance))
                                                                                    .OfCategory(BuiltInCategory.OST_StructuralFraming)
                                                                                    .WherePasses(filter_so_)
                                                                                    .ToElements();
                                                        // Framing already below the face also blocks a sill
                                                        // cap there.
                                                        if (beamInstances_.Count > 0)
                                                        {
                                                            m_isDoYD = false;
                                                        }
                                                        // Lintel rule: a selected-category element in the
                                                        // downward probe. Sill cap rule: a selected-category
                                                        // element in the upward probe.
                                                        LogicalOrFilter orFilter = new LogicalOrFilter(filters);
                                                        //过梁添加条件
                                                        LogicalAndFilter filter2 = new LogicalAndFilter(filter_so_, orFilter);
                                                        //压顶添加条件
                                                        LogicalAndFilter filterYd = new LogicalAndFilter(filter_so, orFilter);

                                                        // These unfiltered results count every element in
                                                        // each probe; an empty result, with m_isOpening on,
                                                        // lets a piece be placed over or under a bare hole
                                                        // that hosts nothing.
                                                        IList<Element> openingFilter = new FilteredElementCollector(doc).WherePasses(filter_so_).ToElements();
                                                        IList<Element> openingYdFilter = new FilteredElementCollector(doc).WherePasses(filter_so).ToElements();

                                                        IList<Element> beamCheck = new FilteredElementCollector(doc).WherePasses(filter2).ToElements();
                                                        IList<Element> ydCheck = new FilteredElementCollector(doc).WherePasses(filterYd).ToElements();


                                                        bool isWallInSize = false;
                                                        //长度数据检查以及门窗数据约束检查
                                                        foreach (BeamSize bs in m_sizes)
                                                        {
                                                            if (m_len_beam > BRABETRAUtils.MmToFeet(bs.Min) || m_len_beam == BRABETRAUtils.MmToFeet(bs.Min))
                                                            {
                                                                if (m_len_beam < BRABETRAUtils.MmToFeet(bs.Max))
                                                                {
                                                                    isWallInSize = true;
                                                                    if (bs.Width == -1)
                                                                    {
                                                                        m_width_beam = m_width_wall;
                                                                    }
                                                                    else
                                                                    {
                                                                        m_width_beam = BRABETRAUtils.MmToFeet(bs.Width);
                                                                    }
                                                                    m_height_beam = bs.Height;
                                                                    m_length_out = bs.AddLength;
                                                                    break;
                                                                }
                                                            }
                                                            // Each entry that does not match still overwrites
                                                            // height and extension, so when no entry matches the
                                                            // last entry's values remain in the static fields.
                                                            m_height_beam = bs.Height;
                                                            m_length_out = bs.AddLength;
                                                        }
                                                        if (!isWallInSize)
                                                        {
                                                            // Widths outside every range are reported only if
                                                            // over 300 mm, and each distinct millimetre value is
                                                            // listed once.
                                                            if (m_len_beam > BRABETRAUtils.MmToFeet(300))
                                                            {
                                                                isBeamSizeOut = true;
                                                                if (!(beamLengthSize.Contains(BRABETRAUtils.FeetToMm(m_len_beam).ToString())))
                                                                {
                                                                    beamLengthSize += BRABETRAUtils.FeetToMm(m_len_beam).ToString() + " mm;";
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            WallType wallType = wall.WallType;
                                                            m_cs = wallType.GetCompoundStructure();
                                                            string oldBeam = "过梁";
                                                            string oldYd = "窗户压顶";
                                                            FamilySymbol sym_target = null;
                                                            FamilySymbol sym_yd = null;
                                                            // When the structural core is narrower than the
                                                            // whole wall, the lintel is sized to the core: the
                                                            // core layer width, replaced by the Width of any
                                                            // size entry (later entries win) that strictly
                                                            // contains the length and has an explicit width.
                                                            if (m_cs != null)
                                                            {
                                                                int coreIndex = m_cs.GetFirstCoreLayerIndex();
                                                                m_width_core = m_cs.GetLayerWidth(coreIndex);
                                                                if (m_width_core != m_width_wall)
                                                                {
                                                                    foreach (BeamSize bs in m_sizes)
                                                                    {
                                                                        if (m_len_beam > BRABETRAUtils.MmToFeet(bs.Min) && m_len_beam < BRABETRAUtils.MmToFeet(bs.Max) && bs.Width != -1)
                                                                        {
                                                                            m_width_core = BRABETRAUtils.MmToFeet(bs.Width);
                                                                        }
                                                                    }
                                                                    sym_target = BRABETRAUtils.CreateNewSymbol(doc, m_width_core, m_height_beam, oldBeam, "过梁 ");
                                                                }
                                                                else
                                                                {
                                                                    sym_target = BRABETRAUtils.CreateNewSymbol(doc, m_width_beam, m_height_beam, oldBeam, "过梁 ");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                sym_target = BRABETRAUtils.CreateNewSymbol(doc, m_width_beam, m_height_beam, oldBeam, "过梁 ");
                                                            }
                                                            // m_isDoBeam tells CreateBeamArc to shift a curved
                                                            // lintel onto the core centreline; it is set true
                                                            // here and false before sill caps are made.
                                                            if (m_isBeam)
                                                            {
                                                                m_isDoBeam = true;
                                                                // A lintel is placed when a selected opening lies
                                                                // below; otherwise, with m_isOpening on, it is
                                                                // placed only if the downward probe touches no
                                                                // element at all.
                                                                if (beamCheck.Count > 0)
                                                                {
                                                                    FamilyInstance beamInstance = CreateBeam(uiDoc, doc, wall, curves, pt_pf, sym_target, m_height_beam, m_length_out);
                                                                    if (beamInstance != null)
                                                                    {
                                                                        createBeams.Add(beamInstance);
                                                                    }
                                                                }
                                                                else if (m_isOpening && openingFilter.Count == 0)
                                                                {
                                                                    FamilyInstance beamInstance = CreateBeam(uiDoc, doc, wall, curves, pt_pf, sym_target, m_height_beam, m_length_out);
                                                                    // This path adds the result without a null check;
                                                                    // the join loop at the end skips null entries.
                                                                    createBeams.Add(beamInstance);
                                                                }
                                                            }

                                                            if (m_isYD)
                                                            {
                                                                m_isDoBeam = false;
                                                                // The sill cap symbol always uses the full wall
                                                                // width and m_height_yd, and is placed only when the
                                                                // face was marked as a sill, or under the
                                                                // bare-opening rule.
                                                                sym_yd = BRABETRAUtils.CreateNewSymbol(doc, m_width_wall, m_height_yd, oldYd, "窗户压顶 ");
                                                                if (ydCheck.Count > 0)
                                                                {
                                                                    if (m_isDoYD)
                                                                    {
                                                                        FamilyInstance beamInstance = CreateBeam(uiDoc, doc, wall, curves, pt_pf, sym_yd, m_height_yd, m_length_out_yd);
                                                                        createBeams.Add(beamInstance);
                                                                    }
                                                                }
                                                                else if (m_isYD && m_isOpening && openingYdFilter.Count == 0)
                                                                {
                                                                    FamilyInstance beamInstance = CreateBeam(uiDoc, doc, wall, curves, pt_pf, sym_yd, m_height_yd, m_length_out_yd);
                                                                    createBeams.Add(beamInstance);
                                                                }
                                                            }

                                                        }
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            // Closes the list of out-of-range widths and explains the Yes/No choice shown below.
            beamLengthSize += ")\n 如果选是，上述洞宽将不会生成过梁。\n如果选否，程序会直接退出，取消此次操作。";
            if (isBeamSizeOut)
            {
                // The question appears only if the flag is still set after the last scanned face;
                // answering No commits the transaction and returns Cancelled.
                DialogResult dr = MessageBox.Show("存在门窗洞宽值不在条件范围内，请检查，是否继续执行命令？\n" + beamLengthSize, "洞宽有误", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (DialogResult.No == dr)
                {
                    trans.Commit();
                    return Result.Cancelled;
                }
            }
            // Regenerating first gives the new instances geometry, which the join calls need.
            doc.Regenerate();
            foreach (FamilyInstance beam in createBeams)
            {
                if (beam != null)
                {
                    Wall host = beam.Host as Wall;
                    JoinGeometryUtils.JoinGeometry(doc, host, beam);
                    // After joining, the join order is switched whenever the beam is not the
                    // cutting element, so the beam cuts the host wall.
                    if (!JoinGeometryUtils.IsCuttingElementInJoin(doc, beam, host))
                    {
                        JoinGeometryUtils.SwitchJoinOrder(doc, host, beam);
                    }
                }
            }
            trans.Commit();
            // Walls whose probe extrusion failed are listed only after the commit; the flag and
            // text are static and never reset here, so ids from earlier runs in the session are
            // listed again.
            if (m_isCannotCreateBeam)
            {
                TaskDialog.Show("无法生成拉伸体", m_strCannotCreateBeam);
            }
            return Result.Succeeded;
        }
        /// <summary>
        /// 筛选门窗种类
        /// </summary>
        /// <returns></returns>
        public static IList<ElementFilter> FilterCategory()
        {
            // Builds one category filter per enabled type: doors, windows and rectangular wall
            // openings; the result is empty when all three flags are off.
            IList<ElementFilter> lists = new List<ElementFilter>();
            if (m_isDoor)
            {
                ElementCategoryFilter efDoor = new ElementCategoryFilter(BuiltInCategory.OST_Doors);
                lists.Add(efDoor);
            }
            if (m_isWindow)
            {
                ElementCategoryFilter efWindow = new ElementCategoryFilter(BuiltInCategory.OST_Windows);
                lists.Add(efWindow);
            }
            if (m_isOpening)
            {
                ElementCategoryFilter efOpening = new ElementCategoryFilter(BuiltInCategory.OST_SWallRectOpening);
                lists.Add(efOpening);
            }
            return lists;
        }
        /// <summary>
        /// Places one piece on the face's loop curves, dispatching on whether the wall location
        /// curve is a Line or an Arc; any other curve shape yields null.
        /// </summary>
        private FamilyInstance CreateBeam(UIDocument uiDoc, Document doc, Wall wall, IList<Curve> list_curve, XYZ pt_pf, FamilySymbol sym_target, double height_extrusion, double length_out)
        {
            LocationCurve lc = wall.Location as LocationCurve;
            Curve curve_wall = lc.Curve;
            m_level = VerTools.GetWallLevel(wall);
            double levelHeight = m_level.Elevation;
            // The active view's bounding box limits the wall's vertical extent, and the mm height
            // is converted to feet so the Line and Arc builders receive feet.
            XYZ wallMax = wall.get_BoundingBox(doc.ActiveView).Max;
            XYZ wallMin = wall.get_BoundingBox(doc.ActiveView).Min;
            double wallHeight = wallMax.Z;
            height_extrusion = BRABETRAUtils.MmToFeet(height_extrusion); //将mm转换为feet
            double pickHeight = pt_pf.Z + height_extrusion;
            FamilyInstance resBeam = null;
            // If the piece's top (face Z + height) reaches the wall top, or lies below the wall
            // bottom, nothing is placed and the wall is added to the selection; e.g. face at 10 ft
            // with a 200 mm height gives 10.656 ft, which is skipped when the box top is 10.5 ft.
            if (wallHeight <= pickHeight || pickHeight < wallMin.Z)
            {
                VerTools.AddToSelection(uiDoc.Selection, wall);
            }
            else if (curve_wall is Line)
            {
                resBeam = CreateBeamLine(doc, wall, curve_wall, list_curve, pt_pf, sym_target, height_extrusion, length_out);
                if (resBeam == null)
                {
                    return null;
                }
            }
            else if (curve_wall is Arc)
            {
                resBeam = CreateBeamArc(doc, wall, list_curve, pt_pf, sym_target, curve_wall, height_extrusion, length_out);
            }
            // The mirrored parameter is forced to 2 only when the probe in PlaceLintels found a
            // different default.
            if (m_changeBeamLineToCenter && resBeam != null)
            {
                resBeam.get_Parameter(BuiltInParameter.STRUCTURAL_MIRRORED).Set(2);
            }
            return resBeam;
        }
        /// <summary>
        /// Builds a horizontal arc through the wall's end points and its mid-point at the face
        /// height, intersects it with the face edges, and hosts the beam along an arc between the
        /// two crossings, raised by the height.
        /// </summary>
        private FamilyInstance CreateBeamArc(Document doc, Wall wall, IList<Curve> list_curve, XYZ pt_pf, FamilySymbol sym_target, Curve curve_wall, double height_extrusion, double length_out)
        {
            Arc arc1 = curve_wall as Arc;
            XYZ arcPoint0 = VerTools.GetCurveEndPoint(arc1, 0);
            XYZ arcPoint1 = VerTools.GetCurveEndPoint(arc1, 1);
            XYZ arcDirect = (arcPoint1 - arcPoint0).Normalize();
            // Evaluate(0.5, true) takes the normalized mid-point of the wall arc, which then
            // serves as the third point that fixes the arc's curvature.
            XYZ center = arc1.Evaluate(0.5, true);
            XYZ point0 = new XYZ(arcPoint0.X, arcPoint0.Y, pt_pf.Z);
            XYZ point1 = new XYZ(arcPoint1.X, arcPoint1.Y, point0.Z);
            XYZ cen_help = new XYZ(center.X, center.Y, point0.Z);
            Arc arc = VerTools.CreateArc(doc.Application.Create, point0, point1, cen_help);
            IList<XYZ> list_pt_curve_end = new List<XYZ>();
            // Only edges crossing the arc at exactly one point contribute; the code below reads
            // the first two collected points as the opening's ends.
            foreach (Curve c_beam in list_curve)
            {
                IntersectionResultArray ira;
                SetComparisonResult scr = arc.Intersect(c_beam, out ira);
                if (scr == SetComparisonResult.Overlap && ira.Size == 1)
                {
                    IntersectionResult ir0 = ira[0];
                    XYZ xyz0 = ir0.XYZPoint;
                    list_pt_curve_end.Add(xyz0);
                }
            }
            XYZ point0_target = new XYZ(list_pt_curve_end[0].X, list_pt_curve_end[0].Y, list_pt_curve_end[0].Z + height_extrusion);
            XYZ point1_target = new XYZ(list_pt_curve_end[1].X, list_pt_curve_end[1].Y, point0_target.Z);
            XYZ direct_target = (point1_target - point0_target).Normalize();

            XYZ tartget_point0 = XYZ.Zero;
            XYZ tartget_point1 = XYZ.Zero;
            XYZ targetCen = XYZ.Zero;

            // The sign of the X direction between the two points, together with whether the first
            // point lies above or below the arc centre, decides which point is passed to
            // NewArcToPoint with true and which with false, each with the extension converted from
            // mm.
            if (direct_target.X > -0.00001) //超过第一象限右边部分圆心在上方
            {
                if (point0_target.Y - arc.Center.Y >= 0) //判断目标是左侧还是右侧
                {
                    tartget_point0 = AddBeamGeometry.NewArcToPoint(arc, BRABETRAUtils.MmToFeet(length_out), point0_target, true);
                    tartget_point1 = AddBeamGeometry.NewArcToPoint(arc, BRABETRAUtils.MmToFeet(length_out), point1_target, false);
                }
                else
                {
                    tartget_point0 = AddBeamGeometry.NewArcToPoint(arc, BRABETRAUtils.MmToFeet(length_out), point1_target, true);
                    tartget_point1 = AddBeamGeometry.NewArcToPoint(arc, BRABETRAUtils.MmToFeet(length_out), point0_target, false);
                }
            }
            else if (direct_target.X < -0.00001)
            {
                if (point0_target.Y - arc.Center.Y >= 0)
                {
                    tartget_point0 = AddBeamGeometry.NewArcToPoint(arc, BRABETRAUtils.MmToFeet(length_out), point1_target, true);
                    tartget_point1 = AddBeamGeometry.NewArcToPoint(arc, BRABETRAUtils.MmToFeet(length_out), point0_target, false);
                }
                else
                {
                    tartget_point0 = AddBeamGeometry.NewArcToPoint(arc, BRABETRAUtils.MmToFeet(length_out), point0_target, true);
                    tartget_point1 = AddBeamGeometry.NewArcToPoint(arc, BRABETRAUtils.MmToFeet(length_out), point1_target, false);
                }
            }

            // For a lintel on a wall whose core is narrower than the wall, both end points and the
            // through-point are moved by the absolute core-centreline offset in the direction
            // GetMoveAngle returns, so the curved lintel sits on the core.
            if (m_isDoBeam && m_width_core != m_width_wall)
            {
                double offsetWidth = m_cs.GetOffsetForLocationLine(Autodesk.Revit.DB.WallLocationLine.CoreCenterline);
                double angle = AddBeamGeometry.GetMoveAngle(wall, arcDirect, offsetWidth);
                tartget_point0 = new XYZ(tartget_point0.X + System.Math.Abs(offsetWidth) * System.Math.Cos(angle), tartget_point0.Y + System.Math.Abs(offsetWidth) * System.Math.Sin(angle), tartget_point0.Z);
                tartget_point1 = new XYZ(tartget_point1.X + System.Math.Abs(offsetWidth) * System.Math.Cos(angle), tartget_point1.Y + System.Math.Abs(offsetWidth) * System.Math.Sin(angle), tartget_point1.Z);
                point0_target = new XYZ(point0_target.X + System.Math.Abs(offsetWidth) * System.Math.Cos(angle), point0_target.Y + System.Math.Abs(offsetWidth) * System.Math.Sin(angle), point0_target.Z);
            }


            Arc tartget_arc = VerTools.CreateArc(doc.Application.Create, tartget_point0, tartget_point1, point0_target);
            // The instance is created at the arc start on the host wall, and its location curve is
            // then replaced with the finished arc.
            FamilyInstance beam = doc.Create.NewFamilyInstance(VerTools.GetCurveEndPoint(tartget_arc, 0), sym_target, wall, StructuralType.Beam);
            LocationCurve locationCurve = beam.Location as LocationCurve;

            locationCurve.Curve = tartget_arc;
            return beam;
        }

        /// <summary>
        /// Builds a horizontal line through the wall's end points at the face height and lets
        /// AddBeamGeometry.IntersectLine derive the beam line from the face curves, the wall
        /// direction, the height (feet) and the extension (mm).
        /// </summary>
        private FamilyInstance CreateBeamLine(Document doc, Wall wall, Curve curve_wall, IList<Curve> list_curve, XYZ pt_pf, FamilySymbol sym_target, double height_extrusion, double length_out)
        {
            LocationCurve lc = wall.Location as LocationCurve;
            XYZ xyz0 = VerTools.GetCurveEndPoint(lc.Curve, 0);
            XYZ xyz1 = VerTools.GetCurveEndPoint(lc.Curve, 1);
            XYZ dir_wall = (xyz1 - xyz0).Normalize();
            XYZ p_0 = new XYZ(xyz0.X, xyz0.Y, pt_pf.Z);
            XYZ p_1 = new XYZ(xyz1.X, xyz1.Y, p_0.Z);
            Curve c_line = VerTools.CreateLineBound(doc.Application.Create, p_0, p_1);
            Line new_c = AddBeamGeometry.IntersectLine(wall, list_curve, dir_wall, c_line, height_extrusion, length_out);
            // A null line from IntersectLine means no beam can be placed; CreateBeam passes this
            // null back and PlaceLintels skips it.
            if (new_c == null)
            {
                return null;
            }
            // The instance is first created at the line start and then given the computed line as
            // its location curve.
            FamilyInstance beam = doc.Create.NewFamilyInstance(VerTools.GetCurveEndPoint(c_line, 0), sym_target, wall, StructuralType.Beam);

            LocationCurve locationCurve = beam.Location as LocationCurve;

            locationCurve.Curve = new_c;
            return beam;

        }
        /// <summary>
        /// Levels whose names a wall's level must match when walls are not picked; an empty list
        /// excludes every wall.
        /// </summary>
        public static List<Level> m_levelNums = new List<Level>();
        public static List<int> m_lLimit = new List<int>();
        public static List<int> m_uLimit = new List<int>();
        /// <summary>
        /// Ordered size table in mm; the first entry whose [Min, Max) range holds the opening width
        /// supplies width, height and extension.
        /// </summary>
        public static List<BeamSize> m_sizes = new List<BeamSize>();
        public static bool m_isPick;
        public static bool m_isBeam;
        public static bool m_isYD;
        /// <summary>
        /// Set per face just before a lintel or sill cap is created, and read by CreateBeamArc to
        /// decide the core offset.
        /// </summary>
        public static bool m_isDoBeam = false;
        private Level m_level = null;
        private double m_width_core;
        /// <summary>
        /// Compound structure and core width of the wall being sized; they are set in PlaceLintels
        /// and read later by CreateBeamArc.
        /// </summary>
        private CompoundStructure m_cs = null;
        /// <summary>
        /// Longest edge of the current face in feet, used as the opening width.
        /// </summary>
        private double m_len_beam = 0;
        /// <summary>
        /// Extension and height come from the chosen size entry in mm; m_width_beam is already in
        /// feet.
        /// </summary>
        public static double m_length_out = 0.0;
        public static double m_height_beam = 0.0;
        public static double m_width_beam = 0.0;
        public static IList<Element> m_levels = null;

        /// <summary>
        /// Distinct basic wall type names of the active design option, gathered before the dialog
        /// opens.
        /// </summary>
        public static List<string> m_wallTypeNames = new List<string>();
        /// <summary>
        /// Wall type names eligible for placement, matched exactly.
        /// </summary>
        public static List<string> m_wallTypeNeeded = new List<string>();
        /// <summary>
        /// Category switches used by FilterCategory; m_isOpening also enables placement where the
        /// probes touch no element.
        /// </summary>
        public static bool m_isDoor = true;
        public static bool m_isWindow = true;
        public static bool m_isOpening = true;
        #region 压顶参数
        public static double m_width_yd = 0.0;
        /// <summary>
        /// Sill cap height and extension in mm, used for every sill cap regardless of the size
        /// table.
        /// </summary>
        public static double m_height_yd = 0.0;
        public static double m_length_out_yd = 0.0;
        public static bool m_isEqualWall = false;
        public static double m_width_wall = 0.0;
        #endregion

        #region 压顶参数i
        /// <summary>
        /// Static, so once set by a probe it stays set for later runs in the same session.
        /// </summary>
        private static bool m_changeBeamLineToCenter = false;
        /// <summary>
        /// Full paths of the lintel and sill cap family files, computed from the assembly location
        /// on each run.
        /// </summary>
        private string familyDir1;
        private string familyDir2;
        public static int LevelSize { get; set; }
        private static bool m_isCannotCreateBeam = false;
        /// <summary>
        /// Message prefix for faces whose probe extrusion failed; wall ids are appended after it.
        /// </summary>
        private static string m_strCannotCreateBeam = "由于未知原因,不能够确定该位置是否应当生成过梁或压顶，建议用户手动添加（ctrl + c 可复制）。所在墙体id为：";
        /// <summary>
        /// Whether the current face is a window sill; it is instance state that carries over
        /// between faces unless a probe changes it.
        /// </summary>
        private bool m_isDoYD = false;
        #endregion
    }
}
