/*
 * Modal dialog that asks for the number of pieces used by CmdByNumber. Its Load handler copies the
 * stored cut count from the ini file into the box when the file exists, and OK parses the box as
 * an integer into ClipNum. A value that is not an integer closes the dialog as Cancel. The count
 * key is shared with DisAndNumInputeFrm, which writes it back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LorroFen.ClipWall
{
    public class NumInputeFrm : Form
    {
        //主要参数
        public int ClipNum { get; set; }

        public NumInputeFrm()
        {
            InitializeComponent();
        }

        #region 界面加载
        private void NumInputeFrm_Load(object sender, EventArgs e)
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
            string clipNum = OTSetting.Read("剪切设置", "剪切数量", "2", 500, mypath);

            // The raw stored text goes into the box and is only checked when OK parses it.
            this.tbInpute.Text = clipNum;
        }
        #endregion 

        public void saveSetting(string mypath)
        {
            // Writes the box's text, unparsed, to the same key that Read_Ini reads.
            OTSetting.Write("剪切设置", "剪切数量", this.tbInpute.Text, mypath);
        }
        #region 界面交互
        /// <summary>
        /// 当点击'确定'按钮时执行
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            int num;
            // int.TryParse rejects decimals and blanks, so "2.5" or an empty box ends the dialog
            // as Cancel rather than OK.
            if (!int.TryParse(tbInpute.Text, out num))
            {
                tbInpute.Text = @"error";
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                return;
            }
            ClipNum = num;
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
            this.tbInpute = new System.Windows.Forms.TextBox();
            this.lbIntro = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnConcel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // tbInpute
            // 
            this.tbInpute.Location = new System.Drawing.Point(130, 26);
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
            this.lbIntro.Location = new System.Drawing.Point(27, 29);
            this.lbIntro.Name = "lbIntro";
            this.lbIntro.Size = new System.Drawing.Size(89, 12);
            this.lbIntro.TabIndex = 1;
            this.lbIntro.Text = "分割墙体数量";
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(57, 76);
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
            this.btnConcel.Location = new System.Drawing.Point(153, 76);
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
            this.ClientSize = new System.Drawing.Size(292, 110);
            this.Controls.Add(this.btnConcel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lbIntro);
            this.Controls.Add(this.tbInpute);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "UiInputeFrm";
            this.Load += new System.EventHandler(this.NumInputeFrm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #region 界面声明
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lbIntro;
        private System.Windows.Forms.TextBox tbInpute;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnConcel;
        #endregion

    }
}
