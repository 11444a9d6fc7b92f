using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Form = System.Windows.Forms.Form;

/// <summary>
/// 明细表计算公式：点字段插入 [字段名]，加运算符，选结果字段
/// </summary>
public class FormScheduleCalc : Form
{
    public IList<string> fieldList = new List<string>();
    public IList<FieldParameterType> typeParameter = new List<FieldParameterType>();
    public IList<FieldParameterType> fieldsName = new List<FieldParameterType>();
    public string FinalExpression = "";
    public string calcField;
    ListBox listFields;
    TextBox textExpression;
    ComboBox comboResult;
    Button buttonOK;
    Button buttonCancel;

    public FormScheduleCalc()
    {
        InitializeComponent();
    }

    public FormScheduleCalc(Document doc, IList<FieldParameterType> fields) : this()
    {
        fieldsName = fields;
    }

    /// <summary>
    /// 参与计算的字段与可写结果的字段
    /// </summary>
    public void InitOpCode(List<string> operands, List<string> results)
    {
        fieldList = operands;
        comboResult.Items.Clear();
        comboResult.Items.AddRange(results.ToArray());
    }

    void InitializeComponent()
    {
        this.listFields = new ListBox();
        this.textExpression = new TextBox();
        this.comboResult = new ComboBox();
        this.buttonOK = new Button();
        this.buttonCancel = new Button();
        Label labelExpression = new Label();
        Label labelResult = new Label();
        this.SuspendLayout();
        this.listFields.Location = new System.Drawing.Point(12, 12);
        this.listFields.Size = new System.Drawing.Size(200, 238);
        this.listFields.DoubleClick += new EventHandler(this.listFields_DoubleClick);
        labelExpression.AutoSize = true;
        labelExpression.Location = new System.Drawing.Point(224, 12);
        labelExpression.Text = "公式（双击字段插入）";
        this.textExpression.Location = new System.Drawing.Point(224, 32);
        this.textExpression.Size = new System.Drawing.Size(260, 21);
        int x = 224;
        foreach (string op in new[] { "+", "-", "*", "/", "(", ")" })
        {
            Button button = new Button { Text = op, Location = new System.Drawing.Point(x, 60), Size = new System.Drawing.Size(36, 23) };
            button.Click += delegate { textExpression.Text += op; };
            this.Controls.Add(button);
            x += 42;
        }
        labelResult.AutoSize = true;
        labelResult.Location = new System.Drawing.Point(224, 100);
        labelResult.Text = "结果写入字段";
        this.comboResult.DropDownStyle = ComboBoxStyle.DropDownList;
        this.comboResult.Location = new System.Drawing.Point(224, 120);
        this.comboResult.Size = new System.Drawing.Size(260, 21);
        this.buttonOK.Location = new System.Drawing.Point(328, 227);
        this.buttonOK.Text = "确定";
        this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
        this.buttonCancel.DialogResult = DialogResult.Cancel;
        this.buttonCancel.Location = new System.Drawing.Point(409, 227);
        this.buttonCancel.Text = "取消";
        this.CancelButton = this.buttonCancel;
        this.ClientSize = new System.Drawing.Size(496, 262);
        this.Controls.AddRange(new Control[] { this.listFields, labelExpression, this.textExpression, labelResult, this.comboResult, this.buttonOK, this.buttonCancel });
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = "明细表计算";
        this.Load += new EventHandler(this.FormScheduleCalc_Load);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    void FormScheduleCalc_Load(object sender, EventArgs e)
    {
        listFields.Items.AddRange(new List<string>(fieldList).ToArray());
        if (comboResult.Items.Count == 0)
            comboResult.Items.AddRange(new List<string>(fieldList).ToArray());
        textExpression.Text = FinalExpression;
        comboResult.SelectedItem = calcField;
    }

    void listFields_DoubleClick(object sender, EventArgs e)
    {
        if (listFields.SelectedItem != null)
            textExpression.Text += "[" + listFields.SelectedItem + "]";
    }

    void buttonOK_Click(object sender, EventArgs e)
    {
        if (comboResult.SelectedItem == null)
        {
            MessageBox.Show("请选择写入结果的字段");
            return;
        }
        FinalExpression = textExpression.Text;
        calcField = (string)comboResult.SelectedItem;
        DialogResult = DialogResult.OK;
    }
}
