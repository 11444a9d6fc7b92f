using System;
using System.Linq;
using System.Windows.Forms;

/// <summary>
/// 管线穿墙开洞：开哪些管线的洞、管线在链接模型还是本模型、洞口尺寸（按管线或自定义，毫米）和偏移、水管是否加套管及套管加大几档
/// </summary>
public class FormHole : SettingsDialog
{
    public TargetMEPCurveType pipeOrDuct = TargetMEPCurveType.All;
    public MEPCurveModel mepCurveLocation = MEPCurveModel.Document;
    /// <summary>
    /// 洞口的高度参数写绝对标高
    /// </summary>
    public bool heightRelative0;
    public HoleSizeMode ductSizeMode, pipeSizeMode, traySizeMode;
    public double ductHeight = 400, ductWidth = 600, ductOffset = 50;
    public double casingDiameter = 150, pipeOffset = 25;
    public double trayHeight = 200, trayWidth = 400, trayOffset = 50;
    public bool hasCasing = true;
    /// <summary>
    /// 套管比管道大几档（1 或 2）
    /// </summary>
    public int upperPipeLevel = 1;

    ComboBox comboTarget, comboLocation, comboDuctSize, comboPipeSize, comboTraySize, comboUpper;
    TextBox textDuctHeight, textDuctWidth, textDuctOffset, textCasing, textPipeOffset, textTrayHeight, textTrayWidth, textTrayOffset;
    CheckBox checkAbsolute, checkCasing;

    public FormHole() : base(9)
    {
        object[] sizes = { "按管线尺寸", "自定义" };
        this.SuspendLayout();
        comboTarget = Add("开洞对象", new ComboBox());
        comboTarget.Items.AddRange(new object[] { "风管", "水管", "桥架", "水管和风管", "桥架和风管", "水管和桥架", "全部" });
        comboLocation = Add("管线位置", new ComboBox());
        comboLocation.Items.AddRange(new object[] { "链接模型", "本模型" });
        checkAbsolute = Add("高度为绝对标高", new CheckBox());
        comboDuctSize = Add("风管洞口", new ComboBox());
        comboDuctSize.Items.AddRange(sizes);
        textDuctHeight = Add("风管洞高(mm)", new TextBox());
        textDuctWidth = Add("风管洞宽(mm)", new TextBox());
        textDuctOffset = Add("风管洞外扩(mm)", new TextBox());
        comboTraySize = Add("桥架洞口", new ComboBox());
        comboTraySize.Items.AddRange(sizes);
        textTrayHeight = Add("桥架洞高(mm)", new TextBox());
        textTrayWidth = Add("桥架洞宽(mm)", new TextBox());
        textTrayOffset = Add("桥架洞外扩(mm)", new TextBox());
        comboPipeSize = Add("水管洞口", new ComboBox());
        comboPipeSize.Items.AddRange(sizes);
        textCasing = Add("套管直径(mm)", new TextBox());
        textPipeOffset = Add("水管洞外扩(mm)", new TextBox());
        checkCasing = Add("加套管", new CheckBox());
        comboUpper = Add("套管加大", new ComboBox());
        comboUpper.Items.AddRange(new object[] { "1 档", "2 档" });
        AddButtons("穿墙开洞");
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    protected override void ShowFields()
    {
        comboTarget.SelectedIndex = (int)pipeOrDuct;
        comboLocation.SelectedIndex = (int)mepCurveLocation;
        checkAbsolute.Checked = heightRelative0;
        comboDuctSize.SelectedIndex = (int)ductSizeMode;
        comboPipeSize.SelectedIndex = (int)pipeSizeMode;
        comboTraySize.SelectedIndex = (int)traySizeMode;
        textDuctHeight.Text = ductHeight.ToString();
        textDuctWidth.Text = ductWidth.ToString();
        textDuctOffset.Text = ductOffset.ToString();
        textCasing.Text = casingDiameter.ToString();
        textPipeOffset.Text = pipeOffset.ToString();
        textTrayHeight.Text = trayHeight.ToString();
        textTrayWidth.Text = trayWidth.ToString();
        textTrayOffset.Text = trayOffset.ToString();
        checkCasing.Checked = hasCasing;
        comboUpper.SelectedIndex = upperPipeLevel - 1;
    }

    protected override bool ReadFields()
    {
        try
        {
            double[] values = new[] { textDuctHeight, textDuctWidth, textDuctOffset, textCasing, textPipeOffset, textTrayHeight, textTrayWidth, textTrayOffset }
                .Select(t => double.Parse(t.Text)).ToArray();
            ductHeight = values[0];
            ductWidth = values[1];
            ductOffset = values[2];
            casingDiameter = values[3];
            pipeOffset = values[4];
            trayHeight = values[5];
            trayWidth = values[6];
            trayOffset = values[7];
        }
        catch (FormatException ex)
        {
            return Fails(ex);
        }
        pipeOrDuct = (TargetMEPCurveType)comboTarget.SelectedIndex;
        mepCurveLocation = (MEPCurveModel)comboLocation.SelectedIndex;
        heightRelative0 = checkAbsolute.Checked;
        ductSizeMode = (HoleSizeMode)comboDuctSize.SelectedIndex;
        pipeSizeMode = (HoleSizeMode)comboPipeSize.SelectedIndex;
        traySizeMode = (HoleSizeMode)comboTraySize.SelectedIndex;
        hasCasing = checkCasing.Checked;
        upperPipeLevel = comboUpper.SelectedIndex + 1;
        return true;
    }
}
