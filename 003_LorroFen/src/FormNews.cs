using System;
using System.Windows.Forms;
using TestGetMessageFromServer.WebReference;

/// <summary>
/// 资讯：从资讯服务器取最新消息显示
/// </summary>
public class FormNews : Form
{
    TextBox textNews;

    public FormNews()
    {
        InitializeComponent();
    }

    void InitializeComponent()
    {
        this.textNews = new TextBox();
        this.SuspendLayout();
        this.textNews.Dock = DockStyle.Fill;
        this.textNews.Multiline = true;
        this.textNews.ReadOnly = true;
        this.textNews.ScrollBars = ScrollBars.Vertical;
        this.ClientSize = new System.Drawing.Size(420, 300);
        this.Controls.Add(this.textNews);
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = "资讯";
        this.Load += new EventHandler(this.FormNews_Load);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    void FormNews_Load(object sender, EventArgs e)
    {
        WebService service = new WebService();
        try
        {
            textNews.Text = service.DownLoadNews();
        }
        catch (Exception ex)
        {
            textNews.Text = "无法连接资讯服务器 " + service.Url + "：" + ex.Message;
        }
    }
}
