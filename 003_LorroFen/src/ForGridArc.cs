using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

/// <summary>
/// 弧形轴网：射线的夹角（度，"夹角*个数"）、圆弧的间距（毫米）、内弧半径、起始角、轴号、轴号端、插入点、轴线类型和标注。
/// "拾取起始角"和"拾取边界轴线"关闭对话框并返回 Retry（interactionMode 说明要拾取什么），命令拾取后再打开。
/// </summary>
public class ForGridArc : SettingsDialog
{
    public enum InteractionMode
    {
        PickStartAngle,
        PickPoint
    }

    public InteractionMode interactionMode = InteractionMode.PickStartAngle;
    public PositiveAngle anglePositive = PositiveAngle.CounterClock;
    /// <summary>
    /// 起始角（度）
    /// </summary>
    public double startAngle;
    /// <summary>
    /// 射线间的夹角（度）
    /// </summary>
    public List<StandardSpan> xSpanUps = StandardSpan.Parse("30*3");
    /// <summary>
    /// 圆弧间距（毫米），从内弧向外
    /// </summary>
    public List<StandardSpan> ySpanLefts = StandardSpan.Parse("6000*2");
    public AxisNameRule XAxisLabelMode = AxisNameRule.Number;
    public AxisNameRule YAxisLabelMode = AxisNameRule.A1B1;
    /// <summary>
    /// 自定义轴号的递增规则
    /// </summary>
    public AxisNameRule rayLetterIncreaseOption = AxisNameRule.Number;
    public AxisNameRule arcLetterIncreaseOption = AxisNameRule.A1B1;
    public string rayStartName = "1";
    public string arcStartName = "A";
    public string strXPrefix = "";
    public string strXSuffix = "";
    public string strYPrefix = "";
    public string strYSuffix = "";
    public string[] skipLetters = { "I", "O", "Z" };
    public InsertPositionArc insertPos = InsertPositionArc.CenterPoint;
    /// <summary>
    /// 内弧半径（毫米）；有轴号端、无轴号端伸出的长度（图纸毫米）
    /// </summary>
    public double innerRadius = 6000;
    public double labelExtent = 10;
    public double labelExtentNone = 3;
    public bool showOutSideBubble = true;
    public bool showInSideBubble;
    public bool showStartSideBubble = true;
    public bool showEndSideBubble;
    public bool dimGrid = true;
    public string selectedGridHead;
    public string dimStyleLine;

    TextBox textRays, textArcs, textRadius, textAngle, textRayStart, textXPrefix, textXSuffix, textArcStart, textYPrefix, textYSuffix, textSkip, textExtent, textExtentNone;
    ComboBox comboPositive, comboXMode, comboXIncrease, comboYMode, comboYIncrease, comboInsert, comboGridType, comboDimType;
    CheckBox checkOut, checkIn, checkStart, checkEnd, checkDim;

    public ForGridArc(List<string> gridTypeNames, List<string> dimTypeNames) : base(14)
    {
        InitializeComponent();
        comboGridType.Items.AddRange(gridTypeNames.ToArray());
        comboDimType.Items.AddRange(dimTypeNames.ToArray());
        selectedGridHead = gridTypeNames.FirstOrDefault();
        dimStyleLine = dimTypeNames.FirstOrDefault();
    }

