using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

/// <summary>
/// 喷淋翻模的设置：插入点（拾取或坐标，毫米），楼层，管道类型和系统，管道与喷头的高度（毫米），最小管径、立管管径，绕管高度，未连接处作标记，生成的喷头
/// </summary>
public class FormDWT2RevitPenlin : SettingsDialog
{
    /// <summary>
    /// true：在模型中拾取插入点；false：用 positionX、positionY
    /// </summary>
    public bool positionMode = true;
    public double positionX, positionY;
    public Level targetLevel;
    public PipeType pipeType;
    public PipingSystemType targetPipeSystemType;
    public double pipeOffset = 3000, upSpOffset = 3300, dnSpOffset = 2800, avoidOffset = 150;
    public int smallestPipeSize = 25, upVerPipeSize = 25, dnVerPipeSize = 25;
    /// <summary>
    /// 以下三项 1 为是，0 为否
    /// </summary>
    public int markUnConnected = 1, createDnSp = 1, createUpSp;
    public FamilySymbol dnSprinklerType, upSprinklerType;

    readonly List<Level> levels;
    readonly List<PipeType> pipeTypes;
    readonly List<PipingSystemType> systems;
    readonly List<FamilySymbol> sprinklers;
    ComboBox comboLevel, comboPipeType, comboSystem, comboDn, comboUp;
    CheckBox checkPick, checkMark, checkDn, checkUp;
    TextBox textX, textY, textPipeOffset, textUpOffset, textDnOffset, textSmallest, textUpSize, textDnSize, textAvoid;

    public FormDWT2RevitPenlin(Document doc) : base(9)
    {
        levels = LevelTools.getLevelsInOrder(doc);
        pipeTypes = new FilteredElementCollector(doc).OfClass(typeof(PipeType)).Cast<PipeType>().ToList();
        systems = new FilteredElementCollector(doc).OfClass(typeof(PipingSystemType)).Cast<PipingSystemType>().ToList();
        sprinklers = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_Sprinklers).Cast<FamilySymbol>().ToList();
        targetLevel = levels.FirstOrDefault(l => l.Id == doc.ActiveView.GenLevel?.Id) ?? levels.FirstOrDefault();
        pipeType = pipeTypes.FirstOrDefault();
        targetPipeSystemType = systems.FirstOrDefault();
        dnSprinklerType = upSprinklerType = sprinklers.FirstOrDefault();
        this.SuspendLayout();
        comboLevel = Add("楼层", new ComboBox());
        comboLevel.Items.AddRange(levels.Select(l => l.Name).ToArray());
        comboPipeType = Add("管道类型", new ComboBox());
        comboPipeType.Items.AddRange(pipeTypes.Select(t => t.Name).ToArray());
        comboSystem = Add("管道系统", new ComboBox());
        comboSystem.Items.AddRange(systems.Select(s => s.Name).ToArray());
        checkPick = Add("拾取插入点", new CheckBox());
        textX = Add("插入点 X(mm)", new TextBox());
        textY = Add("插入点 Y(mm)", new TextBox());
        textPipeOffset = Add("管道高度(mm)", new TextBox());
        textSmallest = Add("最小管径(mm)", new TextBox());
        textAvoid = Add("绕管高度(mm)", new TextBox());
        checkDn = Add("生成下喷头", new CheckBox());
        comboDn = Add("下喷头类型", new ComboBox());
        textDnOffset = Add("下喷头高度(mm)", new TextBox());
        textDnSize = Add("下立管管径(mm)", new TextBox());
        checkUp = Add("生成上喷头", new CheckBox());
        comboUp = Add("上喷头类型", new ComboBox());
        textUpOffset = Add("上喷头高度(mm)", new TextBox());
        textUpSize = Add("上立管管径(mm)", new TextBox());
        checkMark = Add("标示未连接处", new CheckBox());
        string[] names = sprinklers.Select(s => s.Family.Name + ":" + s.Name).ToArray();
        comboDn.Items.AddRange(names);
        comboUp.Items.AddRange(names);
        AddButtons("喷淋翻模");
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    protected override void ShowFields()
    {
        comboLevel.SelectedIndex = levels.IndexOf(targetLevel);
        comboPipeType.SelectedIndex = pipeTypes.IndexOf(pipeType);
        comboSystem.SelectedIndex = systems.IndexOf(targetPipeSystemType);
        comboDn.SelectedIndex = sprinklers.IndexOf(dnSprinklerType);
        comboUp.SelectedIndex = sprinklers.IndexOf(upSprinklerType);
        checkPick.Checked = positionMode;
        checkMark.Checked = markUnConnected == 1;
        checkDn.Checked = createDnSp == 1;
        checkUp.Checked = createUpSp == 1;
        textX.Text = positionX.ToString();
        textY.Text = positionY.ToString();
        textPipeOffset.Text = pipeOffset.ToString();
        textUpOffset.Text = upSpOffset.ToString();
        textDnOffset.Text = dnSpOffset.ToString();
        textAvoid.Text = avoidOffset.ToString();
        textSmallest.Text = smallestPipeSize.ToString();
        textUpSize.Text = upVerPipeSize.ToString();
        textDnSize.Text = dnVerPipeSize.ToString();
    }

    protected override bool ReadFields()
    {
        try
        {
            double[] values = new[] { textX, textY, textPipeOffset, textUpOffset, textDnOffset, textAvoid }.Select(t => double.Parse(t.Text)).ToArray();
            int[] sizes = new[] { textSmallest, textUpSize, textDnSize }.Select(t => int.Parse(t.Text)).ToArray();
            positionX = values[0];
            positionY = values[1];
            pipeOffset = values[2];
            upSpOffset = values[3];
            dnSpOffset = values[4];
            avoidOffset = values[5];
            smallestPipeSize = sizes[0];
            upVerPipeSize = sizes[1];
            dnVerPipeSize = sizes[2];
        }
        catch (FormatException ex)
        {
            return Fails(ex);
        }
        targetLevel = comboLevel.SelectedIndex < 0 ? null : levels[comboLevel.SelectedIndex];
        pipeType = comboPipeType.SelectedIndex < 0 ? null : pipeTypes[comboPipeType.SelectedIndex];
        targetPipeSystemType = comboSystem.SelectedIndex < 0 ? null : systems[comboSystem.SelectedIndex];
        dnSprinklerType = comboDn.SelectedIndex < 0 ? null : sprinklers[comboDn.SelectedIndex];
        upSprinklerType = comboUp.SelectedIndex < 0 ? null : sprinklers[comboUp.SelectedIndex];
        positionMode = checkPick.Checked;
        markUnConnected = checkMark.Checked ? 1 : 0;
        createDnSp = checkDn.Checked ? 1 : 0;
        createUpSp = checkUp.Checked ? 1 : 0;
        return true;
    }
}
