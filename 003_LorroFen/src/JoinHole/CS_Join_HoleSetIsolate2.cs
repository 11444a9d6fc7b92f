/*
 * Declares plain data types for pipe sizes, three Revit ISelectionFilter implementations and a
 * Windows Forms dialog class whose public fields carry its settings. A caller reads these fields
 * after the dialog closes: whether to work on a linked model, a distance, offsets for ducts, cable
 * trays and common casings, casing choices, and whether ducts, cable trays or pipes get a casing.
 * None of these types reference each other.
 */
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;

namespace JoinHole
{
    public class PipeDiameterList
    {
    }
    public class pipeCasingSoftList
    {
    }
    public class pipeCasingInflexList
    {
    }
    /// <summary>
    /// Holds one named pipe size as four independent doubles with nothing tying them together, so a
    /// caller must keep the diameters and tolerance consistent.
    /// </summary>
    public class PipeDiameter
    {
        public string name;
        public double diameter;
        public double outerDiameter;
        public double outerTol;
        public double InnerDiameter;
    }
    /// <summary>
    /// ISelectionFilter asks AllowElement for each element and AllowReference for each reference
    /// while a user picks in Revit, accepting only where the answer is true.
    /// </summary>
    public class HoleSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element element)
        {
            return (default);
        }
        public bool AllowReference(Reference refer, XYZ point)
        {
            return (default);
        }
    }
    public class RevitLinkedModelFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            return (default);
        }
        public bool AllowReference(Reference reference, XYZ position)
        {
            return (default);
        }
    }
    public class linkMEPFilter : ISelectionFilter
    {
        /// <summary>
        /// Private field with no initializer, so it is null until code in this class assigns it.
        /// </summary>
        RevitLinkInstance rvtIns;
        public bool AllowElement(Element elem)
        {
            return (default);
        }
        public bool AllowReference(Reference reference, XYZ position)
        {
            return (default);
        }
    }
    /// <summary>
    /// The public fields are the dialog's output; the three offsets start at 50, distance at 0, and
    /// islink and the duct and cable tray casing flags at false.
    /// </summary>
    public class FormJoinHole : System.Windows.Forms.Form
    {
        public bool islink = false;
        public int distance = 0;
        /// <summary>
        /// This is a plain field, separate from the Form.DialogResult property, so setting one does
        /// not change the other.
        /// </summary>
        public System.Windows.Forms.DialogResult result;
        public int ductOffset = 50;
        public int cableTrayOffset = 50;
        /// <summary>
        /// Unlike most settings here, PipeCasingWay, commonCasWay and pipeAddCas have no
        /// initializer, so they start at 0 or false by C# field defaults.
        /// </summary>
        public int  PipeCasingWay;
        public int commonCasWay;
        public int CommonOffset = 50;
        public bool  pipeAddCas;
        public bool ductAddCas = false;
        public bool CableTrayAddCas = false;
        System.ComponentModel.IContainer components = null;
        System.Windows.Forms.Button button_OK;
        System.Windows.Forms.Button button_Cancel;
        System.Windows.Forms.RadioButton radioButton_NowModel;
        System.Windows.Forms.RadioButton radioButton_LinkModel;
        System.Windows.Forms.Label label1;
        System.Windows.Forms.TextBox textBox_Distance;
        System.Windows.Forms.Label label2;
        System.Windows.Forms.GroupBox groupBox_Duct;
        System.Windows.Forms.Label label4;
        System.Windows.Forms.TextBox textBox_DuctOffset;
        System.Windows.Forms.Label label3;
        System.Windows.Forms.CheckBox checkBox_DuctAddCas;
        System.Windows.Forms.GroupBox groupBox_CableTray;
        System.Windows.Forms.Label label5;
        System.Windows.Forms.TextBox textBox_CableTrayOffset;
        System.Windows.Forms.Label label6;
        System.Windows.Forms.CheckBox checkBox_CableTrayAddCas;
        System.Windows.Forms.GroupBox groupBox_Pipe;
        System.Windows.Forms.Label label10;
        System.Windows.Forms.TextBox textBox_CommonCasOffset;
        System.Windows.Forms.Label label9;
        System.Windows.Forms.Label label8;
        System.Windows.Forms.ComboBox comboBox_CommonCasLevel;
        System.Windows.Forms.Label label7;
        System.Windows.Forms.RadioButton radioButton_CommonCas;
        System.Windows.Forms.RadioButton radioButton_SoftCas;
        System.Windows.Forms.RadioButton radioButton_InflexCas;
        System.Windows.Forms.CheckBox checkBox_PipeAddCas;
    }
}
