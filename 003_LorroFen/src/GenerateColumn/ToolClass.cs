namespace GenerateColumn
{
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;

    class ToolClass
    {
        /// <summary>
        /// 墙厚（英尺）
        /// </summary>
        public static double getWallThick(Wall wall)
        {
            return wall.WallType.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM).AsDouble();
        }

        /// <summary>
        /// 模型中已有的构造柱（族名以“构造柱”开头的结构柱）
        /// </summary>
        public static IEnumerable<Element> allExisttColumnInModel(Document doc)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_StructuralColumns)
                .Where(e => (e as FamilyInstance).Symbol.FamilyName.StartsWith("构造柱"));
        }
    }
}
