using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Form = System.Windows.Forms.Form;

namespace MiraDor
{
    /// <summary>
    /// 选择要链接的 Revit 模型；窗体在创建时打开，result 为确定时列出的文件（取消时为空）
    /// </summary>
    public class FormAddLinks : Form
    {
        public List<string> result = new List<string>();
        readonly Document doc;
        ListBox listFiles;
        Button buttonAdd;
        Button buttonRemove;
        Button buttonOK;
        Button buttonCancel;

        public FormAddLinks(Document doc)
        {
            this.doc = doc;
            InitializeComponent();
            if (ShowDialog() == DialogResult.OK)
                foreach (string file in listFiles.Items)
                    result.Add(file);
        }

        void InitializeComponent()
        {
            this.listFiles = new ListBox();
            this.buttonAdd = new Button();
            this.buttonRemove = new Button();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            this.listFiles.HorizontalScrollbar = true;
            this.listFiles.Location = new System.Drawing.Point(12, 12);
            this.listFiles.Size = new System.Drawing.Size(360, 186);
            this.buttonAdd.Location = new System.Drawing.Point(12, 206);
            this.buttonAdd.Text = "添加...";
            this.buttonAdd.Click += new EventHandler(this.buttonAdd_Click);
            this.buttonRemove.Location = new System.Drawing.Point(93, 206);
            this.buttonRemove.Text = "移除";
            this.buttonRemove.Click += new EventHandler(this.buttonRemove_Click);
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(216, 206);
            this.buttonOK.Text = "链接";
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(297, 206);
            this.buttonCancel.Text = "取消";
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(384, 241);
            this.Controls.AddRange(new Control[] { this.listFiles, this.buttonAdd, this.buttonRemove, this.buttonOK, this.buttonCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "链接 Revit 模型";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// 加入所选的 .rvt 文件，跳过已列出的和当前模型本身
        /// </summary>
        void buttonAdd_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Revit 项目 (*.rvt)|*.rvt", Multiselect = true })
                if (dialog.ShowDialog() == DialogResult.OK)
                    foreach (string file in dialog.FileNames)
                        if (!listFiles.Items.Contains(file) && file != doc.PathName)
                            listFiles.Items.Add(file);
        }

        void buttonRemove_Click(object sender, EventArgs e)
        {
            if (listFiles.SelectedIndex >= 0)
                listFiles.Items.RemoveAt(listFiles.SelectedIndex);
        }
    }
}
