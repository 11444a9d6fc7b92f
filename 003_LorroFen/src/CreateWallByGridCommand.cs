/*
 * Revit external command that, after a license check, keeps a modeless settings form open and
 * loops: the user picks one grid or window-selects several grids, and walls are created along the
 * computed segments. Each pass re-reads wall type, bottom level, top level or unconnected height,
 * and offset from the form. It asks Utils.GridTools for placement curves and builds the walls in
 * one transaction per pass, with a failure preprocessor attached. When the loop ends through an
 * error or cancelled pick, the form's settings are written and the form is disposed.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Windows.Forms;
using Autodesk.Revit.DB.Architecture;
using NorviRen;

/// <summary>
/// 按照轴线和层插入墙
/// </summary>
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class CreateWallByGridCommand : IExternalCommand
{
    /// <summary>
    /// Entry point called by Revit; without a license the command returns Cancelled before any form
    /// or pick appears.
    /// </summary>
    public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        if (!License.HaveLicense())
        {
            return Result.Cancelled;
        }
        return CreateWalls(commandData, ref messages);
    }

    /// <summary>
    /// 许可检查之后：开设定窗体，每选一次轴线按设定布一批墙，直到按 Esc
    /// </summary>
    internal Result CreateWalls(ExternalCommandData commandData, ref string messages)
    {
        UIApplication uiApp = commandData.Application;
        // Grids are picked in the active view, so a 3D view is rejected up front with a message
        // instead of entering the pick loop.
        Autodesk.Revit.DB.Document doc = uiApp.ActiveUIDocument.Document;
        if (doc.ActiveView is Autodesk.Revit.DB.View3D)
        {
            messages = "不能在三维视图上沿轴线布置墙，因为轴线不可见。请前换到平面视图";
            return Result.Failed;
        }
        var wallSeriesName = string.Empty;
        var sel = commandData.Application.ActiveUIDocument.Selection;
        bool inRepeatMode = true;
        GridFilter filter = new GridFilter();
        int insertWallCounter = 0;
        // The Revit process's main window handle becomes the owner of the settings form, so the
        // form stays attached to Revit while the user picks in the model.
        var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
        var mainWindowHandle = currentProcess.MainWindowHandle;

        InsertWallForm setting = new InsertWallForm(doc);
        setting.mainWindowHandle = mainWindowHandle;
        // The form can set escapeBySelectMode to mark a cancelled pick as a mode change rather
        // than an exit; it starts false so the first cancel ends the command.
        setting.escapeBySelectMode = false;
        // The form is modeless and owned by the Revit main window. Each loop pass re-reads its
        // current fields, so edits made between picks apply to the next wall batch.
        // No main window (0, as under Mono, whose Show(owner) takes only its own windows): shown without an owner.
        setting.Show(mainWindowHandle == IntPtr.Zero ? null : new OTWindowHandle(mainWindowHandle));

        #region 初始化选择结果 ///////////////
        // Non-zero means structural walls; copied from setting.archiStruc on each pass and passed
        // as the structural flag when walls are created.
        var isCreateStructuralWall = 0;
        XYZ startPoint = null;
        Grid startGridSegment = null;
        IList<Element> selectdGrids = null;
        List<Grid> selectedGridOrSegments = new List<Grid>();
        #endregion

        // Each pass handles one selection and one transaction; the loop ends only by break, by a
        // return, or by inRepeatMode being cleared in the wall-creation catch.
        while (inRepeatMode)
        {
            try
            {
                #region 定位绘制墙时的必要信息 //////////////////
                //根据定位方式选择定位轴线（线段）或定位点
                if ((int)setting.mAxisOrSegment == (int)CurveDriveInsertMode.ByCurrentSegment || (int)setting.mAxisOrSegment == 0 || ((int)setting.mAxisOrSegment == (int)CurveDriveInsertMode.ByDividedSegments))
                {
                    var reference = sel.PickObject(ObjectType.Element, filter, "请点选轴线段，距离所选择的点近的轴线段或轴线的端点是墙的终点，距离远的轴线端点是墙的起点");
                    startGridSegment = doc.GetElement(reference) as Grid;
                    startPoint = reference.GlobalPoint;
                }
                else if (setting.mAxisOrSegment == CurveDriveInsertMode.ByExtireNet || setting.mAxisOrSegment == CurveDriveInsertMode.ByDividedNet)
                {
                    // Window mode rebuilds selectedGridOrSegments from scratch on each pass so
                    // grids from an earlier window do not leak into the new grid net.
                    selectdGrids = sel.PickElementsByRectangle(filter, "请窗选轴线(自右下至左上选择相交轴线)");
                    if (selectedGridOrSegments.Count > 0)
                    {
                        selectedGridOrSegments.Clear();
                    }
                    for (int i = 0; i < selectdGrids.Count; i++)
                    {
                        selectedGridOrSegments.Add(selectdGrids[i] as Grid);
                    }
                    // At least three grids are required; with fewer, a dialog is shown and the
                    // loop restarts at the pick without creating anything.
                    if (selectedGridOrSegments.Count < 3)
                    {
                        TaskDialog.Show("无效选择", "窗选的轴线少于三根，无法定位墙。请重新选择轴线");
                        continue;
                    }
                }
                else if (setting.mAxisOrSegment == CurveDriveInsertMode.ByNone)
                {
                    // The ByNone mode ends the command immediately with Succeeded.
                    return Result.Succeeded;
                }
                #endregion
            }
            #region 捕获选择对象时出现的异常

            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                // If the form flagged the cancelled pick as a mode switch, the flag is reset and
                // the loop restarts with the new mode; otherwise settings are saved, the form
                // disposed and the loop left.
                if (setting.escapeBySelectMode)
                {
                    setting.escapeBySelectMode = false;
                    continue;
                }
                inRepeatMode = false;
                setting.WriteSettings();
                setting.Dispose();
                break;
            }
            catch (Exception)
            {
                // Same handling as above for any other exception thrown while picking.
                if (setting.escapeBySelectMode)
                {
                    setting.escapeBySelectMode = false;
                    continue;
                }
                inRepeatMode = false;
                setting.WriteSettings();
                setting.Dispose();
                break;
            }

            #endregion

            #region 获取创建墙的相关参数 ////////////////////////////
            WallType wallType = null;
            double wallOffsetToCenter = 0;
            Autodesk.Revit.DB.Level bottomLevel = null;
            Autodesk.Revit.DB.Level upLevel = null;
            double unconnectedHeight = 0;
            try
            {
                #region 获取墙的基准面、顶面、偏移量
                // The wall type is looked up by name: the first WallType in the document whose
                // Name equals the form's chosen entry wins; if none matches, a dialog is shown and
                // the pass restarts.
                wallSeriesName = setting.wallTypeNameList[setting.mSelectWallIndex];

                FilteredElementCollector wallTypeCollector = new FilteredElementCollector(doc);
                wallTypeCollector.OfClass(typeof(WallType));
                foreach (var wallTypeElem in wallTypeCollector)
                {
                    var tmp = wallTypeElem as WallType;
                    if (tmp.Name == wallSeriesName)
                    {
                        wallType = tmp;
                        break;
                    }
                }
                if (wallType == null)
                {
                    TaskDialog.Show("请选择柱子的类型", "需要指定柱子的类型.\r\n如果当前文档没有加载任何柱族，按ESC键或鼠标右键退出本命令");
                    continue;
                }
                // Bottom level index 0 means the level of the active plan view; any other value n
                // picks mLevels[n - 1]. A non-plan view here ends the command with Failed.
                if (setting.mSelectBottomLevel == 0)
                {
                    if (doc.ActiveView is ViewPlan)
                    {
                        bottomLevel = doc.ActiveView.GenLevel;
                    }
                    else
                    {
                        messages = "因为选择了当前楼层作为墙所在楼层，当前视图没有对应的楼层，请切换到平面视图";
                        setting.WriteSettings();
                        setting.Dispose();
                        return Result.Failed;
                    }
                }
                else
                {
                    bottomLevel = setting.mLevels[setting.mSelectBottomLevel - 1];
                }
                if (setting.mWallHeight.Equals("当前楼层之上的紧邻楼层"))
                {
                    // The top level is the first entry in mLevels whose elevation exceeds the
                    // bottom by more than 0.01; a bottom at 10.0 skips a level at 10.005 but takes
                    // one at 10.02.
                    for (int i = 0; i < setting.mLevels.Count; i++)
                    {
                        if (setting.mLevels[i].Elevation - bottomLevel.Elevation > 0.01)
                        {
                            upLevel = setting.mLevels[i];
                            break;
                        }
                    }
                    if (upLevel != null)
                    {
                    }
                    else
                    {
                        TaskDialog.Show("警告", "当前楼层的上面没有定义楼层，请修改墙底高");
                        continue;
                    }
                }
                else
                {
                    // If the chosen level's name differs from the mWallHeight text, that text is
                    // read as a height in metres, e.g. "3.6", converted with Constant.MToFeet, and
                    // upLevel is cleared so the wall is built with an unconnected height.
                    upLevel = setting.mLevels[setting.mSelectUpLevel - 1];
                    try
                    {
                        if (!upLevel.Name.Equals(setting.mWallHeight))
                        {
                            unconnectedHeight = double.Parse(setting.mWallHeight);
                            unconnectedHeight = Constant.MToFeet(unconnectedHeight);
                            upLevel = null;
                        }
                    }
                    catch (FormatException)
                    {
                        // A height text that is neither the level name nor a number shows a dialog
                        // and restarts the pass.
                        TaskDialog.Show("格式转换", string.Format("顶高数字({0})有错误，请改正", setting.mWallHeight));
                        continue;
                    }
                }

                isCreateStructuralWall = setting.archiStruc;
                // The offset text is divided by 304.8, converting millimetres to feet, e.g. "120"
                // becomes about 0.394; GetWallOffsetToCenter then combines it with the wall type
                // and location-line choice.
                var wallOffset = double.Parse(setting.mOffset) / 304.8;
                wallOffsetToCenter = WallTools.GetWallOffsetToCenter(wallType, setting.mWallLocationLineType, wallOffset);
                #endregion
                // The selection is cleared here so that only the walls created in this pass are
                // added to it below.
                VerTools.ClearSelection(sel);
            }
            catch (Exception excp)
            {
                // Any error while reading parameters saves the settings, disposes the form,
                // reports the error and leaves the loop.
                inRepeatMode = false;
                setting.WriteSettings();
                setting.Dispose();
                ErrorHandle.Show("创建墙发生错误", excp);
                break;
            }


            #endregion

            var resultSegments = new List<Curve>();
            try
            {
                #region 计算墙的定位线
                //计算所选轴线上的墙段
                if (setting.mAxisOrSegment == CurveDriveInsertMode.ByCurrentSegment || (int)setting.mAxisOrSegment == 0 || ((int)setting.mAxisOrSegment == (int)CurveDriveInsertMode.ByDividedSegments))
                {
                    // Single-grid modes pass the picked grid, pick point and centre offset; window
                    // modes pass the grid list only, so the centre offset is not applied to them.
                    resultSegments = Utils.GridTools.CalculateGridSegments(setting.mAxisOrSegment, doc, startGridSegment, startPoint, wallOffsetToCenter);
                }
                else//计算窗选轴线网上的墙段
                {
                    resultSegments = Utils.GridTools.CalculateGridSegmentsWindow(setting.mAxisOrSegment, doc, selectedGridOrSegments);
                }
                #endregion
            }
            catch (Exception excp)
            {
                inRepeatMode = false;
                setting.WriteSettings();
                setting.Dispose();
                ErrorHandle.Show("创建墙发生错误", excp);
                break;
            }


            //创建墙
            #region 绘制墙
            Transaction t1 = null;
            try
            {
                {
                    t1 = new Transaction(doc);
                    // The counter in the transaction name gives each pass's undo entry a distinct
                    // name.
                    t1.Start("CreateWallByGrid" + insertWallCounter.ToString());

                    FailureHandlingOptions failOpt = t1.GetFailureHandlingOptions();
                    // The preprocessor is attached before any wall is created so it sees the
                    // failures raised while this transaction commits.
                    var preProc = new CreateWallByGridFailurePreproccessor();
                    failOpt.SetFailuresPreprocessor(preProc);
                    t1.SetFailureHandlingOptions(failOpt);

                    Wall tmpWall = null;
                    foreach (Curve curve in resultSegments)
                    {
                        // A null upLevel means an unconnected height was given, so the wall uses
                        // that height and no top constraint.
                        if (upLevel == null)//按指定高度绘制墙
                        {
                            tmpWall = VerTools.CreateWall(doc, curve, wallType, bottomLevel, unconnectedHeight, 0d, false, isCreateStructuralWall != 0);
                            VerTools.AddToSelection(sel, tmpWall);
                        }
                        else
                        {
                            // The levels from bottom to top decide whether the wall can be split
                            // per storey.
                            var levels = LevelTools.GetLevelsBetweenTopAndBottom(doc, bottomLevel, upLevel);
                            // With splitting off, or fewer than three levels, one wall spans
                            // bottom to top; its height is the elevation difference and
                            // WALL_HEIGHT_TYPE then binds its top to upLevel.
                            if ((setting.mCutWallByLevel == 0) || levels.Count < 3)//绘制整段墙
                            {
                                if (isCreateStructuralWall == 0)
                                {
                                    tmpWall = VerTools.CreateWall(doc, curve, wallType, bottomLevel, upLevel.Elevation - bottomLevel.Elevation, 0d, false, false);
                                }
                                else
                                {
                                    tmpWall = VerTools.CreateWall(doc, curve, wallType, bottomLevel, upLevel.Elevation - bottomLevel.Elevation, 0d, false, true);
                                }
                                tmpWall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).Set(upLevel.Id);
                                VerTools.AddToSelection(sel, tmpWall);
                            }
                            else if ((setting.mCutWallByLevel == 1) && levels.Count >= 3)//分段绘制墙体，墙体按楼层分段
                            {
                                //墙的顶部约束到上一层标高
                                Autodesk.Revit.DB.Level tmpBottom = null;
                                Autodesk.Revit.DB.Level tmpUp = null;
                                // Each adjacent pair of levels gets its own wall: with levels L1,
                                // L2, L3 the loop runs twice and creates L1 to L2 and L2 to L3,
                                // each top-bound to its upper level.
                                for (int i = 0; i < levels.Count - 1; i++)
                                {
                                    tmpBottom = levels[i];
                                    tmpUp = levels[i + 1];
                                    if (isCreateStructuralWall == 0)
                                    {
                                        tmpWall = VerTools.CreateWall(doc, curve, wallType, tmpBottom, tmpUp.Elevation - tmpBottom.Elevation, 0d, false, false);
                                    }
                                    else
                                    {
                                        tmpWall = VerTools.CreateWall(doc, curve, wallType, tmpBottom, tmpUp.Elevation - tmpBottom.Elevation, 0d, false, true);
                                    }
                                    tmpWall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).Set(tmpUp.Id);
                                    VerTools.AddToSelection(sel, tmpWall);
                                }
                            }
                        }
                    }
                    t1.Commit();
                }
            }
            catch (Exception excp)
            {
                // On failure the loop flag is cleared; the transaction is rolled back if still
                // open and disposed before the error is shown. With no break here, the counter
                // still increments and the while test then ends the loop.
                inRepeatMode = false;
                setting.WriteSettings();
                setting.Dispose();
                if (t1 != null)
                {
                    if (t1.GetStatus() == TransactionStatus.Started)
                    {
                        t1.RollBack();
                    }
                    t1.Dispose();
                }
                ErrorHandle.Show("创建墙发生错误", excp);
            }
            // Incremented after every pass that reaches wall creation, whether it committed or
            // failed.
            insertWallCounter++;
            #endregion
        }
        // Reached after the loop ends by a break or a failed wall-creation pass; the command
        // reports Succeeded in either case.
        return Result.Succeeded;
    }
}
