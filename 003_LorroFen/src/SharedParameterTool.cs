using Autodesk.Revit.DB;

/// <summary>
/// 共享参数工具：项目信息中的保存状态标记
/// </summary>
public class SharedParameterTool
{
    /// <summary>
    /// 项目信息中记录保存状态的参数："0" 表示模型来自没有授权的中间文件
    /// </summary>
    public const string MarkParameterName = "保存状态";

    /// <summary>
    /// 读取项目信息中的保存状态，没有这个参数时为 null
    /// </summary>
    public static string GetMarkFromProjectInfo(Document doc)
    {
        ProjectInfo info = doc.ProjectInformation;
        Parameter mark = info == null ? null : info.LookupParameter(MarkParameterName);
        return mark == null ? null : mark.AsString();
    }
}
