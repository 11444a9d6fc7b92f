/*
 * Finds elements on chosen levels whose bounding box lies wholly inside another element's box of
 * the same kind, then either deletes the inner ones or marks them with red circles and selects
 * them. Execute collects all levels and shows CheckOverlapForm with this command, so the level and
 * kind choices come back through the public properties. It then gathers beams, columns, floors and
 * walls on the needed levels into per-kind lists and passes each non-empty list to
 * CheckTwoBoundEqual. That method shares lst_found and the deletion log list with Execute. Every
 * edit, including the line style made by SetLineStyle, happens inside the one transaction that
 * Execute opens first and commits last.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
namespace BRABETRA
{
	/// <summary>
	/// Manual mode means Revit opens no transaction for the command, which is why Execute starts
	/// and commits its own around every change.
	/// </summary>
	[Transaction(TransactionMode.Manual)]
        public class CheckOverlapElement : IExternalCommand
        {
            #region 自定义属性
            /// <summary>
            /// 当前视图的所有楼层 
            /// </summary>
            public List<Level> AllLevels
            {
                get { return m_allLevels; }
                // Assigning empties the list being replaced before the field takes the new one, so
                // any other holder of the old list sees it empty afterwards.
                set { m_allLevels.Clear(); m_allLevels = value; }
            }

            private List<Level> m_allLevels = new List<Level>();

            /// <summary>
            /// 视图 选择需要的楼层
            /// </summary> 
            public List<Level> NeededLevels
            {
                get { return m_neededLevels; }
                // Like AllLevels, assigning empties the previous list before replacing it.
                set { m_neededLevels.Clear(); m_neededLevels = value; }
            }

            private List<Level> m_neededLevels = new List<Level>();

            /// <summary>
            /// 筛选梁
            /// </summary>
            public bool IsBeam { get; set; }

            /// <summary>
            /// 筛选柱
            /// </summary>
            public bool IsColumn { get; set; }

            /// <summary>
            /// Like IsBeam and IsColumn, IsWall and IsFloor choose which element kinds Execute
            /// gathers; they are read only after the dialog returns OK.
            /// </summary>
            public bool IsWall { get; set; }

            public bool IsFloor { get; set; }

            /// <summary>
            /// When true, CheckTwoBoundEqual deletes every contained element and logs it; when
            /// false it draws a marker circle and adds the id to lst_found instead.
            /// </summary>
            public bool IsDelete { get; set; }

            /// <summary>
            /// Per-kind elements found on the needed levels; each list is compared only within
            /// itself, so a beam inside a wall's box is never reported.
            /// </summary>
            private List<Element> lst_wall = new List<Element>();
            private List<Element> lst_beam = new List<Element>();
            private List<Element> lst_column = new List<Element>();
            private List<Element> lst_floor = new List<Element>();
            /// <summary>
            /// Ids of contained elements found in marking mode, kept without repeats and later made
            /// the selection.
            /// </summary>
            private List<ElementId> lst_found = new List<ElementId>();
            #endregion

            /// <summary>
            /// Returns Cancelled when the dialog closes with anything but OK, otherwise Succeeded
            /// after checking each chosen kind; the transaction is committed on both paths.
            /// </summary>
            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                UIApplication uiApp = commandData.Application;

                Autodesk.Revit.ApplicationServices.Application app = uiApp.Application;
                UIDocument uiDoc = uiApp.ActiveUIDocument;
                Document doc = uiDoc.Document;

                //开启事务 
                Transaction ts = new Transaction(doc, "检测重复图元");
                // Started before the dialog, because SetLineStyle, NewModelCurve and Delete later
                // need an open transaction.
                ts.Start();


                { 
                    //获取楼层
                    AllLevels = new FilteredElementCollector(doc).
                                OfClass(typeof(Level)).Cast<Level>().ToList();
                        using (CheckOverlapForm myForm = new CheckOverlapForm(this))
                        {
                            if (DialogResult.OK != myForm.ShowDialog())
                            {
                                // Nothing has been changed yet, so committing here only closes the
                                // transaction before leaving.
                                ts.Commit();
                                return Result.Cancelled;
                            }
                        }
                }
                 
                {
                    int tmpInt;

                    /**************************两个图元之间完全重合的部分********/
                    #region 筛选  
                    List<FamilyInstance> BeamFamilyInstance= new FilteredElementCollector(doc).
                        OfClass(typeof(FamilyInstance)).
                        OfCategory(BuiltInCategory.OST_StructuralFraming).Cast<FamilyInstance>().ToList<FamilyInstance>();

                    ElementCategoryFilter familyInstanceFilter = new ElementCategoryFilter(BuiltInCategory.OST_Columns);
                    ElementCategoryFilter myFamilyInstanceFilter = new ElementCategoryFilter(BuiltInCategory.OST_StructuralColumns);
                    // Columns are taken from both the architectural and the structural column
                    // categories through this OR filter.
                    LogicalOrFilter instanceFilter = new LogicalOrFilter(familyInstanceFilter, myFamilyInstanceFilter);

                    List<FamilyInstance> ColumnFamilyInstance = new FilteredElementCollector(doc).
                        OfClass(typeof(FamilyInstance)).
                        WherePasses(instanceFilter).Cast<FamilyInstance>().ToList<FamilyInstance>();


                    List<Wall> lst_tmpWall = new FilteredElementCollector(doc).
                        OfClass(typeof(Wall)).
                        WhereElementIsNotElementType().Cast<Wall>().ToList<Wall>();

                    List<Floor> lst_tmpFloor = new FilteredElementCollector(doc).
                        OfClass(typeof(Floor)).
                        WhereElementIsNotElementType().Cast<Floor>().ToList<Floor>();
                    #endregion 
                    //获取梁柱墙的标高
                    foreach (Level levelE in NeededLevels)
                    {

                        #region 收集图元
                        if (IsBeam)
                        {
                            foreach (FamilyInstance beamEle in BeamFamilyInstance)
                            {
                                // Beams are matched by their reference level parameter rather than
                                // by LevelId.
                                tmpInt = beamEle.get_Parameter(BuiltInParameter.
                                    INSTANCE_REFERENCE_LEVEL_PARAM).AsElementId().IntegerValue;
                                if (tmpInt.Equals(levelE.Id.IntegerValue))
                                {
                                    lst_beam.Add(beamEle);
                                }
                            }

                        }

                        if (IsColumn)
                        {
                            foreach (FamilyInstance colEle in ColumnFamilyInstance)
                            {
                                // Columns, floors and walls are matched by LevelId against each
                                // needed level's id.
                                int lvlid = colEle.LevelId.IntegerValue;
                                if (lvlid.Equals(levelE.Id.IntegerValue))
                                {
                                    lst_column.Add(colEle);
                                }
                            }
                        }

                        if (IsFloor)
                        {
                            foreach (Floor floor in lst_tmpFloor)
                            {
                                int lvlid = floor.LevelId.IntegerValue;
                                if (lvlid.Equals(levelE.Id.IntegerValue))
                                {
                                    lst_floor.Add(floor);
                                }
                            }
                        }
                         
                        if (IsWall)
                        {
                            foreach (Wall wall in lst_tmpWall)
                            {
                                int lvlid = wall.LevelId.IntegerValue;
                                if (lvlid.Equals(levelE.Id.IntegerValue))
                                {
                                    lst_wall.Add(wall);
                                }
                            }
                        }
                        #endregion
                    }

                    VerTools.ClearSelection(uiDoc.Selection);
                    List<string> deleteElementList = new List<string>();
                    // Each kind is checked on its own, and all calls append to the same
                    // deleteElementList, so the log holds beams, then columns, floors and walls.
                    if (lst_beam.Count > 0)
                    {
                        CheckTwoBoundEqual(uiDoc,doc, lst_beam, IsDelete,ref deleteElementList);
                    }
                    if (lst_column.Count > 0)
                    {
                        CheckTwoBoundEqual(uiDoc, doc,lst_column, IsDelete, ref deleteElementList);
                    }
                    if (lst_floor.Count > 0)
                    {
                        CheckTwoBoundEqual(uiDoc, doc,lst_floor, IsDelete, ref deleteElementList);
                    }
                    if (lst_wall.Count > 0)
                    {
                        CheckTwoBoundEqual(uiDoc, doc,lst_wall, IsDelete,ref deleteElementList);
                    }

                    // Only delete mode adds entries, so no file is written when marking.
                    if(deleteElementList.Count > 0)
                    {
                        //写入文件存档
                        string tempPath = Environment.GetEnvironmentVariable("TEMP");
                        DirectoryInfo topDi = new DirectoryInfo(tempPath);

                        DateTime dt = DateTime.Now;

                        // The index passed is 1-based: with three entries the calls pass 1, 2 and
                        // 3 with list items 0, 1 and 2, all with the same timestamp string taken
                        // once before the loop and the same file path under TEMP.
                        for (int i = 1; i <= deleteElementList.Count; i++)
                        {
                            OTSetting.Write(dt.ToString(), i.ToString(), deleteElementList[i - 1], topDi.FullName + "\\查重命令删除图元.ini");
                        }
                    }

                    // lst_found only fills in marking mode, so in delete mode the selection is not
                    // set here.
                    if (lst_found.Count > 0)
                    {
                        uiDoc.Selection.SetElementIds(lst_found);
                    }

                    //判断是否找到了图元
                    if (VerTools.GetSelectionSet(uiDoc.Selection,doc).Size > 0)
                        TaskDialog.Show("查找结果", "查找到" +
                            VerTools.GetSelectionSet(uiDoc.Selection,doc).Size.ToString() + "个重叠图元");
                    else
                    { 
                        // When the selection is empty, no dialog is shown and only the view is
                        // refreshed.
                        uiDoc.RefreshActiveView();
                    }          

                    // Committing keeps the deletions, circles and any new line style together as
                    // one undo step.
                    ts.Commit();
                    return Result.Succeeded;
                }
            }

            /// <summary>
            /// Returns the first graphics style named lineStyleName, creating a Lines subcategory
            /// with that name, the given color and line weight 2 when none exists. The first call
            /// in a document creates it and later calls find it. It must run inside an open
            /// transaction because NewSubcategory changes the document.
            /// </summary>
            private static GraphicsStyle SetLineStyle(Document doc, string lineStyleName, Color color)
            {
                // Look for a graphics style with the specified name and create it if not found
                GraphicsStyle lineStyle = null;
                var collector = new FilteredElementCollector(doc);
                collector.OfClass(typeof(GraphicsStyle));

                // Every graphics style in the document is scanned, and the first whose name
                // matches is used.
                foreach (Element element in collector)
                {
                    if (element.Name == lineStyleName)
                    {
                        lineStyle = element as GraphicsStyle;
                        break;
                    }
                }

                if (lineStyle == null)
                {
                    // Line style should be created under Lines category
                    var linesCategory = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Lines);

                    // Create new subcategory under Lines
                    Category newLineStyleCategory = doc.Settings.Categories.NewSubcategory(linesCategory, lineStyleName);

                    // Set the line style's color
                    newLineStyleCategory.LineColor = color;

                    // Find the associated graphics style
                    var graphStyleCollector = new FilteredElementCollector(doc);
                    graphStyleCollector.OfClass(typeof(GraphicsStyle));
                    // The new style is found by a second scan, since NewSubcategory returns a
                    // Category rather than its graphics style.
                    foreach (Element element in graphStyleCollector)
                    {
                        if (element.Name == lineStyleName)
                        {
                            lineStyle = element as GraphicsStyle;
                            // Weight 2 is set for the style type of the style that matched first,
                            // projection or cut.
                            newLineStyleCategory.SetLineWeight(2, lineStyle.GraphicsStyleType);
                            break;
                        }
                    }
                }

                // Null only if neither scan found a style with the name.
                return lineStyle;
            }

            /// <summary>
            /// Tests every ordered pair of distinct elements and treats ele_j as overlapping when
            /// its box lies wholly inside ele_i's, boundaries included, at a cost of O(n²) pairs.
            /// For example, i from (0,0,0) to (10,10,3) holds j from (2,2,0) to (8,8,3), but not a
            /// j reaching Y 10.5. Matches are deleted and logged into sb, or marked and gathered in
            /// lst_found.
            /// </summary>
            private void CheckTwoBoundEqual(UIDocument uiDoc,Document doc, List<Element> list, bool delete, ref List<string> sb)
            {
                //线的颜色 
                string longStyleName = "GlsCheckElementMark";
                Color longColor = new Color(255, 0, 0);
                // Looked up on each call, one per element kind; with the name fixed, all markers
                // share one red style.
                GraphicsStyle longLine = SetLineStyle(doc, longStyleName, longColor);

                foreach (Element ele_i in list)
                {
                    // Deletions earlier in this loop leave element objects invalid, so both loops
                    // skip them. Of two elements with identical boxes, the one earlier in the list
                    // deletes the other before that one's own turn as ele_i.
                    if (!ele_i.IsValidObject)
                        continue;
                    // Model boxes are taken, as the elements come from the chosen levels and
                    // not from the active view; a view box is null for one not shown in it.
                    BoundingBoxXYZ bb_i = ele_i.get_BoundingBox(null);
                    XYZ max_i = bb_i.Max;
                    XYZ min_i = bb_i.Min;

                    string typePath = ele_i.GetType().ToString();
                    int dot = typePath.LastIndexOf('.');
                    // The short name is the text after the last dot of the runtime type, e.g.
                    // Autodesk.Revit.DB.Wall gives Wall. With no dot, LastIndexOf gives -1 and the
                    // whole name is kept. Each list holds one runtime type, so ele_i's type also
                    // names ele_j.
                    string typeName = typePath.Substring(dot + 1);

                    foreach (Element ele_j in list)
                    {
                        if (!ele_j.IsValidObject)
                            continue;
                        // An element is not compared with itself, since every box contains itself.
                        if (ele_i.Id.IntegerValue != ele_j.Id.IntegerValue)
                        {
                            BoundingBoxXYZ bb_j = ele_j.get_BoundingBox(null);
                            XYZ max_j = bb_j.Max;
                            XYZ min_j = bb_j.Min;
                            //判断互相包裹
                            if ((min_j.X - min_i.X >= 0 && min_j.Y - min_i.Y >= 0 && min_j.Z - min_i.Z >= 0 &&
                                max_i.X - max_j.X >= 0 && max_i.Y - max_j.Y >= 0 && max_i.Z - max_j.Z >= 0))
                            {
                                // Identical boxes contain each other, so in marking mode both
                                // elements of such a pair are marked, while delete mode removes
                                // only one.
                                if (delete)
                                {
                                    //写入文件存档 
                                    if (typeName != null)
                                    {
                                        sb.Add("类型：" + typeName + "，id：" + ele_j.Id.ToString());
                                    }
                                    else
                                    {
                                        sb.Add("类型：" + typePath.ToString() + "，id：" + ele_j.Id.ToString());
                                    }

                                    // Deleting invalidates ele_j's object, which the IsValidObject
                                    // checks rely on for the rest of both loops.
                                    doc.Delete(ele_j.Id);
                                }
                                else
                                {
                                    // The marker sits at the plan centre of j's box, at the box's
                                    // top height.
                                    XYZ center = new XYZ((min_j.X + max_j.X) / 2, (min_j.Y + max_j.Y) / 2, max_j.Z);
                                     
                                    // A circle of radius 1 in internal units (feet), from angle 0
                                    // to 2π in the XY plane, matching the horizontal plane below.
                                    Arc arc = Arc.Create(center, 1, 0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);

                                    //创建一个与试图垂直的平面
                                    Plane plane = doc.Application.Create.NewPlane(XYZ.BasisZ, center);
                                    SketchPlane sketchPlane = SketchPlane.Create(doc, plane);
                                      
                                    // A new sketch plane is created for every marker, so each
                                    // match adds both a sketch plane and a model curve to the
                                    // document.
                                    ModelCurve curveElement = doc.Create.NewModelCurve(arc, sketchPlane);

                                    curveElement.LineStyle = longLine;

                                    // A circle is drawn for each containing element, so an element
                                    // inside several others gets several circles while its id is
                                    // listed once.
                                    if (!lst_found.Contains(ele_j.Id))
                                    {
                                        lst_found.Add(ele_j.Id);
                                    }
                                }

                            }
                        }
                    }

                }

            }
        }
}
