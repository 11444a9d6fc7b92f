namespace SlopeSettings
{
    public partial class slopeSettings
    {
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButton_ironPipe = new System.Windows.Forms.RadioButton();
            this.radioButton_plasticPipe = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.radioButton_standardSlope = new System.Windows.Forms.RadioButton();
            this.radioButton_minimumSlope = new System.Windows.Forms.RadioButton();
            this.radioButton_definedSlope = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.grid_slopeSelect = new SourceGrid.Grid();
            this.style = new SourceGrid.Cells.Views.Cell();
            this.SuspendLayout();
            this.radioButton_ironPipe.Text = "铸铁管";
            this.radioButton_ironPipe.Checked = true;
            this.radioButton_ironPipe.Location = new System.Drawing.Point(12, 20);
            this.radioButton_plasticPipe.Text = "塑料管";
            this.radioButton_plasticPipe.Location = new System.Drawing.Point(120, 20);
            this.radioButton_ironPipe.CheckedChanged += delegate { isIron = radioButton_ironPipe.Checked; };
            this.groupBox1.Text = "管材";
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Size = new System.Drawing.Size(260, 50);
            this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] { this.radioButton_ironPipe, this.radioButton_plasticPipe });
            this.radioButton_standardSlope.Text = "标准坡度";
            this.radioButton_standardSlope.Checked = true;
            this.radioButton_standardSlope.Location = new System.Drawing.Point(12, 20);
            this.radioButton_minimumSlope.Text = "最小坡度";
            this.radioButton_minimumSlope.Location = new System.Drawing.Point(100, 20);
            this.radioButton_definedSlope.Text = "自定义";
            this.radioButton_definedSlope.Location = new System.Drawing.Point(188, 20);
            this.groupBox2.Text = "坡度";
            this.groupBox2.Location = new System.Drawing.Point(12, 68);
            this.groupBox2.Size = new System.Drawing.Size(260, 50);
            this.groupBox2.Controls.AddRange(new System.Windows.Forms.Control[] { this.radioButton_standardSlope, this.radioButton_minimumSlope, this.radioButton_definedSlope });
            this.grid_slopeSelect.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grid_slopeSelect.ColumnsCount = 2;
            this.panel1.Location = new System.Drawing.Point(12, 124);
            this.panel1.Size = new System.Drawing.Size(260, 180);
            this.panel1.Controls.Add(this.grid_slopeSelect);
            this.ClientSize = new System.Drawing.Size(284, 316);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.groupBox1, this.groupBox2, this.panel1 });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "坡度设置";
            this.isIron = true;
            this.ResumeLayout(false);
        }
    }
}
