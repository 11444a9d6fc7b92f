using System.Linq;
using System.Windows.Forms;

namespace Modify_Family_Name
{
    public partial class Form1
    {
        /// <summary>
        /// 族表格：类别、族名称（可改）、ID
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGridView1 = new DataGridView();
            this.Column1 = new DataGridViewTextBoxColumn();
            this.Column2 = new DataGridViewTextBoxColumn();
            this.ID = new DataGridViewTextBoxColumn();
            this.button3 = new Button();
            this.button7 = new Button();
            this.SuspendLayout();
            this.Column1.HeaderText = "类别";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column2.HeaderText = "族名称";
            this.Column2.Name = "Column2";
            this.ID.HeaderText = "ID";
            this.ID.Name = "ID";
            this.ID.Visible = false;
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] { this.Column1, this.Column2, this.ID });
            this.dataGridView1.Location = new System.Drawing.Point(12, 12);
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Size = new System.Drawing.Size(460, 400);
            this.button3.Location = new System.Drawing.Point(316, 424);
            this.button3.Text = "确定";
            this.button7.Location = new System.Drawing.Point(397, 424);
            this.button7.Text = "删除";
            this.ClientSize = new System.Drawing.Size(484, 459);
            this.Controls.AddRange(new Control[] { this.dataGridView1, this.button3, this.button7 });
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "族批量改名";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 按类别、族名称排序后重填表格（str1 类别，str2 族名称，str3 ID）
        /// </summary>
        public void dataSort()
        {
            this.dataGridView1.Rows.Clear();
            foreach (BiaoGeRow row in biaoGeRowLists.OrderBy(r => r.str1, System.StringComparer.Ordinal).ThenBy(r => r.str2, System.StringComparer.Ordinal))
                this.dataGridView1.Rows.Add(row.str1, row.str2, row.str3);
        }
    }
}
