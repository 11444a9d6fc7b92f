namespace ColumnGrid
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Selection;

    /// <summary>
    /// 类 DimensionFilter 是 Autodesk.Revit.UI.Selection.ISelectionFilter 的子类，选择时排除导入的实例
    /// </summary>
    public class DimensionFilter : ISelectionFilter
    {

        /// <summary>
        /// 重载函数，含义是除导入实例外都可选
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        public bool AllowElement(Element elem)
        {
            //去除链接模型
            if (elem is ImportInstance)
            {
                // Imported and linked CAD drawings are ImportInstance. Revit model links are
                // RevitLinkInstance and still pass this test.
                return false;
            }
            else
            {
                // Everything else passes, including annotations and grids.
                return true;
            }
        }

        /// <summary>
        /// 重载函数，任何 reference 都可选
        /// </summary>
        /// <param name="reference"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }
}
