/*
 * Lets the user pick one dimension and replace the text shown for its values with one typed
 * string. Execute lists each segment's value, or the dimension's own value when it has no
 * segments, in FormModifyAllDimText. If the form reports OK, it writes the typed text as
 * ValueOverride on every segment, or on the dimension itself, inside one transaction. The form
 * returns its result through public fields, not through ShowDialog's return value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using Form = System.Windows.Forms.Form;
using Autodesk.Revit.DB.Events;
using System.Windows.Forms;

namespace ModifyAllDimText
{
    [Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandModifyAllDimText : Autodesk.Revit.UI.IExternalCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiapp = commandData.Application;
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;


            Autodesk.Revit.UI.Selection.Selection sel = uidoc.Selection;
            Reference refer1;

            try
            {
                // PickObject throws when the user presses Esc; returning Succeeded ends the
                // command quietly.
                refer1 = sel.PickObject(ObjectType.Element, new DimensionsSelectionFilter(), "选择尺寸标注");
            }
            catch (Exception)
            {
                return Result.Succeeded;
            }


            bool multi_dim_visible = (doc.ActiveView as Autodesk.Revit.DB.View).GetVisibility(Autodesk.Revit.DB.Category.GetCategory(doc, Autodesk.Revit.DB.BuiltInCategory.OST_Dimensions)) && doc.GetElement(refer1.ElementId) is Autodesk.Revit.DB.MultiSegmentGrid;
            List<DimensionSegment> dimsegment2 = new List<DimensionSegment>();

            // The filter admits only Dimension elements, so this cast yields the picked dimension.
            Dimension dim2 = (doc.GetElement(refer1) as Dimension);

            List<String> dimlist = new List<string>();

            if (!multi_dim_visible)
            {

                // A single-segment dimension has no Segments; its own value is listed below and
                // it gets the override itself. Values are in feet, so a 3000 mm segment is listed
                // as 9.84251968503937.
                foreach (DimensionSegment item2 in dim2.Segments)
                {
                    dimsegment2.Add(item2);
                    dimlist.Add(item2.Value.ToString());
                }
            }
            else
            {
                foreach (DimensionSegment item2 in dim2.Segments)
                {
                    dimsegment2.Add(item2);
                    dimlist.Add(item2.Value.ToString());
                }
            }
            if (dim2.Segments.IsEmpty) dimlist.Add(dim2.Value.ToString());



            FormModifyAllDimText formModifyAllDimText = new FormModifyAllDimText();

            try
            {
                formModifyAllDimText.dimTextList = dimlist;
                formModifyAllDimText.ShowDialog();

                // diaResult stays DialogResult.None when the window is closed with its close box,
                // which counts as cancel here.
                if (formModifyAllDimText.diaResult != System.Windows.Forms.DialogResult.OK)
                { return Result.Succeeded; }
            }
            catch (Exception ex)
            {

                // A failure while showing the form ends with Failed and leaves message empty.
                return Result.Failed;

            }



            string str = formModifyAllDimText.newdimText;

            using (Transaction trans = new Transaction(doc))
            {
                // If Start does not return Started, no override is written.
                if (trans.Start("改图名标注") == TransactionStatus.Started)
                {
                    foreach (DimensionSegment item in dimsegment2)
                    {

                        // Every collected segment gets the same text; the entry chosen in the
                        // combo box does not narrow this.
                        item.ValueOverride = formModifyAllDimText.newdimText.ToString();
                    }
                    if (dim2.Segments.IsEmpty) dim2.ValueOverride = formModifyAllDimText.newdimText.ToString();
                }
                trans.Commit();
            }

            return Result.Succeeded;
        }

    }

    /// <summary>
    /// AllowElement restricts the pick to Dimension elements.
    /// </summary>
    public class DimensionsSelectionFilter : ISelectionFilter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AllowElement(Element element)
        {
            return element is Dimension;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AllowReference(Reference refer, XYZ point)
        {
            return true;
        }
    }

    public class FormModifyAllDimText : Form
    {
        /// <summary>
        /// dimTextList must be set before ShowDialog, because Load adds each entry to the combo
        /// box. The other public fields are results read after the form closes.
        /// </summary>
        public List<string> dimTextList;
        public int numberOfText;
        public string newdimText;
        public DialogResult diaResult;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ComboBox comboBox_TextDim;
        private System.Windows.Forms.TextBox textBox_NewRextDim;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Button button_Cancel;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FormModifyAllDimText()
        {
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void textBox1_TextChanged(object sender, EventArgs e)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FormModifyAllDimText_Load(object sender, EventArgs e)
        {
            foreach (string str in dimTextList)
            {
                comboBox_TextDim.Items.Add(str);
            }
        }




        [MethodImpl(MethodImplOptions.NoInlining)]
        private void button_OK_Click(object sender, EventArgs e)
        {

            // SelectedIndex is -1 when no entry was chosen.
            numberOfText = comboBox_TextDim.SelectedIndex;
            newdimText = textBox_NewRextDim.Text;
            diaResult = DialogResult.OK;
            this.Close();

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void button_Cancel_Click(object sender, EventArgs e)
        {
            diaResult = DialogResult.Cancel;
            this.Close();

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.comboBox_TextDim = new System.Windows.Forms.ComboBox();
            this.textBox_NewRextDim = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.button_OK = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // comboBox_TextDim
            // 
            this.comboBox_TextDim.FormattingEnabled = true;
            this.comboBox_TextDim.Location = new System.Drawing.Point(110, 7);
            this.comboBox_TextDim.Name = "comboBox_TextDim";
            this.comboBox_TextDim.Size = new System.Drawing.Size(273, 23);
            this.comboBox_TextDim.TabIndex = 0;
            // 
            // textBox_NewRextDim
            // 
            this.textBox_NewRextDim.Location = new System.Drawing.Point(110, 55);
            this.textBox_NewRextDim.Name = "textBox_NewRextDim";
            this.textBox_NewRextDim.Size = new System.Drawing.Size(273, 23);
            this.textBox_NewRextDim.TabIndex = 1;
            this.textBox_NewRextDim.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(24, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(77, 15);
            this.label1.TabIndex = 2;
            this.label1.Text = "选择标注：";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(24, 63);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 15);
            this.label2.TabIndex = 3;
            this.label2.Text = "图名标注";
            // 
            // button_OK
            // 
            this.button_OK.Location = new System.Drawing.Point(110, 105);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 6;
            this.button_OK.Text = "确认";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // button_Cancel
            // 
            this.button_Cancel.Location = new System.Drawing.Point(308, 105);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 7;
            this.button_Cancel.Text = "取消";
            this.button_Cancel.UseVisualStyleBackColor = true;
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            // 
            // FormModifyAllDimText
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(407, 151);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBox_NewRextDim);
            this.Controls.Add(this.comboBox_TextDim);
            this.Name = "FormModifyAllDimText";
            this.Text = "修改图名标注";
            this.Load += new System.EventHandler(this.FormModifyAllDimText_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }


}
