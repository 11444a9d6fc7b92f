/*
 * Selection filter that widens the column filter. A family instance passes when its structural
 * type is Column, or when its type's family name contains one of the three keywords for
 * constructional columns, concealed columns or strip foundations. Each AllowElement call reads the
 * active document through GetRevitDocument so it can resolve the instance's type element.
 * Non-instances are refused, and every reference is accepted.
 */
namespace ColumnGrid
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Structure;
    using Autodesk.Revit.DB.Architecture;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Selection;
    using System;
    using System.Linq;
    using Autodesk.Revit.DB.Mechanical;
    using NorviRen;
    using TalteNix.GlsCommon2;
    using System.Windows.Forms;

    /// <summary>
    /// 类 linkcolumnFilter 是 Autodesk.Revit.UI.Selection.ISelectionFilter 的子类，相当于一个选择柱的过滤器，这样编程人员控制Revit只能选择柱（含构造柱、暗柱、带形基础）
    /// </summary>
    public class linkcolumnFilter : ISelectionFilter
    {
        /// <summary>
        /// 重载函数，含义是只返回柱结构、构造柱、暗柱和带形基础
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        public bool AllowElement(Element elem)
        {
            // The filter keeps no document field, so the active document is fetched on every call.
            Document doc = GetRevitDocument.GetRevitActiveDocument();
            //消除列表中轴网的影响。
            Element gridElement = doc.GetElement(elem.GetTypeId());
            
            if (elem is FamilyInstance)
            {
                FamilyInstance famIns = elem as FamilyInstance;
                ElementType type = doc.GetElement(famIns.GetTypeId()) as ElementType;

                // The checks short-circuit: a structural column passes without reading FamilyName.
                // An instance of another structural type still passes if its family name contains
                // a keyword, such as 暗柱.
                if (famIns.StructuralType == StructuralType.Column|| type.FamilyName.Contains("构造柱") || type.FamilyName.Contains("暗柱")|| type.FamilyName.Contains("带形基础"))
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
            return true;
        }
    }
}
