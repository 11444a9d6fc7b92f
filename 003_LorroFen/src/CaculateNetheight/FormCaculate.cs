using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CaculateNetheight
{
    /// <summary>
    /// 净高分析选项：构件类别树、净高上下限（mm）、楼板/房间、链接、超限颜色
    /// </summary>
    public class FormCaculate : Form
    {
        public TreeView treeView1;
        public TextBox textBoxTop;
        public TextBox textBoxBottom;
        public CheckBox checkBoxFloor;
        public CheckBox checkBoxRoom;
        public CheckBox checkBoxLink;
        private Button buttonColor;
        private Button buttonOk;
        private Button buttonCancel;
        private System.Drawing.Color color = System.Drawing.Color.Blue;

        public DTLOptions Options { get; private set; }

        public FormCaculate()
        {
            InitializeComponent();
            new BLLPaintTreeView(treeView1);
            treeView1.AfterCheck += TreeNodeSelect.newTreeNodeSelect;
        }

        private void buttonColor_Click(object sender, EventArgs e)
        {
            using (ColorDialog dialog = new ColorDialog { Color = color })
            {
                if (dialog.ShowDialog() == DialogResult.OK) color = dialog.Color;
            }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            double top, bottom;
            if (!double.TryParse(textBoxTop.Text, out top) || !double.TryParse(textBoxBottom.Text, out bottom))
            {
                MessageBox.Show("请输入净高上下限（mm）");
                return;
            }
            //勾选的类别节点及其过滤器
            DTLData.mapToCategoryFilter = new Dictionary<string, ElementFilter>();
            AddChecked(treeView1.Nodes);
            Options = new DTLOptions
            {
                toplimitheight = top / 304.8,
                bottomlimitheight = bottom / 304.8,
                isfloor = checkBoxFloor.Checked,
                isroom = checkBoxRoom.Checked,
                boollinkcheck = checkBoxLink.Checked,
                linkmode = checkBoxLink.Checked ? LinkMode.Link : LinkMode.Current,
                color = new Color(color.R, color.G, color.B),
            };
            DialogResult = DialogResult.OK;
        }

        private void AddChecked(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Checked && node.Tag is ElementFilter) DTLData.mapToCategoryFilter[node.Name] = (ElementFilter)node.Tag;
                AddChecked(node.Nodes);
            }
        }

        private void InitializeComponent()
        {
            treeView1 = new TreeView { CheckBoxes = true, Location = new System.Drawing.Point(12, 12), Size = new System.Drawing.Size(220, 240) };
            Label labelTop = new Label { Text = "净高上限(mm)", Location = new System.Drawing.Point(245, 15), AutoSize = true };
            textBoxTop = new TextBox { Location = new System.Drawing.Point(345, 12), Size = new System.Drawing.Size(90, 21) };
            Label labelBottom = new Label { Text = "净高下限(mm)", Location = new System.Drawing.Point(245, 45), AutoSize = true };
            textBoxBottom = new TextBox { Text = "0", Location = new System.Drawing.Point(345, 42), Size = new System.Drawing.Size(90, 21) };
            checkBoxFloor = new CheckBox { Text = "楼板", Checked = true, Location = new System.Drawing.Point(245, 75), AutoSize = true };
            checkBoxRoom = new CheckBox { Text = "房间", Location = new System.Drawing.Point(320, 75), AutoSize = true };
            checkBoxLink = new CheckBox { Text = "链接模型", Location = new System.Drawing.Point(245, 105), AutoSize = true };
            buttonColor = new Button { Text = "超限颜色", Location = new System.Drawing.Point(245, 135), Size = new System.Drawing.Size(90, 25) };
            buttonOk = new Button { Text = "确定", Location = new System.Drawing.Point(265, 227), Size = new System.Drawing.Size(75, 25) };
            buttonCancel = new Button { Text = "取消", Location = new System.Drawing.Point(360, 227), Size = new System.Drawing.Size(75, 25), DialogResult = DialogResult.Cancel };
            buttonColor.Click += buttonColor_Click;
            buttonOk.Click += buttonOk_Click;
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            ClientSize = new System.Drawing.Size(450, 265);
            Controls.AddRange(new Control[] { treeView1, labelTop, textBoxTop, labelBottom, textBoxBottom, checkBoxFloor, checkBoxRoom, checkBoxLink, buttonColor, buttonOk, buttonCancel });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "净高分析";
        }
    }
}
