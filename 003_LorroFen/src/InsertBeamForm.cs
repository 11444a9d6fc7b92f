using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Form = System.Windows.Forms.Form;

/// <summary>
/// 按轴线布梁：梁的族和类型、取轴线的方式、与轴线的对齐（或偏移毫米）、梁顶相对标高的偏移（毫米）和所在楼层。
/// 布梁命令把它开在一旁，每选一次轴线读一次；设定存在 INI 的 [CreatebeamByGrid] 里，下次打开时读回。
/// </summary>
public class InsertBeamForm : Form
{
    const string Section = "CreatebeamByGrid";
    static readonly CurveDriveInsertMode[] modes = { CurveDriveInsertMode.ByCurrentSegment, CurveDriveInsertMode.ByDividedSegments, CurveDriveInsertMode.ByExtireNet, CurveDriveInsertMode.ByDividedNet };

    /// <summary>
    /// 选择方式改变时置为 true：正在进行的拾取被取消后，命令按新方式重新拾取
    /// </summary>
    public bool escapeBySelectMode;
    public CheckedListBox CLBLevel;
    ComboBox comboFamily, comboType, comboMode, comboOffset;
    TextBox textVOffset;
    readonly List<FamilySymbol> symbols;

    public InsertBeamForm(ExternalCommandData commandData) : this(commandData.Application.ActiveUIDocument.Document)
    {
    }

    public InsertBeamForm(Document doc)
    {
        InitializeComponent();
        symbols = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_StructuralFraming).Cast<FamilySymbol>().ToList();
        comboFamily.Items.AddRange(symbols.Select(s => s.FamilyName).Distinct().ToArray());
        BeamAlignment alignment = new BeamAlignment();
        foreach (BeamAlignmentType type in Enum.GetValues(typeof(BeamAlignmentType)))
            comboOffset.Items.Add(alignment.getOneAlignment(type));
        foreach (Level level in LevelTools.getLevelsInOrder(doc))
            CLBLevel.Items.Add(level.Name, level.Id == doc.ActiveView.GenLevel?.Id);
        comboFamily.SelectedItem = OTSetting.Read(Section, "familyName", "", 255);
        if (comboFamily.SelectedIndex < 0 && comboFamily.Items.Count > 0) comboFamily.SelectedIndex = 0;
        comboType.SelectedItem = OTSetting.Read(Section, "familyType", "", 255);
        if (comboType.SelectedIndex < 0 && comboType.Items.Count > 0) comboType.SelectedIndex = 0;
        comboMode.SelectedIndex = int.Parse(OTSetting.Read(Section, "mode", "0", 10));
        comboOffset.Text = OTSetting.Read(Section, "mOffset", alignment.getOneAlignment(BeamAlignmentType.Middle), 255);
        textVOffset.Text = OTSetting.Read(Section, "vOffset", "0", 255);
        escapeBySelectMode = false;   // setting the saved mode above is no switch by the user
    }

    public string familyName => comboFamily.SelectedItem as string;
    public string familyType => comboType.SelectedItem as string;
    public CurveDriveInsertMode mAxisOrSegment => modes[comboMode.SelectedIndex];
    public string mOffset => comboOffset.Text;
    public string vOffset => textVOffset.Text;

    void InitializeComponent()
    {
        this.comboFamily = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        this.comboType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        this.comboMode = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        this.comboOffset = new ComboBox();
        this.textVOffset = new TextBox();
        this.CLBLevel = new CheckedListBox { CheckOnClick = true };
        this.SuspendLayout();
        this.comboMode.Items.AddRange(new object[] { "点选轴线段", "点选轴线，按交点分段", "窗选轴网，整根轴线", "窗选轴网，按交点分段" });
        string[] labels = { "梁族", "类型", "选择方式", "水平偏移", "梁顶偏移" };
        Control[] inputs = { comboFamily, comboType, comboMode, comboOffset, textVOffset };
        for (int i = 0; i < labels.Length; i++)
        {
            this.Controls.Add(new Label { Text = labels[i], AutoSize = true, Location = new System.Drawing.Point(12, 15 + 28 * i) });
            inputs[i].Location = new System.Drawing.Point(80, 12 + 28 * i);
            inputs[i].Size = new System.Drawing.Size(180, 21);
            this.Controls.Add(inputs[i]);
        }
        this.CLBLevel.Location = new System.Drawing.Point(12, 152);
        this.CLBLevel.Size = new System.Drawing.Size(248, 124);
        this.comboFamily.SelectedIndexChanged += delegate
        {
            comboType.Items.Clear();
            comboType.Items.AddRange(symbols.Where(s => s.FamilyName == familyName).Select(s => s.Name).ToArray());
            if (comboType.Items.Count > 0) comboType.SelectedIndex = 0;
        };
        this.comboMode.SelectedIndexChanged += delegate { escapeBySelectMode = true; };
        Button buttonOK = new Button { Text = "确定", Location = new System.Drawing.Point(104, 286) };
        buttonOK.Click += delegate { WriteSettings(); DialogResult = DialogResult.OK; Close(); };
        Button buttonCancel = new Button { Text = "取消", Location = new System.Drawing.Point(185, 286), DialogResult = DialogResult.Cancel };
        buttonCancel.Click += delegate { Close(); };
        this.Controls.AddRange(new Control[] { this.CLBLevel, buttonOK, buttonCancel });
        this.CancelButton = buttonCancel;
        this.ClientSize = new System.Drawing.Size(272, 321);
        this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = "按轴线布梁";
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// 记下当前设定，下次打开时读回
    /// </summary>
    public void WriteSettings()
    {
        OTSetting.Write(Section, "familyName", familyName ?? "");
        OTSetting.Write(Section, "familyType", familyType ?? "");
        OTSetting.Write(Section, "mode", comboMode.SelectedIndex.ToString());
        OTSetting.Write(Section, "mOffset", mOffset);
        OTSetting.Write(Section, "vOffset", vOffset);
    }
}
