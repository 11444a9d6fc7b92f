/// <summary>
/// 开洞对象：风管、水管、桥架或其组合
/// </summary>
public enum TargetMEPCurveType
{
    Duct,
    Pipe,
    CableTray,
    PipeDuct,
    CableDuct,
    PipeCable,
    All
}

/// <summary>
/// 洞口尺寸：按管线尺寸，或按对话框输入
/// </summary>
public enum HoleSizeMode
{
    Default,
    Custom
}

/// <summary>
/// 管线在链接模型里还是在本模型里
/// </summary>
public enum MEPCurveModel
{
    Linked,
    Document
}

/// <summary>
/// 风管截面形状
/// </summary>
public enum DuctShape
{
    Rectangle,
    Round,
    Ellipse
}

/// <summary>
/// 快速过滤（沿线生管命令只留有它的一个引用）
/// </summary>
public class FormQuickFilter : System.Windows.Forms.Form
{
}
