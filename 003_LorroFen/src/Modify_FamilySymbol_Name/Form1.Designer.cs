using System.Collections;
using System.Windows.Forms;

namespace Modify_FamilySymbol_Name
{
    public partial class Form1
    {
        /// <summary>
        /// 类别复选框在左，族类型表格在右；表格第四列“新类型名称”可改
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.dataGridView1 = new DataGridView();
            this.Column1 = new DataGridViewTextBoxColumn();
            this.Column2 = new DataGridViewTextBoxColumn();
            this.Column3 = new DataGridViewTextBoxColumn();
            this.Column4 = new DataGridViewTextBoxColumn();
            this.Column5 = new DataGridViewTextBoxColumn();
            this.button3 = new Button();
            this.button7 = new Button();
            this.SuspendLayout();
            this.panel1.AutoScroll = true;
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.panel1.Location = new System.Drawing.Point(12, 12);
            this.panel1.Size = new System.Drawing.Size(160, 400);
            this.Column1.HeaderText = "类别";
            this.Column1.ReadOnly = true;
            this.Column2.HeaderText = "族";
            this.Column2.ReadOnly = true;
            this.Column3.HeaderText = "类型名称";
            this.Column3.ReadOnly = true;
            this.Column4.HeaderText = "新类型名称";
            this.Column5.HeaderText = "ID";
            this.Column5.Visible = false;
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] { this.Column1, this.Column2, this.Column3, this.Column4, this.Column5 });
            this.dataGridView1.Location = new System.Drawing.Point(184, 12);
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Size = new System.Drawing.Size(520, 400);
            this.button3.Location = new System.Drawing.Point(548, 424);
            this.button3.Text = "确定";
            this.button7.Location = new System.Drawing.Point(629, 424);
            this.button7.Size = new System.Drawing.Size(75, 23);
            this.button7.Text = "删除未用类型";
            this.ClientSize = new System.Drawing.Size(716, 459);
            this.Controls.AddRange(new Control[] { this.panel1, this.dataGridView1, this.button3, this.button7 });
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "族类型批量改名";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 表格按类别、族、类型名称排序
        /// </summary>
        public void dataSort()
        {
            this.dataGridView1.Sort(new RowOrder());
        }

        class RowOrder : IComparer
        {
            public int Compare(object x, object y)
            {
                DataGridViewRow a = (DataGridViewRow)x, b = (DataGridViewRow)y;
                for (int i = 0; i < 3; i++)
                {
                    int c = string.CompareOrdinal(a.Cells[i].Value as string, b.Cells[i].Value as string);
                    if (c != 0) return c;
                }
                return 0;
            }
        }
    }
}
