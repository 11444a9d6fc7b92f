// Stand-in for Revit's API (not Revit): model and detail lines, line styles.
using System;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class GraphicsStyle : Element
    {
        public Category GraphicsStyleCategory { get; internal set; }
        public GraphicsStyleType GraphicsStyleType { get; internal set; }
    }

    public enum GraphicsStyleType { Projection, Cut }

    public abstract class CurveElement : Element
    {
        internal ElementId lineStyleId = ElementId.InvalidElementId;

        internal CurveElement()
        {
            Category = Category.Of(BuiltInCategory.OST_Lines);
            AddParameter(BuiltInParameter.CURVE_ELEM_LENGTH, () => GeometryCurve.Length, null);
        }

        public Curve GeometryCurve { get { return ((LocationCurve)Location).Curve; } set { ((LocationCurve)Location).Curve = value; } }
        public SketchPlane SketchPlane { get; internal set; }
        public Element LineStyle
        {
            get { return doc?.GetElement(lineStyleId) ?? doc?.All.OfType<GraphicsStyle>().FirstOrDefault(g => g.Name == "<线>") ?? StyleNamed("<线>"); }
            set { var old = lineStyleId; Changed(() => lineStyleId = old); lineStyleId = value.Id; }
        }

        /// <summary>A line style of the document with this name, made the first time it is asked for.</summary>
        internal Element StyleNamed(string name)
        {
            var style = doc.All.OfType<GraphicsStyle>().FirstOrDefault(g => g.Name == name);
            if (style != null) return style;
            bool was = doc.loading;
            doc.loading = true;
            style = doc.AddElement(new GraphicsStyle { GraphicsStyleCategory = Category.Of(BuiltInCategory.OST_Lines) });
            style.Name = name;
            doc.loading = was;
            return style;
        }

        public ElementArray GetAdjoinedCurveElements(int end) => new ElementArray();
    }

    public class ModelCurve : CurveElement { }

    /// <summary>A line of a floor's sketch, deleted with the floor; a model file keeps the floor's profile, not these.</summary>
    internal class SketchLine : ModelCurve
    {
        readonly ElementId floorId;
        internal SketchLine(ElementId floorId, Curve curve) { this.floorId = floorId; Category = Category.Of(BuiltInCategory.OST_SketchLines); Location = new LocationCurve(curve); }
        internal override bool DependsOn(ElementId id) => floorId == id || base.DependsOn(id);
    }
    public class ModelLine : ModelCurve { }
    public class ModelArc : ModelCurve { }
    public class DetailCurve : CurveElement { }
    public class DetailLine : DetailCurve { }
    public class DetailArc : DetailCurve { }

    public class ModelCurveArray : StandInCollection<ModelCurve>
    {
        public void Append(ModelCurve c) { items.Add(c); }
        public ModelCurve get_Item(int index) => items[index];
    }
}
