/*
 * Two Revit selection filters that accept only family instances in the structural-column or column
 * category. ColumnFilter accepts any reference on such an element. ColumnSideFilter also checks
 * the picked geometry and needs its public doc field set before picking, because it resolves
 * references through that field.
 */
#region 命名空间
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
#endregion

public class ColumnFilter : ISelectionFilter
{
    public bool AllowElement(Element elem)
    {
        bool flag = false;
        if (elem is FamilyInstance)
        { 
            // Category ids are compared as integers with the two built-in column categories; any
            // other family instance, and any element that is not a FamilyInstance, is rejected.
            int catId = elem.Category.Id.IntegerValue;
            if (catId.Equals((int)BuiltInCategory.OST_StructuralColumns) || elem.Category.Id.IntegerValue.Equals((int)BuiltInCategory.OST_Columns))
            {
                flag = true;
            }
        }

        return flag;
    }

    /// <summary>
    /// 允许所有引用
    /// </summary>
    /// <param name="reference"></param>
    /// <param name="position"></param>
    /// <returns></returns>
    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}

public class ColumnSideFilter : ISelectionFilter
{
    /// <summary>
    /// doc must be assigned before the pick starts; while it is null, AllowReference returns false
    /// for every reference, so no face can be picked.
    /// </summary>
    public Document doc;
    public bool AllowElement(Element elem)
    {
        bool flag = false;
        if (elem is FamilyInstance)
        {
            int catId = elem.Category.Id.IntegerValue;
            if (catId.Equals((int)BuiltInCategory.OST_StructuralColumns) || elem.Category.Id.IntegerValue.Equals((int)BuiltInCategory.OST_Columns))
            {
                flag = true;
            }
        }

        return flag;
    }

    /// <summary>
    /// 只允许拾取柱子的侧面（法向不平行于Z轴的平面）
    /// </summary>
    /// <param name="reference"></param>
    /// <param name="position"></param>
    /// <returns></returns>
    public bool AllowReference(Reference reference, XYZ position)
    {
        bool flag = false;

        if (doc != null)
        {
            Element e = doc.GetElement(reference);
            if (e is FamilyInstance)
            {
                int catId = e.Category.Id.IntegerValue;
                if (catId.Equals((int)BuiltInCategory.OST_StructuralColumns) || e.Category.Id.IntegerValue.Equals((int)BuiltInCategory.OST_Columns))
                {
                    GeometryObject go = e.GetGeometryObjectFromReference(reference);
                    //判断拾取Face是否平行于XOY平面
                    if (go is PlanarFace)
                    {
                        PlanarFace pf = go as PlanarFace;
                        // Only a planar face qualifies, and the angle between its normal and +Z
                        // must exceed 0.1 radians (about 5.7°), so a top face whose normal points
                        // straight up (angle 0) is rejected.
                        if (pf.Normal.AngleTo(new XYZ(0, 0, 1)) > 0.1)
                        {
                            flag = true ;
                        }
                    }
                }
            }
        }
        
         return flag;
    }
}
