using System.Linq;
using Autodesk.Revit.DB;

/// <summary>
/// 标注类型
/// </summary>
public class DimensionTool
{
    /// <summary>
    /// 按名称和样式找标注类型，没有则返回 null
    /// </summary>
    public static DimensionType GetDimTypeByName(Document doc, string name, DimensionStyleType styleType)
    {
        return new FilteredElementCollector(doc).OfClass(typeof(DimensionType)).Cast<DimensionType>()
            .FirstOrDefault(t => t.Name == name && t.StyleType == styleType);
    }
}
