/*
 * Selection filter for faces of structural framing. Only structural framing elements pass. A
 * reference on framing passes only when it is not a planar face, or when its planar face points
 * nearly straight up.
 */
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

public class BeamSideFilter : ISelectionFilter
{
    /// <summary>
    /// Must be set before picking, because AllowReference resolves each reference through it.
    /// </summary>
    public Document doc;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool AllowElement(Element elem)
    {
        var flag = elem.Category == null;
        bool flag2;
        if (flag)
        {
            flag2 = false;
        }
        else
        {
            flag2 = (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming);
        }
        return flag2;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool AllowReference(Reference reference, XYZ position)
    {
        Element element = this.doc.GetElement(reference);
        bool flag = element.Category == null;
        bool result;
        if (flag)
        {
            result = false;
        }
        else
        {
            // References on elements that are not structural framing pass here. AllowElement has
            // already limited picks to framing.
            bool flag2 = element.Category.Id.IntegerValue != (int)BuiltInCategory.OST_StructuralFraming;
            if (flag2)
            {
                result = true;
            }
            else
            {
                PlanarFace planarFace = element.GetGeometryObjectFromReference(reference) as PlanarFace;
                bool flag3 = planarFace == null;
                // Non-planar geometry passes. A planar face passes when its normal is within the
                // 0.1 tolerance of +Z, so a top face passes and a vertical side face does not.
                result = (flag3 || planarFace.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ, 0.1));
            }
        }
        return result;
    }
}
