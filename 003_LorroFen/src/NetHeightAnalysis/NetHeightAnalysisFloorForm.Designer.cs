using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace NetHeightAnalysis
{
    partial class NetHeightAnalysisFloorForm
    {
        /// <summary>
        /// 传入Revit和在链接模型中选中的楼板
        /// </summary>
        public NetHeightAnalysisFloorForm(UIApplication uiapp, IList<Reference> refs)
        {
            InitializeComponent();
            this.uiapp = uiapp;
            this.doc = uiapp.ActiveUIDocument.Document;
            this.refs = refs;
        }

        private void InitializeComponent()
        {
            this.treeView1 = new TreeView { Location = new System.Drawing.Point(12, 32), Size = new System.Drawing.Size(200, 300) };
            this.label5 = new Label { Text = "标高", Location = new System.Drawing.Point(12, 9), AutoSize = true };
            this.label1 = new Label { Text = "净高(mm)", Location = new System.Drawing.Point(224, 12), AutoSize = true };
            this.textBox1 = new TextBox { Location = new System.Drawing.Point(300, 9), Size = new System.Drawing.Size(120, 21) };
            this.button1 = new Button { Text = "取标高名", Location = new System.Drawing.Point(430, 8), Size = new System.Drawing.Size(80, 23) };
            this.label2 = new Label { Text = "类别", Location = new System.Drawing.Point(224, 42), AutoSize = true };
            this.comboBox1 = new ComboBox { Location = new System.Drawing.Point(300, 39), Size = new System.Drawing.Size(120, 21) };
            this.label3 = new Label { Text = "楼板", Location = new System.Drawing.Point(224, 72), AutoSize = true };
            this.grid1 = new SourceGrid.Grid { Location = new System.Drawing.Point(224, 92), Size = new System.Drawing.Size(286, 110) };
            this.label4 = new Label { Text = "构件", Location = new System.Drawing.Point(224, 212), AutoSize = true };
            this.grid2 = new SourceGrid.Grid { Location = new System.Drawing.Point(224, 232), Size = new System.Drawing.Size(286, 100) };
            this.button2 = new Button { Text = "选择行", Location = new System.Drawing.Point(430, 340), Size = new System.Drawing.Size(80, 23) };
            this.button3 = new Button { Text = "确定", Location = new System.Drawing.Point(344, 340), Size = new System.Drawing.Size(80, 23) };
            this.label6 = new Label { Location = new System.Drawing.Point(12, 345), AutoSize = true };
            this.label7 = new Label { Location = new System.Drawing.Point(224, 345), AutoSize = true };
            this.toolTip1 = new ToolTip();
            this.toolTip1.SetToolTip(this.button1, "把选中的标高名称填入文本框");
            this.textBox1.KeyPress += new KeyPressEventHandler(this.TextBox1_KeyPress);
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            this.button1.Click += new System.EventHandler(this.button1_Click_1);
            this.button2.Click += new System.EventHandler(this.button2_Click);
            this.button3.Click += new System.EventHandler(this.button3_Click);
            this.label6.Click += new System.EventHandler(this.label6_Click);
            this.Controls.AddRange(new Control[] { treeView1, label5, label1, textBox1, button1, label2, comboBox1, label3, grid1, label4, grid2, button2, button3, label6, label7 });
            this.ClientSize = new System.Drawing.Size(522, 375);
            this.Text = "链接楼板净高分析";
            this.Load += new System.EventHandler(this.NetHeightAnalysisForm_Load);
        }
    }
}
