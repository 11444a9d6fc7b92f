using System.Windows.Forms;

namespace NorviRen
{
    /// <summary>
    /// 梁板切墙：选择梁板在主模型还是在链接模型中
    /// </summary>
    public class FormBeamFloorCutWall : Form
    {
        RadioButton radioHost, radioLinked;

        public FormBeamFloorCutWall()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 1.梁板在链接模型中 0.梁板在主模型中
        /// </summary>
        public int beamFloorHost => radioLinked.Checked ? 1 : 0;

        void InitializeComponent()
        {
            this.radioHost = new RadioButton { Text = "梁板在主模型中", Checked = true, AutoSize = true, Location = new System.Drawing.Point(20, 15) };
            this.radioLinked = new RadioButton { Text = "梁板在链接模型中", AutoSize = true, Location = new System.Drawing.Point(20, 42) };
            Button buttonOK = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(40, 76) };
            Button buttonCancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(121, 76) };
            this.Controls.AddRange(new Control[] { this.radioHost, this.radioLinked, buttonOK, buttonCancel });
            this.AcceptButton = buttonOK;
            this.CancelButton = buttonCancel;
            this.ClientSize = new System.Drawing.Size(220, 112);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "梁板切墙";
        }
    }
}
