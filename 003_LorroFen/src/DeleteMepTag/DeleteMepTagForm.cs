/*
 * Records the ids of every element added to the document while the form is open. When the button
 * is pressed, it hands them to the external event handler for deletion. The form subscribes to
 * DocumentChanged on Load and unsubscribes in the button click, so only additions made between
 * those two moments are recorded. The deletion itself runs later, through the raised
 * ExternalEvent, because a modeless form cannot open a transaction on its own.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DeleteMepTag
{
	public class DeleteMepTagForm : System.Windows.Forms.Form
	{
		private Autodesk.Revit.ApplicationServices.Application _application;
		/// <summary>
		/// Grows with each DocumentChanged event and is not de-duplicated. It holds elements of any
		/// kind; the handler later keeps only tags.
		/// </summary>
		private List<ElementId> _ids = new List<ElementId>();
		private ExternalEvent _externalEvent;
		private ExternalEventHandler _hander;
		private IContainer components = null;
		private Button button1;
		private System.Windows.Forms.TextBox textBox1;
		private Label label1;
		private Label label2;

		public DeleteMepTagForm(UIApplication uiApp, Autodesk.Revit.ApplicationServices.Application application, ExternalEventHandler hander, ExternalEvent externalEvent)
		{
			this.InitializeComponent();
			this._application = application;
			this._externalEvent = externalEvent;
			this._hander = hander;
		}

		private void Form1_Load(object sender, EventArgs e)
		{
			this._application.DocumentChanged += new EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs>(this._application_DocumentChanged);
		}

		private void _application_DocumentChanged(object sender, Autodesk.Revit.DB.Events.DocumentChangedEventArgs e)
		{
			// Only added ids are collected. Modified and deleted elements in the same change are
			// ignored.
			foreach (ElementId current in e.GetAddedElementIds())
			{
				this._ids.Add(current);
			}
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// Unsubscribing before the handoff means that nothing added after this click reaches
			// the list.
			this._application.DocumentChanged -= new EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs>(this._application_DocumentChanged);
			// Copies the ids into the handler's list. The handler clears that list after it
			// deletes them.
			this._hander.ids.AddRange(this._ids);
			// Raise only queues the request. The handler's Execute runs later, when Revit is idle,
			// after this form has closed.
			this._externalEvent.Raise();
			DialogResult = DialogResult.OK;
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			bool flag = disposing && this.components != null;
			if (flag)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(DeleteMepTagForm));
			this.button1 = new Button();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.label1 = new Label();
			this.label2 = new Label();
			base.SuspendLayout();
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 15);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(65, 12);
			this.label1.TabIndex = 0;
			this.label1.Text = "标注说明：";
			this.textBox1.Location = new System.Drawing.Point(83, 12);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(189, 21);
			this.textBox1.TabIndex = 1;
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 45);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(209, 12);
			this.label2.TabIndex = 2;
			this.label2.Text = "完成标注后点击确定删除新增的标注";
			this.button1.Location = new System.Drawing.Point(197, 70);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 25);
			this.button1.TabIndex = 3;
			this.button1.Text = "确定";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new EventHandler(this.button1_Click);
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(284, 107);
			base.Controls.Add(this.button1);
			base.Controls.Add(this.label2);
			base.Controls.Add(this.textBox1);
			base.Controls.Add(this.label1);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.Icon = (System.Drawing.Icon)componentResourceManager.GetObject("$this.Icon");
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "DeleteMepTagForm";
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "删除管件标注";
			base.Load += new EventHandler(this.Form1_Load);
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
