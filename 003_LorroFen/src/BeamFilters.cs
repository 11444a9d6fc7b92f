using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

/// <summary>
/// 只能选结构梁（结构框架）
/// </summary>
public class BeamFilter : ISelectionFilter
{
    public bool AllowElement(Element elem)
    {
        return elem is FamilyInstance && elem.Category != null && elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return false;
    }
}

/// <summary>
/// 只能选文字注释
/// </summary>
public class TextNoteFilter : ISelectionFilter
{
    public bool AllowElement(Element elem)
    {
        return elem is TextNote;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return false;
    }
}

/// <summary>
/// 只能拾取墙的侧面（法向不平行于 Z 轴的面）；没有给 doc 时只按墙过滤
/// </summary>
public class WallSideFilter : ISelectionFilter
{
    public Document doc;

    public virtual bool AllowElement(Element elem)
    {
        return elem is Wall;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        if (doc == null)
        {
            return true;
        }
        Element e = doc.GetElement(reference);
        GeometryObject go = e == null || !AllowElement(e) ? null : e.GetGeometryObjectFromReference(reference);
        return go is Face && !(go is PlanarFace pf && System.Math.Abs(pf.FaceNormal.Z) > System.Math.Cos(0.1));
    }
}

/// <summary>
/// 只能拾取直墙的侧面
/// </summary>
public class StraightWallSideFilter : WallSideFilter
{
    public override bool AllowElement(Element elem)
    {
        return elem is Wall wall && wall.Location is LocationCurve lc && lc.Curve is Line;
    }
}
