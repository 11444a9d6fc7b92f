using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Form = System.Windows.Forms.Form;

namespace BRABETRA
{
    /// <summary>
    /// 创建过梁与压顶：按楼层与墙类型或选择墙体，洞宽对应的过梁尺寸(mm)，压顶高度与伸出长度(mm)；确定时写入AddBeamInWall的设置
    /// </summary>
    public class AddBeamForm : Form
    {
        CheckedListBox listLevels = new CheckedListBox();
        CheckedListBox listWallTypes = new CheckedListBox();
        RadioButton radioFilter = new RadioButton();
        RadioButton radioPick = new RadioButton();
        CheckBox checkBeam = new CheckBox();
        CheckBox checkYD = new CheckBox();
        CheckBox checkDoor = new CheckBox();
        CheckBox checkWindow = new CheckBox();
        CheckBox checkOpening = new CheckBox();
        DataGridView gridSizes = new DataGridView();
        TextBox textHeightYD = new TextBox();
        TextBox textLengthYD = new TextBox();
        Button buttonOK = new Button();
        Button buttonCancel = new Button();

        public AddBeamForm()
        {
            InitializeComponent();
            foreach (Element level in AddBeamInWall.m_levels)
                listLevels.Items.Add(level.Name);
            foreach (string name in AddBeamInWall.m_wallTypeNames)
                listWallTypes.Items.Add(name, true);
            // 洞宽范围[最小,最大)对应的过梁宽(-1为墙宽)、高与每侧伸出长度
            foreach (double[] row in new[] { new double[] { 0, 1500, -1, 120, 250 }, new double[] { 1500, 2400, -1, 180, 250 }, new double[] { 2400, 4000, -1, 240, 370 } })
                gridSizes.Rows.Add(row.Cast<object>().ToArray());
        }

        void InitializeComponent()
        {
            this.SuspendLayout();
            this.radioFilter.Text = "按楼层和墙类型";
            this.radioFilter.Checked = true;
            this.radioPick.Text = "选择墙体";
            this.checkBeam.Text = "过梁";
            this.checkBeam.Checked = true;
            this.checkYD.Text = "窗户压顶";
            this.checkDoor.Text = "门";
            this.checkDoor.Checked = true;
            this.checkWindow.Text = "窗";
            this.checkWindow.Checked = true;
            this.checkOpening.Text = "洞口";
            this.checkOpening.Checked = true;
            int x = 12;
            foreach (Control c in new Control[] { radioFilter, radioPick, checkBeam, checkYD, checkDoor, checkWindow, checkOpening })
            {
                c.Location = new System.Drawing.Point(x, 12);
                c.Width = c.Text.Length * 14 + 24;
                x += c.Width;
            }
            this.listLevels.CheckOnClick = true;
            this.listLevels.Location = new System.Drawing.Point(12, 44);
            this.listLevels.Size = new System.Drawing.Size(180, 150);
            this.listWallTypes.CheckOnClick = true;
            this.listWallTypes.Location = new System.Drawing.Point(200, 44);
            this.listWallTypes.Size = new System.Drawing.Size(220, 150);
            foreach (string header in new[] { "洞宽最小", "洞宽最大", "梁宽(-1墙宽)", "梁高", "伸出长度" })
                this.gridSizes.Columns.Add(header, header);
            this.gridSizes.Location = new System.Drawing.Point(12, 202);
            this.gridSizes.Size = new System.Drawing.Size(560, 120);
            Label labelYD = new Label { Text = "压顶高度/伸出长度", Location = new System.Drawing.Point(12, 334), AutoSize = true };
            this.textHeightYD.Text = "100";
            this.textHeightYD.Location = new System.Drawing.Point(150, 330);
            this.textLengthYD.Text = "100";
            this.textLengthYD.Location = new System.Drawing.Point(260, 330);
            this.buttonOK.Text = "确定";
            this.buttonOK.Location = new System.Drawing.Point(400, 364);
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.Text = "取消";
            this.buttonCancel.Location = new System.Drawing.Point(490, 364);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(584, 400);
            this.Controls.AddRange(new Control[] { radioFilter, radioPick, checkBeam, checkYD, checkDoor, checkWindow, checkOpening, listLevels, listWallTypes, gridSizes, labelYD, textHeightYD, textLengthYD, buttonOK, buttonCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "创建过梁与压顶";
            this.ResumeLayout(false);
        }

        void buttonOK_Click(object sender, EventArgs e)
        {
            List<BeamSize> sizes = new List<BeamSize>();
            double heightYD, lengthYD;
            try
            {
                foreach (DataGridViewRow row in gridSizes.Rows)
                {
                    if (row.IsNewRow) continue;
                    double[] v = Enumerable.Range(0, 5).Select(i => Convert.ToDouble(row.Cells[i].Value)).ToArray();
                    sizes.Add(new BeamSize { Min = v[0], Max = v[1], Width = v[2], Height = v[3], AddLength = v[4] });
                }
                heightYD = double.Parse(textHeightYD.Text);
                lengthYD = double.Parse(textLengthYD.Text);
            }
            catch (FormatException)
            {
                MessageBox.Show("请输入数值");
                return;
            }
            AddBeamInWall.m_isPick = radioPick.Checked;
            AddBeamInWall.m_isBeam = checkBeam.Checked;
            AddBeamInWall.m_isYD = checkYD.Checked;
            AddBeamInWall.m_isDoor = checkDoor.Checked;
            AddBeamInWall.m_isWindow = checkWindow.Checked;
            AddBeamInWall.m_isOpening = checkOpening.Checked;
            AddBeamInWall.m_sizes = sizes;
            AddBeamInWall.m_height_yd = heightYD;
            AddBeamInWall.m_length_out_yd = lengthYD;
            AddBeamInWall.m_levelNums = listLevels.CheckedIndices.Cast<int>().Select(i => AddBeamInWall.m_levels[i] as Level).ToList();
            AddBeamInWall.m_wallTypeNeeded = listWallTypes.CheckedItems.Cast<string>().ToList();
            this.DialogResult = DialogResult.OK;
        }
    }
}
