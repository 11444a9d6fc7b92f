/*
 * Windows Forms dialog with the inputs for a two-run stairs: step depth and width, landing and
 * well widths, bottom and top levels with offsets, step counts per run, stairs and railing types,
 * inside and outside railing checkboxes, measure buttons and a preview picture. The four step and
 * width text boxes and two labels are public so other classes can read or fill them. The form
 * holds the shared TwoRunData, and TwoRunData points back to the form through its FormTwoRun
 * property.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB;

namespace ClassLibrary1.AlmeTo
{
    public class FormTwoRun : Form
    {
        private System.ComponentModel.IContainer components;
        private Button buttonOk;
        private Button buttonCancel;
        private PictureBox pictureBoxTwoRunPreview;
        private Button buttonUiSelect;
        private GroupBox groupBoxStairsParameter;
        private Label labelStepDeep;
        public TextBox textBoxStepDeep;
        public TextBox textBoxStepWidth;
        private Label labelStepWidth;
        public TextBox textBoxLandingWidth;
        public TextBox textBoxWellWidth;
        private Label labelLandingWidth;
        private Label labelWellWidth;
        private GroupBox groupBoxRailing;
        private ComboBox comboBoxRailingTypes;
        private Label labelStairsType;
        private CheckBox checkBoxRailingInside;
        private CheckBox checkBoxRailingOutside;
        private ComboBox comboBoxBottomLevel;
        private ComboBox comboBoxTopLevel;
        private Label labelTopLevel;
        private Label labelButtomLevel;
        private ComboBox comboBoxStairsTypes;
        private Label labelSecondRunStepNum;
        private Label labelFirstRunStepNum;
        private TextBox textBoxSecondRunStepNum;
        private TextBox textBoxFirstRunStepNum;
        private Label labelTopOffset;
        private Label labelBottomOffset;
        private TextBox textBoxTopOffset;
        private TextBox textBoxBottomOffset;
        private GroupBox groupBoxConstraint;
        private GroupBox groupBoxSize;
        private GroupBox groupBoxRailingType;
        private Button buttonMeasureLandingWidthBC;
        private Button buttonMeasureStepDeep;
        private Button buttonMeasureStepWidthTB;
        private Button buttonMeasureWellWidthTJ;
        private CheckBox checkBoxShowAlways;
        public Label labelAC;
        public Label label1;

        /// <summary>
        /// Shared parameter object that the dialog and StairsExternalEvent both work from.
        /// </summary>
        internal TwoRunData TwoRunData { get; set; }

        internal bool ShowFlag { get; set; }

        /// <summary>
        /// Win32 import that synthesizes a keyboard event; the Keys value is passed as the
        /// virtual-key code and dwFlags selects press or release.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "keybd_event", SetLastError = true)]
        public static extern void keybd_event(Keys bVk, byte bScan, uint dwFlags, uint dwExtraInfo);
    }
}
