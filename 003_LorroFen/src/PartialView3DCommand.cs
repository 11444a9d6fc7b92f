/*
 * Builds a sectioned 3D view of part of a building from a plan view. A form picks the levels and
 * options, the sorted level list sets the vertical range, and a box picked in the plan sets the
 * horizontal range. These ranges become the section box of a new or replaced 3D view. Execute only
 * checks the license and hands off to CreatePartialView, which does all the work inside one manual
 * transaction. That transaction opens before the name-clash dialog and the box pick, so the view
 * exists before the user chooses its extent. Optionally it copies a chosen view's hidden elements
 * onto the new view, then commits and activates it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Windows.Forms;


/// <summary>
/// Manual transaction mode means Revit opens no transaction for the command, so CreatePartialView
/// starts and commits its own.
/// </summary>
[Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
public class PartialView3DCommand : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        // Without a license the command ends as Cancelled and no form or view is created.
        if (!License.HaveLicense())
        {
            return Result.Cancelled;
        }
        return CreatePartialView(commandData, ref messages);
    }

    internal Result CreatePartialView(ExternalCommandData commandData, ref string messages)
    {
        UIApplication uiApp = commandData.Application;
        Document doc = uiApp.ActiveUIDocument.Document;
        // The picked box is read in plan coordinates, so the active view must be a plan; any other
        // view type returns Failed with this message shown to the user.
        if (!(doc.ActiveView is ViewPlan))
        {
            messages = "只能在平面视图窗口选择局部视图范围，请切换到楼层平面视图";
            return Result.Failed;
        }

        FormSelectLevelsPartial FormSL = new FormSelectLevelsPartial(doc);
        // Cancelling the form stops before any transaction is started or the model is changed.
        if(FormSL.ShowDialog() == DialogResult.Cancel)
        {
            return Result.Cancelled;
        }
        Selection select = uiApp.ActiveUIDocument.Selection;

        DateTime dateT = System.DateTime.Now;


        string partialName = null;
        try
        {
            //1,一个标高，截至下一个标高
            //2,窗选全部，默认1的标高至15米的截至范围
            //3,两个以上标高，第一个标高至最后一个标高的下一个标高
             

            //所有按高度排序的标高列表
            List<Level> levels = null;
            // The top of the range is found as the entry after a selected level in this
            // height-ordered list.
            levels = LevelTools.getLevelsInOrder(doc);

            double topLevel = 0;//view的顶部标高
            double bottomLevel = 0;//底部标高

            Level level = null;
            Level levelMin = null;

            partialName = "局部3D视图";
            // A selectMode of "0" means the form supplied no levels, so the plan's own level is
            // used, which leads into the single-level branch below.
            if (FormSL.selectMode == "0")//未加载界面参数的情况
            {
                FormSL.selectedLevels.Add(doc.ActiveView.GenLevel);
            }

            if (FormSL.selectedLevels.Count == 1)
            {

                levelMin = FormSL.selectedLevels[0];
                // A tempView of 0 builds the name from the level name and a yyyyMMddHHmmss
                // timestamp, so repeated runs give distinct names; otherwise the form's suffix is
                // used, and a later run can clash with an existing view.
                if(FormSL.tempView == 0)
                {
                    partialName = partialName + " " + levelMin.Name + dateT.ToString("yyyyMMddHHmmss");
                }
                else
                {
                    partialName = partialName + "_" + FormSL.viewSuffix;
                }
                //计算截至的上部标高的标高
                for (int i = 0; i < levels.Count; i++)
                {
                    Level currentLevel = levels[i];
                    // Levels are matched by name, not by id. For example, levels at elevations 0,
                    // 3 and 6 with the one at 3 selected give bottom 3 and top 6. Selecting the
                    // highest one, at 6, gives top 6 + 15 = 21 in the same units as Elevation. If
                    // no name matches, topLevel stays 0.
                    if (currentLevel.Name.Equals(FormSL.selectedLevels[0].Name))
                    {
                        if (i < levels.Count - 1)
                        {

                            level = levels[i + 1];
                            topLevel = level.Elevation;
                        }
                        else if (i == levels.Count - 1)
                        {
                            level = null;
                            topLevel = FormSL.selectedLevels[0].Elevation + 15;
                        }
                        break;
                    }
                }
                bottomLevel = levelMin.Elevation;
            }
            else if (FormSL.selectedLevels.Count >= 2)
            {
                // With two or more levels the range runs from the first selected level up to the
                // level after the last selected one, so the order of selectedLevels decides both
                // ends.
                level = FormSL.selectedLevels[FormSL.selectedLevels.Count - 1];
                //计算截至的上部标高的标高
                for (int i = 0; i < levels.Count; i++)
                {
                    Level currentLevel = levels[i];
                    if (currentLevel.Name.Equals(level.Name))
                    {
                        if (i < levels.Count - 1)
                        {
                            topLevel = levels[i + 1].Elevation;
                        }
                        else if (i == levels.Count - 1)
                        {
                            topLevel = FormSL.selectedLevels[FormSL.selectedLevels.Count - 1].Elevation + 15;
                        }
                        break;
                    }
                }

                levelMin = FormSL.selectedLevels[0];
                bottomLevel = levelMin.Elevation;
                if (FormSL.tempView == 0)
                {
                    partialName = partialName + " " + levelMin.Name + "--" + level.Name;
                }
                else
                {
                    partialName = partialName + "_" + FormSL.viewSuffix;
                }
            }
                       

            FilteredElementCollector collect = new FilteredElementCollector(doc);
            collect.OfClass(typeof(View3D));
            // An existing 3D view with exactly the built name decides whether the user is asked to
            // replace it.
            IEnumerable<Element> elems = from elem in collect where (elem.Name.Equals(partialName)) select elem;
            View3D thisView = null;
            Transaction t = new Transaction(doc);
            // Starting here means that deleting, creating and naming the view, and the section box
            // set below, are all undone together on rollback.
            t.Start("CreatePartial3DView");
            if (elems.Count() > 0)
            {
                thisView = elems.First() as View3D;
                

                // Yes deletes the old view and creates a fresh one under the same name; No keeps
                // it and gives the new view a copy1 prefix; Cancel rolls everything back.
                TaskDialogResult result = TaskDialog.Show("局部三视图", "视图\""+thisView.Name+"\"已存在。覆盖这个视图吗？", TaskDialogCommonButtons.Cancel | TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No);
                if (TaskDialogResult.Yes == result)
                {
                    thisView = elems.First() as View3D;
                    VerTools.DeleteOneElement(doc, thisView);
                    thisView = VerTools.CreateView3D(doc, new XYZ(1, 1, -1));
                    thisView.Name = partialName;
                    

                }
                else if (TaskDialogResult.Cancel == result)
                {
                    t.RollBack();
                    return Result.Cancelled;
                }
                else if (TaskDialogResult.No == result)
                {
                    //做一个新建视图的选择
                    thisView = VerTools.CreateView3D(doc, new XYZ(1, 1, -1));
                    thisView.Name = "copy1" + partialName;

                }
            }
            else
            {
                thisView = VerTools.CreateView3D(doc, new XYZ(1, 1, -1));
                thisView.Name = partialName;
            }



            //select the fence area for the view;
            //窗选或框选视图范围
            PickedBox ab = null;
            try
            {
                // A directional pick lets the user drag in either direction; the corner order is
                // sorted out after the transform below.
                ab = select.PickBox(PickBoxStyle.Directional, "请窗选局部3D视图的范围,（若希望显示整个当前楼层的3D视图，窗选全部平面图范围）");
            }
            catch(Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                // Escaping the pick surfaces as an exception, which ends the command as Cancelled.
                return Result.Cancelled;
            }
            catch (System.Exception)
            {
                return Result.Cancelled;
            }


            //由参数控制是否显示剖面框
            Parameter CropBoxVisible = thisView.get_Parameter(BuiltInParameter.VIEWER_CROP_REGION_VISIBLE);
            // The crop region visibility parameter is switched on if it is off, so the section box
            // shows in the new view.
            if (CropBoxVisible.AsInteger() == 0)
            {
                CropBoxVisible.Set(1);
            }


            // 根据参数隐藏视图中是否显示三四视图线
            if (FormSL.showBox == 0)
            {
                // The element whose id is one below the new view's id is looked up, and it is
                // hidden in the new view only when it is a grid and showBox is 0.
                ElementId source_elemIdGrid = new ElementId(thisView.Id.IntegerValue - 1);
                Element elem_pre = VerTools.GetElement(doc, source_elemIdGrid);
                if (elem_pre != null && elem_pre.Category != null && elem_pre.Category.Id.IntegerValue.Equals((int)BuiltInCategory.OST_Grids))
                {
                    ElementSet elements_section_bubble = doc.Application.Create.NewElementSet();
                    elements_section_bubble.Insert(elem_pre);
                    if (elements_section_bubble.Size > 0)
                        VerTools.HideElement(thisView, elements_section_bubble);

                }
            }

            //取得用户选择的装修范围，根据楼层计算得到新楼层数据
            XYZ bottomLeft = new XYZ(ab.Max.X, ab.Max.Y, bottomLevel);
            XYZ topRight = new XYZ(ab.Min.X, ab.Min.Y, topLevel);
            BoundingBoxXYZ bb = thisView.GetSectionBox();
            Transform trf = bb.Transform;
            
            // Both corners are moved into the section box's local frame with the inverse
            // transform, because Min and Max are stored in that frame.
            XYZ boundT11 = trf.Inverse.OfPoint(bottomLeft);
            XYZ boundT12 = trf.Inverse.OfPoint(topRight);

            double max_boundT1X = Math.Max(boundT11.X, boundT12.X);
            double max_boundT1Y = Math.Max(boundT11.Y, boundT12.Y);
            double max_boundT1Z = Math.Max(boundT11.Z, boundT12.Z);
            double min_boundT1X = Math.Min(boundT11.X, boundT12.X);
            double min_boundT1Y = Math.Min(boundT11.Y, boundT12.Y);
            double min_boundT1Z = Math.Min(boundT11.Z, boundT12.Z);
            
            // Offsets come from the form in millimetres and are divided by 304.8 to give feet,
            // Revit's internal unit. A topOffset of 300 raises the top by about 0.98 ft, and a
            // negative bottomOffset lowers the bottom.
            bb.Max = new XYZ(max_boundT1X, max_boundT1Y, max_boundT1Z + FormSL.topOffset / 304.8);
            bb.Min = new XYZ(min_boundT1X, min_boundT1Y, min_boundT1Z + FormSL.bottomOffset / 304.8);

            thisView.SetSectionBox(bb);
            //处理局部三视图中的对象类型
            if (FormSL.viewName != "显示所有构件")
            {
                // The option text holds the view type and the view name joined by "--"; for
                // example "平面图--Level 1" gives type 平面图 and name Level 1. Without "--" viewName
                // stays null and no view matches.
                string[] viewStrings = FormSL.viewName.Split(new[] { "--" }, StringSplitOptions.None);
                string viewName = null;
                string viewType = null;
                if (viewStrings.Length > 1)
                {
                    viewName = viewStrings[1];
                }
                viewType = viewStrings[0];
                
                FilteredElementCollector fe = new FilteredElementCollector(doc);
                fe.OfClass(typeof(Autodesk.Revit.DB.View));
                ElementId viewId = ElementId.InvalidElementId;
                Autodesk.Revit.DB.View originView = null;
                foreach (Element e in fe)
                {
                    Autodesk.Revit.DB.View v = e as Autodesk.Revit.DB.View;

                    // Only a 3D view, a floor plan, or a section or elevation view with the same
                    // name is accepted as the source; the first match ends the search.
                    if (viewType == "三视图")
                    {
                        if (viewName == e.Name && v.ViewType == ViewType.ThreeD)
                        {
                            viewId = e.Id;
                            originView = v;
                            break;
                        }
                    }
                    else if (viewType == "平面图")
                    {
                        if (viewName == e.Name && v.ViewType == ViewType.FloorPlan)
                        {
                            viewId = e.Id;
                            originView = v;
                            break;
                        }

                    }
                    else if (viewType == "剖立面")
                    {
                        if (viewName == e.Name)
                        {
                            if(v.ViewType == ViewType.Section ||  v.ViewType == ViewType.Elevation)
                            {
                                viewId = e.Id;
                                originView = v;
                                break;
                            }
                            
                        }

                    }
                    
                }

                if(viewId != ElementId.InvalidElementId)
                {
                    ElementSet elements_new = doc.Application.Create.NewElementSet();
                    
                    // Only elements visible in the new view are collected, and each one hidden in
                    // the source view is hidden here too, so those elements match the source's
                    // visibility.
                    FilteredElementCollector fe2 = new FilteredElementCollector(doc, thisView.Id);
                    foreach (Element e in fe2)
                    {
                        bool isHidden = e.IsHidden(originView);
                        if(isHidden)
                        {
                            elements_new.Insert(e);
                        }

                    }
                    if (elements_new.Size > 0)
                        VerTools.HideElement(thisView, elements_new);
                }

            }



            t.Commit();
            // The view is activated only after the commit.
            uiApp.ActiveUIDocument.ActiveView = thisView;
        }
        catch (Exception ex)
        {
            // Any other error shows its message and stack trace and returns Failed, without
            // reaching the commit.
            Autodesk.Revit.UI.TaskDialog.Show("MyCommand", ex.Message + ex.StackTrace);
            return Result.Failed;
        }
        return Result.Succeeded;
    }

}
