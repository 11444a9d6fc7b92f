using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace FineFiltering
{
    /// <summary>
    /// 精细过滤：勾选类别与类型、楼层，可再按一个公共参数的条件过滤
    /// </summary>
    public class FilterForm : Form
    {
        public class CateTypeName
        {
            public string category;
            public string type;
        }

        public bool userSure;
        public TreeView treeView1;
        public Panel panelLevel;
        public Panel panel3;
        public Button button7;
        public TextBox textBox1;
        public ComboBox comboBox1;
        CheckBox checkParm;
        Button buttonOK;
        Button buttonCancel;

        public FilterForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 勾选的类型及其类别
        /// </summary>
        public IEnumerable<CateTypeName> selectedCatetype
        {
            get
            {
                foreach (TreeNode cateNode in treeView1.Nodes)
                    foreach (TreeNode typeNode in cateNode.Nodes)
                        if (typeNode.Checked)
                            yield return new CateTypeName { category = cateNode.Text, type = typeNode.Text };
            }
        }

        /// <summary>
        /// 勾选的楼层名
        /// </summary>
        public IList<string> levelNames
        {
            get { return panelLevel.Controls.OfType<CheckBox>().Where(c => c.Checked).Select(c => c.Text).ToList(); }
        }

        public bool considerParm
        {
            get { return checkParm.Checked; }
        }

        /// <summary>
        /// 选中的公共参数名
        /// </summary>
        public string parmName
        {
            get { return panel3.Controls.OfType<RadioButton>().Where(r => r.Checked).Select(r => r.Text).FirstOrDefault(); }
        }

        void InitializeComponent()
        {
            this.treeView1 = new TreeView();
            this.panelLevel = new Panel();
            this.panel3 = new Panel();
            this.button7 = new Button();
            this.checkParm = new CheckBox();
            this.comboBox1 = new ComboBox();
            this.textBox1 = new TextBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            this.treeView1.CheckBoxes = true;
            this.treeView1.Location = new System.Drawing.Point(12, 12);
            this.treeView1.Size = new System.Drawing.Size(220, 330);
            this.treeView1.AfterCheck += new TreeViewEventHandler(this.treeView1_AfterCheck);
            this.panelLevel.AutoScroll = true;
            this.panelLevel.BorderStyle = BorderStyle.FixedSingle;
            this.panelLevel.Location = new System.Drawing.Point(244, 12);
            this.panelLevel.Size = new System.Drawing.Size(150, 330);
            this.button7.Location = new System.Drawing.Point(406, 12);
            this.button7.Size = new System.Drawing.Size(200, 23);
            this.button7.Text = "显示所选类型的公共参数";
            this.panel3.AutoScroll = true;
            this.panel3.BorderStyle = BorderStyle.FixedSingle;
            this.panel3.Location = new System.Drawing.Point(406, 41);
            this.panel3.Size = new System.Drawing.Size(200, 230);
            this.checkParm.AutoSize = true;
            this.checkParm.Location = new System.Drawing.Point(406, 281);
            this.checkParm.Text = "按参数值过滤";
            this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox1.Items.AddRange(new object[] { "等于", "大于", "小于", "包含" });
            this.comboBox1.SelectedIndex = 0;
            this.comboBox1.Location = new System.Drawing.Point(406, 307);
            this.comboBox1.Size = new System.Drawing.Size(70, 21);
            this.textBox1.Location = new System.Drawing.Point(482, 307);
            this.textBox1.Size = new System.Drawing.Size(124, 21);
            this.buttonOK.Location = new System.Drawing.Point(450, 352);
            this.buttonOK.Text = "确定";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(531, 352);
            this.buttonCancel.Text = "取消";
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(618, 387);
            this.Controls.AddRange(new Control[] { this.treeView1, this.panelLevel, this.button7, this.panel3, this.checkParm, this.comboBox1, this.textBox1, this.buttonOK, this.buttonCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "精细过滤";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// 勾选类别即勾选其下全部类型
        /// </summary>
        void treeView1_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Action != TreeViewAction.Unknown)
                foreach (TreeNode child in e.Node.Nodes)
                    child.Checked = e.Node.Checked;
        }

        void buttonOK_Click(object sender, EventArgs e)
        {
            userSure = true;
            Close();
        }
    }
}
