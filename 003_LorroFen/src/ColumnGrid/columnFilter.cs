/*
 * Selection filter that limits picking to family instances whose structural type is Column. Any
 * element that is not a FamilyInstance is refused. Every reference on an accepted element may be
 * picked.
 */
namespace ColumnGrid
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Structure;
    using Autodesk.Revit.DB.Architecture;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Selection;
    using Autodesk.Revit.DB.Mechanical;
    using NorviRen;
    using TalteNix.GlsCommon2;
    using System.Windows.Forms;

    /// <summary>
    /// 类 columnFilter 是 Autodesk.Revit.UI.Selection.ISelectionFilter 的子类，相当于一个选择柱的过滤器，这样编程人员控制Revit只能选择柱
    /// </summary>
    public class columnFilter : ISelectionFilter
    {
        /// <summary>
        /// 重载函数，含义是只返回柱结构
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        public bool AllowElement(Element elem)
        {
            // StructuralType exists only on FamilyInstance, so this check comes before the cast
            // and gates it.
            if (elem is FamilyInstance)
            {
                FamilyInstance famIns = elem as FamilyInstance;
                // Beams, braces, footings and non-structural instances fail here; only
                // StructuralType.Column passes.
                if (famIns.StructuralType == StructuralType.Column)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 重载函数，此处含义是 reference 是什么决定是否要选。
        /// 如果不关心物参，就 return true就好了
        /// </summary>
        /// <param name="reference"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public bool AllowReference(Reference reference, XYZ position)
        {
            // Returning true lets the user pick any reference on an element that AllowElement
            // accepted.
            return true;
        }
    }
}
