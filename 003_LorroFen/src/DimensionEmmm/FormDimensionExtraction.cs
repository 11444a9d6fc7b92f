/*
 * A Windows Forms dialog that keeps a Revit document, element collections and the user's
 * dimension-annotation choices in public fields, next to user32 imports for reading and changing
 * the active, focused and foreground window. The public fields hold settings such as an angle and
 * a fixed angle, the text and arrowhead types, the words above and below the line, multi-line and
 * same-line flags, and a text position code. The private fields are the dialog's buttons, labels,
 * text boxes, check boxes, combo boxes and timer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace DimensionEmmm
{
    public class FormDimensionExtraction : Form
    {
        /// <summary>
        /// Stores a window handle, the same type that GetActiveWindow returns and SetActiveWindow
        /// accepts.
        /// </summary>
        private IntPtr active;
        public Document doc;
        public FilteredElementCollector textTypeColl;
        /// <summary>
        /// Unlike textTypeColl, this is a plain sequence of elements rather than a
        /// FilteredElementCollector.
        /// </summary>
        public IEnumerable<Element> ArrowHeadTypeColl;
        public double Angle;
        public bool boolfixedAngle;
        public double fixedAngle;
        public bool sameLine;
        public bool multiPoint;
        public TextNoteType noteType;
        public ElementType arrowHeadType;
        public string upLineWord;
        public string downLineWord;
        public bool multiUpLine;
        public bool multiDownLine;
        public int wayTextPosition;
        public bool isclose;
        public string TextCharacter;
        /// <summary>
        /// Holds one of the form's text boxes, and stays null until something assigns it.
        /// </summary>
        private TextBox lastfocusTextbox;

        [DllImport("user32.dll")]
        public static extern IntPtr GetActiveWindow();

        [DllImport("user32.dll")]
        public static extern IntPtr SetActiveWindow(IntPtr hwnd);

        [DllImport("user32", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetFocus();

        /// <summary>
        /// The EntryPoint binds this managed SetFocus to user32's SetForegroundWindow, not to the
        /// Win32 SetFocus function.
        /// </summary>
        [DllImport("user32", EntryPoint = "SetForegroundWindow")]
        public static extern bool SetFocus(IntPtr hWnd);

        private Button button_juhao;

        private Button button_JiaJian;

        private Button button_RebarGrade;

        private Button button_Percent;

        private Button button_RebarGrade4;

        private Button button_RebarGrade3;

        private Button button_RebarGrade2;

        private Button button_RebarGrade1;

        private Label label1;

        private Label label2;

        private TextBox textBox_UpLineWord;

        private TextBox textBox_DownLineWord;

        private CheckBox checkBox_UpMultiLine;

        private CheckBox checkBox_DownMultiline;

        private Label label3;

        private ComboBox comboBox_TextType;

        private ComboBox comboBox_ArrowHeadType;

        private Label label4;

        private Label label5;

        private ComboBox comboBox_TextPosition;

        private CheckBox checkBox3;

        private ComboBox comboBox_Angle;

        private CheckBox checkBox_SameLine;

        private CheckBox checkBox_MultiPoint;

        /// <summary>
        /// C# names are case-sensitive, so this field is separate from checkBox_DownMultiline.
        /// </summary>
        private CheckBox checkBox_DownMultiLine;

        private Timer timer1;

        private IContainer components;

        private ComboBox comboBox_TextCharacter;

        private Label label7;
    }
}
