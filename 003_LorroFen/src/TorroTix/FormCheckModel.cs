/*
 * Collects the options for a model check in a modeless Revit form. The caller must set ActiveDoc,
 * UIDoc and ModalLessEventWrap before Show, because the Load handler reads the document to fill a
 * three-column grid, the level combos and the column and beam parameter lists. OK parses the level
 * offset text and scans the model for family instances whose names start with known annotation
 * prefixes. It then checks that grid rows 1 to 5 hold values before it sets an OK result. Closing
 * the form any other way writes IsOkClick = false and the layer list into the shared wrap.
 * SelectLayer fills m_HideLayers from a picked import instance, which UnHideLayers later makes
 * visible again. The static Core.autoGetCol flag decides whether the column-height checkbox is
 * enabled, and several handlers read or set it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SourceGrid;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using ARDB = Autodesk.Revit.DB;
using BRABETRA;
using Document = Autodesk.Revit.DB.Document;
using System.Linq;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Structure.StructuralSections;
using Autodesk.Revit.ApplicationServices;
using TorroTix;



namespace TorroTix

{
    /// <summary>
    /// 模型检查的界面
    /// </summary>
    public partial class FormCheckModel : GLSBaseForm
    {
        /// <summary>
        /// Created and docked in the Load handler rather than the designer, so it is null until the
        /// form has loaded.
        /// </summary>
        private SourceGrid.Grid m_grid;
        /// <summary>
        /// Write-only: the only way in is this setter, and Load and the OK handler query the
        /// document through m_doc, so it must be set before the form is shown.
        /// </summary>
        public Document ActiveDoc
        {
            set
            {
                m_doc = value;
            }
        }
        Document m_doc;
        public Autodesk.Revit.UI.UIDocument UIDoc { get; set; }
        ModalLessEventWrap m_modelLessEvent;
        public ModalLessEventWrap ModalLessEventWrap {
            set
            {
                m_modelLessEvent = value;
            }
        }
        /// <summary>
        /// Starts at -1 and becomes 0 after the first OK click that gets past validation. Any later
        /// OK click then sets the result again and returns early.
        /// </summary>
        int m_buttonClickIndex = -1;
        /// <summary>
        /// Holds the form's height from the first load only, because later loads see a non-zero
        /// value and keep it.
        /// </summary>
        int m_FromHeight;
        /// <summary>
        /// Layer names read from the picked drawing in SelectLayer. The same list is made visible
        /// again in UnHideLayers and is passed to the wrap when the form closes without OK.
        /// </summary>
        List<string> m_HideLayers;
        ImportInstance m_dwgInst;
        public ImportInstance DwgInstance { get { return m_dwgInst; } }
        public List<string> HideLayers { get { return m_HideLayers; } }

        #region 模型参数
        /// <summary>
        /// Gives a new list of 12 entries on each read, in a fixed order: index 4 is the column
        /// parameter combo text, index 6 is the beam parameter combo text, and every other index is
        /// a checkbox or radio state. Adding or reordering entries changes what each index means to
        /// whoever reads the list.
        /// </summary>
        public object ModelParas
        {
            get
            {
                List<object> paraList = new List<object>
                {
                   radioButton_ColLebalName.Checked == true ? true:false,

                   radioButton_BeamLabelName.Checked == true ? true:false,

                   checkBox_ColHeight.Checked == true ? true:false,

                   checkBox_ColFace.Checked == true ? true:false,

                   comboBox_ColLabelPara.Text ,

                   checkBox_ColLabel.Checked == true ? true:false,

                   comboBox_BeamLabelPara.Text,

                   checkBox_BeamFace.Checked == true ? true:false,

                   checkBox_BeamLabel.Checked == true ? true:false,

                   checkBox_WallHeight.Checked == true ? true:false,

                    checkBox_WallWidth.Checked == true ? true:false,

                    checkBox_BeamOffset.Checked == true ? true:false,

                };
                return paraList;
            }
        }
        #endregion
        #region 模型检查
        /// <summary>
        /// Gives a new plain object on every read.
        /// </summary>
        public object CheckOption
        {
            get
            {
                object o = new object();
                return o;

            }
        }

        #endregion

        #region 窗体构造函数
        public FormCheckModel()
        {
            m_doc = null;
            InitializeComponent();
        }

        #endregion
        #region 图层选择

        /// <summary>
        /// Asks the user to pick an element. If it is an import instance, its layer names are read
        /// and a layer-selection dialog is shown. If the user cancels the pick, Revit throws
        /// OperationCanceledException, which is caught here.
        /// </summary>
        public void SelectLayer(Autodesk.Revit.UI.UIApplication uiapp)
        {
            Autodesk.Revit.UI.Selection.Selection sel = uiapp.ActiveUIDocument.Selection;
            Document doc = uiapp.ActiveUIDocument.Document;
            bool genSelInstance = true;
            try
            {

                Reference ResutRef = sel.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, "请点选图纸!");
                // m_doc is replaced with the active UI document's document, so later queries run
                // against whatever document was active when the pick was made.
                m_doc = doc;
                // The as-cast gives null when the picked element is not an ImportInstance, which
                // leads to the message and return below.
                m_dwgInst = m_doc.GetElement(ResutRef) as ImportInstance;
                if (DwgInstance == null)
                {
                    ShowMessageBox("每层模型必须位于一张平面视图上，在所操作平面视图中未找到图纸!");
                    return;
                }
                else
                {
                    LinkedDwgHelper linkHelper = new LinkedDwgHelper(m_doc, DwgInstance);
                    m_HideLayers = linkHelper.GetAlllayers();


                    // The genSelInstance flag and the full layer list go to the scene dialog. The
                    // dialog's result is stored but not tested here.
                    DialogResult resLayer = DwgHelper.SelectLayerByScene(StaticTexts.SelectLayerSetForGenerateAll, m_HideLayers, genSelInstance);
                    TopMost = false;
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException ex)
            {
                // On cancel the form goes back to topmost. After a completed pick it is left
                // non-topmost.
                TopMost = true;

                return;
            }
        }
        #endregion

        #region 文本框的值更新
        private void SetTextBoxValue(TextBox textbox, string strvalue)
        {

            textbox.Text = strvalue;

        }
        #endregion

        #region 窗口加载事件
        private void FormStru_Load(object sender, EventArgs e)
        {

            // The height is recorded only the first time, so reopening or reloading keeps the
            // original value.
            if (m_FromHeight == 0)
            {
                m_FromHeight = this.Height;
            }

            if (textBox_downLevelValue.Text.Length == 0)
            {
                textBox_downLevelValue.Text = "0";
            }

            // The column-height checkbox starts disabled and is enabled only while Core.autoGetCol
            // is false. The GenCol handler uses the same rule.
            checkBox_ColHeight.Enabled = false;
            if (!Core.autoGetCol)
            {
                checkBox_ColHeight.Enabled = true;
            }


            string strPath = m_doc.PathName;
            // Takes the text after the last backslash as the file name, so "C:\a\b.rvt" becomes
            // "b.rvt". If there is no backslash, LastIndexOf gives -1 and the whole path is used,
            // which is an empty name when PathName is empty.
            int nEndIndex = strPath.LastIndexOf("\\");
            string strFileName = strPath.Substring(nEndIndex + 1, strPath.Length - nEndIndex - 1);
            Text = Text + ":" + strFileName;

            // Centres the form on the primary screen's working area, which excludes the taskbar.
            Left = (Screen.PrimaryScreen.WorkingArea.Width - Width) / 2;
            Top = (Screen.PrimaryScreen.WorkingArea.Height - Height) / 2;
            this.m_grid = new SourceGrid.Grid();
            this.panel_SourceGrid.Controls.Add(this.m_grid);

            // These bounds are replaced at once by Dock = Fill, which sizes the grid to
            // panel_SourceGrid.
            this.m_grid.Bounds = new System.Drawing.Rectangle(10, 10, 328, 500);
            this.m_grid.EnableSort = true;
            this.m_grid.TabIndex = 8;
            m_grid.Dock = System.Windows.Forms.DockStyle.Fill;

            this.m_grid.SelectionMode = GridSelectionMode.Cell;
            this.m_grid.ColumnsCount = 3; // количество столбцов
            this.m_grid.FixedRows = 1; // одна строка в заголовке
            InitGrid();   // инициализируем таблицу исходными значениями

            // The combos are filled after InitGrid. Every query below needs m_doc to have been
            // set.
            GetLevel();
            GetColumnPara();
            GetBeamPara();
            GetWall();
            // Areas painted in the form's own back colour become transparent.
            TransparencyKey = this.BackColor;

        }
        #endregion
        #region 初始化参数列表
        /// <summary>
        /// Builds 12 rows. Row 0 is the header. Rows 1 to 5 are component rows with a display text,
        /// a Tag of "1000" and a parameter-name cell. Rows 6 to 10 show "0.3m" with Tag "0.3", and
        /// row 11 shows "80mm" with Tag "80". The Tag keeps the bare number apart from the text
        /// shown with its unit.
        /// </summary>
        private void InitGrid()
        {

            m_grid.ColumnsCount = 3;
            m_grid.RowsCount = 12;
            m_grid.FixedRows = 1;
            m_grid.Columns[0].Width = 80;
            m_grid.Columns[1].Width = 160;
            m_grid.Columns[2].Width = 60;
            m_grid[0, 0] = new SourceGrid.Cells.Cell(StaticTexts.Components);

            m_grid[1, 0] = new SourceGrid.Cells.Cell(StaticTexts.Column);
            m_grid[1, 1] = new SourceGrid.Cells.Cell(StaticTexts.MaxNumber1000, typeof(string));
            m_grid[1, 1].Tag = "1000";
            m_grid[1, 2] = new SourceGrid.Cells.Cell(StaticTexts.ParameterName, typeof(string));
            m_grid[1, 2].Tag = StaticTexts.ParameterName;

            m_grid[2, 0] = new SourceGrid.Cells.Cell(StaticTexts.Beam);
            m_grid[2, 1] = new SourceGrid.Cells.Cell(StaticTexts.MaxNumber1000, typeof(string));
            m_grid[2, 1].Tag = "1000";
            m_grid[2, 2] = new SourceGrid.Cells.Cell(StaticTexts.ParameterName, typeof(string));
            m_grid[2, 2].Tag = StaticTexts.ParameterName;

            m_grid[3, 0] = new SourceGrid.Cells.Cell(StaticTexts.DrawnTag);
            m_grid[3, 1] = new SourceGrid.Cells.Cell(StaticTexts.MaxNumber1000, typeof(string));
            m_grid[3, 1].Tag = "1000";
            m_grid[3, 2] = new SourceGrid.Cells.Cell(StaticTexts.ParameterName, typeof(string));
            m_grid[3, 2].Tag = StaticTexts.ParameterName;

            m_grid[4, 0] = new SourceGrid.Cells.Cell(StaticTexts.OnSiteTag);
            m_grid[4, 1] = new SourceGrid.Cells.Cell(StaticTexts.MaxNumber1000, typeof(string));
            m_grid[4, 1].Tag = "1000";
            m_grid[4, 2] = new SourceGrid.Cells.Cell(StaticTexts.ParameterName, typeof(string));
            m_grid[4, 2].Tag = StaticTexts.ParameterName;

            m_grid[5, 0] = new SourceGrid.Cells.Cell(StaticTexts.Wall);
            m_grid[5, 1] = new SourceGrid.Cells.Cell(StaticTexts.MaxNumber1000, typeof(string));
            m_grid[5, 1].Tag = "1000";
            m_grid[5, 2] = new SourceGrid.Cells.Cell(StaticTexts.ParameterName, typeof(string));
            m_grid[5, 2].Tag = StaticTexts.ParameterName;

            m_grid[6, 0] = new SourceGrid.Cells.Cell(StaticTexts.MaxColumn);
            m_grid[6, 1] = new SourceGrid.Cells.Cell("0.3m", typeof(string));
            m_grid[6, 1].Tag = "0.3";
            m_grid[6, 2] = new SourceGrid.Cells.Cell(StaticTexts.Word);

            m_grid[7, 0] = new SourceGrid.Cells.Cell(StaticTexts.MaxBeam);
            m_grid[7, 1] = new SourceGrid.Cells.Cell("0.3m", typeof(string));
            m_grid[7, 1].Tag = "0.3";
            m_grid[7, 2] = new SourceGrid.Cells.Cell(StaticTexts.Word);

            m_grid[8, 0] = new SourceGrid.Cells.Cell(StaticTexts.MaxBeamTag);
            m_grid[8, 1] = new SourceGrid.Cells.Cell("0.3m", typeof(string));
            m_grid[8, 1].Tag = "0.3";
            m_grid[8, 2] = new SourceGrid.Cells.Cell(StaticTexts.Word);

            m_grid[9, 0] = new SourceGrid.Cells.Cell(StaticTexts.MaxOnSiteTag);
            m_grid[9, 1] = new SourceGrid.Cells.Cell("0.3m", typeof(string));
            m_grid[9, 1].Tag = "0.3";
            m_grid[9, 2] = new SourceGrid.Cells.Cell(StaticTexts.Word);

            m_grid[10, 0] = new SourceGrid.Cells.Cell(StaticTexts.MaxWallSize);
            m_grid[10, 1] = new SourceGrid.Cells.Cell("0.3m", typeof(string));
            m_grid[10, 1].Tag = "0.3";
            m_grid[10, 2] = new SourceGrid.Cells.Cell(StaticTexts.Word);

            m_grid[11, 0] = new SourceGrid.Cells.Cell(StaticTexts.SpanXBL);
            m_grid[11, 1] = new SourceGrid.Cells.Cell("80mm", typeof(string));
            m_grid[11, 1].Tag = "80";
            m_grid[11, 2] = new SourceGrid.Cells.Cell("mm");
        }
        #endregion
        #region 获取参照受检模型图层

        private void GetLevel()
        {
            FilteredElementCollector collector = new FilteredElementCollector(m_doc);
            // Level names are sorted by elevation from lowest to highest, so index 0 is the lowest
            // level.
            List<string> levelName = collector.OfClass(typeof(Level)).Cast<Level>()
                .OrderBy(a => a.Elevation)
                .Select(ele => ele.Name)
                .ToList();
            comboBox_DownLevel.Items.Clear();
            comboBox_UpLevel.Items.Clear();


            comboBox_DownLevel.Items.AddRange(levelName.ToArray());
            comboBox_UpLevel.Items.AddRange(levelName.ToArray());


            comboBox_DownLevel.SelectedIndex = 0;
            // The upper combo starts on the second-highest level: with 4 levels it selects index
            // 2.
            comboBox_UpLevel.SelectedIndex = levelName.Count - 2;
        }
        /// <summary>
        /// 获取柱参数
        /// </summary>
        private void GetColumnPara()
        {
            FilteredElementCollector instCollector = new FilteredElementCollector(m_doc);
            // Takes the first element the collector returns in the structural column category and
            // lists all of its parameter names.
            ARDB.Element ele = instCollector.OfCategory(BuiltInCategory.OST_StructuralColumns).FirstOrDefault();
            List<string> paraName = new List<string>();
            if (ele != null)
            {
                foreach (Parameter para in ele.Parameters)
                {
                    paraName.Add(para.Definition.Name);
                }
                // The combo is cleared and refilled only when such an element exists. Otherwise it
                // keeps whatever items it already had.
                comboBox_ColLabelPara.Items.Clear();
                comboBox_ColLabelPara.Items.AddRange(paraName.ToArray());
            }
        }

        private void GetBeamPara()
        {
            FilteredElementCollector instCollector = new FilteredElementCollector(m_doc);
            // Same approach as GetColumnPara, but for the structural framing category, and the
            // result goes to the beam parameter combo.
            ARDB.Element ele = instCollector.OfCategory(BuiltInCategory.OST_StructuralFraming).FirstOrDefault();
            List<string> paraName = new List<string>();
            if (ele != null)
            {
                foreach (Parameter para in ele.Parameters)
                {
                    paraName.Add(para.Definition.Name);
                }
                comboBox_BeamLabelPara.Items.Clear();
                comboBox_BeamLabelPara.Items.AddRange(paraName.ToArray());
            }
        }

        private void GetWall()
        {
            FilteredElementCollector instCollector = new FilteredElementCollector(m_doc);
            // Gathers every element in the walls category into a list.
            IList<ARDB.Element> walls = instCollector.OfCategory(BuiltInCategory.OST_Walls).ToElements();

        }

        #endregion
        #region 窗口关闭事件
        /// <summary>
        /// 窗口关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormStru_FormClosed(object sender, FormClosedEventArgs e)
        {
            // A form closed with an OK result leaves the wrap untouched.
            if (this.DialogResult == DialogResult.OK)
                return;

            if (m_modelLessEvent != null)
            {
                // Only a wrap set through ModalLessEventWrap is written. The layer list passed
                // here is null if SelectLayer never reached its layer read.
                m_modelLessEvent.IsOkClick.Value = false;
                m_modelLessEvent.HideCadLayers.Value = HideLayers;
            }
        }
        #endregion
        #region 导入图层选择
        private void button_ClearLayer_Click(object sender, EventArgs e)
        {
            // Clears all seven layer text boxes at once.
            textBox_GridLayer.Text = "";
            textBox_ColumnLayer.Text = "";
            textBox_ColTagLayer.Text = "";
            textBox_BeamLayer.Text = "";
            textBox_BeamLineLayer.Text = "";
            textBox_OnsiteBeamTagLayer.Text = "";
            textBox_WallLayer.Text = "";
        }
        #endregion

        #region 自动生成墙体层高
        private void checkBox_GenWall_CheckedChanged(object sender, EventArgs e)
        {
            // Any change to the checkbox, checked or not, puts "0" back into the lower level
            // offset box.
            SetTextBoxValue(textBox_downLevelValue, "0");
        }
        #endregion
        #region  自动获取柱子参数
        /// <summary>
        /// 自动获取柱子参数
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void checkBox_GenCol_CheckedChanged(object sender, EventArgs e)
        {
            checkBox_ColHeight.Enabled = false;
            // Core.autoGetCol is a static flag, and the column layer buttons below set it to
            // false. Once it is false, toggling this checkbox clears both column layer boxes and
            // enables the height checkbox again.
            if (!Core.autoGetCol)
            {
                SetTextBoxValue(textBox_ColumnLayer, "");
                SetTextBoxValue(textBox_ColTagLayer, "");
                checkBox_ColHeight.Enabled = true;
            }
        }
        #endregion
        #region 自动生成梁
        private void checkBox_GenBream_CheckedChanged(object sender, EventArgs e)
        {
            // Any toggle clears all three beam layer boxes.
            SetTextBoxValue(textBox_BeamLayer, "");
            SetTextBoxValue(textBox_BeamLineLayer, "");
            SetTextBoxValue(textBox_OnsiteBeamTagLayer, "");

        }
        #endregion
        #region 获取模型字典参数
        /// <summary>
        /// 跳转获取模型构建参数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_Parameter_Click(object sender, EventArgs e)
        {

        }
        #endregion
        #region 标高或者偏移量导入
        private void button_GridLayer_Click(object sender, EventArgs e)
        {

        }


        #endregion
        #region 柱子相关
        private void button_ColumnLayer_Click(object sender, EventArgs e)
        {
            // Turning off the shared auto flag here also changes what Load and the GenCol handler
            // do the next time they run.
            Core.autoGetCol = false;
            checkBox_ColHeight.Enabled = true;
        }

        private void button_ColumnTagLayer_Click(object sender, EventArgs e)
        {
            Core.autoGetCol = false;
            checkBox_ColHeight.Enabled = true;

        }
        #endregion
        #region 梁相关
        private void button__BeamLayer_Click(object sender, EventArgs e)
        {
        }
        private void button_BeamTagLayer_Click(object sender, EventArgs e)
        {
        }

        private void button__BeamSiteTagLayer_Click(object sender, EventArgs e)
        {

        }
        #endregion
        #region 增加标高

        private void button_Add_Click(object sender, EventArgs e)
        {
        }
        #endregion
        #region 墙体相关

        private void button_WallLayer_Click(object sender, EventArgs e)
        {
        }
        #endregion
        #region 修改参数

        private void button_MaxColumn_Click(object sender, EventArgs e)
        {
        }

        private void button_MaxBeam_Click(object sender, EventArgs e)
        {
        }

        private void button_MaxBeamTag_Click(object sender, EventArgs e)
        {
        }

        private void button_MaxWall_Click(object sender, EventArgs e)
        {
        }
        #endregion

        #region 确认
        private void button_OK_Click(object sender, EventArgs e)
        {
            double upLevelTO = 0;
            double downLevelTO = 0;
            double BaseOffset = 0;
            bool bulid = true;
            Level downLevel = new FilteredElementCollector(m_doc)
                    .OfClass(typeof(Level))
                    .Cast<Level>()
                    .FirstOrDefault(l => l.Name == comboBox_DownLevel.Text);
            Level upLevel = new FilteredElementCollector(m_doc)
                    .OfClass(typeof(Level))
                    .Cast<Level>()
                    .FirstOrDefault(l => l.Name == comboBox_UpLevel.Text);

            // bulid is set to true just above, so this parse block always runs.
            if (bulid)
            {
                // The upper offset must parse, or the result is set to None and the click ends.
                // The lower offset is read only when the upper one parses, and if it fails to
                // parse it stays 0.
                if (Double.TryParse(textBox_upLevelValue.Text, out double i))
                {
                    // Both offsets are divided by 1000, so an entry of 3000 becomes 3.
                    upLevelTO = double.Parse(textBox_upLevelValue.Text) / 1000;
                    if (Double.TryParse(textBox_downLevelValue.Text, out double j))
                    {
                        downLevelTO = double.Parse(textBox_downLevelValue.Text) / 1000;
                    }
                }
                else
                {
                    SetResult(DialogResult.None);
                    return;
                }
            }
            License license = new License("");
            // Both licence branches run the same scan. They differ only in the message shown when
            // earlier generated annotations are found.
            if (license.CheckAllFunction(License.AllFunction.Item7))
            {
                if (license.CheckFunction(License.Function.UpdateChecker))
                {
                    FilteredElementCollector collector = new FilteredElementCollector(m_doc);
                    // One collector is reused for each prefix. The Concat calls are deferred, so
                    // no name test runs until ToList below.
                    var lst = collector.OfClass(typeof(FamilyInstance)).ToElements().Where(a => a.Name.StartsWith("GLS_柱标注"));
                    lst = lst.Concat(collector.OfClass(typeof(FamilyInstance)).ToElements().Where(a => a.Name.StartsWith("GLS_梁标注")));
                    lst = lst.Concat(collector.OfClass(typeof(FamilyInstance)).ToElements().Where(a => a.Name.StartsWith("GLS_梁平法")));
                    lst = lst.Concat(collector.OfClass(typeof(FamilyInstance)).ToElements().Where(a => a.Name.StartsWith("GLS_梁偏移")));
                    lst = lst.Concat(collector.OfClass(typeof(FamilyInstance)).ToElements().Where(a => a.Name.StartsWith("GLS_平面尺寸")));
                    lst = lst.Concat(collector.OfClass(typeof(FamilyInstance)).ToElements().Where(a => a.Name.StartsWith("GLS_墙标注")));
                    lst = lst.Concat(collector.OfClass(typeof(FamilyInstance)).ToElements().Where(a => a.Name.StartsWith("构件信息")));

                    // AnnotationSymbol derives from FamilyInstance, so the extra type test limits
                    // these three prefixes to annotation symbols.
                    lst = lst.Concat(collector.OfClass(typeof(FamilyInstance)).ToElements().Where(a => a is AnnotationSymbol && a.Name.StartsWith("GLS_梁跨轴线间距")));
                    lst = lst.Concat(collector.OfClass(typeof(FamilyInstance)).ToElements().Where(a => a is AnnotationSymbol && a.Name.StartsWith("GLS_梁截面信息")));
                    lst = lst.Concat(collector.OfClass(typeof(FamilyInstance)).ToElements().Where(a => a is AnnotationSymbol && a.Name.StartsWith("GLS_梁顶面标高")));
                    // The click stops only when more than one matching instance is found, so a
                    // single match lets it go on.
                    if (lst.ToList().Count > 1)
                    {
                        MessageBox.Show("当前模型已自动生成过结构信息，如需准确结构信息请删除再操作");
                        return;
                    }
                }
                else
                {
                    FilteredElementCollector collector = new FilteredElementCollector(m_doc);
                    var lst = collector.OfClass(typeof(FamilyInstance)).ToElements().Where(a => a.Name.StartsWith("GLS_柱标注"));
                    lst = lst.Concat(collector.OfClass(typeof(FamilyInstance)).ToElements().Where(a => a.Name.StartsWith("GLS_梁标注")));
                    lst = lst.Concat(collector.OfClass(typeof(FamilyInstance)).ToElements().Where(a => a.Name.StartsWith("GLS_梁平法")));
                    lst = lst.Concat(collector.OfClass(typeof(FamilyInstance)).ToElements().Where(a => a.Name.StartsWith("GLS_梁偏移")));
                    lst = lst.Concat(collector.OfClass(typeof(FamilyInstance)).ToElements().Where(a => a.Name.StartsWith("GLS_平面尺寸")));
                    lst = lst.Concat(collector.OfClass(typeof(FamilyInstance)).ToElements().Where(a => a.Name.StartsWith("GLS_墙标注")));
                    lst = lst.Concat(collector.OfClass(typeof(FamilyInstance)).ToElements().Where(a => a.Name.StartsWith("构件信息")));

                    lst = lst.Concat(collector.OfClass(typeof(FamilyInstance)).ToElements().Where(a => a is AnnotationSymbol && a.Name.StartsWith("GLS_梁跨轴线间距")));
                    lst = lst.Concat(collector.OfClass(typeof(FamilyInstance)).ToElements().Where(a => a is AnnotationSymbol && a.Name.StartsWith("GLS_梁截面信息")));
                    lst = lst.Concat(collector.OfClass(typeof(FamilyInstance)).ToElements().Where(a => a is AnnotationSymbol && a.Name.StartsWith("GLS_梁顶面标高")));
                    if (lst.ToList().Count > 1)
                    {
                        MessageBox.Show("当前模型已自动生成过结构信息，如需更新构件信息，请联系管理员进行续期后操作即可");
                        return;
                    }
                }
            }

            // Rows 1 to 5 are the component rows set up in InitGrid. A null Value in any of their
            // three columns ends the click without a result or a message.
            for (int i = 1; i < 6; i++)
            {
                for (int j = 0; j < m_grid.ColumnsCount; j++)
                {
                    object targetData = m_grid[i, j].Value;
                    if (targetData == null)
                    {
                        return;
                    }
                }
            }
            try
            {

                SetResult(DialogResult.OK);
                // The result is set before this test, so a repeated OK still sets OK and then
                // returns here.
                if (m_buttonClickIndex != -1)
                {
                    return;
                }
                m_buttonClickIndex = 0;
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException ex)
            {
                // A cancelled Revit operation inside the try gives a Cancel result and marks the
                // click as handled.
                SetResult(DialogResult.Cancel);
                m_buttonClickIndex = 0;
                return;
            }
        }
        #endregion

        #region Cancel
        private void button_Cancel_Click(object sender, EventArgs e)
        {
            SetResult(DialogResult.Cancel);
        }
        #endregion
        #region 删除列表
        private void button_del_Click(object sender, EventArgs e)
        {
            // Indexes of the rows that hold selected cells.
            int[] ss = m_grid.Selection.GetSelectionRegion().GetRowsIndex();
            try
            {
                // A row is removed only when exactly one row is selected and its index is above 2,
                // so the header, column and beam rows (0 to 2) cannot be deleted.
                if (ss.Length == 1 && ss[0] > 2)
                {
                    m_grid.Rows.Remove(ss[0]);
                }
            }
            catch (Exception ex)
            {
                // A failed removal is reported in a message box and not passed on.
                ShowMessageBox(ex.Message);

            }
        }



        #endregion
        #region 自动生成标高
        private void label5_Click(object sender, EventArgs e)
        {
        }
        #endregion
        #region 控制参数启用禁用

        private void checkBox_ColLabel_CheckedChanged(object sender, EventArgs e)
        {
            // The two column label radio buttons can be used only while the column label checkbox
            // is ticked.
            radioButton_ColLebalName.Enabled = checkBox_ColLabel.Checked == true ? true : false;
            radioButton_ColLebalPara.Enabled = checkBox_ColLabel.Checked == true ? true : false;
        }



        private void checkBox_BeamLabel_CheckedChanged(object sender, EventArgs e)
        {
            // Same rule as for columns, applied to the beam label checkbox and its radio buttons.
            radioButton_BeamLabelName.Enabled = checkBox_BeamLabel.Checked == true ? true : false;
            radioButton_BeamLabelPara.Enabled = checkBox_BeamLabel.Checked == true ? true : false;
        }

        private void radioButton_ColLebalPara_CheckedChanged(object sender, EventArgs e)
        {
            // The column parameter combo is usable only while the by-parameter radio button is
            // selected.
            comboBox_ColLabelPara.Enabled = radioButton_ColLebalPara.Checked == true ? true : false;
        }

        private void radioButton_BeamLabelPara_CheckedChanged(object sender, EventArgs e)
        {
            comboBox_BeamLabelPara.Enabled = radioButton_BeamLabelPara.Checked == true ? true : false;
        }



        #endregion

        #region 模型检查
        /// <summary>
        /// 显示选图纸时读出的图层
        /// </summary>
        private void UnHideLayers(Autodesk.Revit.UI.UIApplication uiapp)
        {
            // Uses the import instance and layer list stored by SelectLayer, with true as the
            // visibility flag. Both are null until SelectLayer has found a drawing.
            new LinkedDwgHelper(m_doc, m_dwgInst).SetVisibleLayers(m_HideLayers, true);
        }

        private void StartCheckModel(Autodesk.Revit.UI.UIApplication uiapp)
        {
            // Layers are made visible again before the check object is created. This goes through
            // UIDoc, so UIDoc must have been set.
            UnHideLayers(UIDoc.Application);
            CheckModel check = new CheckModel();
        }
        #endregion
    }
}
