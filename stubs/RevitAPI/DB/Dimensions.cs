// Stand-in for Revit's API (not Revit): dimensions, text notes and their types, groups. A linear dimension measures, along
// its line, between the points where its references stand (a grid's or line's start, an element's location point); one
// with more than two references has a segment between each pair.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum DimensionShape { Linear, Angular, Radial, ArcLength, SpotElevation, SpotCoordinate, Diameter, SpotSlope }
    public enum ElementTypeGroup { TextNoteType, LinearDimensionType, WallType, FloorType, RoofType }

    public abstract class TextElementType : ElementType
    {
        internal TextElementType()
        {
            AddParameter(BuiltInParameter.TEXT_FONT, "Arial");
            AddParameter(BuiltInParameter.TEXT_SIZE, 2.5 / 304.8);
            foreach (var p in new[] { BuiltInParameter.TEXT_STYLE_BOLD, BuiltInParameter.TEXT_STYLE_ITALIC, BuiltInParameter.TEXT_STYLE_UNDERLINE }) AddParameter(p, 0);
            AddParameter(BuiltInParameter.TEXT_TAB_SIZE, 12.7 / 304.8);
            AddParameter(BuiltInParameter.TEXT_WIDTH_SCALE, 1.0);
        }
    }

    public class TextNoteType : TextElementType
    {
        TextNoteType()
        {
            Category = Category.Of(BuiltInCategory.OST_TextNotes);
            AddParameter(BuiltInParameter.TEXT_BACKGROUND, 1);
            AddParameter(BuiltInParameter.TEXT_BORDER_WIDTH, 2 / 304.8);
        }
    }
    public enum DimensionStyleType { Linear, Angular, Radial, ArcLength, SpotElevation, SpotCoordinate, Diameter, SpotSlope, LinearFixed, AlignmentStationLabel }
    public class DimensionType : TextElementType
    {
        DimensionType() { Category = Category.Of(BuiltInCategory.OST_Dimensions); }
        public DimensionStyleType StyleType => DimensionStyleType.Linear;
    }

    public class ReferencePlane : Element
    {
        ReferencePlane() { Category = Category.Of(BuiltInCategory.OST_CLines); }
        public XYZ BubbleEnd { get; internal set; }
        public XYZ FreeEnd { get; internal set; }
        public Reference GetReference() => new Reference(this);
        public XYZ Direction => (FreeEnd - BubbleEnd).Normalize();
        /// <summary>The plane's normal: its line turned about Z (the stand-in keeps vertical planes).</summary>
        public XYZ Normal => XYZ.BasisZ.CrossProduct(Direction);

        internal static ReferencePlane Make(Document document, XYZ bubbleEnd, XYZ freeEnd, XYZ cutVector, View view)
        {
            var plane = document.AddElement(new ReferencePlane { BubbleEnd = bubbleEnd, FreeEnd = freeEnd });
            plane.OwnerViewId = view?.Id ?? ElementId.InvalidElementId;
            return plane;
        }
    }

    public class TextNoteOptions
    {
        public TextNoteOptions() { }
        public TextNoteOptions(ElementId typeId) { TypeId = typeId; }
        public ElementId TypeId { get; set; } = ElementId.InvalidElementId;
        public double Rotation { get; set; }
    }

    public enum TextAlignFlags { TEF_ALIGN_LEFT = 1, TEF_ALIGN_RIGHT = 2, TEF_ALIGN_CENTER = 4, TEF_ALIGN_TOP = 8, TEF_ALIGN_BOTTOM = 16, TEF_ALIGN_MIDDLE = 32 }

    public class TextNote : Element
    {
        TextNote() { Category = Category.Of(BuiltInCategory.OST_TextNotes); }
        public string Text { get { return Name; } set { Name = value; } }
        public double Width { get; set; }
        public TextNoteType TextNoteType { get { return doc.GetElement(GetTypeId()) as TextNoteType; } set { ChangeTypeId(value.Id); } }

        public static TextNote Create(Document document, ElementId viewId, XYZ position, string text, ElementId typeId) => Create(document, viewId, position, text, new TextNoteOptions(typeId));

        public static TextNote Create(Document document, ElementId viewId, XYZ position, string text, TextNoteOptions options)
        {
            var note = document.AddElement(new TextNote { OwnerViewId = viewId });
            note.ChangeTypeId(options.TypeId);
            note.Location = new LocationPoint(position, options.Rotation);
            note.Text = text;
            return note;
        }

    }

    public class FilledRegionType : ElementType { FilledRegionType() { Category = Category.Of(BuiltInCategory.OST_DetailComponents); } }

    /// <summary>A filled region of a view: its boundary loops and its type.</summary>
    public class FilledRegion : Element
    {
        FilledRegion() { Category = Category.Of(BuiltInCategory.OST_DetailComponents); }
        readonly List<CurveLoop> boundaries = new List<CurveLoop>();
        public IList<CurveLoop> GetBoundaries() => boundaries.ToList();

        public static FilledRegion Create(Document document, ElementId typeId, ElementId viewId, IList<CurveLoop> boundaries)
        {
            if (boundaries.Count == 0 || boundaries.Any(l => l.IsOpen())) throw new Autodesk.Revit.Exceptions.ArgumentException("The boundaries are not closed loops.");
            var region = document.AddElement(new FilledRegion { OwnerViewId = viewId });
            region.ChangeTypeId(typeId);
            region.boundaries.AddRange(boundaries);
            return region;
        }

        internal override bool Extent(out XYZ min, out XYZ max)
        {
            var pts = boundaries.SelectMany(l => l).Select(c => c.GetEndPoint(0)).ToList();
            min = new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z));
            max = new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z));
            return true;
        }
    }

    public class DimensionSegment
    {
        internal Dimension owner;
        internal double value;
        string valueOverride = "", above = "", suffix = "";
        public XYZ Origin { get; internal set; }
        public double? Value => value;
        public string ValueString => Dimension.Text(value);
        public XYZ TextPosition => Origin;
        public string ValueOverride { get { return valueOverride; } set { var old = valueOverride; owner.Edit(() => valueOverride = old); valueOverride = value ?? ""; } }
        public string Above { get { return above; } set { var old = above; owner.Edit(() => above = old); above = value ?? ""; } }
        public string Suffix { get { return suffix; } set { var old = suffix; owner.Edit(() => suffix = old); suffix = value ?? ""; } }
    }

    public class DimensionSegmentArray : StandInCollection<DimensionSegment> { internal DimensionSegmentArray() { } }

    public class Dimension : Element
    {
        internal DimensionSegment whole;
        internal Line line;
        Dimension() { Category = Category.Of(BuiltInCategory.OST_Dimensions); }

        public ReferenceArray References { get; } = new ReferenceArray();
        public DimensionSegmentArray Segments { get; } = new DimensionSegmentArray();
        public Curve Curve => line;
        public DimensionShape DimensionShape => DimensionShape.Linear;
        public DimensionType DimensionType => doc.GetElement(GetTypeId()) as DimensionType;
        public XYZ Origin => whole.Origin;
        public XYZ TextPosition => whole.Origin;
        public double? Value => Segments.Size > 0 ? (double?)null : whole.value;
        public string ValueString => Segments.Size > 0 ? null : whole.ValueString;
        public string ValueOverride { get { return whole.ValueOverride; } set { whole.ValueOverride = value; } }
        public string Above { get { return whole.Above; } set { whole.Above = value; } }
        public string Suffix { get { return whole.Suffix; } set { whole.Suffix = value; } }

        internal void Edit(Action undo) => Changed(undo);
        internal static string Text(double feet) => Math.Round(feet * 304.8).ToString(CultureInfo.InvariantCulture);

        /// <summary>Where each reference stands along the line, in the order given.</summary>
        internal void Measure()
        {
            var dir = line.Direction;
            var start = line.GetEndPoint(0);
            var targets = References.Cast<Reference>().Select(r => doc.GetElement(r.ElementId)).ToList();
            foreach (var e in targets)
            {
                var lying = e is ReferencePlane rp ? rp.FreeEnd - rp.BubbleEnd : e is Grid g && g.Curve is Line gl ? gl.Direction : null;
                if (lying != null && lying.Normalize().CrossProduct(dir).IsZeroLength())
                    throw new Autodesk.Revit.Exceptions.ArgumentException("A reference lies along the dimension line.");
            }
            var along = targets.Select(e => (Anchor(e) - start).DotProduct(dir)).ToList();
            Func<double, double, DimensionSegment> segment = (a, b) => new DimensionSegment { owner = this, value = Math.Abs(b - a), Origin = start + dir * ((a + b) / 2) };
            whole = segment(along.First(), along.Last());
            Segments.items.Clear();
            if (along.Count > 2)
                for (int i = 1; i < along.Count; i++) Segments.items.Add(segment(along[i - 1], along[i]));
        }

        static XYZ Anchor(Element e)
        {
            if (e is Grid g) return g.Curve.GetEndPoint(0);
            if (e is ReferencePlane rp) return rp.BubbleEnd;
            if (e?.Location is LocationPoint lp) return lp.Point;
            if (e?.Location is LocationCurve lc) return lc.Curve.GetEndPoint(0);
            throw new Autodesk.Revit.Exceptions.ArgumentException("The reference cannot be measured.");
        }
    }

    public class MultiSegmentGrid : Element { MultiSegmentGrid() { } }

    public class Group : Element
    {
        internal readonly List<ElementId> members = new List<ElementId>();
        Group() { Category = Category.Of(BuiltInCategory.OST_IOSModelGroups); AddParameter(BuiltInParameter.GROUP_LEVEL, () => LevelId, null); }
        public IList<ElementId> GetMemberIds() => members.ToList();
        public GroupType GroupType => doc.GetElement(GetTypeId()) as GroupType;

        /// <summary>A group of the elements; its origin is the middle of their extent at its lowest point.</summary>
        internal static Group Make(Document document, ICollection<ElementId> ids, GroupType type = null)
        {
            var group = document.AddElement(new Group { Name = type?.Name ?? "组 " + document.All.OfType<Group>().Count() });
            group.members.AddRange(ids);
            group.LevelId = ids.Select(id => document.GetElement(id).LevelId).FirstOrDefault(l => l != ElementId.InvalidElementId) ?? ElementId.InvalidElementId;
            foreach (var id in ids) document.GetElement(id).groupId = group.Id;
            group.ChangeTypeId((type ?? document.AddElement(new GroupType { Name = group.Name, Category = group.Category })).Id);
            var extent = ids.Select(id => { XYZ a, b; return document.GetElement(id).Extent(out a, out b) ? new[] { a, b } : new XYZ[0]; }).SelectMany(p => p).ToList();
            group.Location = new LocationPoint(extent.Count == 0 ? XYZ.Zero : new XYZ((extent.Min(p => p.X) + extent.Max(p => p.X)) / 2, (extent.Min(p => p.Y) + extent.Max(p => p.Y)) / 2, extent.Min(p => p.Z)));
            return group;
        }

        /// <summary>Copies of the members of a group of this type, moved so that the group's origin comes to the point.</summary>
        internal static Group Place(Document document, XYZ location, GroupType type)
        {
            var model = document.All.OfType<Group>().First(g => g.GetTypeId() == type.Id);
            var move = location - ((LocationPoint)model.Location).Point;
            return Make(document, model.members.Select(id => ElementTransformUtils.CopyElement(document, id, move).First()).ToList(), type);
        }
    }

    public class GroupType : ElementType { internal GroupType() { } }

    public enum TagMode { TM_ADDBY_CATEGORY, TM_ADDBY_MULTICATEGORY, TM_ADDBY_MATERIAL }
    public enum TagOrientation { Horizontal, Vertical }
    public enum LeaderEndCondition { Attached, Free }

    /// <summary>A tag of an element in a view: its head at its location, its leader's end where set.</summary>
    public class IndependentTag : Element
    {
        internal ElementId taggedId = ElementId.InvalidElementId;
        IndependentTag() { }
        public ElementId TaggedLocalElementId => taggedId;
        public LeaderEndCondition LeaderEndCondition { get; set; }
        public XYZ LeaderEnd { get; set; }
        internal override bool DependsOn(ElementId id) => taggedId == id || OwnerViewId == id || base.DependsOn(id);

        internal static IndependentTag Make(Document document, View view, Element tagged, bool addLeader, XYZ point)
        {
            var tag = document.AddElement(new IndependentTag { taggedId = tagged.Id, OwnerViewId = view.Id });
            tag.Category = Category.Of(BuiltInCategory.OST_StructuralFramingTags);
            tag.Location = new LocationPoint(point);
            return tag;
        }
    }
}

