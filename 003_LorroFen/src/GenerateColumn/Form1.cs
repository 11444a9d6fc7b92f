namespace GenerateColumn
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// 生成构造柱：标高和墙类型（命令把勾选框加进 panel1、panel2）、墙厚对应的构造柱尺寸（dataGridView2，毫米）、
    /// 生成位置（checkBox1–6，长度和宽度以米计）、洞边构造柱的高度（radioButton1、2）和取墙方式（radioButton3、4）。
    /// </summary>
    public class Form1 : Form
    {
        /// <summary>
        /// 按了确定
        /// </summary>
        public bool tagSure;
        /// <summary>
        /// 确定时勾选的标高名和墙类型名
        /// </summary>
        public IList<string> levelsName = new List<string>();
        public IList<string> symbolsName = new List<string>();
        public RadioButton radioButton1, radioButton2, radioButton3, radioButton4;
        public CheckBox checkBox1, checkBox2, checkBox3, checkBox4, checkBox5, checkBox6;
        public TextBox textBox1, textBox2, textBox3, textBox4;
        public Panel panel1, panel2;
        public DataGridView dataGridView2;

        public Form1()
        {
            InitializeComponent();
        }

        void InitializeComponent()
        {
            this.SuspendLayout();
            radioButton3 = new RadioButton { Text = "按标高和墙类型", AutoSize = true, Checked = true, Location = new System.Drawing.Point(8, 18) };
            radioButton4 = new RadioButton { Text = "选择墙体", AutoSize = true, Location = new System.Drawing.Point(130, 18) };
            GroupBox groupWalls = new GroupBox { Text = "墙体", Location = new System.Drawing.Point(12, 8), Size = new System.Drawing.Size(250, 46) };
            groupWalls.Controls.AddRange(new Control[] { radioButton3, radioButton4 });
            panel1 = new Panel { AutoScroll = true, BorderStyle = BorderStyle.FixedSingle, Location = new System.Drawing.Point(12, 80), Size = new System.Drawing.Size(120, 200) };
            panel2 = new Panel { AutoScroll = true, BorderStyle = BorderStyle.FixedSingle, Location = new System.Drawing.Point(142, 80), Size = new System.Drawing.Size(120, 200) };
            dataGridView2 = new DataGridView { Location = new System.Drawing.Point(12, 290), Size = new System.Drawing.Size(560, 120), RowHeadersVisible = false, AllowUserToAddRows = false };
            foreach (string header in new[] { "序号", "墙厚", "构造柱长度", "构造柱宽度", "马牙槎进深" })
                dataGridView2.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = header, Width = 108 });
            dataGridView2.Columns[0].ReadOnly = true;
            dataGridView2.Columns[1].ReadOnly = true;

            checkBox1 = new CheckBox { Text = "墙体相交处（L、T、十字）", Checked = true };
            checkBox2 = new CheckBox { Text = "墙体端部" };
            checkBox4 = new CheckBox { Text = "墙长超过层高两倍" };
            checkBox3 = new CheckBox { Text = "墙长超过（米）" };
            checkBox5 = new CheckBox { Text = "洞口间距小于（米）" };
            checkBox6 = new CheckBox { Text = "洞口宽度大于（米）" };
            radioButton1 = new RadioButton { Text = "洞边构造柱通高", Checked = true };
            radioButton2 = new RadioButton { Text = "门洞小于（米）时同洞高" };
            textBox1 = new TextBox { Text = "5" };
            textBox2 = new TextBox { Text = "2" };
            textBox3 = new TextBox { Text = "2" };
            textBox4 = new TextBox { Text = "2.4" };
            Control[] left = { checkBox1, checkBox2, checkBox4, checkBox3, checkBox5, checkBox6, radioButton1, radioButton2 };
            Control[] right = { null, null, null, textBox1, textBox2, textBox3, null, textBox4 };
            Panel panelRadio = new Panel { Location = new System.Drawing.Point(292, 8 + 6 * 30), Size = new System.Drawing.Size(280, 60) };
            for (int i = 0; i < left.Length; i++)
            {
                Control parent = i < 6 ? (Control)this : panelRadio;
                int top = i < 6 ? 8 + i * 30 : (i - 6) * 30;
                left[i].Location = new System.Drawing.Point(i < 6 ? 292 : 0, top);
                left[i].Size = new System.Drawing.Size(190, 24);
                parent.Controls.Add(left[i]);
                if (right[i] == null) continue;
                right[i].Location = new System.Drawing.Point(i < 6 ? 492 : 200, top);
                right[i].Size = new System.Drawing.Size(70, 24);
                parent.Controls.Add(right[i]);
            }

            Button buttonOK = new Button { Text = "确定", Location = new System.Drawing.Point(416, 420) };
            buttonOK.Click += delegate
            {
                levelsName = panel1.Controls.OfType<CheckBox>().Where(c => c.Checked).Select(c => c.Text).ToList();
                symbolsName = panel2.Controls.OfType<CheckBox>().Where(c => c.Checked).Select(c => c.Text).ToList();
                tagSure = true;
                DialogResult = DialogResult.OK;
            };
            Button buttonCancel = new Button { Text = "取消", Location = new System.Drawing.Point(497, 420), DialogResult = DialogResult.Cancel };
            this.Controls.AddRange(new Control[] { groupWalls, new Label { Text = "标高", Location = new System.Drawing.Point(12, 60), AutoSize = true }, panel1,
                new Label { Text = "墙类型", Location = new System.Drawing.Point(142, 60), AutoSize = true }, panel2, panelRadio, dataGridView2, buttonOK, buttonCancel });
            this.AcceptButton = buttonOK;
            this.CancelButton = buttonCancel;
            this.ClientSize = new System.Drawing.Size(584, 455);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "生成构造柱";
            this.ResumeLayout(false);
        }
    }
}
