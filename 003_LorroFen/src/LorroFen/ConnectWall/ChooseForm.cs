/*
 * Modal yes/no confirmation dialog shown before walls are connected. Its labels list the
 * conditions the walls should meet, and each button sets DialogResult to Yes or No and closes the
 * form, so the caller reads the user's choice from the value ShowDialog returns.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace LorroFen.ConnectWall
{
    public class ChooseForm : Form
	{
		// Methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ChooseForm()
		{
			// This start position is overwritten: InitializeComponent runs afterwards and sets
			// CenterScreen, so that later value is the one in effect.
			base.StartPosition = FormStartPosition.CenterParent;
			this.InitializeComponent();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UiChooseForm_Load(object sender, EventArgs e)
		{
			base.FormBorderStyle = FormBorderStyle.FixedSingle;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void btnYes_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.Yes;
			base.Close();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void btnNo_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.No;
			base.Close();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			this.btnYes = new Button();
			this.btnNo = new Button();
			this.lbIntro = new Label();
			this.lbCon1 = new Label();
			this.label1 = new Label();
			this.lbCon2 = new Label();
			base.SuspendLayout();
			this.btnYes.BackColor = Color.Transparent;
			this.btnYes.FlatAppearance.BorderColor = Color.FromArgb(49, 99, 206);
			this.btnYes.FlatAppearance.MouseDownBackColor = Color.FromArgb(156, 204, 255);
			this.btnYes.FlatAppearance.MouseOverBackColor = Color.FromArgb(255, 255, 204);
			this.btnYes.FlatStyle = FlatStyle.Flat;
			this.btnYes.Font = new Font("微软雅黑", 11.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.btnYes.Location = new Point(91, 242);
			this.btnYes.Margin = new Padding(4);
			this.btnYes.Name = "btnYes";
			this.btnYes.Size = new Size(71, 32);
			this.btnYes.TabIndex = 2;
			this.btnYes.Text = "是";
			this.btnYes.UseVisualStyleBackColor = false;
			this.btnYes.Click += new EventHandler(this.btnYes_Click);
			this.btnNo.BackColor = Color.Transparent;
			this.btnNo.FlatAppearance.BorderColor = Color.FromArgb(49, 99, 206);
			this.btnNo.FlatAppearance.MouseDownBackColor = Color.FromArgb(156, 204, 255);
			this.btnNo.FlatAppearance.MouseOverBackColor = Color.FromArgb(255, 255, 204);
			this.btnNo.FlatStyle = FlatStyle.Flat;
			this.btnNo.Font = new Font("微软雅黑", 11.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.btnNo.Location = new Point(259, 242);
			this.btnNo.Margin = new Padding(4);
			this.btnNo.Name = "btnNo";
			this.btnNo.Size = new Size(68, 32);
			this.btnNo.TabIndex = 3;
			this.btnNo.Text = "否";
			this.btnNo.UseVisualStyleBackColor = false;
			this.btnNo.Click += new EventHandler(this.btnNo_Click);
			this.lbIntro.AutoSize = true;
			this.lbIntro.Font = new Font("微软雅黑", 11.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.lbIntro.Location = new Point(89, 48);
			this.lbIntro.Name = "lbIntro";
			this.lbIntro.Size = new Size(203, 25);
			this.lbIntro.TabIndex = 4;
			this.lbIntro.Text = "两个墙体将要相连接";
			this.lbCon1.AutoSize = true;
			this.lbCon1.Font = new Font("微软雅黑", 11.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.lbCon1.Location = new Point(21, 112);
			this.lbCon1.Name = "lbCon1";
			this.lbCon1.Size = new Size(320, 25);
			this.lbCon1.TabIndex = 5;
			this.lbCon1.Text = "1. 两个墙前后定位线垂直";
			this.label1.AutoSize = true;
			this.label1.Font = new Font("微软雅黑", 11.25F, FontStyle.Bold, GraphicsUnit.Point, (byte)134);
			this.label1.ForeColor = Color.Red;
			this.label1.Location = new Point(38, 160);
			this.label1.Name = "label1";
			this.label1.Size = new Size(233, 25);
			this.label1.TabIndex = 6;
			this.label1.Text = "请确认是否继续连接：";
			this.lbCon2.AutoSize = true;
			this.lbCon2.Font = new Font("微软雅黑", 11.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.lbCon2.Location = new Point(21, 136);
			this.lbCon2.Name = "lbCon2";
			this.lbCon2.Size = new Size(350, 25);
			this.lbCon2.TabIndex = 7;
			this.lbCon2.Text = "2. 两个墙类型、标高、高度相同";
			this.AutoScaleDimensions = new SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.White;
			this.ClientSize = new Size(415, 290);
			this.Controls.Add(this.lbCon2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lbCon1);
			this.Controls.Add(this.lbIntro);
			this.Controls.Add(this.btnNo);
			this.Controls.Add(this.btnYes);
			this.Margin = new Padding(4);
			this.MaximizeBox = false;
			this.Name = "ChooseForm";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "WelCome to VelneNo!";
			this.TopMost = true;
			this.Load += new EventHandler(this.UiChooseForm_Load);
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		// Fields
		private IContainer components;

		private Button btnYes;

		private Button btnNo;

		private Label lbIntro;

		private Label lbCon1;

		private Label label1;

		private Label lbCon2;
	}
}
