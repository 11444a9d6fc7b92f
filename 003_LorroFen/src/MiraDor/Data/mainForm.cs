using System.Windows.Forms;
using Autodesk.Revit.DB;
using Form = System.Windows.Forms.Form;

namespace MiraDor.Data
{
    /// <summary>
    /// 管线翻弯：翻弯角度（度，正为向上或向左）、翻弯距离（毫米）、上下或左右翻弯、是否按所选对象翻越、是否同时翻平行管线。
    /// 翻弯命令把它开在一旁，每次翻弯读一次；关闭它命令就结束。设定存在 INI 的 [PipeBend] 里。
    /// </summary>
    public class mainForm : Form
    {
        const string Section = "PipeBend";
        public double crossAngle;
        /// <summary>
        /// 翻弯距离（英尺）
        /// </summary>
        public double crossDis;
        public bool isCrossDirectV = true;
        public bool isDependObject;
        public bool isMultipleSelection;
        public bool isClosed;
        NumericUpDown numAngle, numDistance;
        RadioButton radioVertical, radioHorizontal;
        CheckBox checkObject, checkMultiple;

        public mainForm(Document doc)
        {
            InitializeComponent();
            numAngle.Value = decimal.Parse(PipeBend.OTSetting.Read(Section, "crossAngle", "45", 20));
            numDistance.Value = decimal.Parse(PipeBend.OTSetting.Read(Section, "crossDisMm", "300", 20));
            radioHorizontal.Checked = PipeBend.OTSetting.Read(Section, "vertical", "1", 5) == "0";
            ReadControls();
        }

        void InitializeComponent()
        {
            this.numAngle = new NumericUpDown { Minimum = -90, Maximum = 90, Location = new System.Drawing.Point(110, 12), Size = new System.Drawing.Size(120, 21) };
            this.numDistance = new NumericUpDown { Minimum = -10000, Maximum = 10000, Location = new System.Drawing.Point(110, 40), Size = new System.Drawing.Size(120, 21) };
            this.radioVertical = new RadioButton { Text = "上下翻弯", AutoSize = true, Checked = true, Location = new System.Drawing.Point(12, 70) };
            this.radioHorizontal = new RadioButton { Text = "左右翻弯", AutoSize = true, Location = new System.Drawing.Point(120, 70) };
            this.checkObject = new CheckBox { Text = "翻越所选对象", AutoSize = true, Location = new System.Drawing.Point(12, 96) };
            this.checkMultiple = new CheckBox { Text = "同时翻平行管线", AutoSize = true, Location = new System.Drawing.Point(12, 122) };
            this.SuspendLayout();
            this.Controls.Add(new Label { Text = "翻弯角度(度)", AutoSize = true, Location = new System.Drawing.Point(12, 15) });
            this.Controls.Add(new Label { Text = "翻弯距离(mm)", AutoSize = true, Location = new System.Drawing.Point(12, 43) });
            this.Controls.AddRange(new Control[] { numAngle, numDistance, radioVertical, radioHorizontal, checkObject, checkMultiple });
            this.numAngle.ValueChanged += delegate { ReadControls(); };
            this.numDistance.ValueChanged += delegate { ReadControls(); };
            this.radioVertical.CheckedChanged += delegate { ReadControls(); };
            this.checkObject.CheckedChanged += delegate { ReadControls(); };
            this.checkMultiple.CheckedChanged += delegate { ReadControls(); };
            this.ClientSize = new System.Drawing.Size(244, 152);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "管线翻弯";
            this.FormClosed += delegate { isClosed = true; };
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        void ReadControls()
        {
            crossAngle = (double)numAngle.Value;
            crossDis = (double)numDistance.Value / 304.8;
            isCrossDirectV = radioVertical.Checked;
            isDependObject = checkObject.Checked;
            isMultipleSelection = checkMultiple.Checked;
        }

        /// <summary>
        /// 选择时可改设定，修改模型时不可改
        /// </summary>
        public void ModifyEnable(bool enable)
        {
            foreach (Control c in this.Controls)
                c.Enabled = enable;
        }

        /// <summary>
        /// 记下当前设定，下次打开时读回
        /// </summary>
        public void SaveSettings()
        {
            PipeBend.OTSetting.Write(Section, "crossAngle", numAngle.Value.ToString());
            PipeBend.OTSetting.Write(Section, "crossDisMm", numDistance.Value.ToString());
            PipeBend.OTSetting.Write(Section, "vertical", radioVertical.Checked ? "1" : "0");
        }
    }
}
