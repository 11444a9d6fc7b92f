/*
 * Limits interactive picking to elements whose type element is exactly FloorType, and accepts no
 * references.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace LorroVel.ClipFloor.SelectionFilter
{
    /// <summary>
    /// 选择楼板过滤器
    /// </summary>
    public class FloorSelectionFilter : ISelectionFilter
    {
        /// <summary>
        /// 允许元素选择方法
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        public bool AllowElement(Element elem)
        {
            if (elem.GetTypeId() == null) return false;
            var elemType = elem.Document.GetElement(elem.GetTypeId());
            // An element with no type gives an invalid id, GetElement returns null for it, and the
            // element is rejected.
            if (elemType == null) return false;
            // The exact-type comparison also rejects classes derived from FloorType.
            return elemType.GetType() == typeof(FloorType);
        }
        /// <summary>
        /// 允许引用方法
        /// </summary>
        /// <param name="reference"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public bool AllowReference(Reference reference, XYZ position)
        {
            // Returning false blocks picking faces, edges or points, so only whole elements pass.
            return false;
        }
    }
}
