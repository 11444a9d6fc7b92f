using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Form = System.Windows.Forms.Form;

/// <summary>
/// 自动保存设置：开启后，文档有改动且距上次保存满设定的分钟数时，在 Revit 空闲时保存文档
/// </summary>
public class SaveSettingForm : Form
{
    public Document mDoc;
    public UIApplication uiApp;
    static bool bEventRegistered = false;
    static DateTime lastSavedTime = DateTime.Now;
    CheckBox checkAutoSave;
    NumericUpDown numMinutes;
    Button buttonOK;
    Button buttonCancel;

    public SaveSettingForm()
    {
        InitializeComponent();
    }

    public bool AutoSave
    {
        get { return OTSetting.Read("AutoSave", "Enable", "0", 10) == "1"; }
    }

    public int Minutes
    {
        get { return int.Parse(OTSetting.Read("AutoSave", "Minutes", "15", 10)); }
    }

    void InitializeComponent()
    {
        this.checkAutoSave = new CheckBox();
        this.numMinutes = new NumericUpDown();
        this.buttonOK = new Button();
        this.buttonCancel = new Button();
        Label labelMinutes = new Label();
        this.SuspendLayout();
        this.checkAutoSave.AutoSize = true;
        this.checkAutoSave.Location = new System.Drawing.Point(12, 12);
        this.checkAutoSave.Text = "自动保存";
        labelMinutes.AutoSize = true;
        labelMinutes.Location = new System.Drawing.Point(12, 42);
        labelMinutes.Text = "间隔(分钟)";
        this.numMinutes.Location = new System.Drawing.Point(100, 40);
        this.numMinutes.Minimum = 1;
        this.numMinutes.Maximum = 240;
        this.numMinutes.Size = new System.Drawing.Size(80, 21);
        this.buttonOK.Location = new System.Drawing.Point(24, 76);
        this.buttonOK.Text = "确定";
        this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
        this.buttonCancel.Location = new System.Drawing.Point(105, 76);
        this.buttonCancel.Text = "取消";
        this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
        this.AcceptButton = this.buttonOK;
        this.CancelButton = this.buttonCancel;
        this.ClientSize = new System.Drawing.Size(200, 111);
        this.Controls.AddRange(new Control[] { this.checkAutoSave, labelMinutes, this.numMinutes, this.buttonOK, this.buttonCancel });
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = "保存设置";
        this.VisibleChanged += new EventHandler(this.SaveSettingForm_VisibleChanged);
        this.FormClosing += new FormClosingEventHandler(this.SaveSettingForm_FormClosing);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    void SaveSettingForm_VisibleChanged(object sender, EventArgs e)
    {
        if (!Visible) return;
        checkAutoSave.Checked = AutoSave;
        numMinutes.Value = Math.Max(numMinutes.Minimum, Math.Min(numMinutes.Maximum, Minutes));
    }

    /// <summary>
    /// 同一个窗体供以后再次打开，关闭时只隐藏
    /// </summary>
    void SaveSettingForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        if (e.CloseReason == CloseReason.UserClosing)
        {
            e.Cancel = true;
            Hide();
        }
    }

    void buttonOK_Click(object sender, EventArgs e)
    {
        OTSetting.Write("AutoSave", "Enable", checkAutoSave.Checked ? "1" : "0");
        OTSetting.Write("AutoSave", "Minutes", numMinutes.Value.ToString());
        if (!bEventRegistered)
        {
            uiApp.Idling += new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(Application_Idling);
            bEventRegistered = true;
        }
        lastSavedTime = DateTime.Now;
        Hide();
    }

    void buttonCancel_Click(object sender, EventArgs e)
    {
        Hide();
    }

    /// <summary>
    /// 空闲时检查：开启自动保存、文档已存盘过且有改动、距上次保存已满间隔，则保存
    /// </summary>
    void Application_Idling(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
    {
        if (!AutoSave || mDoc == null || !mDoc.IsValidObject || mDoc.PathName.Length == 0 || !mDoc.IsModified)
            return;
        if (DateTime.Now - lastSavedTime < TimeSpan.FromMinutes(Minutes))
            return;
        mDoc.Save();
        lastSavedTime = DateTime.Now;
    }
}
