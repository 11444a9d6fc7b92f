/*
 * Builds a rectangular set of Revit grid lines from span lists entered in a dialog, optionally
 * dimensions them in every floor plan, then rotates the whole set about the picked insertion
 * point. CreateGrids first collects grid type names and linear dimension type names for the
 * ForGridNet dialog. It turns the dialog's span lists into sorted OneAxis offsets in feet for both
 * directions, and checks the planned names against grids already in the model before asking where
 * to place the set. Grids, their bubble types and dimensions are created in one transaction, and
 * the rotation runs in a second transaction after the first commits. SetXGridType and SetYGridType
 * choose one of four bubble-visibility grid types for each line, while CalculateNextGridName and
 * NextValidLetter produce the lettered name sequence for the horizontal lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Architecture;

/// <summary>
/// Manual transaction mode is needed because CreateGrids starts and commits its own Transaction
/// objects.
/// </summary>
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class RectangularGridCommand : IExternalCommand
{
    /// <summary>
    /// Revit calls this entry point. It returns Cancelled without touching the document when the
    /// license check fails; otherwise CreateGrids supplies both the result and any message.
    /// </summary>
    public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        if (!License . HaveLicense ( ) ) 
        {
            return Result.Cancelled;
        }
        return CreateGrids(commandData, ref messages);
    }

    /// <summary>
    /// Runs the whole command: the dialog loop, name-conflict handling, the placement pick,
    /// creation of grids and dimensions, and rotation. It returns Cancelled when the user leaves
    /// the dialog, the conflict prompt or the insertion pick. It returns Failed with the exception
    /// text in messages when anything throws inside the transaction block, and Succeeded otherwise.
    /// </summary>
    internal Result CreateGrids(ExternalCommandData commandData, ref string messages)
    {
        UIApplication uiapp = commandData.Application;
        Document doc= uiapp.ActiveUIDocument.Document;
        FilteredElementCollector collectorGrids = new FilteredElementCollector(doc);
        collectorGrids.OfClass(typeof(GridType));
        List<string> strGridsNames_List = new List<string>();
        // Grid types whose name ends in one of these suffixes are left out of the list offered in
        // the dialog.
        System.Collections.Generic.List<string> Existing = Utils.GridTools.GetAllBubbleSuffix();
        
        string gridname = null;
        int ilastSpace = 0;
        string suffix = null;
        bool IsInvalid = false;
        foreach (Autodesk.Revit.DB.Element ele2 in collectorGrids)
        {
            gridname = ele2.Name;
            // The suffix runs from the last space to the end of the name, space included, and must
            // equal an entry exactly. For a name "Type A X" the suffix compared is " X". A name
            // with no space is always listed.
            ilastSpace = gridname.LastIndexOf(' ');
            if (ilastSpace != -1)
            {
                suffix = gridname . Substring (ilastSpace, gridname.Length - ilastSpace);
                IsInvalid = false;
                for (int j = 0; j < Existing.Count; j++)
                {
                    if (suffix == Existing[j])
                    {
                        IsInvalid = true;
                        break;
                    }
                }
            }
            // This reset covers names without a space. Without it, such a name would inherit the
            // flag left by the previous type in the loop.
            if (ilastSpace == -1)
            {
                IsInvalid = false;
            }

            if (!IsInvalid)
            {
                strGridsNames_List.Add(ele2.Name);
            }
        }

        #region
        // Only linear dimension types are offered, which matches the linear lookup by name made
        // with the dialog's choice before dimensioning.
        FilteredElementCollector collectorDimTypes = new FilteredElementCollector(doc);
        collectorDimTypes.OfClass(typeof(DimensionType));
        List<string> strDimTypesNames_List = new List<string>();
        foreach (Autodesk.Revit.DB.Element ele in collectorDimTypes)
        {
            // The collector is filtered by class, so every element here is a DimensionType.
            DimensionType dimType = ele as DimensionType;
            //获取线性标注类型
            if (dimType.StyleType == DimensionStyleType.Linear)
            {
                strDimTypesNames_List.Add(ele.Name);
            }

        }
        #endregion


        // The Revit process's main window handle parents the dialog through OTWindowHandle each
        // time it is shown.
        System.Diagnostics.Process cp = System.Diagnostics.Process.GetCurrentProcess();
        IntPtr handle = cp.MainWindowHandle;

        // One dialog instance is reused on every pass of the loops below. Spans, names, options
        // and rotateAngle read later therefore all come from this same object.
        ForGridNet grid = new ForGridNet(strGridsNames_List, strDimTypesNames_List);
        DialogResult dlgRes;
        Selection sel = commandData.Application.ActiveUIDocument.Selection;
        XYZ pt1, pt2,diff;
        double dAngDegree;
        List<OneAxis> xGridLines;
        List<OneAxis> yGridLines;
        List<string> samenamegrid;
        int dealWithMethod;
        TaskDialogResult tResult;
        // The whole definition step repeats while the user picks the third link of the
        // name-conflict prompt. The redefined grid is then recomputed and rechecked before
        // anything is created.
        do
        {
            // A Retry result asks for the rotation angle to be picked on screen. The dialog is
            // reopened after each pair of picks until it returns something else.
            dlgRes = grid.ShowDialog(new OTWindowHandle(handle));
            //调整方位角度
            while (dlgRes == DialogResult.Retry)
            {
                pt1 = sel.PickPoint(ObjectSnapTypes.Endpoints | ObjectSnapTypes.Midpoints | ObjectSnapTypes.Intersections | ObjectSnapTypes.Centers, "点击方位角度的第一点");
                pt2 = sel.PickPoint(ObjectSnapTypes.Endpoints | ObjectSnapTypes.Midpoints | ObjectSnapTypes.Intersections | ObjectSnapTypes.Centers, "点击方位角度的第二点");
                // AngleTo gives an unsigned angle from 0 to π against the X axis. Flipping the
                // sign when the direction points downward makes the result a signed angle between
                // -180 and 180 degrees. For example, pt1 (0,0) to pt2 (1,-1) measures 45 degrees
                // and is stored as -45.
                diff = pt2 - pt1;
                dAngDegree = diff.AngleTo(new XYZ(1, 0, 0)) * 180 / Math.PI;
                if (diff.Y < 0)
                    dAngDegree = -dAngDegree;
                grid.rotateAngle = dAngDegree;
             
                dlgRes = grid.ShowDialog(new OTWindowHandle(handle));
            } 

            // Any result other than OK, Cancel included, ends the command before a transaction
            // starts.
            if (dlgRes != DialogResult.OK)
                return Result.Cancelled;
            List<OneAxis> xGridUpLines = new List<OneAxis>();
            List<OneAxis> xGridDownLines = new List<OneAxis>();
            xGridLines = new List<OneAxis>();
            xGridUpLines.Clear();
            xGridDownLines.Clear();
            xGridLines.Clear();
            // Each span entry is added repeat times, and offsets accumulate from the first line;
            // dividing millimetres by 304.8 gives Revit's internal feet. Spans 6000 × 2 then 4500
            // × 1 give offsets 19.685, 39.370 and 54.134 ft. Up-side lines are typed XSpanUp only
            // when down-side spans also exist; with one side alone, every line is full length.
            double dSumLength = 0;

            for (int i = 0; i < grid.xSpanUps.Count; i++)
            {
                for (int j2 = 0; j2 < grid.xSpanUps[i].repeat; j2++)
                {
                    OneAxis oneAxis = new OneAxis();
                    dSumLength = dSumLength + grid.xSpanUps[i].span;
                    oneAxis.distToFirst = dSumLength / 304.8000;
                    if (grid.xSpanDowns.Count == 0)
                    {
                        oneAxis.type = SpanType.XSpanFull;
                    }
                    else
                    {
                        oneAxis.type = SpanType.XSpanUp;
                    }
                    xGridUpLines.Add(oneAxis);
                }
            }
            // Down-side offsets restart from zero because both sides are measured from the same
            // first line.
            dSumLength = 0;

            for (int i = 0; i < grid.xSpanDowns.Count; i++)
            {
                for (int j = 0; j < grid.xSpanDowns[i].repeat; j++)
                {
                    OneAxis oneAxis = new OneAxis();
                    dSumLength = dSumLength + grid.xSpanDowns[i].span;
                    oneAxis.distToFirst = dSumLength / 304.8000;
                    if (grid.xSpanUps.Count == 0)
                    {
                        oneAxis.type = SpanType.XSpanFull;
                    }
                    else
                    {
                        oneAxis.type = SpanType.XSpanDown;
                    }
                    xGridDownLines.Add(oneAxis);
                }
            }
            // The merged list starts with all up-side lines, and each down-side line is then
            // folded in. A down line within 0.01 ft (about 3 mm) of an existing line is treated as
            // the same line shared by both sides. That entry becomes full length and no new entry
            // is added, so spans 6000 on top and 6000 below produce one full line at 19.685 ft.
            xGridLines.AddRange(xGridUpLines);
            int addPos = 0;
            bool bEqual = false;
            for (int i = 0; i < xGridDownLines.Count; i++)
            {
                OneAxis to = xGridDownLines[i];
                bEqual = false;
                for (int j = 0; j < xGridLines.Count; j++)
                {
                    if (Math.Abs(to.distToFirst - xGridLines[j].distToFirst) < 0.01000)
                    {
                        /////////skip  
                        xGridLines[j].type = SpanType.XSpanFull;
                        bEqual = true;
                        break;
                    }
                    else
                    { 
                        // These branches only choose a tentative insertion index. The list is
                        // sorted with GridComparer right after merging, so the final order is
                        // whatever that comparer gives.
                        if (j == 0)
                        {
                            if (to.distToFirst - xGridLines[0].distToFirst < 0.01000)
                            {
                                addPos = 0;
                            }
                            else
                                 if (xGridLines.Count == 1)
                            {
                                addPos = 1;
                            }
                        }
                        else    
                       if(j < xGridLines.Count -1)
                        {
                            if ((to.distToFirst - xGridLines[j].distToFirst > 0.1000) && (to.distToFirst < xGridLines[j + 1 ].distToFirst))
                            {
                                addPos = j;
                                break;
                            }
                            else
                                continue;
                             
                        }
                        else
                                 if (j == xGridLines.Count -1 )
                        {
                            addPos = xGridLines.Count ;
                        }  
                    }
                }
                
                if (!bEqual)
                {
                    xGridLines.Insert(addPos, to);
                }
         
            }
            // After sorting, the last entry is forced to full length. Its offset becomes the
            // rectangle's overall width, and the overall dimensions reference it. At least one
            // span is assumed, because indexing Count - 1 on an empty list throws.
            xGridLines.Sort(new GridComparer());
            xGridLines[xGridLines.Count - 1].type = SpanType.XSpanFull;
            List<OneAxis> yGridLeftLines = new List<OneAxis>();
            List<OneAxis> yGridRightLines = new List<OneAxis>();
            yGridLines = new List<OneAxis>();
            yGridLeftLines.Clear();
            yGridRightLines.Clear();
            yGridLines.Clear();
            dSumLength = 0;

            for (int i = 0; i < grid.ySpanLefts.Count; i++)
            {
                for (int j = 0; j < grid.ySpanLefts[i].repeat; j++)
                {
                    OneAxis oneAxis = new OneAxis();
                    dSumLength = dSumLength + grid.ySpanLefts[i].span;
                    oneAxis.distToFirst = dSumLength / 304.8000;
                    if (grid.ySpanRights.Count == 0)
                    {
                        oneAxis.type = SpanType.YSpanFull;
                    }
                    else
                    {
                        oneAxis.type = SpanType.YSpanLeft;
                    }
                    yGridLeftLines.Add(oneAxis);
                }
            }
            dSumLength = 0;

            for (int i = 0; i < grid.ySpanRights.Count; i++)
            {
                for (int j = 0; j < grid.ySpanRights[i].repeat; j++)
                {
                    OneAxis oneAxis = new OneAxis();
                    dSumLength = dSumLength + grid.ySpanRights[i].span;
                    oneAxis.distToFirst = dSumLength / 304.8000;
                    if (grid.ySpanLefts.Count == 0)
                    {
                        oneAxis.type = SpanType.YSpanFull;
                    }
                    else
                    {
                        oneAxis.type = SpanType.YSpanRight;
                    }
                    yGridRightLines.Add(oneAxis);
                }
            }
            // The Y direction repeats the same merge with left and right spans in place of up and
            // down, using the same 0.01 ft match.
            yGridLines.AddRange(yGridLeftLines);
            addPos = 0;
            bEqual = false;
            for (int i = 0; i < yGridRightLines.Count; i++)
            {
                OneAxis to = yGridRightLines[i];
                bEqual = false;
                for (int j = 0; j < yGridLines.Count; j++)
                {
                    if (Math.Abs(to.distToFirst - yGridLines[j].distToFirst) < 0.01000)
                    {
                        /////////skip  
                        yGridLines[j].type = SpanType.YSpanFull;
                        bEqual = true;
                        break;
                    }
                    else
                    {
                        if (j == 0)
                        {
                            if (to.distToFirst - yGridLines[0].distToFirst < 0.01000)
                            {
                                addPos = 0;
                            }
                            else
                                 if (yGridLines.Count == 1)
                            {
                                addPos = 1;
                            }
                        }
                        else if (j < yGridLines.Count - 1)
                        {
                            if ((to.distToFirst - yGridLines[j].distToFirst > 0.1000) && (to.distToFirst < yGridLines[j + 1].distToFirst))
                            {
                                addPos = j;
                                break;
                            }
                            else
                                continue;

                        }
                        else if (j == yGridLines.Count - 1)
                        {
                            addPos = yGridLines.Count;
                        }
                    }
                }
                if (!bEqual)
                {
                    yGridLines.Insert(addPos, to);
                } 
            }
            yGridLines.Sort(new GridComparer());
            // As with X, the last horizontal line is forced to full length and its offset becomes
            // the rectangle's height.
            yGridLines[yGridLines.Count - 1].type = SpanType.YSpanFull;
            // Every existing grid name is compared with the names this grid set will use, and each
            // match is recorded once per direction because of the breaks. An existing name that
            // matches both an X and a Y name is recorded twice.
            FilteredElementCollector collectorExistingGrid = new FilteredElementCollector(doc);
            collectorExistingGrid.OfClass(typeof(Grid));
            string strElementName = null;
            samenamegrid = new List<string>();
            foreach (Element ele4 in collectorExistingGrid)
            {
                strElementName = ele4.Name;
                // The <= bound checks Count + 1 names: the start line plus one per span line. For
                // example, start number 1 with four span lines checks "1" to "5", the same names
                // given at creation.
                for (int i = 0; i <= xGridLines.Count; i++)
                {
                    string Xname;
                    // XAxisLabelMode 0 gives bare numbers; any other mode wraps the number in
                    // strXPrefix and strXSuffix.
                    if (grid.XAxisLabelMode == 0)
                    {
                        Xname = (grid.nHStartName + i).ToString();
                    }
                    else
                    {
                        Xname = grid.strXPrefix + (grid.nHStartName + i).ToString() + grid.strXSuffix;
                    }
                    if (strElementName == Xname)
                    {
                        samenamegrid.Add(Xname);
                        break;
                    }
                }
                string currentname = "";
                // Index 0 is the start name. Each later name comes from CalculateNextGridName,
                // which advances currentname in place, so this loop regenerates exactly the
                // sequence that creation uses later. currentname keeps the bare letter code, while
                // Yname may carry a prefix and suffix.
                for (int i = 0; i <= yGridLines.Count; i++)
                {
                    string Yname = null;
                    if (i == 0)
                    {
                        // Modes 0 and 1 use the start name bare and mode 2 wraps it. Any other
                        // mode leaves Yname null for the start line in this check.
                        if (grid.YAxisLabelMode == 0 || grid.YAxisLabelMode == 1)
                        {
                            Yname = grid.strVStartName;
                        }
                        else if (grid.YAxisLabelMode == 2)
                        {
                            Yname = grid.strYPrefix + grid.strVStartName + grid.strYSuffix;
                        }
                        currentname = grid.strVStartName;
                    }
                    else
                    {
                        string tempStr = null;
                        CalculateNextGridName(grid.YAxisLabelMode, ref currentname, grid.skipLetters, out tempStr, grid.axisVerticalIncreaseOption, grid.strYPrefix, grid.strYSuffix);
                        Yname = tempStr;
                    }
                    if (strElementName == Yname)
                    {
                        samenamegrid.Add(Yname);
                        break;
                    }
                }
            }
            // Renaming the existing grids (0) is the default. It is only acted on when a created
            // name appears in samenamegrid.
            dealWithMethod = 0;
            tResult = TaskDialogResult.None;
            // The prompt lists each clashing name followed by a semicolon. The first link renames
            // existing grids, the second renames the new ones, and the third loops back to the
            // dialog. Cancel ends the command. Any other result keeps dealWithMethod at 0 and
            // leaves the loop.
            if (samenamegrid.Count > 0)
            {
                string strgridnames = null;
                for (int i = 0; i < samenamegrid.Count; i++)
                {
                    strgridnames = strgridnames + samenamegrid[i] + ";  ";
                }
                TaskDialog mainDialog = new TaskDialog("矩形轴网");
                mainDialog.MainInstruction = "已有轴线与即将添加轴线同名，请选择如何避免轴线同名";
                mainDialog.MainContent = "Revit模型中，不允许轴线同名。刚才定义的轴网有" + samenamegrid.Count.ToString() + "条轴线名称与模型中轴线重名。\r\n" + strgridnames;
                mainDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, "替换已有轴线名称", "已有同名轴线将被修改(加数字后缀）");
                mainDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, "改变新同名轴线", "修改新的同名轴线名称(加数字后缀）");
                mainDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink3, "重新定义轴网", "通过修改起始轴线号，或重新定义轴网来避免轴线同名");
                tResult = mainDialog.Show();
                if (tResult == TaskDialogResult.CommandLink1)
                {
                    dealWithMethod = 0;
                }
                else if (tResult == TaskDialogResult.CommandLink2)
                {
                    dealWithMethod = 1;
                }
                else if (tResult == TaskDialogResult.Cancel)
                {
                    return Result.Cancelled;
                }

            }
        } while (tResult == TaskDialogResult.CommandLink3);

        #region
        // Any exception from the insertion pick, such as the user cancelling it, returns Cancelled
        // before the document changes.
        XYZ pickPoint=null;
        try
        {
            pickPoint = sel.PickPoint("请选择轴网插入点位置");
        }
        catch(Autodesk.Revit.Exceptions.InvalidOperationException opEx)
        {
            return Result.Cancelled;
        }
        catch(Exception ex)
        {
            return Result.Cancelled;
        }
        #endregion
        // insertPos says which corner of the rectangle the picked point becomes. In every case
        // vecStart ends up as the lower-left corner and vecEnd as the upper-right, before
        // rotation.
        InsertPosition insertPos = grid.insertPos;
        double dInsertX = pickPoint.X;
        double dInsertY = pickPoint.Y;
        // The overall extents are the last sorted offsets. With UpRight, a pick at (100,50) and
        // extents 54.134 by 30 ft give vecStart (45.866,20) and vecEnd (100,50).
        double dHLength = xGridLines[xGridLines.Count - 1].distToFirst;
        double dVLength = yGridLines[yGridLines.Count - 1].distToFirst;
        XYZ vecStart=null;
        XYZ vecEnd=null;
        switch (insertPos)
        {
            case InsertPosition.LowLeft:
                vecStart = new XYZ(pickPoint.X,pickPoint.Y, 0);
                vecEnd = pickPoint + new XYZ(dHLength, dVLength, 0);
                break;
            case InsertPosition.LowRight:
                vecStart = new XYZ(pickPoint.X - dHLength,pickPoint.Y, 0);
                vecEnd = new XYZ(pickPoint.X,pickPoint.Y + dVLength, 0);
                break;
            case InsertPosition.UpRight:
                vecStart = new XYZ(pickPoint.X - dHLength, pickPoint.Y - dVLength, 0);
                vecEnd = new XYZ(pickPoint.X,pickPoint.Y, 0);
                break;
            case InsertPosition.UpLeft:
                vecStart = new XYZ(pickPoint.X,pickPoint.Y - dVLength, 0);
                vecEnd = new XYZ(pickPoint.X + dHLength,pickPoint.Y, 0);
                break;
        }
        // These dialog lengths are multiplied by the active view's scale and divided by 304.8. A
        // value of 10 at scale 100 becomes 1000 mm, about 3.28 ft, in the model.
        double labelExtent = grid.labelExtent * doc.ActiveView.Scale / 304.8;
        double labelExtentNone = grid.labelExtentNone * doc.ActiveView.Scale / 304.8;
        double gridLineIndent = grid.gridLineIndent * doc.ActiveView.Scale / 304.8;
        XYZ labelVec = new XYZ(0, labelExtent, 0);
        // lineIndent is how far a half-span line stops short of the edge it does not cross.
        XYZ lineIndent = new XYZ(0, gridLineIndent, 0);
        XYZ labelUpVec;
        // Vertical lines reach past the top edge by labelExtent when top bubbles are shown, and by
        // labelExtentNone otherwise; the bottom follows showDownBubble the same way.
        if (grid.showUpBubble)
        {
            labelUpVec = new XYZ(0, labelExtent, 0);
        }
        else
        {
            labelUpVec = new XYZ(0, labelExtentNone, 0);
        }
        XYZ labelDownVec;
        if (grid.showDownBubble)
        {
            labelDownVec = new XYZ(0, labelExtent, 0);
        }
        else
        {
            labelDownVec = new XYZ(0, labelExtentNone, 0);
        }
        
        try
        {
            // This transaction covers type creation, every grid and every dimension. An exception
            // skips Commit and is turned into Failed by the catch below.
            Transaction trans = new Transaction(doc);
            trans.Start("CreateGridInBatches");

            // Four variants of the chosen head type are looked up under selectedGridHead plus a
            // GetBubbleSuffix suffix. Each missing variant is duplicated from the base type and
            // given its top and bottom bubble flags. A later run finds the existing variants and
            // does not duplicate them again.
            GridType gridTypeStart = Utils.GridTools.GetGridTypeByName(doc, grid.selectedGridHead + Utils.GridTools.GetBubbleSuffix(Utils.BubbleSuffix.Start));

            GridType gridTypeNormal = Utils.GridTools.GetGridTypeByName(doc, grid.selectedGridHead);
            if (gridTypeStart == null)
            {
                // The Start variant shows only the top bubble.
                gridTypeStart = gridTypeNormal.Duplicate(grid.selectedGridHead + Utils.GridTools.GetBubbleSuffix(Utils.BubbleSuffix.Start)) as GridType;
                Parameter paraTopBubbleVisible = gridTypeStart.get_Parameter(BuiltInParameter.GRID_TOP_BUBBLE_VISIBLE);
                Parameter paraBotBubbleVisible = gridTypeStart.get_Parameter(BuiltInParameter.GRID_BOTTOM_BUBBLE_VISIBLE);
                paraTopBubbleVisible.Set(1);
                paraBotBubbleVisible.Set(0);
                
            }
            GridType gridTypeEnd = Utils.GridTools.GetGridTypeByName(doc, grid.selectedGridHead + Utils.GridTools.GetBubbleSuffix(Utils.BubbleSuffix.End));
            if (gridTypeEnd == null)
            {
                // The End variant shows only the bottom bubble.
                gridTypeEnd = gridTypeNormal.Duplicate(grid.selectedGridHead + Utils.GridTools.GetBubbleSuffix(Utils.BubbleSuffix.End)) as GridType;
                Parameter paraTopBubbleVisible = gridTypeEnd.get_Parameter(BuiltInParameter.GRID_TOP_BUBBLE_VISIBLE);
                Parameter paraBotBubbleVisible = gridTypeEnd.get_Parameter(BuiltInParameter.GRID_BOTTOM_BUBBLE_VISIBLE);
                paraTopBubbleVisible.Set(0);
                paraBotBubbleVisible.Set(1);
                
            }
            GridType gridTypeStartEnd = Utils.GridTools.GetGridTypeByName(doc, grid.selectedGridHead + Utils.GridTools.GetBubbleSuffix(Utils.BubbleSuffix.Both));
            if (gridTypeStartEnd == null)
            {
                // The Both variant shows both bubbles.
                gridTypeStartEnd = gridTypeNormal.Duplicate(grid.selectedGridHead + Utils.GridTools.GetBubbleSuffix(Utils.BubbleSuffix.Both)) as GridType;
                Parameter paraTopBubbleVisible = gridTypeStartEnd.get_Parameter(BuiltInParameter.GRID_TOP_BUBBLE_VISIBLE);
                Parameter paraBotBubbleVisible = gridTypeStartEnd.get_Parameter(BuiltInParameter.GRID_BOTTOM_BUBBLE_VISIBLE);
                paraTopBubbleVisible.Set(1);
                paraBotBubbleVisible.Set(1);
                
            }
            GridType gridTypeNone = Utils.GridTools.GetGridTypeByName(doc, grid.selectedGridHead + Utils.GridTools.GetBubbleSuffix(Utils.BubbleSuffix.None));
            if (gridTypeNone == null)
            {
                // The None variant shows neither bubble.
                gridTypeNone = gridTypeNormal.Duplicate(grid.selectedGridHead + Utils.GridTools.GetBubbleSuffix(Utils.BubbleSuffix.None)) as GridType;
                Parameter paraTopBubbleVisible = gridTypeNone.get_Parameter(BuiltInParameter.GRID_TOP_BUBBLE_VISIBLE);
                Parameter paraBotBubbleVisible = gridTypeNone.get_Parameter(BuiltInParameter.GRID_BOTTOM_BUBBLE_VISIBLE);
                paraTopBubbleVisible.Set(0);
                paraBotBubbleVisible.Set(0);
            }
 
            // The document is regenerated once the new types and their bubble parameters are set,
            // before any grid is created with them.
            doc.Regenerate();
            String currentname = null;
            bool bFind = false;
            List<Element> xGridGroup = new List<Element>();
            // 创建上方起始线
             Line geomeLine = VerTools.CreateLineBound(uiapp.Application.Create, vecStart - labelDownVec, new XYZ(vecStart.X, vecEnd.Y, 0) + labelUpVec);
            // The first vertical line sits on the rectangle's left edge. It runs from below the
            // bottom edge to above the top edge by the label extents, and it takes the start
            // number.
            Autodesk.Revit.DB.Grid newGrid = doc.Create.NewGrid(geomeLine);
            if (grid.XAxisLabelMode == 0)
            {
                currentname = grid.nHStartName.ToString();
            }
            else
            {
                currentname = grid.strXPrefix + grid.nHStartName.ToString() + grid.strXSuffix;
            }
            bFind = false;
            // The loop body runs once, because both branches end in break; ii only serves as the
            // suffix counter, starting at 2.
            for (int ii = 2; ; ii++)
            {
                
                if (samenamegrid.Count > 0)
                {
                    for (int jj = 0; jj < samenamegrid.Count; jj++)
                    {
                        if (currentname == samenamegrid[jj])
                        {
                            // The counter is advanced past every "name N" already taken. If "1"
                            // clashes and "1 2" exists, ii reaches 3.
                            for (; Utils.GridTools.GetGridByName(doc, currentname + " " + ii.ToString()) != null; ii++)
                            {
 
                            }
                            // The existing grid is renamed to "1 3" and the document regenerated
                            // before the new grid takes "1", since two grids cannot share a name.
                            if (dealWithMethod == 0)
                            {
                                Element existingGrid = Utils.GridTools.GetGridByName(doc, currentname);
                                existingGrid.Name = currentname + " " + ii.ToString();
                                doc.Regenerate();
                                newGrid.Name = currentname;
                            }
                            else if (dealWithMethod == 1)
                            {
                                // Here the existing grid keeps its name and the new grid becomes
                                // "1 3".
                                newGrid.Name = currentname + " " + ii.ToString();
                            }
                            bFind = true;
                            break;
                        }
                    }
                 
                }
                if (bFind)
                    break;
                if (!bFind)
                {
                    newGrid.Name = currentname;
                    break;
                }
            }
            newGrid.ExtendToAllLevels();
            // The start line is passed as full length, so its bubbles depend only on showUpBubble
            // and showDownBubble.
            SetXGridType(newGrid, SpanType.XSpanFull, grid.showUpBubble, grid.showDownBubble, gridTypeStart, gridTypeEnd, gridTypeStartEnd, gridTypeNone);
            xGridGroup.Add(newGrid);
            Autodesk.Revit.DB.Grid newSpanGrid = null;
            // Span line i is named nHStartName + i + 1, one past the start line. Up lines begin
            // lineIndent above the bottom edge and run past the top. Down lines begin below the
            // bottom edge and stop lineIndent short of the top. Full lines run past both edges.
            for (int i = 0; i < xGridLines.Count; i++)
            {
                if (xGridLines[i].type == SpanType.XSpanUp)
                {
                    geomeLine = VerTools.CreateLineBound(uiapp.Application.Create, vecStart + lineIndent + new XYZ(xGridLines[i].distToFirst, 0, 0), new XYZ(xGridLines[i].distToFirst, 0, 0) + new XYZ(vecStart.X, vecEnd.Y, 0) + labelUpVec);
                }
                else if (xGridLines[i].type == SpanType.XSpanDown)
                {
                    geomeLine = VerTools.CreateLineBound(uiapp.Application.Create, vecStart - labelDownVec + new XYZ(xGridLines[i].distToFirst, 0, 0), new XYZ(xGridLines[i].distToFirst, 0, 0) + new XYZ(vecStart.X, vecEnd.Y, 0) - lineIndent);

                }
                else if (xGridLines[i].type == SpanType.XSpanFull)
                {
                    geomeLine = VerTools.CreateLineBound(uiapp.Application.Create, vecStart - labelDownVec + new XYZ(xGridLines[i].distToFirst, 0, 0), new XYZ(xGridLines[i].distToFirst, 0, 0) + new XYZ(vecStart.X, vecEnd.Y, 0) + labelUpVec);
                }
                newSpanGrid = doc.Create.NewGrid(geomeLine);
                if (grid.XAxisLabelMode == 0)
                {
                    currentname = (grid.nHStartName + i + 1).ToString();
                }
                else
                {
                    currentname = grid.strXPrefix + (grid.nHStartName + i+1).ToString() + grid.strXSuffix;
                }
                bFind = false;
                // The same single-pass naming with numeric suffixes as for the start line, using j
                // as the counter.
                for (int j = 2; ; j++)
                {
                    if (samenamegrid.Count > 0)
                    {
                        for (int jj = 0; jj < samenamegrid.Count; jj++)
                        {
                            if (currentname == samenamegrid[jj])
                            {
                                for ( ; Utils.GridTools.GetGridByName(doc, currentname + " " + j.ToString()) != null; j++)
                                { 
                                    
                                }
                                if (dealWithMethod == 0)
                                {
                                    Element existingGrid = Utils.GridTools.GetGridByName(doc, currentname);
                                    existingGrid.Name = currentname + " " + j.ToString();
                                    doc.Regenerate();
                                    newSpanGrid.Name = currentname;
                                }
                                else if (dealWithMethod == 1)
                                {
                                    newSpanGrid.Name = currentname + " " + j.ToString();
                                }
                                bFind = true;
                                break;
                            }
                        }
                         
                    }
                    if (bFind)
                        break;
                    if (!bFind)
                    {
                        newSpanGrid.Name = currentname;
                        break;
                    }
                }
                newSpanGrid.ExtendToAllLevels();
                // The grid goes into xGridGroup at index i + 1, after the start line. The
                // dimension code relies on xGridLines[i - 1] describing xGridGroup[i].
                SetXGridType(newSpanGrid, xGridLines[i].type, grid.showUpBubble, grid.showDownBubble, gridTypeStart, gridTypeEnd, gridTypeStartEnd, gridTypeNone);
                
                xGridGroup.Add(newSpanGrid);
                
            }
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(ViewPlan));
            // Dimensions are placed in every view of floor-plan type, and other plan views such as
            // ceiling plans are left out.
            IEnumerable<ViewPlan> ViewPlanCol = from elem in collector.Cast<ViewPlan>() where elem.ViewType == ViewType.FloorPlan select elem;

            #region
            Line geometryLine = null;
            ReferenceArray refArray = null;
            // Distances from the grid edge to the dimension lines are read from the RectGrid
            // settings, with defaults 30, 20 and 10 mm on paper. They are written straight back,
            // so the keys exist afterward with the values used.
            double defaultDims1 = Double.Parse(OTSetting.Read("RectGrid", "Distance1mm", "30", 10));
            double defaultDims2 = Double.Parse(OTSetting.Read("RectGrid", "Distance2mm", "20", 10));
            double defaultDims3 = Double.Parse(OTSetting.Read("RectGrid", "Distance3mm", "10", 10));
            OTSetting.Write("RectGrid", "Distance1mm", defaultDims1.ToString());
            OTSetting.Write("RectGrid", "Distance2mm", defaultDims2.ToString());
            OTSetting.Write("RectGrid", "Distance3mm", defaultDims3.ToString());
            // gridUpPoint1 and gridUpPoint2 come from the first vertical grid, gridDownPoint1 and
            // gridDownPoint2 from the last. In each pair, 1 is the end with the higher Y.
            Curve curve = (xGridGroup[0] as Autodesk.Revit.DB.Grid).Curve;
            XYZ point1 = VerTools.GetCurveEndPoint(curve, 0);
            XYZ point2 = VerTools.GetCurveEndPoint(curve, 1);
            XYZ gridUpPoint1;
            XYZ gridUpPoint2;
            if(point1.Y > point2.Y )
            {
                gridUpPoint1 = point1;
                gridUpPoint2 = point2;
            }
            else
            {
                gridUpPoint1 = point2;
                gridUpPoint2 = point1;
            }  
            curve = (xGridGroup[xGridGroup.Count -1] as Autodesk.Revit.DB.Grid).Curve;
            point1 = VerTools.GetCurveEndPoint(curve, 0);
            point2 = VerTools.GetCurveEndPoint(curve, 1);
            XYZ gridDownPoint1;
            XYZ gridDownPoint2;
            if (point1.Y > point2.Y)
            {
                gridDownPoint1 = point1;
                gridDownPoint2 = point2;
            }
            else
            {
                gridDownPoint1 = point2;
                gridDownPoint2 = point1;
            }
            XYZ dimLineDiff1 = null;
            XYZ dimLineDiff2 = null;
            Dimension dim1 = null;
            Dimension dim2 = null;

            // The dimension type is looked up by the style name chosen in the dialog, among linear
            // types.
            DimensionType dimDType = DimensionTool.GetDimTypeByName(doc, grid.dimStyle, DimensionStyleType.Linear);
            // Offsetting by labelExtent cancels the bubble extension. With top bubbles shown, a
            // full line's top end is at vecEnd.Y + labelExtent, so the dimension lines land
            // dimScale1 and dimScale2 above the top edge. At scale 100 that is 9.84 ft and 6.56
            // ft.
            XYZ dimLineDist = new XYZ(0, labelExtent, 0);
            if (grid.dimGrid)
            {
                List<Dimension> dimGroup = new List<Dimension>();
                foreach (ViewPlan planView in ViewPlanCol)
                {
                    double dimScale1 = defaultDims1 * planView.Scale / 304.8;
                    double dimScale2 = defaultDims2 * planView.Scale / 304.8;
                    double dimScale3 = defaultDims3 * planView.Scale / 304.8;
                    dimLineDiff1 = new XYZ(0, dimScale1, 0);
                    dimLineDiff2 = new XYZ(0, dimScale2, 0);
                    // The top side gets two dimensions: an overall one between the first and last
                    // grid on the outer line, and a chain on the inner line. The chain runs
                    // through every grid that reaches the top edge: the start line plus lines
                    // typed full or up.
                    if (grid.showUpBubble)
                    {
                        geometryLine = VerTools.CreateLineBound(uiapp.Application.Create, gridUpPoint1 - dimLineDist + dimLineDiff1, gridDownPoint1 - dimLineDist + dimLineDiff1);
                        refArray = uiapp.Application.Create.NewReferenceArray();
                        refArray.Append(new Reference(xGridGroup[0]));
                        refArray.Append(new Reference(xGridGroup[xGridGroup.Count - 1]));
                        dim1 = doc.Create.NewDimension(planView, geometryLine, refArray, dimDType);
                        dimGroup.Add(dim1);
                        geometryLine = VerTools.CreateLineBound(uiapp.Application.Create, gridUpPoint1 - dimLineDist + dimLineDiff2, gridDownPoint1 - dimLineDist + dimLineDiff2);
                        refArray = uiapp.Application.Create.NewReferenceArray();
                        for (int i = 0; i < xGridGroup.Count; i++)
                        {
                            if (i == 0)
                            {
                                refArray.Append(new Reference(xGridGroup[i]));
                            }
                            else if ((xGridLines[i - 1].type == SpanType.XSpanFull) || xGridLines[i - 1].type == SpanType.XSpanUp)
                            {
                                refArray.Append(new Reference(xGridGroup[i]));
                            }

                        }
                        dim2 = doc.Create.NewDimension(planView, geometryLine, refArray, dimDType);
                        dimGroup.Add(dim2);
                    }
                    if (grid.showDownBubble)
                    {

                        // gridUpPoint2 lies at vecStart.Y - labelExtent, so adding dimLineDist and
                        // subtracting the offset puts the bottom dimensions dimScale1 and
                        // dimScale2 below the bottom edge. The chain there follows lines typed
                        // full or down.
                        geometryLine = VerTools.CreateLineBound(uiapp.Application.Create, gridUpPoint2 + dimLineDist - dimLineDiff1, gridDownPoint2 + dimLineDist - dimLineDiff1);
                        refArray = uiapp.Application.Create.NewReferenceArray();
                        refArray.Append(new Reference(xGridGroup[0]));
                        refArray.Append(new Reference(xGridGroup[xGridGroup.Count - 1]));
                        dim1 = doc.Create.NewDimension(planView, geometryLine, refArray, dimDType);
                        dimGroup.Add(dim1);
                        geometryLine = VerTools.CreateLineBound(uiapp.Application.Create, gridUpPoint2 + dimLineDist - dimLineDiff2, gridDownPoint2 + dimLineDist - dimLineDiff2);
                        refArray = uiapp.Application.Create.NewReferenceArray();
                        for (int i = 0; i < xGridGroup.Count; i++)
                        {
                            if (i == 0)
                            {
                                refArray.Append(new Reference(xGridGroup[i]));
                            }
                            else if ((xGridLines[i - 1].type == SpanType.XSpanFull) || xGridLines[i - 1].type == SpanType.XSpanDown)
                            {
                                refArray.Append(new Reference(xGridGroup[i]));
                            }

                        }
                        dim2 = doc.Create.NewDimension(planView, geometryLine, refArray, dimDType);
                        dimGroup.Add(dim2);
                    }

                }

            }
            #endregion

            #region
            // labelRightVec follows showLeftBubble and sets how far horizontal lines reach past
            // the left edge. labelLeftVec follows showRightBubble and sets the reach past the
            // right edge.
            XYZ Vec1 = new XYZ(labelExtent, 0, 0);
            XYZ lineIndent1 = new XYZ(gridLineIndent, 0, 0);
            XYZ labelRightVec;
            if (grid.showLeftBubble)
            {
                labelRightVec = new XYZ(labelExtent, 0, 0);
            }
            else
            {
                labelRightVec = new XYZ(labelExtentNone, 0, 0);
            }
            XYZ labelLeftVec;
            if (grid.showRightBubble)
            {
                labelLeftVec = new XYZ(labelExtent, 0, 0);
            }
            else
            {
                labelLeftVec = new XYZ(labelExtentNone, 0, 0);
            }
            List<Element> vGridGroup = new List<Element>();
            // 创建左端起始线
            geomeLine = VerTools.CreateLineBound(uiapp.Application.Create, vecStart - labelRightVec, new XYZ(vecEnd.X, vecStart.Y, 0) + labelLeftVec);

            // The first horizontal line lies on the bottom edge, runs full length past both sides
            // and takes the start name.
            newGrid = doc.Create.NewGrid(geomeLine);
            if (grid.YAxisLabelMode == 0 || grid.YAxisLabelMode == 1)
            {
                currentname = grid.strVStartName;
            }
            else
            {
                currentname = grid.strYPrefix + grid.strVStartName + grid.strYSuffix;
            }
            // currentname2 keeps the bare letter code that CalculateNextGridName advances, while
            // currentname holds the possibly prefixed name given to the grid. Passing the prefixed
            // form back would make the next call read the prefix's first character as the letter.
            string currentname2 = grid.strVStartName;
            bFind = false;
            // The same single-pass naming with numeric suffixes as for the vertical lines.
            for (int ii = 2; ; ii++)
            {
                
                if (samenamegrid.Count > 0)
                {
                    for (int jj = 0; jj < samenamegrid.Count; jj++)
                    {
                        if (currentname == samenamegrid[jj])
                        {
                            for (; Utils.GridTools.GetGridByName(doc, currentname + " " + ii.ToString()) != null; ii++)
                            {

                            }
                            if (dealWithMethod == 0)
                            {
                                Element existingGrid = Utils.GridTools.GetGridByName(doc, currentname);
                                existingGrid.Name = currentname + " " + ii.ToString();
                                doc.Regenerate();
                                newGrid.Name = currentname;
                            }
                            else if (dealWithMethod == 1)
                            {
                                newGrid.Name = currentname + " " + ii.ToString();
                            }

                            bFind = true;
                            break;
                        }
                    }
                     
                }
                if (bFind)
                    break;
                if (!bFind)
                {
                    newGrid.Name = currentname;
                    break;
                }

            }

            newGrid.ExtendToAllLevels();
     
            SetYGridType(newGrid, SpanType.YSpanFull, grid.showLeftBubble, grid.showRightBubble, gridTypeStart, gridTypeEnd, gridTypeStartEnd, gridTypeNone);
            vGridGroup.Add(newGrid);
            string tempName = null;
            // Left lines begin past the left edge and stop lineIndent short of the right edge.
            // Right lines begin lineIndent inside the left edge and run past the right edge. Full
            // lines cross both.
            for (int i = 0; i < yGridLines.Count; i++)
            {
                if (yGridLines[i].type == SpanType.YSpanLeft)
                {
                    geomeLine = VerTools.CreateLineBound(uiapp.Application.Create, vecStart - labelRightVec + new XYZ(0, yGridLines[i].distToFirst, 0), new XYZ(0, yGridLines[i].distToFirst, 0) + new XYZ(vecEnd.X, vecStart.Y, 0) - lineIndent1);
                }
                else if (yGridLines[i].type == SpanType.YSpanRight)
                {
                    geomeLine = VerTools.CreateLineBound(uiapp.Application.Create, vecStart + lineIndent1 + new XYZ(0, yGridLines[i].distToFirst, 0), new XYZ(0, yGridLines[i].distToFirst, 0) + new XYZ(vecEnd.X, vecStart.Y, 0) + labelLeftVec);
                }
                else if (yGridLines[i].type == SpanType.YSpanFull)
                {
                    geomeLine = VerTools.CreateLineBound(uiapp.Application.Create, vecStart - labelRightVec + new XYZ(0, yGridLines[i].distToFirst, 0), new XYZ(0, yGridLines[i].distToFirst, 0) + new XYZ(vecEnd.X, vecStart.Y, 0) + labelLeftVec);
                }
                newSpanGrid = doc.Create.NewGrid(geomeLine);
                // Each call steps the sequence once, for example "A" then "B" then "C", skipping
                // any letter in skipLetters.
                CalculateNextGridName(grid.YAxisLabelMode, ref currentname2, grid.skipLetters, out tempName, grid.axisVerticalIncreaseOption, grid.strYPrefix, grid.strYSuffix);
              
                currentname = tempName;
                bFind = false;
                for (int j = 2; ; j++)
                {
                    
                    if (samenamegrid.Count > 0)
                    {
                        for (int jj = 0; jj < samenamegrid.Count; jj++)
                        {
                            if(currentname == samenamegrid[jj])
                            {
                                for (; Utils.GridTools.GetGridByName(doc, currentname + " " + j.ToString()) != null; j++)
                                { 
                                    
                                }
                                if (dealWithMethod == 0)
                                {
                                    Element existingGrid = Utils.GridTools.GetGridByName(doc, currentname);
                                    existingGrid.Name = currentname + " " + j.ToString();
                                    doc.Regenerate();
                                    newSpanGrid.Name = currentname;
                                }
                                else if (dealWithMethod == 1)
                                {
                                    newSpanGrid.Name = currentname + " " + j.ToString();
                                }
                                bFind = true;
                                break;
                            }
                        }
                         
                    }
                    if (bFind)
                        break;
                    if (!bFind)
                    {
                        newSpanGrid.Name = currentname;
                        break;
                    }
                }
                // As with X, vGridGroup[i] holds yGridLines[i - 1] for every i above 0.
                SetYGridType(newSpanGrid, yGridLines[i].type, grid.showLeftBubble, grid.showRightBubble, gridTypeStart, gridTypeEnd, gridTypeStartEnd, gridTypeNone);

                newSpanGrid.ExtendToAllLevels();
                vGridGroup.Add(newSpanGrid);
            }

            if (grid.dimGrid)
            {
                List<Element> dimVGroup = new List<Element>();

                // gridLeftPoint1 is the end with the larger X of the first horizontal grid, and
                // gridLeftPoint2 its end with the smaller X. gridRightPoint1 and gridRightPoint2
                // are the same ends of the last horizontal grid.
                curve = (vGridGroup[0] as Autodesk.Revit.DB.Grid).Curve;
                point1 = VerTools.GetCurveEndPoint(curve, 0);
                point2 = VerTools.GetCurveEndPoint(curve, 1);
                XYZ gridLeftPoint1;
                XYZ gridLeftPoint2;
                if (point1.X > point2.X)
                {
                    gridLeftPoint1 = point1;
                    gridLeftPoint2 = point2;
                }
                else
                {
                    gridLeftPoint1 = point2;
                    gridLeftPoint2 = point1;
                }
                curve = (vGridGroup[vGridGroup.Count - 1] as Autodesk.Revit.DB.Grid).Curve;
                point1 = VerTools.GetCurveEndPoint(curve, 0);
                point2 = VerTools.GetCurveEndPoint(curve, 1);
                XYZ gridRightPoint1;
                XYZ gridRightPoint2;
                if (point1.X > point2.X)
                {
                    gridRightPoint1 = point1;
                    gridRightPoint2 = point2;
                }
                else
                {
                    gridRightPoint1 = point2;
                    gridRightPoint2 = point1;
                }

                // With left bubbles shown, the left end is at vecStart.X - labelExtent. Adding
                // labelExtent and subtracting the offset puts the left dimensions dimScale1 and
                // dimScale2 left of the edge, chaining lines typed full or left. The right side
                // mirrors this past vecEnd.X with lines typed full or right.
                dimLineDist = new XYZ(labelExtent, 0, 0);
                foreach (ViewPlan planView in ViewPlanCol)
                {
                    double dimScale1 = defaultDims1 * planView.Scale / 304.8;
                    double dimScale2 = defaultDims2 * planView.Scale / 304.8;
                    double dimScale3 = defaultDims3 * planView.Scale / 304.8;
                    dimLineDiff1 = new XYZ(dimScale1, 0, 0);
                    dimLineDiff2 = new XYZ(dimScale2, 0, 0);
                    if (grid.showLeftBubble)
                    {
                        geometryLine = VerTools.CreateLineBound(uiapp.Application.Create, gridLeftPoint2 + dimLineDist - dimLineDiff1, gridRightPoint2 + dimLineDist - dimLineDiff1);
                        refArray = uiapp.Application.Create.NewReferenceArray();
                        refArray.Append(new Reference(vGridGroup[0]));
                        refArray.Append(new Reference(vGridGroup[vGridGroup.Count - 1]));
                        dim1 = doc.Create.NewDimension(planView, geometryLine, refArray, dimDType);
                        dimVGroup.Add(dim1);
                        geometryLine = VerTools.CreateLineBound(uiapp.Application.Create, gridLeftPoint2 + dimLineDist - dimLineDiff2, gridRightPoint2 + dimLineDist - dimLineDiff2);
                        refArray = uiapp.Application.Create.NewReferenceArray();
                        for (int i = 0; i < vGridGroup.Count; i++)
                        {
                            if (i == 0)
                            {
                                refArray.Append(new Reference(vGridGroup[i]));
                            }
                            else if ((yGridLines[i - 1].type == SpanType.YSpanFull) || yGridLines[i - 1].type == SpanType.YSpanLeft)
                            {
                                refArray.Append(new Reference(vGridGroup[i]));
                            }

                        }
                        dim2 = doc.Create.NewDimension(planView, geometryLine, refArray, dimDType);
                        dimVGroup.Add(dim2);
                    }
                    if (grid.showRightBubble)
                    {

                        geometryLine = VerTools.CreateLineBound(uiapp.Application.Create, gridRightPoint1 - dimLineDist + dimLineDiff1, gridLeftPoint1 - dimLineDist + dimLineDiff1);
                        refArray = uiapp.Application.Create.NewReferenceArray();
                        refArray.Append(new Reference(vGridGroup[0]));
                        refArray.Append(new Reference(vGridGroup[vGridGroup.Count - 1]));
                        dim1 = doc.Create.NewDimension(planView, geometryLine, refArray, dimDType);
                        dimVGroup.Add(dim1);
                        geometryLine = VerTools.CreateLineBound(uiapp.Application.Create, gridRightPoint1 - dimLineDist + dimLineDiff2, gridLeftPoint1 - dimLineDist + dimLineDiff2);
                        refArray = uiapp.Application.Create.NewReferenceArray();
                        for (int i = 0; i < vGridGroup.Count; i++)
                        {
                            if (i == 0)
                            {
                                refArray.Append(new Reference(vGridGroup[i]));
                            }
                            else if ((yGridLines[i - 1].type == SpanType.YSpanFull) || yGridLines[i - 1].type == SpanType.YSpanRight)
                            {
                                refArray.Append(new Reference(vGridGroup[i]));
                            }

                        }
                        dim2 = doc.Create.NewDimension(planView, geometryLine, refArray, dimDType);
                        dimVGroup.Add(dim2);
                    }

                }
            }
            #endregion
            // Creation is committed before rotation begins.
            trans.Commit();
            // Every created grid, and none of the dimensions, is rotated about a vertical axis
            // through the picked point. Degrees become radians, so -45 turns into -π/4. The
            // rotation also runs when the angle is 0.
            Transaction trans2 = new Transaction(doc);
            trans2.Start("RotateGrids");
            List<ElementId> gridIds = new List<ElementId>();
            for (int i = 0; i < xGridGroup.Count; i++)
            {
                gridIds.Add(xGridGroup[i].Id);
            }
            for (int i = 0; i < vGridGroup.Count; i++)
            {
                gridIds.Add(vGridGroup[i].Id);
            }
            Line axis = VerTools.CreateLineBound(uiapp.Application.Create, new XYZ(pickPoint.X, pickPoint.Y, -1.000), new XYZ(pickPoint.X, pickPoint.Y, 1.000));
            ElementTransformUtils.RotateElements(doc, gridIds, axis, grid.rotateAngle * Math.PI / 180);
            trans2.Commit();
        }
        catch(Exception ex)
        {
            // The exception text becomes the command's message, and the first transaction is left
            // uncommitted if the exception came before its Commit.
            messages = ex.Message;
            return Result.Failed;
        }
        return Result.Succeeded;
    }

    /// <summary>
    /// Mode 0 returns the bare number and mode 1 wraps it in prefix and suffix; mode 1 with "G",
    /// start 3 and increase 2 gives "G5". Any other mode returns null.
    /// </summary>
    private string CalculateGridNumberName(int mode,string prefix ,string suffix, int startNumber, int increase)
    {
        string strResult = null;
        if (mode == 0)
        {
            int nextNumber = startNumber + increase;
            strResult = nextNumber.ToString();
        }
        else if (mode == 1)
        {
            strResult = prefix + (startNumber + increase).ToString() + suffix;
        }
        return strResult;
    }
    /// <summary>
    /// Maps each vertical line's span type and the two bubble switches to one of the four variants.
    /// Lines that reach the top get a variant with the top bubble when top bubbles are shown. Lines
    /// that reach the bottom get one with the bottom bubble when bottom bubbles are shown. With
    /// both switches on, a full line gets the Both variant; with both off, every line gets None.
    /// </summary>
    private void SetXGridType(Grid grid, SpanType spanType, bool showUpBubble, bool showDownBubble, GridType gridTypeStart, GridType gridTypeEnd, GridType gridTypeStartEnd, GridType gridTypeNone)
    {
        if (showUpBubble && showDownBubble)
        {
            if (spanType == SpanType.XSpanFull)
            {
                grid.GridType = gridTypeStartEnd;
            }
            else if (spanType == SpanType.XSpanDown)
            {
                grid.GridType = gridTypeEnd;
            }
            else if (spanType == SpanType.XSpanUp)
            {
                grid.GridType = gridTypeStart;
            }
        }
        else if (!showUpBubble && showDownBubble)
        {
            if (spanType == SpanType.XSpanFull)
            {
                grid.GridType = gridTypeEnd;
            }
            else if (spanType == SpanType.XSpanDown)
            {
                grid.GridType = gridTypeEnd;
            }
            else if (spanType == SpanType.XSpanUp)
            {
                grid.GridType = gridTypeNone;
            }
        }
        else if (showUpBubble && !showDownBubble)
        {
            if (spanType == SpanType.XSpanFull)
            {
                grid.GridType = gridTypeStart;
            }
            else if (spanType == SpanType.XSpanDown)
            {
                grid.GridType = gridTypeNone;
            }
            else if (spanType == SpanType.XSpanUp)
            {
                grid.GridType = gridTypeStart;
            }
        }
        else if (!showUpBubble && !showDownBubble)
        {
            grid.GridType = gridTypeNone;
        }
    }
    /// <summary>
    /// Same mapping for horizontal lines. The Start variant (top bubble) goes to lines reaching the
    /// right edge, and End (bottom bubble) to lines reaching the left edge. The left switch
    /// therefore pairs with End and the right switch with Start.
    /// </summary>
    private void SetYGridType(Grid grid, SpanType spanType, bool showLeftBubble, bool showRightBubble, GridType gridTypeStart, GridType gridTypeEnd, GridType gridTypeStartEnd, GridType gridTypeNone)
    {
        if (showLeftBubble && showRightBubble)
        {
            if (spanType == SpanType.YSpanFull)
            {
                grid.GridType = gridTypeStartEnd;
            }
            else if (spanType == SpanType.YSpanLeft)
            {
                grid.GridType = gridTypeEnd;
            }
            else if (spanType == SpanType.YSpanRight)
            {
                grid.GridType = gridTypeStart;
            }
        }
        else if (showLeftBubble && !showRightBubble)
        {
            if (spanType == SpanType.YSpanFull)
            {
                grid.GridType = gridTypeEnd;
            }
            else if (spanType == SpanType.YSpanLeft)
            {
                grid.GridType = gridTypeEnd;
            }
            else if (spanType == SpanType.YSpanRight)
            {
                grid.GridType = gridTypeNone;
            }
        }
        else if (!showLeftBubble && showRightBubble)
        {
            if (spanType == SpanType.YSpanFull)
            {
                grid.GridType = gridTypeStart;
            }
            else if (spanType == SpanType.YSpanLeft)
            {
                grid.GridType = gridTypeNone;
            }
            else if (spanType == SpanType.YSpanRight)
            {
                grid.GridType = gridTypeStart;
            }
        }
        else if (!showLeftBubble && !showRightBubble)
        {
            grid.GridType = gridTypeNone;
        }
    }

    /// <summary>
    /// Returns the letter after letter, wrapping at the end of the alphabet and stepping over
    /// skipped letters. Letters outside 'A' to 'Z', lowercase included, come back as the backslash
    /// placeholder with no wrap flag.
    /// </summary>
    private static char NextValidLetter(char letter, string[] skipLetters,out bool bIncrease26)
    {
        char char1 = 'Z';
        char char2 = 'A';
        char nextLetter = '\\';
        bIncrease26 = false;
        if (letter >= char2 && letter <= char1)
        {
            nextLetter = (char)(letter + 1);
            // The test is >= 'Z', so 'Y' wraps to 'A' and 'Z' wraps to 'B', and either sets
            // bIncrease26. 'Z' itself is never returned by a wrap.
            if (nextLetter >= char1)
            {
                nextLetter = (char)(nextLetter - char1 + char2);
                bIncrease26 = true;
            }
            // Only the first character of each skip entry is compared. A match moves the letter
            // forward one place and resets the index; with skip entries "I" and "O", H advances to
            // J.
            for (int i = 0; i < skipLetters.Length; i++)
            {
                if (nextLetter == skipLetters[i].ToCharArray()[0])
                {
                    nextLetter = (char)(nextLetter + 1);
                    i = 0;
                }
            }
        }
        return nextLetter;

    }

    /// <summary>
    /// Advances currentName, the bare letter code, to the next name and returns that name in
    /// result; only mode 2 adds prefix and suffix to result. The mode and option together pick one
    /// of two schemes: a letter followed by a number, or one or two letters.
    /// </summary>
    public static void CalculateNextGridName(int mode,ref string currentName, string[] skipLetters,out string result,int CustomizedIncreaseOption ,string prefix ,string suffix)
    {
        char current1;
        char current2;
        char newLetter1 = '\\';
        char newLetter2 = '\\';
        bool bIncrease26;
        result = "";
        // The first branch applies whenever either value is 0, so mode 1 with option 0 still uses
        // the letter-and-number scheme.
        if (mode == 0 ||CustomizedIncreaseOption == 0)
        {
            if (currentName.Length == 1)
            {
                current1 = currentName.ToString()[0];
                newLetter1 = NextValidLetter(current1, skipLetters,out bIncrease26);
                // A wrap from a single letter starts the number at 1, so "Y" becomes "A1".
                if(bIncrease26)
                {
                    newLetter2 = '1';
                    result = newLetter1.ToString() + newLetter2.ToString();
                }
                else
                {
                    result = newLetter1.ToString();
                }

            }
            else if (currentName.Length >= 2)
            {
                current1 = currentName.ToCharArray()[0];
                // Everything after the first character must parse as an integer. "B3" becomes
                // "C3", and "Y1" wraps to "A2".
                int num2 = int.Parse(currentName.Substring(1, currentName.Length - 1));
                newLetter1 = NextValidLetter(current1, skipLetters,out bIncrease26); 
                if (bIncrease26)
                {
                    num2++;
                }
                result = newLetter1.ToString() + num2.ToString();
            }
        }
        else if (mode == 1 || CustomizedIncreaseOption == 1)
        {
            // Two-letter scheme: a wrap from a single letter adds a second letter, so "Y" becomes
            // "AA".
            if (currentName.Length == 1)
            {
                current1 = currentName.ToString()[0];
                newLetter1 = NextValidLetter(current1,skipLetters,out bIncrease26);
                if (bIncrease26)
                {
                    newLetter2 = 'A';
                    result = newLetter1.ToString() + newLetter2.ToString();
                }
                else
                {
                    result = newLetter1.ToString();
                }
            }
            else if (currentName.Length == 2)
            {
                current1 = currentName.ToCharArray()[0];
                current2 = currentName.ToCharArray()[1];
                newLetter1 = NextValidLetter(current1, skipLetters,out bIncrease26);
                // The second letter advances only when the first wraps, so "BA" becomes "CA" and
                // "YA" becomes "AB".
                if (bIncrease26)
                {
                    newLetter2= NextValidLetter(current2, skipLetters, out bIncrease26);
                }
                else
                {
                    newLetter2 = current2;
                }
                    result = newLetter1.ToString() + newLetter2.ToString();
            }
        }
        // currentName always receives the bare result, so the caller's running code never carries
        // prefix or suffix. An empty name, or a name longer than two characters in the two-letter
        // scheme, matches no case and yields an empty result.
        currentName = result;

        // Modes 0 and 1 return the bare code; mode 2 returns prefix + code + suffix.
        if (mode == 2)
        {
            result = prefix + result + suffix;
        }

    }
    

}
