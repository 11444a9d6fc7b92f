using System;
using System.Windows.Forms;

namespace BRABETRA
{
    /// <summary>
    /// 选择 Revit 文件，显示它保存时的版本
    /// </summary>
    public class GetVersionInfoForm : Form
    {
        readonly GetVersionInfo command;
        TextBox textPath;
        Label labelVersion;
        Button buttonBrowse;
        Button buttonGet;
        Button buttonOK;

        public GetVersionInfoForm(GetVersionInfo command)
        {
            this.command = command;
            InitializeComponent();
        }

        void InitializeComponent()
        {
            this.textPath = new TextBox();
            this.labelVersion = new Label();
            this.buttonBrowse = new Button();
            this.buttonGet = new Button();
            this.buttonOK = new Button();
            this.SuspendLayout();
            this.textPath.Location = new System.Drawing.Point(12, 12);
            this.textPath.Size = new System.Drawing.Size(300, 21);
            this.buttonBrowse.Location = new System.Drawing.Point(318, 11);
            this.buttonBrowse.Text = "浏览...";
            this.buttonBrowse.Click += new EventHandler(this.buttonBrowse_Click);
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new System.Drawing.Point(12, 46);
            this.buttonGet.Location = new System.Drawing.Point(237, 76);
            this.buttonGet.Text = "获取版本";
            this.buttonGet.Click += new EventHandler(this.buttonGet_Click);
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(318, 76);
            this.buttonOK.Text = "确定";
            this.AcceptButton = this.buttonGet;
            this.CancelButton = this.buttonOK;
            this.ClientSize = new System.Drawing.Size(405, 111);
            this.Controls.AddRange(new Control[] { this.textPath, this.buttonBrowse, this.labelVersion, this.buttonGet, this.buttonOK });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "文件版本信息";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        void buttonBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Revit 文件 (*.rvt;*.rfa)|*.rvt;*.rfa" })
                if (dialog.ShowDialog() == DialogResult.OK)
                    textPath.Text = dialog.FileName;
        }

        void buttonGet_Click(object sender, EventArgs e)
        {
            command.PathName = textPath.Text;
            labelVersion.Text = command.FileVersion();
        }
    }
}
