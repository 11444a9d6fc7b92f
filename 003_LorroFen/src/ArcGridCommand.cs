/*
 * Builds a polar grid system in a Revit model: straight radial grids fanned around a centre and
 * concentric arc grids, with optional dimensions in every non-template floor plan. CreateArcGrids
 * gathers grid type and linear dimension type names and shows the ForGridArc form. While the form
 * returns Retry it lets the user pick in the model, either a start direction or a straight grid
 * whose crossing spacings become the radial spans, then shows the form again. After OK it expands
 * the spans, finds clashes with existing grid names and asks how to settle them. It then takes an
 * insertion point and creates all grid types, grids, names and dimensions inside one transaction.
 * The form object f and the label counter sNextLabelName carry state between these steps.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI.Selection;
using System.Diagnostics;
using System.Windows.Forms;
using Application = Autodesk.Revit.ApplicationServices.Application;

/// <summary>
/// Insert arc grid in batches
/// </summary>
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class ArcGridCommand : IExternalCommand
{
    /// <summary>
    /// Revit calls this entry point. It reports Cancelled and touches nothing when
    /// License.HaveLicense fails; otherwise all the work and the result come from CreateArcGrids.
    /// </summary>
    public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        if (!License.HaveLicense())
        {
            return Result.Cancelled;
        }
        return CreateArcGrids(commandData);
    }

    /// <summary>
    /// Runs the whole command: form dialog and picks, span expansion, the name-conflict check, then
    /// creation inside a single transaction. Returns Succeeded when the user closes the form
    /// without OK, and Cancelled when the conflict dialog is cancelled or the insertion pick fails.
    /// </summary>
    internal Result CreateArcGrids(ExternalCommandData commandData)
    {
        UIApplication uiapp = commandData.Application;

        Document doc = uiapp.ActiveUIDocument.Document;
        FilteredElementCollector gridTypes = new FilteredElementCollector(doc);

        // Grid type names are collected for the form's grid head list. Types created by this
        // command with a bubble suffix are filtered out below, so only base types are offered.
        gridTypes.OfClass(typeof(Autodesk.Revit.DB.GridType));
        List<string> existNames = new List<string>();

        // Suffixes that mark the bubble variants (start, end, both, none) this command creates
        // later from a base type.
        List<string> bubbleSuffix = Utils.GridTools.GetAllBubbleSuffix();

        string name = null;

        int seperateid = 0;
        string seperate = null;
        bool isSeparateExist = false;
        foreach (Element e in gridTypes)
        { name = e.Name;
            // Takes the tail of the name from its last space, with the space included, and
            // compares it with each known bubble suffix. A name with no space is always kept.
            seperateid = name.LastIndexOf(' ');
            if (seperateid != -1)
            {
                seperate = name.Substring(seperateid, name.Length - seperateid);
                isSeparateExist = false;
                for (int i=0;i<bubbleSuffix.Count;i++)
                {
                    if (seperate == bubbleSuffix[i])
                    {
                        isSeparateExist = true;
                        break;
                    }
                }
            }
            else if (seperateid == -1)
            { isSeparateExist = false; }

            // Only names whose tail matched no bubble suffix are offered as base grid types.
            if (!isSeparateExist) { existNames.Add(e.Name); }
        }

        FilteredElementCollector collector = new FilteredElementCollector(doc);
        collector.OfClass(typeof(DimensionType));
        List<string> dimensionTypes = new List<string>();
        foreach (Element e in collector)
        {
            // Only linear dimension types are listed, because the optional dimensions created at
            // the end are straight dimension strings.
            DimensionType dt = e as DimensionType;
            if (dt.StyleType == DimensionStyleType.Linear)
            {
                dimensionTypes.Add(e.Name);
            }
        }

        // The Revit main window handle becomes the owner of the form, so the dialog stays in front
        // of Revit.
        var p = Process.GetCurrentProcess();

        IntPtr r = p.MainWindowHandle;
        OTWindowHandle p_Win32Window = new OTWindowHandle(r);

        // A single form instance is reused across every re-show, so the values the user entered
        // and the values set from picks persist between rounds.
        ForGridArc f = new ForGridArc(existNames, dimensionTypes);
        DialogResult res;
        Selection sel;
        List<OneAxis> axisXs;
        List<OneAxis> axisYs;
        double totalUpX;
        double totalLeftY;
        List<string> conflictNames;
        string sNextLabelName;
        int num_modify_a_new_name_option;
        bool redefineGrid;

        // The outer loop repeats only when the user chooses to redefine the grid in the
        // name-conflict dialog; the form then reopens with its previous values.
        do
        {
            redefineGrid = false;
            res = f.ShowDialog(p_Win32Window);
            sel = commandData.Application.ActiveUIDocument.Selection;

            // Retry means the form asked for an in-model pick. Its interactionMode selects what to
            // pick, and the form is shown again afterwards until it closes some other way.
            while (res == DialogResult.Retry)
            {
                if (f.interactionMode == ForGridArc.InteractionMode.PickStartAngle)
                {
                    XYZ directionLineVector = null;
                    // Any failure in the two picks, including the user cancelling, resets the
                    // start angle to 0.
                    try
                    {
                        // Two snapped points define a direction line. Its angle from +X, in
                        // degrees, becomes the form's start angle, measured in the form's positive
                        // direction.
                        XYZ pickStartPoint = sel.PickPoint(ObjectSnapTypes.Endpoints | ObjectSnapTypes.Midpoints | ObjectSnapTypes.Intersections | ObjectSnapTypes.Centers, "点击起始角度方向线的起点");
                        XYZ pickEndPoint = sel.PickPoint(ObjectSnapTypes.Endpoints | ObjectSnapTypes.Midpoints | ObjectSnapTypes.Intersections | ObjectSnapTypes.Centers, "点击起始角度方向线的终点");
                        directionLineVector = pickEndPoint - pickStartPoint;
                        double angleStart = 0.0;
                        // AngleTo only yields 0 to 180 degrees, so the sign of Y picks the
                        // half-circle. Example: direction (0,1) gives 90, which is 270 when angles
                        // run clockwise; direction (0,-1) gives 90 clockwise and 270
                        // counterclockwise.
                        if (f.anglePositive == PositiveAngle.ClockWise)
                        {
                            if (directionLineVector.Y > -1e-9)
                            {
                                angleStart = 360 - directionLineVector.AngleTo(new XYZ(1, 0, 0)) * 180 / Math.PI;
                            }
                            else if (directionLineVector.Y < 0)
                            {
                                angleStart = directionLineVector.AngleTo(new XYZ(1, 0, 0)) * 180 / Math.PI;
                            }
                        }
                        else if (f.anglePositive == PositiveAngle.CounterClock)
                        {
                            if (directionLineVector.Y > -1e-7)
                            {
                                angleStart = directionLineVector.AngleTo(new XYZ(1, 0, 0)) * 180 / Math.PI;
                            }
                            else if (directionLineVector.Y < 0)
                            {
                                angleStart = 360 - directionLineVector.AngleTo(new XYZ(1, 0, 0)) * 180 / Math.PI;
                            }
                        }
                        f.startAngle = angleStart;
                    }
                    catch
                    { f.startAngle = 0; }
                }
                else if (f.interactionMode == ForGridArc.InteractionMode.PickPoint)
                {
                    // Reuses an existing straight grid as the first radial boundary. Any failure,
                    // including a cancelled pick or a curved grid, leaves the form values as they
                    // were.
                    try
                    {
                        // The second pick does two jobs. The end of the grid nearer to it is taken
                        // as the arc centre, and its side of the grid sets which way the arcs
                        // sweep.
                        Reference selectRefer = sel.PickObject(ObjectType.Element, new GridFilter(), "请拾取要共用的边界轴线（直轴线）");
                        XYZ ptDirection = sel.PickPoint("请左键点击选择弧形轴网的圆心方位以及轴网在边界轴线的哪侧。（拾取点距离选择边界轴线端点近的一侧为圆心所在，拾取点在直轴线的那侧插入弧形轴网）");
                        double angleStart = 0.0;
                        XYZ vecStart = null; XYZ vecEnd = null;
                        PositiveAngle position = PositiveAngle.ClockWise;
                        Grid gd = doc.GetElement(selectRefer) as Grid;
                        // A curved grid yields null here, and then nothing is taken from the pick.
                        Line lineBound = gd.Curve as Line;
                        if (lineBound != null)
                        {
                            //统计轴线相交的间距集合
                            var intersectingList = Utils.GridTools.GetSortedIntersectingPoints(doc, gd);
                            // Other grids crossing the picked one, sorted by distance from its
                            // start. The gaps between them become the radial spans, one span per
                            // gap with repeat 1.
                            StandardSpan span = null;

                            List<StandardSpan> stands = new List<StandardSpan>();
                            XYZ ptLineBoundEnd0 = VerTools.GetCurveEndPoint(lineBound, 0);
                            XYZ ptLineBoundEnd1 = VerTools.GetCurveEndPoint(lineBound, 1);
                            // The nearer end becomes the centre side. angleStart is the line's
                            // slope angle in radians from Atan, so it lies only between -90 and 90
                            // degrees; the vector through the far end resolves the actual
                            // direction.
                            if (ptDirection.DistanceTo(ptLineBoundEnd0) < ptDirection.DistanceTo(ptLineBoundEnd1))
                            {
                                angleStart = Math.Atan((ptLineBoundEnd1.Y - ptLineBoundEnd0.Y) / (ptLineBoundEnd1.X - ptLineBoundEnd0.X));
                                vecStart = ptDirection - ptLineBoundEnd0;
                                vecEnd = ptLineBoundEnd1 - ptLineBoundEnd0;

                                // Spans run outward from end 0, so the gaps are read in list
                                // order.
                                for (int i = 1; i < intersectingList.Count(); i++)
                                {
                                    span = new StandardSpan();
                                    span.repeat = 1;
                                    // Intersection distances are in feet; multiplying by 304.8
                                    // gives whole millimetres, rounded here. Example: 0.5 ft
                                    // apart gives 152 mm.
                                    span.span = (int)((intersectingList[i].distanceToStart - intersectingList[i - 1].distanceToStart) * 304.8 + 0.49);
                                    stands.Add(span);
                                }
                            }
                            else
                            {
                                angleStart = Math.Atan((ptLineBoundEnd0.Y - ptLineBoundEnd1.Y) / (ptLineBoundEnd0.X - ptLineBoundEnd1.X));
                                vecStart = ptDirection - ptLineBoundEnd1;
                                vecEnd = ptLineBoundEnd0 - ptLineBoundEnd1;
                                // The centre is at end 1 here, so the gaps are read from the far
                                // end of the list back to the start, which keeps the spans ordered
                                // outward from the centre.
                                for (int i = intersectingList.Count() - 2; i >= 0; i--)
                                {
                                    span = new StandardSpan();
                                    span.repeat = 1;
                                    span.span = (int)((intersectingList[i + 1].distanceToStart - intersectingList[i].distanceToStart) * 304.8 + 0.49);
                                    stands.Add(span);
                                }
                            }
                            // A positive Z of (grid direction × vector to the picked point) means
                            // the point lies to the left of the grid line seen from the centre
                            // end, so the arcs sweep counterclockwise; otherwise they sweep
                            // clockwise.
                            if (vecEnd.CrossProduct(vecStart).Z > 0)
                            {
                                position = PositiveAngle.CounterClock;
                            }
                            else
                            {
                                position = PositiveAngle.ClockWise;
                            }
                            // The form's radial spans, direction and start angle change only when
                            // at least one gap was found.
                            if (stands.Count() > 0)
                            {
                                f.ySpanLefts.Clear();
                                f.ySpanLefts = stands;
                                f.anglePositive = position;
                                f.startAngle = VectorTool.GetVectorStartAngleForForm(vecEnd, position, angleStart);
                            }
                        }
                    }
                    catch
                    { }
                }
                res = f.ShowDialog(p_Win32Window);
            }
            // Any close other than OK ends the command with Succeeded and creates nothing.
            if (res != DialogResult.OK)
            {
                return Result.Succeeded;
            }

            axisXs = new List<OneAxis>();
            axisYs = new List<OneAxis>();
            axisXs.Clear();
            axisYs.Clear();
            double distXs = 0.0;
            // Expands (span, repeat) pairs into running totals. X spans are angular steps in
            // degrees. Example: {6 x2, 8 x1} gives 6, 12, 20, so totalUpX is 20 degrees of sweep.
            for (int i = 0; i < f.xSpanUps.Count; i++)
            {
                for (int j = 0; j < f.xSpanUps[i].repeat; j++)
                {
                    OneAxis xs = new OneAxis();
                    distXs = distXs + f.xSpanUps[i].span;
                    xs.distToFirst = distXs;
                    axisXs.Add(xs);
                }
            }
            totalUpX = axisXs[axisXs.Count - 1].distToFirst;

            double distYs = 0.0;
            // Y spans are radial steps in millimetres measured outward from the inner radius.
            // totalLeftY is the total ring depth added to the inner radius.
            for (int i = 0; i < f.ySpanLefts.Count; i++)
            {
                for (int j = 0; j < f.ySpanLefts[i].repeat; j++)
                {
                    OneAxis ys = new OneAxis();
                    distYs = distYs + f.ySpanLefts[i].span;
                    ys.distToFirst = distYs;
                    axisYs.Add(ys);
                }
            }
            totalLeftY = axisYs[axisYs.Count - 1].distToFirst;

            FilteredElementCollector collector1 = new FilteredElementCollector(doc);
            collector1.OfClass(typeof(Grid));
            string elementName = null;
            conflictNames = new List<string>();

            sNextLabelName = null;

            // For each existing grid, this regenerates the exact name sequence that creation will
            // use later and records the first new name that matches. It runs again whenever the
            // user redefines the grid.
            for (int j = 0; j < collector1.ToElements().Count; j++)
            {
                elementName = collector1.ToElements()[j].Name;
                // i runs to axisXs.Count inclusive, because there is one more ray than there are
                // angular spans: the start ray plus one ray per span.
                for (int i = 0; i <= axisXs.Count; i++)
                {
                    if (i == 0)
                    {
                        // In pick mode the picked grid serves as the start ray and is not created.
                        // Index 0 is skipped, and index 1 takes the first label.
                        if (f.interactionMode == ForGridArc.InteractionMode.PickPoint)
                        { continue; }
                        sNextLabelName = GetFirstLabelName(f.XAxisLabelMode, f.rayStartName, f.strXPrefix, f.strXSuffix);
                    }
                    else if (f.interactionMode == ForGridArc.InteractionMode.PickPoint)
                    {

                        if (i == 1)
                        {
                            sNextLabelName = GetFirstLabelName(f.XAxisLabelMode, f.rayStartName, f.strXPrefix, f.strXSuffix);
                        }
                        else
                        {
                            // Pick mode is shifted by one step: index 2 restarts the counter from
                            // the start name, so index 2 gets the name that index 1 gets in the
                            // other mode.
                            if (i == 2)
                            {
                                sNextLabelName = f.rayStartName;
                            }
                            sNextLabelName = GetNextLableNameForLetterAndNumber(f.XAxisLabelMode, f.rayLetterIncreaseOption, ref sNextLabelName, f.skipLetters, f.strXPrefix, f.strXSuffix);
                        }
                    }
                    else
                    {

                        // sNextLabelName is passed by ref and holds the raw name without prefix or
                        // suffix, so each call advances from the previous label.
                        if (i == 1)
                        {
                            sNextLabelName = f.rayStartName;
                        }
                        sNextLabelName = GetNextLableNameForLetterAndNumber(f.XAxisLabelMode, f.rayLetterIncreaseOption, ref sNextLabelName, f.skipLetters, f.strXPrefix, f.strXSuffix);

                    }
                    if (elementName == sNextLabelName)
                    {
                        conflictNames.Add(sNextLabelName);
                        break;
                    }
                }
                // Arc names follow the same scheme, with one more arc than radial spans because
                // the inner arc comes first.
                for (int i = 0; i <= axisYs.Count; i++)
                {
                    if (i == 0)
                    {
                        sNextLabelName = GetFirstLabelName(f.YAxisLabelMode, f.arcStartName, f.strYPrefix, f.strYSuffix);
                    }
                    else
                    {
                        if (i == 1)
                        {
                            sNextLabelName = f.arcStartName;
                        }
                        sNextLabelName = GetNextLableNameForLetterAndNumber(f.YAxisLabelMode, f.arcLetterIncreaseOption, ref sNextLabelName, f.skipLetters, f.strYPrefix, f.strYSuffix);

                    }
                    if (elementName == sNextLabelName)
                    {
                        conflictNames.Add(sNextLabelName);
                        break;
                    }
                }
            }

            // 0 means an existing grid keeps its name with a numeric suffix added; 1 means the new
            // grid gets the suffix. This value is read during creation below.
            num_modify_a_new_name_option = 0;

            if (conflictNames.Count > 0)
            {
                string allnames = null;
                for (int i = 0; i < conflictNames.Count; i++)
                {
                    allnames = allnames + conflictNames[i] + ";  ";
                }
                TaskDialog dlg = new TaskDialog("圆弧轴网");
                dlg.MainInstruction = "已有轴线与即将添加轴线同名，如何避免轴线同名?";
                dlg.MainContent = "Revit模型中，不允许轴线同名。刚才定义的轴网有" + conflictNames.Count.ToString() + "条轴线名称与模型中轴线重名。\r\n" + allnames;
                dlg.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, "替换已有轴线名称", "已有同名轴线将被修改(加数字后缀）");
                dlg.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, "改变新同名轴线", "修改新的同名轴线名称(加数字后缀）");
                dlg.AddCommandLink(TaskDialogCommandLinkId.CommandLink3, "重新定义轴网", "通过修改起始轴线号，或重新定义轴网来避免轴线同名");
                // CommandLink1 renames existing grids, CommandLink2 renames new grids, and
                // CommandLink3 reopens the form through the outer loop.
                TaskDialogResult tResult = dlg.Show();
                if (tResult == Autodesk.Revit.UI.TaskDialogResult.CommandLink1)
                {
                    num_modify_a_new_name_option = 0;
                }
                else if (tResult == Autodesk.Revit.UI.TaskDialogResult.CommandLink2)
                {
                    num_modify_a_new_name_option = 1;
                }
                else if (tResult == Autodesk.Revit.UI.TaskDialogResult.CommandLink3)
                {
                    redefineGrid = true;
                }
                else if (tResult == Autodesk.Revit.UI.TaskDialogResult.Cancel)
                {
                    return Result.Cancelled;
                }
            }
        } while (redefineGrid);

        XYZ insertPt = null;
        try
        {
            // Snaps only to intersections. A cancelled or failed pick exits before any transaction
            // starts, so the model is unchanged.
            insertPt = sel.PickPoint(ObjectSnapTypes.Intersections, "请选择轴网插入点位置");
        }
        catch (Autodesk.Revit.Exceptions.InvalidOperationException)
        {
            return Result.Cancelled;
        }
        catch (Exception)
        {
            return Result.Cancelled;
        }

        InsertPositionArc position1 = f.insertPos;
        double radius = 0.0;

        double startAngle1 = 0;
        // The form's start angle is in degrees. For clockwise sweeps it is mirrored to 2π minus
        // the angle, because Revit angles run counterclockwise. Example: clockwise 90 degrees
        // gives 3π/2.
        if (f.anglePositive == PositiveAngle.ClockWise)
        {
            startAngle1 = Math.PI * 2 - f.startAngle * Math.PI / 180;
        }
        else
        {
            startAngle1 = f.startAngle * Math.PI / 180;
        }

        XYZ ptCenter = null;
        // The insertion point is either the centre itself or a point on the inner or outer arc at
        // the start or end ray. The centre is then found by stepping back along that ray.
        if (position1 == InsertPositionArc.CenterPoint)
        {
            ptCenter = insertPt;
        }
        else
        {
            // Close points lie on the inner arc (innerRadius); far points lie on the outermost arc
            // (innerRadius plus totalLeftY), both in millimetres.
            if (position1 == InsertPositionArc.StartSideClosePoint || position1 == InsertPositionArc.EndSideClosePoint)
            {
                radius = f.innerRadius;
            }
            else if (position1 == InsertPositionArc.StartSideFarPoint || position1 == InsertPositionArc.EndSideFarPoint)
            {
                radius = f.innerRadius + totalLeftY;
            }
            double angleArc = 0.0;
            if (position1 == InsertPositionArc.StartSideClosePoint || position1 == InsertPositionArc.StartSideFarPoint)
            {
                if (f.anglePositive == PositiveAngle.CounterClock)
                {
                    angleArc = startAngle1;
                }
                else
                {
                    angleArc = startAngle1;
                }
            }
            else if (position1 == InsertPositionArc.EndSideClosePoint || position1 == InsertPositionArc.EndSideFarPoint)
            {
                // The end ray lies totalUpX degrees from the start, in the sweep direction;
                // clockwise subtracts because the angles are already mirrored.
                if (f.anglePositive == PositiveAngle.CounterClock)
                {
                    angleArc = startAngle1 + totalUpX * Math.PI / 180;
                }
                else
                {
                    angleArc = startAngle1 - totalUpX * Math.PI / 180;
                }
            }
            // Millimetres are turned into feet by dividing by 304.8. Example: counterclockwise,
            // start 0, close point, inner radius 3048 places the centre 10 ft in −X from the
            // picked point.
            ptCenter = insertPt - new XYZ(Math.Cos(angleArc) * radius / 304.8, Math.Sin(angleArc) * radius / 304.8, 0);
        }

        // All grid types, grids, renames and dimensions are created inside this one transaction
        // and committed together at the end.
        Transaction tr = new Transaction(doc);

        tr.Start("CreateGridTypesInBatches");
        // Four variants of the chosen grid head are looked up by name plus bubble suffix. The base
        // type must already exist, because any missing variant is duplicated from it.
        GridType dimGridTask = Utils.GridTools.GetGridTypeByName(doc, f.selectedGridHead + Utils.GridTools.GetBubbleSuffix(Utils.BubbleSuffix.Start));
        GridType dimGridStyle = Utils.GridTools.GetGridTypeByName(doc, f.selectedGridHead);
        if (dimGridTask == null)
        {
            // Created only when missing, so repeated runs reuse the variants. This Start variant
            // gets GRID_BUBBLE_END set to 1 and GRID_BUBBLE_START set to 0.
            dimGridTask = dimGridStyle.Duplicate(f.selectedGridHead + Utils.GridTools.GetBubbleSuffix(Utils.BubbleSuffix.Start)) as GridType;
            var ParaStartBubble1 = dimGridTask.get_Parameter(BuiltInParameter.GRID_BUBBLE_END);
            var ParaEndBubble1 = dimGridTask.get_Parameter(BuiltInParameter.GRID_BUBBLE_START);
            ParaStartBubble1.Set(1);
            ParaEndBubble1.Set(0);
        }
        GridType dimGridEnd = Utils.GridTools.GetGridTypeByName(doc, f.selectedGridHead + Utils.GridTools.GetBubbleSuffix(Utils.BubbleSuffix.End));
        if (dimGridEnd == null)
        {
            // End variant: GRID_BUBBLE_END 0 and GRID_BUBBLE_START 1.
            dimGridEnd = dimGridStyle.Duplicate(f.selectedGridHead + Utils.GridTools.GetBubbleSuffix(Utils.BubbleSuffix.End)) as GridType;

            var ParaStartBubble1 = dimGridEnd.get_Parameter(BuiltInParameter.GRID_BUBBLE_END);
            var ParaEndBubble1 = dimGridEnd.get_Parameter(BuiltInParameter.GRID_BUBBLE_START);
            ParaStartBubble1.Set(0);
            ParaEndBubble1.Set(1);

        }
        GridType dimGridBoth = Utils.GridTools.GetGridTypeByName(doc, f.selectedGridHead + Utils.GridTools.GetBubbleSuffix(Utils.BubbleSuffix.Both));
        if (dimGridBoth == null)
        {
            dimGridBoth = dimGridStyle.Duplicate(f.selectedGridHead + Utils.GridTools.GetBubbleSuffix(Utils.BubbleSuffix.Both)) as GridType;
            var ParaStartBubble1 = dimGridBoth.get_Parameter(BuiltInParameter.GRID_BUBBLE_END);
            var ParaEndBubble1 = dimGridBoth.get_Parameter(BuiltInParameter.GRID_BUBBLE_START);
            ParaStartBubble1.Set(1);
            ParaEndBubble1.Set(1);

        }
        GridType dimGridNone = Utils.GridTools.GetGridTypeByName(doc, f.selectedGridHead + Utils.GridTools.GetBubbleSuffix(Utils.BubbleSuffix.None));
        if (dimGridNone == null)
        {
            dimGridNone = dimGridStyle.Duplicate(f.selectedGridHead + Utils.GridTools.GetBubbleSuffix(Utils.BubbleSuffix.None)) as GridType;

            var ParaStartBubble1 = dimGridNone.get_Parameter(BuiltInParameter.GRID_BUBBLE_END);
            var ParaEndBubble1 = dimGridNone.get_Parameter(BuiltInParameter.GRID_BUBBLE_START);
            ParaStartBubble1.Set(0);
            ParaEndBubble1.Set(0);

        }

        double dimShowOutExtent;
        // Extents are label lengths scaled by the active view scale, in millimetres. Rays
        // overshoot the inner arc by dimShowInExtent and the outer arc by dimShowOutExtent, with
        // the bubble or no-bubble length depending on each end.
        if (f.showOutSideBubble)
        {
            dimShowOutExtent = f.labelExtent * doc.ActiveView.Scale;
        }
        else
        {
            dimShowOutExtent = f.labelExtentNone * doc.ActiveView.Scale; ;
        }
        double dimShowInExtent;
        if (f.showInSideBubble)
        {
            dimShowInExtent = f.labelExtent * doc.ActiveView.Scale;
        }
        else
        {
            dimShowInExtent = f.labelExtentNone * doc.ActiveView.Scale;
        }
        bool isNameChange = false;
        string inputName = null;
        // A single suffix counter is shared by every rename in both loops. It only grows, and each
        // rename advances it to the first "name n" not already used by a grid.
        int sIndex = 2;
        Grid grid1 = null; Grid grid2 = null;
        List<Element> gridsX = new List<Element>();

        // Creates the rays at startAngle plus each running total. Index 0 is the start ray, which
        // is skipped in pick mode so the picked grid takes its place; grid1 then stays null and
        // nothing is named.
        for (int num_along_axis1 = 0; num_along_axis1 <= axisXs.Count; num_along_axis1++)
        {
            isNameChange = false;
            if (num_along_axis1 == 0)
            {
                if (f.interactionMode == ForGridArc.InteractionMode.PickPoint)
                {
                    grid1 = null;
                    continue;
                }
                inputName = GetFirstLabelName(f.XAxisLabelMode, f.rayStartName, f.strXPrefix, f.strXSuffix);
                // Both ends are built by GetPointFromAngleAndRadius from a radius in millimetres
                // and an angle in degrees, running from just inside the inner arc to just past the
                // outer arc.
                Line lineRay = VerTools.CreateLineBound(uiapp.Application.Create, GetPointFromAngleAndRadius(doc, ptCenter, f.innerRadius - dimShowInExtent, f.startAngle, f.anglePositive),
                    GetPointFromAngleAndRadius(doc, ptCenter, f.innerRadius + dimShowOutExtent + totalLeftY, f.startAngle, f.anglePositive));

                grid1 = doc.Create.NewGrid(lineRay);
                gridsX.Add(grid1);
            }
            else
            {
                if (f.interactionMode == ForGridArc.InteractionMode.PickPoint)
                {
                    if (num_along_axis1 == 1)
                    {
                        inputName = GetFirstLabelName(f.XAxisLabelMode, f.rayStartName, f.strXPrefix, f.strXSuffix);
                    }
                    else
                    {
                        if (num_along_axis1 == 2)
                        {
                            sNextLabelName = f.rayStartName;
                        }
                        inputName = GetNextLableNameForLetterAndNumber(f.XAxisLabelMode, f.rayLetterIncreaseOption, ref sNextLabelName, f.skipLetters, f.strXPrefix, f.strXSuffix);
                    }
                }
                else  
                {
                    if (num_along_axis1 == 1)
                    {
                        sNextLabelName = f.rayStartName;
                    }
                    inputName = GetNextLableNameForLetterAndNumber(f.XAxisLabelMode, f.rayLetterIncreaseOption, ref sNextLabelName, f.skipLetters, f.strXPrefix, f.strXSuffix);
                }
                // Ray k uses axisXs[k−1], the running angle of the k-th span, so the last ray lies
                // at startAngle plus totalUpX.
                Line lineRay = VerTools.CreateLineBound(uiapp.Application.Create, GetPointFromAngleAndRadius(doc, ptCenter, f.innerRadius - dimShowInExtent, f.startAngle + axisXs[num_along_axis1 - 1].distToFirst, f.anglePositive),
                    GetPointFromAngleAndRadius(doc, ptCenter, f.innerRadius + dimShowOutExtent + totalLeftY, f.startAngle + axisXs[num_along_axis1 - 1].distToFirst, f.anglePositive));

                grid1 = doc.Create.NewGrid(lineRay);
                gridsX.Add(grid1);
            }

            // A generated name listed as a conflict is resolved with the option chosen in the
            // dialog; any other name is assigned directly below.
            for (int num_coountfornames = 0; num_coountfornames < conflictNames.Count; num_coountfornames++)
            {
                if (inputName == conflictNames[num_coountfornames])
                {
                    for (; Utils.GridTools.GetGridByName(doc, inputName + " " + sIndex.ToString()) != null; sIndex++)
                    { }
                    if (num_modify_a_new_name_option == 0)
                    {
                        // The existing grid takes the suffixed name first, and Regenerate makes
                        // the freed name available before the new grid is given it.
                        grid2 = Utils.GridTools.GetGridByName(doc, inputName);
                        grid2.Name = inputName + " " + sIndex.ToString();
                        doc.Regenerate();
                        grid1.Name = inputName;
                    }
                    else if (num_modify_a_new_name_option == 1)
                    {
                        grid1.Name = inputName + " " + sIndex.ToString();
                    }
                    isNameChange = true;
                    break;
                }
            }
            if (grid1 != null)
            {
                if (!isNameChange)
                {
                    grid1.Name = inputName;
                }
                // The new grid is extended to every level, then given the bubble variant that
                // matches the inner and outer bubble settings.
                grid1.ExtendToAllLevels();
                SetXGridType(grid1, f.showOutSideBubble, f.showInSideBubble, dimGridTask, dimGridEnd, dimGridBoth, dimGridNone);
            }
        }

        double distanceTopY;
        // Arc overshoot lengths converted to feet: the bubble length or the plain length at each
        // end, scaled by the active view.
        if (f.showStartSideBubble)
        {
            distanceTopY = f.labelExtent * doc.ActiveView.Scale / 304.8;
        }
        else
        {
            distanceTopY = f.labelExtentNone * doc.ActiveView.Scale / 304.8;
        }
        double distanceLeftY;
        if (f.showEndSideBubble)
        {
            distanceLeftY = f.labelExtent * doc.ActiveView.Scale / 304.8;
        }
        else
        {
            distanceLeftY = f.labelExtentNone * doc.ActiveView.Scale / 304.8;
        }
        List<Element> arcs = new List<Element>();

        Autodesk.Revit.DB.Arc arc = null;

        // Creates the arcs outward. Index 0 is the inner arc; index k lies at innerRadius plus
        // axisYs[k−1] millimetres.
        for (int num_along_axis = 0; num_along_axis <= axisYs.Count; num_along_axis++)
        {
            isNameChange = false;
            if (num_along_axis == 0)
            {
                inputName = GetFirstLabelName(f.YAxisLabelMode, f.arcStartName, f.strYPrefix, f.strYSuffix);
                // Dividing the overshoot length by the radius, both in feet, gives the extra angle
                // in radians. Example: 500 mm overshoot (1.64 ft) on a 10 ft radius extends each
                // end by about 0.164 rad.
                double arcDistTop = distanceTopY / (f.innerRadius / 304.8);
                double arcDistLeft = distanceLeftY / (f.innerRadius / 304.8);
                double angStart = 0, angEnd = 0;

                if (f.anglePositive == PositiveAngle.CounterClock)
                {
                    angStart = f.startAngle * Math.PI / 180 - arcDistTop;
                    angEnd = (f.startAngle + totalUpX) * Math.PI / 180 + arcDistLeft;
                    arc = VerTools.CreateArc(uiapp.Application.Create, ptCenter, f.innerRadius / 304.8, angStart, angEnd, new XYZ(1, 0, 0), new XYZ(0, 1, 0));
                }
                else if (f.anglePositive == PositiveAngle.ClockWise)
                {
                    // For clockwise sweeps both ends are mirrored to 2π minus the angle, matching
                    // the mirroring used for the rays, so arcs and rays line up.
                    angStart = Math.PI * 2 - (f.startAngle * Math.PI / 180 - arcDistTop);
                    angEnd = Math.PI * 2 - ((f.startAngle + totalUpX) * Math.PI / 180 + arcDistLeft);
                    arc = VerTools.CreateArc(uiapp.Application.Create, ptCenter, f.innerRadius / 304.8, angStart, angEnd, new XYZ(1, 0, 0), new XYZ(0, 1, 0));
                }

                grid2 = doc.Create.NewGrid(arc);
                arcs.Add(grid2);
            }
            else
            {
                if (num_along_axis == 1)
                {
                    sNextLabelName = f.arcStartName;
                }
                inputName = GetNextLableNameForLetterAndNumber(f.YAxisLabelMode, f.arcLetterIncreaseOption, ref sNextLabelName, f.skipLetters, f.strYPrefix, f.strYSuffix);
                // Overshoot angles shrink as the radius grows, so every arc extends past the
                // boundary rays by the same length.
                double arcDistTop = distanceTopY / ((f.innerRadius + axisYs[num_along_axis - 1].distToFirst) / 304.8);
                double arcDistLeft = distanceLeftY / ((f.innerRadius + axisYs[num_along_axis - 1].distToFirst) / 304.8);

                double angStart = 0, angEnd = 0;
                if (f.anglePositive == PositiveAngle.CounterClock)
                {
                    angStart = f.startAngle * Math.PI / 180 - arcDistTop;
                    angEnd = (f.startAngle + totalUpX) * Math.PI / 180 + arcDistLeft;
                    arc = VerTools.CreateArc(uiapp.Application.Create, ptCenter,
                        (f.innerRadius + axisYs[num_along_axis - 1].distToFirst) / 304.8, angStart, angEnd, new XYZ(1, 0, 0), new XYZ(0, 1, 0));
                }
                else if (f.anglePositive == PositiveAngle.ClockWise)
                {
                    angStart = Math.PI * 2 - (f.startAngle * Math.PI / 180 - arcDistTop);
                    angEnd = Math.PI * 2 - ((f.startAngle + totalUpX) * Math.PI / 180 + arcDistLeft);
                    arc = VerTools.CreateArc(uiapp.Application.Create, ptCenter,
                        (f.innerRadius + axisYs[num_along_axis - 1].distToFirst) / 304.8, angStart, angEnd, new XYZ(1, 0, 0), new XYZ(0, 1, 0));
                }
                grid2 = doc.Create.NewGrid(arc);
                arcs.Add(grid2);

            }
            // Arc names are resolved like the ray names; grid1 is reused here to hold the existing
            // grid being renamed.
            for (int num_coountfornames = 0; num_coountfornames < conflictNames.Count; num_coountfornames++)
            {
                if (inputName == conflictNames[num_coountfornames])
                {
                    for (; Utils.GridTools.GetGridByName(doc, inputName + " " + sIndex.ToString()) != null; sIndex++)
                    { }
                    if (num_modify_a_new_name_option == 0)
                    {
                        grid1 = Utils.GridTools.GetGridByName(doc, inputName);
                        grid1.Name = inputName + " " + sIndex.ToString();
                        doc.Regenerate();
                        grid2.Name = inputName;
                    }
                    else if (num_modify_a_new_name_option == 1)
                    {
                        grid2.Name = inputName + " " + sIndex.ToString();
                    }
                    isNameChange = true;
                    break;
                }
            }
            if (!isNameChange)
            {
                grid2.Name = inputName;
            }
            grid2.ExtendToAllLevels();
            // Which bubble variant counts as the start side depends on the sweep direction,
            // because clockwise arcs are built from mirrored angles.
            SetYGridType(grid2, f.anglePositive, f.showStartSideBubble, f.showEndSideBubble, dimGridTask, dimGridEnd, dimGridBoth, dimGridNone);

        }

        if (f.dimGrid)
        {
            // Offsets in millimetres on paper, with defaults 30, 20 and 10. They are written back
            // so the settings store keeps them for later runs.
            double gap1 = double.Parse(OTSetting.Read("ArcGrid", "Distance1mm", "30", 10));
            double gap2 = double.Parse(OTSetting.Read("ArcGrid", "Distance2mm", "20", 10));
            double gap3 = double.Parse(OTSetting.Read("ArcGrid", "Distance3mm", "10", 10));
            OTSetting.Write("ArcGrid", "Distance1mm", gap1.ToString());
            OTSetting.Write("ArcGrid", "Distance2mm", gap2.ToString());
            OTSetting.Write("ArcGrid", "Distance3mm", gap3.ToString());

            // A sketch plane on the XY plane at the origin is created before any detail curves are
            // drawn.
            Plane plane1 = uiapp.Application.Create.NewPlane(new XYZ(0, 0, 1), new XYZ(0, 0, 0));
            VerTools.CreateSketchPlane(doc, plane1);
            List<DetailCurve> details = new List<DetailCurve>();
            ReferenceArray refXs = null;

            DimensionType dimStyle = DimensionTool.GetDimTypeByName(doc, f.dimStyleLine, DimensionStyleType.Linear);

            FilteredElementCollector fecView = new FilteredElementCollector(doc);
            fecView.OfClass(typeof(ViewPlan));
            // Dimensions are added to every floor plan view that is not a template, inside the
            // same transaction.
            var views = from elem in fecView.Cast<ViewPlan>()
                        where elem.ViewType == ViewType.FloorPlan && elem.IsTemplate == false
                        select elem;

            foreach (ViewPlan oneView in views)
            {
                IList<Grid> gridList = new List<Grid>();
                // The arc grids created above; their crossings with a boundary ray become the
                // dimension points.
                foreach (Grid onegrid in arcs)
                {
                    gridList.Add(onegrid);
                }
                // Pass 0 dimensions along the first created ray, and only when start bubbles are
                // shown; pass 1 does the same along the last created ray, for end bubbles.
                for (int num_alongs = 0; num_alongs < 2; num_alongs++)
                {
                    IList<PointOnGrid> intersectPoints = null;
                    Line lineBound = null;
                    Grid gridBound = null;
                    if (f.showStartSideBubble && num_alongs == 0)
                    {
                        gridBound = gridsX[0] as Grid;
                        lineBound = gridBound.Curve as Line;
                    }
                    else if (f.showEndSideBubble && num_alongs == 1)
                    {
                        gridBound = gridsX[gridsX.Count - 1] as Grid;
                        lineBound = gridBound.Curve as Line;
                    }

                    if (lineBound != null)
                    {
                        // The arc crossings are sorted along the boundary ray. The first
                        // crossing's arc and the ray direction give the tangent vector, pointing
                        // outside the swept area, that later offsets the dimension lines.
                        intersectPoints = Utils.GridTools.GetSortedIntersectingPointsSelection(gridList, gridBound);
                        XYZ vecLineBound = (VerTools.GetCurveEndPoint(lineBound, 0) - VerTools.GetCurveEndPoint(lineBound, 1));

                        Autodesk.Revit.DB.Arc arcIntersect = intersectPoints[0].grid.Curve as Autodesk.Revit.DB.Arc;
                        XYZ vecOutside = VectorTool.CalculateArcTangetOutsideVector(vecLineBound, arcIntersect, intersectPoints[0].pt);

                        refXs = uiapp.Application.Create.NewReferenceArray();
                        ReferenceArray refGapXs = uiapp.Application.Create.NewReferenceArray();
                        // A short detail line through each crossing, along the tangent, gives the
                        // dimension a reference at every arc; only the first and last go into the
                        // overall string.
                        for (int num_alongi = 0; num_alongi < intersectPoints.Count; num_alongi++)
                        {
                            PointOnGrid oneIntersect = intersectPoints[num_alongi];
                            Line lineOutside = VerTools.CreateLineBound(uiapp.Application.Create, oneIntersect.pt + vecOutside, oneIntersect.pt - vecOutside);

                            DetailCurve detailx = doc.Create.NewDetailCurve(oneView, lineOutside);
                            details.Add(detailx);
                            refXs.Append(new Reference(detailx));
                            if (num_alongi == 0)
                            {
                                refGapXs.Append(new Reference(detailx));
                            }
                            else if (num_alongi == intersectPoints.Count - 1)
                            {
                                refGapXs.Append(new Reference(detailx));
                            }
                        }
                        XYZ p1 = intersectPoints[0].pt;
                        XYZ p2 = intersectPoints[intersectPoints.Count - 1].pt;
                        // The detailed string sits gap2 paper millimetres out, scaled by the view
                        // scale and turned into feet; the overall first-to-last dimension sits
                        // further out at gap1.
                        lineBound = VerTools.CreateLineBound(uiapp.Application.Create, p1 + gap2 * vecOutside * oneView.Scale / 304.8, p2 + gap2 * vecOutside * oneView.Scale / 304.8);
                        //建立标注
                        doc.Create.NewDimension(oneView, lineBound, refXs, dimStyle);

                        lineBound = VerTools.CreateLineBound(uiapp.Application.Create, p1 + gap1 * vecOutside * oneView.Scale / 304.8, p2 + gap1 * vecOutside * oneView.Scale / 304.8);
                        //建立标注
                        doc.Create.NewDimension(oneView, lineBound, refGapXs, dimStyle);
                    }
                }
            }
        }

        tr.Commit();

        return Result.Succeeded;
    }
    /// <summary>
    /// Turns a radius in millimetres and an angle in degrees into a point in feet around ptCenter.
    /// Clockwise angles are mirrored to 2π minus the angle. Example: counterclockwise, 90 degrees,
    /// 3048 mm gives the centre plus (0, 10, 0).
    /// </summary>
    private XYZ GetPointFromAngleAndRadius(Document doc, XYZ ptCenter, double radius, double angle, PositiveAngle positive)
    {
        XYZ point = null;
        if (positive == PositiveAngle.ClockWise)
        {
            double xCross = (radius / 304.8) * Math.Cos(Math.PI * 2 - angle * Math.PI / 180);
            double yCross = (radius / 304.8) * Math.Sin(Math.PI * 2 - angle * Math.PI / 180);
            point = new XYZ(xCross, yCross, 0) + ptCenter;
        }
        else if (positive == PositiveAngle.CounterClock)
        {
            double xCross = (radius / 304.8) * Math.Cos(angle * Math.PI / 180);
            double yCross = (radius / 304.8) * Math.Sin(angle * Math.PI / 180);
            point = new XYZ(xCross, yCross, 0) + ptCenter;
        }
        return point;
    }
    /// <summary>
    /// Advances currentName to the next label and returns the display form. currentName keeps the
    /// raw value and the result adds prefix and suffix only in Custom mode. Any parse error is
    /// shown in a message box, and the result is then empty.
    /// </summary>
    private string GetNextLableNameForLetterAndNumber(AxisNameRule dropListOption, AxisNameRule letterIncrease, ref string currentName, string[] skipperLetter, string prefix, string suffix)
    {
        string sResult = "";

        try
        {
            if (dropListOption == AxisNameRule.Number)
            {
                // Number mode: "3" becomes "4". Custom with number increase and prefix "X-":
                // currentName becomes "4" and the result is "X-4".
                sResult = (int.Parse(currentName) + 1).ToString();
                currentName = sResult;
            }
            else if (dropListOption == AxisNameRule.A1B1 || dropListOption == AxisNameRule.AABA)
            {
                CalculateNextGridName(dropListOption, ref currentName, skipperLetter, out sResult, letterIncrease, "", "");
                currentName = sResult;
            }
            else if (dropListOption == AxisNameRule.Custom)//这是自定义选项
            {
                if (letterIncrease == AxisNameRule.Number)
                {
                    currentName = (int.Parse(currentName) + 1).ToString();
                    sResult = prefix + currentName + suffix;
                }
                else if (letterIncrease == AxisNameRule.A1B1 || letterIncrease == AxisNameRule.AABA)
                {
                    CalculateNextGridName(dropListOption, ref currentName, skipperLetter, out sResult, letterIncrease, prefix, suffix);
                }
            }
        }
        catch (Exception e)
        {
            MessageBox.Show(e.Message);
        }
        return sResult;
    }
    /// <summary>
    /// The first label is the start name itself, wrapped in prefix and suffix only when the rule is
    /// Custom.
    /// </summary>
    private string GetFirstLabelName(AxisNameRule dropListOption, string currentName, string prefix, string suffix)
    {
        string sResult = "";
        if (dropListOption == AxisNameRule.Custom)
        {
            sResult = prefix + currentName + suffix;
        }
        else
        {
            sResult = currentName;
        }
        return sResult;
    }
    /// <summary>
    /// Chooses among the four bubble variants from the outer and inner flags; both set gives the
    /// both-ends type, and neither gives the no-bubble type.
    /// </summary>
    private void SetXGridType(Autodesk.Revit.DB.Grid grid, bool showOutSideBubble, bool showInsideBubble, Autodesk.Revit.DB.GridType gridTypeStart, Autodesk.Revit.DB.GridType gridTypeEnd,
        Autodesk.Revit.DB.GridType gridTypeStartEnd, Autodesk.Revit.DB.GridType gridTypeNone)
    {
        if (showOutSideBubble && showInsideBubble)
        {
            grid.GridType = gridTypeStartEnd;
        }
        else if (!showOutSideBubble && showInsideBubble)
        {
            grid.GridType = gridTypeEnd;
        }
        else if (showOutSideBubble && !showInsideBubble)
        {
            grid.GridType = gridTypeStart;
        }
        else if (!showOutSideBubble && !showInsideBubble)
        {
            grid.GridType = gridTypeNone;
        }
    }
    /// <summary>
    /// For arcs the start and end variants swap with direction. Start only gives the start variant
    /// when clockwise and the end variant when counterclockwise.
    /// </summary>
    private void SetYGridType(Autodesk.Revit.DB.Grid grid, PositiveAngle positiveAngle, bool showStartBubble, bool showEndBubble, Autodesk.Revit.DB.GridType gridTypeStart, Autodesk.Revit.DB.GridType gridTypeEnd,
        Autodesk.Revit.DB.GridType gridTypeStartEnd, Autodesk.Revit.DB.GridType gridTypeNone)
    {
        if (showStartBubble && showEndBubble)
        {
            grid.GridType = gridTypeStartEnd;
        }
        else if (showStartBubble && !showEndBubble)
        {
            if (positiveAngle == PositiveAngle.ClockWise)
            {
                grid.GridType = gridTypeStart;
            }
            else
            {
                grid.GridType = gridTypeEnd;
            }
        }
        else if (!showStartBubble && showEndBubble)
        {
            if (positiveAngle == PositiveAngle.ClockWise)
            {
                grid.GridType = gridTypeEnd;
            }
            else
            {
                grid.GridType = gridTypeStart;
            }
        }
        else if (!showStartBubble && !showEndBubble)
        {
            grid.GridType = gridTypeNone;
        }
    }
    /// <summary>
    /// 寻找下一个合法的字母
    /// </summary>
    /// <param name="letter"></param>
    /// <param name="skipLetters"></param>
    /// <returns></returns>
    private char NextValidLetter(char letter, string[] skipLetters, out bool bIncrease26)
    {
        // Advances one letter in 'A'..'Z', stepping past letters listed in skipLetters. Reaching
        // 'Z' wraps back to 'A' and sets bIncrease26 as a carry. A character outside A–Z returns
        // '\\' unchanged.
        char lblA = 'A';
        char lblZ = 'Z';
        char result = '\\';
        bIncrease26 = false;

        if (letter >= lblA && letter <= lblZ)
        {
            result = (char)(letter + 1);
            if (result >= lblZ)
            {
                result = (char)(result - lblZ + lblA);
                bIncrease26 = true;
            }

            for (int i = 0; i < skipLetters.Length; i++)
            {
                if (result == skipLetters[i].ToCharArray()[0])
                {
                    result++;
                    i = 0;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Computes the letter label after currentName and writes it back to currentName. A1B1 carries
    /// into a trailing number; AABA carries into a second letter. Example A1B1: "B2" becomes "C2",
    /// and a wrap bumps the number. Names that fit neither shape give an empty result.
    /// </summary>
    private void CalculateNextGridName(AxisNameRule mode, ref string currentName, string[] skipLetters, out string result, AxisNameRule CustomizedIncreaseOption, string prefix, string suffix)
    {
        char f, s;
        char first = '0';
        char second = '0';
        result = "";
        bool bIncrease26;

        if (mode == AxisNameRule.A1B1 || CustomizedIncreaseOption == AxisNameRule.A1B1)
        {
            if (currentName.Length == 1)
            {
                f = currentName.ToString()[0];

                first = NextValidLetter(f, skipLetters, out bIncrease26);

                if (bIncrease26)
                {
                    second = '1';
                    result = first.ToString() + second.ToString();
                }
                else
                {
                    result = first.ToString();
                }
            }
            else if (currentName.Length >= 2)
            {
                f = currentName.ToCharArray()[0];
                // Everything after the first character must parse as an integer; otherwise
                // int.Parse throws to the caller, which shows the message.
                int number = int.Parse(currentName.Substring(1, currentName.Length - 1));

                first = NextValidLetter(f, skipLetters, out bIncrease26);

                if (bIncrease26)
                {
                    number++;
                }
                result = first.ToString() + number.ToString();
            }
        }
        else if (mode == AxisNameRule.AABA || CustomizedIncreaseOption == AxisNameRule.AABA)
        {
            if (currentName.Length == 1)
            {
                f = currentName.ToString()[0];

                first = NextValidLetter(f, skipLetters, out bIncrease26);

                if (bIncrease26)
                {
                    second = 'A';
                    result = first.ToString() + second.ToString();
                }
                else
                {
                    result = first.ToString();
                }
            }
            else if (currentName.Length == 2)
            {
                f = currentName.ToCharArray()[0];
                s = currentName.ToCharArray()[1];

                first = NextValidLetter(f, skipLetters, out bIncrease26);

                if (bIncrease26)
                {
                    // Only a carry from the first letter advances the second; "AB" without a carry
                    // becomes "BB".
                    second = NextValidLetter(s, skipLetters, out bIncrease26);
                }
                else
                {
                    second = s;
                }
                result = first.ToString() + second.ToString();
            }
        }
        currentName = result;
        // Prefix and suffix are added only for the returned Custom result; currentName keeps the
        // raw form for the next step.
        if (mode == AxisNameRule.Custom)
        {
            result = prefix + result + suffix;
        }
    }
}
