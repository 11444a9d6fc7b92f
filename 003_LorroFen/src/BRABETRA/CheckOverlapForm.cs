using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Form = System.Windows.Forms.Form;

namespace BRABETRA
{
    /// <summary>
    /// 检测重复图元：勾选楼层与构件类别，选择删除重复图元或在其上画圈标记
    /// </summary>
    public class CheckOverlapForm : Form
    {
        readonly CheckOverlapElement command;
        CheckedListBox listLevels;
        CheckBox checkBeam;
        CheckBox checkColumn;
        CheckBox checkWall;
        CheckBox checkFloor;
        RadioButton radioMark;
        RadioButton radioDelete;
        Button buttonOK;
        Button buttonCancel;

        public CheckOverlapForm(CheckOverlapElement command)
        {
            this.command = command;
            InitializeComponent();
            foreach (Level level in command.AllLevels)
                listLevels.Items.Add(level.Name);
        }

        void InitializeComponent()
        {
            this.listLevels = new CheckedListBox();
            this.checkBeam = new CheckBox();
            this.checkColumn = new CheckBox();
            this.checkWall = new CheckBox();
            this.checkFloor = new CheckBox();
            this.radioMark = new RadioButton();
            this.radioDelete = new RadioButton();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            this.listLevels.CheckOnClick = true;
            this.listLevels.Location = new System.Drawing.Point(12, 12);
            this.listLevels.Size = new System.Drawing.Size(180, 214);
            int y = 12;
            foreach (var pair in new[] { Tuple.Create(checkBeam, "梁"), Tuple.Create(checkColumn, "柱"), Tuple.Create(checkWall, "墙"), Tuple.Create(checkFloor, "楼板") })
            {
                pair.Item1.AutoSize = true;
                pair.Item1.Location = new System.Drawing.Point(206, y);
                pair.Item1.Text = pair.Item2;
                y += 26;
            }
            this.radioMark.AutoSize = true;
            this.radioMark.Checked = true;
            this.radioMark.Location = new System.Drawing.Point(206, 130);
            this.radioMark.Text = "标记重复图元";
            this.radioDelete.AutoSize = true;
            this.radioDelete.Location = new System.Drawing.Point(206, 156);
            this.radioDelete.Text = "删除重复图元";
            this.buttonOK.Location = new System.Drawing.Point(206, 203);
            this.buttonOK.Text = "确定";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(287, 203);
            this.buttonCancel.Text = "取消";
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(374, 238);
            this.Controls.AddRange(new Control[] { this.listLevels, this.checkBeam, this.checkColumn, this.checkWall, this.checkFloor, this.radioMark, this.radioDelete, this.buttonOK, this.buttonCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "检测重复图元";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        void buttonOK_Click(object sender, EventArgs e)
        {
            command.NeededLevels = listLevels.CheckedIndices.Cast<int>().Select(i => command.AllLevels[i]).ToList();
            command.IsBeam = checkBeam.Checked;
            command.IsColumn = checkColumn.Checked;
            command.IsWall = checkWall.Checked;
            command.IsFloor = checkFloor.Checked;
            command.IsDelete = radioDelete.Checked;
            DialogResult = DialogResult.OK;
        }
    }
}
