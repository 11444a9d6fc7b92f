using System;
using System.Windows.Forms;

/// <summary>
/// 轴网两点重命名标注：起始轴号（数字或字母，前缀、后缀）或不改名，以及标注在哪一端
/// </summary>
public class FormStartGridName : Form
{
    public bool notRename;
    public bool IsNumber = true;
    public string number = "1";
    public string letter = "A";
    public string vPrefix = "";
    public string vSuffix = "";
    /// <summary>
    /// 字母轴号的递增：0 A1、B1…，1 AA、BA…
    /// </summary>
    public int letterIncreaseOption;
    /// <summary>
    /// 0 不标注，1 一端，2 两端
    /// </summary>
    public int dimSide = 1;
    /// <summary>
    /// 标注一端时：0 拾取起始轴线处的一端，1 另一端
    /// </summary>
    public int dimOpposite;

    CheckBox checkNotRename;
    RadioButton radioNumber, radioLetter;
    NumericUpDown numberStart;
    TextBox textLetter, textPrefix, textSuffix;
    ComboBox comboIncrease, comboSide, comboOpposite;

    public FormStartGridName()
    {
        InitializeComponent();
    }

    void InitializeComponent()
    {
        this.SuspendLayout();
        checkNotRename = new CheckBox { Text = "不重命名，只标注", AutoSize = true };
        radioNumber = new RadioButton { Text = "数字", AutoSize = true, Checked = true };
        numberStart = new NumericUpDown { Maximum = 9999, Value = 1 };
        radioLetter = new RadioButton { Text = "字母", AutoSize = true };
        textLetter = new TextBox { Text = letter };
        textPrefix = new TextBox();
        textSuffix = new TextBox();
        comboIncrease = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        comboIncrease.Items.AddRange(new object[] { "A1、B1…", "AA、BA…" });
        comboIncrease.SelectedIndex = 0;
        comboSide = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        comboSide.Items.AddRange(new object[] { "不标注", "一端", "两端" });
        comboSide.SelectedIndex = dimSide;
        comboOpposite = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        comboOpposite.Items.AddRange(new object[] { "拾取端", "另一端" });
        comboOpposite.SelectedIndex = 0;
        Control[] left = { checkNotRename, radioNumber, radioLetter, new Label { Text = "字母递增" }, new Label { Text = "前缀" }, new Label { Text = "后缀" }, new Label { Text = "标注" }, new Label { Text = "标注端" } };
        Control[] right = { null, numberStart, textLetter, comboIncrease, textPrefix, textSuffix, comboSide, comboOpposite };
        for (int i = 0; i < left.Length; i++)
        {
            left[i].Location = new System.Drawing.Point(12, 12 + 28 * i);
            left[i].AutoSize = true;
            this.Controls.Add(left[i]);
            if (right[i] != null)
            {
                right[i].Location = new System.Drawing.Point(110, 12 + 28 * i);
                right[i].Size = new System.Drawing.Size(140, 21);
                this.Controls.Add(right[i]);
            }
        }
        Button buttonOK = new Button { Text = "确定", Location = new System.Drawing.Point(94, 240) };
        buttonOK.Click += new EventHandler(this.buttonOK_Click);
        Button buttonCancel = new Button { Text = "取消", Location = new System.Drawing.Point(175, 240), DialogResult = DialogResult.Cancel };
        this.Controls.AddRange(new Control[] { buttonOK, buttonCancel });
        this.AcceptButton = buttonOK;
        this.CancelButton = buttonCancel;
        this.ClientSize = new System.Drawing.Size(262, 275);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = "起始轴号";
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    void buttonOK_Click(object sender, EventArgs e)
    {
        notRename = checkNotRename.Checked;
        IsNumber = radioNumber.Checked;
        number = numberStart.Value.ToString();
        letter = textLetter.Text.Trim().ToUpper();
        vPrefix = textPrefix.Text;
        vSuffix = textSuffix.Text;
        letterIncreaseOption = comboIncrease.SelectedIndex;
        dimSide = comboSide.SelectedIndex;
        dimOpposite = comboOpposite.SelectedIndex;
        DialogResult = DialogResult.OK;
    }
}
