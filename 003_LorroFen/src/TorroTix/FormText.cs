/*
 * Lets the user pick a CAD text layer and a Revit type, then runs TextModel with the chosen text
 * note type or room tag type. On load it fills the layer box from Settings and overrides values
 * from textconfig.xml when that file exists. It also hides every layer of the linked drawing,
 * records each name in m_HideLayers, and takes the first CAD import visible in the active view as
 * m_dwgInst. ChangeTextOrRoomType fills the type list with room tag types or text note types,
 * depending on checkBox_RoomName, and runs through m_modelLessEvent.Raise both at load and
 * whenever that box changes. Generating writes TextConfig.xml, then, in a raised action, hides the
 * form and builds the model. ActiveDoc and ModalLessEventWrap must be set before the form loads.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using TorroTix.Commands;
using Settings = TorroTix.Properties.Settings;

namespace TorroTix
{
    public partial class FormText : BRABETRA.RenleVio
    {
        /// <summary>
        /// Set through ActiveDoc. Load, SelectLayer and ChangeTextOrRoomType all use it and its
        /// ActiveView.
        /// </summary>
        Document m_doc;
        ModalLessEventWrap m_modelLessEvent = null;

        public Document ActiveDoc { set { m_doc = value; } }
        public ModalLessEventWrap ModalLessEventWrap { set { m_modelLessEvent = value; } }

        /// <summary>
        /// This is assigned in FormText_Load and in button_GenRevitModel. FormText_Load and ChangeTextOrRoomType
        /// read its Category whenever m_HideLayers has entries, so it has to be set before then.
        /// </summary>
        ImportInstance m_dwgInst;
        public ImportInstance DwgInstance { get { return m_dwgInst; } }
        /// <summary>
        /// FormText_Load creates this list anew and fills it with every layer of the drawing, so it
        /// is null until Load runs. SelectLayer adds confirmed names to it.
        /// </summary>
        List<string> m_HideLayers;
        Autodesk.Revit.DB.View m_activeView;
        public Autodesk.Revit.DB.View ActiveView { get { return m_activeView; } }

        /// <summary>
        /// Holds the types shown in comboBox_TextType in the same order, so SelectedIndex indexes
        /// both. ChangeTextOrRoomType rebuilds the two together.
        /// </summary>
        List<ElementType> m_TextTypeList = new List<ElementType>();

        public List<string> HideLayers { get { return m_HideLayers; } }

        /// <summary>
        /// Built fresh on each read from the layer box text and the combo box text.
        /// </summary>
        public object ModelParas
        {
            get { return new { TextLayer = textBox_TextLayer.Text, TextType = comboBox_TextType.Text }; }
        }

        /// <summary>
        /// This uses the same two-pick sequence as FormStru.SelectLayer. The first pick changes the
        /// layer's visibility, and the confirming second pick records the name in m_HideLayers
        /// once and returns it for textBox_TextLayer.
        /// </summary>
        public string SelectLayer(UIApplication uiapp)
        {
            string layerName = string.Empty;
            ImportInstance inst = m_doc.GetElement(uiapp.ActiveUIDocument.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, new DwgElementSelectionFilter())) as ImportInstance;
            if (inst != null)
            {
                inst.Category.get_Visible(m_doc.ActiveView);
                Reference reference = new Reference(inst);
                if (m_doc.ActiveView.GetElementOverrides(inst.Category.Id) == null)
                {
                    layerName = ((GraphicsStyle)inst.GetGeometryObjectFromReference(reference).GraphicsStyleId.ToElement(m_doc)).GraphicsStyleCategory.Name;
                }
                else
                {
                    GraphicsStyle graphicsStyle = (GraphicsStyle)inst.GetGeometryObjectFromReference(reference).GraphicsStyleId.ToElement(m_doc);
                    layerName = graphicsStyle.GraphicsStyleCategory.Name;
                }
                // Every recorded layer is switched off before the picked one is set. After Load,
                // that means every layer of the drawing.
                foreach (var info in m_HideLayers)
                {
                    m_doc.ActiveView.SetLayerVisibility(inst.Category.Id, info, false);
                }
                ElementId categoryId = ((Autodesk.Revit.DB.Element)inst).Category.Id;
                if (inst.IsLayerVisibilityOverridden(categoryId, layerName))
                {
                    inst.set_LayerVisibility(m_doc.ActiveView, categoryId, layerName, false);
                }
                else
                {
                    inst.set_LayerVisibility(m_doc.ActiveView, categoryId, layerName, true);
                }
                uiapp.ActiveUIDocument.Document.Regenerate();
                // A cancelled second pick throws. The visibility change stays in place, and
                // button_SelLayer_Click gets no name.
                if (uiapp.ActiveUIDocument.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, new DwgElementSelectionFilter()) != null)
                {
                    bool flag = false;
                    foreach (var tem in m_HideLayers)
                    {
                        if (tem == layerName)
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
            // Empty when the picked element is not an ImportInstance, and the caller then writes
            // that empty text into the box.
            return layerName;
        }

        /// <summary>
        /// Sets one Enabled value on the six input controls at once.
        /// </summary>
        private void ChangeButtons(bool Enabled)
        {
            button_SelLayer.Enabled = Enabled;
            btn_Close.Enabled = Enabled;
            button_GenRevitModel.Enabled = Enabled;
            comboBox_TextType.Enabled = Enabled;
            textBox_TextLayer.Enabled = Enabled;
            checkBox_RoomName.Enabled = Enabled;
        }

        /// <summary>
        /// Takes the type at the combo box's SelectedIndex from m_TextTypeList and fetches it from
        /// m_doc by its integer id. With no selection, SelectedIndex is -1 and the indexer throws
        /// ArgumentOutOfRangeException, which the catch in the generate action absorbs.
        /// </summary>
        private void GenTextModel(UIApplication uiapp)
        {
            TextModel model = new TextModel(uiapp);
            ElementType m_RoomTagType = m_doc.GetElement(new ElementId(m_TextTypeList[comboBox_TextType.SelectedIndex].Id.IntegerValue)) as ElementType;
            model.m_RoomTagType = m_RoomTagType;
            model.CreateTextModel();
        }

        /// <summary>
        /// The same rule as in FormStru: all layers come back only when AutoHideLayersOnCADImport
        /// is false.
        /// </summary>
        private void UnHideLayers(UIApplication uiapp)
        {
            bool autoHideLayers = Settings.Default.AutoHideLayersOnCADImport;
            LinkedDwgHelper helper;
            if (!autoHideLayers)
            {
                helper = new LinkedDwgHelper(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView);
                helper.SetAllLayersToVisible();
            }
        }

        /// <summary>
        /// Unsubscribes first, then restores layers and closes. Any exception is swallowed, so
        /// callers never see a failure.
        /// </summary>
        private void CloseForm(UIApplication uiapp)
        {
            base.FormClosed -= new FormClosedEventHandler(this.FormText_FormClosed);
            try
            {
                UnHideLayers(uiapp);
                base.Close();
            }
            catch { }
        }

        public FormText()
        {
            InitializeComponent();
        }

        private void FormText_Load(object sender, EventArgs e)
        {
            this.textBox_TextLayer.Text = Settings.Default.TextLayer;
            // Lists the names of the types already in m_TextTypeList. ChangeTextOrRoomType later
            // clears this combo box and rebuilds it.
            foreach (TextNoteType item in this.m_TextTypeList)
            {
                this.comboBox_TextType.Items.Add(((Autodesk.Revit.DB.Element)item).Name);
            }
            // Read from under VelsaRel.GetCurrentlyPath(). XDocument.Load throws on malformed XML,
            // and Convert.ToBoolean throws on any text other than True or False.
            string fileName = VelsaRel.GetCurrentlyPath() + "\\textconfig.xml";
            if (System.IO.File.Exists(fileName))
            {
                System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(fileName);
                System.Xml.Linq.XElement xle = doc.Element("TextConfig");
                if (xle != null)
                {
                    System.Xml.Linq.XElement textLayer = xle.Element("TextLayer");
                    if ((textLayer != null) && (textLayer.Value != null))
                        textBox_TextLayer.Text = textLayer.Value;
                    // The saved type name is set as text here. ChangeTextOrRoomType, raised at the
                    // end of Load, clears the items and selects the first type when there is one.
                    System.Xml.Linq.XElement textType = xle.Element("TextType");
                    if ((textType != null) && (textType.Value != null))
                        comboBox_TextType.Text = textType.Value;

                    System.Xml.Linq.XElement room = xle.Element("RoomType");
                    if ((room != null) && (room.Value != null))
                        checkBox_RoomName.Checked = Convert.ToBoolean(room.Value);
                    System.Xml.Linq.XElement createRoom = xle.Element("CreateRoom");
                    if ((createRoom != null) && (createRoom.Value != null))
                        checkBox_CreateRoom.Checked = Convert.ToBoolean(createRoom.Value);
                }
            }

            // Hides every layer and records each name, so m_HideLayers starts as the full layer
            // list of the drawing.
            LinkedDwgHelper helper = new LinkedDwgHelper(m_doc, m_doc.ActiveView);
            List<string> layers = helper.GetAllLayers();
            m_HideLayers = new List<string>();
            LinkedDwgHelper linkedDwgHelper = new LinkedDwgHelper(m_doc, m_doc.ActiveView);
            foreach (string text in layers)
            {
                linkedDwgHelper.SetLayerVisibility(text, false);
                m_HideLayers.Add(text);
            }
            // The first ImportInstance that is not hidden in the active view, or null when there
            // is none. The category loop below runs only when one was found.
            m_dwgInst = new FilteredElementCollector(m_doc)
                .WherePasses(new ElementClassFilter(typeof(ImportInstance)))
                .Cast<ImportInstance>().Where(IsVisibleInActiveView).FirstOrDefault();
            if (m_dwgInst != null)
            {
                foreach (string text in m_HideLayers)
                {
                    m_doc.ActiveView.SetLayerVisibility(m_dwgInst.Category.Id, text, false);
                }
            }
            // The type list is filled through Raise, using the RoomName state loaded above. The
            // returned value is not acted on.
            if (m_modelLessEvent.Raise(new Action<UIApplication>((UIApplication uiapp) =>
            {
                ChangeTextOrRoomType(checkBox_RoomName.Checked);
            })))
            {
            }
        }

        /// <summary>
        /// Rebuilds m_TextTypeList and the combo box from the document's types, then selects the
        /// first entry when there is one.
        /// </summary>
        private void ChangeTextOrRoomType(bool bRoomName)
        {
            m_TextTypeList.Clear();
            comboBox_TextType.Items.Clear();
            if (bRoomName)
            {
                // In room tag mode, the generate button is disabled and FamilyHelper is asked for
                // the CommonRoomTags.rfa family. Its bool result is not used.
                List<RoomTagType> pList = new FilteredElementCollector(m_doc).OfClass(typeof(RoomTagType)).Cast<RoomTagType>().ToList<RoomTagType>();
                foreach (RoomTagType item in pList)
                {
                    m_TextTypeList.Add(item);
                }
                button_GenRevitModel.Enabled = false;
                FamilyHelper helper = new FamilyHelper(m_doc, m_modelLessEvent.Uiapp, "CommonRoomTags.rfa", LibraryHelper.CommonRoomTagPath);
                bool ostring = helper.GenFamilyResource();
            }
            else
            {
                // In text mode, every text note type in the document is listed and the generate
                // button is enabled.
                List<TextNoteType> pList = new FilteredElementCollector(m_doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().ToList<TextNoteType>();
                foreach (TextNoteType item in pList)
                {
                    m_TextTypeList.Add(item);
                }
                button_GenRevitModel.Enabled = true;
            }
            foreach (ElementType item in m_TextTypeList)
            {
                comboBox_TextType.Items.Add(((Autodesk.Revit.DB.Element)item).Name);
            }
            if (comboBox_TextType.Items.Count > 0)
            {
                comboBox_TextType.SelectedIndex = 0;
            }
            foreach (string layer in m_HideLayers)
            {
                m_doc.ActiveView.SetLayerVisibility(m_dwgInst.Category.Id, layer, false);
            }
        }

        private void FormText_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// An empty layer box stops the method here with a message and leaves the buttons enabled.
        /// </summary>
        private void button_GenRevitModel_Click(object sender, EventArgs e)
        {
            bool pFlag = true;
            if (this.textBox_TextLayer.Text == "")
            {
                System.Windows.Forms.MessageBox.Show("语言设置不能为空");
                pFlag = false;
                return;
            }
            // Three buttons are disabled before any work starts. The path with no instance
            // re-enables all three, while the raised action re-enables only btn_Close.
            this.button_GenRevitModel.Enabled = false;
            this.button_SelLayer.Enabled = false;
            this.btn_Close.Enabled = false;
            if (pFlag)
            {
                // The first CAD import instance that is not hidden in the active view becomes
                // m_dwgInst. If there is none, the buttons are enabled again and nothing is generated.
                IList<ImportInstance> importInstances = new FilteredElementCollector(m_doc)
                .WherePasses(new ElementClassFilter(typeof(ImportInstance)))
                .Cast<ImportInstance>().Where(IsVisibleInActiveView).ToList();
                if (importInstances.Count == 0)
                {
                    this.button_GenRevitModel.Enabled = true;
                    this.button_SelLayer.Enabled = true;
                    this.btn_Close.Enabled = true;
                    return;
                }
                this.m_dwgInst = this.m_doc.GetElement(new ElementId(importInstances[0].Id.IntegerValue)) as ImportInstance;
                try
                {
                    // File.CreateText with a bare file name writes relative to the process's
                    // current directory and replaces any earlier file. SecurityElement.Escape
                    // escapes XML special characters in the two text fields. The bools are written
                    // as True or False, which Convert.ToBoolean reads back. Write errors are
                    // swallowed, and generation still goes ahead.
                    System.IO.StreamWriter pDataConfig = System.IO.File.CreateText("TextConfig.xml");
                    pDataConfig.WriteLine(@"<?xml version=""1.0"" encoding=""utf-8""?>");
                    pDataConfig.WriteLine("<TextConfig>");
                    pDataConfig.WriteLine("  <TextLayer>" + System.Security.SecurityElement.Escape(this.textBox_TextLayer.Text.Trim()) + "</TextLayer>");
                    pDataConfig.WriteLine("  <TextType>" + System.Security.SecurityElement.Escape(this.comboBox_TextType.Text.Trim()) + "</TextType>");
                    pDataConfig.WriteLine("  <RoomType>" + this.checkBox_RoomName.Checked + "</RoomType>");
                    pDataConfig.WriteLine("  <CreateRoom>" + this.checkBox_CreateRoom.Checked + "</CreateRoom>");
                    pDataConfig.WriteLine("</TextConfig>");
                    pDataConfig.Flush();
                    pDataConfig.Close();
                }
                catch { }

                // The form is hidden and stays hidden after generation. btn_Close is enabled again
                // whether generation succeeds or throws.
                if (!m_modelLessEvent.Raise(new Action<UIApplication>((UIApplication uiapp) =>
                {
                    try
                    {
                        Hide();
                        GenTextModel(uiapp);
                        UnHideLayers(uiapp);
                        btn_Close.Enabled = true;
                    }
                    catch { btn_Close.Enabled = true; }
                })))
                {
                }
            }
        }

        /// <summary>
        /// The same hide, pick and show-again sequence as FormStru.SelectLayerWithFormHidden,
        /// written inline. Any exception, including a cancelled pick, leaves layerName null.
        /// </summary>
        private void button_SelLayer_Click(object sender, EventArgs e)
        {
            if (!m_modelLessEvent.Raise(new Action<UIApplication>((uiapp) =>
            {
                //弹出对话框选择Layer
                string layerName = null;
                try
                {
                    Hide();
                    layerName = SelectLayer(m_modelLessEvent.Uiapp);
                }
                catch { }
                finally
                {
                    Activate();
                    Visible = true;
                    BringToFront();
                }
                // The picked layer name fills the box; a cancelled pick leaves the box as it was.
                textBox_TextLayer.Text = layerName ?? textBox_TextLayer.Text;
            })))
            {

            }
        }

        /// <summary>
        /// requestingToClose is set after CloseForm returns. CloseForm catches its own exceptions,
        /// so the flag is set even when closing failed.
        /// </summary>
        private void btn_Close_Click(object sender, EventArgs e)
        {
            if (!m_modelLessEvent.Raise(new Action<UIApplication>((UIApplication uiapp) =>
            {
                try
                {
                    CloseForm(uiapp);
                    requestingToClose = true;
                }
                catch         { }
            })))
            { }
        }

        /// <summary>
        /// Every change of this check box reloads the types through Raise, switching between room
        /// tag types and text note types.
        /// </summary>
        private void checkBox_RoomName_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_modelLessEvent.Raise(new Action<UIApplication>((UIApplication uiapp) =>
            {
                ChangeTextOrRoomType(checkBox_RoomName.Checked);
            })))
            {
            }
        }

        /// <summary>
        /// Removes the FormText_FormClosed subscription, as CloseForm does, then disposes the
        /// components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.FormClosed -= new FormClosedEventHandler(this.FormText_FormClosed);
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// True when the instance is not hidden in the active view of m_doc. Used as the filter
        /// when choosing m_dwgInst.
        /// </summary>
        private bool IsVisibleInActiveView(ImportInstance inst)
        {
            return !((Autodesk.Revit.DB.Element)inst).IsHidden(m_doc.ActiveView);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btn_Close;
        private System.Windows.Forms.Button button_GenRevitModel;
        private System.Windows.Forms.TextBox textBox_ProgressInfo;
        private System.Windows.Forms.CheckBox checkBox_RoomName;
        private System.Windows.Forms.Label label_Text;
        private System.Windows.Forms.ComboBox comboBox_TextType;
        private System.Windows.Forms.Button button_SelLayer;
        private System.Windows.Forms.TextBox textBox_TextLayer;
        private System.Windows.Forms.Label label_Layer;
        private System.Windows.Forms.CheckBox checkBox_CreateRoom;
    }
}
