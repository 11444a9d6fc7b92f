using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Form = System.Windows.Forms.Form;

/// <summary>
/// 线生管：管道系统、管道类型、标高、公称直径、偏移（毫米）、基线所在图层和取线方式。
/// 生管命令把它开在一旁，每选一次线读一次；设定存在 INI 的 [CreatePipes] 里，下次打开时读回。
/// </summary>
public class InsertPipeForm : Form
{
    const string Section = "CreatePipes";
    static readonly CurveDriveInsertMode[] modes = { CurveDriveInsertMode.ByCurrentSegment, CurveDriveInsertMode.ByDividedSegments, CurveDriveInsertMode.ByDividedNet, CurveDriveInsertMode.ByNone };

    public IntPtr mainWindowHandle;
    /// <summary>
    /// 读到了管道直径表（config\PipeList.xml）
    /// </summary>
    public bool bLoadDiameter;
    /// <summary>
    /// 取线方式改变或要拾取基线图层时置为 true：正在进行的拾取被取消后，命令按新设定重新拾取
    /// </summary>
    public bool escapeBySelectMode;
    /// <summary>
    /// 用户要拾取一根基线来取得图层名
    /// </summary>
    public bool PickBaseLineForLayer;
    readonly List<PipingSystemType> systems;
    readonly List<PipeType> pipeTypes;
    readonly List<Level> levels;
    readonly IList<PipeDiameter> diameters;
    ComboBox comboSystem, comboPipeType, comboLevel, comboDiameter, comboMode;
    TextBox textOffset, textLayer;

    public InsertPipeForm(Document doc)
    {
        InitializeComponent();
        systems = new FilteredElementCollector(doc).OfClass(typeof(PipingSystemType)).Cast<PipingSystemType>().ToList();
        pipeTypes = new FilteredElementCollector(doc).OfClass(typeof(PipeType)).Cast<PipeType>().ToList();
        levels = LevelTools.getLevelsInOrder(doc);
        diameters = PipeDiameterList.GetPipeDiameterFromXML();
        bLoadDiameter = diameters != null && diameters.Count > 0;
        comboSystem.Items.AddRange(systems.Select(s => s.Name).ToArray());
        comboPipeType.Items.AddRange(pipeTypes.Select(t => t.Name).ToArray());
        comboLevel.Items.AddRange(levels.Select(l => l.Name).ToArray());
        if (bLoadDiameter) comboDiameter.Items.AddRange(diameters.Select(d => d.name).ToArray());
        foreach (ComboBox combo in new[] { comboSystem, comboPipeType, comboLevel, comboDiameter })
            if (combo.Items.Count > 0) combo.SelectedIndex = 0;
        comboLevel.SelectedIndex = Math.Max(0, levels.FindIndex(l => l.Id == doc.ActiveView.GenLevel?.Id));
        comboDiameter.SelectedItem = OTSetting.Read(Section, "diameter", "DN100", 20);
        comboMode.SelectedIndex = int.Parse(OTSetting.Read(Section, "mode", "0", 10));
        textOffset.Text = OTSetting.Read(Section, "offset", "2800", 20);
        textLayer.Text = OTSetting.Read(Section, "layerName", "", 255);
        escapeBySelectMode = false;   // setting the saved mode above is no switch by the user
    }

    public PipingSystemType targetPipeSystemType => comboSystem.SelectedIndex < 0 ? null : systems[comboSystem.SelectedIndex];
    public PipeType pipeType => comboPipeType.SelectedIndex < 0 ? null : pipeTypes[comboPipeType.SelectedIndex];
    public Level level => comboLevel.SelectedIndex < 0 ? null : levels[comboLevel.SelectedIndex];
    public CurveDriveInsertMode mAxisOrSegment => modes[comboMode.SelectedIndex];
    /// <summary>
    /// 公称直径（毫米）
    /// </summary>
    public double lastDiameter => comboDiameter.SelectedIndex < 0 ? 0 : diameters[comboDiameter.SelectedIndex].diameter;
    /// <summary>
    /// 管中心相对标高的偏移（毫米）
    /// </summary>
    public double lastOffset => double.TryParse(textOffset.Text, out double offset) ? offset : 0;
    public string lastLayerName => textLayer.Text;

    public void SetLayerName(string name)
    {
        textLayer.Text = name;
    }

    void InitializeComponent()
    {
        this.comboSystem = new ComboBox();
        this.comboPipeType = new ComboBox();
        this.comboLevel = new ComboBox();
        this.comboDiameter = new ComboBox();
        this.comboMode = new ComboBox();
        this.textOffset = new TextBox();
        this.textLayer = new TextBox();
        this.SuspendLayout();
        this.comboMode.Items.AddRange(new object[] { "点选线段", "点选线，按交点分段", "窗选线，按交点分段", "结束" });
        string[] labels = { "管道系统", "管道类型", "标高", "公称直径", "偏移(mm)", "基线图层", "取线方式" };
        Control[] inputs = { comboSystem, comboPipeType, comboLevel, comboDiameter, textOffset, textLayer, comboMode };
        for (int i = 0; i < labels.Length; i++)
        {
            this.Controls.Add(new Label { Text = labels[i], AutoSize = true, Location = new System.Drawing.Point(12, 15 + 28 * i) });
            inputs[i].Location = new System.Drawing.Point(80, 12 + 28 * i);
            inputs[i].Size = new System.Drawing.Size(180, 21);
            if (inputs[i] is ComboBox combo) combo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.Controls.Add(inputs[i]);
        }
        this.comboMode.SelectedIndexChanged += delegate { escapeBySelectMode = true; };
        Button buttonLayer = new Button { Text = "拾取基线图层", AutoSize = true, Location = new System.Drawing.Point(12, 212) };
        buttonLayer.Click += delegate { PickBaseLineForLayer = true; escapeBySelectMode = true; };
        this.Controls.Add(buttonLayer);
        this.ClientSize = new System.Drawing.Size(272, 247);
        this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = "线生管";
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// 记下当前设定，下次打开时读回
    /// </summary>
    public void WriteSettings()
    {
        OTSetting.Write(Section, "diameter", comboDiameter.SelectedItem as string ?? "");
        if (mAxisOrSegment != CurveDriveInsertMode.ByNone)   // "结束" ends this run only
            OTSetting.Write(Section, "mode", comboMode.SelectedIndex.ToString());
        OTSetting.Write(Section, "offset", textOffset.Text);
        OTSetting.Write(Section, "layerName", textLayer.Text);
    }
}
