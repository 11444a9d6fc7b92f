// Stand-in for Revit's API (not Revit): materials, fill patterns, MEP system types, and view filters with their graphic overrides.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Material : Element
    {
        public Color Color { get; set; } = new Color(128, 128, 128);
        public ElementId CutForegroundPatternId { get; set; } = ElementId.InvalidElementId;
        public ElementId CutBackgroundPatternId { get; set; } = ElementId.InvalidElementId;
        public bool CutForegroundPatternVisible { get; set; }
        public bool CutBackgroundPatternVisible { get; set; }
        public Color SurfaceForegroundPatternColor { get; set; } = new Color(0, 0, 0);
        public Color SurfaceBackgroundPatternColor { get; set; } = new Color(0, 0, 0);
        public bool UseRenderAppearanceForShading { get; set; }

        /// <summary>A copy with the new name, added to the document.</summary>
        public Material Duplicate(string name)
        {
            var copy = (Material)MemberwiseCloneElement();
            copy.Name = name;
            return copy;
        }

        internal override void CopyTo(Element copy)
        {
            var m = (Material)copy;
            m.Color = Color;
            m.CutForegroundPatternId = CutForegroundPatternId;
            m.CutBackgroundPatternId = CutBackgroundPatternId;
            m.SurfaceForegroundPatternColor = SurfaceForegroundPatternColor;
            m.SurfaceBackgroundPatternColor = SurfaceBackgroundPatternColor;
        }
    }

    public class FillPatternElement : Element
    {
        internal bool solid;
        public FillPattern GetFillPattern() => new FillPattern { IsSolidFill = solid };
    }

    public class FillPattern
    {
        public bool IsSolidFill { get; internal set; }
    }

    public enum MEPSystemClassification { UndefinedSystemClassification, SupplyAir, ReturnAir, FireProtectWet }

    public abstract class MEPSystemType : ElementType
    {
        internal ElementId materialId = ElementId.InvalidElementId;
        public MEPSystemClassification SystemClassification { get; internal set; }
        public ElementId GetMaterialId() => materialId;
        public void SetMaterialId(ElementId materialId) { this.materialId = materialId; }
    }

    /// <summary>A view filter: the categories it applies to and its rules.</summary>
    public class ParameterFilterElement : Element
    {
        internal List<ElementId> categories;
        internal ElementFilter filter;

        public static ElementId Create(Document document, string name, ICollection<ElementId> categories)
        {
            var f = document.AddElement(new ParameterFilterElement { categories = categories.ToList() });
            f.Name = name;
            return f.Id;
        }

        public bool SetElementFilter(ElementFilter elementFilter) { filter = elementFilter; return true; }
        public ElementFilter GetElementFilter() => filter;
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class MechanicalSystemType : MEPSystemType { MechanicalSystemType() { } }
}
