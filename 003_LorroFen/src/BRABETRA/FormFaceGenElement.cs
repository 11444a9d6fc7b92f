using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FaceGenElement;

namespace BRABETRA
{
    /// <summary>
    /// 面生成楼板：选墙类型、板类型、标高（按标高值列出）和详图编号
    /// </summary>
    public class FormFaceGenElement : Form
    {
        public int wallTypeIndex;
        public int floorTypeIndex;
        public int LevelIndex;
        public int floorEdgeIndex;

        ComboBox comboWallType;
        ComboBox comboFloorType;
        ComboBox comboLevel;
        NumericUpDown numericEdge;

        public FormFaceGenElement(List<string> wallTypes, List<string> floorTypes, List<double> levels)
        {
            InitializeComponent();
            comboWallType.Items.AddRange(wallTypes.ToArray());
            comboFloorType.Items.AddRange(floorTypes.ToArray());
            levels.ForEach(lv => comboLevel.Items.Add("标高 " + Math.Round(lv * 304.8)));
            foreach (ComboBox combo in new[] { comboWallType, comboFloorType, comboLevel }) combo.ReadData(this);
        }

        void InitializeComponent()
        {
            string[] labels = { "墙类型", "板类型", "标高", "详图编号" };
            this.comboWallType = new ComboBox();
            this.comboFloorType = new ComboBox();
            this.comboLevel = new ComboBox();
            this.numericEdge = new NumericUpDown();
            Control[] inputs = { comboWallType, comboFloorType, comboLevel, numericEdge };
            for (int i = 0; i < inputs.Length; i++)
            {
                this.Controls.Add(new Label { Text = labels[i], Location = new System.Drawing.Point(12, 15 + i * 30), AutoSize = true });
                inputs[i].Location = new System.Drawing.Point(90, 12 + i * 30);
                inputs[i].Size = new System.Drawing.Size(180, 21);
                if (inputs[i] is ComboBox) ((ComboBox)inputs[i]).DropDownStyle = ComboBoxStyle.DropDownList;
                this.Controls.Add(inputs[i]);
            }
            this.numericEdge.Maximum = 1000;
            Button buttonOK = new Button { Text = "确定", Location = new System.Drawing.Point(114, 135) };
            Button buttonCancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(195, 135) };
            buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.Controls.Add(buttonOK);
            this.Controls.Add(buttonCancel);
            this.AcceptButton = buttonOK;
            this.CancelButton = buttonCancel;
            this.ClientSize = new System.Drawing.Size(284, 170);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "面生成楼板";
        }

        void buttonOK_Click(object sender, EventArgs e)
        {
            wallTypeIndex = comboWallType.SelectedIndex;
            floorTypeIndex = comboFloorType.SelectedIndex;
            LevelIndex = comboLevel.SelectedIndex;
            floorEdgeIndex = (int)decimal.Parse(numericEdge.Text);
            this.DialogResult = DialogResult.OK;
        }
    }
}
