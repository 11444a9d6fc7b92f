using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

public static class LevelTools
{
    /// <summary>
    /// 文档中的全部标高，按标高从低到高排列
    /// </summary>
    public static List<Level> getLevelsInOrder(Document doc)
    {
        return new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().OrderBy(l => l.Elevation).ToList();
    }

    /// <summary>
    /// 底、顶两个标高及其间的标高，从低到高
    /// </summary>
    public static List<Level> GetLevelsBetweenTopAndBottom(Document doc, Level bottom, Level top)
    {
        return getLevelsInOrder(doc).Where(l => l.Elevation >= bottom.Elevation && l.Elevation <= top.Elevation).ToList();
    }

    /// <summary>
    /// 按名称找标高，没有则返回 null
    /// </summary>
    public static Level getLevelByName(string name, Document doc)
    {
        return new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().FirstOrDefault(l => l.Name == name);
    }
}
