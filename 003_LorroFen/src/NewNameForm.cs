using System;
using System.Windows.Forms;

/// <summary>
/// 输入轴线的新名称
/// </summary>
public class NewNameForm : Form
{
    public string mGridName;
    TextBox textName;
    Button buttonOK;
    Button buttonCancel;

    public NewNameForm()
    {
        InitializeComponent();
    }

    public NewNameForm(string gridName) : this()
    {
        mGridName = gridName;
    }

    /// <summary>
    /// 输入的名称
    /// </summary>
    public string GridOne
    {
        get { return mGridName; }
    }

    void InitializeComponent()
    {
        this.textName = new TextBox();
        this.buttonOK = new Button();
        this.buttonCancel = new Button();
        this.SuspendLayout();
        this.textName.Location = new System.Drawing.Point(12, 12);
        this.textName.Size = new System.Drawing.Size(240, 21);
        this.buttonOK.Location = new System.Drawing.Point(96, 44);
        this.buttonOK.Text = "确定";
        this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
        this.buttonCancel.DialogResult = DialogResult.Cancel;
        this.buttonCancel.Location = new System.Drawing.Point(177, 44);
        this.buttonCancel.Text = "取消";
        this.AcceptButton = this.buttonOK;
        this.CancelButton = this.buttonCancel;
        this.ClientSize = new System.Drawing.Size(264, 79);
        this.Controls.AddRange(new Control[] { this.textName, this.buttonOK, this.buttonCancel });
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = "轴线名称";
        this.Load += delegate { textName.Text = mGridName; };
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    void buttonOK_Click(object sender, EventArgs e)
    {
        mGridName = textName.Text;
        DialogResult = DialogResult.OK;
    }
}
