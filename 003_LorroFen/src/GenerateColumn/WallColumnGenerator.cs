/*
 * Places constructional column family instances into Revit walls: at corners, T and cross
 * junctions, free wall ends, beside openings and at intervals along long walls. Execute collects
 * the visible walls and fills a modal dialog with level and wall-type check boxes and a
 * per-thickness settings table. It then loads and activates the column types in their own
 * transaction and runs the chosen generators inside one "生成构造柱" transaction. The generators share
 * wallInfoList, columnSettingList and existColumnLocations, and queue their work in
 * columnFlipedList and connectColumns. Only after every generator has run are the queued flips
 * applied and the columns joined to walls and floors, or deleted where they overlap another
 * column.
 */
namespace GenerateColumn
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using Autodesk.Revit;
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Selection;

    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class WallColumnGenerator : IExternalCommand
    {
        #region 字段
        /// <summary>
        /// Set from the command data at the start of Execute; its ActiveUIDocument supplies both
        /// the document and the interactive wall picking.
        /// </summary>
        private Autodesk.Revit.UI.UIApplication revitApp;
        /// <summary>
        /// Static and assigned in Execute, so every helper here works on the document of the latest
        /// Execute call, and none of them can run before Execute has set it.
        /// </summary>
        private static Autodesk.Revit.DB.Document doc;
        /// <summary>
        /// The dialog is created together with the command object. makeWallInfoShow adds controls
        /// to it and shows it, and afterwards Execute, modifyWallInfoList and getUserSetting read
        /// its check boxes, radio buttons, text boxes and grid.
        /// </summary>
        private Form1 showForm = new Form1();
        /// <summary>
        /// Filled by getWallsIds from the final wallInfoList. getIntersectBySolid builds its
        /// collector from these ids, so junction searches see only the walls being processed.
        /// </summary>
        public IList<ElementId> doWallsId = new List<ElementId>();
        /// <summary>
        /// Starts as every visible non-curtain wall in the document, then is replaced by picked
        /// walls or narrowed by the dialog choices; every generator walks this list.
        /// </summary>
        public System.Collections.Generic.List<WallInfo> wallInfoList = new System.Collections.Generic.List<WallInfo>();
        /// <summary>
        /// The five type lists are filled by getColumnFamilySymbols from the document and, where
        /// needed, from family files. Each generator takes First() of its list, so a list must hold
        /// at least one type before its generator runs.
        /// </summary>
        private IList<Autodesk.Revit.DB.FamilySymbol> lColumnSymbols = new List<Autodesk.Revit.DB.FamilySymbol>();
        private IList<Autodesk.Revit.DB.FamilySymbol> tColumnSymbols = new List<Autodesk.Revit.DB.FamilySymbol>();
        private IList<Autodesk.Revit.DB.FamilySymbol> shiColumnSymbols = new List<Autodesk.Revit.DB.FamilySymbol>();
        private IList<Autodesk.Revit.DB.FamilySymbol> yiColumnSymbols = new List<Autodesk.Revit.DB.FamilySymbol>();
        private IList<Autodesk.Revit.DB.FamilySymbol> unilateralColumnSymbols = new List<Autodesk.Revit.DB.FamilySymbol>();
        /// <summary>
        /// Insertion points of the columns placed in this run, added in the order the generators
        /// ran. The opening generators consult it through ifInExistLocations so that they do not
        /// place a second column within one foot of a recorded one.
        /// </summary>
        public IList<XYZ> existColumnLocations = new List<Autodesk.Revit.DB.XYZ>();

        //这里存储了用户的墙对应的构造柱的长度等设置
        private IList<ColumnSetting> columnSettingList = new List<ColumnSetting>();
        /// <summary>
        /// Columns that connectColumnWall will join to walls and floors at the end, or delete if
        /// they overlap another column. It also receives existing columns that getAllOpeningInWall
        /// unjoins from a wall.
        /// </summary>
        private IList<Autodesk.Revit.DB.FamilyInstance> connectColumns = new List<Autodesk.Revit.DB.FamilyInstance>();
        /// <summary>
        /// Flip requests collected while placing. flipColumn applies them after all generators have
        /// run, so each flip acts on a fully created instance.
        /// </summary>
        public IList<FlipColumns> columnFlipedList = new List<FlipColumns>();

        //用于测试的柱子
        public IList<Autodesk.Revit.DB.FamilyInstance> testColumns = new List<Autodesk.Revit.DB.FamilyInstance>();
        #endregion

        #region 点击窗体触发构造柱生成的入口
        /// <summary>
        /// Entry point of the external command. The Manual transaction mode in the attribute means
        /// the command opens and commits its own transactions. Succeeded is returned only after the
        /// main transaction commits; a license refusal, an unconfirmed dialog or any caught
        /// exception returns Failed.
        /// </summary>
        public Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData,ref string messages, Autodesk.Revit.DB.ElementSet elements)
        {
            try
            {
                // The UI application is kept in a field because later helpers reach the active
                // document and selection through it.
                revitApp = commandData.Application;
                doc = revitApp.ActiveUIDocument.Document;
                // Runs before everything else because it both fills wallInfoList and blocks in the
                // modal dialog whose controls drive every later step.
                makeWallInfoShow();

                // 用户权限验证,想要操作这个菜单需要模型深化权限
                if (!PurchasedLicense.GetAdvance() && !License.HasADVGracePeriod())
                {
                    MessageBox.Show("本机没有模型深化功能授权");

                    // Refused at this point, the command has made no model change.
                    return Autodesk.Revit.UI.Result.Failed;
                }
                // tagSure on the form decides whether the user confirmed the dialog. When it is
                // false the command ends with Failed and nothing is loaded or placed.
                if (showForm.tagSure)
                {
                    // Type loading runs and commits in its own transaction before the main one is
                    // started, because a document can have only one open transaction at a time.
                    getColumnFamilySymbols();
                    // One transaction holds every column, flip and join of this run, so the whole
                    // run is committed or rolled back as a unit.
                    Transaction trans = new Transaction(doc);
                    trans.Start("生成构造柱");
                    // With radioButton4 the user picks the walls by hand, and those replace the
                    // full list gathered for the dialog.
                    if (showForm.radioButton4.Checked)
                    {
                        //选择墙体
                        ISelectionFilter selectionFilter = new WallSelectionFilter();

                        // The filter lets only wall elements be picked. Cancelling the pick raises
                        // an exception, which the outer catch turns into a Failed result.
                        IList<Reference> selectWalls = revitApp.ActiveUIDocument.Selection.PickObjects(ObjectType.Element, selectionFilter, "Please select walls");
                        // Cleared first so that the walls gathered for the dialog do not mix with
                        // the picked ones.
                        wallInfoList.Clear();
                        getWallInfoList2(selectWalls);
                    }
                    else if(showForm.radioButton3.Checked)
                    {
                        // With radioButton3 the list is narrowed to walls whose level and type
                        // were both checked in the dialog. With neither radio button checked,
                        // every wall from the dialog list is kept.
                        modifyWallInfoList();
                    }

                    try
                    {
                        // Settings and ids must be read before any generator runs: column sizes
                        // come from columnSettingList and junction searches from doWallsId.
                        getUserSetting();
                        getWallsIds();
                        //根据选择,生成不同的构造柱

                        if (showForm.checkBox1.Checked)
                        {
                            // Junction generators run first, in the order cross, T, then L. They
                            // record their points in existColumnLocations before the end, opening
                            // and long-wall generators run.
                            generateForShiShapeIntersectWall();
                            generateForTShapeIntersectWall();
                            generateForLShapeIntersectWall();
                        }
                        if (showForm.checkBox2.Checked)
                        {
                            // checkBox2 adds single-sided columns at wall ends that touch no other
                            // listed wall.
                            generateForLonelyWall();
                        }
                        if (showForm.checkBox4.Checked)
                        {
                            // checkBox4 spaces columns along walls using a limit derived from each
                            // wall's own height; checkBox3 below does the same with a length typed
                            // by the user.
                            generateForLongWalls();
                        }
                        if (showForm.checkBox3.Checked)
                        {
                            double length = Convert.ToDouble(showForm.textBox1.Text);
                            generateForLongWalls(length);
                        }
                        if (showForm.checkBox5.Checked)
                        {
                            // In generateForOpeningWall1 this width is compared with the spacing
                            // of opening centres converted to metres.
                            double width = Convert.ToDouble(showForm.textBox2.Text);
                            generateForOpeningWall1(width);
                        }
                        if (showForm.checkBox6.Checked)
                        {
                            // checkBox6 selects side columns at wide openings. radioButton1 uses
                            // full-height columns throughout; radioButton2 adds a height rule for
                            // narrow openings that start at the wall base.
                            if (showForm.radioButton1.Checked)
                            {
                                double width = Convert.ToDouble(showForm.textBox3.Text);
                                // Only openings wider than this value, in metres, get columns at
                                // their sides.
                                generateForOpeningWall2(width);
                            }
                            else if (showForm.radioButton2.Checked)
                            {
                                double width = Convert.ToDouble(showForm.textBox3.Text);
                                double doorWidth = Convert.ToDouble(showForm.textBox4.Text);
                                // With radioButton2, openings narrower than doorWidth that start
                                // at the wall base get columns only as tall as the opening.
                                generateForOpeningWall2(width, doorWidth);
                            }
                        }
                        // Flips are applied before connectColumnWall, which may delete columns
                        // that are also queued for flipping.
                        flipColumn(columnFlipedList);
                        connectColumnWall(connectColumns);

                        // Commit makes all placed columns, flips and joins permanent as a single
                        // undo step.
                        trans.Commit();
                    }
                    catch
                    {
                        // Any exception in the generators undoes every column and every join
                        // change made in this run, then goes on to the outer catch, which shows
                        // its message and fails the command.
                        trans.RollBack();
                        throw;
                    }
                   
                    // Reached only after a successful commit; a rethrown exception skips it.
                    return Autodesk.Revit.UI.Result.Succeeded;
                }
                else
                {
                    // The dialog was not confirmed, so no transaction was opened.
                    return Autodesk.Revit.UI.Result.Failed;
                }
            }
            catch (Exception e)
            {
                // Every exception ends here, including the one rethrown after rollback: its
                // message is shown in a task dialog and the command reports failure.
                TaskDialog.Show("生成构造柱", e.Message);
                return Autodesk.Revit.UI.Result.Failed;
            }
        }
        #endregion

        #region 获取所有的墙体信息

        /// <summary>
        /// Fills wallInfoList with every wall in the document that is neither a curtain wall nor
        /// hidden in the active view, recording each wall's type name, level and level name. Walls
        /// are appended, so the list must be empty beforehand to avoid duplicates.
        /// </summary>
        public void getWallInfoList()
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            // The category and class filters together keep only Wall elements of the walls
            // category.
            IList<Autodesk.Revit.DB.Element> wallList = collector.OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_Walls).OfClass(typeof(Autodesk.Revit.DB.Wall)).ToElements();

            foreach (Autodesk.Revit.DB.Element element in wallList)
            {
                Autodesk.Revit.DB.Wall wall = element as Autodesk.Revit.DB.Wall;
                //过滤掉幕墙和隐藏的墙
                if (wall.WallType.Kind != Autodesk.Revit.DB.WallKind.Curtain)
                {
                    // Hidden state is judged against the active view only, so a wall hidden only
                    // in another view is still collected.
                    if (!element.IsHidden(doc.ActiveView))
                    {
                        WallInfo temp = new WallInfo();
                        temp.elemWall = wall;
                        temp.wallSymbol = element.Name;
                        // The level comes from the wall's LevelId. Its name is copied so the
                        // dialog and the filters can compare names without going back to the
                        // level.
                        temp.level = doc.GetElement(wall.LevelId) as Autodesk.Revit.DB.Level;
                        temp.levelName = temp.level.Name;
                        wallInfoList.Add(temp);
                    }
                }
            }
        }

        /// <summary>
        /// Builds WallInfo entries from picked references in the same way as getWallInfoList,
        /// skipping walls hidden in the active view. Curtain walls are not removed here, because
        /// picking checks only the category.
        /// </summary>
        public void getWallInfoList2(IList<Reference> selectWalls)
        {
            Autodesk.Revit.DB.Element element = null;
            foreach (Reference wR in selectWalls)
            {
                // Each reference is resolved to its element before the hidden test.
                element = doc.GetElement(wR);
                //过滤掉隐藏的墙
                if (!element.IsHidden(doc.ActiveView))
                {
                    WallInfo temp = new WallInfo();
                    temp.elemWall = element as Autodesk.Revit.DB.Wall;
                    temp.wallSymbol = element.Name;
                    temp.level = doc.GetElement((element as Autodesk.Revit.DB.Wall).LevelId) as Autodesk.Revit.DB.Level;
                    temp.levelName = temp.level.Name;
                    wallInfoList.Add(temp);
                }
            }
        }

        /// <summary>
        /// Bubble sort of wallInfoList by the EXTENTS_BUILDING_HEIGHT value of each wall's level,
        /// lowest first. Walls swap only when the earlier value is strictly greater, so walls with
        /// equal values keep their relative order. For values 3, 1, 2 the first pass gives 1, 2, 3.
        /// makeWallInfoShow calls it so that the level check boxes appear in this order.
        /// </summary>
        public void sortAccordingToLevel()
        {
            //按标高排序
            for (int i = 0; i < wallInfoList.Count - 1; i++)
            {
                for (int j = 0; j < wallInfoList.Count - 1 - i; j++)
                {
                    WallInfo temp1 = wallInfoList[j];
                    Autodesk.Revit.DB.Parameter param1 = temp1.level.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.EXTENTS_BUILDING_HEIGHT);

                    WallInfo temp2 = wallInfoList[j + 1];
                    Autodesk.Revit.DB.Parameter param2 = temp2.level.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.EXTENTS_BUILDING_HEIGHT);

                    if (param1.AsDouble() > param2.AsDouble())
                    {
                        WallInfo wallInfo = new WallInfo();
                        wallInfo = wallInfoList[j];
                        wallInfoList[j] = wallInfoList[j + 1];
                        wallInfoList[j + 1] = wallInfo;
                    }
                }
            }
        }

        #endregion

        #region 获取构造柱类型
        /// <summary>
        /// 获取墙文件夹下的构造柱族 
        /// </summary>
        public void getColumnFamilySymbols()
        {
            //筛选构造柱，并分类保存
            ElementClassFilter elementClassFilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.FamilyInstance), true);
            // The class filter above is inverted, so together with the structural column category
            // the collector keeps elements that are not FamilyInstance objects, which are the
            // column types; each is then cast to FamilySymbol.
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            IList<Autodesk.Revit.DB.Element> myColumns = collector.WherePasses(elementClassFilter).OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_StructuralColumns).ToElements();
            foreach (Autodesk.Revit.DB.Element element in myColumns)
            {
                // Types are sorted into the five lists by an exact match of the type name against
                // five fixed strings; any other column type is ignored.
                string temp = element.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_TYPE_NAME).AsString();
                if (temp.Equals("构造柱-L字型"))
                {
                    lColumnSymbols.Add(element as Autodesk.Revit.DB.FamilySymbol);
                }
                else if (temp.Equals("构造柱-T字型"))
                {
                    tColumnSymbols.Add(element as Autodesk.Revit.DB.FamilySymbol);
                }
                else if (temp.Equals("构造柱-一字型"))
                {
                    yiColumnSymbols.Add(element as Autodesk.Revit.DB.FamilySymbol);
                }
                else if (temp.Equals("构造柱-十字型"))
                {
                    shiColumnSymbols.Add(element as Autodesk.Revit.DB.FamilySymbol);
                }
                else if (temp.Equals("构造柱-单侧"))
                {
                    unilateralColumnSymbols.Add(element as Autodesk.Revit.DB.FamilySymbol);
                }
            }

            //若文档中中没有相应的构造柱，则直接从文件中导入族
            //加载的族符号添加至各自的列表中
            string path = null;
            // The family folder is looked for beside the parent of the folder that holds this
            // assembly. With the assembly in X\bin, the path becomes X\Family.
            string path1 = System.IO.Path.GetDirectoryName(Assembly.GetAssembly(GetType()).Location);
            string path2 = System.IO.Path.GetDirectoryName(path1);
            path = path2 + "\\Family";
            // The concatenation never yields null, so only Directory.Exists decides. A missing
            // folder shows a warning and nothing is loaded.
            if (path == null || !Directory.Exists(path))
            {
                TaskDialog.Show("模型工具", "未找到族文件夹 Family，可能安装时丢失该文件夹");
            }
            if (path != null && Directory.Exists(path))
            {
                // Loading and activation get their own transaction, which is committed here before
                // Execute opens its main one.
                Transaction transaction = new Transaction(doc);
                transaction.Start("载入族");
                // A family file is loaded only when fewer than three types of that kind were found
                // in the document. Every type from the loaded family is then appended to the same
                // list, so types already in the document stay in front and First() returns one of
                // them.
                if (lColumnSymbols.Count < 3)
                {
                    Family family;
                    // The file names mirror the type names matched above, so a loaded family adds
                    // types of the same kind to its list.
                    doc.LoadFamily(path + "\\构造柱-L字型.rfa", out family);
                    foreach (Autodesk.Revit.DB.FamilySymbol loadedSymbosl in VerTools.GetFamilySymbols(family))
                    {
                        lColumnSymbols.Add(loadedSymbosl);
                    }
                }
                if (tColumnSymbols.Count < 3)
                {
                    Family family;
                    doc.LoadFamily(path + "\\构造柱-T字型.rfa", out family);
                    foreach (Autodesk.Revit.DB.FamilySymbol loadedSymbosl in VerTools.GetFamilySymbols(family))
                    {
                        tColumnSymbols.Add(loadedSymbosl);
                    }
                }
                if (shiColumnSymbols.Count < 3)
                {
                    Family family;
                    doc.LoadFamily(path + "\\构造柱-十字型.rfa", out family);
                    foreach (Autodesk.Revit.DB.FamilySymbol loadedSymbosl in VerTools.GetFamilySymbols(family))
                    {
                        shiColumnSymbols.Add(loadedSymbosl);
                    }
                }
                if (yiColumnSymbols.Count < 3)
                {
                    Family family;
                    doc.LoadFamily(path + "\\构造柱-一字型.rfa", out family);
                    foreach (Autodesk.Revit.DB.FamilySymbol loadedSymbosl in VerTools.GetFamilySymbols(family))
                    {
                        yiColumnSymbols.Add(loadedSymbosl);
                    }
                }
                if (unilateralColumnSymbols.Count < 3)
                {
                    Family family;
                    doc.LoadFamily(path + "\\构造柱-单侧.rfa", out family);
                    foreach (Autodesk.Revit.DB.FamilySymbol loadedSymbosl in VerTools.GetFamilySymbols(family))
                    {
                        unilateralColumnSymbols.Add(loadedSymbosl);
                    }
                }
                //族类型激活后才能放置
                foreach (Autodesk.Revit.DB.FamilySymbol symbol in lColumnSymbols.Concat(tColumnSymbols).Concat(shiColumnSymbols).Concat(yiColumnSymbols).Concat(unilateralColumnSymbols))
                {
                    // Activation happens inside the same transaction as the loading, so the types
                    // are ready before the main transaction places any instance.
                    symbol.Activate();
                }
                transaction.Commit();
            }
        }
        #endregion

        #region 获取墙体的信息并弹出窗口

        /// <summary>
        /// Collects and sorts the walls, builds the dialog's level and wall-type check boxes and
        /// one settings row per distinct wall thickness, then shows the dialog modally. Control
        /// returns to Execute only when the dialog closes.
        /// </summary>
        public void makeWallInfoShow()
        {
            getWallInfoList();
            sortAccordingToLevel();

            IList<string> levelsName = new List<string>();
            IList<string> symbolsName = new List<string>();

            // Check boxes stack from y = 5 in steps of 21 pixels, one column per panel: the first
            // three sit at 5, 26 and 47.
            int numY2 = 5;
            int numY1 = 5;

            foreach (WallInfo wallInfo in wallInfoList)
            {
                // Type names go into panel2 and level names into panel1, each name once; the two
                // lists only track which names already have a box.
                if (!symbolsName.Contains(wallInfo.wallSymbol))
                {
                    System.Windows.Forms.CheckBox checkBox2 = new System.Windows.Forms.CheckBox();
                    // AutoSize lets long names widen the box, and the fixed Left of 8 keeps all
                    // boxes in a single column.
                    checkBox2.AutoSize = true;
                    checkBox2.Text = wallInfo.wallSymbol;
                    checkBox2.Top = numY2;
                    checkBox2.Left = 8;
                    showForm.panel2.Controls.Add(checkBox2);
                    symbolsName.Add(wallInfo.wallSymbol);
                    numY2 = numY2 + 21;
                }
                if (!levelsName.Contains(wallInfo.levelName))
                {
                    System.Windows.Forms.CheckBox checkBox1 = new System.Windows.Forms.CheckBox();
                    checkBox1.AutoSize = true;
                    checkBox1.Text = wallInfo.levelName;
                    checkBox1.Top = numY1;
                    checkBox1.Left = 8;
                    showForm.panel1.Controls.Add(checkBox1);
                    levelsName.Add(wallInfo.levelName);
                    numY1 = numY1 + 21;
                }
            }

            // thickness holds the thickness strings that already have a grid row, so each distinct
            // thickness gets exactly one row.
            IList<string> thickness = new List<string>();
            // Row adding is enabled only while this method adds rows and disabled afterwards, so
            // the user can edit rows but not add new ones.
            showForm.dataGridView2.AllowUserToAddRows = true;
            int j = 0;
            // Any exception while filling the grid is swallowed; the rows added so far remain and
            // the dialog still opens.
            try
            {
                foreach (WallInfo wallInfo in wallInfoList)
                {
                    Autodesk.Revit.DB.Parameter param1 = wallInfo.elemWall.WallType.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_ATTR_WIDTH_PARAM);

                    // WALL_ATTR_WIDTH_PARAM is in feet, and multiplying by 304.8 gives
                    // millimetres, rounded to two places. A wall of about 0.656168 ft gives 200
                    // and the text "200". modifyColumnProperty, getColumnLength and the second
                    // generateColumnIntWall repeat this conversion, and must produce the same text
                    // for a setting row to match.
                    double wallW = param1.AsDouble() * 304.8;
                    wallW = Math.Round(wallW, 2);
                    string st = wallW.ToString();
                    if (!thickness.Contains(st))
                    {
                        // Cells of a row: 0 holds the row number counted from 1, 1 the thickness
                        // text, 2 and 3 the default text "随墙厚", and 4 the default 60.
                        // getUserSetting reads cells 1, 2 and 4.
                        int n = showForm.dataGridView2.Rows.Add();
                        showForm.dataGridView2.Rows[n].Cells[0].Value = (n + 1).ToString();
                        showForm.dataGridView2.Rows[n].Cells[1].Value = st;
                        showForm.dataGridView2.Rows[n].Cells[2].Value = "随墙厚";
                        showForm.dataGridView2.Rows[n].Cells[3].Value = "随墙厚";
                        showForm.dataGridView2.Rows[n].Cells[4].Value = 60;
                        thickness.Add(st);
                    }
                    j++;
                }
            }
            catch(Exception)
            {

            }
            //设置禁止添加行        
            showForm.dataGridView2.AllowUserToAddRows = false;
            // ShowDialog blocks until the user closes the dialog; Execute reads the form's state
            // afterwards.
            showForm.ShowDialog();
        }

        /// <summary>
        /// Appends the id of every wall now in wallInfoList. Execute calls it after the list has
        /// been picked or narrowed, so getIntersectBySolid searches only those walls.
        /// </summary>
        public void getWallsIds()
        {
            foreach (WallInfo wallInfo in wallInfoList)
            {
                doWallsId.Add(wallInfo.elemWall.Id);
            }
        }

        //通过Solid相交，获取参照区域内的墙体
        public IList<Autodesk.Revit.DB.Wall> getIntersectBySolid(XYZ pt)
        {
            // Finds the listed walls around a point by building a small solid there and testing
            // which walls intersect it. The wall whose end is pt is returned as well, so a free
            // end normally yields one wall and a three-wall junction yields three.
            IList<Autodesk.Revit.DB.Wall> intersectWall = new List<Autodesk.Revit.DB.Wall>();
            // The square is 1 foot on a side, centred on pt in plan at pt's height, and catches
            // any listed wall whose geometry enters it.
            double size = 1;
            XYZ v1 = new XYZ(pt.X - size / 2, pt.Y - size / 2, pt.Z);
            XYZ v2 = new XYZ(pt.X + size / 2, pt.Y - size / 2, pt.Z);
            XYZ v3 = new XYZ(pt.X + size / 2, pt.Y + size / 2, pt.Z);
            XYZ v4 = new XYZ(pt.X - size / 2, pt.Y + size / 2, pt.Z);

            Autodesk.Revit.DB.Line L1 = Autodesk.Revit.DB.Line.CreateBound(v1, v2);
            Autodesk.Revit.DB.Line L2 = Autodesk.Revit.DB.Line.CreateBound(v2, v3);
            Autodesk.Revit.DB.Line L3 = Autodesk.Revit.DB.Line.CreateBound(v3, v4);
            Autodesk.Revit.DB.Line L4 = Autodesk.Revit.DB.Line.CreateBound(v4, v1);

            CurveLoop p = new CurveLoop();
            p.Append(L1);
            p.Append(L2);
            p.Append(L3);
            p.Append(L4);

            List<CurveLoop> clList = new List<CurveLoop>();
            clList.Add(p);

            XYZ directionVector = new XYZ(0, 0, 1);
            // The square is extruded 10 feet upward from pt.Z, so only walls whose geometry
            // reaches into that band are found.
            Autodesk.Revit.DB.Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(clList, directionVector, 10);

            // The collector starts from doWallsId, so walls outside the processed list are never
            // returned, even if they touch the point.
            FilteredElementCollector myCollects = new FilteredElementCollector(doc, doWallsId);
            ElementIntersectsSolidFilter elementIntersectsSolidFilter = new ElementIntersectsSolidFilter(solid);
            myCollects.WherePasses(elementIntersectsSolidFilter);
            // The results are further restricted by an ElementDesignOptionFilter built from the
            // active design option id.
            ElementId id = DesignOption.GetActiveDesignOptionId(doc);
            ElementDesignOptionFilter filter = new ElementDesignOptionFilter(id);
            foreach (Autodesk.Revit.DB.Element element in myCollects.OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_Walls).WherePasses(filter).ToElements())
            {
                // The category filter above ensures every collected element is a wall before the
                // cast.
                intersectWall.Add(element as Autodesk.Revit.DB.Wall);
            }
            return intersectWall;
        }

        /// <summary>
        /// Linear scan over existColumnLocations. It returns true when any recorded point is closer
        /// than 1 foot (304.8 mm) in 3D distance; a difference in height counts toward that
        /// distance.
        /// </summary>
        public bool ifInExistLocations(XYZ currentPosition)
        {
            foreach (XYZ position in existColumnLocations)
            {
                if (currentPosition.DistanceTo(position) < 1)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region 利用族生成构造柱
        /// <summary>
        /// Places a column hosted by the wall of wallInfo at the wall's level. It sets the family's
        /// "构造柱高度" to the wall's unconnected height and the instance elevation to the wall's base
        /// offset, then sizes the column from the host wall's own thickness through
        /// modifyColumnProperty.
        /// </summary>
        public FamilyInstance generateColumnIntWall(WallInfo wallInfo, Autodesk.Revit.DB.FamilySymbol columnSymbol, XYZ columnLocation)
        {
            //获取墙体的参数，高度、底部偏移
            Autodesk.Revit.DB.Parameter param1 = wallInfo.elemWall.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_USER_HEIGHT_PARAM);
            Autodesk.Revit.DB.Parameter param2 = wallInfo.elemWall.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_BASE_OFFSET);
            // The wall is passed as host and the level as reference level, and the instance is
            // created with the Column structural type.
            FamilyInstance column = doc.Create.NewFamilyInstance(columnLocation, columnSymbol,wallInfo.elemWall,wallInfo.level, Autodesk.Revit.DB.Structure.StructuralType.Column);

            //给族的构造柱的高度参数赋值
            Autodesk.Revit.DB.Parameter param3 = VerTools.GetParameterByName(column, "构造柱高度");
            // The height parameter is found by name on the instance, so the family must define it;
            // the value is in feet and copied unchanged.
            param3.Set(param1.AsDouble());

            //设置族附着在相同的标高上
            Autodesk.Revit.DB.Parameter param4 = column.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.INSTANCE_ELEVATION_PARAM);
            // Copying the base offset keeps the column bottom at the wall bottom when the wall
            // starts above or below its level.
            param4.Set(param2.AsDouble());
            modifyColumnProperty(wallInfo.elemWall, ref column);
            // The instance is returned so that callers can queue it for flipping and joining.
            return column;
        }

        /// <summary>
        /// Same placement as the overload above, except that the column length and "马牙槎进深" come
        /// from the thickness of intersectWall rather than the host. The L, T and cross generators
        /// pass the other wall of the junction here.
        /// </summary>
        public FamilyInstance generateColumnIntWall(WallInfo wallInfo, Autodesk.Revit.DB.FamilySymbol columnSymbol,XYZ columnLocation, Autodesk.Revit.DB.Wall intersectWall)
        {
            //获取墙体的参数，高度、底部偏移
            Autodesk.Revit.DB.Parameter param1 = wallInfo.elemWall.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_USER_HEIGHT_PARAM);
            Autodesk.Revit.DB.Parameter param2 = wallInfo.elemWall.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_BASE_OFFSET);
            FamilyInstance column = doc.Create.NewFamilyInstance(columnLocation, columnSymbol, wallInfo.elemWall, wallInfo.level, Autodesk.Revit.DB.Structure.StructuralType.Column);

            //给族的构造柱的高度参数赋值
            Autodesk.Revit.DB.Parameter param3 = VerTools.GetParameterByName(column, "构造柱高度");
            param3.Set(param1.AsDouble());

            //设置族附着在相同的标高上
            Autodesk.Revit.DB.Parameter param4 = column.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.INSTANCE_ELEVATION_PARAM);
            param4.Set(param2.AsDouble());

            //对墙宽进行判断，从而选择构造柱长度参数
            //墙的厚度
            Autodesk.Revit.DB.Parameter param5 = intersectWall.WallType.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_ATTR_WIDTH_PARAM);
            // Same millimetre key as in makeWallInfoShow: feet times 304.8, rounded to two places,
            // as text.
            double wallW = param5.AsDouble() * 304.8;
            wallW = Math.Round(wallW, 2);
            string st = wallW.ToString();
            //构造柱的长度、马牙槎进深参数赋值
            Autodesk.Revit.DB.Parameter param6 = VerTools.GetParameterByName(column, "构造柱长度");
            // "马牙槎进深" is read from the type, not the instance, so setting it changes every
            // instance of that type; the last value written in a run is the one they all keep.
            Autodesk.Revit.DB.Parameter param7 = VerTools.GetParameterByName(column.Symbol, "马牙槎进深");
            // The first row whose wallWidth text equals the key wins. With no match, both
            // parameters keep their family values.
            for (int k = 0; k < columnSettingList.Count; k++)
            {
                if (st.Equals(columnSettingList[k].wallWidth.ToString()))
                {
                    // Settings are in millimetres; dividing by 1000 and multiplying by 3.2808399
                    // turns them into feet, so a 200 mm setting becomes 0.656 ft.
                    param6.Set(columnSettingList[k].bColumn / 1000 * 3.2808399);
                    param7.Set(columnSettingList[k].b1Column / 1000 * 3.2808399);
                    break;
                }
            }
            return column;
        }

        /// <summary>
        /// Places a column with an explicit height in feet; the door branch of
        /// generateForOpeningWall2 uses it with the opening height. The instance elevation is not
        /// set here, so it keeps the value given at creation. Length and depth still come from the
        /// host wall's thickness.
        /// </summary>
        public FamilyInstance generateColumnIntWall(WallInfo wallInfo, Autodesk.Revit.DB.FamilySymbol columnSymbol, XYZ columnLocation, double heigthColumn)
        {
            FamilyInstance column = null;
            column = doc.Create.NewFamilyInstance(columnLocation, columnSymbol, wallInfo.elemWall, wallInfo.level, Autodesk.Revit.DB.Structure.StructuralType.Column);
            Autodesk.Revit.DB.Parameter param = VerTools.GetParameterByName(column, "构造柱高度");
            param.Set(heigthColumn);
            modifyColumnProperty(wallInfo.elemWall, ref column);
            return column;
        }

        /// <summary>
        /// Places one column at the wall midpoint when the wall's CURVE_ELEM_LENGTH value exceeds
        /// length. Height, base offset and size are taken from the wall, as in
        /// generateColumnIntWall.
        /// </summary>
        public void generateColumnInlongWall(WallInfo wallInfo, Autodesk.Revit.DB.FamilySymbol columnSymbol, double length)
        {
            Autodesk.Revit.DB.Parameter param1 = wallInfo.elemWall.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.CURVE_ELEM_LENGTH);
            if (param1.AsDouble() > length)
            {
                // Evaluate with normalized set to true treats 0.5 as the middle of the curve, for
                // an arc as well as a line.
                XYZ point = (wallInfo.elemWall.Location as LocationCurve).Curve.Evaluate(0.5, true);
                //获取墙体的参数，高度、底部偏移
                Autodesk.Revit.DB.Parameter param2 = wallInfo.elemWall.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_USER_HEIGHT_PARAM);
                Autodesk.Revit.DB.Parameter param3 = wallInfo.elemWall.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_BASE_OFFSET);
                FamilyInstance column = doc.Create.NewFamilyInstance(point, columnSymbol, wallInfo.elemWall, wallInfo.level, Autodesk.Revit.DB.Structure.StructuralType.Column);

                //给族的构造柱的高度参数赋值
                Autodesk.Revit.DB.Parameter param = VerTools.GetParameterByName(column, "构造柱高度");
                param.Set(param2.AsDouble());

                //设置族附着在相同的标高上
                Autodesk.Revit.DB.Parameter param0 = column.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.INSTANCE_ELEVATION_PARAM);
                param0.Set(param3.AsDouble());
                modifyColumnProperty(wallInfo.elemWall, ref column);
            }
        }

        /// <summary>
        /// Places a column at the wall midpoint when the wall is longer than twice its height span.
        /// The midpoint is added to existColumnLocations before the length test, so it is recorded
        /// even when no column is placed.
        /// </summary>
        public void generateColumnInlongWall(WallInfo wallInfo, Autodesk.Revit.DB.FamilySymbol columnSymbol)
        {
            XYZ point = (wallInfo.elemWall.Location as LocationCurve).Curve.Evaluate(0.5, true);
            existColumnLocations.Add(point);
            Autodesk.Revit.DB.Parameter param1 = wallInfo.elemWall.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.CURVE_ELEM_LENGTH);
            //获取墙体的参数，高度、底部偏移
            Autodesk.Revit.DB.Parameter param2 = wallInfo.elemWall.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_USER_HEIGHT_PARAM);
            Autodesk.Revit.DB.Parameter param3 = wallInfo.elemWall.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_BASE_OFFSET);

            Autodesk.Revit.DB.Parameter param4 = wallInfo.elemWall.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_BASE_OFFSET);

            Autodesk.Revit.DB.Parameter param5 = wallInfo.elemWall.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_TOP_OFFSET);
            // baseLine is base offset + unconnected height − top offset. With an offset of 0, a
            // height of 10 ft and a top offset of 0, the wall must be longer than 20 ft.
            double baseLine = param4.AsDouble() + param2.AsDouble() - param5.AsDouble();

            if (param1.AsDouble() > baseLine * 2)
            {
                FamilyInstance column = doc.Create.NewFamilyInstance(point, columnSymbol, wallInfo.elemWall, wallInfo.level, Autodesk.Revit.DB.Structure.StructuralType.Column);
                //给族的构造柱的高度参数赋值
                Autodesk.Revit.DB.Parameter param = VerTools.GetParameterByName(column, "构造柱高度");
                param.Set(param2.AsDouble());

                //设置族附着在相同的标高上
                Autodesk.Revit.DB.Parameter param0 = column.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.INSTANCE_ELEVATION_PARAM);
                param0.Set(param3.AsDouble());
                modifyColumnProperty(wallInfo.elemWall, ref column);
            }
        }

        /// <summary>
        /// Decides for each end of a wall whether it is free. Both ends start as needing a column.
        /// An end is cleared when its distance to the location curve of any other listed wall
        /// rounds to 0 at five places, so touching anywhere along another wall counts, not only at
        /// that wall's ends.
        /// </summary>
        public ResultLonelyWall isLonelyWall(Autodesk.Revit.DB.Wall wall)
        {
            XYZ pt1 = (wall.Location as LocationCurve).Curve.GetEndPoint(0);
            XYZ pt2 = (wall.Location as LocationCurve).Curve.GetEndPoint(1);
            ResultLonelyWall result = new ResultLonelyWall();
            result.ifEnd1NeedAddColumn = true;
            result.ifEnd2NeedAddColumn = true;
            result.wallEnd1 = pt1;
            result.wallEnd2 = pt2;
            // if1 and if2 record which ends have already been cleared; they also drive the early
            // exit below.
            bool if1 = false;
            bool if2 = false;
            foreach (WallInfo wallInfo in wallInfoList)
            {
                Autodesk.Revit.DB.Curve curve2 = (wallInfo.elemWall.Location as LocationCurve).Curve;
                XYZ pt3 = curve2.GetEndPoint(0);
                XYZ pt4 = curve2.GetEndPoint(1);
                // The scan stops once both ends have found a touching wall.
                if (if1 && if2)
                {
                    break;
                }
                if (wall.Id.IntegerValue != wallInfo.elemWall.Id.IntegerValue)
                {
                    // Each end is cleared at most once; the flag stops a second touching wall from
                    // being counted again.
                    if (Math.Round(curve2.Distance(pt1),5) == 0 && !if1)
                    {
                        result.ifEnd1NeedAddColumn = false;
                        if1 = true;
                    }
                    if (Math.Round(curve2.Distance(pt2),5) == 0 && !if2)
                    {
                        result.ifEnd2NeedAddColumn = false;
                        if2 = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Finds L corners at either end of a straight wall. A corner is recorded at an end when a
        /// wall found around that end is perpendicular, is at least as thick as this wall, and has
        /// one of its own ends at the same point. The result also names that partner wall, which
        /// sizes the column, and says whether the column must be flipped. When both flags stay
        /// false, nothing is placed.
        /// </summary>
        public ResultLShapeWall isLshapeIntersectWall(Autodesk.Revit.DB.Wall wall)
        {
            ResultLShapeWall result = new ResultLShapeWall();
            result.ifEnd1NeedAddColumn = false;
            result.ifEnd2NeedAddColumn = false;
            result.ifEnd1needRotate = false;
            result.ifEnd2needRotate = false;
            result.intersectWallEnd1 = null;
            result.intersectWallEnd2 = null;
            // Walls with cyclic location curves get the all-false result; otherwise the curve is
            // read as a Line.
            if (!(wall.Location as LocationCurve).Curve.IsCyclic)
            {
                Autodesk.Revit.DB.Line wallLine = (wall.Location as LocationCurve).Curve as Autodesk.Revit.DB.Line;
                XYZ pt1 = wallLine.GetEndPoint(0);
                XYZ pt2 = wallLine.GetEndPoint(1);


                // The candidate partners are the walls caught by the one-foot solid box at each
                // end.
                IList<Autodesk.Revit.DB.Wall> walls1 = getIntersectBySolid(pt1);
                IList<Autodesk.Revit.DB.Wall> walls2 = getIntersectBySolid(pt2);
               
                IList<Autodesk.Revit.DB.Wall> walls = walls1;
                foreach (Autodesk.Revit.DB.Wall temp in walls2)
                {
                    walls.Add(temp);
                }

                //若交点获取的墙的结果只有一个，则不是L型相交墙
                if (walls1.Count == 1 && walls2.Count == 1)
                {
                    return result;
                }
                else
                {
                    result.wallEnd1 = pt1;
                    result.wallEnd2 = pt2;
                    bool if1 = false;
                    bool if2 = false;
                    foreach (Autodesk.Revit.DB.Wall tempWall in walls)
                    {
                        // The loop stops once both ends have found their L partner.
                        if (if1 && if2)
                        {
                            break;
                        }
                        if (!(tempWall.Location as LocationCurve).Curve.IsCyclic)
                        {
                            Autodesk.Revit.DB.Line tempLine = (tempWall.Location as LocationCurve).Curve as Autodesk.Revit.DB.Line;
                            XYZ pt3 = tempLine.GetEndPoint(0);
                            XYZ pt4 = tempLine.GetEndPoint(1);
                            //为了保证L形相交的z值相同，另外生成两个点作为比较
                            XYZ pt3_a = new XYZ(pt3.X, pt3.Y, pt1.Z);
                            XYZ pt4_a = new XYZ(pt4.X, pt4.Y, pt1.Z);
                            if (wall.Id.IntegerValue != tempWall.Id.IntegerValue)
                            {
                                // Perpendicularity is tested by checking that the dot product of
                                // the two directions rounds to 0 at six places.
                                if (Math.Round(wallLine.Direction.DotProduct(tempLine.Direction), 6) == 0)
                                    if (ToolClass.getWallThick(wall) == ToolClass.getWallThick(tempWall) || (ToolClass.getWallThick(wall) < ToolClass.getWallThick(tempWall)))
                                    {
                                        {
                                            //四种情况都需要考虑
                                            if (Math.Round(pt1.DistanceTo(pt4_a), 5) == 0 && !if1)
                                            {
                                                // Example: this wall runs (0,0)→(10,0) and the other
                                                // runs (0,10)→(0,0). pt1 meets pt4_a, and the cross
                                                // product (1,0,0)×(0,−1,0) has Z = −1, so no flip is
                                                // requested.
                                                result.intersectWallEnd1 = tempWall;
                                                result.ifEnd1NeedAddColumn = true;
                                                if1 = true;
                                                XYZ crossProduct = wallLine.Direction.Normalize().CrossProduct(tempLine.Direction.Normalize());
                                                // For unit vectors lying in the plan, the cross
                                                // product's Z is ±1 up to rounding, so it is
                                                // compared at 6 places. Which operand comes first
                                                // depends on which end of each wall meets, so +1
                                                // always means the same turning sense, and that
                                                // sense is flipped.
                                                if (Math.Round(crossProduct.Z, 6) == 1)
                                                {
                                                    result.ifEnd1needRotate = true;
                                                }
                                            }
                                            else if (Math.Round(pt1.DistanceTo(pt3_a), 5) == 0 && !if1)
                                            {

                                                // The else-if chain takes at most one pairing per
                                                // partner wall, and each end is matched once, so a
                                                // later wall cannot replace the first partner found.
                                                result.intersectWallEnd1 = tempWall;
                                                result.ifEnd1NeedAddColumn = true;
                                                if1 = true;
                                                XYZ crossProduct = tempLine.Direction.Normalize().CrossProduct(wallLine.Direction.Normalize());
                                                if (Math.Round(crossProduct.Z, 6) == 1)
                                                {
                                                    result.ifEnd1needRotate = true;
                                                }
                                            }
                                            else if (Math.Round(pt2.DistanceTo(pt4_a), 5) == 0 && !if2)
                                            {

                                                result.intersectWallEnd2 = tempWall;
                                                result.ifEnd2NeedAddColumn = true;
                                                if2 = true;
                                                XYZ crossProduct2 = tempLine.Direction.Normalize().CrossProduct(wallLine.Direction.Normalize());
                                                if (Math.Round(crossProduct2.Z, 6) == 1)
                                                {
                                                    result.ifEnd2needRotate = true;
                                                }
                                            }
                                            else if (Math.Round(pt2.DistanceTo(pt3_a), 5) == 0 && !if2)
                                            {
                                                result.intersectWallEnd2 = tempWall;
                                                result.ifEnd2NeedAddColumn = true;
                                                if2 = true;
                                                XYZ crossProduct2 = wallLine.Direction.Normalize().CrossProduct(tempLine.Direction.Normalize());
                                                if (Math.Round(crossProduct2.Z, 6) == 1)
                                                {
                                                    result.ifEnd2needRotate = true;
                                                }
                                            }
                                        }
                                    }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Finds T junctions involving a wall and returns one entry per junction found. The first
        /// pass treats the wall as the through wall: another listed, perpendicular wall whose end
        /// lies on this wall away from its ends gives a point at that end. The second pass treats
        /// the wall as the stem: an end where the solid search finds exactly three walls, both
        /// others perpendicular to this one, gives a point there. ifneedChange marks second-pass
        /// entries, whose column is hosted by the other wall.
        /// </summary>
        public IList<ResultTShapeWall> isTshapeIntersectWall(Autodesk.Revit.DB.Wall wall)
        {
            IList<ResultTShapeWall> results = new List<ResultTShapeWall>();
            if (!(wall.Location as LocationCurve).Curve.IsCyclic)
            {
                Autodesk.Revit.DB.Line wallLine = (wall.Location as LocationCurve).Curve as Autodesk.Revit.DB.Line;
                XYZ pt1 = wallLine.GetEndPoint(0);
                XYZ pt2 = wallLine.GetEndPoint(1);

                foreach (WallInfo wallInfo in wallInfoList)
                {
                    if (!(wallInfo.elemWall.Location as LocationCurve).Curve.IsCyclic)
                    {
                        Autodesk.Revit.DB.Line tempLine = (wallInfo.elemWall.Location as LocationCurve).Curve as Autodesk.Revit.DB.Line;
                        XYZ pt3 = tempLine.GetEndPoint(0);
                        XYZ pt4 = tempLine.GetEndPoint(1);
                        //为了保证T形相交的z值相同，另外生成两个点作为比较
                        XYZ pt3_a = new XYZ(pt3.X, pt3.Y, pt1.Z);
                        XYZ pt4_a = new XYZ(pt4.X, pt4.Y, pt1.Z);
                        // The other wall is redrawn at this wall's start height, so walls whose
                        // curves sit at different heights still intersect in plan.
                        Autodesk.Revit.DB.Line yiLine = Autodesk.Revit.DB.Line.CreateBound(pt3_a, pt4_a);
                        if (wall.Id.IntegerValue != wallInfo.elemWall.Id.IntegerValue)
                        {
                            if (Math.Round(wallLine.Direction.DotProduct(yiLine.Direction), 6) == 0)
                            {
                                Autodesk.Revit.DB.IntersectionResultArray resultArray;
                                // Line.Intersect reports a crossing of the two bounded lines as
                                // Overlap and returns the crossing point in resultArray[0].
                                Autodesk.Revit.DB.SetComparisonResult result = wallLine.Intersect(yiLine, out resultArray);

                                if (result == Autodesk.Revit.DB.SetComparisonResult.Overlap)
                                {
                                    XYZ p = resultArray[0].XYZPoint;
                                    // The point is set to this wall's start height so that all
                                    // four distances below compare points on one plane.
                                    XYZ tempXYZ = new XYZ(p.X, p.Y, pt1.Z);
                                    
                                    double dis1 = Math.Round(tempXYZ.DistanceTo(pt3_a), 5);
                                    double dis2 = Math.Round(tempXYZ.DistanceTo(pt4_a), 5);
                                    double dis3 = Math.Round(tempXYZ.DistanceTo(pt1), 5);
                                    double dis4 = Math.Round(tempXYZ.DistanceTo(pt2), 5);

                                    Autodesk.Revit.DB.Wall tempWall = wallInfo.elemWall;
                                    // A T is recorded when the other wall's end is the crossing
                                    // point and this wall's ends are not, which excludes L corners
                                    // where both walls end at the same point.
                                    if (dis1 == 0 && dis3 != 0 && dis4 != 0)
                                    {
                                        ResultTShapeWall result1 = new ResultTShapeWall();
                                        result1.point = pt3_a;
                                        result1.ifneedRotate = false;
                                        result1.intersectWall = tempWall;
                                        result1.ifneedChange = false;
                                        // Example: this wall runs (0,0)→(10,0) and the other
                                        // (5,0)→(5,5). The direction away from the junction is
                                        // (0,1,0), the cross product has Z = +1, and no flip is
                                        // set. If the other wall ran to (5,−5), Z would be −1 and
                                        // the column would be flagged for flipping.
                                        XYZ crossProduct = (pt2 - pt1).Normalize().CrossProduct((pt4_a - pt3_a).Normalize());
                                        if (Math.Round(crossProduct.Z, 6) == -1)
                                        {
                                            result1.ifneedRotate = true;
                                        }
                                        results.Add(result1);
                                    }
                                    if (dis2 == 0 && dis3 != 0 && dis4 != 0)
                                    {
                                        ResultTShapeWall result1 = new ResultTShapeWall();
                                        result1.point = pt4_a;
                                        result1.ifneedRotate = false;
                                        result1.intersectWall = tempWall;
                                        result1.ifneedChange = false;
                                        // Here pt4_a is the junction, so pt3_a − pt4_a again
                                        // points from the junction along the other wall.
                                        XYZ crossProduct = (pt2 - pt1).Normalize().CrossProduct((pt3_a - pt4_a).Normalize());
                                        if (Math.Round(crossProduct.Z, 6) == -1)
                                        {
                                            result1.ifneedRotate = true;
                                        }
                                        results.Add(result1);
                                    }
                                }
                            }
                        }

                    }
                }
                // Second pass: the wall's own ends are tested for a three-wall junction.
                IList<Autodesk.Revit.DB.Wall> walls1 = getIntersectBySolid(pt1);
                IList<Autodesk.Revit.DB.Wall> walls2 = getIntersectBySolid(pt2);

                Autodesk.Revit.DB.Wall temp1 = null;
                Autodesk.Revit.DB.Wall temp2 = null;
                Autodesk.Revit.DB.Line line1 = null;
                Autodesk.Revit.DB.Line line2 = null;
                // Exactly three walls means this wall plus two others; temp1 and temp2 are those
                // two others, in list order.
                if (walls1.Count == 3)
                {
                    if (walls1[0].Id == wall.Id)
                    {
                        temp1 = walls1[1];
                        temp2 = walls1[2];
                    }
                    else if (walls1[1].Id == wall.Id)
                    {
                        temp1 = walls1[0];
                        temp2 = walls1[2];

                    }
                    else if (walls1[2].Id == wall.Id)
                    {
                        temp1 = walls1[0];
                        temp2 = walls1[1];
                    }
                    //获取另外两堵墙的中心线，然后与wallLine进行垂直判断，确定是不是T形状
                    line1 = (temp1.Location as LocationCurve).Curve as Autodesk.Revit.DB.Line;
                    line2 = (temp2.Location as LocationCurve).Curve as Autodesk.Revit.DB.Line;
                    // Both others being perpendicular to this wall means they run in line through
                    // the junction and this wall ends against them. temp1 becomes the recorded
                    // wall, and the generator later hosts the column on it.
                    if (Math.Round(wallLine.Direction.DotProduct(line1.Direction), 6) == 0 && Math.Round(wallLine.Direction.DotProduct(line2.Direction), 6) == 0)
                    {
                        ResultTShapeWall result = new ResultTShapeWall();
                        result.point = pt1;
                        result.ifneedRotate = false;
                        result.intersectWall = temp1;
                        result.ifneedChange = true;
                        // temp1's own start-to-end direction is crossed with this wall's direction
                        // pointing away from pt1; a Z of −1 requests a flip.
                        XYZ crossProduct = (line1.GetEndPoint(1) - line1.GetEndPoint(0)).Normalize().CrossProduct((pt2 - pt1).Normalize());
                        if (Math.Round(crossProduct.Z, 6) == -1)
                        {
                            result.ifneedRotate = true;
                        }
                        results.Add(result);
                    }
                }
                if (walls2.Count == 3)
                {
                    if (walls2[0].Id == wall.Id)
                    {
                        temp1 = walls2[1];
                        temp2 = walls2[2];
                    }
                    else if (walls2[1].Id == wall.Id)
                    {
                        temp1 = walls2[0];
                        temp2 = walls2[2];
                    }
                    else if (walls2[2].Id == wall.Id)
                    {
                        temp1 = walls2[0];
                        temp2 = walls2[1];
                    }
                    //获取另外两堵墙的中心线，然后与wallLine进行垂直判断，确定是不是T形状
                    line1 = (temp1.Location as LocationCurve).Curve as Autodesk.Revit.DB.Line;
                    line2 = (temp2.Location as LocationCurve).Curve as Autodesk.Revit.DB.Line;
                    if (Math.Round(wallLine.Direction.DotProduct(line1.Direction),6) == 0 && Math.Round(wallLine.Direction.DotProduct(line2.Direction), 6) == 0)
                    {
                        ResultTShapeWall result = new ResultTShapeWall();
                        result.point = pt2;
                        result.ifneedRotate = false;
                        result.intersectWall = temp1;
                        result.ifneedChange = true;
                        // At pt2 the direction pointing away from the junction is pt1 − pt2.
                        XYZ crossProduct = (line1.GetEndPoint(1) - line1.GetEndPoint(0)).Normalize().CrossProduct((pt1 - pt2).Normalize());
                        if (Math.Round(crossProduct.Z, 6) == -1)
                        {
                            result.ifneedRotate = true;
                        }
                        results.Add(result);
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Finds cross junctions on a wall. The first pass records every point where a
        /// perpendicular listed wall crosses this wall, with the point at neither wall's end. The
        /// second pass looks for a three-wall junction at each end of this wall in which the two
        /// other walls are perpendicular to each other. It records the projection of the end onto
        /// the wall that runs across this one.
        /// </summary>
        public IList<ResultShiShapeWall> isShishapeIntersectWall(Autodesk.Revit.DB.Wall wall)
        {
            IList<ResultShiShapeWall> results = new List<ResultShiShapeWall>();
            if (!(wall.Location as LocationCurve).Curve.IsCyclic)
            {
                Autodesk.Revit.DB.Line wallLine = (wall.Location as LocationCurve).Curve as Autodesk.Revit.DB.Line;
                XYZ pt1 = wallLine.GetEndPoint(0);
                XYZ pt2 = wallLine.GetEndPoint(1);

                foreach (WallInfo wallInfo in wallInfoList)
                {
                    if (!(wallInfo.elemWall.Location as LocationCurve).Curve.IsCyclic)
                    {
                        Autodesk.Revit.DB.Line tempLine = (wallInfo.elemWall.Location as LocationCurve).Curve as Autodesk.Revit.DB.Line;
                        XYZ pt3 = tempLine.GetEndPoint(0);
                        XYZ pt4 = tempLine.GetEndPoint(1);
                        //为了保证十字形相交的z值相同，另外生成两个点作为比较
                        XYZ pt3_a = new XYZ(pt3.X, pt3.Y, pt1.Z);
                        XYZ pt4_a = new XYZ(pt4.X, pt4.Y, pt1.Z);
                        Autodesk.Revit.DB.Line yiLine = Autodesk.Revit.DB.Line.CreateBound(pt3_a, pt4_a);
                        if (wall.Id.IntegerValue != wallInfo.elemWall.Id.IntegerValue)
                        {
                            if (Math.Round(wallLine.Direction.DotProduct(yiLine.Direction), 6) == 0)
                            {
                                Autodesk.Revit.DB.IntersectionResultArray resultArray;
                                Autodesk.Revit.DB.SetComparisonResult result = wallLine.Intersect(yiLine, out resultArray);

                                if (result == Autodesk.Revit.DB.SetComparisonResult.Overlap)
                                {
                                    XYZ p = resultArray[0].XYZPoint;
                                    double dis1 = Math.Round(p.DistanceTo(pt1), 5);
                                    double dis2 = Math.Round(p.DistanceTo(pt2), 5);
                                    double dis3 = Math.Round(p.DistanceTo(pt3_a), 5);
                                    double dis4 = Math.Round(p.DistanceTo(pt4_a), 5);
                                    // Nonzero distances to all four ends mean the walls truly
                                    // cross, rather than meeting end to end or end to side.
                                    if (dis1 != 0 && dis2 != 0 && dis3 != 0 && dis4 != 0)
                                    {
                                        ResultShiShapeWall result1 = new ResultShiShapeWall();
                                        result1.interPoint = p;
                                        result1.intersectWall = wallInfo.elemWall;
                                        results.Add(result1);
                                    }
                                }
                            }
                        }
                    }
                }
                IList<Autodesk.Revit.DB.Wall> walls1 = getIntersectBySolid(pt1);
                IList<Autodesk.Revit.DB.Wall> walls2 = getIntersectBySolid(pt2);

                Autodesk.Revit.DB.Wall temp1 = null;
                Autodesk.Revit.DB.Wall temp2 = null;
                Autodesk.Revit.DB.Line line1 = null;
                Autodesk.Revit.DB.Line line2 = null;
                if (walls1.Count == 3)
                {
                    if (walls1[0].Id == wall.Id)
                    {
                        temp1 = walls1[1];
                        temp2 = walls1[2];
                    }
                    else if (walls1[1].Id == wall.Id)
                    {
                        temp1 = walls1[0];
                        temp2 = walls1[2];

                    }
                    else if (walls1[2].Id == wall.Id)
                    {
                        temp1 = walls1[0];
                        temp2 = walls1[1];
                    }
                    //获取另外两堵墙的中心线，然后进行垂直判断
                    line1 = (temp1.Location as LocationCurve).Curve as Autodesk.Revit.DB.Line;
                    line2 = (temp2.Location as LocationCurve).Curve as Autodesk.Revit.DB.Line;

                    // The two other walls must be perpendicular to each other. The one
                    // perpendicular to this wall then runs across the junction, and the other runs
                    // in line with this wall.
                    if (Math.Round(line1.Direction.DotProduct(line2.Direction), 6) == 0)
                    {
                        if (Math.Round(wallLine.Direction.DotProduct(line2.Direction), 6) == 0)
                        {
                            XYZ point2 = line2.GetEndPoint(0);
                            XYZ point3 = line2.GetEndPoint(1);
                            // The end must lie more than half a foot from both ends of the
                            // crossing wall, so it meets that wall in its middle, not at its end.
                            if (pt1.DistanceTo(point2) > 0.5 && pt1.DistanceTo(point3) > 0.5)
                            {
                                // Projecting snaps the column point onto the crossing wall's
                                // centre line.
                                XYZ temp2Point1 = line2.Project(pt1).XYZPoint;
                                ResultShiShapeWall result = new ResultShiShapeWall();
                                result.interPoint = temp2Point1;
                                // In this branch temp1 is the in-line wall, and its thickness
                                // sizes the column.
                                result.intersectWall = temp1;
                                results.Add(result);
                            }
                        }
                        else if (Math.Round(wallLine.Direction.DotProduct(line1.Direction), 6) == 0)
                        {
                            XYZ point2 = line1.GetEndPoint(0);
                            XYZ point3 = line1.GetEndPoint(1);
                            if (pt1.DistanceTo(point2) > 0.5 && pt1.DistanceTo(point3) > 0.5)
                            {
                                XYZ temp1Point1 = line1.Project(pt1).XYZPoint;
                                ResultShiShapeWall result = new ResultShiShapeWall();
                                result.interPoint = temp1Point1;
                                // In this branch temp1 is the crossing wall itself, and it
                                // supplies the thickness.
                                result.intersectWall = temp1;
                                results.Add(result);
                            }
                        }
                    }
                }
                if (walls2.Count == 3)
                {

                    if (walls2[0].Id == wall.Id)
                    {
                        temp1 = walls2[1];
                        temp2 = walls2[2];
                    }
                    else if (walls2[1].Id == wall.Id)
                    {
                        temp1 = walls2[0];
                        temp2 = walls2[2];
                    }
                    else if (walls2[2].Id == wall.Id)
                    {
                        temp1 = walls2[0];
                        temp2 = walls2[1];
                    }
                    //获取另外两堵墙的中心线，然后进行垂直判断
                    line1 = (temp1.Location as LocationCurve).Curve as Autodesk.Revit.DB.Line;
                    line2 = (temp2.Location as LocationCurve).Curve as Autodesk.Revit.DB.Line;
                    if (Math.Round(line1.Direction.DotProduct(line2.Direction), 6) == 0)
                    {
                        if (Math.Round(wallLine.Direction.DotProduct(line2.Direction), 6) == 0)
                        {
                            XYZ point2 = line2.GetEndPoint(0);
                            XYZ point3 = line2.GetEndPoint(1);
                            if (pt2.DistanceTo(point2) > 0.5 && pt2.DistanceTo(point3) > 0.5)
                            {
                                // The same tests as above, applied to the second end pt2.
                                XYZ temp2Point1 = line2.Project(pt2).XYZPoint;
                                ResultShiShapeWall result = new ResultShiShapeWall();
                                result.interPoint = temp2Point1;
                                result.intersectWall = temp1;
                                results.Add(result);
                            }
                        }
                        else if (Math.Round(wallLine.Direction.DotProduct(line1.Direction), 6) == 0)
                        {
                            XYZ point2 = line1.GetEndPoint(0);
                            XYZ point3 = line1.GetEndPoint(1);
                            if (pt2.DistanceTo(point2) > 0.5 && pt2.DistanceTo(point3) > 0.5)
                            {
                                XYZ temp1Point1 = line1.Project(pt2).XYZPoint;
                                ResultShiShapeWall result1 = new ResultShiShapeWall();
                                result1.interPoint = temp1Point1;
                                result1.intersectWall = temp1;
                                results.Add(result1);
                            }
                        }
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Returns the openings in a wall as pairs of side points with an opening height. Columns
        /// already joined to the wall are first unjoined and queued in connectColumns, so
        /// connectColumnWall rejoins them later. The regenerate makes the wall geometry reflect the
        /// unjoining before it is read. Openings are then read from the planar faces of the wall's
        /// first solid whose normals are not perpendicular to the wall direction.
        /// </summary>
        public IList<openingPoints> getAllOpeningInWall(Autodesk.Revit.DB.Wall wall)
        {
            //取消已有构造柱与墙体的连接
            var columns = ToolClass.allExisttColumnInModel(doc);
            foreach (Autodesk.Revit.DB.Element element in columns)
            {
                if (Autodesk.Revit.DB.JoinGeometryUtils.AreElementsJoined(doc, element, wall))
                {
                    // Calls for other walls can queue the same column again.
                    connectColumns.Add(element as Autodesk.Revit.DB.FamilyInstance);
                    Autodesk.Revit.DB.JoinGeometryUtils.UnjoinGeometry(doc, element, wall);
                }
            }
            doc.Regenerate();

            IList<openingPoints> result = new List<openingPoints>();
            // The direction runs from end 0 to end 1 and is normalized; for a curved wall this is
            // the chord direction.
            XYZ endPoint2 = (wall.Location as LocationCurve).Curve.GetEndPoint(1);
            XYZ endPoint1 = (wall.Location as LocationCurve).Curve.GetEndPoint(0);
            XYZ wallDirection = endPoint2 - endPoint1;
            wallDirection = wallDirection.Normalize();
            IList<faceData> faceData = new List<faceData>();
            Options options = new Options();
            // References and medium detail are requested for the wall geometry; only faces and
            // edges are used below.
            options.ComputeReferences = true;
            options.DetailLevel = ViewDetailLevel.Medium;//中等精度

            Autodesk.Revit.DB.GeometryElement geometryElement = wall.get_Geometry(options);
            foreach (GeometryObject geometryObject in geometryElement)
            {
                //只处理第一个实体
                if (geometryObject is Autodesk.Revit.DB.Solid)
                {
                    Autodesk.Revit.DB.Solid solid = geometryObject as Autodesk.Revit.DB.Solid;

                    PlanarFace planarFace = null;
                    //遍历每个face，找出法向与墙体方向不垂直的面
                    foreach (Autodesk.Revit.DB.Face tempFace in solid.Faces)
                    {
                        planarFace = tempFace as PlanarFace;
                        // A dot product of the normal with the wall direction that is nonzero at
                        // five places keeps faces that face partly along the wall, such as end
                        // faces and the sides of openings. It drops the long side faces, the top
                        // and the bottom.
                        if (null != planarFace && Math.Round(planarFace.Normal.DotProduct(wallDirection), 5) != 0)
                        {
                            // Starting Z at double.MaxValue makes the first edge endpoint the
                            // first minimum.
                            XYZ tempPoint = new XYZ(0, 0, double.MaxValue);
                            double height = 0;
                            //找到z值最小的点
                            for (int i = 0; i < planarFace.EdgeLoops.Size; i++)
                            {
                                for (int j = 0, size = planarFace.EdgeLoops[i].Size; j < size; j++)
                                {
                                    // Every endpoint of every edge in every loop is checked, so
                                    // tempPoint ends as the lowest point of the face; when Z
                                    // values are equal, the first one found stays.
                                    XYZ tempPoint1 = planarFace.EdgeLoops[i][j].AsCurve().GetEndPoint(0);
                                    XYZ tempPoint2 = planarFace.EdgeLoops[i][j].AsCurve().GetEndPoint(1);

                                    if (tempPoint1.Z < tempPoint.Z)
                                    {
                                        tempPoint = tempPoint1;
                                    }
                                    if (tempPoint2.Z < tempPoint.Z)
                                    {
                                        tempPoint = tempPoint2;
                                    }
                                    XYZ XYZ1 = (tempPoint1 - tempPoint2).Normalize();
                                    // Only an edge whose normalized direction is exactly vertical
                                    // sets height, rounded to five places. With several such edges
                                    // the last one wins, and with none height stays 0.
                                    if (System.Math.Abs(XYZ1.X) == 0 && System.Math.Abs(XYZ1.Y) == 0 && System.Math.Abs(XYZ1.Z) == 1)
                                    {
                                        height = Math.Round(tempPoint2.DistanceTo(tempPoint1), 5);
                                    }
                                }
                            }
                            faceData tempFaceData = new faceData
                            {
                                point = tempPoint,
                                heightOpening = height
                            };
                            faceData.Add(tempFaceData);
                        }
                    }
                    break;
                }
            }
            //获取墙的高度
            Autodesk.Revit.DB.Parameter param1 = wall.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_USER_HEIGHT_PARAM);

            // Faces are paired by their order in solid.Faces. The first two qualifying faces are
            // skipped. From the third on, a face lower than the wall's unconnected height starts a
            // pair with the next face, and both are then passed over. For example, with four faces
            // where faces 2 and 3 are the 7 ft sides of a door in a 10 ft wall, one opening (face
            // 2, face 3, 7 ft) is returned. The last face never starts a pair.
            if (faceData.Count > 2)
            {
                for (int i = 2; i < faceData.Count - 1; i++)
                {
                    if (faceData[i].heightOpening < param1.AsDouble())
                    {
                        openingPoints triple = new openingPoints();
                        triple.point1 = faceData[i].point;
                        triple.point2 = faceData[i + 1].point;
                        triple.heightOpening = faceData[i].heightOpening;
                        result.Add(triple);
                        i++;
                    }
                }
            }
            return result;
        }
        #endregion

        #region 其他方法 
        /// <summary>
        /// Keeps only walls whose level name appears in the form's levelsName and whose type name
        /// appears in symbolsName; both must match. The list is cleared and refilled rather than
        /// replaced, so the same list object stays in wallInfoList.
        /// </summary>
        public void modifyWallInfoList()
        {
            IList<string> selectLevelName = showForm.levelsName;
            IList<string> selectWallSymbol = showForm.symbolsName;
            IList<WallInfo> resultSelect = new List<WallInfo>();
            foreach (WallInfo wallInfo in wallInfoList)
            {
                if (selectLevelName.Contains(wallInfo.level.Name) && selectWallSymbol.Contains(wallInfo.wallSymbol))
                {
                    resultSelect.Add(wallInfo);
                }
            }
            wallInfoList.Clear();
            foreach (WallInfo result in resultSelect)
            {
                wallInfoList.Add(result);
            }
        }


        /// <summary>
        /// Reads one ColumnSetting per grid row. wallWidth is the thickness text from cell 1.
        /// bColumn is that thickness in millimetres when cell 2 still reads "随墙厚", and otherwise
        /// the number typed there. b1Column is cell 4; cell 3 is not read. Rows are appended, so
        /// the list would grow if the method ran twice.
        /// </summary>
        public void getUserSetting()
        {
            // The new-row placeholder was switched off in makeWallInfoShow, so RowCount covers
            // only real rows.
            for (int k = 0; k < showForm.dataGridView2.RowCount; k++)
            {
                ColumnSetting temp = new ColumnSetting();
                temp.wallWidth = showForm.dataGridView2.Rows[k].Cells[1].Value.ToString();
                if (showForm.dataGridView2.Rows[k].Cells[2].Value.ToString().Equals("随墙厚"))
                {
                    temp.bColumn = Convert.ToDouble(temp.wallWidth);
                }
                else
                {
                    temp.bColumn = Convert.ToDouble(showForm.dataGridView2.Rows[k].Cells[2].Value);
                }
                temp.b1Column = Convert.ToDouble(showForm.dataGridView2.Rows[k].Cells[4].Value);
                columnSettingList.Add(temp);
            }
        }

        /// <summary>
        /// Sets the instance's "构造柱长度" and the type's "马牙槎进深" from the first setting row whose
        /// wallWidth matches the host wall's thickness text, converting millimetres to feet. With
        /// no matching row, both parameters are left unchanged.
        /// </summary>
        public void modifyColumnProperty(Autodesk.Revit.DB.Wall wall, ref FamilyInstance column)
        {
            Autodesk.Revit.DB.Parameter param1 = wall.WallType.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_ATTR_WIDTH_PARAM);
          
            double wallW = param1.AsDouble() * 304.8;
            wallW = Math.Round(wallW, 2);
            string st = wallW.ToString();
            Autodesk.Revit.DB.Parameter param6 = VerTools.GetParameterByName(column, "构造柱长度");
            Autodesk.Revit.DB.Parameter param7 = VerTools.GetParameterByName(column.Symbol, "马牙槎进深");
            for (int k = 0; k < columnSettingList.Count; k++)
            {
                if (st.Equals(columnSettingList[k].wallWidth.ToString()))
                {
                    param6.Set(columnSettingList[k].bColumn / 1000 * 3.2808399);
                    param7.Set(columnSettingList[k].b1Column / 1000 * 3.2808399);
                    break;
                }
            }
        }

        /// <summary>
        /// Moves a point in plan by distance along a direction. The X and Y components of the unit
        /// vector scale the distance, and Z is kept. For vector (3,4,0) and distance 0.5 the point
        /// moves by (0.3,0.4,0). A vector with a vertical part moves the point by less than
        /// distance.
        /// </summary>
        public XYZ movePointInVector(XYZ initialPoint, XYZ vector, double distance)
        {
            double dot1 = vector.Normalize().DotProduct(new XYZ(1, 0, 0));
            double distanceX = distance * dot1;
            double dot2 = vector.Normalize().DotProduct(new XYZ(0, 1, 0));
            double distanceY = distance * dot2;
            XYZ newPoint = new XYZ(initialPoint.X + distanceX, initialPoint.Y + distanceY, initialPoint.Z);
            return newPoint;
        }

        /// <summary>
        /// Returns half the column length in feet, used as the offset from a wall end or opening
        /// side to the column insertion point. A matching 200 mm setting gives 200/2/1000×3.2808399
        /// ≈ 0.328 ft; with no match the value is 0.7 ft.
        /// </summary>
        public double getColumnLength(Autodesk.Revit.DB.Wall wall)
        {
            double length = 0.7;
            Autodesk.Revit.DB.Parameter param1 = wall.WallType.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_ATTR_WIDTH_PARAM);
           
            double wallW = param1.AsDouble() * 304.8;
            wallW = Math.Round(wallW, 2);
            string st = wallW.ToString();
            for (int k = 0; k < columnSettingList.Count; k++)
            {
                if (st.Equals(columnSettingList[k].wallWidth.ToString()))
                {
                    double length2 = columnSettingList[k].bColumn / 2 / 1000 * 3.2808399;
                    length = length2;
                    break;
                }
            }
            double length1 = 0;
            length = length + length1;
            return length;
        }

        /// <summary>
        /// Returns candidate column points along a wall. The wall is cut at its first intersection
        /// point with each other listed wall, and the points are sorted from the wall start. The
        /// midpoint of every gap, including start-to-first and last-to-end, is returned when the
        /// gap exceeds length after conversion from feet to metres (dividing by 3.2808399). A wall
        /// with a cyclic curve always gets one point at its middle.
        /// </summary>
        public IList<XYZ> getIntersectPointOfWall(Autodesk.Revit.DB.Wall wall, double length)
        {
            IList<XYZ> intersectPt = new List<XYZ>();
            IList<XYZ> result = new List<XYZ>();
            Autodesk.Revit.DB.Curve wallCurve = (wall.Location as LocationCurve).Curve;
            XYZ endPoint1 = wallCurve.GetEndPoint(0);
            XYZ endPoint2 = wallCurve.GetEndPoint(1);
            if (!(wall.Location as LocationCurve).Curve.IsCyclic)
            {
                foreach (WallInfo wallInfo in wallInfoList)
                {
                    Autodesk.Revit.DB.Curve curve2 = (wallInfo.elemWall.Location as LocationCurve).Curve;
                    XYZ pt3 = curve2.GetEndPoint(0);
                    XYZ pt4 = curve2.GetEndPoint(1);

                    if (wall.Id.IntegerValue != wallInfo.elemWall.Id.IntegerValue)
                    {
                        IntersectionResultArray resultArray;
                        Autodesk.Revit.DB.SetComparisonResult result1 = wallCurve.Intersect(curve2, out resultArray);

                        if (result1 == Autodesk.Revit.DB.SetComparisonResult.Overlap)
                        {
                            // Only the first intersection point per other wall is kept.
                            XYZ p = resultArray[0].XYZPoint;
                            intersectPt.Add(p);
                        }
                    }
                }
                if (intersectPt.Count != 0)
                {
                    // Example: a 20 m straight wall crossed at 8 m, with a length of 6. The start
                    // gap of 8 m gives a point at 4 m, and the end gap of 12 m gives a point at 14
                    // m.
                    IList<XYZ> temp = intersectPt.OrderBy(t => t.DistanceTo(endPoint1)).ToList();
                    for (int j = 0; j < temp.Count - 1; j++)
                    {
                        if (temp[j].DistanceTo(temp[j + 1]) / 3.2808399 > length)
                        {
                            XYZ temp1 = new XYZ();
                            temp1 = (temp[j] + temp[j + 1]) / 2;
                            result.Add(temp1);
                        }
                    }
                    if (endPoint1.DistanceTo(temp[0]) / 3.2808399 > length)
                    {
                        XYZ temp1 = new XYZ();
                        temp1 = (endPoint1 + temp[0]) / 2;
                        result.Add(temp1);
                    }
                    if (endPoint2.DistanceTo(temp.Last()) / 3.2808399 > length)
                    {
                        XYZ temp1 = new XYZ();
                        temp1 = (endPoint2 + temp.Last()) / 2;
                        result.Add(temp1);
                    }
                }
                else
                {
                    // With no intersections the whole wall is one gap, so a wall longer than
                    // length gets one point at its middle.
                    if (endPoint2.DistanceTo(endPoint1) / 3.2808399 > length)
                    {
                        XYZ temp1 = new XYZ();
                        temp1 = (endPoint2 + endPoint1) / 2;
                        result.Add(temp1);
                    }
                }
            }
            else
            {
                //单独圆
                result.Add(wallCurve.Evaluate(0.5, true));
            }
            return result;
        }

        /// <summary>
        /// Tells whether a candidate point belongs to an opening. Both side points must be set; a
        /// default openingPoints has null points and gives false.
        /// </summary>
        public bool evaluateRepeat(XYZ targetColumnLocation, openingPoints currentOpening)
        {
            if (currentOpening.point1 != null && currentOpening.point2 != null) {
                double distance1 = targetColumnLocation.DistanceTo(currentOpening.point1);
                double distance2 = targetColumnLocation.DistanceTo(currentOpening.point2);
                // When the candidate is at the opening's height (Z equal at five places), the
                // result is true if it is nearer to both sides than the opening is wide, or within
                // 2.5 ft of either side. With sides at (0,0,0) and (3,0,0), a point at (1.5,0,0)
                // is 1.5 ft from each side, which is under 3, so true. A point at (10,0,0) is 10
                // and 7 ft away, so false.
                if (Math.Round(targetColumnLocation.Z, 5) == Math.Round(currentOpening.point1.Z, 5))
                {
                    double temp1 = currentOpening.point1.DistanceTo(currentOpening.point2);
                    if (distance1 < temp1 && distance2 < temp1)
                    {
                        return true;
                    }
                    if (distance1 < 2.5 || distance2 < 2.5)
                    {
                        return true;
                    }
                    return false;
                }
                // At another height the nearer side is the vertex. The result is true when the
                // angle at that side, between the candidate and the other side, is at most 90°, so
                // the candidate lies over the opening side of that vertex. Equal distances fall
                // through to false.
                if (distance1 < distance2)
                {
                    //可以构成三角形，判断三角形角度
                    XYZ temp2 = targetColumnLocation - currentOpening.point1;
                    XYZ temp3 = currentOpening.point2 - currentOpening.point1;
                    if (temp2.AngleTo(temp3) > Math.PI / 2)
                    {
                        return false;
                    }
                    return true;
                }
                else if (distance1 > distance2)
                {
                    //可以构成三角形，判断三角形角度
                    XYZ temp2 = targetColumnLocation - currentOpening.point2;
                    XYZ temp3 = currentOpening.point1 - currentOpening.point2;
                    if (temp2.AngleTo(temp3) > Math.PI / 2)
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Regenerates so that new columns have geometry, then tests each queued column, including
        /// existing ones queued by getAllOpeningInWall, against the structural columns intersecting
        /// it. A column that intersects no other column is joined to every intersecting wall or
        /// floor it is not yet joined to; otherwise it is deleted. Of two overlapping columns, the
        /// first in the list is deleted, and the collector no longer returns it when the second is
        /// tested, so the second is kept.
        /// </summary>
        public void connectColumnWall(IList<FamilyInstance> connectColumns)
        {
            doc.Regenerate();
            foreach (FamilyInstance ins in connectColumns)
            {
                FilteredElementCollector collector1 = new FilteredElementCollector(doc);
                ElementIntersectsElementFilter ef = new ElementIntersectsElementFilter(ins, false);
                // With inverted set to false, the filter keeps elements whose geometry intersects
                // the column.
                IList<Autodesk.Revit.DB.Element> tempResult = collector1.WherePasses(ef).OfCategory(BuiltInCategory.OST_StructuralColumns).ToList();
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                ElementCategoryFilter filter1 = new ElementCategoryFilter(BuiltInCategory.OST_Walls);
                ElementCategoryFilter filter2 = new ElementCategoryFilter(BuiltInCategory.OST_Floors);
                LogicalOrFilter filter = new LogicalOrFilter(filter1, filter2);
                // Walls and floors intersecting the column are gathered with an OR of two category
                // filters.
                IList<Autodesk.Revit.DB.Element> result = collector.WherePasses(ef).WherePasses(filter).ToList();
                // The own-id case covers the filter returning the column itself.
                if (tempResult.Count == 0 || (tempResult.Count == 1 && ins.Id == tempResult.First().Id))
                {
                    foreach (Autodesk.Revit.DB.Element temp in result)
                    {
                        // Already joined pairs are skipped.
                        if (!JoinGeometryUtils.AreElementsJoined(doc, ins, temp))
                        {
                            JoinGeometryUtils.JoinGeometry(doc, ins, temp);
                        }
                    }
                }
                else
                {
                    doc.Delete(ins.Id);
                    doc.Regenerate();
                }
            }
        }

        /// <summary>
        /// Applies the queued flips after a regenerate: flipTag 0 flips facing, 1 flips hand, 2
        /// flips both, and any other value does nothing. Then every column in testColumns is
        /// flipped both ways. Flips toggle, so an L column at a wall's second end that was also
        /// queued with flipTag 0 ends with only its hand flipped.
        /// </summary>
        public void flipColumn(IList<FlipColumns> icolumnFlipedList)
        {
            doc.Regenerate();
            foreach(FlipColumns result in icolumnFlipedList)
            {
                if(result.flipTag == 0)
                {
                    result.column.flipFacing();
                }
                else if(result.flipTag == 1)
                {
                    result.column.flipHand();
                }else if(result.flipTag == 2)
                {
                    result.column.flipHand();
                    result.column.flipFacing();
                }
            }
            doc.Regenerate();
            foreach (Autodesk.Revit.DB.FamilyInstance temp in testColumns)
            {
                temp.flipFacing();
                temp.flipHand();
            }
        }
        #endregion

        #region 生成构造柱
        /// <summary>
        /// Puts a single-sided column near each free end of every listed wall, moved inward along
        /// the wall by half the column length. The end-1 column is queued for a hand flip and the
        /// end-2 column is not, so the two face opposite ways. Both are recorded in
        /// existColumnLocations and queued for joining; their positions are not checked against
        /// recorded ones.
        /// </summary>
        public void generateForLonelyWall()
        {
            foreach (WallInfo wallInfo in wallInfoList)
            {
                XYZ pt1;
                XYZ pt2;
                Autodesk.Revit.DB.Curve curve = (wallInfo.elemWall.Location as LocationCurve).Curve;
                double distance = getColumnLength(wallInfo.elemWall);

                ResultLonelyWall result = isLonelyWall(wallInfo.elemWall);
                if (result.ifEnd1NeedAddColumn)
                {
                    // The difference of two nearby curve points gives the direction from the start
                    // into the wall, for arcs as well as lines. For a wall from (0,0) to (20,0)
                    // with a 200 mm setting, the column lands at (0.328,0).
                    pt1 = curve.Evaluate(0.0001, true) - curve.Evaluate(0, true);
                    result.wallEnd1 = movePointInVector(result.wallEnd1, pt1, distance);
                    FamilyInstance instance = generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), result.wallEnd1);
                    FlipColumns flip = new FlipColumns();
                    flip.column = instance;
                    flip.flipTag = 1;
                    columnFlipedList.Add(flip);
                    connectColumns.Add(instance);
                    existColumnLocations.Add(result.wallEnd1);
                }
                if (result.ifEnd2NeedAddColumn)
                {
                    // At the other end the direction points from the end back into the wall,
                    // giving (19.672,0) for the same wall.
                    pt2 = curve.Evaluate(0.9999, true) - curve.Evaluate(1, true);
                    result.wallEnd2 = movePointInVector(result.wallEnd2, pt2, distance);
                    connectColumns.Add(generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), result.wallEnd2));
                    existColumnLocations.Add(result.wallEnd2);
                }
            }
        }

        /// <summary>
        /// Places an L column at each corner found for every listed wall, hosted by that wall and
        /// sized by the partner wall; requested flips are queued with flipTag 0.
        /// </summary>
        public void generateForLShapeIntersectWall()
        {
            foreach (WallInfo wallInfo in wallInfoList)
            {
                ResultLShapeWall result = isLshapeIntersectWall(wallInfo.elemWall);
                if (result.ifEnd1NeedAddColumn)
                {
                    FamilyInstance instance = generateColumnIntWall(wallInfo, lColumnSymbols.First(), result.wallEnd1, result.intersectWallEnd1);
                    if (result.ifEnd1needRotate)
                    {
                        FlipColumns flip = new FlipColumns();
                        flip.column = instance;
                        flip.flipTag = 0;
                        columnFlipedList.Add(flip);
                    }

                    connectColumns.Add(instance);
                    existColumnLocations.Add(result.wallEnd1);
                }
                if (result.ifEnd2NeedAddColumn)
                {
                    FamilyInstance instance = generateColumnIntWall(wallInfo, lColumnSymbols.First(), result.wallEnd2, result.intersectWallEnd2);
                    // Every end-2 L column also goes into testColumns, which flipColumn flips both
                    // ways after the queued flips.
                    testColumns.Add(instance);
                    if (result.ifEnd2needRotate)
                    {
                        FlipColumns flip = new FlipColumns();
                        flip.column = instance;
                        flip.flipTag = 0;
                        columnFlipedList.Add(flip);
                    }
                    connectColumns.Add(instance);
                    existColumnLocations.Add(result.wallEnd2);
                }
            }
        }

        /// <summary>
        /// Places a cross column at every point found by isShishapeIntersectWall, hosted by the
        /// wall being walked and sized by the wall recorded with the point.
        /// </summary>
        public void generateForShiShapeIntersectWall()
        {
            foreach (WallInfo wallInfo in wallInfoList)
            {
                IList<ResultShiShapeWall> results = isShishapeIntersectWall(wallInfo.elemWall);
                if (results.Count > 0)
                {
                    foreach (ResultShiShapeWall result in results)
                    {
                        FamilyInstance instance = generateColumnIntWall(wallInfo, shiColumnSymbols.First(), result.interPoint, result.intersectWall);
                        connectColumns.Add(instance);
                        existColumnLocations.Add(result.interPoint);
                    }
                }
            }
        }

        /// <summary>
        /// Places a T column for every T result. For second-pass results (ifneedChange), a
        /// temporary WallInfo hosts the column on the through wall while keeping this wall's level,
        /// level name and type name, and this wall sizes it. Otherwise this wall hosts the column
        /// and the stem sizes it. Flips use flipTag 2, so both hand and facing are flipped.
        /// </summary>
        public void generateForTShapeIntersectWall()
        {
            foreach (WallInfo wallInfo in wallInfoList)
            {
                IList<ResultTShapeWall> results = isTshapeIntersectWall(wallInfo.elemWall);
                if (results.Count > 0)
                {
                    foreach (ResultTShapeWall result in results)
                    {
                        FamilyInstance instance = null;

                        if (result.ifneedChange)
                        {
                            WallInfo temp = new WallInfo();
                            temp.elemWall = result.intersectWall;
                            temp.level = wallInfo.level;
                            temp.levelName = wallInfo.levelName;
                            temp.wallSymbol = wallInfo.wallSymbol;
                            instance = generateColumnIntWall(temp, tColumnSymbols.First(), result.point, wallInfo.elemWall);
                        }
                        else
                        {
                            instance = generateColumnIntWall(wallInfo, tColumnSymbols.First(), result.point, result.intersectWall);
                        }
                        // The point is recorded whether or not a flip is queued.
                        existColumnLocations.Add(result.point);
                        if (result.ifneedRotate)
                        {
                            FlipColumns flip = new FlipColumns();
                            flip.column = instance;
                            flip.flipTag = 2;
                            columnFlipedList.Add(flip);
                        }
                        connectColumns.Add(instance);
                    }
                }
            }
        }

        /// <summary>
        /// Each opening is reduced to the middle of its side points projected onto the wall curve,
        /// and two openings pair up when those projections are closer than width in metres. The
        /// nearer side point of each opening bounds the wall strip between them. Each column is
        /// moved toward the strip's middle by half the column length, so both columns stand inside
        /// the strip.
        /// </summary>
        public void generateForOpeningWall1(double width)
        {
            //相邻洞口之间距离小于设定值时，在两洞口之间的墙段两侧生成单侧构造柱
            foreach (WallInfo wallInfo in wallInfoList)
            {
                Autodesk.Revit.DB.Curve wallCurve = (wallInfo.elemWall.Location as LocationCurve).Curve;
                IList<openingPoints> results = getAllOpeningInWall(wallInfo.elemWall);
                double columnDistance = getColumnLength(wallInfo.elemWall);
                IList<openingPoints> tempResult = new List<openingPoints>();
                for (int i = 0; i < results.Count; i++)
                {
                    openingPoints result = results[i];
                    if (result.point1 != null && result.point2 != null)
                    {
                        XYZ midPoint1 = (result.point1 + result.point2) / 2;
                        XYZ projectPoint1 = wallCurve.Project(midPoint1).XYZPoint;
                        for (int j = 0; j < results.Count; j++)
                        {
                            if (j != i)
                            {
                                openingPoints result2 = results[j];
                                XYZ midPoint2 = (result2.point1 + result2.point2) / 2;
                                XYZ projectPoint2 = wallCurve.Project(midPoint2).XYZPoint;
                                // Feet times 0.3048 gives metres for the comparison with width.
                                if (projectPoint1.DistanceTo(projectPoint2) * 0.3048 < width)
                                {
                                    openingPoints tempResult1 = new openingPoints();
                                    // The strip's ends are the side of the first opening nearer to
                                    // the second opening's point1 and the side of the second
                                    // opening nearer to the first opening's point1. The pair (j,i)
                                    // gives the same two points swapped, so on the second visit
                                    // both are already recorded and nothing more is placed.
                                    if (result.point1.DistanceTo(result2.point1) < result.point2.DistanceTo(result2.point1))
                                    {
                                        tempResult1.point1 = result.point1;
                                    }
                                    else
                                    {
                                        tempResult1.point1 = result.point2;
                                    }
                                    if (result2.point1.DistanceTo(result.point1) < result2.point2.DistanceTo(result.point1))
                                    {
                                        tempResult1.point2 = result2.point1;
                                    }
                                    else
                                    {
                                        tempResult1.point2 = result2.point2;
                                    }

                                    tempResult.Add(tempResult1);
                                }
                            }
                        }
                    }
                }
                foreach (openingPoints tempResult1 in tempResult)
                {
                    XYZ point1 = tempResult1.point1;
                    XYZ point2 = tempResult1.point2;
                    XYZ midPoint = (point1 + point2) / 2;
                    // direction1 and direction2 point from the strip middle to its ends, so moving
                    // along their negatives brings each column inward.
                    XYZ direction1 = point1 - midPoint;
                    XYZ direction2 = point2 - midPoint;
                    XYZ wallDirection = (wallInfo.elemWall.Location as LocationCurve).Curve.GetEndPoint(1) - (wallInfo.elemWall.Location as LocationCurve).Curve.GetEndPoint(0);
                    // The half pointing along the wall direction has an angle near 0° and the
                    // other near 180°, so angle1 > angle2 means point1 lies toward the wall's
                    // start.
                    double angle1 = wallDirection.AngleTo(direction1);
                    double angle2 = wallDirection.AngleTo(direction2);
                    angle1 = (angle1 / Math.PI) * 180;
                    angle2 = (angle2 / Math.PI) * 180;
                    point1 = movePointInVector(point1, -direction1, columnDistance);
                    point2 = movePointInVector(point2, -direction2, columnDistance);
                    //  判断是否在已有的列表中，如果不在，则生成新的
                    if (!ifInExistLocations(point1) && !ifInExistLocations(point2))
                    {
                        FamilyInstance column1 = generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), point1);
                        FamilyInstance column2 = generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), point2);
                        if (angle1 > angle2)
                        {
                            FlipColumns flip = new FlipColumns();
                            flip.column = column1;
                            flip.flipTag = 1;
                            columnFlipedList.Add(flip);
                        }
                        else
                        {
                            FlipColumns flip = new FlipColumns();
                            flip.column = column2;
                            flip.flipTag = 1;
                            columnFlipedList.Add(flip);
                        }
                        connectColumns.Add(column1);
                        connectColumns.Add(column2);
                        existColumnLocations.Add(point1);
                        existColumnLocations.Add(point2);
                    }
                    else if (!ifInExistLocations(point1) && ifInExistLocations(point2))
                    {
                        FamilyInstance column1 = generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), point1);
                        if (angle1 > angle2)
                        {
                            FlipColumns flip = new FlipColumns();
                            flip.column = column1;
                            flip.flipTag = 1;
                            columnFlipedList.Add(flip);
                        }
                        connectColumns.Add(column1);
                        existColumnLocations.Add(point1);
                    }
                    else if (ifInExistLocations(point1) && !ifInExistLocations(point2))
                    {
                        FamilyInstance column2 = generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), point2);
                        if (!(angle1 > angle2))
                        {
                            FlipColumns flip = new FlipColumns();
                            flip.column = column2;
                            flip.flipTag = 1;
                            columnFlipedList.Add(flip);
                        }
                        connectColumns.Add(column2);
                        existColumnLocations.Add(point2);
                    }
                }
            }
        }

        /// <summary>
        /// For every opening wider than width (in metres), places single-sided columns just outside
        /// both sides, each moved away from the opening middle by half the column length. A 1.2 m
        /// opening with a width of 1.0 gets them; a 0.9 m one does not.
        /// </summary>
        public void generateForOpeningWall2(double width)
        {
            foreach (WallInfo wallInfo in wallInfoList)
            {
                IList<openingPoints> results = getAllOpeningInWall(wallInfo.elemWall);
                double columnDistance = getColumnLength(wallInfo.elemWall);
                foreach (openingPoints result in results)
                {
                    if (result.point2 != null && result.point1 != null)
                    {
                        // The side points are in feet, and times 0.3048 their distance becomes the
                        // opening width in metres.
                        double distance = result.point1.DistanceTo(result.point2) * 0.3048;
                        if (distance > width)
                        {
                            XYZ point1 = result.point1;
                            XYZ point2 = result.point2;
                            XYZ midPoint = (point1 + point2) / 2;
                            XYZ direction1 = point1 - midPoint;
                            XYZ direction2 = point2 - midPoint;
                            XYZ wallDirection = (wallInfo.elemWall.Location as LocationCurve).Curve.GetEndPoint(1) - (wallInfo.elemWall.Location as LocationCurve).Curve.GetEndPoint(0);
                            double angle1 = wallDirection.AngleTo(direction1);
                            double angle2 = wallDirection.AngleTo(direction2);
                            angle1 = (angle1 / Math.PI) * 180;
                            angle2 = (angle2 / Math.PI) * 180;
                            // Unlike generateForOpeningWall1, the points move along direction1 and
                            // direction2 themselves, away from the middle, so the columns stand in
                            // the wall beside the opening.
                            point1 = movePointInVector(point1, direction1, columnDistance);
                            point2 = movePointInVector(point2, direction2, columnDistance);
                            // Points within one foot of a recorded column get no column, as in
                            // generateForOpeningWall1.
                            if (!ifInExistLocations(point1) && !ifInExistLocations(point2))
                            {
                                FamilyInstance column1 = generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), point1);
                                FamilyInstance column2 = generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), point2);
                                // angle1 < angle2 means point1 lies toward the wall's end, and
                                // that column is queued for a hand flip.
                                if (angle1 < angle2)
                                {
                                    FlipColumns flip = new FlipColumns();
                                    flip.column = column1;
                                    flip.flipTag = 1;
                                    columnFlipedList.Add(flip);
                                }
                                else
                                {
                                    FlipColumns flip = new FlipColumns();
                                    flip.column = column2;
                                    flip.flipTag = 1;
                                    columnFlipedList.Add(flip);
                                }
                                connectColumns.Add(column1);
                                connectColumns.Add(column2);
                                existColumnLocations.Add(point1);
                                existColumnLocations.Add(point2);
                            }
                            else if (!ifInExistLocations(point1) && ifInExistLocations(point2))
                            {
                                FamilyInstance column1 = generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), point1);
                                if (angle1 < angle2)
                                {
                                    FlipColumns flip = new FlipColumns();
                                    flip.column = column1;
                                    flip.flipTag = 1;
                                    columnFlipedList.Add(flip);
                                }
                                connectColumns.Add(column1);
                                existColumnLocations.Add(point1);
                            }
                            else if (ifInExistLocations(point1) && !ifInExistLocations(point2))
                            {
                                FamilyInstance column2 = generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), point2);
                                if (!(angle1 < angle2))
                                {
                                    FlipColumns flip = new FlipColumns();
                                    flip.column = column2;
                                    flip.flipTag = 1;
                                    columnFlipedList.Add(flip);
                                }
                                connectColumns.Add(column2);
                                existColumnLocations.Add(point2);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as the overload above, with a height rule. Openings at least doorWidth wide get
        /// full-height columns. Narrower openings whose lowest point is at the wall's base height
        /// get columns as tall as the opening, and the others get full-height columns.
        /// </summary>
        public void generateForOpeningWall2(double width, double doorWidth)
        {
            foreach (WallInfo wallInfo in wallInfoList)
            {
                IList<openingPoints> results = getAllOpeningInWall(wallInfo.elemWall);
                // floorZ is the height of the start of the wall's location curve, compared at five
                // places with the opening's lowest point.
                double floorZ = (wallInfo.elemWall.Location as LocationCurve).Curve.GetEndPoint(0).Z;
                double columnDistance = getColumnLength(wallInfo.elemWall);
                foreach (openingPoints result in results)
                {

                    // Example: width 0.9, doorWidth 1.5, and a 1.0 m opening starting at the wall
                    // base with a 7 ft vertical side edge. Columns 7 ft high are placed at both
                    // sides.
                    double distance = result.point1.DistanceTo(result.point2) * 0.3048;
                    if (distance > width)
                    {
                        XYZ point1 = result.point1;
                        XYZ point2 = result.point2;
                        XYZ midPoint = (point1 + point2) / 2;
                        XYZ direction1 = point1 - midPoint;
                        XYZ direction2 = point2 - midPoint;
                        XYZ wallDirection = (wallInfo.elemWall.Location as LocationCurve).Curve.GetEndPoint(1) - (wallInfo.elemWall.Location as LocationCurve).Curve.GetEndPoint(0);
                        double angle1 = wallDirection.AngleTo(direction1);
                        double angle2 = wallDirection.AngleTo(direction2);
                        angle1 = (angle1 / Math.PI) * 180;
                        angle2 = (angle2 / Math.PI) * 180;
                        point1 = movePointInVector(point1, direction1, columnDistance);
                        point2 = movePointInVector(point2, direction2, columnDistance);
                        FamilyInstance column1 = null;
                        FamilyInstance column2 = null;
                        if (!ifInExistLocations(point1) && !ifInExistLocations(point2))
                        {
                            if (distance >= doorWidth)
                            {
                                column1 = generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), point1);
                                column2 = generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), point2);
                            }
                            else if (Math.Round(result.point1.Z, 5) == Math.Round(floorZ, 5))
                            {
                                // The third generateColumnIntWall overload sets the height
                                // directly and leaves the instance elevation alone.
                                column1 = generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), point1, result.heightOpening);
                                column2 = generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), point2, result.heightOpening);
                            }
                            else
                            {
                                column1 = generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), point1);
                                column2 = generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), point2);
                            }
                            if (angle1 < angle2)
                            {
                                FlipColumns flip = new FlipColumns();
                                flip.column = column1;
                                flip.flipTag = 1;
                                columnFlipedList.Add(flip);
                            }
                            else
                            {
                                FlipColumns flip = new FlipColumns();
                                flip.column = column2;
                                flip.flipTag = 1;
                                columnFlipedList.Add(flip);
                            }
                            connectColumns.Add(column1);
                            connectColumns.Add(column2);
                            existColumnLocations.Add(point1);
                            existColumnLocations.Add(point2);
                        }
                        else if (!ifInExistLocations(point1) && ifInExistLocations(point2))
                        {
                            if (distance >= doorWidth)
                            {
                                column1 = generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), point1);
                            }
                            else if (Math.Round(result.point1.Z, 5) == Math.Round(floorZ, 5))
                            {
                                column1 = generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), point1, result.heightOpening);
                            }
                            else
                            {
                                column1 = generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), point1);
                            }
                            if (angle1 < angle2)
                            {
                                FlipColumns flip = new FlipColumns();
                                flip.column = column1;
                                flip.flipTag = 1;
                                columnFlipedList.Add(flip);
                            }
                            connectColumns.Add(column1);
                            existColumnLocations.Add(point1);
                        }
                        else if (ifInExistLocations(point1) && !ifInExistLocations(point2))
                        {
                            if (distance >= doorWidth)
                            {
                                column2 = generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), point2);
                            }
                            else if (Math.Round(result.point1.Z, 5) == Math.Round(floorZ, 5))
                            {
                                column2 = generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), point2, result.heightOpening);
                            }
                            else
                            {
                                column2 = generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), point2);
                            }
                            if (!(angle1 < angle2))
                            {
                                FlipColumns flip = new FlipColumns();
                                flip.column = column2;
                                flip.flipTag = 1;
                                columnFlipedList.Add(flip);

                            }
                            connectColumns.Add(column2);
                            existColumnLocations.Add(point2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places columns along each wall at gaps longer than twice the wall's height span. The
        /// span is base offset + unconnected height − top offset, converted to metres. For each
        /// candidate point from getIntersectPointOfWall, an opening related to it by evaluateRepeat
        /// replaces the single column with two single-sided columns at that opening's sides;
        /// otherwise a yi column goes at the point.
        /// </summary>
        public void generateForLongWalls()
        {
            foreach (WallInfo wallInfo in wallInfoList)
            {
                Autodesk.Revit.DB.Parameter param2 = wallInfo.elemWall.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_BASE_OFFSET);
                Autodesk.Revit.DB.Parameter param3 = wallInfo.elemWall.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_USER_HEIGHT_PARAM);
                Autodesk.Revit.DB.Parameter param5 = wallInfo.elemWall.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_TOP_OFFSET);
                double length = param3.AsDouble() + param2.AsDouble() - param5.AsDouble();
                // Example: a base offset of 0, an unconnected height of 9.8425 ft (3 m) and a top
                // offset of 0 give 9.8425×2×0.3048 = 6.0 m.
                length = length * 2 * 0.3048;
                double columnDistance = getColumnLength(wallInfo.elemWall);
                IList<XYZ> results = getIntersectPointOfWall(wallInfo.elemWall, length);
                foreach (XYZ result in results)
                {  // 通过这个点判断是否在开洞墙附近
                    // getAllOpeningInWall runs once per candidate point, and each call again
                    // unjoins the columns joined to the wall and queues them.
                    IList<openingPoints> tempIsInOpening = getAllOpeningInWall(wallInfo.elemWall);
                    bool flag = false;
                    foreach (openingPoints temp in tempIsInOpening)
                    {
                        // Only the first related opening is used: break ends the search, and flag
                        // stops the yi column from being placed as well.
                        if (evaluateRepeat(result, temp))
                        {
                            XYZ point1 = temp.point1;
                            XYZ point2 = temp.point2;
                            XYZ midPoint = (point1 + point2) / 2;
                            XYZ direction1 = point1 - midPoint;
                            XYZ direction2 = point2 - midPoint;
                            XYZ wallDirection = (wallInfo.elemWall.Location as LocationCurve).Curve.GetEndPoint(1) - (wallInfo.elemWall.Location as LocationCurve).Curve.GetEndPoint(0);
                            double angle1 = wallDirection.AngleTo(direction1);
                            double angle2 = wallDirection.AngleTo(direction2);
                            angle1 = (angle1 / Math.PI) * 180;
                            angle2 = (angle2 / Math.PI) * 180;
                            point1 = movePointInVector(point1, direction1, columnDistance);
                            point2 = movePointInVector(point2, direction2, columnDistance);
                            // These columns are not checked against existColumnLocations, unlike
                            // those of the opening generators.
                            FamilyInstance column1 = generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), point1);
                            FamilyInstance column2 = generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), point2);
                            if (angle1 < angle2)
                            {
                                FlipColumns flip = new FlipColumns();
                                flip.column = column1;
                                flip.flipTag = 1;
                                columnFlipedList.Add(flip);
                            }
                            else
                            {
                                FlipColumns flip = new FlipColumns();
                                flip.column = column2;
                                flip.flipTag = 1;
                                columnFlipedList.Add(flip);
                            }
                            connectColumns.Add(column1);
                            connectColumns.Add(column2);
                            existColumnLocations.Add(point1);
                            existColumnLocations.Add(point2);
                            flag = true;
                            break;
                        }
                    }
                    if (!flag)
                    {
                        // The yi type is used for a column standing in a plain stretch of wall.
                        FamilyInstance column = generateColumnIntWall(wallInfo, yiColumnSymbols.First(), result);
                        connectColumns.Add(column);
                        existColumnLocations.Add(result);
                    }
                }
            }
        }

        /// <summary>
        /// Same as generateForLongWalls(), but with the user's length. Walls whose
        /// CURVE_ELEM_LENGTH value is not greater than length are skipped before any geometry work,
        /// and the same length is the gap limit passed to getIntersectPointOfWall.
        /// </summary>
        public void generateForLongWalls(double length)
        {
            foreach (WallInfo wallInfo in wallInfoList)
            {
                Autodesk.Revit.DB.Parameter param1 = wallInfo.elemWall.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.CURVE_ELEM_LENGTH);
                if (param1.AsDouble() > length)
                {
                    double columnDistance = getColumnLength(wallInfo.elemWall);
                    IList<XYZ> results = getIntersectPointOfWall(wallInfo.elemWall, length);
                    foreach (XYZ result in results)
                    {
                        IList<openingPoints> tempIsInOpening = getAllOpeningInWall(wallInfo.elemWall);
                        bool flag = false;
                        foreach (openingPoints temp in tempIsInOpening)
                        {
                            if (evaluateRepeat(result, temp))
                            {
                                XYZ point1 = temp.point1;
                                XYZ point2 = temp.point2;
                                XYZ midPoint = (point1 + point2) / 2;
                                XYZ direction1 = point1 - midPoint;
                                XYZ direction2 = point2 - midPoint;
                                XYZ wallDirection = (wallInfo.elemWall.Location as LocationCurve).Curve.GetEndPoint(1) - (wallInfo.elemWall.Location as LocationCurve).Curve.GetEndPoint(0);
                                double angle1 = wallDirection.AngleTo(direction1);
                                double angle2 = wallDirection.AngleTo(direction2);
                                angle1 = (angle1 / Math.PI) * 180;
                                angle2 = (angle2 / Math.PI) * 180;
                                point1 = movePointInVector(point1, direction1, columnDistance);
                                point2 = movePointInVector(point2, direction2, columnDistance);
                                FamilyInstance column1 = generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), point1);
                                FamilyInstance column2 = generateColumnIntWall(wallInfo, unilateralColumnSymbols.First(), point2);
                                if (angle1 < angle2)
                                {
                                    FlipColumns flip = new FlipColumns();
                                    flip.column = column1;
                                    flip.flipTag = 1;
                                    columnFlipedList.Add(flip);
                                }
                                else
                                {
                                    FlipColumns flip = new FlipColumns();
                                    flip.column = column2;
                                    flip.flipTag = 1;
                                    columnFlipedList.Add(flip);
                                }
                                connectColumns.Add(column1);
                                connectColumns.Add(column2);
                                existColumnLocations.Add(point1);
                                existColumnLocations.Add(point2);
                                flag = true;
                                break;
                            }
                        }
                        if (!flag)
                        {
                            FamilyInstance column = generateColumnIntWall(wallInfo, yiColumnSymbols.First(), result);
                            connectColumns.Add(column);
                            existColumnLocations.Add(result);
                        }
                    }
                }
            }
        }

        #endregion

        #region 辅助类
        /// <summary>
        /// Selection filter for PickObjects: AllowElement accepts an element only when its category
        /// id is the walls category, and AllowReference refuses every reference.
        /// </summary>
        public class WallSelectionFilter : ISelectionFilter
        {
            public bool AllowElement(Autodesk.Revit.DB.Element element)
            {
                switch (element.Category.Id.IntegerValue)
                {
                    case (int)Autodesk.Revit.DB.BuiltInCategory.OST_Walls:
                        return true;

                    default:
                        return false;
                }
            }

            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }
        }

        /// <summary>
        /// Per-wall record used by every step: the wall, its type name as shown in the dialog, its
        /// level and the level's name.
        /// </summary>
        public class WallInfo
        {
            public Autodesk.Revit.DB.Wall elemWall;
            public string wallSymbol;
            public string levelName;
            public Autodesk.Revit.DB.Level level;
        }

        /// <summary>
        /// Result of isLonelyWall: which ends need a column, and the end points.
        /// generateForLonelyWall overwrites the points with the shifted insertion points.
        /// </summary>
        public class ResultLonelyWall
        {
            public bool ifEnd1NeedAddColumn;
            public bool ifEnd2NeedAddColumn;
            public XYZ wallEnd1;
            public XYZ wallEnd2;
        }

        /// <summary>
        /// Result of isLshapeIntersectWall. For each end it holds whether a corner column is
        /// placed, whether it is flipped, the end point, and the partner wall that sizes the
        /// column.
        /// </summary>
        public class ResultLShapeWall
        {
            public bool ifEnd1NeedAddColumn;
            public bool ifEnd2NeedAddColumn;
            public XYZ wallEnd1;
            public XYZ wallEnd2;
            public bool ifEnd1needRotate;
            public bool ifEnd2needRotate;
            public Autodesk.Revit.DB.Wall intersectWallEnd1;
            public Autodesk.Revit.DB.Wall intersectWallEnd2;
        }

        /// <summary>
        /// Result of isTshapeIntersectWall: the junction point, the other wall of the junction, and
        /// whether to flip both ways. ifneedChange makes the generator host the column on
        /// intersectWall and size it by the wall being walked.
        /// </summary>
        public class ResultTShapeWall
        {
            public Autodesk.Revit.DB.Wall intersectWall;
            public XYZ point;
            public bool ifneedRotate;
            public bool ifneedChange;
        }

        /// <summary>
        /// Result of isShishapeIntersectWall: the column point and the wall whose thickness sizes
        /// the column.
        /// </summary>
        public class ResultShiShapeWall
        {
            public XYZ interPoint;
            public Autodesk.Revit.DB.Wall intersectWall;
        }
        /// <summary>
        /// One row of the settings grid. wallWidth is the thickness text in millimetres used as the
        /// lookup key; bColumn is the column length and b1Column the "马牙槎进深" value, both in
        /// millimetres.
        /// </summary>
        private struct ColumnSetting
        {
            public string wallWidth;
            public double bColumn;
            public double b1Column;
        }
        /// <summary>
        /// A queued flip, read by flipColumn: 0 flips facing, 1 flips hand, 2 flips both.
        /// </summary>
        public struct FlipColumns
        {
            public Autodesk.Revit.DB.FamilyInstance column;
            public int flipTag;
        }
        /// <summary>
        /// One face that faces along a wall: its lowest point and the length of a vertical edge in
        /// feet, 0 when no edge is exactly vertical.
        /// </summary>
        public struct faceData
        {
            public XYZ point;
            public double heightOpening;
        }
        /// <summary>
        /// One opening: two side points taken from consecutive faces, and the opening height in
        /// feet. As a struct, its default holds null points, which evaluateRepeat and
        /// generateForOpeningWall2(width) test for.
        /// </summary>
        public struct openingPoints
        {
            public XYZ point1;
            public XYZ point2;
            public double heightOpening;
        }
        #endregion
    }
}
