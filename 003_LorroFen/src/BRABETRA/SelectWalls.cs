/*
 * Provides a Revit selection filter that accepts lines, building pads and walls as whole elements,
 * plus a plain value type for beam sizes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

/// <summary>
/// 该类约束了只能选择墙体，一些YJK导出来的模型是用Direct Shape导入的。小锤使用时，可以先转换为原生墙模型，在进行动态设置
/// </summary>
namespace BRABETRA
{
    /// <summary>
    /// A plain value holder; nothing in it checks that Min is below Max or that the sizes are
    /// positive.
    /// </summary>
    public struct BeamSize
    {
        public double Min
        {
            get;
            set;
        }

        public double Max
        {
            get;
            set;
        }

        public double Width
        {
            get;
            set;
        }
        /// <summary>
        /// 梁高
        /// </summary>
        public double Height
        {
            get;
            set;
        }

        public double AddLength
        {
            get;
            set;
        }
    }



    public class SelectWalls : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            // Matching compares the element's category id with the three BuiltInCategory values
            // cast to int.
            if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Lines || elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_BuildingPad || elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls)
                return true;
            return false;
        }

        /// <summary>
        /// Refuses every reference, so only whole elements can pass through AllowElement.
        /// </summary>
        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