namespace Autodesk.Revit.DB
{
    /// <summary>Text modelled in 3D (a generic model); its text is its name.</summary>
    public class ModelText : Element
    {
        ModelText() { Category = Category.Of(BuiltInCategory.OST_GenericModel); }
        public string Text { get { return Name; } set { Name = value; } }

        internal static ModelText Make(Document document, string text, XYZ position)
        {
            var mt = document.AddElement(new ModelText());
            mt.Text = text;
            mt.Location = new LocationPoint(position);
            return mt;
        }
    }

    public class AnnotationSymbol : FamilyInstance { AnnotationSymbol() { } }
    public class Mullion : FamilyInstance { Mullion() { } }
    public class Panel : FamilyInstance { Panel() { } }

    public static class ElementTransformUtils
    {
        public static void RotateElements(Document document, ICollection<ElementId> elementIds, Line axis, double angle)
        {
            foreach (var id in elementIds) document.GetElement(id).Location?.Rotate(axis, angle);
        }

        public static void RotateElement(Document document, ElementId elementId, Line axis, double angle) => RotateElements(document, new List<ElementId> { elementId }, axis, angle);

        /// <summary>Copies of the elements reflected in the plane (or the elements themselves moved there).</summary>
        public static IList<ElementId> MirrorElements(Document document, ICollection<ElementId> elementsToMirror, Plane plane, bool mirrorCopies)
        {
            var reflection = Transform.CreateReflection(plane);
            var result = new List<ElementId>();
            foreach (var id in elementsToMirror)
            {
                var e = mirrorCopies ? document.GetElement(CopyElement(document, id, XYZ.Zero).First()) : document.GetElement(id);
                if (e.Location is LocationCurve lc) lc.Curve = lc.Curve.CreateTransformed(reflection);
                else if (e.Location is LocationPoint lp) lp.Point = reflection.OfPoint(lp.Point);
                result.Add(e.Id);
            }
            return result;
        }

        public static void MoveElement(Document document, ElementId elementId, XYZ translation)
        {
            document.GetElement(elementId).Location?.Move(translation);
        }

        /// <summary>A copy of the element (its type, level, view, parameters) moved by the translation.</summary>
        public static ICollection<ElementId> CopyElement(Document document, ElementId elementId, XYZ translation)
        {
            var e = document.GetElement(elementId);
            var copy = e.MemberwiseCloneElement();
            copy.Name = e.Name;
            copy.ChangeTypeId(e.GetTypeId());
            copy.LevelId = e.LevelId;
            copy.OwnerViewId = e.OwnerViewId;
            if (e.Location is LocationPoint lp) copy.Location = new LocationPoint(lp.Point, lp.Rotation);
            else if (e.Location is LocationCurve lc) copy.Location = new LocationCurve(lc.Curve);
            copy.Location?.Move(translation);
            return new List<ElementId> { copy.Id };
        }
    }
}
