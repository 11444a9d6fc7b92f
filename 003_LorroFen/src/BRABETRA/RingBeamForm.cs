using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Form = System.Windows.Forms.Form;

namespace BRABETRA
{
    /// <summary>
    /// 创建圈梁：自动(按楼层与墙类型)或选择墙体，顶部/中部/底部圈梁，墙高下限与中部间距(m)，各墙厚的圈梁宽高(mm)；确定时写入CreateRingBeam的设置
    /// </summary>
    public class RingBeamForm : Form
    {
        CheckedListBox listLevels = new CheckedListBox();
        CheckedListBox listWallTypes = new CheckedListBox();
        RadioButton radioAuto = new RadioButton();
        RadioButton radioPick = new RadioButton();
        CheckBox checkTop = new CheckBox();
        CheckBox checkMiddle = new CheckBox();
        CheckBox checkDouble = new CheckBox();
        TextBox textHeightLimit = new TextBox();
        TextBox textSpace = new TextBox();
        DataGridView gridSizes = new DataGridView();
        Button buttonOK = new Button();
        Button buttonCancel = new Button();

        public RingBeamForm()
        {
            InitializeComponent();
            foreach (var level in CreateRingBeam.m_levels)
                listLevels.Items.Add(level.Name);
            foreach (string name in CreateRingBeam.m_wallTypeNames)
                listWallTypes.Items.Add(name, true);
            // 每种墙厚一行：圈梁宽(-1为墙宽)、梁高
            foreach (double width in CreateRingBeam.m_wallWidthes)
                gridSizes.Rows.Add(width, -1, 200);
        }

        void InitializeComponent()
        {
            this.SuspendLayout();
            this.radioAuto.Text = "按楼层和墙类型";
            this.radioAuto.Checked = true;
            this.radioPick.Text = "选择墙体";
            this.checkTop.Text = "顶部圈梁";
            this.checkTop.Checked = true;
            this.checkMiddle.Text = "中部圈梁";
            this.checkDouble.Text = "底部圈梁";
            int x = 12;
            foreach (Control c in new Control[] { radioAuto, radioPick, checkTop, checkMiddle, checkDouble })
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
            foreach (string header in new[] { "墙厚", "梁宽(-1墙宽)", "梁高" })
                this.gridSizes.Columns.Add(header, header);
            this.gridSizes.Location = new System.Drawing.Point(12, 202);
            this.gridSizes.Size = new System.Drawing.Size(408, 120);
            Label labelLimit = new Label { Text = "墙高不小于(m)/中部间距(m)", Location = new System.Drawing.Point(12, 334), AutoSize = true };
            this.textHeightLimit.Text = "0";
            this.textHeightLimit.Location = new System.Drawing.Point(200, 330);
            this.textSpace.Text = "2";
            this.textSpace.Location = new System.Drawing.Point(310, 330);
            this.buttonOK.Text = "确定";
            this.buttonOK.Location = new System.Drawing.Point(250, 364);
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.Text = "取消";
            this.buttonCancel.Location = new System.Drawing.Point(340, 364);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(432, 400);
            this.Controls.AddRange(new Control[] { radioAuto, radioPick, checkTop, checkMiddle, checkDouble, listLevels, listWallTypes, gridSizes, labelLimit, textHeightLimit, textSpace, buttonOK, buttonCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "创建圈梁";
            this.ResumeLayout(false);
        }

        void buttonOK_Click(object sender, EventArgs e)
        {
            List<RingBeamSize> sizes = new List<RingBeamSize>();
            double limit, space;
            try
            {
                foreach (DataGridViewRow row in gridSizes.Rows)
                {
                    if (row.IsNewRow) continue;
                    sizes.Add(new RingBeamSize { Width_Wall = Convert.ToDouble(row.Cells[0].Value), Width_Beam = Convert.ToDouble(row.Cells[1].Value), Height = Convert.ToDouble(row.Cells[2].Value) });
                }
                limit = double.Parse(textHeightLimit.Text);
                space = double.Parse(textSpace.Text);
            }
            catch (FormatException)
            {
                MessageBox.Show("请输入数值");
                return;
            }
            CreateRingBeam.m_isAuto = radioAuto.Checked;
            CreateRingBeam.m_first_isTop = checkTop.Checked;
            CreateRingBeam.m_isMiddle = checkMiddle.Checked;
            CreateRingBeam.m_isDouble = checkDouble.Checked;
            CreateRingBeam.m_height_limit = limit;
            CreateRingBeam.m_length_space = space;
            CreateRingBeam.m_sizes = sizes;
            CreateRingBeam.m_levelNums = listLevels.CheckedIndices.Cast<int>().Select(i => CreateRingBeam.m_levels[i]).ToList();
            CreateRingBeam.m_wallTypeNeeded = listWallTypes.CheckedItems.Cast<string>().ToList();
            this.DialogResult = DialogResult.OK;
        }
    }
}
