/*
 * Modal dialog that asks for the spacing used by CmdByDistance. On load it fills the box from the
 * ini file under the common application data folder when that file exists, scaling the stored
 * height setting by 0.05. On OK it parses the box into Length and closes as OK, or closes as
 * Cancel when the text is not a number.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LorroFen.ClipWall
{
    public class DisInputeFrm : Form
    {
        #region 主要参数
        public double Length { get; set; }
        #endregion
        public DisInputeFrm()
        {
            InitializeComponent();
        }
        #region 界面加载
        private void UiInputeFrm_Load(object sender, EventArgs e)
        {
            this.Text = "切分墙体";
            string path=System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                + @"\Autodesk\Revit\Addins\2017\ClipWallSettingOne.ini";
            if (System.IO.File.Exists(path))
            {
                Read_Ini(path);
            }            
        }
        private void Read_Ini(string mypath)
        {
            string smallHeight = OTSetting.Read("门窗设置", "小于高度参数", "2000.0", 500, mypath);
            // Unlike the TryParse used on OK, double.Parse throws if the stored text is not a
            // number; a stored 2000.0 shows as 100.
            double sH = double.Parse(smallHeight) * 0.05;
            this.tbInpute.Text = sH.ToString();
        }
        #endregion 
        public void saveSetting(string mypath)
        {
        }
        #region 界面交互
        /// <summary>
        /// 当点击'确定'按钮时执行
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            double length;
            // The button's own OK result is applied before this handler runs, so assigning Cancel
            // here is what turns a parse failure into a cancelled dialog.
            if (!double.TryParse(tbInpute.Text, out length))
            {
                tbInpute.Text = @"error";
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                return;
            }
            Length = length;
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }
        /// <summary>
        /// 当点击'取消'按钮时执行
        /// </summary>
        private void btnConcel_Click(object sender, EventArgs e)
        {
            // The designer also assigns this through btnConcel.DialogResult, so this line repeats
            // it.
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
            this.tbInpute = new System.Windows.Forms.TextBox();
            this.lbIntro = new System.Windows.Forms.Label();
            this.lbUnit = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnConcel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // tbInpute
            // 
            this.tbInpute.Location = new System.Drawing.Point(125, 26);
            this.tbInpute.MaxLength = 8;
            this.tbInpute.Name = "tbInpute";
            this.tbInpute.Size = new System.Drawing.Size(46, 21);
            this.tbInpute.TabIndex = 0;
            this.tbInpute.Text = "0";
            this.tbInpute.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lbIntro
            // 
            this.lbIntro.AutoSize = true;
            this.lbIntro.Location = new System.Drawing.Point(12, 29);
            this.lbIntro.Name = "lbIntro";
            this.lbIntro.Size = new System.Drawing.Size(113, 12);
            this.lbIntro.TabIndex = 1;
            this.lbIntro.Text = "相邻两侧最近门窗距离";
            // 
            // lbUnit
            // 
            this.lbUnit.AutoSize = true;
            this.lbUnit.Location = new System.Drawing.Point(177, 29);
            this.lbUnit.Name = "lbUnit";
            this.lbUnit.Size = new System.Drawing.Size(89, 12);
            this.lbUnit.TabIndex = 1;
            this.lbUnit.Text = "距离(m)";
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(60, 78);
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
            this.btnConcel.Location = new System.Drawing.Point(156, 78);
            this.btnConcel.Name = "btnConcel";
            this.btnConcel.Size = new System.Drawing.Size(75, 23);
            this.btnConcel.TabIndex = 2;
            this.btnConcel.Text = "取消";
            this.btnConcel.UseVisualStyleBackColor = true;
            this.btnConcel.Click += new System.EventHandler(this.btnConcel_Click);
            // 
            // UiInputeFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(288, 110);
            this.Controls.Add(this.btnConcel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lbUnit);
            this.Controls.Add(this.lbIntro);
            this.Controls.Add(this.tbInpute);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "UiInputeFrm";
            this.Load += new System.EventHandler(this.UiInputeFrm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #region 界面声明
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox tbInpute;
        private System.Windows.Forms.Label lbIntro;
        private System.Windows.Forms.Label lbUnit;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnConcel;

        #endregion
    }
}
