using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

/// <summary>
/// 矩形轴网：四边的跨度（毫米，"跨度*个数"）、轴号、轴号端、插入点、转角、轴线类型和标注。
/// "拾取角度"关闭对话框并返回 Retry，命令拾取两点后设置 rotateAngle 再打开。
/// </summary>
public class ForGridNet : SettingsDialog
{
    public List<StandardSpan> xSpanUps = StandardSpan.Parse("6000*3");
    public List<StandardSpan> xSpanDowns = new List<StandardSpan>();
    public List<StandardSpan> ySpanLefts = StandardSpan.Parse("6000*2");
    public List<StandardSpan> ySpanRights = new List<StandardSpan>();
    /// <summary>
    /// 转角（度）
    /// </summary>
    public double rotateAngle;
    /// <summary>
    /// 竖向轴线（X 方向排列）轴号：0 数字，1 前缀+数字+后缀
    /// </summary>
    public int XAxisLabelMode;
    public int nHStartName = 1;
    public string strXPrefix = "";
    public string strXSuffix = "";
    /// <summary>
    /// 横向轴线（Y 方向排列）轴号：0 A、B…A1，1 A、B…AA，2 前缀+字母+后缀
    /// </summary>
    public int YAxisLabelMode;
    public string strVStartName = "A";
    public string strYPrefix = "";
    public string strYSuffix = "";
    public string[] skipLetters = { "I", "O", "Z" };
    /// <summary>
    /// 自定义字母轴号的递增：0 A1、B1…，1 AA、BA…
    /// </summary>
    public int axisVerticalIncreaseOption;
    public InsertPosition insertPos = InsertPosition.LowLeft;
    /// <summary>
    /// 有轴号端、无轴号端伸出的长度，单侧轴线缩进的长度（图纸毫米）
    /// </summary>
    public double labelExtent = 10;
    public double labelExtentNone = 3;
    public double gridLineIndent = 5;
    public bool showUpBubble = true;
    public bool showDownBubble = true;
    public bool showLeftBubble = true;
    public bool showRightBubble = true;
    public bool dimGrid = true;
    public string selectedGridHead;
    public string dimStyle;

    TextBox textUp, textDown, textLeft, textRight, textAngle, textXStart, textXPrefix, textXSuffix, textYStart, textYPrefix, textYSuffix, textSkip;
    TextBox textExtent, textExtentNone, textIndent;
    ComboBox comboXMode, comboYMode, comboIncrease, comboInsert, comboGridType, comboDimType;
    CheckBox checkUp, checkDown, checkLeft, checkRight, checkDim;

    public ForGridNet(List<string> gridTypeNames, List<string> dimTypeNames) : base(13)
    {
        InitializeComponent();
        comboGridType.Items.AddRange(gridTypeNames.ToArray());
        comboDimType.Items.AddRange(dimTypeNames.ToArray());
        selectedGridHead = gridTypeNames.FirstOrDefault();
        dimStyle = dimTypeNames.FirstOrDefault();
    }

