using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Form = System.Windows.Forms.Form;

/// <summary>
/// 局部三维视图：选择楼层、视图名称、剖面框偏移和要参照的视图
/// </summary>
public class FormSelectLevelsPartial : Form
{
    /// <summary>
    /// "0"：未选楼层，用当前平面的标高；"1"：用所选楼层
    /// </summary>
    public string selectMode = "0";
    /// <summary>
    /// 所选楼层，从低到高
    /// </summary>
    public List<Level> selectedLevels = new List<Level>();
    /// <summary>
    /// 0：视图名带时间；1：视图名带后缀 viewSuffix
    /// </summary>
    public int tempView;
    public string viewSuffix;
    public int showBox;
    /// <summary>
    /// 剖面框顶部、底部偏移，毫米
    /// </summary>
    public double topOffset;
    public double bottomOffset;
    /// <summary>
    /// "显示所有构件"，或 "三视图--名称" / "平面图--名称" / "剖立面--名称"：按该视图隐藏构件
    /// </summary>
    public string viewName = "显示所有构件";

    readonly List<Level> levels;
    CheckedListBox listLevels;
    CheckBox checkSuffix;
    TextBox textSuffix;
    CheckBox checkShowBox;
    TextBox textTop;
    TextBox textBottom;
    ComboBox comboView;
    Button buttonOK;
    Button buttonCancel;

    public FormSelectLevelsPartial(Document doc)
    {
        InitializeComponent();
        levels = LevelTools.getLevelsInOrder(doc);
        foreach (Level level in levels)
            listLevels.Items.Add(level.Name);
        comboView.Items.Add(viewName);
        foreach (Autodesk.Revit.DB.View v in new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.View)).Cast<Autodesk.Revit.DB.View>().Where(v => !v.IsTemplate))
        {
            if (v.ViewType == ViewType.ThreeD) comboView.Items.Add("三视图--" + v.Name);
            else if (v.ViewType == ViewType.FloorPlan) comboView.Items.Add("平面图--" + v.Name);
            else if (v.ViewType == ViewType.Section || v.ViewType == ViewType.Elevation) comboView.Items.Add("剖立面--" + v.Name);
        }
        comboView.SelectedIndex = 0;
    }

    void InitializeComponent()
    {
        this.listLevels = new CheckedListBox();
        this.checkSuffix = new CheckBox();
        this.textSuffix = new TextBox();
        this.checkShowBox = new CheckBox();
        this.textTop = new TextBox();
        this.textBottom = new TextBox();
        this.comboView = new ComboBox();
        this.buttonOK = new Button();
        this.buttonCancel = new Button();
        Label labelTop = new Label();
        Label labelBottom = new Label();
        Label labelView = new Label();
        this.SuspendLayout();
        this.listLevels.CheckOnClick = true;
        this.listLevels.Location = new System.Drawing.Point(12, 12);
        this.listLevels.Size = new System.Drawing.Size(180, 244);
        this.checkSuffix.AutoSize = true;
        this.checkSuffix.Location = new System.Drawing.Point(206, 12);
        this.checkSuffix.Text = "视图名后缀";
        this.textSuffix.Location = new System.Drawing.Point(206, 36);
        this.textSuffix.Size = new System.Drawing.Size(200, 21);
        this.checkShowBox.AutoSize = true;
        this.checkShowBox.Checked = true;
        this.checkShowBox.Location = new System.Drawing.Point(206, 68);
        this.checkShowBox.Text = "显示三视图线";
        labelTop.AutoSize = true;
        labelTop.Location = new System.Drawing.Point(206, 100);
        labelTop.Text = "顶部偏移(mm)";
        this.textTop.Location = new System.Drawing.Point(306, 97);
        this.textTop.Size = new System.Drawing.Size(100, 21);
        this.textTop.Text = "0";
        labelBottom.AutoSize = true;
        labelBottom.Location = new System.Drawing.Point(206, 128);
        labelBottom.Text = "底部偏移(mm)";
        this.textBottom.Location = new System.Drawing.Point(306, 125);
        this.textBottom.Size = new System.Drawing.Size(100, 21);
        this.textBottom.Text = "0";
        labelView.AutoSize = true;
        labelView.Location = new System.Drawing.Point(206, 158);
        labelView.Text = "构件显示同视图";
        this.comboView.DropDownStyle = ComboBoxStyle.DropDownList;
        this.comboView.Location = new System.Drawing.Point(206, 178);
        this.comboView.Size = new System.Drawing.Size(200, 21);
        this.buttonOK.Location = new System.Drawing.Point(250, 233);
        this.buttonOK.Text = "确定";
        this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
        this.buttonCancel.DialogResult = DialogResult.Cancel;
        this.buttonCancel.Location = new System.Drawing.Point(331, 233);
        this.buttonCancel.Text = "取消";
        this.AcceptButton = this.buttonOK;
        this.CancelButton = this.buttonCancel;
        this.ClientSize = new System.Drawing.Size(418, 268);
        this.Controls.AddRange(new Control[] { this.listLevels, this.checkSuffix, this.textSuffix, this.checkShowBox, labelTop, this.textTop, labelBottom, this.textBottom, labelView, this.comboView, this.buttonOK, this.buttonCancel });
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = "局部三维视图";
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    void buttonOK_Click(object sender, EventArgs e)
    {
        double top, bottom;
        if (!double.TryParse(textTop.Text, out top) || !double.TryParse(textBottom.Text, out bottom))
        {
            MessageBox.Show("偏移须为数字");
            return;
        }
        topOffset = top;
        bottomOffset = bottom;
        // CheckedIndices come in ascending order, so the levels stay from low to high.
        selectedLevels = listLevels.CheckedIndices.Cast<int>().Select(i => levels[i]).ToList();
        selectMode = selectedLevels.Count == 0 ? "0" : "1";
        tempView = checkSuffix.Checked ? 1 : 0;
        viewSuffix = textSuffix.Text.Trim();
        showBox = checkShowBox.Checked ? 1 : 0;
        viewName = (string)comboView.SelectedItem;
        DialogResult = DialogResult.OK;
    }
}
