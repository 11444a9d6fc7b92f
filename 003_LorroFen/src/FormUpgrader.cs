using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Form = System.Windows.Forms.Form;

/// <summary>
/// 嵌套升级：把所选文件夹及其子文件夹中的族和项目文件用当前版本打开并保存
/// </summary>
public class FormUpgrader : Form
{
    readonly ExternalCommandData commandData;
    readonly Document doc;
    TextBox textFolder;
    Button buttonBrowse;
    Button buttonOK;
    Button buttonCancel;

    public FormUpgrader(ExternalCommandData commandData) : this(commandData.Application.ActiveUIDocument.Document, commandData)
    {
    }

    public FormUpgrader(Document doc, ExternalCommandData commandData)
    {
        this.doc = doc;
        this.commandData = commandData;
        InitializeComponent();
    }

    void InitializeComponent()
    {
        this.textFolder = new TextBox();
        this.buttonBrowse = new Button();
        this.buttonOK = new Button();
        this.buttonCancel = new Button();
        this.SuspendLayout();
        this.textFolder.Location = new System.Drawing.Point(12, 12);
        this.textFolder.Size = new System.Drawing.Size(300, 21);
        this.buttonBrowse.Location = new System.Drawing.Point(318, 11);
        this.buttonBrowse.Text = "浏览...";
        this.buttonBrowse.Click += new EventHandler(this.buttonBrowse_Click);
        this.buttonOK.Location = new System.Drawing.Point(237, 44);
        this.buttonOK.Text = "升级";
        this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
        this.buttonCancel.DialogResult = DialogResult.Cancel;
        this.buttonCancel.Location = new System.Drawing.Point(318, 44);
        this.buttonCancel.Text = "取消";
        this.AcceptButton = this.buttonOK;
        this.CancelButton = this.buttonCancel;
        this.ClientSize = new System.Drawing.Size(405, 79);
        this.Controls.AddRange(new Control[] { this.textFolder, this.buttonBrowse, this.buttonOK, this.buttonCancel });
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Text = "族及项目文件升级";
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    void buttonBrowse_Click(object sender, EventArgs e)
    {
        using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            if (dialog.ShowDialog() == DialogResult.OK)
                textFolder.Text = dialog.SelectedPath;
    }

    void buttonOK_Click(object sender, EventArgs e)
    {
        if (!Directory.Exists(textFolder.Text))
        {
            MessageBox.Show("请选择要升级的文件夹");
            return;
        }
        string current = doc == null ? "" : doc.PathName;
        int upgraded = 0;
        foreach (string file in Directory.GetFiles(textFolder.Text, "*.*", SearchOption.AllDirectories)
            .Where(f => f.EndsWith(".rfa", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".rvt", StringComparison.OrdinalIgnoreCase)))
        {
            // The document open in this session is left alone.
            if (current.Length > 0 && Path.GetFullPath(file) == Path.GetFullPath(current))
                continue;
            try
            {
                Document old = commandData.Application.Application.OpenDocumentFile(file);
                old.SaveAs(file, new SaveAsOptions { OverwriteExistingFile = true });
                old.Close(false);
                upgraded++;
            }
            catch (Exception ex)
            {
                MessageBox.Show(file + " 升级失败：" + ex.Message);
            }
        }
        MessageBox.Show("已升级 " + upgraded + " 个文件");
        DialogResult = DialogResult.OK;
    }
}
