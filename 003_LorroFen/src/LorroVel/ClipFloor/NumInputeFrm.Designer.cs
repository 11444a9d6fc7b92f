namespace LorroVel.ClipFloor
{
    partial class NumInputeFrm
    {
        /// <summary>
        /// 必需的设计器变量
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源
        /// </summary>
        /// <param name="disposing">是否释放托管资源</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器支持所需的方法
        /// </summary>
        private void InitializeComponent()
        {
            this.lbIntro = new System.Windows.Forms.Label();
            this.tbInpute = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnConcel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbIntro
            // 
            this.lbIntro.AutoSize = true;
            this.lbIntro.Location = new System.Drawing.Point(12, 18);
            this.lbIntro.Name = "lbIntro";
            this.lbIntro.Size = new System.Drawing.Size(113, 12);
            this.lbIntro.TabIndex = 0;
            this.lbIntro.Text = "请输入切楼板数量：";
            // 
            // tbInpute
            // 
            this.tbInpute.Location = new System.Drawing.Point(131, 15);
            this.tbInpute.Name = "tbInpute";
            this.tbInpute.Size = new System.Drawing.Size(100, 21);
            this.tbInpute.TabIndex = 1;
            this.tbInpute.Text = "20";
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(56, 52);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "确定";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnConcel
            // 
            this.btnConcel.Location = new System.Drawing.Point(156, 52);
            this.btnConcel.Name = "btnConcel";
            this.btnConcel.Size = new System.Drawing.Size(75, 23);
            this.btnConcel.TabIndex = 3;
            this.btnConcel.Text = "取消";
            this.btnConcel.UseVisualStyleBackColor = true;
            this.btnConcel.Click += new System.EventHandler(this.btnConcel_Click);
            // 
            // NumInputeFrm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnConcel;
            this.ClientSize = new System.Drawing.Size(254, 89);
            this.Controls.Add(this.btnConcel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.tbInpute);
            this.Controls.Add(this.lbIntro);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NumInputeFrm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "切楼板数量";
            this.Load += new System.EventHandler(this.NumInputeFrm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label lbIntro;
        private System.Windows.Forms.TextBox tbInpute;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnConcel;
    }
}
