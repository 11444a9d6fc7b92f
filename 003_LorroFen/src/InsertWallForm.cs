using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Form = System.Windows.Forms.Form;

/// <summary>
/// 沿轴线布墙：墙类型、取轴线的方式、墙底楼层、墙顶（楼层名或米数）、定位线与偏移（毫米）、建筑或结构墙、是否按楼层分段。
/// 布墙命令把它开在一旁，每选一次轴线读一次；设定存在 INI 的 [CreateWallByGrid] 里，下次打开时读回。
/// </summary>
public class InsertWallForm : Form
{
    const string Section = "CreateWallByGrid";
    public const string NextLevelAbove = "当前楼层之上的紧邻楼层";
    static readonly CurveDriveInsertMode[] modes = { CurveDriveInsertMode.ByCurrentSegment, CurveDriveInsertMode.ByDividedSegments, CurveDriveInsertMode.ByExtireNet, CurveDriveInsertMode.ByDividedNet };

    public IntPtr mainWindowHandle;
    /// <summary>
    /// 选择方式改变时置为 true：正在进行的拾取被取消后，命令按新方式重新拾取
    /// </summary>
    public bool escapeBySelectMode;
    public IList<string> wallTypeNameList;
    public List<Level> mLevels;
    ComboBox comboWallType, comboMode, comboBottom, comboTop, comboLocation, comboKind;
    TextBox textOffset;
    CheckBox checkCut;

    public InsertWallForm(Document doc)
    {
        InitializeComponent();
        wallTypeNameList = new FilteredElementCollector(doc).OfClass(typeof(WallType)).Select(t => t.Name).ToList();
        mLevels = LevelTools.getLevelsInOrder(doc);
        comboWallType.Items.AddRange(wallTypeNameList.ToArray());
        comboBottom.Items.Add("当前楼层");
        comboTop.Items.Add(NextLevelAbove);
        foreach (Level level in mLevels)
        {
            comboBottom.Items.Add(level.Name);
            comboTop.Items.Add(level.Name);
        }
        comboWallType.SelectedItem = OTSetting.Read(Section, "wallType", "", 255);
        if (comboWallType.SelectedIndex < 0 && comboWallType.Items.Count > 0) comboWallType.SelectedIndex = 0;
        comboMode.SelectedIndex = int.Parse(OTSetting.Read(Section, "mode", "0", 10));
        comboBottom.SelectedItem = OTSetting.Read(Section, "bottom", "当前楼层", 255);
        if (comboBottom.SelectedIndex < 0) comboBottom.SelectedIndex = 0;
        comboTop.Text = OTSetting.Read(Section, "top", NextLevelAbove, 255);
        comboLocation.SelectedIndex = int.Parse(OTSetting.Read(Section, "locationLine", "0", 10));
        textOffset.Text = OTSetting.Read(Section, "offset", "0", 255);
        comboKind.SelectedIndex = int.Parse(OTSetting.Read(Section, "archiStruc", "0", 10));
        checkCut.Checked = OTSetting.Read(Section, "cutByLevel", "0", 10) == "1";
        escapeBySelectMode = false;   // setting the saved mode above is no switch by the user
    }

    public CurveDriveInsertMode mAxisOrSegment => modes[comboMode.SelectedIndex];
    public int mSelectWallIndex => comboWallType.SelectedIndex;
    /// <summary>
    /// 0 为当前视图的楼层，其余为 mLevels 的序号加一
    /// </summary>
    public int mSelectBottomLevel => comboBottom.SelectedIndex;
    /// <summary>
    /// mLevels 的序号加一；墙顶填的是米数时取所列第一个楼层
    /// </summary>
    public int mSelectUpLevel => Math.Max(comboTop.SelectedIndex, 1);
    public string mWallHeight => comboTop.Text;
    public string mOffset => textOffset.Text;
    public WallLocationLineType mWallLocationLineType => (WallLocationLineType)comboLocation.SelectedIndex;
    public int archiStruc => comboKind.SelectedIndex;
    public int mCutWallByLevel => checkCut.Checked ? 1 : 0;

    void InitializeComponent()
    {
        this.comboWallType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        this.comboMode = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        this.comboBottom = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        this.comboTop = new ComboBox();
        this.comboLocation = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        this.textOffset = new TextBox();
        this.comboKind = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        this.checkCut = new CheckBox { Text = "按楼层分段", AutoSize = true, Location = new System.Drawing.Point(80, 212) };
        this.SuspendLayout();
        this.comboMode.Items.AddRange(new object[] { "点选轴线段", "点选轴线，按交点分段", "窗选轴网，整根轴线", "窗选轴网，按交点分段" });
        this.comboLocation.Items.AddRange(new object[] { "墙中心线", "核心层中心线", "面层面：外部", "面层面：内部", "核心面：外部", "核心面：内部" });
        this.comboKind.Items.AddRange(new object[] { "建筑墙", "结构墙" });
        string[] labels = { "墙类型", "选择方式", "墙底", "墙顶", "定位线", "偏移", "墙体" };
        Control[] inputs = { comboWallType, comboMode, comboBottom, comboTop, comboLocation, textOffset, comboKind };
        for (int i = 0; i < labels.Length; i++)
        {
            this.Controls.Add(new Label { Text = labels[i], AutoSize = true, Location = new System.Drawing.Point(12, 15 + 28 * i) });
            inputs[i].Location = new System.Drawing.Point(80, 12 + 28 * i);
            inputs[i].Size = new System.Drawing.Size(180, 21);
            this.Controls.Add(inputs[i]);
        }
        this.comboMode.SelectedIndexChanged += delegate { escapeBySelectMode = true; };
        this.Controls.Add(this.checkCut);
        this.ClientSize = new System.Drawing.Size(272, 240);
        this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = "沿轴线布墙";
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// 记下当前设定，下次打开时读回
    /// </summary>
    public void WriteSettings()
    {
        OTSetting.Write(Section, "wallType", comboWallType.Text);
        OTSetting.Write(Section, "mode", comboMode.SelectedIndex.ToString());
        OTSetting.Write(Section, "bottom", comboBottom.Text);
        OTSetting.Write(Section, "top", mWallHeight);
        OTSetting.Write(Section, "locationLine", comboLocation.SelectedIndex.ToString());
        OTSetting.Write(Section, "offset", mOffset);
        OTSetting.Write(Section, "archiStruc", archiStruc.ToString());
        OTSetting.Write(Section, "cutByLevel", mCutWallByLevel.ToString());
    }
}
