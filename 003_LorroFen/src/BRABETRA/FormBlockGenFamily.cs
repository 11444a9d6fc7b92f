/*
 * Runs a modeless dialog that turns a sampled CAD block into Revit family instances. Loading fills
 * the category list and selects its first item, and that starts a chain of handlers. The category
 * handler fills the family list with "key;type" items. The family handler fills the type list and
 * dicType. The type handler copies that type's parameters onto the current Revit selection and
 * lays them out in the grid. The block button picks an imported DWG and a sample block, writing
 * the block name and its layer into two text boxes. The generate button reads those boxes, the
 * chosen type and the grid values, and passes them to LinkedDwgHelper.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Linq;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using BriroDorRevitModel;
using BRABETRA.Properties;

using SourceGrid.Cells.Editors;
using Control = System.Windows.Forms.Control;
using SourceGrid.Cells.Views;
using Autodesk.Revit.UI.Selection;
using TorroTix;

namespace BRABETRA
{
    public partial class FormBlockGenFamily : Form
    {
        private readonly UIDocument m_uidoc;
        private readonly Document m_doc;
        /// <summary>
        /// Set only by DoSelectBlock from the picked import instance. While it is null, the
        /// generate button creates nothing, because the call is made with ?.
        /// </summary>
        private LinkedDwgHelper m_likedDwgHelper = null;
        /// <summary>
        /// Filled once in the constructor and sorted by ascending elevation. The generate button
        /// looks levels up here by name, so a level added while the form is open is not found.
        /// </summary>
        private readonly List<Level> m_LevelList = null;
        private SourceGrid.Grid m_grid = null;
        /// <summary>
        /// Keyed by family name with the prefix added in the category handler. A new dictionary is
        /// built on each category change.
        /// </summary>
        private Dictionary<string, Family> dicFamily = new Dictionary<string, Family>();
        /// <summary>
        /// Maps type names to symbols for the family chosen last. It is rebuilt only when a family
        /// is chosen, so a category change leaves it holding the previous family's types. When two
        /// types share a name, the first symbol is kept.
        /// </summary>
        private Dictionary<string, FamilySymbol> dicType = new Dictionary<string, FamilySymbol>();

        // 是否通过ExecCommand命令关闭的窗口
        private bool m_CloseByExecCommand = false;

        // 记录最后编辑的单元格
        private string m_strCellKey = string.Empty;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button button_Replace;
        private System.Windows.Forms.Button button_selectblock;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button button_Exit;
        private System.Windows.Forms.ComboBox comboBox_TypeName;
        private System.Windows.Forms.ComboBox comboBox_FamilyName;
        private System.Windows.Forms.TextBox textBox_BlockName;
        private System.Windows.Forms.TextBox textBox_ProGress;
        private System.Windows.Forms.Panel panel_SourceGrid;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.RadioButton radioButton_CenterToBase;
        private System.Windows.Forms.RadioButton radioButton_BaseToBase;
        private System.Windows.Forms.RadioButton radioButton_CenterToCenter;
        private System.Windows.Forms.ComboBox comboBox_CatName;
        private System.Windows.Forms.Label label5;

        public FormBlockGenFamily(UIDocument uidoc)
        {
            InitializeComponent();
            // The grid is created here rather than in InitializeComponent, so it exists only after
            // this line. It fills the left-hand panel.
            m_grid = new SourceGrid.Grid { Dock = DockStyle.Fill };
            panel_SourceGrid.Controls.Add(m_grid);

            m_uidoc = uidoc;
            m_doc = uidoc.Document;

            m_LevelList = m_doc.GetElements<Level>(BuiltInCategory.OST_Levels, true).OrderBy(lv => lv.Elevation).ToList();
        }

        // 结束本命令，运行新命令
        public string CommandToLaunch
        {
            get;
            set;
        }

        /// <summary>
        /// Closes only when CommandToLaunch is set. The flag is set first, so the FormClosed
        /// handler keeps the Revit selection.
        /// </summary>
        public void ExecCommand()
        {
            if (CommandToLaunch != null)
            {
                m_CloseByExecCommand = true;

                Close();
            }
        }

        // 构造模型图族过滤器
        private void FormFamilyReplaceBlock_Load(object sender, EventArgs e)
        {
            FilteredElementCollector collector = new FilteredElementCollector(m_doc);
            Dictionary<string, Category> dicCategory = new Dictionary<string, Category>();

            // 模型图分类
            ElementClassFilter familyclassfilter = new ElementClassFilter(typeof(Family));
            string famCategory = string.Empty;
            bool gencat = false;
            bool famIsModelCategory = false;
            // A category qualifies when it is a model category, accepts subcategories and has an
            // id that is a BuiltInCategory value. Each qualifying name is stored once, and the
            // first family seen with it supplies the Category.
            foreach (Family item in collector.WherePasses(familyclassfilter).Cast<Family>())
            {
                // Get the family category and check whether the family is a model family.
                famCategory = item.FamilyCategory.Name;
                gencat = item.FamilyCategory.CategoryType == CategoryType.Model
                         && item.FamilyCategory.CanAddSubcategory
                         && (Enum.IsDefined(typeof(BuiltInCategory), item.FamilyCategory.Id.IntegerValue));
                if (gencat && !dicCategory.ContainsKey(famCategory))
                {
                    dicCategory.Add(famCategory, item.FamilyCategory);
                }
                famIsModelCategory = famIsModelCategory || gencat;
            }

            // 模型图分类下拉菜单
            comboBox_CatName.SelectedIndexChanged -= new EventHandler(comboBox_CatName_SelectedIndexChanged);
            // Entry 0 is the no-restriction choice, and the category handler treats index 0 as
            // taking every family, so the category names must come after it.
            comboBox_CatName.Items.Add("无限制");
            foreach (string catname in dicCategory.Keys)
            {
                comboBox_CatName.Items.Add(catname);
            }
            // Detaching and reattaching keeps a single subscription beside the one made in
            // InitializeComponent. Setting SelectedIndex afterwards runs the category handler once
            // and fills the family list.
            comboBox_CatName.SelectedIndexChanged += new EventHandler(comboBox_CatName_SelectedIndexChanged);
            comboBox_CatName.SelectedIndex = 0;
        }

        /// <summary>
        /// Closing through button_Exit or ExecCommand sets the flag first, so only other close
        /// paths, such as the title bar, clear the selection.
        /// </summary>
        void FormBlockGenFamily_FormClosed(object sender, FormClosedEventArgs e)
        {
            // when the form was closed by the ESC key, cancel the selection of Revit application.
            if (!m_CloseByExecCommand)
            {
                m_uidoc.Selection.SetElementIds(new List<ElementId>());
            }
        }

        /// <summary>
        /// Rebuilds the family and type lists. Index 0 takes every family. Any other index keeps
        /// only families whose name begins with "BRIRODOR_", matched case-sensitively.
        /// </summary>
        private void comboBox_CatName_SelectedIndexChanged(object sender, EventArgs e)
        {
            // re-define the family type depending on category
            FilteredElementCollector collector = new FilteredElementCollector(m_doc);
            Dictionary<string, Category> dicCategory = new Dictionary<string, Category>();

            ElementClassFilter familyclassfilter = new ElementClassFilter(typeof(Family));
            string famCategory = string.Empty;
            bool gencat = false;
            bool famIsModelCategory = false;
            foreach (Family item in collector.WherePasses(familyclassfilter).Cast<Family>())
            {
                // Get the family category and check whether the family is a model family.
                famCategory = item.FamilyCategory.Name;
                gencat = item.FamilyCategory.CategoryType == CategoryType.Model
                         && item.FamilyCategory.CanAddSubcategory
                         && (Enum.IsDefined(typeof(BuiltInCategory), item.FamilyCategory.Id.IntegerValue));
                if (gencat && !dicCategory.ContainsKey(famCategory))
                {
                    dicCategory.Add(famCategory, item.FamilyCategory);
                }
                famIsModelCategory = famIsModelCategory || gencat;
            }

            // 模型图分类下拉菜单
            comboBox_CatName.SelectedIndexChanged -= new EventHandler(comboBox_CatName_SelectedIndexChanged);
            // The filter methods of FilteredElementCollector narrow the collector itself, so this
            // branch changes what the family loop below iterates.
            if (comboBox_CatName.SelectedIndex == 0)
            {
                collector.OfClass(typeof(Family));
            }
            else
            {
                dicCategory = dicCategory.Where(m => m.Key == comboBox_CatName.Text).ToDictionary(key => key.Key, keyValue => keyValue.Value); //只针对选中族分类查找
                ElementParameterFilter param = new ElementParameterFilter(ParameterFilterRuleFactory.CreateBeginsWithRule(new ElementId(BuiltInParameter.ALL_MODEL_FAMILY_NAME), "BRIRODOR_", true));
                collector.WherePasses(param).OfClass(typeof(Family));
            }

            // A fresh dictionary is built for every category change, and the family combo handler
            // looks its keys up here.
            dicFamily = new Dictionary<string, Family>();
            collector.OfClass(typeof(Family));
            foreach (Family fa in collector)
            {
                // The key always carries the "BRIRODOR_" prefix, so family "Col" gives key
                // "BRIRODOR_Col". When two families share a name, only the first one seen is kept.
                string familyName = "BRIRODOR_" + fa.Name;
                if (!dicFamily.ContainsKey(familyName))
                    dicFamily.Add(familyName, fa);
            }


            //模型图族类型
            comboBox_TypeName.SelectedIndexChanged -= new EventHandler(comboBox_TypeName_SelectedIndexChanged);
            // Both dependent handlers are detached while the lists are cleared and refilled.
            // Clearing a list that had a selection would otherwise run them on empty text, and the
            // family handler's Split(...)[1] would throw.
            comboBox_FamilyName.SelectedIndexChanged -= new EventHandler(comboBox_FamilyName_SelectedIndexChanged);
            // The type list is emptied here, but dicType is left as it is.
            comboBox_TypeName.Items.Clear();
            comboBox_FamilyName.Items.Clear();
            
            // Every type of every kept family becomes one entry. Nothing is selected afterwards,
            // so the type list stays empty until the user picks a family.
            foreach (string FamilyName in dicFamily.Keys)
            {
                Family family;
                if (dicFamily.TryGetValue(FamilyName, out family))
                {
                    foreach (ElementId id in family.GetFamilySymbolIds())
                    {
                        FamilySymbol symbol = m_doc.GetElement(id) as FamilySymbol;
                        // Item format is "<key>;<type name>". For example, family "Col" with type
                        // "600x600" gives "BRIRODOR_Col;600x600".
                        string typeName = FamilyName + ";" + symbol.Name;

                        comboBox_FamilyName.Items.Add(typeName);
                    }
                }
            }
            comboBox_FamilyName.SelectedIndexChanged += new EventHandler(comboBox_FamilyName_SelectedIndexChanged);
            comboBox_TypeName.SelectedIndexChanged += new EventHandler(comboBox_TypeName_SelectedIndexChanged);
            // Reattached last. Because this handler is running from the category combo's own
            // event, detaching it above did not stop the current run.
            comboBox_CatName.SelectedIndexChanged += new EventHandler(comboBox_CatName_SelectedIndexChanged);
        }

        private void comboBox_FamilyName_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Split(...)[1] needs a ';' in the text, and every item built by the category handler
            // has one.
            string typePart = comboBox_FamilyName.Text.Split(new char[] { ';' })[1];

            Autodesk.Revit.DB.Family FindFamily = null;
            // Only the part before the first ';' selects the family. A family name that itself
            // contains ';' gives a cut-off key and no match, so the type list is left unchanged.
            if (dicFamily.TryGetValue(comboBox_FamilyName.Text.Split(new char[] { ';' })[0], out FindFamily))
            {
                dicType = new Dictionary<string, FamilySymbol>();
                //富族类型
                comboBox_TypeName.SelectedIndexChanged -= new EventHandler(comboBox_TypeName_SelectedIndexChanged);
                comboBox_TypeName.Items.Clear();
                foreach (ElementId id in FindFamily.GetFamilySymbolIds())
                {
                    Autodesk.Revit.DB.FamilySymbol symbol = m_doc.GetElement(id) as Autodesk.Revit.DB.FamilySymbol;
                    string typeName = symbol.Name;
                    comboBox_TypeName.Items.Add(typeName);
                    if (!dicType.ContainsKey(typeName))
                        dicType.Add(typeName, symbol);
                }
                comboBox_TypeName.SelectedIndexChanged += new EventHandler(comboBox_TypeName_SelectedIndexChanged);
            }
        }
        /// <summary>
        /// UpdateParameters runs only when the shown name is a key of dicType.
        /// </summary>
        private void comboBox_TypeName_SelectedIndexChanged(object sender, EventArgs e)
        {
            Autodesk.Revit.DB.FamilySymbol FindType = null;
            if (dicType.TryGetValue(comboBox_TypeName.Text, out FindType))
            {
                //更新参数
                UpdateParameters(FindType);
            }
        }

        /// <summary>
        /// Applies the chosen type's parameter set to the current Revit selection, then shows it in
        /// the grid. Each selected element is edited in its own transaction, and all of them sit
        /// inside one transaction group.
        /// </summary>
        private void UpdateParameters(Autodesk.Revit.DB.FamilySymbol symbol) //影响图元，的所有参数
        {
            try
            {
                ParameterMap sourceParaMap = symbol.ParametersMap;

                Autodesk.Revit.UI.Selection.Selection selElement = m_uidoc.Selection;
                // The selection is copied into a list, so the loop works on a snapshot taken
                // before any edit.
                List<ElementId> ele = new List<ElementId>(selElement.GetElementIds());
                using (TransactionGroup tg = new TransactionGroup(m_doc, "ChangeParameters"))
                {
                    tg.Start();
                    foreach (ElementId id in ele)
                    {
                        using (Transaction tr = new Transaction(m_doc, "transaction"))
                        {
                            tr.Start();
                            // The as-cast gives null for an element that is not a FamilyInstance.
                            // Reading its Parameters then throws, the catch below ends the method
                            // and the grid is not refilled.
                            Autodesk.Revit.DB.FamilyInstance familyInstance = m_doc.GetElement(id) as Autodesk.Revit.DB.FamilyInstance;

                            foreach (Parameter parameter in familyInstance.Parameters)
                            {
                                // Only instance parameters whose name also appears in the type's
                                // map are handed to CopyParameters; the rest are passed over.
                                if (sourceParaMap.Contains(parameter.Definition.Name))
                                    BriroDorRevitModel.NeedModel.CopyParameters(parameter, familyInstance);
                                else
                                    continue;
                            }
                            tr.Commit();
                        }
                    }
                    // Assimilate merges the committed per-element transactions into one undo entry
                    // named after the group.
                    tg.Assimilate();
                }
                // The grid is filled from the type's map, not from the edited instances.
                FillGrid(sourceParaMap, symbol.Family);
            }
            catch (Exception ex)
            {

            }

        }

        /// <summary>
        /// Adds one editable row per writable parameter of the type, in column 2 starting at row 4,
        /// grouped by the label of its parameter group. Each row's text comes from a value already
        /// stored in the grid under the group header's value plus the parameter name, or else from
        /// the type's map. That text then decides which editor the cell gets.
        /// </summary>
        void FillGrid(Autodesk.Revit.DB.ParameterMap paraMap, Family family)
        {
            FamilyPlacementType placementType = family.FamilyPlacementType;
            Autodesk.Revit.DB.ParameterMapIterator itor = paraMap.ForwardIterator();
            List<Parameter> paraList = new List<Parameter>();
            while (itor.MoveNext())
                paraList.Add(itor.Current as Parameter);
            // Groups follow the first appearance of each label in the map's iteration order, and
            // rows are written group by group in that order.
            var group = from parameter in paraList
                        group parameter by LabelUtils.GetLabelFor(parameter.Definition.ParameterGroup) into g
                        select g;

            SourceGrid.Cells.Cell cellHead = null, cellEditor = null;
            int index = 0;

            #region StandardTabel

            foreach (var g in group)
            {
                foreach (Parameter p in g.OfType<Parameter>())
                {
                    InternalDefinition definition = p.Definition as InternalDefinition;

                    if (true == p.IsReadOnly || p.StorageType == StorageType.None)
                    {
                        continue;
                    }

                    // Of the ElementId-valued parameters, only the base level and top level ones
                    // are shown.
                    if (p.StorageType == StorageType.ElementId)
                    {
                        if (definition.BuiltInParameter != BuiltInParameter.FAMILY_BASE_LEVEL_PARAM && definition.BuiltInParameter != BuiltInParameter.FAMILY_TOP_LEVEL_PARAM)
                            continue;
                    }
                    else if (definition.BuiltInParameter == BuiltInParameter.ALL_MODEL_MARK)            //仅可以查看标注，不可改动
                    {
                        continue;
                    }
                    // A parameter gets a row only when the grid already holds a header cell keyed
                    // by its group label; otherwise it is skipped.
                    if (false == SourceGridHelper.GetCellByKey(m_grid, LabelUtils.GetLabelFor(p.Definition.ParameterGroup), out cellHead))
                        continue;

                    // The key is the header text followed by the parameter name with no separator.
                    // For example, header "Dimensions" and name "Width" give "DimensionsWidth".
                    string strKey = cellHead.Value + p.Definition.Name;
                    // Parameters with either name get no row.
                    if (p.Definition.Name == "红色")
                        continue;
                    if (p.Definition.Name == "进深")
                        continue;

                    //对Grid解锁，无论锁定与否对Value进行“赋值”
                    m_grid.Enabled = true;

                    {
                        // index counts the rows written so far across all groups, so the first
                        // kept parameter goes to row 4 and the next to row 5.
                        SourceGrid.Cells.Cell cell = cellEditor = (SourceGrid.Cells.Cell)m_grid[4 + index, 2];
                        cell.View = SourceGridHelper.m_ViewCellOfFamilyEditorDFrameMini;

                        object cellTag;
                        // A value stored under strKey takes priority and is also kept in the
                        // cell's Tag. Only without one is the type's current value read from the
                        // map.
                        if (true == SourceGridHelper.GetCellValue(m_grid, strKey, out cellTag))
                        {
                            cell.Tag = cellTag;
                            cell.Value = BriroDorRevitModel.NeedModel.Get_String(cell.Tag);
                        }
                        else
                        {
                            cell.Value = BriroDorRevitModel.NeedModel.Get_String(paraMap.get_Item(p.Definition.Name));
                        }

                        cell.Editor.EditableMode = SourceGrid.EditableMode.AnyKey;
                        if (true == p.IsReadOnly)
                        {
                            cell.Editor.EditableMode = SourceGrid.EditableMode.None;
                        }
                        cell.Editor.UseEnterAsTab = m_grid.EnterAsTab;
                        cell.Editor.ControlToHandleValueChanges = "Text";

                        // For the listed groups, the value just read is replaced by a dashed group
                        // title, so those rows show the title and the editor choice below works on
                        // the title text.
                        switch (definition.ParameterGroup)            //参数分组
                        {
                            case BuiltInParameterGroup.PG_STRUCTURAL: cell.Value = "-----------------结构-----------------"; break;
                            case BuiltInParameterGroup.PG_CONSTRUCTION: cell.Value = "-----------------构造-----------------"; break;
                            case BuiltInParameterGroup.PG_GRAPHICS: cell.Value = "-----------------图形-----------------"; break;
                            case BuiltInParameterGroup.PG_TEXT: cell.Value = "-----------------标注-----------------"; break;
                            case BuiltInParameterGroup.PG_ADDITIONAL: cell.Value = "-----------------尺寸标注-----------------"; break;
                            case BuiltInParameterGroup.PG_IFC: cell.Value = "-----------------IFC-----------------"; break;
                            case BuiltInParameterGroup.PG_ANALYSIS_RESULTS: cell.Value = "-----------------分析结果-----------------"; break;
                            case BuiltInParameterGroup.PG_ANALYTICAL_ALIGNMENT: cell.Value = "-----------------分析对齐-----------------"; break;
                            case BuiltInParameterGroup.PG_ANALYTICAL_MODEL: cell.Value = "-----------------分析模型-----------------"; break;
                            case BuiltInParameterGroup.PG_ANALYTICAL_PROPERTIES: cell.Value = "-----------------分析属性-----------------"; break;
                            case BuiltInParameterGroup.INVALID: cell.Value = "-----------------无效-----------------"; break;
                            default: break;
                        }

                        //参数判断，注意输入值的有效性
                        {
                            int intValue;
                            uint uintValue;
                            // Editors are chosen from the text, and the first match wins. Text
                            // that int.TryParse accepts, such as "12" or "-3", gets the unsigned
                            // non-zero editor. The uint branch is reached only by values above
                            // int.MaxValue. The yes/no pair gets a drop-down, and the named level
                            // parameter gets the elevation editor.
                            if (int.TryParse(cell.Value.ToString(), out intValue))
                            {
                                cell.Editor = SourceGridHelper.m_EditorUnsignedIntegerNoneZero;
                            }
                            else if (uint.TryParse(cell.Value.ToString(), out uintValue))
                            {
                                if (cell.Value.ToString() == "0")
                                    cell.Editor = SourceGridHelper.m_EditorUnsignedIntegerCanBeZero;
                                cell.Editor = SourceGridHelper.m_EditorUnsignedIntegerNoneZero;
                            }
                            else if (cell.Value.ToString() == "是" || cell.Value.ToString() == "否")
                            {
                                SourceGrid.Cells.Editors.ComboBox cbeditor = new SourceGrid.Cells.Editors.ComboBox(typeof(string), new string[] { "是", "否" }, true);
                                // With the first entry selected, every key press is swallowed;
                                // otherwise only letters are, so digits and other keys still reach
                                // the drop-down.
                                cbeditor.Control.KeyPress += delegate (object sender, System.Windows.Forms.KeyPressEventArgs e)
                                {
                                    // 检查是否已经选中了第一个下拉菜单项
                                    DevAge.Windows.Forms.DevAgeComboBox comboBox = sender as DevAge.Windows.Forms.DevAgeComboBox;
                                    if (comboBox.SelectedIndex == 0)
                                    {
                                        // 如果是，就表示已经处理过了
                                        e.Handled = true;
                                    }
                                    else
                                    {
                                        // 否则只阻止字母输入
                                        if (Char.IsLetter(e.KeyChar))
                                        {
                                            e.Handled = true;
                                        }
                                    }
                                };
                                cell.Editor = cbeditor;
                                cell.Editor.EnableEdit = true;
                            }
                            else if (cell.Value.ToString().ToList().All(ch => char.IsDigit(ch) || ch == '.'))
                            {
                                cell.Editor = SourceGridHelper.m_EditorFloatingPoint;
                                cell.Editor.EnableEdit = true;
                            }
                            else if (p.Definition.Name.ToString() == "底部标高")              //需要列出标高值编辑面板
                            {
                                cell.Editor = SourceGridHelper.m_EditorAbsoluteHigh;
                                cell.Editor.EnableEdit = true;
                            }
                            else
                                cell.Editor = SourceGridHelper.m_ViewCellOfFamilyEditorDFrame;
                            // This line follows the whole if/else chain, so it also applies to the
                            // editor chosen in the last branch.
                            cell.Editor.EnableEdit = true;
                        }

                        //Tab：有几项参数具有相同的参数分组，该使用什么
                        {
                            // Row views alternate by the running index across all groups, not by
                            // position within a group.
                            if (index % 2 == 0)
                                cell.View = SourceGridHelper.m_ViewCellRowOddOfFamilyEditorDFrame;
                            else
                                cell.View = SourceGridHelper.m_ViewCellRowEvenOfFamilyEditorDFrame;
                        }

                        // A continue here skips the row-count increment and index++, so the row
                        // already written for this parameter is overwritten by the next kept
                        // parameter.
                        if (definition.ParameterGroup == BuiltInParameterGroup.INVALID)
                        {
                            if (p.Definition.Name == "基于主体的主体ID")
                                continue;
                        }
                        // Parameters that NeedModel.IsFixedHeight accepts get the yes/no drop-down
                        // with the same key filter, whatever editor was chosen above.
                        if (true == BriroDorRevitModel.NeedModel.IsFixedHeight(p.Definition.Name))
                        {
                            SourceGrid.Cells.Editors.ComboBox cbeditor = new SourceGrid.Cells.Editors.ComboBox(typeof(string), new string[] { "是", "否" }, true);
                            cbeditor.Control.KeyPress += delegate (object sender, System.Windows.Forms.KeyPressEventArgs e)
                            {
                                // 检查是否已经选中了第一个下拉菜单项
                                DevAge.Windows.Forms.DevAgeComboBox comboBox = sender as DevAge.Windows.Forms.DevAgeComboBox;
                                if (comboBox.SelectedIndex == 0)
                                {
                                    // 如果是，就表示已经处理过了
                                    e.Handled = true;
                                }
                                else
                                {
                                    // 否则只阻止字母输入
                                    if (Char.IsLetter(e.KeyChar))
                                    {
                                        e.Handled = true;
                                    }
                                }
                            };
                            cell.Editor = cbeditor;
                            cell.Editor.EnableEdit = true;
                        }
                        cellEditor.Editor.EnableEdit = true;
                    }


                    // The grid grows by one row for each parameter written.
                    m_grid.RowsCount += 1;
                    index++;

                }

                #endregion
            }
        }

        /// <summary>
        /// Loops on Revit picking until a pick throws. Each pass first picks one element through
        /// SelectDwgImport, builds m_likedDwgHelper from it and reads its block list, then lets the
        /// user pick several elements. The first picked element whose first GeometryInstance names
        /// a listed block on that block's layer fills the block-name and layer boxes. Pressing Esc
        /// makes Revit's pick methods throw an OperationCanceledException, which is the way out;
        /// any other exception also ends the loop.
        /// </summary>
        private void DoSelectBlock()
        {
            Selection selection = m_uidoc.Selection;
            Document doc = m_doc;
            while (true)
            {
                try
                {
                    Reference selecBlock = selection.PickObject(ObjectType.Element, new SelectDwgImport(), "请选择一个CAD块参照");

                    ImportInstance dwgImportInstance = doc.GetElement(selecBlock.ElementId) as ImportInstance;
                    // Replaced on every pass, so the generate button works with the import picked
                    // last.
                    m_likedDwgHelper = new LinkedDwgHelper(dwgImportInstance);
                    Options opt = m_doc.Application.Create.NewGeometryOptions();

                    GeometryElement element = dwgImportInstance.get_Geometry(opt);

                    List<GeometryInstance> insGeoObjList = new List<GeometryInstance>();
                    insGeoObjList.AddRange(element.OfType<GeometryInstance>());
                    List<CADBlockInfo> blocks = m_likedDwgHelper.GetCADBlockInfoFromImportInst(dwgImportInstance);

                    foreach(Reference refItem in selection.PickObjects(ObjectType.Element))
                    {
                        GeometryElement gemEle = doc.GetElement(refItem).get_Geometry(opt);
                        // Only the first GeometryInstance in the picked element's geometry is
                        // examined. An element with no block instance gives null and is skipped.
                        GeometryInstance geoblock = gemEle.FirstOrDefault(geoobj => geoobj is Autodesk.Revit.DB.GeometryInstance) as GeometryInstance;
                        if (geoblock == null)
                            continue;

                        // An instance whose graphics style id does not resolve to a GraphicsStyle
                        // is skipped.
                        GraphicsStyle graphicStyle = doc.GetElement(geoblock.GraphicsStyleId) as GraphicsStyle;

                        if (graphicStyle == null)
                            continue;
                        Category graphicCategory = graphicStyle.GraphicsStyleCategory;
                        // Block names are matched exactly against the helper's list, and only the
                        // first matching entry's layer is compared. A name listed on several
                        // layers therefore matches only that first layer.
                        var queryLineStyle = from CADBlockInfo info in blocks
                                             where info.m_BlockName == geoblock.Symbol.Name
                                             select info;

                        if (queryLineStyle.Count() == 0)
                            continue;
                        string strLayerName = queryLineStyle.First().m_LayerName;
                        if (graphicCategory.Name != strLayerName)
                            continue;

                        textBox_BlockName.Text = geoblock.Symbol.Name;
                        // The layer name goes into textBox_ProGress. The generate button later
                        // reads that box both as the level name and as the layer list.
                        textBox_ProGress.Text = strLayerName;

                        // break leaves only the foreach; the continue after it restarts the outer
                        // loop with a new import pick.
                        break;
                    }
                    continue;
                }
                catch(Exception ex)
                {
                    break;
                }
            }            
            
        }

        /// <summary>
        /// The form is hidden so the Revit view can take the picks. It is shown again after
        /// DoSelectBlock returns, including when the user cancels.
        /// </summary>
        private void button_selectblock_Click(object sender, EventArgs e)
        {
            this.Hide();
            DoSelectBlock();
            this.Show();
        }

        /// <summary>
        /// The type combo's text is the dicType key, and the layer box's text serves as the level
        /// name. The fixed text checked below is replaced by the active view's level name.
        /// </summary>
        private void button_Replace_Click(object sender, EventArgs e)
        {
            string strFamilyName = comboBox_TypeName.Text;
            string strLevelName = textBox_ProGress.Text;
            FamilySymbol sym = null;
            List<InstanceParameter> instParaList = NeedModel.GetInstanceParameters(m_grid, "SourceGrid_TypeParaMap");
            Level lv, tlv;

            if (strLevelName == "当前楼层")
            {
                // The text is swapped for the active view's GenLevel name so that the name lookup
                // below can find it.
                strLevelName = m_doc.ActiveView.GenLevel.Name;
            }
            // The name match is exact and case-sensitive; with no match, lv stays null.
            lv = m_LevelList.FirstOrDefault(x => x.Name.Equals(strLevelName));
            // index is the position of that same first match, so tlv is always the same level as
            // lv, or null along with it.
            int index = m_LevelList.IndexOf(m_LevelList.FirstOrDefault(x => x.Name.Equals(strLevelName)));
            tlv = index >= 0 ? m_LevelList[index] : null;

            // Nothing is created when the type combo's text is not a key of dicType, for example
            // while no type is selected.
            if (dicType.TryGetValue(strFamilyName, out sym))
            {
                // A symbol must be active before instances of it can be placed.
                if (!sym.IsActive)
                    sym.Activate();
                // The 0 and the progress box are passed to the helper as they stand. With no block
                // picked yet, m_likedDwgHelper is null and the call is skipped.
                m_likedDwgHelper?.CreateInstnceByBlocks(new List<string> { textBox_ProGress.Text }, lv, tlv, new List<string> { textBox_BlockName.Text }, sym, instParaList, 0, textBox_ProGress);
            }
            // The selection is cleared whether or not anything was created.
            m_uidoc.Selection.SetElementIds(new List<ElementId>());
        }


        /// <summary>
        /// Setting the flag first keeps the Revit selection when the form is closed from this
        /// button.
        /// </summary>
        void button_Exit_Click(object sender, EventArgs e)
        {
            m_CloseByExecCommand = true;

            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds the fixed-size dialog, with the grid panel on the left and all options in one
        /// group box on the right. Load and FormClosed are wired here, and AcceptButton makes Enter
        /// press the generate button. The three combo handlers are also attached here, and the code
        /// detaches and reattaches them around list refills.
        /// </summary>
        void InitializeComponent()
{
    this.panel_SourceGrid = new System.Windows.Forms.Panel();
    this.button_Replace = new System.Windows.Forms.Button();
    this.button_selectblock = new System.Windows.Forms.Button();
    this.label3 = new System.Windows.Forms.Label();
    this.groupBox1 = new System.Windows.Forms.GroupBox();
    this.groupBox2 = new System.Windows.Forms.GroupBox();
    this.label1 = new System.Windows.Forms.Label();
    this.label4 = new System.Windows.Forms.Label();
    this.button_Exit = new System.Windows.Forms.Button();
    this.comboBox_TypeName = new System.Windows.Forms.ComboBox();
    this.comboBox_FamilyName = new System.Windows.Forms.ComboBox();
    this.textBox_BlockName = new System.Windows.Forms.TextBox();
    this.textBox_ProGress = new System.Windows.Forms.TextBox();
    this.label2 = new System.Windows.Forms.Label();
    this.groupBox3 = new System.Windows.Forms.GroupBox();
    this.radioButton_CenterToBase = new System.Windows.Forms.RadioButton();
    this.radioButton_BaseToBase = new System.Windows.Forms.RadioButton();
    this.radioButton_CenterToCenter = new System.Windows.Forms.RadioButton();
    this.comboBox_CatName = new System.Windows.Forms.ComboBox();
    this.label5 = new System.Windows.Forms.Label();
    this.groupBox2.SuspendLayout();
    this.SuspendLayout();
    // 
    // panel_SourceGrid
    // 
    this.panel_SourceGrid.AutoScroll = true;
    this.panel_SourceGrid.Location = new System.Drawing.Point(12, 28);
    this.panel_SourceGrid.Name = "panel_SourceGrid";
    this.panel_SourceGrid.Size = new System.Drawing.Size(294, 305);
    this.panel_SourceGrid.TabIndex = 0;
    // 
    // button_Replace
    // 
    this.button_Replace.Location = new System.Drawing.Point(202, 399);
    this.button_Replace.Name = "button_Replace";
    this.button_Replace.Size = new System.Drawing.Size(73, 25);
    this.button_Replace.TabIndex = 5;
    this.button_Replace.Text = "生成族";
    this.button_Replace.UseVisualStyleBackColor = true;
    this.button_Replace.Click += new System.EventHandler(this.button_Replace_Click);
    // 
    // button_selectblock
    // 
    this.button_selectblock.Location = new System.Drawing.Point(202, 339);
    this.button_selectblock.Name = "button_selectblock";
    this.button_selectblock.Size = new System.Drawing.Size(73, 38);
    this.button_selectblock.TabIndex = 10;
    this.button_selectblock.Text = "选择CAD样本块";
    this.button_selectblock.UseVisualStyleBackColor = true;
    this.button_selectblock.Click += new System.EventHandler(this.button_selectblock_Click);
    // 
    // label3
    // 
    this.label3.AutoSize = true;
    this.label3.Location = new System.Drawing.Point(18, 106);
    this.label3.Name = "label3";
    this.label3.Size = new System.Drawing.Size(71, 13);
    this.label3.TabIndex = 8;
    this.label3.Text = "CAD块样本:";
    // 
    // groupBox1
    // 
    this.groupBox1.Location = new System.Drawing.Point(312, 28);
    this.groupBox1.Name = "groupBox1";
    this.groupBox1.Size = new System.Drawing.Size(16, 206);
    this.groupBox1.TabIndex = 11;
    this.groupBox1.TabStop = false;
    this.groupBox1.Text = "groupBox1";
    // 
    // groupBox2
    // 
    this.groupBox2.Controls.Add(this.label1);
    this.groupBox2.Controls.Add(this.label4);
    this.groupBox2.Controls.Add(this.button_Exit);
    this.groupBox2.Controls.Add(this.comboBox_TypeName);
    this.groupBox2.Controls.Add(this.comboBox_FamilyName);
    this.groupBox2.Controls.Add(this.textBox_BlockName);
    this.groupBox2.Controls.Add(this.textBox_ProGress);
    this.groupBox2.Controls.Add(this.button_selectblock);
    this.groupBox2.Controls.Add(this.label3);
    this.groupBox2.Controls.Add(this.groupBox1);
    this.groupBox2.Controls.Add(this.button_Replace);
    this.groupBox2.Controls.Add(this.label2);
    this.groupBox2.Controls.Add(this.groupBox3);
    this.groupBox2.Controls.Add(this.comboBox_CatName);
    this.groupBox2.Controls.Add(this.label5);
    this.groupBox2.Location = new System.Drawing.Point(317, 1);
    this.groupBox2.Name = "groupBox2";
    this.groupBox2.Size = new System.Drawing.Size(500, 436);
    this.groupBox2.TabIndex = 12;
    this.groupBox2.TabStop = false;
    this.groupBox2.Text = "参数选项";
    // 
    // label1
    // 
    this.label1.AutoSize = true;
    this.label1.Location = new System.Drawing.Point(18, 80);
    this.label1.Name = "label1";
    this.label1.Size = new System.Drawing.Size(59, 13);
    this.label1.TabIndex = 38;
    this.label1.Text = "模型图族:";
    // 
    // label4
    // 
    this.label4.AutoSize = true;
    this.label4.Location = new System.Drawing.Point(18, 53);
    this.label4.Name = "label4";
    this.label4.Size = new System.Drawing.Size(59, 13);
    this.label4.TabIndex = 12;
    this.label4.Text = "模型图类:";
    // 
    // button_Exit
    // 
    this.button_Exit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
    this.button_Exit.Location = new System.Drawing.Point(392, 399);
    this.button_Exit.Name = "button_Exit";
    this.button_Exit.Size = new System.Drawing.Size(73, 25);
    this.button_Exit.TabIndex = 6;
    this.button_Exit.Text = "退出";
    this.button_Exit.UseVisualStyleBackColor = true;
    this.button_Exit.Click += new System.EventHandler(this.button_Exit_Click);
    // 
    // comboBox_TypeName
    // 
    this.comboBox_TypeName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
    this.comboBox_TypeName.FormattingEnabled = true;
    this.comboBox_TypeName.Location = new System.Drawing.Point(84, 102);
    this.comboBox_TypeName.Name = "comboBox_TypeName";
    this.comboBox_TypeName.Size = new System.Drawing.Size(195, 21);
    this.comboBox_TypeName.TabIndex = 2;
    this.comboBox_TypeName.SelectedIndexChanged += new System.EventHandler(this.comboBox_TypeName_SelectedIndexChanged);
    // 
    // comboBox_FamilyName
    // 
    this.comboBox_FamilyName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
    this.comboBox_FamilyName.FormattingEnabled = true;
    this.comboBox_FamilyName.Location = new System.Drawing.Point(84, 76);
    this.comboBox_FamilyName.Name = "comboBox_FamilyName";
    this.comboBox_FamilyName.Size = new System.Drawing.Size(195, 21);
    this.comboBox_FamilyName.TabIndex = 6;
    this.comboBox_FamilyName.SelectedIndexChanged += new System.EventHandler(this.comboBox_FamilyName_SelectedIndexChanged);
    // 
    // textBox_BlockName
    // 
    this.textBox_BlockName.Location = new System.Drawing.Point(84, 343);
    this.textBox_BlockName.Name = "textBox_BlockName";
    this.textBox_BlockName.ReadOnly = true;
    this.textBox_BlockName.Size = new System.Drawing.Size(108, 20);
    this.textBox_BlockName.TabIndex = 0;
    this.textBox_BlockName.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
    // 
    // textBox_ProGress
    // 
    this.textBox_ProGress.Location = new System.Drawing.Point(84, 369);
    this.textBox_ProGress.Name = "textBox_ProGress";
    this.textBox_ProGress.ReadOnly = true;
    this.textBox_ProGress.Size = new System.Drawing.Size(108, 20);
    this.textBox_ProGress.TabIndex = 1;
    this.textBox_ProGress.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
    // 
    // label2
    // 
    this.label2.AutoSize = true;
    this.label2.Location = new System.Drawing.Point(18, 343);
    this.label2.Name = "label2";
    this.label2.Size = new System.Drawing.Size(59, 13);
    this.label2.TabIndex = 39;
    this.label2.Text = "CAD 块名:";
    // 
    // groupBox3
    // 
    this.groupBox3.Controls.Add(this.radioButton_CenterToBase);
    this.groupBox3.Controls.Add(this.radioButton_BaseToBase);
    this.groupBox3.Controls.Add(this.radioButton_CenterToCenter);
    this.groupBox3.Location = new System.Drawing.Point(64, 204);
    this.groupBox3.Name = "groupBox3";
    this.groupBox3.Size = new System.Drawing.Size(263, 118);
    this.groupBox3.TabIndex = 12;
    this.groupBox3.TabStop = false;
    this.groupBox3.Text = "放置";
    // 
    // radioButton_CenterToBase
    // 
    this.radioButton_CenterToBase.AutoSize = true;
    this.radioButton_CenterToBase.Location = new System.Drawing.Point(6, 57);
    this.radioButton_CenterToBase.Name = "radioButton_CenterToBase";
    this.radioButton_CenterToBase.Size = new System.Drawing.Size(85, 17);
    this.radioButton_CenterToBase.TabIndex = 18;
    this.radioButton_CenterToBase.Text = "按中心线放置";
    this.radioButton_CenterToBase.UseVisualStyleBackColor = true;
    // 
    // radioButton_BaseToBase
    // 
    this.radioButton_BaseToBase.AutoSize = true;
    this.radioButton_BaseToBase.Checked = true;
    this.radioButton_BaseToBase.Location = new System.Drawing.Point(6, 32);
    this.radioButton_BaseToBase.Name = "radioButton_BaseToBase";
    this.radioButton_BaseToBase.Size = new System.Drawing.Size(121, 17);
    this.radioButton_BaseToBase.TabIndex = 16;
    this.radioButton_BaseToBase.TabStop = true;
    this.radioButton_BaseToBase.Text = "按底部中心点放置";
    this.radioButton_BaseToBase.UseVisualStyleBackColor = true;
    // 
    // radioButton_CenterToCenter
    // 
    this.radioButton_CenterToCenter.AutoSize = true;
    this.radioButton_CenterToCenter.Location = new System.Drawing.Point(6, 82);
    this.radioButton_CenterToCenter.Name = "radioButton_CenterToCenter";
    this.radioButton_CenterToCenter.Size = new System.Drawing.Size(87, 17);
    this.radioButton_CenterToCenter.TabIndex = 17;
    this.radioButton_CenterToCenter.Text = "按底部中心线";
    this.radioButton_CenterToCenter.UseVisualStyleBackColor = true;
    // 
    // comboBox_CatName
    // 
    this.comboBox_CatName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
    this.comboBox_CatName.FormattingEnabled = true;
    this.comboBox_CatName.Location = new System.Drawing.Point(84, 49);
    this.comboBox_CatName.Name = "comboBox_CatName";
    this.comboBox_CatName.Size = new System.Drawing.Size(195, 21);
    this.comboBox_CatName.TabIndex = 9;
    this.comboBox_CatName.SelectedIndexChanged += new System.EventHandler(this.comboBox_CatName_SelectedIndexChanged);
    // 
    // label5
    // 
    this.label5.AutoSize = true;
    this.label5.Location = new System.Drawing.Point(18, 372);
    this.label5.Name = "label5";
    this.label5.Size = new System.Drawing.Size(59, 13);
    this.label5.TabIndex = 40;
    this.label5.Text = "所在楼层:";
    // 
    // FormBlockGenFamily
    // 
    this.AcceptButton = this.button_Replace;
    this.AutoScroll = true;
    this.ClientSize = new System.Drawing.Size(819, 434);
    this.Controls.Add(this.groupBox2);
    this.Controls.Add(this.panel_SourceGrid);
    this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
    this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
    this.MaximizeBox = false;
    this.MinimizeBox = false;
    this.Name = "FormBlockGenFamily";
    this.Load += new System.EventHandler(this.FormFamilyReplaceBlock_Load);
    this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormBlockGenFamily_FormClosed);
    this.groupBox2.ResumeLayout(false);
    this.groupBox2.PerformLayout();
    this.ResumeLayout(false);
}
    }

}
