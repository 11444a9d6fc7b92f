using System.Windows.Forms;

namespace CustomGUIs
{
    /// <summary>
    /// 按点选顺序编号：对象类型、当前序号、前缀、后缀、补零位数、每次编号单独提交、重号时的处理
    /// </summary>
    public class FormRename : Form
    {
        public ComboBox cbxType;
        public TextBox tbxNumber;
        public TextBox tbxPrefix;
        public TextBox tbxSuffix;
        public NumericUpDown numPadding;
        public CheckBox cbxSeparateTransaction;
        /// <summary>
        /// 0：跳过；1：询问后互换；2：互换，原编号改为“编号 bak1”
        /// </summary>
        public ComboBox cbxAutoSwap;

        public FormRename()
        {
            InitializeComponent();
            cbxType.Items.AddRange(RenObjType.RenObjTypes);
            cbxType.SelectedIndex = 0;
            cbxAutoSwap.Items.AddRange(new object[] { "跳过已有编号", "询问后互换", "互换并备份已有编号" });
            cbxAutoSwap.SelectedIndex = 1;
        }

        void InitializeComponent()
        {
            this.cbxType = new ComboBox();
            this.tbxNumber = new TextBox();
            this.tbxPrefix = new TextBox();
            this.tbxSuffix = new TextBox();
            this.numPadding = new NumericUpDown();
            this.cbxSeparateTransaction = new CheckBox();
            this.cbxAutoSwap = new ComboBox();
            this.SuspendLayout();
            string[] labels = { "对象", "当前序号", "前缀", "后缀", "位数", "重号" };
            Control[] inputs = { cbxType, tbxNumber, tbxPrefix, tbxSuffix, numPadding, cbxAutoSwap };
            for (int i = 0; i < labels.Length; i++)
            {
                this.Controls.Add(new Label { Text = labels[i], AutoSize = true, Location = new System.Drawing.Point(12, 15 + 28 * i) });
                inputs[i].Location = new System.Drawing.Point(80, 12 + 28 * i);
                inputs[i].Size = new System.Drawing.Size(160, 21);
                this.Controls.Add(inputs[i]);
            }
            this.cbxType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbxAutoSwap.DropDownStyle = ComboBoxStyle.DropDownList;
            this.tbxNumber.Text = "1";
            this.numPadding.Maximum = 9;
            this.numPadding.Value = 1;
            this.cbxSeparateTransaction.AutoSize = true;
            this.cbxSeparateTransaction.Location = new System.Drawing.Point(12, 184);
            this.cbxSeparateTransaction.Text = "每次编号单独提交";
            this.Controls.Add(this.cbxSeparateTransaction);
            this.ClientSize = new System.Drawing.Size(252, 214);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "编号";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
