/*
 * Renames and dimensions a run of straight parallel grids, or of concentric arc grids, lying
 * between two grids the user picks in a plan view. The command loops on picking until the two
 * picks have the same shape and are parallel or concentric. It then collects the grids in the view
 * that lie between them and sorts them by distance from the first pick. These grids get temporary
 * highlight types while the user excludes some of them, and the original types are restored before
 * renaming. All changes after selection run in one manual transaction, which is rolled back on any
 * cancel. The pick point on the first grid chooses which end receives the chained dimension and
 * the overall dimension.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System;
using Autodesk.Revit.UI.Selection;
using System.Windows.Forms;
using Utils;

//重命名两点平行标注
[Regeneration(RegenerationOption.Manual)]
[Transaction(TransactionMode.Manual)]
public class GridTwoPointDimension : IExternalCommand
{
    /// <summary>
    /// Execution runs in stages: pick and validate the two boundary grids, collect and sort the
    /// grids between them, highlight them, let the user drop some, rename them from a start name,
    /// then create the dimensions. The rename stage and the dimension stage both rely on gridList
    /// being in order from the first grid to the last grid.
    /// </summary>
    public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        UIApplication revit = commandData.Application;
        Document doc = revit.ActiveUIDocument.Document;
        // The command runs only in a plan view, because the grid collection and the dimensions
        // both use the active view.
        if (!(doc.ActiveView is ViewPlan))
        {
            messages = "只能在平面视图运行本命令，请切换到楼层平面视图";
            return Result.Failed;
        }
        Selection sel = revit.ActiveUIDocument.Selection;
        Reference refFirstGrid = null;
        Reference refLastGrid = null;
        Grid gridFirst = null;
        Grid gridLast = null;
        List<Grid> gridList;
        GridShape type;
        // Each continue re-prompts for both grids. Each break leaves the loop with gridList filled
        // and type set for the chosen shape.
        while (true)
        {
            try
            {
                refFirstGrid = sel.PickObject(ObjectType.Element, new GridFilter(), "请选择起始轴线");
                gridFirst = doc.GetElement(refFirstGrid) as Grid;
                refLastGrid = sel.PickObject(ObjectType.Element, new GridFilter(), "请选择终止轴线");
                gridLast = doc.GetElement(refLastGrid) as Grid;
            }
            catch (Exception )
            {
                // Esc or right-click during either pick ends the command before any transaction
                // starts, so there is nothing to roll back.
                return Result.Cancelled;
            }

            // gridList is recreated on every pass, so grids collected for a rejected pair do not
            // carry over.
            gridList = new List<Grid>();
            // 获取待统一处理的轴网
            type = GridShape.Line;
            if (gridFirst.IsCurved != gridLast.IsCurved)
            {
                if (MessageBox.Show("起始和终止轴线的形状类型不同，重新选择起始终止轴线吗？", "选择起始终止轴线错误", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    continue;
                }
                return Result.Cancelled;
            }
            if (gridFirst.IsCurved)
            {
                type = GridShape.Arc;
                Arc arc = gridFirst.Curve as Arc;
                Arc arc2 = gridLast.Curve as Arc;
                // Arc centres closer than 0.01 are treated as the same centre, so the two arcs are
                // accepted as concentric.
                if (arc.Center.DistanceTo(arc2.Center) > 0.01)
                {
                    if (MessageBox.Show("起始和终止轴线的圆弧不是同心圆弧，重新选择首尾轴线吗？", "选择起始终止轴线错误", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        continue;
                    }
                    return Result.Cancelled;
                }
                // The collector is limited to the active view, so only grids visible there can
                // join the run. The two picked grids are excluded here and added back after
                // sorting.
                FilteredElementCollector collector = new FilteredElementCollector(doc, doc.ActiveView.Id);
                collector.OfClass(typeof(Grid));
                var exclude = new List<ElementId>();
                exclude.Add(gridFirst.Id);
                exclude.Add(gridLast.Id);
                collector.Excluding(exclude);
                foreach (Element elem in collector)
                {
                    Grid gridOther = elem as Grid;
                    if (!gridOther.IsCurved)
                    {
                        continue;
                    }
                    var arcOther = gridOther.Curve as Arc;
                    // The product of the two radius differences is negative only when the other
                    // radius lies between the two picked radii. With radii 10 and 20, an arc of
                    // radius 15 gives 5 × -5 = -25 and is kept, while an arc of radius 25 gives 15
                    // × 5 = 75 and is skipped. An arc whose radius equals either picked radius
                    // gives 0 and is also kept.
                    if (arcOther.Center.DistanceTo(arc.Center) < 0.01 &&
                        (arcOther.Radius - arc.Radius) * (arcOther.Radius - arc2.Radius) < 0.001)
                    {
                        gridList.Add(gridOther);
                    };
                }
                break;
            }
            Line line = gridFirst.Curve as Line;
            Line line2 = gridLast.Curve as Line;
            // The sine of the angle is near zero for both 0 and 180 degrees, so grids drawn in
            // opposite directions still count as parallel. A 1 degree skew gives about 0.0175 and
            // is rejected, while 0.5 degrees gives about 0.0087 and is accepted.
            if (Math.Sin(line.Direction.AngleTo(line2.Direction)) > 0.01)
            {
                if (MessageBox.Show("起始和终止轴线的不平行，重新选择首尾轴线吗？", "选择起始终止轴线错误", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    continue;
                }
                return Result.Cancelled;
            }
            Line lineUnb = VerTools.CreateUnbound(revit.Application.Create, VerTools.GetCurveEndPoint(line, 0), line.Direction);
            Line line2Unb = VerTools.CreateUnbound(revit.Application.Create, VerTools.GetCurveEndPoint(line2, 0), line2.Direction);
            // Both lines are parallel, so projecting the last grid's start onto the unbounded
            // first line gives the perpendicular gap between the two picked grids.
            var intersectFirst = lineUnb.Project(VerTools.GetCurveEndPoint(line2, 0));
            FilteredElementCollector collectorNotCurved = new FilteredElementCollector(doc, doc.ActiveView.Id);
            collectorNotCurved.OfClass(typeof(Grid));
            var excludeNotCurved = new List<ElementId>();
            excludeNotCurved.Add(gridFirst.Id);
            excludeNotCurved.Add(gridLast.Id);
            collectorNotCurved.Excluding(excludeNotCurved);
            foreach (Element elem in collectorNotCurved)
            {
                var gridOther = elem as Grid;
                if (gridOther.IsCurved)
                {
                    continue;
                }
                var lineOther = gridOther.Curve as Line;
                if (Math.Sin(line.Direction.AngleTo(lineOther.Direction)) > 0.01)
                {
                    continue;
                }
                var xyzFirst = VerTools.GetCurveEndPoint(lineOther, 0);
                var intersectLine = lineUnb.Project(xyzFirst);
                var intersect2Line2 = line2Unb.Project(xyzFirst);
                if (Math.Abs(intersectLine.Distance + intersect2Line2.Distance - intersectFirst.Distance) < 0.01)
                {
                    gridList.Add(gridOther);
                }

            }
            break;
        }

        // 获取待另外设置类型的轴网
        List<GridType> gridTypesNew = new List<GridType>();
        // The transaction starts only after selection succeeds. Type changes, renames and
        // dimensions are all undone together by the rollbacks further down.
        var trans = new Transaction(doc);
        trans.Start("RenameDimMain");

        // distance is kept index-aligned with gridList, so both lists can be sorted together.
        List<double> distance = new List<double>();
        for (int i = 0; i < gridList.Count; i++)
        {
            Grid currGrid = gridList[i];
            if (type == GridShape.Line)
            {
                // For straight grids, the sort key is the perpendicular distance from the first
                // picked grid, taken as the projection onto its unbounded line.
                Line firstLine = VerTools.CreateUnbound(revit.Application.Create, VerTools.GetCurveEndPoint(gridFirst.Curve, 0), (gridFirst.Curve as Line).Direction);
                Line currLine = currGrid.Curve as Line;
                var xyz = VerTools.GetCurveEndPoint(currLine, 0);

                var intersect = firstLine.Project(xyz);
                distance.Add(intersect.Distance);
            }
            else
            {
                //type == GridShape.Arc
                Arc currArc = currGrid.Curve as Arc;
                Arc firstArc = gridFirst.Curve as Arc;
                // Arc grids are ordered by how far their radius is from the first arc's
                // radius. The key is the absolute difference, so the order runs from
                // the first arc toward the last arc either way.
                distance.Add(Math.Abs(firstArc.Radius - currArc.Radius));
            }
        }
        //按距离排序
        double tempD = 0;
        Grid tempG = null;
        // This exchange sort swaps distance and gridList entries together, which leaves the grids
        // ordered by ascending distance from the first grid.
        for (int i = 0; i < distance.Count - 1; i++)
        {
            for (int j = i + 1; j < distance.Count; j++)
            {
                if (distance[i] > distance[j])
                {
                    tempD = distance[i];
                    distance[i] = distance[j];
                    distance[j] = tempD;
                    tempG = gridList[i];
                    gridList[i] = gridList[j];
                    gridList[j] = tempG;
                }
            }
        }
        // The first and last picked grids are added only after sorting, so they always bracket the
        // sorted middle grids at index 0 and at the final index.
        gridList.Insert(0, gridFirst);
        gridList.Add(gridLast);

        // Every grid in the run is switched to a highlight copy of its type so the user can see
        // the run while excluding grids. Types created here are remembered so they can be deleted
        // after the originals are restored.
        foreach (var currGrid in gridList)
        {
            GridType gridTypeOrg = currGrid.GridType;
            bool createnew;
            GridType gridTypeNew = DuplicateHighlightType(gridTypeOrg, doc, out createnew);
            if (createnew)
            {
                gridTypesNew.Add(gridTypeNew);
            }
            currGrid.GridType = gridTypeNew;
        }

        //设置不参与标注的轴线
        var cancel = true;
        // The loop ends only when PickObject throws, which is how right-click or Esc ends the
        // exclusion picks.
        while (cancel)
        {
            Reference refExclude = null;
            try
            {
                refExclude = sel.PickObject(ObjectType.Element, new GridFilter(), "请选择不参与标注的轴线,右键或Esc键结束选择不参与轴线");
            }
            catch (Exception )
            {
                cancel = false;
                continue;
            }
            Grid gridExclude = doc.GetElement(refExclude) as Grid;
            // Picks whose shape differs from the run are ignored. Picks not in gridList fall
            // through the search without effect.
            if (gridFirst.IsCurved != gridExclude.IsCurved)
            {
                continue;
            }
            foreach (var currGrid in gridList)
            {
                if (currGrid.Id.IntegerValue.Equals(gridExclude.Id.IntegerValue))
                {
                    var gridOrgType = GetOriginType(currGrid.GridType, doc);
                    currGrid.GridType = gridOrgType;
                    // Removing a grid during the foreach is followed at once by break, so the
                    // enumeration never continues over the changed list.
                    gridList.Remove(currGrid);
                    break;
                }
            }
        }
        //重命名起始轴线名称
        FormStartGridName startGridName;
        List<ElementId> idsExceptForNameList;
        while (true)
        {
            startGridName = new FormStartGridName();
            // Cancelling the start-name form rolls back everything, including the highlight types.
            if (startGridName.ShowDialog() == DialogResult.Cancel)
            {
                trans.RollBack();
                return Result.Cancelled;
            }
            idsExceptForNameList = new List<ElementId>();
            // Each pass puts every listed grid back on its original type first, so the highlight
            // types are unused when they are deleted. On later passes the types are already
            // original, and GetOriginType returns them unchanged.
            foreach (var currGrid in gridList)
            {
                GridType gridTypeOrgRename = GetOriginType(currGrid.GridType, doc);
                currGrid.GridType = gridTypeOrgRename;
                idsExceptForNameList.Add(currGrid.Id);
            }
            ElementSet eSet = revit.Application.Create.NewElementSet();
            foreach (GridType currGridType in gridTypesNew)
            {
                eSet.Insert(currGridType);
            }
            VerTools.DeleteElements(doc, eSet);
            // Clearing the list stops later passes of this loop from trying to delete the same
            // types again.
            gridTypesNew.Clear();
            // Choosing not to rename skips straight to dimensioning, with the grids already
            // restored to their original types.
            if (startGridName.notRename)
            {
                break;
            }
            //名称重复判断、处理
            FilteredElementCollector collectorCheckDuplicateNames = new FilteredElementCollector(doc);
            collectorCheckDuplicateNames.OfClass(typeof(Grid));
            collectorCheckDuplicateNames.Excluding(idsExceptForNameList);

            var duplicatedGridList = new List<Grid>();
            var duplicatedGNList = new List<string>();
            var renameToAdjustNameList = new List<string>();
            string strCurrLetter = startGridName.letter;
            for (int i = 0; i < gridList.Count; i++)
            {
                string strRenamed = null;
                if (startGridName.IsNumber)
                {
                    // In number mode, names count up from the entered number. For example, prefix
                    // "A-", number 3 and an empty suffix give A-3, A-4 and A-5 along the sorted
                    // run.
                    strRenamed = startGridName.vPrefix + (Convert.ToInt32(startGridName.number) + i).ToString() + startGridName.vSuffix;
                }
                else
                {
                    if (i == 0)
                    {
                        strRenamed = startGridName.vPrefix + startGridName.letter + startGridName.vSuffix;
                    }
                    else
                    {
                        string[] str1Exclude = new string[] { "I", "O", "Z" };
                        // strCurrLetter is passed by ref, so each call continues from the letter
                        // produced by the previous one. I, O and Z are passed as letters to
                        // exclude.
                        RectangularGridCommand.CalculateNextGridName(2, ref strCurrLetter, str1Exclude, out strRenamed, startGridName.letterIncreaseOption, startGridName.vPrefix, startGridName.vSuffix);
                    }

                }
                renameToAdjustNameList.Add(strRenamed);
                // For each planned name, only the first existing grid that already carries it is
                // recorded, so duplicatedGridList and duplicatedGNList stay index-aligned.
                foreach (Element elemGrid in collectorCheckDuplicateNames)
                {
                    if (!elemGrid.Name.Equals(strRenamed))
                    {
                        continue;
                    }
                    Grid g = elemGrid as Grid;
                    duplicatedGridList.Add(g);
                    duplicatedGNList.Add(strRenamed);
                    break;
                }
            }
            // stat starts at 0, so the branch that renames other grids also runs when there are no
            // duplicates, with an empty duplicate list.
            int stat = 0;//0替换    1重命名

            if (duplicatedGridList.Count > 0)
            {
                string stringLog = null;
                for (int i = 0; i < duplicatedGNList.Count; i++)
                {
                    stringLog = stringLog + duplicatedGNList[i] + ";  ";
                }
                TaskDialog taskdialog = new TaskDialog("轴网两点重命名标注");
                taskdialog.MainInstruction = "即将改名轴线与其它轴线同名，请选择如何避免轴线同名";
                taskdialog.MainContent = "Revit模型中，不允许轴线同名。重命名后" + duplicatedGNList.Count.ToString() + "条轴线名称与其它轴线重名。\r\n" + stringLog;
                taskdialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, "替换其它轴线名称", "其它轴线将被修改(加数字后缀）");
                taskdialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, "重新定义起始轴线名", "通过修改起始轴线号");

                TaskDialogResult result = taskdialog.Show();
                if (TaskDialogResult.CommandLink1 == result)
                {
                    stat = 0;
                }
                else if (TaskDialogResult.CommandLink2 == result)
                {
                    stat = 1;
                    // Choosing to redefine the start name goes back to the form without renaming
                    // anything.
                    continue;
                }
                else if (TaskDialogResult.Cancel == result)
                {
                    trans.RollBack();
                    return Result.Cancelled;
                }
            }
            if (stat == 0)
            {
                foreach (Grid dupGrid in duplicatedGridList)
                {
                    int k = 1;
                    // The suffix number starts at 1 and counts up until no grid has that name. If
                    // "A 1" already exists, the clashing grid "A" becomes "A 2".
                    while (GridTools.GetGridByName(doc, dupGrid.Name + " " + k.ToString()) != null)
                    {
                        k = k + 1;
                    }
                    if (stat == 0)
                    {
                        dupGrid.Name = dupGrid.Name + " " + k.ToString();
                    }
                }
                //重命名过程中有在重命名后名称与被重命名前名称相同
                bool duplicateRenamed = false;
                // A listed grid whose current name equals any planned name is given a temporary
                // name ending in "GLSrenameDim". This keeps the final assignment below from
                // hitting a name another listed grid still holds.
                for (int i = 0; i < gridList.Count; i++)
                {
                    for (int j = 0; j < renameToAdjustNameList.Count; j++)
                    {
                        if (gridList[i].Name.Equals(renameToAdjustNameList[j]))
                        {
                            gridList[i].Name = gridList[j].Name + "GLSrenameDim";
                            duplicateRenamed = true;
                            break;
                        }
                    }
                }
                if (duplicatedGridList.Count > 0 || duplicateRenamed)
                {
                    doc.Regenerate();
                }
            }
            // Names are assigned in the sorted order, so the start name goes on the first picked
            // grid and the names advance toward the last picked grid.
            for (int i = 0; i < gridList.Count; i++)
            {
                Grid grid = gridList[i];
                grid.Name = renameToAdjustNameList[i];
            }
            break;
        }

        //标注
        ReferenceArray reArr1 = revit.Application.Create.NewReferenceArray();
        ReferenceArray reArr2 = revit.Application.Create.NewReferenceArray();
        // The point where the first grid was clicked decides which of its ends counts as the start
        // side for the dimensions.
        XYZ xyzPick = refFirstGrid.GlobalPoint;
        XYZ StartPoint = null;
        XYZ StartPoint2 = null;

        //定义标注位置
        var firstEnd0 = VerTools.GetCurveEndPoint(gridFirst.Curve, 0);
        var firstEnd1 = VerTools.GetCurveEndPoint(gridFirst.Curve, 1);
        if (xyzPick.DistanceTo(firstEnd0) < xyzPick.DistanceTo(firstEnd1))
        {
            StartPoint = firstEnd0;
            StartPoint2 = firstEnd1;
        }
        else
        {
            StartPoint = firstEnd1;
            StartPoint2 = firstEnd0;
        }

        XYZ pointDim = null;
        //标注路径A
        Line lineA = null;
        //标注路径B
        Line lineB = null;
        IntersectionResult intrstResult = null;
        SetComparisonResult rvtResult;
        if (type == GridShape.Line)
        {
            // Z crossed with the grid's direction gives a horizontal direction perpendicular to
            // the grid, along which the dimension lines run.
            pointDim = XYZ.BasisZ.CrossProduct(StartPoint - StartPoint2);
            // && binds tighter than ||, so this reads as both sides, or one side with dimOpposite
            // 0, meaning the end nearest the click.
            if (startGridName.dimSide == 2 || startGridName.dimSide == 1 && startGridName.dimOpposite == 0)
            {
                // Both offsets are multiplied by the view scale, so their spacing on the printed
                // sheet stays the same at any view scale. The chain dimension sits at twice the
                // offset of the overall dimension, measured inward from the grid end.
                XYZ xyzOrigin = StartPoint + (0.06561679790026247 * doc.ActiveView.Scale * (StartPoint2 - StartPoint).Normalize());
                Line lineUnbound = VerTools.CreateUnbound(revit.Application.Create, xyzOrigin, pointDim);
                // Projecting the last grid's start onto the perpendicular gives the far end of a
                // bounded line that reaches exactly from the first grid to the last.
                intrstResult = lineUnbound.Project(VerTools.GetCurveEndPoint(gridLast.Curve, 0));
                XYZ xyzEnd = intrstResult.XYZPoint;
                lineA = VerTools.CreateLineBound(revit.Application.Create, xyzOrigin, xyzEnd);
                reArr1.Append(refFirstGrid);
                // Index 0 is the first grid, which is already referenced through refFirstGrid.
                // Only grids whose curves the bounded dimension line crosses are added, so grids
                // too short to reach this offset are left out of the chain.
                for (int i = 1; i < gridList.Count; i++)
                {
                    Line gridLine = gridList[i].Curve as Line;
                    rvtResult = lineA.Intersect(gridLine);
                    if (rvtResult == SetComparisonResult.Overlap)
                    {
                        reArr1.Append(new Reference(gridList[i]));
                    }
                }
                doc.Create.NewDimension(doc.ActiveView, lineA, reArr1);

                // The second, shorter-offset line carries only the first and last grids, which
                // gives the overall dimension.
                xyzOrigin = StartPoint + (0.03280839895013123 * doc.ActiveView.Scale * (StartPoint2 - StartPoint).Normalize());
                lineUnbound = VerTools.CreateUnbound(revit.Application.Create, xyzOrigin, pointDim);
                intrstResult = lineUnbound.Project(VerTools.GetCurveEndPoint(gridLast.Curve, 0));
                xyzEnd = intrstResult.XYZPoint;
                lineB = VerTools.CreateLineBound(revit.Application.Create, xyzOrigin, xyzEnd);
                reArr2.Append(refFirstGrid);
                reArr2.Append(refLastGrid);
                doc.Create.NewDimension(doc.ActiveView, lineB, reArr2);
            }
            if (startGridName.dimSide == 2 || startGridName.dimSide == 1 && startGridName.dimOpposite == 1)
            {
                XYZ xyzOrigin = StartPoint2 + (0.06561679790026247 * doc.ActiveView.Scale * (StartPoint - StartPoint2).Normalize());
                Line lineUnbound = VerTools.CreateUnbound(revit.Application.Create, xyzOrigin, pointDim);
                intrstResult = lineUnbound.Project(VerTools.GetCurveEndPoint(gridLast.Curve, 0));
                XYZ xyzEnd = intrstResult.XYZPoint;
                lineA = VerTools.CreateLineBound(revit.Application.Create, xyzOrigin, xyzEnd);
                // The arrays are cleared here because the near-end branch may already have filled
                // them when both sides are dimensioned.
                reArr1.Clear();
                reArr1.Append(refFirstGrid);
                for (int i = 1; i < gridList.Count; i++)
                {
                    Line gridLine = gridList[i].Curve as Line;
                    rvtResult = lineA.Intersect(gridLine);
                    if (rvtResult == SetComparisonResult.Overlap)
                    {
                        reArr1.Append(new Reference(gridList[i]));
                    }
                }
                doc.Create.NewDimension(doc.ActiveView, lineA, reArr1);

                xyzOrigin = StartPoint2 + (0.03280839895013123 * doc.ActiveView.Scale * (StartPoint - StartPoint2).Normalize());
                lineUnbound = VerTools.CreateUnbound(revit.Application.Create, xyzOrigin, pointDim);
                intrstResult = lineUnbound.Project(VerTools.GetCurveEndPoint(gridLast.Curve, 0));
                xyzEnd = intrstResult.XYZPoint;
                lineB = VerTools.CreateLineBound(revit.Application.Create, xyzOrigin, xyzEnd);
                reArr2.Clear();
                reArr2.Append(refFirstGrid);
                reArr2.Append(refLastGrid);
                doc.Create.NewDimension(doc.ActiveView, lineB, reArr2);
            }
        }
        else if (type == GridShape.Arc)
        {
            var arcStart = gridFirst.Curve as Arc;
            var arcEnd = gridLast.Curve as Arc;
            if (startGridName.dimSide == 2 || startGridName.dimSide == 1 && startGridName.dimOpposite == 0)
            {
                XYZ gridPoint;
                if (xyzPick.DistanceTo(firstEnd0) < xyzPick.DistanceTo(firstEnd1))
                {
                    gridPoint = firstEnd0;
                }
                else
                {
                    gridPoint = firstEnd1;
                }
                // For arcs, Z crossed with the vector toward the centre gives the tangent at the
                // arc end.
                pointDim = XYZ.BasisZ.CrossProduct(arcStart.Center - gridPoint).Normalize();
                XYZ stPoint = gridPoint + 0.2 * pointDim;//起始点延长线上的一个点
                Line radiusLine = VerTools.CreateLineBound(revit.Application.Create, arcStart.Center, stPoint);//起始点所在半径直线
                rvtResult = radiusLine.Intersect(gridFirst.Curve);//判断是否与起始点线相交
                // The radius line through a point a short step of 0.2 along the tangent crosses
                // the arc only if the tangent points back along the arc. When it does not cross,
                // the tangent is reversed, so the offset always moves inward from the arc end.
                if (rvtResult != SetComparisonResult.Overlap)
                {
                    pointDim = (arcStart.Center - gridPoint).CrossProduct(XYZ.BasisZ).Normalize();
                }
                stPoint = gridPoint + 0.06561679790026247 * doc.ActiveView.Scale * pointDim;
                XYZ gridPoint2;
                if (xyzPick.DistanceTo(firstEnd0) < xyzPick.DistanceTo(firstEnd1))
                {
                    gridPoint2 = VerTools.GetCurveEndPoint(gridLast.Curve, 0);
                }
                else
                {
                    gridPoint2 = VerTools.GetCurveEndPoint(gridLast.Curve, 1);
                }
                pointDim = XYZ.BasisZ.CrossProduct(arcStart.Center - gridPoint2).Normalize();
                XYZ point3 = gridPoint2 + 0.2 * pointDim;
                radiusLine = VerTools.CreateLineBound(revit.Application.Create, arcStart.Center, point3);
                rvtResult = radiusLine.Intersect(gridLast.Curve);
                if (rvtResult != SetComparisonResult.Overlap)
                {
                    pointDim = (arcStart.Center - gridPoint2).CrossProduct(XYZ.BasisZ).Normalize();
                }
                XYZ point4 = gridPoint2 + 0.06561679790026247 * doc.ActiveView.Scale * pointDim;
                XYZ dimDirection;
                // In both cases dimDirection points from the smaller-radius arc's offset point
                // toward the larger-radius one. The dimension line therefore runs the same way
                // whichever arc was picked first.
                if (arcStart.Radius > arcEnd.Radius)
                {
                    dimDirection = stPoint - point4;
                }
                else
                {
                    dimDirection = point4 - stPoint;
                }
                // All grids in the run, the first and last included, are referenced on this line
                // through point4.
                Line dimLine = VerTools.CreateUnbound(revit.Application.Create, point4, dimDirection);
                reArr1.Clear();
                foreach (Grid currGrid in gridList)
                {
                    reArr1.Append(new Reference(currGrid));
                }
                doc.Create.NewDimension(doc.ActiveView, dimLine, reArr1);

                // The overall line runs parallel to the chain line. It is placed at half the
                // offset from the first arc's end, using the tangent direction last computed at
                // the last arc.
                XYZ totalOrigin = gridPoint + 0.03280839895013123 * doc.ActiveView.Scale * pointDim;
                dimLine = VerTools.CreateUnbound(revit.Application.Create, totalOrigin, dimDirection);
                reArr1.Clear();
                reArr1.Append(refFirstGrid);
                reArr1.Append(refLastGrid);
                doc.Create.NewDimension(doc.ActiveView, dimLine, reArr1);
            }
            // This mirrors the branch above, with the first and last arcs' opposite ends used in
            // place of the ends near the click.
            if (startGridName.dimSide == 2 || startGridName.dimSide == 1 && startGridName.dimOpposite == 1)
            {
                XYZ gridPoint;
                if (xyzPick.DistanceTo(firstEnd0) < xyzPick.DistanceTo(firstEnd1))
                {
                    gridPoint = firstEnd1;
                }
                else
                {
                    gridPoint = firstEnd0;
                }
                pointDim = XYZ.BasisZ.CrossProduct(arcStart.Center - gridPoint).Normalize();
                XYZ stPoint = gridPoint + 0.2 * pointDim;//起始点延长线上的一个点
                Line radiusLine = VerTools.CreateLineBound(revit.Application.Create, arcStart.Center, stPoint);//起始点所在半径直线
                rvtResult = radiusLine.Intersect(gridFirst.Curve);//判断是否与起始点线相交
                if (rvtResult != SetComparisonResult.Overlap)
                {
                    pointDim = (arcStart.Center - gridPoint).CrossProduct(XYZ.BasisZ).Normalize();
                }
                stPoint = gridPoint + 0.06561679790026247 * doc.ActiveView.Scale * pointDim;
                XYZ gridPoint2;
                if (xyzPick.DistanceTo(firstEnd0) < xyzPick.DistanceTo(firstEnd1))
                {
                    gridPoint2 = VerTools.GetCurveEndPoint(gridLast.Curve, 1);
                }
                else
                {
                    gridPoint2 = VerTools.GetCurveEndPoint(gridLast.Curve, 0);
                }
                pointDim = XYZ.BasisZ.CrossProduct(arcStart.Center - gridPoint2).Normalize();
                XYZ point3 = gridPoint2 + 0.2 * pointDim;
                radiusLine = VerTools.CreateLineBound(revit.Application.Create, arcStart.Center, point3);
                rvtResult = radiusLine.Intersect(gridLast.Curve);
                if (rvtResult != SetComparisonResult.Overlap)
                {
                    pointDim = (arcStart.Center - gridPoint2).CrossProduct(XYZ.BasisZ).Normalize();
                }
                XYZ point4 = gridPoint2 + 0.06561679790026247 * doc.ActiveView.Scale * pointDim;
                XYZ dimDirection;
                if (arcStart.Radius > arcEnd.Radius)
                {
                    dimDirection = stPoint - point4;
                }
                else
                {
                    dimDirection = point4 - stPoint;
                }
                Line dimLine = VerTools.CreateUnbound(revit.Application.Create, point4, dimDirection);
                reArr1.Clear();
                foreach (Grid currGrid in gridList)
                {
                    reArr1.Append(new Reference(currGrid));
                }
                doc.Create.NewDimension(doc.ActiveView, dimLine, reArr1);

                XYZ totalOrigin = gridPoint + 0.03280839895013123 * doc.ActiveView.Scale * pointDim;
                dimLine = VerTools.CreateUnbound(revit.Application.Create, totalOrigin, dimDirection);
                reArr1.Clear();
                reArr1.Append(refFirstGrid);
                reArr1.Append(refLastGrid);
                doc.Create.NewDimension(doc.ActiveView, dimLine, reArr1);
            }
        }

        // The grid renames, type restores and dimensions become permanent only here.
        trans.Commit();
        return Result.Succeeded;
    }
    /// <summary>
    /// A highlight type is found or created by appending "GLSHIGHLIGHT" to the original type name.
    /// Repeated calls for grids sharing a type reuse the same copy. created is true only when a new
    /// copy was made, so the caller records each copy once for later deletion.
    /// </summary>
    private GridType DuplicateHighlightType(GridType gridType, Document doc, out bool created)
    {
        created = false;
        var str = "GLSHIGHLIGHT";
        GridType gridTypeNew = GridTools.GetGridTypeByName(doc, gridType.Name + str);
        if (gridTypeNew == null)
        {
            gridTypeNew = gridType.Duplicate(gridType.Name + str) as GridType;
            Parameter pWeight = gridTypeNew.get_Parameter(BuiltInParameter.INSTANCE_GRID_LWEIGHT_PARAM);
            int currentW = pWeight.AsInteger();
            // The copy's grid line weight is raised by 255 over the original's integer value,
            // which is what makes highlighted grids look different from the rest.
            pWeight.Set(currentW + 255);
            created = true;
        }
        return gridTypeNew;
    }

    /// <summary>
    /// This reverses DuplicateHighlightType by removing the "GLSHIGHLIGHT" suffix and looking up
    /// the type with the remaining name. A type without the suffix is returned unchanged, so
    /// calling this on a grid already on its original type does nothing.
    /// </summary>
    private GridType GetOriginType(GridType highlightGridType, Document doc)
    {
        var str = "GLSHIGHLIGHT";
        string name = highlightGridType.Name;
        if (!name.EndsWith(str))
        {
            return highlightGridType;
        }
        string strOrg = name.Substring(0, name.Length - str.Length);
        GridType gridType = GridTools.GetGridTypeByName(doc, strOrg);

        return gridType;
    }
}
