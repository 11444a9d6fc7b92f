/*
 * Lets the user choose CAD layer names and options for building a structural model from an
 * imported CAD drawing in Revit, then starts that build. FormStru_Load fills the boxes from
 * Settings, and StruModelConfig.xml overrides them when that file exists. Each layer button hands
 * an Action<UIApplication> to m_modelLessEvent.Raise. That action hides the form, lets the user
 * pick in the view through SelectLayer, and writes the layer name back. Confirmed names build up
 * in m_HideLayers, which the parameter and element dialogs also receive. ActiveDoc and
 * ModalLessEventWrap must be set before the form loads, because Load and every handler use m_doc
 * or m_modelLessEvent. OK checks the inputs, generates the model, restores layer visibility
 * according to the settings, and closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TorroTix.Commands;
using SourceGrid;
using Settings = TorroTix.Properties.Settings;

namespace TorroTix
{
    public partial class FormStru : BRABETRA.RenleVio
    {
        /// <summary>
        /// InitGrid creates this during Load with four columns, the first one fixed.
        /// button_Parameter_Click clears its rows, and button_del_Click removes rows from it.
        /// </summary>
        private SourceGrid.Grid m_grid;
        /// <summary>
        /// The document the form reads and changes, set through ActiveDoc. SelectLayer and
        /// FormStru_Load make all their layer visibility calls on its ActiveView.
        /// </summary>
        Document m_doc;
        /// <summary>
        /// Receives every action that touches Revit. Each button handles a false result from Raise
        /// in its own way: a message, focusing Parent, or an empty block.
        /// </summary>
        ModalLessEventWrap m_modelLessEvent = null;
        /// <summary>
        ///     当前点击的按键序号,用以区分是哪个按键触发的
        /// </summary>
        int m_buttonClickIndex = 0;
        int m_FromHeight;

        /// <summary>
        /// This property is write-only, so the caller must set it before Load runs.
        /// </summary>
        public Document ActiveDoc { set { m_doc = value; } }
        /// <summary>
        /// This property is write-only. Every button handler dereferences the wrapper, so it must
        /// be set before the form is shown.
        /// </summary>
        public ModalLessEventWrap ModalLessEventWrap { set { m_modelLessEvent = value; } }

        /// <summary>
        /// Handed on unchanged to FormParameters and the element dialogs through DwgInstance.
        /// FormStru_Load reads its Category whenever m_HideLayers has entries.
        /// </summary>
        ImportInstance m_dwgInst;
        /// <summary>
        /// button_Parameter_Click and button_Add_Click read this when they pass the CAD instance to
        /// another dialog.
        /// </summary>
        public ImportInstance DwgInstance { get { return m_dwgInst; } }
        Autodesk.Revit.DB.View m_activeView;
        public Autodesk.Revit.DB.View ActiveView { get { return m_activeView; } }

        /// <summary>
        /// Layer names confirmed by the second pick in SelectLayer, each held once. SelectLayer and
        /// FormStru_Load hide every listed layer again, and the sub-dialogs receive this same list
        /// object through HideLayers.
        /// </summary>
        List<string> m_HideLayers = new List<string>();
        public List<string> HideLayers { get { return m_HideLayers; } }

        /// <summary>
        /// Builds a new anonymous object on each read. Every box value is an unparsed string and
        /// the three check box states are bools. Callers read it by property name, and they must
        /// parse values such as MaxColumn or LLSize themselves.
        /// </summary>
        public object ModelParas
        {
            get
            {
                return new
                {
                    GridLayer = textBox_GridLayer.Text,
                    ColLayer = textBox_ColumnLayer.Text,
                    ColTagLayer = textBox_ColTagLayer.Text,
                    BeamLayer = textBox_BeamLayer.Text,
                    BeamLineTagLayer = textBox_BeamLineLayer.Text,
                    BeamSiteTagLayer = textBox_OnsiteBeamTagLayer.Text,
                    WallLayer = textBox_WallLayer.Text,

                    GenBeam = checkBox_GenBeam.Checked,
                    GenCol = checkBox_GenCol.Checked,
                    GenWall = checkBox_GenWall.Checked,

                    FloorAdd = textBox_UpDown.Text,
                    MaxColumn = textBox_MaxColumn.Text,
                    MaxWall = textBox_MaxWall.Text,
                    MaxBeam = textBox_MaxBeam.Text,
                    MaxBeamTag = textBox_MaxOnsiteBeamTag.Text,
                    LLSize = textBox_LLSize.Text,
                    MaxSpanXBL = textBox_MaxSpanXBL.Text,
                }
                ;
            }
        }

        public FormStru()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Picking takes two steps. The first pick chooses a CAD instance and changes one layer's
        /// visibility. The second pick confirms it, and only then is the layer name recorded in
        /// m_HideLayers. The name is returned for the box of the button that started the pick.
        /// </summary>
        public string SelectLayer(UIApplication uiapp)
        {
            // This stays empty when the picked element is not an ImportInstance, and the caller
            // then receives that empty string.
            string layerName = string.Empty;
            // The first pick. PickObject throws if the user cancels, which leaves this method
            // before anything has changed.
            ImportInstance inst = m_doc.GetElement(uiapp.ActiveUIDocument.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, new DwgElementSelectionFilter())) as ImportInstance;
            if (inst != null)
            {
                inst.Category.get_Visible(m_doc.ActiveView);
                Reference reference = new Reference(inst);
                // Whether or not the view has an override for the CAD category, the layer name is
                // the name of the graphics style category.
                if (m_doc.ActiveView.GetElementOverrides(inst.Category.Id) == null)
                {
                    layerName = ((GraphicsStyle)inst.GetGeometryObjectFromReference(reference).GraphicsStyleId.ToElement(m_doc)).GraphicsStyleCategory.Name;
                }
                else
                {
                    GraphicsStyle graphicsStyle = (GraphicsStyle)inst.GetGeometryObjectFromReference(reference).GraphicsStyleId.ToElement(m_doc);
                    layerName = graphicsStyle.GraphicsStyleCategory.Name;
                }
                // Every layer confirmed earlier is switched off in the active view before the
                // picked layer's visibility is set, so earlier choices stay hidden during the
                // confirming pick.
                foreach(var info in m_HideLayers)
                {
                    m_doc.ActiveView.SetLayerVisibility(inst.Category.Id, info, false);
                }
                
                // If this layer already has a visibility override for the CAD category, false is
                // passed; otherwise true is passed.
                ElementId categoryId = ((Autodesk.Revit.DB.Element)inst).Category.Id;
                if (inst.IsLayerVisibilityOverridden(categoryId, layerName))
                {
                    inst.set_LayerVisibility(m_doc.ActiveView, categoryId, layerName, false);
                }
                else
                {
                    inst.set_LayerVisibility(m_doc.ActiveView, categoryId, layerName, true);
                }
                // Regenerates the document so the visibility change appears in the view before the
                // user makes the confirming pick.
                uiapp.ActiveUIDocument.Document.Regenerate();
                // PickObject throws if the user cancels this pick. The visibility change made
                // above then stays, and the name is neither recorded nor returned.
                if (uiapp.ActiveUIDocument.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, new DwgElementSelectionFilter()) != null)
                {
                    // A linear scan over the recorded names, so a layer confirmed twice is added
                    // only once.
                    bool flag = false;
                    foreach(var tem in m_HideLayers)
                    {
                        if ( tem == layerName)
                        {
                            flag = true;
                            break;
                        }
                    }
                    if (flag == false)
                    {
                        m_HideLayers.Add(layerName);
                    }
                }
            }
            // Empty when no ImportInstance was picked. The name is returned even when it was
            // already in m_HideLayers.
            return layerName;
        }

        /// <summary>
        /// Called only from the OK action, inside its try block, so any exception from StruModel
        /// reaches that catch. StruModel gets only uiapp; this call passes nothing from the form's
        /// boxes.
        /// </summary>
        private void GenStruModel(UIApplication uiapp)
        {
            StruModel htModel = new StruModel(uiapp);
            htModel.CreateStruModel();
        }

        /// <summary>
        /// All layers of the linked drawing become visible again only when
        /// AutoHideLayersOnCADImport is false. When it is true, the hidden layers stay hidden after
        /// generation.
        /// </summary>
        private void UnHideLayers(UIApplication uiapp)
        {
            bool autoHideLayers = Settings.Default.AutoHideLayersOnCADImport;
            if (!autoHideLayers)
            {
                LinkedDwgHelper helper = new LinkedDwgHelper(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView);
                helper.SetAllLayersToVisible();
            }
        }

        /// <summary>
        /// The order matters. Settings values go in first, XML values overwrite them, and the grid
        /// is built last. Enabled states are set from the check boxes as they stand after the
        /// Settings step.
        /// </summary>
        private void FormStru_Load(object sender, EventArgs e)
        {
            textBox_GridLayer.Text = Settings.Default.GridLineLayer;
            textBox_ColumnLayer.Text = Settings.Default.ColumnSymbolLayer;
            textBox_ColTagLayer.Text = Settings.Default.ColumnTagLayer;
            textBox_BeamLayer.Text = Settings.Default.BeamSymbolLayer;
            textBox_BeamLineLayer.Text = Settings.Default.BeamTagLayer;
            textBox_OnsiteBeamTagLayer.Text = Settings.Default.BeamLocalName;
            textBox_WallLayer.Text = Settings.Default.WallLayer;

            // The generation choices start from Settings, and StruModelConfig.xml may replace them
            // below.
            checkBox_GenBeam.Checked = Settings.Default.GenerateBeam;
            checkBox_GenCol.Checked = Settings.Default.GenerateColumn;
            checkBox_GenWall.Checked = Settings.Default.GenerateWall;

            // ToString turns the numbers from Settings into text, and the boxes hold only text
            // from here on.
            textBox_UpDown.Text = Settings.Default.StoryUpDown.ToString();
            textBox_MaxWall.Text = Settings.Default.MaxCleanWall.ToString();
            textBox_MaxColumn.Text = Settings.Default.MaxCleanColumn.ToString();
            textBox_MaxBeam.Text = Settings.Default.MaxCleanBeam.ToString();
            textBox_MaxOnsiteBeamTag.Text = Settings.Default.MaxCleanBeamTag.ToString();
            textBox_MaxSpanXBL.Text = Settings.Default.MaxColumnSpanRelative.ToString();
            // LLSize has no Settings entry. It starts at 1.4, and at load only StruModelConfig.xml
            // can change it.
            textBox_LLSize.Text = "1.4";

            // Each unchecked category disables its layer boxes and pick buttons, the same rule the
            // CheckedChanged handlers apply later.
            if (!checkBox_GenWall.Checked)
            {
                textBox_WallLayer.Enabled = false;
                button_WallLayer.Enabled = false;
            }
            if (!checkBox_GenCol.Checked)
            {
                textBox_ColumnLayer.Enabled = false;
                textBox_ColTagLayer.Enabled = false;
                button_ColumnLayer.Enabled = false;
                button_ColumnTagLayer.Enabled = false;
            }
            if (!checkBox_GenBeam.Checked)
            {
                textBox_BeamLayer.Enabled = false;
                textBox_BeamLineLayer.Enabled = false;
                textBox_OnsiteBeamTagLayer.Enabled = false;
                button_BeamLayer.Enabled = false;
                button_BeamTagLayer.Enabled = false;
                button__BeamSiteTagLayer.Enabled = false;
            }

            // Hides each recorded layer again for the CAD category. When m_HideLayers is empty,
            // the loop does nothing and m_dwgInst is not read.
            foreach (string text in m_HideLayers)
            {
                m_doc.ActiveView.SetLayerVisibility(m_dwgInst.Category.Id, text, false);
            }

            // An optional file under the path that VelsaRel.GetCurrentlyPath returns. When the
            // file is absent, the Settings values stay.
            string fileName = VelsaRel.GetCurrentlyPath() + "\\StruModelConfig.xml";
            if (System.IO.File.Exists(fileName))
            {
                // XDocument.Load throws XmlException on malformed XML, and that exception leaves
                // Load before InitGrid runs.
                XDocument doc = XDocument.Load(fileName);
                // Only a root element named StruModelConfig is read. Any other root leaves every
                // box as Settings filled it.
                XElement xle = doc.Element("StruModelConfig");
                if (xle != null)
                {
                    XElement gridLayer = xle.Element("GridLayer");
                    // XElement.Value returns an empty string, never null, so an element that is
                    // present but empty clears its box. A missing element leaves the Settings
                    // value in place.
                    if ((gridLayer != null) && (gridLayer.Value != null))
                        textBox_GridLayer.Text = gridLayer.Value;
                    XElement colLayer = xle.Element("ColLayer");
                    if ((colLayer != null) && (colLayer.Value != null))
                        textBox_ColumnLayer.Text = colLayer.Value;
                    XElement colTagLayer = xle.Element("ColTagLayer");
                    if ((colTagLayer != null) && (colTagLayer.Value != null))
                        textBox_ColTagLayer.Text = colTagLayer.Value;
                    XElement beamLayer = xle.Element("BeamLayer");
                    if ((beamLayer != null) && (beamLayer.Value != null))
                        textBox_BeamLayer.Text = beamLayer.Value;
                    XElement beamLineTagLayer = xle.Element("BeamLineTagLayer");
                    if ((beamLineTagLayer != null) && (beamLineTagLayer.Value != null))
                        textBox_BeamLineLayer.Text = beamLineTagLayer.Value;
                    XElement beamSiteTagLayer = xle.Element("BeamSiteTagLayer");
                    if ((beamSiteTagLayer != null) && (beamSiteTagLayer.Value != null))
                        textBox_OnsiteBeamTagLayer.Text = beamSiteTagLayer.Value;
                    XElement wallLayer = xle.Element("WallLayer");
                    if ((wallLayer != null) && (wallLayer.Value != null))
                        textBox_WallLayer.Text = wallLayer.Value;

                    // Convert.ToBoolean accepts True or False in any letter case, with surrounding
                    // spaces. Any other text throws FormatException.
                    XElement genBeam = xle.Element("GenBeam");
                    if ((genBeam != null) && (genBeam.Value != null))
                        checkBox_GenBeam.Checked = Convert.ToBoolean(genBeam.Value);
                    XElement genCol = xle.Element("GenCol");
                    if ((genCol != null) && (genCol.Value != null))
                        checkBox_GenCol.Checked = Convert.ToBoolean(genCol.Value);
                    XElement genWall = xle.Element("GenWall");
                    if ((genWall != null) && (genWall.Value != null))
                        checkBox_GenWall.Checked = Convert.ToBoolean(genWall.Value);

                    // FloorAdd and the Max values are copied as text, without checking that they
                    // are numbers.
                    XElement floorAdd = xle.Element("FloorAdd");
                    if ((floorAdd != null) && (floorAdd.Value != null))
                        textBox_UpDown.Text = floorAdd.Value;

                    XElement maxCol = xle.Element("MaxColumn");
                    if ((maxCol != null) && (maxCol.Value != null))
                        textBox_MaxColumn.Text = maxCol.Value;
                    XElement maxWall = xle.Element("MaxWall");
                    if ((maxWall != null) && (maxWall.Value != null))
                        textBox_MaxWall.Text = maxWall.Value;
                    XElement maxBeam = xle.Element("MaxBeam");
                    if ((maxBeam != null) && (maxBeam.Value != null))
                        textBox_MaxBeam.Text = maxBeam.Value;
                    XElement maxBeamTag = xle.Element("MaxBeamTag");
                    if ((maxBeamTag != null) && (maxBeamTag.Value != null))
                        textBox_MaxOnsiteBeamTag.Text = maxBeamTag.Value;

                    XElement llSize = xle.Element("LLSize");
                    if ((llSize != null) && (llSize.Value != null))
                        textBox_LLSize.Text = llSize.Value;
                    XElement maxSpanXBL = xle.Element("MaxSpanXBL");
                    if ((maxSpanXBL != null) && (maxSpanXBL.Value != null))
                        textBox_MaxSpanXBL.Text = maxSpanXBL.Value;
                }
            }

            // Built after the boxes are filled. The grid has no rows at this point.
            InitGrid();
        }

        /// <summary>
        /// Builds the grid in code and adds it to panel_SourceGrid. The column test in
        /// button_del_Click uses ColumnsCount / 2, which is 2 with these four columns.
        /// </summary>
        private void InitGrid()
        {
            this.m_grid = new SourceGrid.Grid();
            this.m_grid.AutoStretchColumnsToFitWidth = true;
            this.m_grid.AutoStretchRowsToFitHeight = true;
            this.m_grid.AutoSizeMinHeight = 10;
            this.m_grid.AutoSizeMinWidth = 10;
            this.m_grid.ColumnsCount = 4;
            // Docked to Fill, so the panel decides the grid's bounds and the docking layout
            // replaces the Location and Size set here.
            this.m_grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_grid.Location = new System.Drawing.Point(4, 28);
            this.m_grid.Name = "m_grid";
            this.m_grid.OptimizeMode = SourceGrid.CellOptimizeMode.ForRows;
            this.m_grid.SelectionMode = SourceGrid.GridSelectionMode.Cell;
            this.m_grid.Size = new System.Drawing.Size(436, 246);
            this.m_grid.SpecialKeys = SourceGrid.GridSpecialKeys.Default;
            this.m_grid.TabIndex = 0;
            this.m_grid.TabStop = true; //注意：添加SourceGrid后修改此属性，否则界面不显示SourceGrid

            // Column 0 is fixed and does not scroll with the other columns.
            this.m_grid.FixedColumns = 1;

            this.panel_SourceGrid.Controls.Add(this.m_grid);
        }

        private void FormStru_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// Empties all seven layer boxes and leaves the check boxes and numeric boxes as they are,
        /// then disables its own button.
        /// </summary>
        private void button_ClearLayer_Click(object sender, EventArgs e)
        {
            // Subscribes FormStru_FormClosed, whose body is empty. Dispose removes this
            // subscription.
            FormClosed += new FormClosedEventHandler(FormStru_FormClosed);

            textBox_GridLayer.Text = string.Empty;
            textBox_ColumnLayer.Text = string.Empty;
            textBox_ColTagLayer.Text = string.Empty;
            textBox_BeamLayer.Text = string.Empty;
            textBox_BeamLineLayer.Text = string.Empty;
            textBox_OnsiteBeamTagLayer.Text = string.Empty;
            textBox_WallLayer.Text = string.Empty;
            button_ClearLayer.Enabled = false;
        }

        /// <summary>
        /// The wall layer box and its pick button are enabled only while GenWall is checked.
        /// FormStru_Load applies the same rule at startup.
        /// </summary>
        private void checkBox_GenWall_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox_GenWall.Checked)
            {
                textBox_WallLayer.Enabled = true;
                button_WallLayer.Enabled = true;
            }
            else
            {
                textBox_WallLayer.Enabled = false;
                button_WallLayer.Enabled = false;
            }
        }

        /// <summary>
        /// The same rule for columns: both column layer boxes and both pick buttons follow GenCol.
        /// </summary>
        private void checkBox_GenCol_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox_GenCol.Checked)
            {
                textBox_ColumnLayer.Enabled = true;
                textBox_ColTagLayer.Enabled = true;
                button_ColumnLayer.Enabled = true;
                button_ColumnTagLayer.Enabled = true;
            }
            else
            {
                textBox_ColumnLayer.Enabled = false;
                textBox_ColTagLayer.Enabled = false;
                button_ColumnLayer.Enabled = false;
                button_ColumnTagLayer.Enabled = false;
            }
        }

        /// <summary>
        /// The same rule for beams: the three beam boxes and their three pick buttons follow
        /// GenBeam.
        /// </summary>
        private void checkBox_GenBream_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox_GenBeam.Checked)
            {
                textBox_BeamLayer.Enabled = true;
                textBox_BeamLineLayer.Enabled = true;
                textBox_OnsiteBeamTagLayer.Enabled = true;
                button_BeamLayer.Enabled = true;
                button_BeamTagLayer.Enabled = true;
                button__BeamSiteTagLayer.Enabled = true;
            }
            else
            {
                textBox_BeamLayer.Enabled = false;
                textBox_BeamLineLayer.Enabled = false;
                textBox_OnsiteBeamTagLayer.Enabled = false;
                button_BeamLayer.Enabled = false;
                button_BeamTagLayer.Enabled = false;
                button__BeamSiteTagLayer.Enabled = false;
            }
        }

        /// <summary>
        /// The form is hidden so the pick can be made in the Revit view. It is shown and raised
        /// again however SelectLayer ends, a cancelled pick included. It gives the picked layer
        /// name, or null when the pick was cancelled.
        /// </summary>
        private string SelectLayerWithFormHidden()
        {
            try
            {
                Hide();
                return SelectLayer(m_modelLessEvent.Uiapp);
            }
            catch { return null; }
            finally
            {
                Activate();
                Visible = true;
                BringToFront();
            }
        }

        /// <summary>
        /// FormParameters opens inside the queued action, and on OK the grid rows are cleared. The
        /// layer pick below then runs in the same queued action.
        /// </summary>
        private void button_Parameter_Click(object sender, EventArgs e)
        {
            // The result of Raise is not acted on, since both outcomes lead to the empty block.
            if (!m_modelLessEvent.Raise(new Action<UIApplication>(delegate (UIApplication uiapp)
            {
                //弹出参数配置界面，传入当前所有层
                FormParameters form = new FormParameters();
                // The dialog opens with its left edge at the horizontal middle of the primary
                // screen, level with the top of this form.
                form.Location = new System.Drawing.Point(Screen.PrimaryScreen.Bounds.Width / 2, this.Location.Y);
                // The parameter dialog receives this form's CAD instance, view and recorded layer
                // list.
                form.dwgInst = this.DwgInstance;
                form.ActiveView = this.ActiveView;
                form.HideLayers = this.HideLayers;

                DialogResult pResult = form.ShowDialog();
                if (pResult == DialogResult.OK)
                {
                    // Only an OK result clears the grid. Any other result leaves the rows and
                    // colors as they were. The layer pick that follows runs either way, and its
                    // name is discarded.
                    this.m_grid.Rows.Clear();
                    this.m_grid.BackColor = System.Drawing.Color.Black;
                    this.m_grid.BackColor = System.Drawing.Color.Black;
                    this.m_grid.Show();
                }

                // 弹出对话框选择Layer
                SelectLayerWithFormHidden();
            }))) { }
        }

        /// <summary>
        /// This uses the same pick pattern as the other layer buttons. The picked layer name fills
        /// the box; a cancelled pick leaves the box as it was.
        /// </summary>
        private void button_GridLayer_Click(object sender, EventArgs e)
        {
            if (!m_modelLessEvent.Raise(new Action<UIApplication>((uiapp) =>
            {
                // 弹出对话框选择Layer
                textBox_GridLayer.Text = SelectLayerWithFormHidden() ?? textBox_GridLayer.Text;
            })))
            {
            }
        }

        private void button_ColumnLayer_Click(object sender, EventArgs e)
        {
            if (!m_modelLessEvent.Raise(new Action<UIApplication>((uiapp) =>
            {
                // 弹出对话框选择Layer
                textBox_ColumnLayer.Text = SelectLayerWithFormHidden() ?? textBox_ColumnLayer.Text;
            })))
            {
            }
        }

        private void button_ColumnTagLayer_Click(object sender, EventArgs e)
        {
            if (!m_modelLessEvent.Raise(new Action<UIApplication>((uiapp) =>
            {
                // 弹出对话框选择Layer
                textBox_ColTagLayer.Text = SelectLayerWithFormHidden() ?? textBox_ColTagLayer.Text;
            })))
            {
            }
        }

        private void button__BeamLayer_Click(object sender, EventArgs e)
        {
            if (!m_modelLessEvent.Raise(new Action<UIApplication>((uiapp) =>
            {
                // 弹出对话框选择Layer
                textBox_BeamLayer.Text = SelectLayerWithFormHidden() ?? textBox_BeamLayer.Text;
            })))
            {
                // When Raise returns false, focus moves to Parent. The grid and column buttons
                // have an empty block here instead.
                this.Parent.Focus();
            }
        }

        private void button_BeamTagLayer_Click(object sender, EventArgs e)
        {
            if (!m_modelLessEvent.Raise(new Action<UIApplication>((uiapp) =>
            {
                // 弹出对话框选择Layer
                textBox_BeamLineLayer.Text = SelectLayerWithFormHidden() ?? textBox_BeamLineLayer.Text;
            })))
            {
                this.Parent.Focus();
            }
        }

        private void button__BeamSiteTagLayer_Click(object sender, EventArgs e)
        {
            if (!m_modelLessEvent.Raise(new Action<UIApplication>((uiapp) =>
            {
                // 弹出对话框选择Layer
                textBox_OnsiteBeamTagLayer.Text = SelectLayerWithFormHidden() ?? textBox_OnsiteBeamTagLayer.Text;
            })))
            {
                this.Parent.Focus();
            }
        }

        /// <summary>
        /// Opens one element dialog, chosen by m_buttonClickIndex. Each dialog receives the
        /// document, CAD instance, view and m_HideLayers, and ShowDialog blocks until it closes.
        /// </summary>
        private void button_Add_Click(object sender, EventArgs e)
        {
            if (!m_modelLessEvent.Raise(new Action<UIApplication>((uiapp) =>
            {
                // A value of 1 opens FormWindow, 2 opens FormColum, 3 opens FormBeam and 4 opens
                // FormWall. Any other value, including the default 0, opens nothing.
                if (1 == m_buttonClickIndex)
                {
                    FormWindow pFormWindow = new FormWindow();
                    pFormWindow.Doc = m_doc;
                    pFormWindow.dwgInst = this.DwgInstance;
                    pFormWindow.ActiveView = this.ActiveView;
                    pFormWindow.HideLayers = this.m_HideLayers;
                    pFormWindow.ShowDialog();
                }
                else if (2 == m_buttonClickIndex)
                {
                    FormColum pFormColum = new FormColum();
                    pFormColum.Doc = m_doc;
                    pFormColum.dwgInst = this.DwgInstance;
                    pFormColum.ActiveView = this.ActiveView;
                    pFormColum.HideLayers = this.m_HideLayers;
                    pFormColum.ShowDialog();
                }
                else if (3 == m_buttonClickIndex)
                {
                    FormBeam pFormBeam = new FormBeam();
                    pFormBeam.Doc = m_doc;
                    pFormBeam.dwgInst = this.DwgInstance;
                    pFormBeam.ActiveView = this.ActiveView;
                    pFormBeam.HideLayers = this.m_HideLayers;
                    pFormBeam.ShowDialog();
                }
                else if (4 == m_buttonClickIndex)
                {
                    FormWall pFormWall = new FormWall();
                    pFormWall.Doc = m_doc;
                    pFormWall.dwgInst = this.DwgInstance;
                    pFormWall.ActiveView = this.ActiveView;
                    pFormWall.HideLayers = this.m_HideLayers;
                    pFormWall.ShowDialog();
                }
            })))
            {
            }
        }

        private void button_WallLayer_Click(object sender, EventArgs e)
        {
            if (!m_modelLessEvent.Raise(new Action<UIApplication>((uiapp) =>
            {
                // 弹出对话框选择Layer
                textBox_WallLayer.Text = SelectLayerWithFormHidden() ?? textBox_WallLayer.Text;
            })))
            {
                this.Parent.Focus();
            }
        }

        /// <summary>
        /// Runs a layer pick with the form hidden, then discards the name and resets the box to
        /// Settings.MaxCleanColumn. A confirmed pick still adds its layer to m_HideLayers.
        /// </summary>
        private void button_MaxColumn_Click(object sender, EventArgs e)
        {
            if (!m_modelLessEvent.Raise(new Action<UIApplication>((uiapp) =>
            {
                SelectLayerWithFormHidden();
                textBox_MaxColumn.Text = Settings.Default.MaxCleanColumn.ToString();
            })))
            {
            }
        }

        /// <summary>
        /// The same as button_MaxColumn_Click, but the box is reset to MaxCleanBeam.
        /// </summary>
        private void button_MaxBeam_Click(object sender, EventArgs e)
        {
            if (!m_modelLessEvent.Raise(new Action<UIApplication>((uiapp) =>
            {
                SelectLayerWithFormHidden();
                textBox_MaxBeam.Text = Settings.Default.MaxCleanBeam.ToString();
            })))
            {
            }
        }

        /// <summary>
        /// The same as button_MaxColumn_Click, but the box is reset to MaxCleanBeamTag.
        /// </summary>
        private void button_MaxBeamTag_Click(object sender, EventArgs e)
        {
            if (!m_modelLessEvent.Raise(new Action<UIApplication>((uiapp) =>
            {
                SelectLayerWithFormHidden();
                textBox_MaxOnsiteBeamTag.Text = Settings.Default.MaxCleanBeamTag.ToString();
            })))
            {
            }
        }

        /// <summary>
        /// The same as button_MaxColumn_Click, but the box is reset to MaxCleanWall.
        /// </summary>
        private void button_MaxWall_Click(object sender, EventArgs e)
        {
            if (!m_modelLessEvent.Raise(new Action<UIApplication>((uiapp) =>
            {
                SelectLayerWithFormHidden();
                textBox_MaxWall.Text = Settings.Default.MaxCleanWall.ToString();
            })))
            {
            }
        }

        /// <summary>
        /// Both checks run, and each failing check shows its own message, so the user may see two
        /// messages. Generation is queued only when both checks pass.
        /// </summary>
        private void button_OK_Click(object sender, EventArgs e)
        {
            bool pFlag = true;
            // Only the grid layer box must be non-empty. The other layer boxes may be left empty.
            if (textBox_GridLayer.Text == "")
            {
                MessageBox.Show("轴网图层设置不能为空");
                pFlag = false;
            }

            // At least one of the three generate check boxes must be checked.
            if (!((checkBox_GenWall.Checked) || (checkBox_GenCol.Checked) || (checkBox_GenBeam.Checked)))
            {
                MessageBox.Show("必须选中轴网、梁、柱、墙中的一个");
                pFlag = false;
            }

            // The wait cursor is set whether or not validation passed.
            Cursor.Current = Cursors.WaitCursor;

            if (pFlag)
            {
                // When Raise returns false, a failure message is shown and the form stays open.
                if (!m_modelLessEvent.Raise(new Action<UIApplication>((uiapp) =>
                {
                    try
                    {
                        //保存界面参数到setting
                        Settings.Default.Save();

                        // The form stays hidden during generation. Layers are restored only after
                        // GenStruModel returns without throwing. An exception from any of these
                        // steps goes to the catch below, which shows the form again.
                        Hide();
                        GenStruModel(uiapp);
                        UnHideLayers(uiapp);
                        Close();
                    }
                    catch (Exception ex)
                    {
                        // File.CreateText replaces the file each time, so only the last error
                        // message is kept. The form is shown again, whether or not the log can
                        // be written.
                        try
                        {
                            StreamWriter sw = File.CreateText("D:\\test\\log.txt");//.txt为文本文
                            sw.WriteLine(ex.Message);
                            sw.Flush();
                            sw.Close();
                        }
                        catch (IOException) { }
                        catch (UnauthorizedAccessException) { }
                        Show();
                    }
                })))
                {
                    MessageBox.Show("生成三维模型失败");
                }
            }
        }

        /// <summary>
        /// Closes the form without saving settings or generating anything.
        /// </summary>
        private void button_Cancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Chooses between whole-grid, row and cell deletion by comparing the number of selected
        /// cells with the grid size, and asks for confirmation each time. For example, with 3 rows
        /// and 4 columns, selecting all 12 cells clears the grid, selecting 3 to 11 cells deletes
        /// the selected rows, and selecting 1 or 2 cells takes the cell path.
        /// </summary>
        private void button_del_Click(object sender, EventArgs e)
        {
            if (!m_modelLessEvent.Raise(new Action<UIApplication>((uiapp) =>
            {
                int[] select_index;
                int[] select_colindex;
                // When nothing is selected, the user only gets a prompt to select data.
                bool pFlag = this.m_grid.Selection.GetSelectionRegion().GetCellsPositions().Length == 0;
                // pFlag1 means every cell is selected and pFlag2 means fewer than all are. pFlag3
                // means at least as many cells as there are rows, which is treated as a row
                // selection.
                bool pFlag1 = this.m_grid.Selection.GetSelectionRegion().GetCellsPositions().Length == this.m_grid.RowsCount * this.m_grid.ColumnsCount;
                bool pFlag2 = this.m_grid.Selection.GetSelectionRegion().GetCellsPositions().Length < this.m_grid.RowsCount * this.m_grid.ColumnsCount;
                bool pFlag3 = this.m_grid.Selection.GetSelectionRegion().GetCellsPositions().Length >= this.m_grid.RowsCount;
                if (!pFlag)
                {
                    select_index = this.m_grid.Selection.GetSelectionRegion().GetRowsIndex(); //返回选取区域中的行索引。
                    select_colindex = this.m_grid.Selection.GetSelectionRegion().GetColumnsIndex(); //返回选取区域中的列索引。          
                    // When the whole grid is selected, OK removes every row starting from row 0.
                    if (pFlag1)
                    {
                        DialogResult resDialog = MessageBox.Show("确定要删除表格中数据吗？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                        if (resDialog == DialogResult.OK)
                        {
                            this.m_grid.Rows.Remove(0, this.m_grid.RowsCount);
                        }
                    }
                    else
                        if (pFlag2 && pFlag3)
                    {
                        DialogResult resDialog = MessageBox.Show("确定要删除指定行的数据吗？", "提示", MessageBoxButtons.OKCancel);
                        if (resDialog == DialogResult.OK)
                        {
                            for (int i = 0; i < select_index.Length; i++)
                            {
                                // Each removal shifts later rows up by one, which is why i is
                                // subtracted. For selected rows 2 and 5, this removes row 2, then
                                // row 5 - 1 = 4, which was row 5. This holds when select_index
                                // lists the rows in ascending order.
                                this.m_grid.Rows.Remove(select_index[i] - i);
                            }
                        }
                    }
                    else
                        if (pFlag2 && !pFlag3)
                    {
                        DialogResult resDialog = MessageBox.Show("确定要删除指定单元格的数据吗？", "提示", MessageBoxButtons.OKCancel);
                        if (resDialog == DialogResult.OK)
                        {
                            //删除指定列
                            if (this.m_grid.ColumnsCount / 2 > select_colindex[0])
                            {
                                if (this.m_grid.RowsCount > 0)
                                {
                                    this.m_grid.Rows.Remove(select_index[0]);
                                }
                            }
                            else
                            {
                                // In the right half, an odd column shows a message. The
                                // removal below happens only when ColumnsCount / 2 is 1, that is,
                                // with 2 or 3 columns.
                                if (select_colindex[0] % 2 != 0)
                                {
                                    MessageBox.Show("请选中对应列的非层高数据进行删除。");
                                }
                                if (this.m_grid.ColumnsCount / 2 == 1)
                                {
                                    if (this.m_grid.RowsCount > 0)
                                    {
                                        this.m_grid.Rows.Remove(select_index[0]);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached when the selection reports more cells than RowsCount *
                        // ColumnsCount. It removes the selected rows in the same way as the row
                        // path.
                        DialogResult resDialog = MessageBox.Show("确定要删除指定行的数据吗？", "提示", MessageBoxButtons.OKCancel);
                        if (resDialog == DialogResult.OK)
                        {
                            if (this.m_grid.RowsCount > 0)
                            {
                                for (int i = 0; i < select_index.Length; i++)
                                {
                                    this.m_grid.Rows.Remove(select_index[i] - i);
                                }
                            }
                        }
                    }
                }
                else
                {
                    MessageBox.Show("请选中指定的数据删除。");
                }
            })))
            {
                // When Raise returns false, focus moves to Parent.
                this.Parent.Focus();
            }
        }

        /// <summary>
        /// Removes the handler subscribed in button_ClearLayer_Click and disposes the components
        /// before the base form disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            FormClosed -= new FormClosedEventHandler(FormStru_FormClosed);
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// True when the instance is not hidden in the active view of m_doc.
        /// </summary>
        private bool IsVisibleInActiveView(ImportInstance inst)
        {
            return !((Autodesk.Revit.DB.Element)inst).IsHidden(m_doc.ActiveView);
        }

        /// <summary>
        /// The container for designer-created components, released in Dispose when it is not null.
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
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox textBox_LLSize;
        private System.Windows.Forms.Label label11;
    }
}
