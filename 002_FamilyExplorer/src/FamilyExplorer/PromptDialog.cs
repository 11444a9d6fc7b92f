using System;
using System.Windows.Forms;

namespace FamilyExplorer
{
	/// <summary>
	/// Asks for the key words of a search
	/// </summary>
	public class PromptDialog : Form
	{
		protected TextBox tbKeyWords;
		Button btnOk;
		Button btnCancel;

		public PromptDialog()
		{
			InitializeComponent();
		}

		public string KeyWords
		{
			get { return tbKeyWords.Text.Trim(); }
		}

		void InitializeComponent()
		{
			this.tbKeyWords = new TextBox();
			this.btnOk = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();
			this.tbKeyWords.Location = new System.Drawing.Point(12, 12);
			this.tbKeyWords.Name = "tbKeyWords";
			this.tbKeyWords.Size = new System.Drawing.Size(260, 21);
			this.btnOk.Location = new System.Drawing.Point(116, 44);
			this.btnOk.Name = "btnOk";
			this.btnOk.Text = "确 定";
			this.btnOk.Click += new EventHandler(this.btnOk_Click);
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(197, 44);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Text = "取 消";
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(284, 79);
			this.Controls.Add(this.tbKeyWords);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "请输入关键字";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		void btnOk_Click(object sender, EventArgs e)
		{
			if (IsValid())
				DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Whether the text may be taken; says why not
		/// </summary>
		protected virtual bool IsValid()
		{
			if (KeyWords.Length == 0)
			{
				MessageBox.Show("关键字不能为空");
				return false;
			}
			return true;
		}
	}
}
