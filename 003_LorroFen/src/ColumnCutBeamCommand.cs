/*
 * Trims or splits the structural framing that runs into columns the user picks. CutBeams has the
 * user pick columns, hooks a failure handler, and inside one transaction named "ColumnCutBeams"
 * passes each column to ColumnCutBeam, regenerating the document at intervals. ColumnCutBeam
 * extrudes a rectangle taken from the column type's bounding box over the column's height and
 * collects the framing instances that meet that solid. For each beam it counts crossings with the
 * rectangle's edges: one crossing moves the beam's near end to that point, and two crossings send
 * the beam to BeamTools.SplitBeam. The failure handler acts only on the transaction with that
 * exact name and detaches elements that cannot be joined so the commit goes ahead.
 */
#region 命名空间
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using NorviRen;
using ColumnGrid;
#endregion

// * 系统命令
// * 切梁
// * ColumnCutBeamCommand

/// <summary>
/// 使用柱子切割与其相交的梁
/// </summary>
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class ColumnCutBeamCommand : IExternalCommand
{
    /// <summary>
    /// Revit entry point: without a license from License.HaveLicense the command ends as Cancelled
    /// before any selection or change; otherwise the result of CutBeams is returned unchanged.
    /// </summary>
    public Result Execute(
ExternalCommandData commandData,
ref string messages,
ElementSet elements)
    {
        //判断许可证
        if (License.HaveLicense() == false)
        {
            return Result.Cancelled;
        }


        return CutBeams(commandData);
    }

    /// <summary>
    /// Returns Cancelled only when the pick is abandoned; otherwise it returns Succeeded after the
    /// commit, whatever ColumnCutBeam found for each column.
    /// </summary>
    internal Result CutBeams(ExternalCommandData commandData)
    {
        UIApplication uiapp = commandData.Application;
        Document doc = uiapp.ActiveUIDocument.Document;
        Selection sel = uiapp.ActiveUIDocument.Selection;
        IList<Reference> pickRefs = null;
        try
        {
            // PickObjects throws when the user cancels the pick, and the catch turns that into
            // Cancelled before any handler or transaction exists, so nothing is left open.
            pickRefs =
                sel.PickObjects(ObjectType.Element, new columnFilter(), "请选择需要柱子，这些柱子将要切梁");
        }
        catch
        {
            return Result.Cancelled;
        }
        // The handler is attached before the transaction starts, so it sees the failures raised
        // when this transaction commits and recognizes them by the name given two lines below.
        uiapp.Application.FailuresProcessing += new EventHandler<Autodesk.Revit.DB.Events.FailuresProcessingEventArgs>(ColumCutBeamFailuresProcessing);
        Transaction tran = new Transaction(doc);
        // This name must match the string compared in ColumCutBeamFailuresProcessing, or join
        // failures from this command are not detached there.
        tran.Start("ColumnCutBeams");
        // n is tested before it is incremented, so the first Regenerate runs on the 11th column
        // and after that on every 10th (21st, 31st, ...).
        int n = 0;
        foreach (Reference r in pickRefs)
        {
            // A new list for each column; ColumnCutBeam adds to it only the beams it trims at one
            // end.
            List<FamilyInstance> cutBeams = new List<FamilyInstance>();
            FamilyInstance column = doc.GetElement(r) as FamilyInstance;
            ColumnCutBeam(doc, column, ref cutBeams);
            if (n >= 10)
            {
                doc.Regenerate();
                n = 0;
            }
            n++;
        }
        tran.Commit();

        return Result.Succeeded;
    }

    /// <summary>
    /// 用柱子切割与其相交的梁
    /// </summary>
    /// <returns>与柱子相交的梁的数量</returns>
    public int ColumnCutBeam(Document doc, FamilyInstance column, ref List<FamilyInstance> cutBeams)
    {
        Autodesk.Revit.Creation.Application app = doc.Application.Create;
        Options opt = new Options();
        opt.ComputeReferences = false;
        // geoColumn is overwritten at once by get_Geometry, so the instance geometry is what gets
        // searched for a GeometryInstance.
        GeometryElement geoColumn = column.GetOriginalGeometry(opt);
        geoColumn = column.get_Geometry(opt);
        //计算坐标转换
        Transform tform = null;
        // The GeometryInstance's transform maps the type bounding box coordinates into the model;
        // if there are several, the last one found is used.
        foreach (GeometryObject geoObj0 in VerTools.GetGeometryElement(geoColumn))
        {
            if (geoObj0 is GeometryInstance)
            {
                GeometryInstance geomInst = geoObj0 as GeometryInstance;
                tform = geomInst.Transform;
            }
        }
        CurveLoop tmpLoop = new CurveLoop();
        List<CurveLoop> cloops = new List<CurveLoop>();
        Level lvBase = VerTools.GetElement(doc, column.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM).AsElementId()) as Level;
        Level lvTop = VerTools.GetElement(doc, column.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM).AsElementId()) as Level;
        // zL is the column's bottom elevation and height its vertical span. Example: base level 0
        // with offset 0 and top level 12 with offset -1 give zL = 0 and height = 11, in internal
        // units (feet).
        double zL = lvBase.Elevation + column.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM).AsDouble();
        double ofsetz = column.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM).AsDouble();
        double ofsetz1 = column.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM).AsDouble();
        double height = lvTop.Elevation + ofsetz1 - (lvBase.Elevation + ofsetz);
        BoundingBoxXYZ bbxyz = column.Symbol.get_BoundingBox(doc.ActiveView);
        // The corners come from the type's bounding box in the active view, placed at height zL
        // with 0.1 added to every X and Y, and are then mapped through tform.
        XYZ xyz1 = tform.OfPoint(new XYZ(bbxyz.Min.X +0.1, bbxyz.Min.Y + 0.1, zL));
        XYZ xyz2 = tform.OfPoint(new XYZ(bbxyz.Max.X + 0.1, bbxyz.Min.Y + 0.1, zL));
        XYZ xyz3 = tform.OfPoint(new XYZ(bbxyz.Max.X + 0.1, bbxyz.Max.Y + 0.1, zL));
        XYZ xyz4 = tform.OfPoint(new XYZ(bbxyz.Min.X+ 0.1, bbxyz.Max.Y + 0.1, zL));
        Line line1 = VerTools.CreateLineBound(doc.Application.Create, xyz1, xyz2);
        Line line2 = VerTools.CreateLineBound(doc.Application.Create, xyz2, xyz3);
        Line line3 = VerTools.CreateLineBound(doc.Application.Create, xyz3, xyz4);
        Line line4 = VerTools.CreateLineBound(doc.Application.Create, xyz4, xyz1);
        // ca1 and tmpLoop get the same four edges; tmpLoop becomes the profile of the search
        // solid, and ca1 is rebuilt for each beam below.
        CurveArray ca1 = doc.Application.Create.NewCurveArray();
        ca1.Append(line1);
        ca1.Append(line2);
        ca1.Append(line3);
        ca1.Append(line4);
        tmpLoop.Append(line1);
        tmpLoop.Append(line2);
        tmpLoop.Append(line3);
        tmpLoop.Append(line4);



        // clSpt, the column's insertion point, decides which end of a beam lies at the column.
        LocationPoint lpColumn = column.Location as LocationPoint;
        XYZ clSpt = lpColumn.Point;
        cloops.Add(tmpLoop);
        XYZ direction = new XYZ(0, 0, 1);
        // Extruding the rectangle upward by height gives a prism from zL to the column top;
        // ElementIntersectsSolidFilter keeps only framing instances whose geometry meets it, and
        // the column itself is excluded.
        Solid cs = GeometryCreationUtilities.CreateExtrusionGeometry(cloops, direction, height);
        FilteredElementCollector collector = new FilteredElementCollector(doc);
        ElementIntersectsSolidFilter filter = new ElementIntersectsSolidFilter(cs);
        collector.OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_StructuralFraming);
        collector.WherePasses(filter);
        List<ElementId> exIds = new List<ElementId>();
        exIds.Add(column.Id);
        collector.Excluding(exIds);
        IList<Element> elems = collector.ToElements();
        // pt1 and pt2 outlive each pass, so a beam with no crossing keeps the previous beam's
        // points; the count checks below stop those points from being used.
        FamilyInstance fi = null;
        XYZ pt1 = null;
        XYZ pt2 = null;
        for (int i = 0; i < elems.Count; i++)
        {
            fi = elems[i] as FamilyInstance;
            if (fi != null)
            {
                LocationCurve lc = fi.Location as LocationCurve;
                Curve curcur = lc.Curve;
                // The curve is moved vertically so its start sits at zL, which turns the test
                // against the rectangle edges (also at zL) into a planar one. Example: a beam at
                // elevation 10 over a column based at 0 is moved by -10.
                Transform trans = VerTools.CreateTranslation(new XYZ(0, 0, zL - VerTools.GetCurveEndPoint(curcur, 0).Z));   //将梁平移到柱底标高
                Curve curBean = VerTools.CreateTransformed(curcur, trans);
                IntersectionResultArray result1 = null;
                int count = 0;
                List<XYZ> listPt = new List<XYZ>();
                // For each beam the edges are rebuilt without the 0.1 shift, so crossings are
                // measured against the unshifted box outline.
                xyz1 = tform.OfPoint(new XYZ(bbxyz.Min.X , bbxyz.Min.Y , zL));
                xyz2 = tform.OfPoint(new XYZ(bbxyz.Max.X , bbxyz.Min.Y , zL));
                xyz3 = tform.OfPoint(new XYZ(bbxyz.Max.X , bbxyz.Max.Y , zL));
                xyz4 = tform.OfPoint(new XYZ(bbxyz.Min.X , bbxyz.Max.Y , zL));
                line1 = VerTools.CreateLineBound(doc.Application.Create, xyz1, xyz2);
                line2 = VerTools.CreateLineBound(doc.Application.Create, xyz2, xyz3);
                line3 = VerTools.CreateLineBound(doc.Application.Create, xyz3, xyz4);
                line4 = VerTools.CreateLineBound(doc.Application.Create, xyz4, xyz1);
                ca1.Clear();
                 ca1 = doc.Application.Create.NewCurveArray();
                ca1.Append(line1);
                ca1.Append(line2);
                ca1.Append(line3);
                ca1.Append(line4);
                // Every edge that overlaps the beam adds to count, but a point is recorded only
                // when the two curves meet in exactly one point, so count and listPt can differ.
                foreach (Curve cc in ca1)
                {
                    if (curBean.Intersect(cc, out result1) == SetComparisonResult.Overlap)
                    {
                        count = count + 1;
                        if (result1.Size == 1)
                        {
                            listPt.Add(result1.get_Item(0).XYZPoint);
                        }
                    }
                }
                // One crossing means one beam end lies inside the outline; two mean the beam
                // passes through it. Any other count, such as 0, 3 or 4, changes nothing.
                if (count == 1)
                {
                    pt1 = listPt[0];
                }
                else if (count == 2)
                {
                    pt1 = listPt[0];
                    pt2 = listPt[1];
                }
                // Two crossings closer than 0.01, for example a beam passing exactly through a
                // corner and touching two edges there, count as one.
                if (count == 2)             //两个交点过近时视为一个交点
                {
                    if (pt1.DistanceTo(pt2) < 0.01)
                    {
                        count = 1;
                    }
                }

                if (pt1 != null)
                {
                   // The crossing is lifted back to the beam's original start elevation, so the
                   // trimmed beam keeps its level.
                   XYZ pt = new XYZ(pt1.X, pt1.Y, VerTools.GetCurveEndPoint(curcur, 0).Z);
                    if (count == 1)
                    {
                        if (curBean is Line)
                        {
                            Line lineSet = null;

                            // The end of the shifted curve nearer clSpt is the one replaced by pt,
                            // and the other end of the original curve is kept. Example: if the
                            // start is 1 from clSpt and the end is 20 away, the new line runs from
                            // pt to the original end.
                            if (VerTools.GetCurveEndPoint(curBean, 0).DistanceTo(clSpt) < VerTools.GetCurveEndPoint(curBean, 1).DistanceTo(clSpt))
                            {

                                //set beam length without change level
                                lineSet = VerTools.CreateLineBound(app, pt, VerTools.GetCurveEndPoint(curcur, 1));
                            }
                            else
                            {
                                lineSet = VerTools.CreateLineBound(app, VerTools.GetCurveEndPoint(curcur, 0), pt);
                            }
                            lc.Curve = lineSet;
                         }
                        else
                        {
                        //如果是圆弧
                            Arc arcSetl = null;
                            // An arc is rebuilt through pt, the far original end, and the original
                            // curve's point at normalized parameter 0.5, with the end nearer the
                            // column replaced as for lines.
                            XYZ arcs = null;
                            XYZ arcm = null;
                            XYZ arce = null;

                            if (VerTools.GetCurveEndPoint(curBean, 0).DistanceTo(clSpt) < VerTools.GetCurveEndPoint(curBean, 1).DistanceTo(clSpt))   //如果直线的起点离柱子近
                            {
                                //set beam length without change level
                                arcs = pt;
                                arcm = curcur.Evaluate(0.5, true);
                                arce = VerTools.GetCurveEndPoint(curcur, 1);
                            }
                            else
                            {
                                arcs = VerTools.GetCurveEndPoint(curcur, 0);
                                arcm = curcur.Evaluate(0.5, true);
                                arce = pt;

                            }
                            arcSetl = VerTools.CreateArc(app, arcs, arce, arcm);
                            lc.Curve = arcSetl;
                        }

                        // Only beams trimmed at one end go into cutBeams; beams sent to be split
                        // are not added.
                        cutBeams.Add(fi);
                    }
                    else if (count == 2)
                    {
                        // Only the column's insertion point is passed on; the crossing points pt1
                        // and pt2 are not.
                        BeamTools.SplitBeam(doc, fi, clSpt);
                    }
                }
            }
        }


        // This counts the framing instances that meet the solid, not the ones changed: with three
        // candidates of which one is trimmed, the result is still 3.
        return collector.ToElementIds().Count; 


    }

    /// <summary>
    /// Makes a zero-offset copy of hostBeam, shortens the host to end at the crossing nearer its
    /// start, and reshapes the copy to run from the other crossing to the host's original end, so
    /// the stretch between pt1 and pt2 is left empty. All points are flattened to the beam's start
    /// elevation, and pt only steers the ordering on long arcs. The copy is returned.
    /// </summary>
    public static FamilyInstance SplitBeam(Document doc, FamilyInstance hostBeam, XYZ pt, XYZ pt1, XYZ pt2)
    {
        //复制得到新生成的梁
        IList<ElementId> ids = ElementTransformUtils.CopyElement(doc, (hostBeam as FamilyInstance).Id, new XYZ(0, 0, 0)) as IList<ElementId>;
        FamilyInstance fiNew = null;
        // CopyElement can return several ids; the last FamilyInstance among them becomes the new
        // beam.
        foreach (ElementId id in ids)
        {
            Element e = VerTools.GetElement(doc, id);
            if (e is FamilyInstance)
            {
                fiNew = e as FamilyInstance;
            }
        }
        // uidoc is created only to reach the application's creation factory for the new curves.
        UIDocument uidoc = new UIDocument(doc);
        LocationCurve lcCurrent = hostBeam.Location as LocationCurve;

        Curve curCurrent = lcCurrent.Curve;
        //投影点到梁
        IntersectionResult result = curCurrent.Project(pt);
        // pt is replaced by its projection onto the current beam curve.
        pt = result.XYZPoint;
        XYZ point1 = new XYZ(pt1.X, pt1.Y, VerTools.GetCurveEndPoint(curCurrent, 0).Z);
        XYZ point2 = new XYZ(pt2.X, pt2.Y, VerTools.GetCurveEndPoint(curCurrent, 0).Z);
        XYZ pointOnBeam = new XYZ(pt.X, pt.Y, VerTools.GetCurveEndPoint(curCurrent, 0).Z);

        XYZ pointToSet1;
        XYZ pointToSet2;
        if (curCurrent is Line)
        {
            Line line = lcCurrent.Curve as Line;


            XYZ pointS = VerTools.GetCurveEndPoint(line, 0);
            XYZ pointE = VerTools.GetCurveEndPoint(line, 1);
            // Example for a line: with the start at 0 and crossings 5 and 6 along the beam, the
            // host becomes 0 to 5 and the copy 6 to the end.
            if (point1.DistanceTo(pointS) < point2.DistanceTo(pointS))
            {
                pointToSet1 = point1;
                pointToSet2 = point2;
            }
            else
            {
                pointToSet1 = point2;
                pointToSet2 = point1;
            }

            Line lineCurrent = VerTools.CreateLineBound(uidoc.Application.Application.Create, pointS, pointToSet1);
            lcCurrent.Curve = lineCurrent;
            Line lineNew = VerTools.CreateLineBound(uidoc.Application.Application.Create, pointToSet2, pointE);
            LocationCurve lcNew = fiNew.Location as LocationCurve;
            lcNew.Curve = lineNew;
        }
        else if (curCurrent is Arc)//如果梁为圆弧
        {
            Arc arc = lcCurrent.Curve as Arc;
            XYZ pointS = VerTools.GetCurveEndPoint(arc, 0);
            XYZ pointE = VerTools.GetCurveEndPoint(arc, 1);
            // On an arc no longer than a half circle (length < πR), straight-line distance from
            // the start grows with position along the arc, so the same nearest-to-start rule
            // applies.
            if (arc.Length < Math.PI * arc.Radius)
            {
                if (point1.DistanceTo(pointS) < point2.DistanceTo(pointS))
                {
                    pointToSet1 = point1;
                    pointToSet2 = point2;
                }
                else
                {
                    pointToSet1 = point2;
                    pointToSet2 = point1;
                }
            }
            else
            {
                // On a longer arc the reference end is the one nearer the projected pt. Near the
                // start, the crossing nearer the start ends the host; near the end, the crossing
                // nearer the end starts the copy.
                if (pointOnBeam.DistanceTo(pointS) < pointOnBeam.DistanceTo(pointE))
                {
                    if (point1.DistanceTo(pointS) < point2.DistanceTo(pointS))
                    {
                        pointToSet1 = point1;
                        pointToSet2 = point2;
                    }
                    else
                    {
                        pointToSet1 = point2;
                        pointToSet2 = point1;
                    }
                }
                else
                {
                    if (point1.DistanceTo(pointE) < point2.DistanceTo(pointE))
                    {
                        pointToSet1 = point2;
                        pointToSet2 = point1;
                    }
                    else
                    {
                        pointToSet1 = point1;
                        pointToSet2 = point2;
                    }
                }
            }



            // Each new arc passes through a third point that MathLib.CalPtOnArc computes from the
            // two ends and the original arc.
            XYZ middle1 = MathLib.CalPtOnArc(doc, pointS, pointToSet1, arc);
            Arc arc1 = VerTools.CreateArc(uidoc.Application.Application.Create, pointS, pointToSet1, middle1);
            lcCurrent.Curve = arc1;


            XYZ middle2 = MathLib.CalPtOnArc(doc, pointToSet2, pointE, arc);
            Arc arc2 = VerTools.CreateArc(uidoc.Application.Application.Create, pointToSet2, pointE, middle2);
            LocationCurve lcNew = fiNew.Location as LocationCurve;
            lcNew.Curve = arc2;

        }

        // Regenerate brings both changed location curves up to date before the copy is returned.
        doc.Regenerate();


        return fiNew;//返回切梁的新梁
    }

    /// <summary>
    /// 错误处理程序
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ColumCutBeamFailuresProcessing(object sender, Autodesk.Revit.DB.Events.FailuresProcessingEventArgs e)
    {
        // Runs on every failure-processing pass while it is subscribed. When there are no
        // messages, or the transaction has another name, it returns Continue and leaves the
        // failures as they are.
        FailuresAccessor failuresAccessor = e.GetFailuresAccessor();
        String transactionName = failuresAccessor.GetTransactionName();
        IList<FailureMessageAccessor> fmas = failuresAccessor.GetFailureMessages();
        if (fmas.Count == 0)
        {
            e.SetProcessingResult(FailureProcessingResult.Continue);
            return;
        }


        // Each CannotJoinElementsError is set to the DetachElements resolution, then resolved and
        // its warning deleted if that resolution is permitted. Other failures are left alone, and
        // ProceedWithCommit is returned in every case.
        if (transactionName.Equals("ColumnCutBeams"))
        {
            foreach (FailureMessageAccessor fma in fmas)
            {
                FailureDefinitionId failID = fma.GetFailureDefinitionId();
                if (failID == BuiltInFailures.JoinElementsFailures.CannotJoinElementsError)
                {
                    fma.SetCurrentResolutionType
                    (FailureResolutionType.DetachElements);
                    if (failuresAccessor.IsFailureResolutionPermitted(fma))
                    {
                        failuresAccessor.ResolveFailure(fma);
                        failuresAccessor.DeleteWarning(fma);
                    }
                }
            }
            e.SetProcessingResult
            (FailureProcessingResult.ProceedWithCommit);
            return;
        }

        e.SetProcessingResult(FailureProcessingResult.Continue);

    }
}
