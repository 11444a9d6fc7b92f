// Stand-in for Revit's API (not Revit): walls and wall types, host objects, unit format options, import instances.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum WallKind { Unknown = -1, Basic, Curtain, Stacked }
    public enum WallFunction { Interior, Exterior, Foundation, Retaining, Soffit, CoreShaft }
    public enum WallLocationLine { WallCenterline, CoreCenterline, FinishFaceExterior, FinishFaceInterior, CoreExterior, CoreInterior }

    public class HostObject : Element
    {
        /// <summary>The family instances the host holds, and its openings when asked.</summary>
        public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts) =>
            doc.All.Where(e => (e as FamilyInstance)?.hostId == Id || addRectOpenings && (e as Opening)?.hostId == Id).Select(e => e.Id).ToList();
    }

    public class HostObjAttributes : ElementType
    {
        public virtual CompoundStructure GetCompoundStructure() => null;
        public virtual void SetCompoundStructure(CompoundStructure structure) { }
    }

    public enum MaterialFunctionAssignment { None, Structure, Substrate, Insulation, Finish1, Finish2, Membrane, StructuralDeck }

    public class CompoundStructureLayer
    {
        public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId) { Width = width; Function = function; MaterialId = materialId; }
        public double Width { get; set; }
        public MaterialFunctionAssignment Function { get; set; }
        public ElementId MaterialId { get; set; }
    }

    public class CompoundStructure
    {
        readonly List<CompoundStructureLayer> layers;
        internal CompoundStructure(List<CompoundStructureLayer> layers) { this.layers = layers; }
        public IList<CompoundStructureLayer> GetLayers() => layers.Select(l => new CompoundStructureLayer(l.Width, l.Function, l.MaterialId)).ToList();
        public void SetLayerWidth(int index, double width) { layers[index].Width = width; }
        public double GetWidth() => layers.Sum(l => l.Width);
        public int GetFirstCoreLayerIndex() => Math.Max(0, layers.FindIndex(l => l.Function == MaterialFunctionAssignment.Structure));
        public double GetLayerWidth(int index) => layers[index].Width;
        /// <summary>How far the location line lies from the middle of the layers, towards the exterior (the first layer); the core is the structure layers.</summary>
        public double GetOffsetForLocationLine(WallLocationLine line)
        {
            int first = GetFirstCoreLayerIndex(), last = Math.Max(first, layers.FindLastIndex(l => l.Function == MaterialFunctionAssignment.Structure));
            double coreOut = layers.Take(first).Sum(l => l.Width), coreIn = layers.Take(last + 1).Sum(l => l.Width), half = GetWidth() / 2;
            switch (line)
            {
                case WallLocationLine.CoreCenterline: return half - (coreOut + coreIn) / 2;
                case WallLocationLine.CoreExterior: return half - coreOut;
                case WallLocationLine.CoreInterior: return half - coreIn;
                case WallLocationLine.FinishFaceExterior: return half;
                case WallLocationLine.FinishFaceInterior: return -half;
                default: return 0;
            }
        }
    }

    public enum ShellLayerType { Exterior, Interior }

    public static class HostObjectUtils
    {
        /// <summary>The side face of a straight wall on that side (exterior: the way its orientation points).</summary>
        public static IList<Reference> GetSideFaces(HostObject hostObject, ShellLayerType shellLayerType) =>
            hostObject.get_Geometry(new Options()).OfType<Solid>().Select(s => s.Faces.get_Item(shellLayerType == ShellLayerType.Exterior ? 0 : 1).Reference).ToList();
        /// <summary>The bottom face of a box host.</summary>
        public static IList<Reference> GetBottomFaces(HostObject hostObject) => FacesFacing(hostObject, -XYZ.BasisZ);
        /// <summary>The top face of a box host.</summary>
        public static IList<Reference> GetTopFaces(HostObject hostObject) => FacesFacing(hostObject, XYZ.BasisZ);
        static IList<Reference> FacesFacing(HostObject hostObject, XYZ normal) =>
            hostObject.get_Geometry(new Options()).OfType<Solid>().SelectMany(s => s.Faces.OfType<PlanarFace>()).Where(f => f.FaceNormal.IsAlmostEqualTo(normal)).Select(f => f.Reference).ToList();
    }

    /// <summary>Whether a wall may join others at each end (the stand-in keeps the setting; it joins nothing).</summary>
    public static class WallUtils
    {
        public static bool IsWallJoinAllowedAtEnd(Wall wall, int end) => !wall.joinDisallowed[end];
        public static void AllowWallJoinAtEnd(Wall wall, int end) { wall.joinDisallowed[end] = false; }
        public static void DisallowWallJoinAtEnd(Wall wall, int end) { wall.joinDisallowed[end] = true; }
    }

    public class WallType : HostObjAttributes
    {
        WallType()
        {
            Category = Category.Of(BuiltInCategory.OST_Walls);
            AddParameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM, 200 / 304.8);
            AddParameter(BuiltInParameter.FUNCTION_PARAM, 0);
            AddParameter(BuiltInParameter.ALL_MODEL_TYPE_MARK);
            AddParameter(BuiltInParameter.SYMBOL_NAME_PARAM, () => Name, v => Name = (string)v);
        }

        public WallKind Kind { get; internal set; }
        public double Width => get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM).AsDouble();
        public WallFunction Function { get { return (WallFunction)get_Parameter(BuiltInParameter.FUNCTION_PARAM).AsInteger(); } set { get_Parameter(BuiltInParameter.FUNCTION_PARAM).Set((int)value); } }
        internal override void CopyTo(Element copy) { ((WallType)copy).Kind = Kind; }

        /// <summary>The stand-in's wall types are one structure layer as wide as the type.</summary>
        public override CompoundStructure GetCompoundStructure() => new CompoundStructure(new List<CompoundStructureLayer> { new CompoundStructureLayer(Width, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId) });
        public override void SetCompoundStructure(CompoundStructure structure) { get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM).Set(structure.GetWidth()); }

        /// <summary>A wall type of a model file (or made by a test): the basic kind with the given width.</summary>
        internal static WallType Make(Document doc, string name, double width, WallKind kind)
        {
            var t = doc.AddElement(new WallType { Kind = kind });
            t.Name = name;
            t.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM).Set(width);
            return t;
        }
    }

    public class Wall : HostObject
    {
        bool flipped;
        internal readonly bool[] joinDisallowed = new bool[2];

        Wall()
        {
            Category = Category.Of(BuiltInCategory.OST_Walls);
            AddParameter(BuiltInParameter.WALL_BASE_CONSTRAINT, () => LevelId, v => LevelId = (ElementId)v);
            AddParameter(BuiltInParameter.WALL_HEIGHT_TYPE, ElementId.InvalidElementId);
            AddParameter(BuiltInParameter.WALL_BASE_OFFSET, 0.0);
            AddParameter(BuiltInParameter.WALL_TOP_OFFSET, 0.0);
            AddParameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM, 10.0);
            AddParameter(BuiltInParameter.WALL_KEY_REF_PARAM, (int)WallLocationLine.WallCenterline);
            AddParameter(BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT, 0);
            AddParameter(BuiltInParameter.CURVE_ELEM_LENGTH, () => (Location as LocationCurve)?.Curve.Length, null);
            AddParameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM, () => Width, null);
            AddParameter(BuiltInParameter.ELEM_TYPE_PARAM, () => GetTypeId(), v => ChangeTypeId((ElementId)v));
            AddParameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
            AddParameter(BuiltInParameter.ALL_MODEL_MARK);
        }

        public WallType WallType { get { return doc?.GetElement(GetTypeId()) as WallType; } set { ChangeTypeId(value.Id); } }
        public override string Name { get { return WallType?.Name ?? base.Name; } set { base.Name = value; } }
        public double Width => WallType?.Width ?? 0;
        public bool Flipped => flipped;
        public void Flip() { Changed(() => flipped = !flipped); flipped = !flipped; }
        public bool Structural { get { return StructuralUsage; } set { get_Parameter(BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT).Set(value ? 1 : 0); } }
        public bool StructuralUsage => get_Parameter(BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT).AsInteger() != 0;
        /// <summary>The wall's own frame: origin at its start, X along it, Y its orientation.</summary>
        public Transform OrientationTransform
        {
            get
            {
                var curve = ((LocationCurve)Location).Curve;
                var x = (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
                return new Transform(Transform.Identity) { Origin = curve.GetEndPoint(0), BasisX = x, BasisY = XYZ.BasisZ.CrossProduct(x), BasisZ = XYZ.BasisZ };
            }
        }

        public XYZ Orientation
        {
            get
            {
                var c = ((LocationCurve)Location).Curve;
                var d = c is Line l ? l.Direction : c.ComputeDerivatives(0, true).BasisX.Normalize();
                var n = new XYZ(d.Y, -d.X, 0);
                return flipped ? n.Negate() : n;
            }
        }
        public CurtainGrid CurtainGrid => null;

        /// <summary>A straight wall's box: its sides, ends, bottom and top; then the head of each hosted door's or window's opening
        /// (across the wall, facing down, as wide as the insert's 宽度, at its top; the box is not cut).</summary>
        public override GeometryElement get_Geometry(Options options)
        {
            var g = base.get_Geometry(options);
            if ((Location as LocationCurve)?.Curve is Line line)
            {
                XYZ min, max, n = Orientation;
                Extent(out min, out max);
                var box = Boxes.Make(this, new XYZ(line.GetEndPoint(0).X, line.GetEndPoint(0).Y, min.Z) - n * (Width / 2), line.Direction, n, line.Length, Width, Height());
                g.items.Add(box);
                foreach (var insert in doc.All.OfType<FamilyInstance>().Where(i => i.hostId == Id && i.Location is LocationPoint && (i.Category?.BuiltInCategory == BuiltInCategory.OST_Doors || i.Category?.BuiltInCategory == BuiltInCategory.OST_Windows)))
                {
                    double width = insert.Symbol?.LookupParameter("宽度")?.AsDouble() ?? 0;
                    if (width > 0 && insert.Extent(out min, out max)) Boxes.Face(box, this, new XYZ(min.X, min.Y, max.Z) - line.Direction * (width / 2) - n * (Width / 2), line.Direction * width, n * Width, XYZ.BasisZ.Negate());
                }
            }
            return g;
        }

        internal override double Height()
        {
            var top = doc?.GetElement(get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).AsElementId()) as Level;
            var bottom = doc?.GetElement(LevelId) as Level;
            if (top != null && bottom != null) return top.Elevation + get_Parameter(BuiltInParameter.WALL_TOP_OFFSET).AsDouble() - bottom.Elevation - get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble();
            return get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble();
        }

        internal override bool Extent(out XYZ min, out XYZ max)
        {
            if (!base.Extent(out min, out max)) return false;
            var bottom = doc?.GetElement(LevelId) as Level;
            double z = (bottom?.Elevation ?? 0) + get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble();
            double w = Width / 2;
            min = new XYZ(min.X - w, min.Y - w, z);
            max = new XYZ(max.X + w, max.Y + w, z + Height());
            return true;
        }

        static WallType DefaultType(Document doc) =>
            doc.All.OfType<WallType>().FirstOrDefault(t => t.Kind == WallKind.Basic) ?? throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document has no basic wall type.");

        public static Wall Create(Document document, Curve curve, ElementId levelId, bool structural) =>
            Create(document, curve, DefaultType(document).Id, levelId, 10.0, 0, false, structural);

        public static Wall Create(Document document, Curve curve, ElementId wallTypeId, ElementId levelId, double height, double offset, bool flip, bool structural)
        {
            if (!(document.GetElement(levelId) is Level)) throw new Autodesk.Revit.Exceptions.ArgumentException("levelId is not a level.");
            if (!(document.GetElement(wallTypeId) is WallType)) throw new Autodesk.Revit.Exceptions.ArgumentException("wallTypeId is not a wall type.");
            if (!curve.IsBound) throw new Autodesk.Revit.Exceptions.ArgumentException("The curve is unbound.");
            var w = document.AddElement(new Wall());
            w.ChangeTypeId(wallTypeId);
            w.LevelId = levelId;
            w.Location = new LocationCurve(curve);
            w.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).Set(height);
            w.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).Set(offset);
            w.get_Parameter(BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT).Set(structural ? 1 : 0);
            if (flip) w.flipped = true;
            return w;
        }

        public static Wall Create(Document document, IList<Curve> profile, ElementId wallTypeId, ElementId levelId, bool structural)
        {
            var pts = profile.SelectMany(c => new[] { c.GetEndPoint(0), c.GetEndPoint(1) }).ToList();
            double zMin = pts.Min(p => p.Z), zMax = pts.Max(p => p.Z);
            var bottom = profile.Where(c => Math.Abs(c.GetEndPoint(0).Z - zMin) < 1e-6 && Math.Abs(c.GetEndPoint(1).Z - zMin) < 1e-6).FirstOrDefault() ?? profile[0];
            var level = (Level)document.GetElement(levelId);
            return Create(document, bottom, wallTypeId, levelId, zMax - zMin, zMin - level.Elevation, false, structural);
        }
    }

    public class CurtainGrid { }

    public abstract class Instance : Element
    {
        public Transform GetTransform() => Transform.Identity;
        public Transform GetTotalTransform() => Transform.Identity;
    }

    /// <summary>An imported or linked CAD drawing: its category (the drawing's, with a subcategory per layer) is its type's.</summary>
    public class ImportInstance : Instance
    {
        public bool IsLinked { get; internal set; }
        public override Category Category { get { return (Document?.GetElement(GetTypeId()) as CADLinkType)?.Category; } internal set { } }
        /// <summary>The linked drawing's file; null for an import, which keeps no file.</summary>
        public ExternalFileReference GetExternalFileReference() => IsLinked ? new ExternalFileReference((Document.GetElement(GetTypeId()) as CADLinkType).path) : null;
    }

    public class ExternalFileReference
    {
        readonly string path;
        internal ExternalFileReference(string path) { this.path = path; }
        public ModelPath GetPath() => new FilePath(path);
    }

    /// <summary>The type of an imported or linked CAD drawing; its category holds the drawing's layers as subcategories.</summary>
    public class CADLinkType : ElementType
    {
        internal string path;
        internal CADLinkType() { Category = Category.Of(BuiltInCategory.OST_ImportObjectStyles); }
        /// <summary>Drawing units per internal unit of the link (1: the drawing is not scaled).</summary>
        public double ScaleMultiplier => 1;
    }

    public enum UnitType { UT_Undefined = -2, UT_Custom = -1, UT_Length = 0, UT_Area, UT_Volume, UT_Angle, UT_Number, UT_Slope }

    public class FormatOptions
    {
        public FormatOptions(DisplayUnitType units) { DisplayUnits = units; }
        public DisplayUnitType DisplayUnits { get; set; }
        public double Accuracy { get; set; } = 1;
        public bool UseDefault { get; set; }
    }

    public partial class Units
    {
        public FormatOptions GetFormatOptions(UnitType unitType)
        {
            switch (unitType)
            {
                case UnitType.UT_Length: return new FormatOptions(DisplayUnitType.DUT_MILLIMETERS);
                case UnitType.UT_Area: return new FormatOptions(DisplayUnitType.DUT_SQUARE_METERS);
                case UnitType.UT_Volume: return new FormatOptions(DisplayUnitType.DUT_CUBIC_METERS);
                case UnitType.UT_Angle: return new FormatOptions(DisplayUnitType.DUT_DECIMAL_DEGREES);
                default: return new FormatOptions(DisplayUnitType.DUT_GENERAL);
            }
        }
    }

    public enum ViewPlanType { FloorPlan = 1, CeilingPlan = 2 }

    public class LinkElementId
    {
        public LinkElementId(ElementId hostElementId) { HostElementId = hostElementId; }
        public LinkElementId(ElementId linkInstanceId, ElementId linkedElementId) { LinkInstanceId = linkInstanceId; LinkedElementId = linkedElementId; HostElementId = ElementId.InvalidElementId; }
        public ElementId HostElementId { get; }
        public ElementId LinkInstanceId { get; } = ElementId.InvalidElementId;
        public ElementId LinkedElementId { get; } = ElementId.InvalidElementId;
    }
}