    void InitializeComponent()
    {
        this.SuspendLayout();
        textUp = Add("上开间", new TextBox());
        textDown = Add("下开间", new TextBox());
        textLeft = Add("左进深", new TextBox());
        textRight = Add("右进深", new TextBox());
        textAngle = Add("转角", new TextBox());
        comboXMode = Add("开间轴号", new ComboBox());
        comboXMode.Items.AddRange(new object[] { "1、2、3…", "自定义" });
        textXStart = Add("起始轴号", new TextBox());
        textXPrefix = Add("前缀", new TextBox());
        textXSuffix = Add("后缀", new TextBox());
        comboYMode = Add("进深轴号", new ComboBox());
        comboYMode.Items.AddRange(new object[] { "A、B…A1", "A、B…AA", "自定义" });
        textYStart = Add("起始轴号", new TextBox());
        textYPrefix = Add("前缀", new TextBox());
        textYSuffix = Add("后缀", new TextBox());
        comboIncrease = Add("自定义递增", new ComboBox());
        comboIncrease.Items.AddRange(new object[] { "A1、B1…", "AA、BA…" });
        textSkip = Add("跳过字母", new TextBox());
        comboInsert = Add("插入点", new ComboBox());
        comboInsert.Items.AddRange(new object[] { "左下角", "右下角", "右上角", "左上角" });
        textExtent = Add("轴号端伸出", new TextBox());
        textExtentNone = Add("无轴号端伸出", new TextBox());
        textIndent = Add("单侧轴线缩进", new TextBox());
        comboGridType = Add("轴线类型", new ComboBox());
        comboDimType = Add("标注类型", new ComboBox());
        checkUp = Add("上端轴号", new CheckBox());
        checkDown = Add("下端轴号", new CheckBox());
        checkLeft = Add("左端轴号", new CheckBox());
        checkRight = Add("右端轴号", new CheckBox());
        checkDim = Add("标注轴网", new CheckBox());
        Button buttonPick = new Button { Text = "拾取角度" };
        buttonPick.Click += delegate { if (ReadFields()) DialogResult = DialogResult.Retry; };
        AddButtons("矩形轴网", buttonPick);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    protected override void ShowFields()
    {
        textUp.Text = StandardSpan.Format(xSpanUps);
        textDown.Text = StandardSpan.Format(xSpanDowns);
        textLeft.Text = StandardSpan.Format(ySpanLefts);
        textRight.Text = StandardSpan.Format(ySpanRights);
        textAngle.Text = rotateAngle.ToString();
        comboXMode.SelectedIndex = XAxisLabelMode;
        textXStart.Text = nHStartName.ToString();
        textXPrefix.Text = strXPrefix;
        textXSuffix.Text = strXSuffix;
        comboYMode.SelectedIndex = YAxisLabelMode;
        textYStart.Text = strVStartName;
        textYPrefix.Text = strYPrefix;
        textYSuffix.Text = strYSuffix;
        comboIncrease.SelectedIndex = axisVerticalIncreaseOption;
        textSkip.Text = string.Join(" ", skipLetters);
        comboInsert.SelectedIndex = (int)insertPos;
        textExtent.Text = labelExtent.ToString();
        textExtentNone.Text = labelExtentNone.ToString();
        textIndent.Text = gridLineIndent.ToString();
        comboGridType.SelectedItem = selectedGridHead;
        comboDimType.SelectedItem = dimStyle;
        checkUp.Checked = showUpBubble;
        checkDown.Checked = showDownBubble;
        checkLeft.Checked = showLeftBubble;
        checkRight.Checked = showRightBubble;
        checkDim.Checked = dimGrid;
    }

    protected override bool ReadFields()
    {
        try
        {
            List<StandardSpan> ups = StandardSpan.Parse(textUp.Text), downs = StandardSpan.Parse(textDown.Text);
            List<StandardSpan> lefts = StandardSpan.Parse(textLeft.Text), rights = StandardSpan.Parse(textRight.Text);
            if (ups.Count + downs.Count == 0 || lefts.Count + rights.Count == 0)
            {
                throw new FormatException("开间和进深都至少要有一跨");
            }
            rotateAngle = double.Parse(textAngle.Text);
            nHStartName = int.Parse(textXStart.Text);
            labelExtent = double.Parse(textExtent.Text);
            labelExtentNone = double.Parse(textExtentNone.Text);
            gridLineIndent = double.Parse(textIndent.Text);
            xSpanUps = ups;
            xSpanDowns = downs;
            ySpanLefts = lefts;
            ySpanRights = rights;
        }
        catch (FormatException ex)
        {
            return Fails(ex);
        }
        XAxisLabelMode = comboXMode.SelectedIndex;
        strXPrefix = XAxisLabelMode == 1 ? textXPrefix.Text : "";
        strXSuffix = XAxisLabelMode == 1 ? textXSuffix.Text : "";
        YAxisLabelMode = comboYMode.SelectedIndex;
        strVStartName = textYStart.Text.Trim().ToUpper();
        strYPrefix = YAxisLabelMode == 2 ? textYPrefix.Text : "";
        strYSuffix = YAxisLabelMode == 2 ? textYSuffix.Text : "";
        axisVerticalIncreaseOption = YAxisLabelMode == 2 ? comboIncrease.SelectedIndex : YAxisLabelMode;
        skipLetters = textSkip.Text.ToUpper().Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
        insertPos = (InsertPosition)comboInsert.SelectedIndex;
        selectedGridHead = comboGridType.SelectedItem as string;
        dimStyle = comboDimType.SelectedItem as string;
        showUpBubble = checkUp.Checked;
        showDownBubble = checkDown.Checked;
        showLeftBubble = checkLeft.Checked;
        showRightBubble = checkRight.Checked;
        dimGrid = checkDim.Checked;
        return true;
    }
}
