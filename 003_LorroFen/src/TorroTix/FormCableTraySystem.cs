/*
 * Windows Forms dialog that binds cable tray layers from an imported CAD drawing and builds or
 * measures cable tray models through a modeless Revit external event. Layer buttons store a
 * selector in m_buttonClickIndex and queue SelectLayer, which puts the picked geometry's graphics
 * style id into a text box, the CableTraySystemParas singleton and m_HideLayers. On load the form
 * fills the tray type, level and alignment lists and reads two saved options from an XML settings
 * file. The generate button checks the input, copies it into CableTraySystemParas, calls RegisteE
 * and queues GenCabelTrayModel, and writes the XML settings back on every exit. GenCabelTrayModel
 * constructs CableTraySystem, then restores hidden layers and either closes the form or re-enables
 * its buttons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB.Events;
using ToolCommon;
using BRABETRA;
using UI.Public.Helper;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.LinkedDwg;

namespace TorroTix
{
    /// <summary>
    /// 由图纸生成桥架模型
    /// </summary>
    public class FormCableTraySystem : GLSBaseForm
    {
        //全局变量
        private Document m_doc;                                         //当前项目文件
        /// <summary>
        /// Raised after CurrMethod is set; its UIApplication and IsFinished are also used by the
        /// close, clear and generate handlers.
        /// </summary>
        private ModalLessEventWrap m_modelLessEvent;                                            //事件
        /// <summary>
        /// Selector read by SelectLayer: 1 line layer, 2 text layer, 3 tag layer; any other value
        /// makes SelectLayer do nothing.
        /// </summary>
        private int m_buttonClickIndex;                                  //按钮点击事件
        /// <summary>
        /// Last picked import instance; each layer button resets it to null before a new pick.
        /// </summary>
        private ImportInstance m_dwgInst;                                //加载的Dwg对象实例
        /// <summary>
        /// Graphics style ids, without duplicates, of picked layers; passed with true on close and
        /// with false by UnHideLayers.
        /// </summary>
        private List<string> m_HideLayers;                               //设置隐藏的图层
        private Autodesk.Revit.DB.View m_activeView;                     //用户活动视图
        private List<CableTrayType> m_CableTrayTypeList;                 //需求绘制的桥架类型
        private List<Level> m_LevelList;                                //有效的标高
        private XYZ m_ClickPt;


        //初始化
        public FormCableTraySystem()
        {
            InitializeComponent();
            this.Span = 50;
            this.ShowInTaskbar = false;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            m_buttonClickIndex = 0;

            m_HideLayers = new List<string>();
        }


        //文档
        public Document ActiveDoc { set { m_doc = value; } }


        //CAD图纸所在视图
        public Autodesk.Revit.DB.View ActiveView { get { return m_activeView; } }

        //模型用事件
        public ModalLessEventWrap ModalLessEventWrap { set { m_modelLessEvent = value; } }


        //由CAD文件导入Revit的对象实例
        public ImportInstance DwgInstance { get { return m_dwgInst; } }

        //隐藏的图层
        public List<string> HideLayers { get { return m_HideLayers; } }



        //返回模型参数
        public Object ModelParas
        {
            get
            {
                // Groups the raw control texts into layer bindings, generation settings and
                // cascade settings; nothing is parsed or checked here.
                object mp = new
                {
                    层绑定 = new
                    {
                        线条层 = this.textBox_CableLayer.Text,
                        文字层 = this.textBox_TextLayer.Text,
                        标注层 = this.textBox_LineTagLayer.Text,
                    },
                    生成参数 = new
                    {
                        默认绘制类型 = this.comboBox_CableType.Text,
                        默认参照标高 = this.comboBox_Level.Text,
                        默认对齐方式 = this.comboBox_AlignType.Text,
                        默认顶高程 = this.textBox_CabletrayDefaultAllOffset.Text,
                        桥架高度 = this.textBox_CableTrayDefaultHeight.Text,
                        桥架宽度 = this.textBox_CableTrayDefaultWidth.Text
                    },
                    级联重生成参数 = new
                    {
                        是否有带连接链接 = this.checkBox_Link.Checked,
                        级联识别判断最大距离 = this.textBox_LinkedMaxLength.Text
                    }

                };
                return mp;
            }
        }



        //选择对应图层
        public void SelectLayer(UIApplication uiapp)
        {
            // Passed empty to every selection filter, together with File_DWG.
            List<String> names = new List<string>();
            Document curdoc = uiapp.ActiveUIDocument.Document;
            Selection sel = uiapp.ActiveUIDocument.Selection;

            try
            {
                // Only selector 1 hides the form before picking; selectors 2 and 3 pick with its
                // visibility unchanged, and every branch shows it afterwards.
                if (m_buttonClickIndex == 1)
                {
                    this.Visible = false;
                    Reference hobj = sel.PickObject(ObjectType.Element, new CADLayerSelectionFilter(curdoc,this.File_DWG, names), "请选择风管绘制图层");
                    // The picked element must be an ImportInstance; otherwise nothing is stored.
                    if (null != hobj && null != curdoc.GetElement(hobj) as ImportInstance)
                    {
                        m_dwgInst = (ImportInstance)curdoc.GetElement(hobj);
                        // Stores the numeric graphics style id as text, e.g. id 4711 becomes
                        // "4711".
                        this.textBox_CableLayer.Text = ((GeometryObject)(m_dwgInst.GetGeometryObjectFromReference(hobj)))?.GraphicsStyleId.IntegerValue.ToString();

                        // Stored in the singleton so FormCableTraySystem_Load shows it the next
                        // time.
                        CableTraySystemParas.Instance.CableLayerName = this.textBox_CableLayer.Text;
                        //设置图层
                        if (!m_HideLayers.Contains(this.textBox_CableLayer.Text))
                        {
                            m_HideLayers.Add(this.textBox_CableLayer.Text);
                        }

                    }
                    this.Visible = true;
                    this.Focus();
                    return;
                }
                if (m_buttonClickIndex == 2)
                {
                    Reference hobj = sel.PickObject(ObjectType.Element, new CADTextLayerSelectionFilter(curdoc, this.File_DWG, names), "请选择风管文字标注图层");
                    if (null != hobj && null != curdoc.GetElement(hobj) as ImportInstance)
                    {
                        m_dwgInst = (ImportInstance)curdoc.GetElement(hobj);
                        this.textBox_TextLayer.Text = ((GeometryObject)(m_dwgInst.GetGeometryObjectFromReference(hobj)))?.GraphicsStyleId.IntegerValue.ToString();

                        CableTraySystemParas.Instance.TextLayerName = this.textBox_TextLayer.Text;
                        //设置图层
                        if (!m_HideLayers.Contains(this.textBox_TextLayer.Text))
                        {
                            m_HideLayers.Add(this.textBox_TextLayer.Text);
                        }

                    }
                    this.Visible = true;
                    this.Focus();
                    return;
                }

                if (m_buttonClickIndex == 3)
                {
                    Reference hobj = sel.PickObject(ObjectType.Element, new CADTextLayerSelectionFilter(curdoc, this.File_DWG, names), "请选择风管标注图层");
                    if (null != hobj && null != curdoc.GetElement(hobj) as ImportInstance)
                    {
                        m_dwgInst = (ImportInstance)curdoc.GetElement(hobj);
                        this.textBox_LineTagLayer.Text = ((GeometryObject)(m_dwgInst.GetGeometryObjectFromReference(hobj)))?.GraphicsStyleId.IntegerValue.ToString();

                        CableTraySystemParas.Instance.LineTagLayerName = this.textBox_LineTagLayer.Text;
                        //设置图层
                        if (!m_HideLayers.Contains(this.textBox_LineTagLayer.Text))
                        {
                            m_HideLayers.Add(this.textBox_LineTagLayer.Text);
                        }


                    }
                    this.Visible = true;
                    this.Focus();
                    return;
                }

            }
            catch (Exception ex)
            {
                // Only an exception of exactly this type restores the form; others are swallowed
                // here.
                if (ex.GetType() == typeof(Autodesk.Revit.Exceptions.OperationCanceledException))
                {
                    this.Visible = true;
                    this.Focus();
                    return;
                }
            }

        }

        //主程序生成桥架模型方法
        private void GenCabelTrayModel(UIApplication uiapp)
        {
            TransactionGroup TransGroup = null;
            try
            {
           
                // Constructed for its effects and then discarded; the transaction group is passed
                // as null.
                new CableTraySystem(uiapp, TransGroup);
            }
            catch (Exception ex)
            {
                // A cancellation shows the form and then falls through to the rollback and message
                // below; a GeometryNotFoundException returns quietly, but finally still runs.
                if (ex.GetType() == typeof(Autodesk.Revit.Exceptions.OperationCanceledException))
                {
                    this.Visible = true;
                    this.Focus();
                }
                else if (ex.GetType() == typeof(GeometryNotFoundException))
                {
                    TransGroup?.RollBack();
                    return;
                }
                m_doc.Application.FailuresProcessing -= PipeSystemHelper.application_FailureProcessing;
                TransGroup?.RollBack();
                MessageBox.Show(this, ex.ToString());

            }
            finally
            {
                // On every outcome, layers are restored before the form is closed or its buttons
                // are re-enabled.
                UnHideLayers(uiapp);
                CloseForm(uiapp);
            }
        }
        //主程序-取消隐藏CAD图层
        private void UnHideLayers(UIApplication uiapp)
        {
            try
            {
                LinkedDwgHelper.SetDisplayLayerHidden(uiapp, this.m_dwgInst, false, this.HideLayers);

            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.ToString(), "提示");
            }
        }

        //主程序-关闭窗体
        private void CloseForm(UIApplication uiapp)
        {
            // Off the UI thread the form stays open and ChangeButtons(true) marshals back to
            // restore the buttons; on the UI thread it closes, which runs the FormClosed handler.
            if (base.InvokeRequired)
            {
                ChangeButtons(true);
                return;
            }
            this.Close();
        }

        //设置默认值
        private void FormCableTraySystem_Load(object sender, EventArgs e)
        {
            // If Single was unchecked, this fires its handler, which disables the cascade distance
            // and clears the fitting checkbox.
            this.radioButton_Single.Checked = true;

            this.textBox_CableLayer.Text = CableTraySystemParas.Instance.CableLayerName;
            this.textBox_TextLayer.Text = CableTraySystemParas.Instance.TextLayerName;
            this.textBox_LineTagLayer.Text = CableTraySystemParas.Instance.LineTagLayerName;

            // Overwritten by ReadConfig further down when the settings file has these nodes.
            this.checkBox_Link.Checked = true;
            this.textBox_LinkedMaxLength.Text = "300";

            // m_doc must be set through ActiveDoc before the form loads; it is used for families
            // here and for levels below.
            FamilyHelper fh = new FamilyHelper(this.m_doc);
            // Each tuple becomes a CableTrayTypeInfo with Item1 as Name and Item2 as UrlAdd, and
            // only four fixed tray names are kept, so the list may be shorter than the families
            // found, or empty.
            var cabletrayinfo = fh.GetFamiliesWithConfigInfo("抗震支架");
            CableTraySystemParas.Instance.CableTrayTypeInfos = cabletrayinfo
                        .Select(x =>
                        {
                            var tt = new CableTrayTypeInfo();
                            tt.Name = x.Item1;
                            tt.UrlAdd = x.Item2;
                            return tt;
                        })
                        .Where(x => x.Name == "桥架" || x.Name == "电缆桥架" || x.Name == "带配件的电缆桥架" || x.Name == "梯级式电缆桥架")
                        .ToList();

            CableTraySystemParas.Instance.CableTypes = CableTraySystemParas.Instance.CableTrayTypeInfos.Select(x => x.Name).ToArray();
            CableTraySystemParas.Instance.Levels = LevelUtil.LoadLevels(this.m_doc).Select(x => x.Name).ToArray();
            // The two alignment choices are fixed here; ReadConfig does not change them.
            CableTraySystemParas.Instance.CableFitingTypes = new string[2] { "直线", "弯头" };


            this.pictureBox1.Image = Properties.Resources.bTU;

            this.textBox_CableTrayDefaultHeight.Text = "60";
            this.textBox_CableTrayDefaultWidth.Text = "200";

            ReadConfig();
            // Both values come from the singleton and may hold values from an earlier run.
            var trayType = CableTraySystemParas.Instance.DrawCableTrayType;
            var align = CableTraySystemParas.Instance.CableTrayAlignType;
            this.comboBox_CableType.Items.AddRange(CableTraySystemParas.Instance.CableTrayTypeInfos.Select(n => (object)n.Name).ToArray());
            // IndexOf gives -1 when the saved type is not listed, and SelectedIndex -1 leaves the
            // box with no selection.
            this.comboBox_CableType.SelectedIndex = this.comboBox_CableType.Items.IndexOf(trayType);
            this.comboBox_Level.Items.AddRange(CableTraySystemParas.Instance.Levels.Select(n => (object)n).ToArray());
            // Setting index 0 throws ArgumentOutOfRangeException when the document has no levels.
            this.comboBox_Level.SelectedIndex = 0;

            this.comboBox_AlignType.Items.AddRange(CableTraySystemParas.Instance.CableFitingTypes.Select(n => (object)n).ToArray());
            this.comboBox_AlignType.SelectedIndex = this.comboBox_AlignType.Items.IndexOf(align);
        }

        //读取默认配置
        private void ReadConfig()
        {
            try
            {
                // Path of the settings file, read for two nodes; each is applied only when
                // GetNodePath reports it found, otherwise true and "300" stay.
                string path = VersionUtil.ReadPath() + ParametricComponents.ExportSetting;
                
                bool isLink = true;
                string lmaxllen = "300";
                if (path != "")
                {
                    // Convert.ToBoolean takes "True" or "False" in any case; other text throws,
                    // and the empty catch then skips both assignments, so the controls keep their
                    // values from Load.
                    if (XMLHelper.GetNodePath(path, @"桥架系统上的是否判断外部连接链接", out string linkText)) isLink = Convert.ToBoolean(linkText);
                    if (XMLHelper.GetNodePath(path, @"桥架系统上的是级联时最大寻找连接点的距离", out string maxLengthText)) lmaxllen = maxLengthText;
                }
                this.checkBox_Link.Checked = isLink;
                this.textBox_LinkedMaxLength.Text = lmaxllen;
            }
            catch { }
        }

        //修改配置文件
        private void WriteConfig()
        {
            try
            {
                string xmlPath = VersionUtil.ReadPath() + ParametricComponents.ExportSetting;
                // Only an existing file is updated; the distance node is written only if the link
                // node write succeeds, and all errors are swallowed.
                if (System.IO.File.Exists(xmlPath))
                {
                    if (XMLHelper.SetNodePath(xmlPath, @"桥架系统上的是否判断外部连接链接", this.checkBox_Link.Checked.ToString()))
                        XMLHelper.SetNodePath(xmlPath, @"桥架系统上的是级联时最大寻找连接点的距离",
                                                         this.textBox_LinkedMaxLength.Text);
                }
            }
            catch { }
        }

        //动态修改按钮控件的事件
        public void ChangeButtons(bool Enabled)
        {
            // Re-enters itself on the UI thread through Invoke, then enables or disables the close
            // and generate buttons and swaps the generate caption between its idle and busy text.
            if (base.InvokeRequired)
            {
                base.Invoke(new Action<bool>(this.ChangeButtons), Enabled);
                return;
            }
            this.btn_Close.Enabled = Enabled;
            this.button_GenRevitModel.Enabled = Enabled;
            this.button_GenRevitModel.Text = (Enabled ? "快速生成" : "生成中...");
        }

        //窗体关闭控制事件
        private void FormCableTraySystem_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                // The recorded layers are passed with true only when an instance is held;
                // IsFinished is set in either case.
                if (m_dwgInst != null)
                {
                    LinkedDwgHelper.SetDisplayLayerHidden(m_modelLessEvent.UIApplication, m_dwgInst, true,  m_HideLayers);
                }

                m_modelLessEvent.IsFinished = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.ToString(), "提示");
            }
        }

        #region 控件事件
        //单击生成桥架模型按钮：将通过CAD图纸生成桥架模型
        private void button_GenRevitModel_Click(object sender, EventArgs e)
        {
            try
            {

            // Layer and combo values are stored before any check, so they stay even when a check
            // below returns.
            CableTraySystemParas.Instance.ActiveView = m_activeView;
            CableTraySystemParas.Instance.CableLayerName = this.textBox_CableLayer.Text;
            CableTraySystemParas.Instance.TextLayerName = this.textBox_TextLayer.Text;
            CableTraySystemParas.Instance.LineTagLayerName = this.textBox_LineTagLayer.Text;

            CableTraySystemParas.Instance.RadioBoxSinglecChecked = this.radioButton_Single.Checked == true;
            CableTraySystemParas.Instance.CableTrayType = this.comboBox_CableType.Text;
            CableTraySystemParas.Instance.CableTrayLevel = this.comboBox_Level.Text;
            CableTraySystemParas.Instance.CableTrayAlignType = this.comboBox_AlignType.Text;
            // A null result from ConvertStringToNullableDouble becomes 0. Height, width and max
            // length must be numeric; otherwise a message is shown and nothing is generated, and
            // finally still writes the config.
            CableTraySystemParas.Instance.CableTrayAIO = this.textBox_CabletrayDefaultAllOffset.Text?.ConvertStringToNullableDouble() ?? 0;
            if (!int.TryParse(this.textBox_CableTrayDefaultHeight.Text, out int trayHeight) ||
                    !int.TryParse(this.textBox_CableTrayDefaultWidth.Text, out int trayWidth) ||
                    !double.TryParse(this.textBox_LinkedMaxLength.Text, out double linkedMaxLength))
            {
                MessageBox.Show("桥架高度、宽度应为整数，级联距离应为数字。");
                return;
            }
            // The || chain stops at the first failed parse, e.g. a height of "6a" shows the
            // message without parsing width or distance.
            CableTraySystemParas.Instance.CableTrayDefaultHeight = trayHeight;
            CableTraySystemParas.Instance.CableTrayDefaultWidth = trayWidth;

            CableTraySystemParas.Instance.IsLinked = this.checkBox_Link.Checked == true;
            CableTraySystemParas.Instance.LinkedMaxLength = linkedMaxLength;
            // Scale is true only in double-line mode.
            CableTraySystemParas.Instance.Scale = (this.radioButton_Double.Checked == true);
            CableTraySystemParas.Instance.IsHaveFitting = this.checkBox_HaveFitting.Checked;
            // Runs before the layer checks below, so it has already run when a check rejects the
            // input.
            CableTraySystemParas.Instance.RegisteE();

            // A line layer is always required; in double-line mode at least one of the text or tag
            // layers is required too.
            if (CableTraySystemParas.Instance.CableLayerName.IsNullOrWhiteSpace())
            {
                MessageBox.Show("应包含CAD图层带有线的桥架。");
                return;
            }
            if (!this.radioButton_Single.Checked && CableTraySystemParas.Instance.TextLayerName.IsNullOrWhiteSpace() &&
                    CableTraySystemParas.Instance.LineTagLayerName.IsNullOrWhiteSpace())
            {
                MessageBox.Show("从原理上包含标注图层，若不包含任意标注图层，将无法判断直线与弯头的端点连接。");
                return;
            }
            

            // Buttons are disabled before queueing; CloseForm restores them when GenCabelTrayModel
            // ends off the UI thread, otherwise the form closes.
            ChangeButtons(false);
            this.Visible = false;
            ExternalProject.Insatance.CurrMethod = GenCabelTrayModel;
            m_modelLessEvent.CurrUIApplication = m_modelLessEvent.UIApplication;
            m_modelLessEvent.Raise();
            }
            finally
            {
                // Runs on every exit from this handler, including failed checks, saving the link
                // checkbox and the distance text as they are.
                WriteConfig();
            }
        }

        //单击关闭：取消并关闭窗体
        private void btn_Close_Click(object sender, EventArgs e)
        {
            // Restores layers and closes; the close handler then passes the same ids with true if
            // an instance is held.
            UnHideLayers(m_modelLessEvent.UIApplication);
            this.Close();
        }

        //选择桥架图层
        private void button_SelCableLayer_Click(object sender, EventArgs e)
        {
            // Drops the previous instance, sets selector 1 and queues SelectLayer; for this
            // selector the form is hidden inside SelectLayer.
            this.m_dwgInst = null;
            m_buttonClickIndex = 1;
            ExternalProject.Insatance.CurrMethod = SelectLayer;
            m_modelLessEvent.Raise();
        }

        //选择桥架文本图层
        private void button_SelTextLayer_Click(object sender, EventArgs e)
        {
            this.m_dwgInst = null;
            // Selector 2: text layer.
            m_buttonClickIndex = 2;
            ExternalProject.Insatance.CurrMethod = SelectLayer;
            m_modelLessEvent.Raise();
        }

        //选择桥架标注图层
        private void button_SelLineTagLayer_Click(object sender, EventArgs e)
        {
            this.m_dwgInst = null;
            // Selector 3: tag layer.
            m_buttonClickIndex = 3;
            ExternalProject.Insatance.CurrMethod = SelectLayer;
            m_modelLessEvent.Raise();
        }

        //单击单管绘制显示对应的单选按钮框的状态值
        private void radioButton_Single_CheckedChanged(object sender, EventArgs e)
        {
            // Single-line mode disables the cascade distance and its label and unchecks fittings;
            // double-line mode enables them and checks fittings.
            this.textBox_LinkedMaxLength.Enabled = this.radioButton_Single.Checked != true;
            this.label11.Enabled = this.radioButton_Single.Checked != true;
            this.checkBox_HaveFitting.Checked = this.radioButton_Single.Checked != true;
        }

        //清除对应参数选项
        private void button_ClearLayer_Click(object sender, EventArgs e)
        {
            // Layers are restored first; m_HideLayers keeps its ids.
            UnHideLayers(m_modelLessEvent.UIApplication);

            this.textBox_CableLayer.Text = "";
            this.textBox_TextLayer.Text = "";
            this.textBox_LineTagLayer.Text = "";
            this.textBox_CabletrayDefaultAllOffset.Text = "";
            this.textBox_CableTrayDefaultWidth.Text = "";
            this.textBox_CableTrayDefaultHeight.Text = "";
            this.textBox_LinkedMaxLength.Text = "";
            this.label11.Enabled = true;
            this.textBox_LinkedMaxLength.Enabled = true;
            // Index 0 throws ArgumentOutOfRangeException if a box is empty, e.g. when no tray
            // family matched the four names.
            this.comboBox_AlignType.SelectedIndex = 0;
            this.comboBox_CableType.SelectedIndex = 0;
            this.comboBox_Level.SelectedIndex = 0;
            this.radioButton_Single.Checked = true;
            // Unchecked here, while Load and ReadConfig default it to true.
            this.checkBox_Link.Checked = false;
        }

        //单击测量选项
        private void button_Measure_Click(object sender, EventArgs e)
        {
            // Queues Measure without hiding the form or resetting the picked instance.
            ExternalProject.Insatance.CurrMethod = Measure;
            m_modelLessEvent.Raise();
        }

        //测量桥架
        private void Measure(UIApplication uiapp)
        {

            // The same parameters as for generation, but parsing uses Convert and sits before the
            // try, so a blank or non-numeric height, width or distance throws FormatException
            // before RegisteE runs.
            CableTraySystemParas.Instance.ActiveView = m_activeView;

            CableTraySystemParas.Instance.CableLayerName = this.textBox_CableLayer.Text;
            CableTraySystemParas.Instance.TextLayerName = this.textBox_TextLayer.Text;
            CableTraySystemParas.Instance.LineTagLayerName = this.textBox_LineTagLayer.Text;

            CableTraySystemParas.Instance.RadioBoxSinglecChecked = this.radioButton_Single.Checked == true;
            CableTraySystemParas.Instance.CableTrayType = this.comboBox_CableType.Text;
            CableTraySystemParas.Instance.CableTrayLevel = this.comboBox_Level.Text;
            CableTraySystemParas.Instance.CableTrayAlignType = this.comboBox_AlignType.Text;
            CableTraySystemParas.Instance.CableTrayAIO = this.textBox_CabletrayDefaultAllOffset.Text?.ConvertStringToNullableDouble() ?? 0;
            CableTraySystemParas.Instance.CableTrayDefaultHeight = Convert.ToInt32(this.textBox_CableTrayDefaultHeight.Text);
            CableTraySystemParas.Instance.CableTrayDefaultWidth = Convert.ToInt32(this.textBox_CableTrayDefaultWidth.Text);

            CableTraySystemParas.Instance.IsLinked = this.checkBox_Link.Checked == true;
            CableTraySystemParas.Instance.LinkedMaxLength = Convert.ToDouble(this.textBox_LinkedMaxLength.Text);
            CableTraySystemParas.Instance.Scale = (this.radioButton_Double.Checked == true);
            CableTraySystemParas.Instance.IsHaveFitting = this.checkBox_HaveFitting.Checked;
            // The outer finally pairs RegisteE with DeactivateE, so it runs on the validation
            // returns and when construction fails.
            try
            {
                CableTraySystemParas.Instance.RegisteE();
                if (CableTraySystemParas.Instance.CableLayerName.IsNullOrWhiteSpace())
                {
                    MessageBox.Show("应包含CAD图层带有线的桥架。");
                    return;
                }
                if (!this.radioButton_Single.Checked && CableTraySystemParas.Instance.TextLayerName.IsNullOrWhiteSpace() &&
                        CableTraySystemParas.Instance.LineTagLayerName.IsNullOrWhiteSpace())
                {
                    MessageBox.Show("从原理上包含标注图层或轴网，若不包含任意标注图层与轴网，将无法判断直线与弯头的端点连接。");
                    return;
                }
                try
                {
                    TransactionGroup TransGroup = null;
                    // Constructed with a third argument of true, unlike GenCabelTrayModel; an
                    // exception shows its stack trace as the text and its message as the caption.
                    new CableTraySystem(uiapp, TransGroup, true);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.StackTrace, ex.Message);
                    return;
                }
            }
            finally
            {
                CableTraySystemParas.DeactivateE();  
            }
        }
        #endregion

        //设置控件的禁用与启用
        private void radioButton_Double_CheckedChanged(object sender, EventArgs e)
        {
            // Double-line mode disables and unchecks the link checkbox; the last line keeps Single
            // opposite to Double, which fires Single's handler when it changes.
            if (this.radioButton_Double.Checked != true)
            {
                checkBox_Link.Enabled = true;
            }
            else
            {
                checkBox_Link.Enabled = false;
                checkBox_Link.Checked = false;
            }
            this.radioButton_Single.Checked = !this.radioButton_Double.Checked;
        }

        #region 窗体控件
        /// <summary>
        /// Container that owns components needing disposal; disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox comboBox_Level;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBox_CableType;
        private System.Windows.Forms.Button btn_Close;
        private System.Windows.Forms.Button button_GenRevitModel;
        private System.Windows.Forms.TextBox textBox_ProgressInfo;
        private System.Windows.Forms.Button button_SelCableLayer;
        private System.Windows.Forms.TextBox textBox_CableLayer;
        private System.Windows.Forms.Label label_Layer;
        private System.Windows.Forms.RadioButton radioButton_Single;
        private System.Windows.Forms.RadioButton radioButton_Double;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox_TextLayer;
        private System.Windows.Forms.Button button_SelTextLayer;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox_LineTagLayer;
        private System.Windows.Forms.Button button_SelLineTagLayer;
        private System.Windows.Forms.ComboBox comboBox_AlignType;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox textBox_CabletrayDefaultAllOffset;
        private System.Windows.Forms.Label label_Info;
        private System.Windows.Forms.TextBox textBox_CableTrayDefaultHeight;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBox_CableTrayDefaultWidth;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox checkBox_Link;
        private System.Windows.Forms.Button button_ClearLayer;
        private System.Windows.Forms.TextBox textBox_LinkedMaxLength;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button button_Measure;
        private System.Windows.Forms.CheckBox checkBox_HaveFitting;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, wires the click, CheckedChanged, Load and FormClosed handlers, and
        /// brackets pictureBox1 with BeginInit and EndInit.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label5 = new System.Windows.Forms.Label();
            this.comboBox_Level = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBox_CableType = new System.Windows.Forms.ComboBox();
            this.btn_Close = new System.Windows.Forms.Button();
            this.button_GenRevitModel = new System.Windows.Forms.Button();
            this.textBox_ProgressInfo = new System.Windows.Forms.TextBox();
            this.button_SelCableLayer = new System.Windows.Forms.Button();
            this.textBox_CableLayer = new System.Windows.Forms.TextBox();
            this.label_Layer = new System.Windows.Forms.Label();
            this.radioButton_Single = new System.Windows.Forms.RadioButton();
            this.radioButton_Double = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox_TextLayer = new System.Windows.Forms.TextBox();
            this.button_SelTextLayer = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox_LineTagLayer = new System.Windows.Forms.TextBox();
            this.button_SelLineTagLayer = new System.Windows.Forms.Button();
            this.comboBox_AlignType = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.textBox_CabletrayDefaultAllOffset = new System.Windows.Forms.TextBox();
            this.label_Info = new System.Windows.Forms.Label();
            this.textBox_CableTrayDefaultHeight = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textBox_CableTrayDefaultWidth = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.checkBox_Link = new System.Windows.Forms.CheckBox();
            this.button_ClearLayer = new System.Windows.Forms.Button();
            this.textBox_LinkedMaxLength = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.button_Measure = new System.Windows.Forms.Button();
            this.checkBox_HaveFitting = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();

            this.btn_Close.Click += new System.EventHandler(this.btn_Close_Click);
            this.button_GenRevitModel.Click += new System.EventHandler(this.button_GenRevitModel_Click);
            this.button_SelCableLayer.Click += new System.EventHandler(this.button_SelCableLayer_Click);
            this.radioButton_Single.CheckedChanged += new System.EventHandler(this.radioButton_Single_CheckedChanged);
            this.radioButton_Double.CheckedChanged += new System.EventHandler(this.radioButton_Double_CheckedChanged);
            this.button_SelTextLayer.Click += new System.EventHandler(this.button_SelTextLayer_Click);
            this.button_SelLineTagLayer.Click += new System.EventHandler(this.button_SelLineTagLayer_Click);
            this.button_ClearLayer.Click += new System.EventHandler(this.button_ClearLayer_Click);
            this.button_Measure.Click += new System.EventHandler(this.button_Measure_Click);

            this.Controls.AddRange(new System.Windows.Forms.Control[]
            {
                this.label5, this.comboBox_Level, this.label1, this.comboBox_CableType,
                this.btn_Close, this.button_GenRevitModel, this.textBox_ProgressInfo, this.button_SelCableLayer,
                this.textBox_CableLayer, this.label_Layer, this.radioButton_Single, this.radioButton_Double,
                this.label2, this.textBox_TextLayer, this.button_SelTextLayer, this.label3,
                this.textBox_LineTagLayer, this.button_SelLineTagLayer, this.comboBox_AlignType, this.label11,
                this.textBox_CabletrayDefaultAllOffset, this.label_Info, this.textBox_CableTrayDefaultHeight, this.label4,
                this.textBox_CableTrayDefaultWidth, this.label6, this.label7, this.checkBox_Link,
                this.button_ClearLayer, this.textBox_LinkedMaxLength, this.label8, this.pictureBox1,
                this.button_Measure, this.checkBox_HaveFitting
            });
            this.Load += new System.EventHandler(this.FormCableTraySystem_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormCableTraySystem_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