    void InitializeComponent()
    {
        object[] rules = { "1、2、3…", "A1、B1…", "AA、BA…", "自定义" };
        object[] increases = { "数字", "A1、B1…", "AA、BA…" };
        this.SuspendLayout();
        textRays = Add("射线夹角", new TextBox());
        textArcs = Add("圆弧间距", new TextBox());
        textRadius = Add("内弧半径", new TextBox());
        textAngle = Add("起始角", new TextBox());
        comboPositive = Add("角度正向", new ComboBox());
        comboPositive.Items.AddRange(new object[] { "顺时针", "逆时针" });
        comboXMode = Add("射线轴号", new ComboBox());
        comboXMode.Items.AddRange(rules);
        textRayStart = Add("起始轴号", new TextBox());
        textXPrefix = Add("前缀", new TextBox());
        textXSuffix = Add("后缀", new TextBox());
        comboXIncrease = Add("自定义递增", new ComboBox());
        comboXIncrease.Items.AddRange(increases);
        comboYMode = Add("圆弧轴号", new ComboBox());
        comboYMode.Items.AddRange(rules);
        textArcStart = Add("起始轴号", new TextBox());
        textYPrefix = Add("前缀", new TextBox());
        textYSuffix = Add("后缀", new TextBox());
        comboYIncrease = Add("自定义递增", new ComboBox());
        comboYIncrease.Items.AddRange(increases);
        textSkip = Add("跳过字母", new TextBox());
        comboInsert = Add("插入点", new ComboBox());
        comboInsert.Items.AddRange(new object[] { "圆心", "起始边内侧", "起始边外侧", "终止边内侧", "终止边外侧" });
        textExtent = Add("轴号端伸出", new TextBox());
        textExtentNone = Add("无轴号端伸出", new TextBox());
        comboGridType = Add("轴线类型", new ComboBox());
        comboDimType = Add("标注类型", new ComboBox());
        checkOut = Add("外侧轴号", new CheckBox());
        checkIn = Add("内侧轴号", new CheckBox());
        checkStart = Add("起始边轴号", new CheckBox());
        checkEnd = Add("终止边轴号", new CheckBox());
        checkDim = Add("标注轴网", new CheckBox());
        Button buttonAngle = new Button { Text = "拾取起始角" };
        buttonAngle.Click += delegate { Pick(InteractionMode.PickStartAngle); };
        Button buttonBound = new Button { Text = "拾取边界轴线" };
        buttonBound.Click += delegate { Pick(InteractionMode.PickPoint); };
        AddButtons("弧形轴网", buttonAngle, buttonBound);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    void Pick(InteractionMode mode)
    {
        if (ReadFields())
        {
            interactionMode = mode;
            DialogResult = DialogResult.Retry;
        }
    }

    protected override void ShowFields()
    {
        textRays.Text = StandardSpan.Format(xSpanUps);
        textArcs.Text = StandardSpan.Format(ySpanLefts);
        textRadius.Text = innerRadius.ToString();
        textAngle.Text = startAngle.ToString();
        comboPositive.SelectedIndex = (int)anglePositive;
        comboXMode.SelectedIndex = (int)XAxisLabelMode;
        textRayStart.Text = rayStartName;
        textXPrefix.Text = strXPrefix;
        textXSuffix.Text = strXSuffix;
        comboXIncrease.SelectedIndex = (int)rayLetterIncreaseOption;
        comboYMode.SelectedIndex = (int)YAxisLabelMode;
        textArcStart.Text = arcStartName;
        textYPrefix.Text = strYPrefix;
        textYSuffix.Text = strYSuffix;
        comboYIncrease.SelectedIndex = (int)arcLetterIncreaseOption;
        textSkip.Text = string.Join(" ", skipLetters);
        comboInsert.SelectedIndex = (int)insertPos;
        textExtent.Text = labelExtent.ToString();
        textExtentNone.Text = labelExtentNone.ToString();
        comboGridType.SelectedItem = selectedGridHead;
        comboDimType.SelectedItem = dimStyleLine;
        checkOut.Checked = showOutSideBubble;
        checkIn.Checked = showInSideBubble;
        checkStart.Checked = showStartSideBubble;
        checkEnd.Checked = showEndSideBubble;
        checkDim.Checked = dimGrid;
    }

    protected override bool ReadFields()
    {
        try
        {
            List<StandardSpan> rays = StandardSpan.Parse(textRays.Text), arcs = StandardSpan.Parse(textArcs.Text);
            if (rays.Count == 0 || arcs.Count == 0)
            {
                throw new FormatException("射线和圆弧都至少要有一跨");
            }
            innerRadius = double.Parse(textRadius.Text);
            startAngle = double.Parse(textAngle.Text);
            labelExtent = double.Parse(textExtent.Text);
            labelExtentNone = double.Parse(textExtentNone.Text);
            xSpanUps = rays;
            ySpanLefts = arcs;
        }
        catch (FormatException ex)
        {
            return Fails(ex);
        }
        anglePositive = (PositiveAngle)comboPositive.SelectedIndex;
        XAxisLabelMode = (AxisNameRule)comboXMode.SelectedIndex;
        rayStartName = textRayStart.Text.Trim().ToUpper();
        strXPrefix = textXPrefix.Text;
        strXSuffix = textXSuffix.Text;
        rayLetterIncreaseOption = XAxisLabelMode == AxisNameRule.Custom ? (AxisNameRule)comboXIncrease.SelectedIndex : XAxisLabelMode;
        YAxisLabelMode = (AxisNameRule)comboYMode.SelectedIndex;
        arcStartName = textArcStart.Text.Trim().ToUpper();
        strYPrefix = textYPrefix.Text;
        strYSuffix = textYSuffix.Text;
        arcLetterIncreaseOption = YAxisLabelMode == AxisNameRule.Custom ? (AxisNameRule)comboYIncrease.SelectedIndex : YAxisLabelMode;
        skipLetters = textSkip.Text.ToUpper().Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
        insertPos = (InsertPositionArc)comboInsert.SelectedIndex;
        selectedGridHead = comboGridType.SelectedItem as string;
        dimStyleLine = comboDimType.SelectedItem as string;
        showOutSideBubble = checkOut.Checked;
        showInSideBubble = checkIn.Checked;
        showStartSideBubble = checkStart.Checked;
        showEndSideBubble = checkEnd.Checked;
        dimGrid = checkDim.Checked;
        return true;
    }
}
