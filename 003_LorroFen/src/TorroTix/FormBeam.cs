/*
 * Windows Forms dialog that collects CAD layer bindings and numeric settings, then runs structural
 * model generation inside Revit through a modeless external event. Each layer button hides the
 * form, stores a selector in m_buttonClickIndex, sets ExternalProject.Insatance.CurrMethod to
 * SelectLayer and raises m_modelLessEvent, so SelectLayer later runs with a UIApplication and
 * fills the matching text box with the picked geometry's graphics style id. Picked ids are
 * mirrored into the StruParas singleton and collected in m_HideLayers, which UnHideLayers and the
 * FormClosed handler pass to LinkedDwgHelper.SetDisplayLayerHidden. The OK button copies and
 * parses every field into StruParas, checks the drawing instance, config path and levels, and then
 * queues GenStruModel the same way. A SourceGrid table holds one row per level entry, kept in step
 * by index with StruParas.Instance.LevelHeightCols.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Architecture;
using SourceGrid;
using System.Drawing.Drawing2D;
using BRABETRA;
using Autodesk.Revit.DB.Structure.StructuralSections;
using Autodesk.Revit.DB.Events ;
using Autodesk.Revit.DB.Mechanical;
using UI.Public.Helper;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB.LinkedDwg;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Exceptions;
namespace TorroTix
{
    /// <summary>
    /// 由图纸生成结构模型
    /// </summary>
    public class FormBeam : GLSBaseForm
    {
        //全局变量
        private SourceGrid.Grid m_grid;                                 //数据显示表格
        /// <summary>
        /// Written by both the ActiveDoc and Doc setters.
        /// </summary>
        private Document m_doc;                                         //当前项目文件
        /// <summary>
        /// Raised after CurrMethod is set, so the queued method runs with a UIApplication; its
        /// UIApplication, CurrUIApplication and IsFinished are also used by the clear, OK, cancel
        /// and close handlers.
        /// </summary>
        private ModalLessEventWrap m_modelLessEvent;                    //事件
        /// <summary>
        /// Selector read by SelectLayer: 1 grid, 2 column, 3 column tag, 4 beam line, 5 beam tag, 6
        /// on-site beam tag, 7 floor. The constructor's 0 matches no branch, so SelectLayer would
        /// do nothing.
        /// </summary>
        private int m_buttonClickIndex;                                  //按钮点击事件
        /// <summary>
        /// Height captured right after InitializeComponent; button_Parameter_Click compares against
        /// it to collapse the form.
        /// </summary>
        private int m_FromHeight;                                        //默认窗体高度
        /// <summary>
        /// Graphics style ids, as strings and without duplicates, of every layer picked in
        /// SelectLayer; the close handler passes them with true and UnHideLayers with false.
        /// </summary>
        private List<string> m_HideLayers;                               //设置隐藏的图层
        /// <summary>
        /// Last picked import instance; every layer button resets it to null before a new pick, and
        /// button_OK_Click stops while it is null.
        /// </summary>
        private ImportInstance m_dwgInst;                                //加载的Dwg对象实例
        private Autodesk.Revit.DB.View m_activeView;                     //用户活动视图


        //初始化
        public FormBeam()
        {
            InitializeComponent();
            this.Span = 50;
            this.ShowInTaskbar = false;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            // Must follow InitializeComponent so the designed height is stored, not the default
            // one.
            m_FromHeight = this.Height;
            m_buttonClickIndex = 0;

            // Starts empty; SelectLayer adds to it and no code here removes from it.
            m_HideLayers = new List<string>();
        }
        //文档
        public Document ActiveDoc { set { m_doc = value; } }
        public Document Doc { set { m_doc = value; } }

        //模型用事件
        public ModalLessEventWrap ModalLessEventWrap { set { m_modelLessEvent = value; } }

        //由CAD文件导入Revit的对象实例
        public ImportInstance DwgInstance { get { return m_dwgInst; } }
        /// <summary>
        /// Setter-only counterpart of DwgInstance; both work on m_dwgInst.
        /// </summary>
        public ImportInstance dwgInst { set { m_dwgInst = value; } }

        //CAD图纸所在视图
        public Autodesk.Revit.DB.View ActiveView { get { return m_activeView; } set { m_activeView = value; } }

        //隐藏的图层
        public List<string> HideLayers { get { return m_HideLayers; } set { m_HideLayers = value; } }
        //返回模型参数
        public Object ModelParas
        {
            get
            {
                // Groups the current control values as raw strings and booleans into layer
                // bindings, layer parameters and component parameters; nothing is parsed here, so
                // text that button_OK_Click would reject is returned unchanged.
                object mp = new
                {
                    层绑定 = new
                    {
                       层控制总开关 = checkBox_GenWall.Checked,
                       轴网 = this.textBox_GridLayer.Text,
                       框架柱 = this.textBox_ColumnLayer.Text,
                       框架柱文字标注 = this.textBox_ColTagLayer.Text,
                       框架梁 = this.textBox_BeamLineLayer.Text,
                       框架梁文字标注 = this.textBox_BeamLayer.Text,
                       现浇梁文字标注 = this.textBox_OnsiteBeamTagLayer.Text,
                       现浇楼板 = this.textBox_WallLayer.Text,
                    },
                    层参数 = new
                    {
                       生成框架柱 = this.checkBox_GenCol.Checked,
                       生成框架梁 = this.checkBox_GenBeam.Checked,
                       生成现浇楼板 = this.checkBox_GenWall.Checked,
                       楼板降板厚度 = this.textBox_UpDown.Text,
                       默认柱长宽大小 = this.textBox_LLSize.Text,
                    },
                    构件参数 = new
                    {
                        梁最大长度 = this.textBox_MaxBeam.Text,
                        梁断开后端长度 = this.textBox_MaxOnsiteBeamTag.Text,
                        梁到柱距离 = this.textBox_MaxColumn.Text,
                        楼板轮廓间距 = this.textBox_MaxWall.Text,
                        楼板轮廓线偏移 = this.textBox_MaxSpanXBL.Text,
                    } 
                };
                return mp;
            }
        }


        //选择对应图层
        public void SelectLayer(UIApplication uiapp)
        {
            // Passed empty to every selection filter below, together with File_DWG.
            List<String> names = new List<String>();
            Document curdoc = uiapp.ActiveUIDocument.Document;

            Selection sel = uiapp.ActiveUIDocument.Selection;
            try
            {
                // Hidden so the user can pick in the Revit view; each branch and the cancel path
                // show it again.
                this.Visible = false;
                // Only one branch runs per call, chosen by m_buttonClickIndex. Selectors 1, 2 and
                // 4 use CADLayerSelectionFilter; 3, 5, 6 and 7 use CADTextLayerSelectionFilter.
                if (m_buttonClickIndex == 1)
                {
                    Reference hobj = sel.PickObject(ObjectType.Element, new CADLayerSelectionFilter(curdoc, this.File_DWG, names), "请选择轴网图层");
                    // The picked element must be an ImportInstance; if not, no field changes, but
                    // the form still reappears.
                    if (null != hobj && null != curdoc.GetElement(hobj) as ImportInstance)
                    {
                        m_dwgInst = (ImportInstance)curdoc.GetElement(hobj);
                        // The layer is identified by the numeric graphics style id of the picked
                        // geometry turned into text, e.g. id 4711 gives "4711"; a null geometry
                        // object makes the whole expression null.
                        this.textBox_GridLayer.Text = ((GeometryObject)(m_dwgInst.GetGeometryObjectFromReference(hobj)))?.GraphicsStyleId.IntegerValue.ToString();
                        // Stored in the singleton at once, so FormStru_Load shows it the next time
                        // the dialog opens.
                        StruParas.Instance.GridLayerName = this.textBox_GridLayer.Text;
                        // The Contains check keeps m_HideLayers free of duplicates when one layer
                        // is picked for several roles.
                        if (!m_HideLayers.Contains(this.textBox_GridLayer.Text))
                        {
                            m_HideLayers.Add(this.textBox_GridLayer.Text);
                        }
                    }

                    this.Visible = true;
                    this.Focus();
                    return;
                }
                if (m_buttonClickIndex == 2)
                {
                    // Selector 2: same steps as the grid branch, but the id goes to the column
                    // layer box and ColumnLayerName.
                    Reference hobj = sel.PickObject(ObjectType.Element, new CADLayerSelectionFilter(curdoc, this.File_DWG, names), "请选择框架柱绘制图层");
                    if (null != hobj && null != curdoc.GetElement(hobj) as ImportInstance)
                    {
                        m_dwgInst = (ImportInstance)curdoc.GetElement(hobj);
                        this.textBox_ColumnLayer.Text = ((GeometryObject)(m_dwgInst.GetGeometryObjectFromReference(hobj)))?.GraphicsStyleId.IntegerValue.ToString();
                        StruParas.Instance.ColumnLayerName = this.textBox_ColumnLayer.Text;
                        //设置隐藏图层
                        if (!m_HideLayers.Contains(this.textBox_ColumnLayer.Text))
                        {
                            m_HideLayers.Add(this.textBox_ColumnLayer.Text);
                        }
                    }

                    this.Visible = true;
                    this.Focus();
                    return;
                }
                if (m_buttonClickIndex == 3)
                {
                    // Selector 3 uses the text-layer filter and stores the id as ColTageLayerName.
                    Reference hobj = sel.PickObject(ObjectType.Element, new CADTextLayerSelectionFilter(curdoc, this.File_DWG, names), "请选择框架柱文字标注图层");
                    if (null != hobj && null != curdoc.GetElement(hobj) as ImportInstance)
                    {
                        m_dwgInst = (ImportInstance)curdoc.GetElement(hobj);
                        this.textBox_ColTagLayer.Text = ((GeometryObject)(m_dwgInst.GetGeometryObjectFromReference(hobj)))?.GraphicsStyleId.IntegerValue.ToString();
                        StruParas.Instance.ColTageLayerName = this.textBox_ColTagLayer.Text;
                        //设置隐藏图层
                        if (!m_HideLayers.Contains(this.textBox_ColTagLayer.Text))
                        {
                            m_HideLayers.Add(this.textBox_ColTagLayer.Text);
                        }
                    }

                    this.Visible = true;
                    this.Focus();
                    return;
                }
                if (m_buttonClickIndex == 4)
                {
                    // Selector 4 fills the beam line box and BeamLayerName.
                    Reference hobj = sel.PickObject(ObjectType.Element, new CADLayerSelectionFilter(curdoc, this.File_DWG, names), "请选择框架梁绘制图层");
                    if (null != hobj && null != curdoc.GetElement(hobj) as ImportInstance)
                    {
                        m_dwgInst = (ImportInstance)curdoc.GetElement(hobj);
                        this.textBox_BeamLineLayer.Text = ((GeometryObject)(m_dwgInst.GetGeometryObjectFromReference(hobj)))?.GraphicsStyleId.IntegerValue.ToString();
                        StruParas.Instance.BeamLayerName = this.textBox_BeamLineLayer.Text;
                        //设置隐藏图层
                        if (!m_HideLayers.Contains(this.textBox_BeamLineLayer.Text))
                        {
                            m_HideLayers.Add(this.textBox_BeamLineLayer.Text);
                        }
                    }

                    this.Visible = true;
                    this.Focus();
                    return;
                }
                if (m_buttonClickIndex == 5)
                {
                    // Selector 5 fills the beam tag box and BeamTageLayerName.
                    Reference hobj = sel.PickObject(ObjectType.Element, new CADTextLayerSelectionFilter(curdoc, this.File_DWG, names), "请选择框架梁文字标注图层");
                    if (null != hobj && null != curdoc.GetElement(hobj) as ImportInstance)
                    {
                        m_dwgInst = (ImportInstance)curdoc.GetElement(hobj);
                        this.textBox_BeamLayer.Text = ((GeometryObject)(m_dwgInst.GetGeometryObjectFromReference(hobj)))?.GraphicsStyleId.IntegerValue.ToString();
                        StruParas.Instance.BeamTageLayerName = this.textBox_BeamLayer.Text;
                        //设置隐藏图层
                        if (!m_HideLayers.Contains(this.textBox_BeamLayer.Text))
                        {
                            m_HideLayers.Add(this.textBox_BeamLayer.Text);
                        }
                    }

                    this.Visible = true;
                    this.Focus();
                    return;
                }


                if (m_buttonClickIndex == 6)
                {
                    // Selector 6 fills the on-site beam tag box and OnsiteBeamTageLayerName.
                    Reference hobj = sel.PickObject(ObjectType.Element, new CADTextLayerSelectionFilter(curdoc, this.File_DWG, names), "请选择现场浇筑框架梁文字标注");
                    if (null != hobj && null != curdoc.GetElement(hobj) as ImportInstance)
                    { 
                        m_dwgInst = (ImportInstance)curdoc.GetElement(hobj);
                        this.textBox_OnsiteBeamTagLayer.Text = ((GeometryObject)(m_dwgInst.GetGeometryObjectFromReference(hobj)))?.GraphicsStyleId.IntegerValue.ToString();
                        StruParas.Instance.OnsiteBeamTageLayerName = this.textBox_OnsiteBeamTagLayer.Text;
                        //设置隐藏图层
                        if (!m_HideLayers.Contains(this.textBox_OnsiteBeamTagLayer.Text))
                        {
                            m_HideLayers.Add(this.textBox_OnsiteBeamTagLayer.Text);
                        }
                    }

                    this.Visible = true;
                    this.Focus();
                    return;
                }
                //选择楼板
                if (m_buttonClickIndex == 7)
                {
                    // Selector 7 fills the floor layer box and WallLayerName.
                    Reference hobj = sel.PickObject(ObjectType.Element, new CADTextLayerSelectionFilter(curdoc, this.File_DWG, names), "请选择现浇楼板图层");
                    if (null != hobj && null != curdoc.GetElement(hobj) as ImportInstance)
                    {
                        m_dwgInst = (ImportInstance)curdoc.GetElement(hobj);
                        this.textBox_WallLayer.Text = ((GeometryObject)(m_dwgInst.GetGeometryObjectFromReference(hobj)))?.GraphicsStyleId.IntegerValue.ToString();
                        StruParas.Instance.WallLayerName = this.textBox_WallLayer.Text;
                        //设置隐藏图层
                        if (!m_HideLayers.Contains(this.textBox_WallLayer.Text))
                        {
                            m_HideLayers.Add(this.textBox_WallLayer.Text);
                        }
                    }

                    this.Visible = true;
                    this.Focus();
                    return;
                }

            }
            catch (Exception ex)
            {
                // Only a cancelled pick restores the form. The comparison is on the exact type, so
                // any other exception is swallowed here and the form stays hidden with no message.
                if (ex.GetType() == typeof(Autodesk.Revit.Exceptions.OperationCanceledException))
                {
                    this.Visible = true;
                    this.Focus();
                    return;
                }
            }
        }


        //主程序生成结构模型方法
        private void GenStruModel(UIApplication uiapp)
        {
            // Passed to the StruModel constructor as null; the RollBack calls below go through ?.
            // and skip a null group.
            TransactionGroup TransGroup = null;
            try
            {
                // Subscribes StructureHelper.application_FailureProcessing for the run; it is
                // removed in catch and again in finally, and removing a handler that is no longer
                // attached has no effect.
                uiapp.ActiveUIDocument.Document.Application.FailuresProcessing += new EventHandler<FailuresProcessingEventArgs>(StructureHelper.application_FailureProcessing);
                // Static flag set true only around the constructor call; the StruModel instance
                // itself is not kept.
                StruModel.AutoConnectWall = true;
                new StruModel(uiapp, TransGroup);
                StruModel.AutoConnectWall = false;
            }
            catch (Exception ex)
            {
                // Cancellation just shows the form again; any other exception is shown with its
                // full text.
                if (ex.GetType() == typeof(Autodesk.Revit.Exceptions.OperationCanceledException))
                {
                    this.Visible = true;
                    this.Focus();
                }
                else
                {
                    MessageBox.Show(ex.ToString(), "提示");
                }
                uiapp.ActiveUIDocument.Document.Application.FailuresProcessing -= StructureHelper.application_FailureProcessing;
                TransGroup?.RollBack();

            }
            finally
            {
                // Closes on every outcome, which runs FormStru_FormClosed and sets IsFinished.
                this.Close();
                uiapp.ActiveUIDocument.Document.Application.FailuresProcessing -= StructureHelper.application_FailureProcessing;
            }
        }


        //主程序-取消隐藏CAD图层
        private void UnHideLayers(UIApplication uiapp)
        {
            try
            {
                // Passes false for every id in HideLayers; errors are shown in a message box and
                // not rethrown.
                LinkedDwgHelper.SetDisplayLayerHidden(uiapp, this.m_dwgInst, false, this.HideLayers);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.ToString(), "提示");
            }
        }

        //设置默认值
        private void FormStru_Load(object sender, EventArgs e)
        {
            // The layer boxes start from ids stored in StruParas by earlier picks or OK clicks.
            this.textBox_GridLayer.Text = StruParas.Instance.GridLayerName;
            this.textBox_ColumnLayer.Text = StruParas.Instance.ColumnLayerName;
            this.textBox_ColTagLayer.Text = StruParas.Instance.ColTageLayerName;
            this.textBox_BeamLineLayer.Text = StruParas.Instance.BeamLayerName;
            this.textBox_BeamLayer.Text = StruParas.Instance.BeamTageLayerName;
            this.textBox_OnsiteBeamTagLayer.Text = StruParas.Instance.OnsiteBeamTageLayerName;
            this.textBox_WallLayer.Text = StruParas.Instance.WallLayerName;

            // InitGrid also replaces LevelHeightCols with a new list, so level rows from an
            // earlier session are dropped.
            InitGrid();

            // If a box was unchecked, its CheckedChanged handler re-enables the matching layer
            // box.
            this.checkBox_GenCol.Checked = true;
            this.checkBox_GenBeam.Checked = true;
            this.checkBox_GenWall.Checked = true;
            this.textBox_UpDown.Text = "50";
            // Default column size; button_OK_Click splits it on the comma and stores the smaller
            // number as SizeLength and the larger as SizeWidth.
            this.textBox_LLSize.Text = "500,300";

            // These defaults are text; they are only parsed in button_OK_Click.
            this.textBox_MaxBeam.Text = "50";
            this.textBox_MaxOnsiteBeamTag.Text = "1000";
            this.textBox_MaxColumn.Text = "50";
            this.textBox_MaxWall.Text = "1000";
            this.textBox_MaxSpanXBL.Text = "200";

        }

        //初始化表格
        private void InitGrid()
        {
            // New list whose entries must match grid rows by index; button_Add_Click and
            // button_del_Click keep both in step.
            StruParas.Instance.LevelHeightCols = new List<Dictionary<string, string>>();


            panel_SourceGrid.AutoScroll = true;
            m_grid = new SourceGrid.Grid();
            m_grid.Dock = DockStyle.Fill;
            m_grid.FixedRows = 0;//固定行数
            // Four columns, filled by button_Add_Click with level name, height, width and tag
            // text.
            m_grid.ColumnsCount = 4;//列表初始化列数为4
            // This single row stays as the trailing blank row: button_Add_Click inserts each new
            // row just before it.
            m_grid.RowsCount = 1;//初始化行数为1
            m_grid.TabIndex = 6;
            m_grid.TabStop = true; //设置为True，表格可以响应控制器事件
            panel_SourceGrid.Controls.Add(m_grid);
        }

        //窗体关闭控制事件
        private void FormStru_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {

                // The recorded layers are passed with true only when an instance is held.
                if (m_dwgInst != null)
                {
                    LinkedDwgHelper.SetDisplayLayerHidden(m_modelLessEvent.UIApplication, m_dwgInst, true, m_HideLayers);
                }
                // Marks the modeless event wrapper as done even when no instance was picked.
                m_modelLessEvent.IsFinished = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.ToString(), "提示");
            }
        }




        #region 控件事件
        //单击清空图层选择：清除软件中已选择的CAD图纸，返回未选择
        private void button_ClearLayer_Click(object sender, EventArgs e)
        {
            // Layers are restored before the boxes are emptied; m_HideLayers itself is kept, so
            // the same ids are passed again on later calls.
            UnHideLayers(m_modelLessEvent.UIApplication);
            this.textBox_GridLayer.Text = "";
            this.textBox_ColumnLayer.Text = "";
            this.textBox_ColTagLayer.Text = "";
            this.textBox_BeamLineLayer.Text = "";
            this.textBox_BeamLayer.Text = "";
            this.textBox_OnsiteBeamTagLayer.Text = "";
            this.textBox_WallLayer.Text = "";


            //清除层参数中相关文字框内容
            this.checkBox_GenCol.Checked = false;
            this.checkBox_GenBeam.Checked = false;
            this.checkBox_GenWall.Checked = false;
            // Empty numeric boxes make button_OK_Click stop with its format message until values
            // are entered again.
            this.textBox_UpDown.Text = "";
            this.textBox_LLSize.Text = "";
            //清空构件参数中相关文字框的内容
            this.textBox_MaxBeam.Text = "";
            this.textBox_MaxOnsiteBeamTag.Text = "";
            this.textBox_MaxColumn.Text = "";
            this.textBox_MaxWall.Text = "";
            this.textBox_MaxSpanXBL.Text = "";

        }

        //单击现浇楼板允许创建文本框的状态值
        private void checkBox_GenWall_CheckedChanged(object sender, EventArgs e)
        {
            // Only the floor layer box follows this checkbox.
            this.textBox_WallLayer.Enabled = this.checkBox_GenWall.Checked == true;
        }

        //单击框架柱允许创建文本框的状态值
        private void checkBox_GenCol_CheckedChanged(object sender, EventArgs e)
        {
            this.textBox_ColumnLayer.Enabled = this.checkBox_GenCol.Checked == true;
        }

        //单击框架梁允许创建文本框的状态值
        private void checkBox_GenBream_CheckedChanged(object sender, EventArgs e)
        {
            this.textBox_BeamLineLayer.Enabled = this.checkBox_GenBeam.Checked == true;
        }

        //单击构件参数按钮的操作
        private void button_Parameter_Click(object sender, EventArgs e)
        {
            // One-way collapse: at or above the designed height the form shrinks by the parameter
            // group, the button and 10 more pixels, e.g. 700 − 200 − 30 − 10 = 460. Later clicks
            // do nothing, because the height is then below m_FromHeight.
            if (this.Height >= m_FromHeight)
            {
                this.Height = m_FromHeight - this.groupBox_ParaMeter.Height - this.button_Parameter.Height - 10;
            }
        }

        //选择轴网图层
        private void button_GridLayer_Click(object sender, EventArgs e)
        {
            // Every layer button hides the form, drops the previous instance, stores its selector,
            // queues SelectLayer and raises the event; the pick itself happens later, inside
            // SelectLayer.
            this.Visible = false;
            m_dwgInst = null;
            m_buttonClickIndex = 1;
            ExternalProject.Insatance.CurrMethod = SelectLayer;
            m_modelLessEvent.Raise();
        }

        //选择柱层
        private void button_ColumnLayer_Click(object sender, EventArgs e)
        {
            this.Visible = false;
            m_dwgInst = null;
            // Selector 2: column layer.
            m_buttonClickIndex = 2;
            ExternalProject.Insatance.CurrMethod = SelectLayer;
            m_modelLessEvent.Raise();
        }

        //选择柱文字标注图层
        private void button_ColumnTagLayer_Click(object sender, EventArgs e)
        {
            this.Visible = false;
            m_dwgInst = null;
            // Selector 3: column tag layer.
            m_buttonClickIndex = 3;
            ExternalProject.Insatance.CurrMethod = SelectLayer;
            m_modelLessEvent.Raise();
        }

        //选择梁线图层
        private void button__BeamLayer_Click(object sender, EventArgs e)
        {
            this.Visible = false;
            m_dwgInst = null;
            // Selector 4: beam line layer.
            m_buttonClickIndex = 4;
            ExternalProject.Insatance.CurrMethod = SelectLayer;
            m_modelLessEvent.Raise();
        }
        //选择梁文字标注图层
        private void button_BeamTagLayer_Click(object sender, EventArgs e)
        {
            this.Visible = false;
            m_dwgInst = null;
            // Selector 5: beam tag layer.
            m_buttonClickIndex = 5;
            ExternalProject.Insatance.CurrMethod = SelectLayer;
            m_modelLessEvent.Raise();
        }

        //选择现场浇梁文字标注图层
        private void button__BeamSiteTagLayer_Click(object sender, EventArgs e)
        {
            this.Visible = false;
            m_dwgInst = null;
            // Selector 6: on-site beam tag layer.
            m_buttonClickIndex = 6;
            ExternalProject.Insatance.CurrMethod = SelectLayer;
            m_modelLessEvent.Raise();
        }
        //新增行
        private void button_Add_Click(object sender, EventArgs e)
        {
            //增加一行
            if (m_grid.RowsCount == 0)
            {
                // With no rows at all, one blank row is inserted and nothing is added to
                // LevelHeightCols; it then serves as the trailing row.
                m_grid.Rows.Insert(0);
                return;
            }

            // Every new row uses the first level in StruParas.Levels; First throws if that
            // sequence is empty.
            var level = StruParas.Instance.Levels.First();

            // Example: with only the blank row, RowsCount 1 gives lastrow 0, the new row is
            // inserted at 0 and the blank row moves to 1; the next click inserts at 1, leaving the
            // blank row at 2.
            var lastrow = m_grid.RowsCount - 1;

            m_grid.Rows.Insert(lastrow);

            // Tag text is "f" plus the level name, e.g. level "L1" gives "fL1"; a null level gives
            // just "f".
            var tag = "f" + level?.Name;

            // The capacity of 3 is only a starting size; the dictionary holds four keys and grows
            // to fit.
            var dict = new Dictionary<string, string>(3)
            {
                [StruParas.LevelNameKey] = level?.Name,
                [StruParas.HeightKey] = "3000",
                [StruParas.WidthKey] = "200",
                [StruParas.TagTextKey] = tag
            };

            // Appended at the end, which matches the row index just filled, since new rows always
            // go just before the trailing blank row.
            StruParas.Instance.LevelHeightCols.Add(dict);

            // The name cell keeps the Level itself as Tag; the other three cells keep the
            // StruParas key of the value they show.
            m_grid[lastrow, 0] = new SourceGrid.Cells.Cell(level?.Name)
            {
                Tag = level
            };
            m_grid[lastrow, 1] = new SourceGrid.Cells.Cell(dict[StruParas.HeightKey])
            {
                Tag = StruParas.HeightKey
            };
            m_grid[lastrow, 2] = new SourceGrid.Cells.Cell(dict[StruParas.WidthKey])
            {
                Tag = StruParas.WidthKey
            };

            m_grid[lastrow, 3] = new SourceGrid.Cells.Cell(dict[StruParas.TagTextKey])
            {
                Tag = StruParas.TagTextKey
            }; 
        }


        //选择现浇楼板图层
        private void button_WallLayer_Click(object sender, EventArgs e)
        {
            this.Visible = false;
            m_dwgInst = null;
            // Selector 7: floor layer.
            m_buttonClickIndex = 7;
            ExternalProject.Insatance.CurrMethod = SelectLayer;
            m_modelLessEvent.Raise();
        }

        //单击显示柱标记与梁标注距离的帮助信息
        private void button_MaxColumn_Click(object sender, EventArgs e)
        {
            // Shows the label's text next to the button, 17 pixels down, for 3000 milliseconds.
            this.toolTip_Column.Show(this.label14.Text, this.button_MaxColumn, 0, 17, 3000);
        }

        //单击显示梁绘制中心线距离的帮助信息
        private void button_MaxBeam_Click(object sender, EventArgs e)
        {
            this.toolTip_Beam.Show(this.label15.Text, this.button_MaxBeam, 0, 17, 3000);
        }

        //单击显示梁标注显示距离的帮助信息
        private void button_MaxBeamTag_Click(object sender, EventArgs e)
        {
            this.toolTip_BeamLineTag.Show(this.label18.Text, this.button_MaxBeamTag, 0, 17, 3000);
        }

        //单击显示楼板轮廓图层绘制线之间允许的最大间距的帮助信息
        private void button_MaxWall_Click(object sender, EventArgs e)
        {
            this.toolTip_Wall.Show(this.label21.Text, this.button_MaxWall, 0, 17, 3000);
        }

        //单击确定：生成结构模型
        private void button_OK_Click(object sender, EventArgs e)
        {
            // Layer ids and switches are stored before any check, so they are kept even when a
            // later check returns early.
            StruParas.Instance.GridLayerName = this.textBox_GridLayer.Text;
            StruParas.Instance.ColumnLayerName = this.textBox_ColumnLayer.Text;
            StruParas.Instance.ColTageLayerName = this.textBox_ColTagLayer.Text;
            StruParas.Instance.BeamLayerName = this.textBox_BeamLineLayer.Text;
            StruParas.Instance.BeamTageLayerName = this.textBox_BeamLayer.Text;
            StruParas.Instance.OnsiteBeamTageLayerName = this.textBox_OnsiteBeamTagLayer.Text;
            StruParas.Instance.WallLayerName = this.textBox_WallLayer.Text;

            StruParas.Instance.GenCoumn = this.checkBox_GenCol.Checked;
            StruParas.Instance.GenBeam = this.checkBox_GenBeam.Checked;
            StruParas.Instance.GenFloor = this.checkBox_GenWall.Checked;
            try
            {
            // All parsing shares one try: a FormatException from any box, such as an empty one,
            // stops the whole click with one message, and values parsed before it are already
            // stored.
            StruParas.Instance.UpDownDistance = Convert.ToInt32(this.textBox_UpDown.Text);

            StruParas.Instance.MaxMidDist = Convert.ToDouble(this.textBox_MaxColumn.Text);
            StruParas.Instance.MaxFloorDist = Convert.ToDouble(this.textBox_MaxWall.Text);
            StruParas.Instance.MaxLen = Convert.ToDouble(this.textBox_MaxBeam.Text);
            StruParas.Instance.ExtraLen = Convert.ToDouble(this.textBox_MaxSpanXBL.Text);
            StruParas.Instance.OnSiteMaxBeamTagDist = Convert.ToDouble(this.textBox_MaxOnsiteBeamTag.Text);

            // Column size is "a,b", e.g. "500,300" gives s1 500 and s2 300, so SizeLength is 300
            // and SizeWidth is 500; the order typed does not matter.
            var strr = this.textBox_LLSize.Text.Trim().Split(',');
            var s1 = Convert.ToInt32(strr[0]);
            var s2 = Convert.ToInt32(strr[1]);
            StruParas.Instance.SizeLength = s1 < s2 ? s1 : s2;
            StruParas.Instance.SizeWidth = s1 > s2 ? s1 : s2;
            }
            catch (FormatException)
            {
                MessageBox.Show("参数格式不正确，请输入数字。");
                return;
            }

            #region Section表格

           // Returns an error flag, the level heights and a message; on error the message is shown
           // and nothing is queued.
           var (hasError, lvlheights, tips) = StruParas.Instance.GetFloorHeights();

            if (hasError)
            {
                MessageBox.Show(tips);
                return;
            }
            
            #endregion

            // A picked instance is required; without one, layers are restored and the user is
            // asked to reload the drawing.
            if (m_dwgInst == null)
            {
                UnHideLayers(m_modelLessEvent.UIApplication);
                MessageBox.Show("CAD图纸文件已丢失，请重新加载！");
                m_dwgInst = null;
                return;
            }
            
            // Then the JSON path, at least one level and a non-empty height list are required,
            // checked in that order.
            if (StruParas.Instance.JsonConfigFilePath.IsNullOrWhiteSpace())
            {
                MessageBox.Show("设计标高json配置文件路径为空。");
                return;
            }
            var dt = StruParas.Instance.Levels;

            if (dt.Length == 0)
            {
                MessageBox.Show("未找到图纸文件，请先生成当前项目的标高和轴网。");
                return;
            }
            if (lvlheights.Length == 0)
            {
                MessageBox.Show("【设计标高配置文件路径】里的json配置文件内容为空。");
                return;
            }

            // Only after every check passes is the form hidden and GenStruModel queued;
            // CurrUIApplication is set from UIApplication before Raise.
            this.Visible = false;
            ExternalProject.Insatance.CurrMethod = GenStruModel;
            m_modelLessEvent.CurrUIApplication = m_modelLessEvent.UIApplication;
            m_modelLessEvent.Raise();
        }





        //单击取消：取消并关闭窗体
        private void button_Cancel_Click(object sender, EventArgs e)
        {
            // Restores layers and closes; the close handler then passes the same ids with true if
            // an instance is still held.
            UnHideLayers(m_modelLessEvent.UIApplication);
            this.Close();
        }

        //单击删除按钮：删除表格中选中的行
        private void button_del_Click(object sender, EventArgs e)
        {
            // Row indices of the current selection; an empty selection gives an empty array.
            int[] arr = m_grid.Selection.GetSelectionRegion().GetRowsIndex();
            StringBuilder msg = new StringBuilder();
            bool canDel = true;
            if (arr.Length == 0)
            {
                canDel = false;
                msg.Append("请选择要删除的列\r");
            }
            else if (StruParas.Instance.LevelHeightCols.Count == 1)
            {
                canDel = false;
                msg.Append("不能删除所有列\r");
            }
            if (canDel)
            {
                // Walks from last to first, so with ascending indices earlier removals do not
                // shift the rest; e.g. rows 1 and 3 are removed as 3, then 1.
                for (int i = arr.Length - 1; i > -1; i--)
                {
                    int rowIndex = arr[i];
                    // Indices at or past the list count, such as the trailing blank row, are
                    // skipped, so grid and list stay aligned.
                    if (rowIndex >= StruParas.Instance.LevelHeightCols.Count)
                        continue;
                    StruParas.Instance.LevelHeightCols.RemoveAt(rowIndex);
                    m_grid.Rows.Remove(rowIndex);
                }
            }
            else
            {
                MessageBox.Show(msg.ToString());
            }
        }
        #endregion

        #region 窗体控件
        /// <summary>
        /// Container that owns the tooltips and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button_ClearLayer;
        private System.Windows.Forms.TextBox textBox_GridLayer;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button_GridLayer;
        private System.Windows.Forms.CheckBox checkBox_GenCol;
        private System.Windows.Forms.CheckBox checkBox_GenBeam;
        private System.Windows.Forms.CheckBox checkBox_GenWall;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox_ColumnLayer;
        private System.Windows.Forms.GroupBox panel_Col;
        private System.Windows.Forms.Button button_ColumnLayer;
        private System.Windows.Forms.TextBox textBox_ColTagLayer;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button button_ColumnTagLayer;
        private System.Windows.Forms.GroupBox panel_Beam;
        private System.Windows.Forms.TextBox textBox_BeamLineLayer;
        private System.Windows.Forms.TextBox textBox_BeamLayer;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button button_BeamTagLayer;
        private System.Windows.Forms.Button button_BeamLayer;
        private System.Windows.Forms.TextBox textBox_OnsiteBeamTagLayer;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button button__BeamSiteTagLayer;
        private System.Windows.Forms.GroupBox panel_Wall;
        private System.Windows.Forms.TextBox textBox_WallLayer;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button button_WallLayer;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox textBox_UpDown;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox textBox_LLSize;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Panel panel_SourceGrid;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Button button_del;
        private System.Windows.Forms.Button button_Add;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Button button_Parameter;
        private System.Windows.Forms.GroupBox groupBox_ParaMeter;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TextBox textBox_MaxColumn;
        private System.Windows.Forms.Button button_MaxColumn;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.TextBox textBox_MaxWall;
        private System.Windows.Forms.TextBox textBox_MaxBeam;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.TextBox textBox_MaxOnsiteBeamTag;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Button button_MaxWall;
        private System.Windows.Forms.Button button_MaxBeamTag;
        private System.Windows.Forms.Button button_MaxBeam;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.TextBox textBox_MaxSpanXBL;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.ToolTip toolTip_Grid;
        private System.Windows.Forms.ToolTip toolTip_Column;
        private System.Windows.Forms.ToolTip toolTip_ColumnTag;
        private System.Windows.Forms.ToolTip toolTip_Beam;
        private System.Windows.Forms.ToolTip toolTip_BeamLineTag;
        private System.Windows.Forms.ToolTip toolTip_BeamSiteTag;
        private System.Windows.Forms.ToolTip toolTip_FloorAdd;
        private System.Windows.Forms.ToolTip toolTip_Wall;
        private System.Windows.Forms.GroupBox groupBox1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every control, wires the click, CheckedChanged, Load and FormClosed handlers,
        /// and adds all controls directly to the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.button_ClearLayer = new System.Windows.Forms.Button();
            this.textBox_GridLayer = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.button_GridLayer = new System.Windows.Forms.Button();
            this.checkBox_GenCol = new System.Windows.Forms.CheckBox();
            this.checkBox_GenBeam = new System.Windows.Forms.CheckBox();
            this.checkBox_GenWall = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox_ColumnLayer = new System.Windows.Forms.TextBox();
            this.panel_Col = new System.Windows.Forms.GroupBox();
            this.button_ColumnLayer = new System.Windows.Forms.Button();
            this.textBox_ColTagLayer = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.button_ColumnTagLayer = new System.Windows.Forms.Button();
            this.panel_Beam = new System.Windows.Forms.GroupBox();
            this.textBox_BeamLineLayer = new System.Windows.Forms.TextBox();
            this.textBox_BeamLayer = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.button_BeamTagLayer = new System.Windows.Forms.Button();
            this.button_BeamLayer = new System.Windows.Forms.Button();
            this.textBox_OnsiteBeamTagLayer = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.button__BeamSiteTagLayer = new System.Windows.Forms.Button();
            this.panel_Wall = new System.Windows.Forms.GroupBox();
            this.textBox_WallLayer = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.button_WallLayer = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.textBox_UpDown = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.textBox_LLSize = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.panel_SourceGrid = new System.Windows.Forms.Panel();
            this.label13 = new System.Windows.Forms.Label();
            this.button_del = new System.Windows.Forms.Button();
            this.button_Add = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.button_Parameter = new System.Windows.Forms.Button();
            this.groupBox_ParaMeter = new System.Windows.Forms.GroupBox();
            this.label14 = new System.Windows.Forms.Label();
            this.textBox_MaxColumn = new System.Windows.Forms.TextBox();
            this.button_MaxColumn = new System.Windows.Forms.Button();
            this.label15 = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.textBox_MaxWall = new System.Windows.Forms.TextBox();
            this.textBox_MaxBeam = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.textBox_MaxOnsiteBeamTag = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.button_MaxWall = new System.Windows.Forms.Button();
            this.button_MaxBeamTag = new System.Windows.Forms.Button();
            this.button_MaxBeam = new System.Windows.Forms.Button();
            this.label18 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.label26 = new System.Windows.Forms.Label();
            this.textBox_MaxSpanXBL = new System.Windows.Forms.TextBox();
            this.label23 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.toolTip_Grid = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip_Column = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip_ColumnTag = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip_Beam = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip_BeamLineTag = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip_BeamSiteTag = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip_FloorAdd = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip_Wall = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.SuspendLayout();

            this.button_ClearLayer.Click += new System.EventHandler(this.button_ClearLayer_Click);
            this.button_GridLayer.Click += new System.EventHandler(this.button_GridLayer_Click);
            this.checkBox_GenCol.CheckedChanged += new System.EventHandler(this.checkBox_GenCol_CheckedChanged);
            this.checkBox_GenBeam.CheckedChanged += new System.EventHandler(this.checkBox_GenBream_CheckedChanged);
            this.checkBox_GenWall.CheckedChanged += new System.EventHandler(this.checkBox_GenWall_CheckedChanged);
            this.button_ColumnLayer.Click += new System.EventHandler(this.button_ColumnLayer_Click);
            this.button_ColumnTagLayer.Click += new System.EventHandler(this.button_ColumnTagLayer_Click);
            this.button_BeamLayer.Click += new System.EventHandler(this.button__BeamLayer_Click);
            this.button_BeamTagLayer.Click += new System.EventHandler(this.button_BeamTagLayer_Click);
            this.button__BeamSiteTagLayer.Click += new System.EventHandler(this.button__BeamSiteTagLayer_Click);
            this.button_WallLayer.Click += new System.EventHandler(this.button_WallLayer_Click);
            this.button_del.Click += new System.EventHandler(this.button_del_Click);
            this.button_Add.Click += new System.EventHandler(this.button_Add_Click);
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            this.button_Parameter.Click += new System.EventHandler(this.button_Parameter_Click);
            this.button_MaxColumn.Click += new System.EventHandler(this.button_MaxColumn_Click);
            this.button_MaxWall.Click += new System.EventHandler(this.button_MaxWall_Click);
            this.button_MaxBeamTag.Click += new System.EventHandler(this.button_MaxBeamTag_Click);
            this.button_MaxBeam.Click += new System.EventHandler(this.button_MaxBeam_Click);

            this.Controls.AddRange(new System.Windows.Forms.Control[]
            {
                this.button_ClearLayer, this.textBox_GridLayer, this.label1, this.button_GridLayer,
                this.checkBox_GenCol, this.checkBox_GenBeam, this.checkBox_GenWall, this.label2,
                this.textBox_ColumnLayer, this.panel_Col, this.button_ColumnLayer, this.textBox_ColTagLayer,
                this.label3, this.button_ColumnTagLayer, this.panel_Beam, this.textBox_BeamLineLayer,
                this.textBox_BeamLayer, this.label4, this.label5, this.button_BeamTagLayer,
                this.button_BeamLayer, this.textBox_OnsiteBeamTagLayer, this.label6, this.button__BeamSiteTagLayer,
                this.panel_Wall, this.textBox_WallLayer, this.label8, this.button_WallLayer,
                this.label7, this.textBox_UpDown, this.label9, this.label10,
                this.label11, this.textBox_LLSize, this.label12, this.panel_SourceGrid,
                this.label13, this.button_del, this.button_Add, this.button_Cancel,
                this.button_OK, this.button_Parameter, this.groupBox_ParaMeter, this.label14,
                this.textBox_MaxColumn, this.button_MaxColumn, this.label15, this.label21,
                this.label17, this.textBox_MaxWall, this.textBox_MaxBeam, this.label20,
                this.textBox_MaxOnsiteBeamTag, this.label19, this.label16, this.button_MaxWall,
                this.button_MaxBeamTag, this.button_MaxBeam, this.label18, this.label22,
                this.label26, this.textBox_MaxSpanXBL, this.label23, this.label25,
                this.label24, this.groupBox1
            });
            this.Load += new System.EventHandler(this.FormStru_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormStru_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

    }
}
