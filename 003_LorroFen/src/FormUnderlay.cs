using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Form = System.Windows.Forms.Form;

/// <summary>
/// 背景显示：给勾选的楼层平面设定基线（作为背景显示的标高），或取消基线
/// </summary>
public class FormUnderlay : Form
{
    const string NoUnderlay = "无";
    readonly Document doc;
    readonly List<ViewPlan> plans;
    readonly List<Level> levels;
    CheckedListBox listPlans;
    ComboBox comboLevel;
    Button buttonOK;
    Button buttonCancel;

    public FormUnderlay(ExternalCommandData commandData) : this(commandData, commandData.Application.ActiveUIDocument.Document)
    {
    }

    public FormUnderlay(ExternalCommandData commandData, Document doc)
    {
        this.doc = doc;
        InitializeComponent();
        plans = new FilteredElementCollector(doc).OfClass(typeof(ViewPlan)).Cast<ViewPlan>().Where(v => !v.IsTemplate && v.ViewType == ViewType.FloorPlan).ToList();
        levels = LevelTools.getLevelsInOrder(doc);
        foreach (ViewPlan plan in plans)
            listPlans.Items.Add(plan.Name);
        comboLevel.Items.Add(NoUnderlay);
        foreach (Level level in levels)
            comboLevel.Items.Add(level.Name);
        comboLevel.SelectedIndex = 0;
    }

    void InitializeComponent()
    {
        this.listPlans = new CheckedListBox();
        this.comboLevel = new ComboBox();
        this.buttonOK = new Button();
        this.buttonCancel = new Button();
        Label labelLevel = new Label();
        this.SuspendLayout();
        this.listPlans.CheckOnClick = true;
        this.listPlans.Location = new System.Drawing.Point(12, 12);
        this.listPlans.Size = new System.Drawing.Size(200, 214);
        labelLevel.AutoSize = true;
        labelLevel.Location = new System.Drawing.Point(224, 12);
        labelLevel.Text = "基线标高";
        this.comboLevel.DropDownStyle = ComboBoxStyle.DropDownList;
        this.comboLevel.Location = new System.Drawing.Point(224, 32);
        this.comboLevel.Size = new System.Drawing.Size(150, 21);
        this.buttonOK.Location = new System.Drawing.Point(218, 203);
        this.buttonOK.Text = "确定";
        this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
        this.buttonCancel.DialogResult = DialogResult.Cancel;
        this.buttonCancel.Location = new System.Drawing.Point(299, 203);
        this.buttonCancel.Text = "取消";
        this.AcceptButton = this.buttonOK;
        this.CancelButton = this.buttonCancel;
        this.ClientSize = new System.Drawing.Size(386, 238);
        this.Controls.AddRange(new Control[] { this.listPlans, labelLevel, this.comboLevel, this.buttonOK, this.buttonCancel });
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Text = "背景显示";
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    void buttonOK_Click(object sender, EventArgs e)
    {
        ElementId underlay = comboLevel.SelectedIndex == 0 ? ElementId.InvalidElementId : levels[comboLevel.SelectedIndex - 1].Id;
        // A command with an automatic transaction has one open already; otherwise the form opens its own.
        Transaction t = doc.IsModifiable ? null : new Transaction(doc, "背景显示");
        if (t != null) t.Start();
        foreach (int i in listPlans.CheckedIndices)
            plans[i].get_Parameter(BuiltInParameter.VIEW_UNDERLAY_BOTTOM_ID).Set(underlay);
        if (t != null) t.Commit();
        DialogResult = DialogResult.OK;
    }
}
