using Autodesk.Revit.DB;

/// <summary>
/// 轴线改名
/// </summary>
public class GridManager
{
    /// <summary>
    /// 在轴线名前（asPrefix）或后加上 text
    /// </summary>
    public static void ModifyAxisName(Grid grid, bool asPrefix, string text, Document doc)
    {
        using (Transaction trans = new Transaction(doc, "修改轴网-名称"))
        {
            trans.Start();
            grid.Name = asPrefix ? text + grid.Name : grid.Name + text;
            trans.Commit();
        }
    }
}

/// <summary>
/// 轴线名检查
/// </summary>
public class GridUtils
{
    /// <summary>
    /// 新名不空，且没有别的轴线叫这个名字
    /// </summary>
    public static bool ValidateRename(Grid grid, string newName)
    {
        Grid holder = Utils.GridTools.GetGridByName(grid.Document, newName);
        return !string.IsNullOrWhiteSpace(newName) && (holder == null || holder.Id == grid.Id);
    }
}
