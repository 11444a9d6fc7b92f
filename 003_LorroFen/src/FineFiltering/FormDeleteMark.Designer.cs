using System;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;

namespace FineFiltering
{
	public class FormDeleteMark : Form
	{
		private System.ComponentModel.IContainer components;

		private Label label1;

		private Button button_OK;

		private Button button_Cancel;

		public bool deleteMark;
		public FormDeleteMark()
		{
			this.InitializeComponent();
		}
		private void FormDeleteMark_Load(object sender, EventArgs e)
		{
		}
		private void button1_Click(object sender, EventArgs e)
		{
			this.deleteMark = true;
			base.Close();
		}
		private void button_Cancel_Click(object sender, EventArgs e)
		{
			this.deleteMark = false;
			base.Close();
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FineFiltering.FormDeleteMark));
			this.label1 = new System.Windows.Forms.Label();
			this.button_OK = new System.Windows.Forms.Button();
			this.button_Cancel = new System.Windows.Forms.Button();
			base.SuspendLayout();
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			resources.ApplyResources(this.button_OK, "button_OK");
			this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button_OK.Name = "button_OK";
			this.button_OK.UseVisualStyleBackColor = true;
			this.button_OK.Click += new System.EventHandler(this.button1_Click);
			resources.ApplyResources(this.button_Cancel, "button_Cancel");
			this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.UseVisualStyleBackColor = true;
			this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
			resources.ApplyResources(this, "$this");
			base.AcceptButton = this.button_OK;
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.CancelButton = this.button_Cancel;
			base.Controls.Add(this.button_Cancel);
			base.Controls.Add(this.button_OK);
			base.Controls.Add(this.label1);
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FormDeleteMark";
			base.Load += new System.EventHandler(this.FormDeleteMark_Load);
			base.ResumeLayout(false);
		}
	}
}
