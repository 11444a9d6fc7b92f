/*
 * Modal dialog that collects a length and a cut count for CmdByDisAndNum. On load it prefills both
 * boxes from a shared ini file under the common application data folder, if that file exists. On
 * OK it parses both boxes, publishes them through Length and Number, and writes the count back to
 * the same file. A box that fails to parse turns the result into Cancel, which the command treats
 * as an abort.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LorroFen.ClipWall
{
    public class DisAndNumInputeFrm : Form
    {
        public double Length { get; set; }
        public int Number { get; set; }
        public DisAndNumInputeFrm()
        {
            InitializeComponent();
        }
        #region 界面加载
        private void UiInputeFrm_Load(object sender, EventArgs e)
        {
            this.Text = "切分墙体";
            string path = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                          + @"\Autodesk\Revit\Addins\2017\ClipWallSettingOne.ini";

            if (System.IO.File.Exists(path))
            {
                Read_Ini(path);
            }
        }
        private void Read_Ini(string mypath)
        {
            string smallHeight = OTSetting.Read("门窗设置", "小于高度参数", "2000.0", 500, mypath);
            // The stored height setting is scaled by 0.05 before display, so a stored 2000.0 shows
            // as 100.
            double sH = double.Parse(smallHeight) * 0.05;
            this.tbInpute1.Text = sH.ToString();
            string clipNum = OTSetting.Read("剪切设置", "剪切数量", "2", 500, mypath);

            // The count text is shown as read, without parsing.
            this.tbInpute2.Text = clipNum;
        }

        public void saveSetting(string mypath)
        {

            // Only the count is persisted; the length box is never written back.
            OTSetting.Write("剪切设置", "剪切数量", this.tbInpute2.Text, mypath);

        }
        #endregion
        #region 界面交互
        /// <summary>
        /// 当点击'确定'按钮时执行
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            double length;
            // The designer sets btnOk.DialogResult to OK, and the button applies it before raising
            // Click. Assigning Cancel here replaces it, so a bad entry closes the form as
            // cancelled.
            if (!double.TryParse(tbInpute1.Text, out length))
            {
                tbInpute1.Text = @"error";
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                return;
            }
            // Length is set before the count is checked, so it can hold a value even when the
            // dialog ends as Cancel.
            Length = length;

            int num;
            if (!int.TryParse(tbInpute2.Text, out num))
            {
                tbInpute2.Text = @"error";
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                return;
            }
            Number = num;
            string path = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                          + @"\Autodesk\Revit\Addins\2017\ClipWallSettingOne.ini";


            if (System.IO.File.Exists(path))
            {
                // Settings are saved only when the ini file already exists; the form never creates
                // it.
                saveSetting(path);
            }

            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }
        /// <summary>
        /// 当点击'取消'按钮时执行
        /// </summary>
        private void btnConcel_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.tbInpute1 = new System.Windows.Forms.TextBox();
            this.lbIntro1 = new System.Windows.Forms.Label();
            this.lbUnit = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnConcel = new System.Windows.Forms.Button();
            this.lbIntro2 = new System.Windows.Forms.Label();
            this.tbInpute2 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // tbInpute1
            // 
            this.tbInpute1.Location = new System.Drawing.Point(127, 26);
            this.tbInpute1.MaxLength = 8;
            this.tbInpute1.Name = "tbInpute1";
            this.tbInpute1.Size = new System.Drawing.Size(46, 21);
            this.tbInpute1.TabIndex = 0;
            this.tbInpute1.Text = "0";
            this.tbInpute1.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lbIntro1
            // 
            this.lbIntro1.AutoSize = true;
            this.lbIntro1.Location = new System.Drawing.Point(12, 29);
            this.lbIntro1.Name = "lbIntro1";
            this.lbIntro1.Size = new System.Drawing.Size(113, 12);
            this.lbIntro1.TabIndex = 1;
            this.lbIntro1.Text = "相邻两侧最近门窗距离";
            // 
            // lbUnit
            // 
            this.lbUnit.AutoSize = true;
            this.lbUnit.Location = new System.Drawing.Point(179, 29);
            this.lbUnit.Name = "lbUnit";
            this.lbUnit.Size = new System.Drawing.Size(113, 12);
            this.lbUnit.TabIndex = 1;
            this.lbUnit.Text = "高度(m)";
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(105, 100);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "确定";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnConcel
            // 
            this.btnConcel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnConcel.Location = new System.Drawing.Point(201, 100);
            this.btnConcel.Name = "btnConcel";
            this.btnConcel.Size = new System.Drawing.Size(75, 23);
            this.btnConcel.TabIndex = 2;
            this.btnConcel.Text = "取消";
            this.btnConcel.UseVisualStyleBackColor = true;
            this.btnConcel.Click += new System.EventHandler(this.btnConcel_Click);
            // 
            // lbIntro2
            // 
            this.lbIntro2.AutoSize = true;
            this.lbIntro2.Location = new System.Drawing.Point(51, 65);
            this.lbIntro2.Name = "lbIntro2";
            this.lbIntro2.Size = new System.Drawing.Size(65, 12);
            this.lbIntro2.TabIndex = 1;
            this.lbIntro2.Text = "切分数量";
            // 
            // tbInpute2
            // 
            this.tbInpute2.Location = new System.Drawing.Point(127, 62);
            this.tbInpute2.MaxLength = 8;
            this.tbInpute2.Name = "tbInpute2";
            this.tbInpute2.Size = new System.Drawing.Size(46, 21);
            this.tbInpute2.TabIndex = 0;
            this.tbInpute2.Text = "0";
            this.tbInpute2.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // UiInputeFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(293, 137);
            this.Controls.Add(this.btnConcel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lbUnit);
            this.Controls.Add(this.lbIntro2);
            this.Controls.Add(this.lbIntro1);
            this.Controls.Add(this.tbInpute2);
            this.Controls.Add(this.tbInpute1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "UiInputeFrm";
            this.Load += new System.EventHandler(this.UiInputeFrm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #region 界面声明
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox tbInpute1;
        private System.Windows.Forms.Label lbIntro1;
        private System.Windows.Forms.Label lbUnit;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnConcel;
        private System.Windows.Forms.Label lbIntro2;
        private System.Windows.Forms.TextBox tbInpute2;
        #endregion
    }
}
