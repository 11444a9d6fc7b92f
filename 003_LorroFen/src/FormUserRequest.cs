using System;
using System.Windows.Forms;
using TalteNix.GlsCommon2;

/// <summary>
/// 用户需求：把用户填写的需求和联系方式提交到服务器
/// </summary>
public class FormUserRequest : Form
{
    TextBox textContent;
    TextBox textName;
    TextBox textPhone;
    TextBox textQQ;
    TextBox textEmail;
    TextBox textCity;
    Button buttonSubmit;
    Button buttonCancel;

    public FormUserRequest()
    {
        InitializeComponent();
    }

    void InitializeComponent()
    {
        this.textContent = new TextBox();
        this.buttonSubmit = new Button();
        this.buttonCancel = new Button();
        this.SuspendLayout();
        this.textContent.Location = new System.Drawing.Point(12, 12);
        this.textContent.Multiline = true;
        this.textContent.Size = new System.Drawing.Size(360, 120);
        this.Controls.Add(this.textContent);
        string[] labels = { "姓名", "电话", "QQ", "邮箱", "城市" };
        TextBox[] boxes = { this.textName = new TextBox(), this.textPhone = new TextBox(), this.textQQ = new TextBox(), this.textEmail = new TextBox(), this.textCity = new TextBox() };
        for (int i = 0; i < labels.Length; i++)
        {
            this.Controls.Add(new Label { Text = labels[i], AutoSize = true, Location = new System.Drawing.Point(12, 145 + i * 28) });
            boxes[i].Location = new System.Drawing.Point(60, 142 + i * 28);
            boxes[i].Size = new System.Drawing.Size(312, 21);
            this.Controls.Add(boxes[i]);
        }
        this.buttonSubmit.Location = new System.Drawing.Point(216, 284);
        this.buttonSubmit.Text = "提交";
        this.buttonSubmit.Click += new EventHandler(this.buttonSubmit_Click);
        this.buttonCancel.DialogResult = DialogResult.Cancel;
        this.buttonCancel.Location = new System.Drawing.Point(297, 284);
        this.buttonCancel.Text = "取消";
        this.CancelButton = this.buttonCancel;
        this.ClientSize = new System.Drawing.Size(384, 319);
        this.Controls.Add(this.buttonSubmit);
        this.Controls.Add(this.buttonCancel);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = "用户需求";
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    void buttonSubmit_Click(object sender, EventArgs e)
    {
        GLSCommon service = new GLSCommon();
        try
        {
            if (service.SubmitRequest(textContent.Text, textName.Text, textPhone.Text, textQQ.Text, textEmail.Text, textCity.Text,
                typeof(FormUserRequest).Assembly.GetName().Version.ToString()))
            {
                MessageBox.Show("需求已提交，谢谢！");
                DialogResult = DialogResult.OK;
            }
            else
                MessageBox.Show("服务器未接受此需求");
        }
        catch (Exception ex)
        {
            MessageBox.Show("无法连接服务器 " + service.Url + "：" + ex.Message);
        }
    }
}
