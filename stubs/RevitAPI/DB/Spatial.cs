// Stand-in for Revit's API (not Revit): rooms, spaces and the MEP curve classes (pipes, ducts, cable trays).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class SpatialElement : Element
    {
        internal SpatialElement()
        {
            AddParameter(BuiltInParameter.ROOM_NAME, () => Name, v => Name = (string)v);
            AddParameter(BuiltInParameter.ROOM_NUMBER, "1");
            AddParameter(BuiltInParameter.ROOM_UPPER_OFFSET, 10.0);
            AddParameter(BuiltInParameter.ROOM_LOWER_OFFSET, 0.0);
            AddParameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
        }

        public string Number { get { return get_Parameter(BuiltInParameter.ROOM_NUMBER).AsString(); } set { get_Parameter(BuiltInParameter.ROOM_NUMBER).Set(value); } }
        public Level Level => doc?.GetElement(LevelId) as Level;
        public virtual double Area { get { var b = Box(); return b == null ? 0 : (b[1].X - b[0].X) * (b[1].Y - b[0].Y); } }
        public double Perimeter => 0;
        public double UnboundedHeight => get_Parameter(BuiltInParameter.ROOM_UPPER_OFFSET).AsDouble();

        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options)
        {
            var b = Box();
            var result = new List<IList<BoundarySegment>>();
            if (b == null) return result;
            double z = Level?.Elevation ?? 0;
            var c = new[] { new XYZ(b[0].X, b[0].Y, z), new XYZ(b[1].X, b[0].Y, z), new XYZ(b[1].X, b[1].Y, z), new XYZ(b[0].X, b[1].Y, z) };
            result.Add(Enumerable.Range(0, 4).Select(i => new BoundarySegment(Line.CreateBound(c[i], c[(i + 1) % 4]), walls[i], doc)).ToList<BoundarySegment>());
            return result;
        }

        public bool IsPointInRoom(XYZ point)
        {
            var b = Box();
            double z = Level?.Elevation ?? 0;
            return b != null && point.X >= b[0].X && point.X <= b[1].X && point.Y >= b[0].Y && point.Y <= b[1].Y && point.Z >= z - 1e-9 && point.Z <= z + UnboundedHeight;
        }

        /// <summary>The room's shell: a box from its boundary up its height.</summary>
        public GeometryElement ClosedShell
        {
            get
            {
                var g = new GeometryElement();
                var b = Box();
                double z = Level?.Elevation ?? 0;
                if (b != null) g.items.Add(new Solid { extent = new Outline(new XYZ(b[0].X, b[0].Y, z), new XYZ(b[1].X, b[1].Y, z + UnboundedHeight)) });
                return g;
            }
        }

        readonly ElementId[] walls = new ElementId[4];

        /// <summary>
        /// The stand-in's room boundary: the nearest walls of the room's level on each side of its point (left, below, right,
        /// above), straight and along the axes, that span it; null when a side has none.
        /// </summary>
        internal XYZ[] Box()
        {
            var p = (Location as LocationPoint)?.Point;
            if (p == null || doc == null) return null;
            var lines = doc.All.OfType<Wall>().Where(w => w.LevelId == LevelId).Select(w => new { w.Id, c = (w.Location as LocationCurve)?.Curve as Line }).Where(x => x.c != null).ToList();
            Func<bool, int, KeyValuePair<ElementId, double>?> side = (vertical, sign) =>
            {
                var hits = lines.Where(x => vertical ? Math.Abs(x.c.Direction.X) < 1e-9 : Math.Abs(x.c.Direction.Y) < 1e-9)
                    .Select(x => new { x.Id, a = x.c.GetEndPoint(0), b = x.c.GetEndPoint(1) })
                    .Where(x => vertical ? Math.Min(x.a.Y, x.b.Y) <= p.Y && p.Y <= Math.Max(x.a.Y, x.b.Y) && sign * (x.a.X - p.X) > 0
                                         : Math.Min(x.a.X, x.b.X) <= p.X && p.X <= Math.Max(x.a.X, x.b.X) && sign * (x.a.Y - p.Y) > 0)
                    .OrderBy(x => Math.Abs(vertical ? x.a.X - p.X : x.a.Y - p.Y)).FirstOrDefault();
                return hits == null ? (KeyValuePair<ElementId, double>?)null : new KeyValuePair<ElementId, double>(hits.Id, vertical ? hits.a.X : hits.a.Y);
            };
            var left = side(true, -1); var right = side(true, 1); var below = side(false, -1); var above = side(false, 1);
            if (left == null || right == null || below == null || above == null) return null;
            walls[0] = below.Value.Key; walls[1] = right.Value.Key; walls[2] = above.Value.Key; walls[3] = left.Value.Key;
            return new[] { new XYZ(left.Value.Value, below.Value.Value, 0), new XYZ(right.Value.Value, above.Value.Value, 0) };
        }
    }

    public class Area : SpatialElement
    {
        internal Area() { Category = Category.Of(BuiltInCategory.OST_Areas); }
    }

    /// <summary>The element filter that passes areas.</summary>
    public class AreaFilter : ElementSlowFilter
    {
        public AreaFilter() : base(false) { }
        internal override bool Test(Element e) => e is Area;
    }

    public class Opening : Element
    {
        internal ElementId hostId = ElementId.InvalidElementId;
        internal Opening() { Category = Category.Of(BuiltInCategory.OST_SWallRectOpening); }
        public Element Host => doc?.GetElement(hostId);
        /// <summary>The two corners of a rectangular opening.</summary>
        public IList<XYZ> BoundaryRect { get; internal set; } = new List<XYZ>();
        /// <summary>The stand-in's openings are rectangles.</summary>
        public bool IsRectBoundary => true;
        public CurveArray BoundaryCurves => new CurveArray();
        internal override bool DependsOn(ElementId id) => hostId == id || base.DependsOn(id);

        internal static Opening Make(Document document, Wall wall, XYZ start, XYZ end)
        {
            var opening = document.AddElement(new Opening { hostId = wall.Id, BoundaryRect = new List<XYZ> { start, end } });
            opening.LevelId = wall.LevelId;
            return opening;
        }
    }

    public class SpatialElementBoundaryOptions
    {
        public SpatialElementBoundaryLocation SpatialElementBoundaryLocation { get; set; }
        public bool StoreFreeBoundaryFaces { get; set; }
    }

    public enum SpatialElementBoundaryLocation { Finish, Center, CoreBoundary, CoreCenter }

    public class BoundarySegment
    {
        internal BoundarySegment(Curve curve, ElementId elementId, Document document) { this.curve = curve; ElementId = elementId; doc = document; }
        readonly Document doc;
        /// <summary>The old API's names for the bounding element and the curve.</summary>
        public Element Element => doc.GetElement(ElementId);
        public Curve Curve => curve;
        readonly Curve curve;
        public Curve GetCurve() => curve;
        public ElementId ElementId { get; }
        public ElementId LinkElementId => ElementId.InvalidElementId;
    }

    public class MEPCurveType : ElementType
    {
        /// <summary>The segment that its routing preferences name (one rule, for all sizes).</summary>
        internal ElementId segmentId = ElementId.InvalidElementId;
        public RoutingPreferenceManager RoutingPreferenceManager => new RoutingPreferenceManager(this);
    }

    public enum RoutingPreferenceRuleGroupType { Segments }

    /// <summary>A curve type's routing preferences: the stand-in keeps a segment rule, no fitting rules.</summary>
    public class RoutingPreferenceManager
    {
        readonly MEPCurveType owner;
        internal RoutingPreferenceManager(MEPCurveType owner) { this.owner = owner; }
        public int GetNumberOfRules(RoutingPreferenceRuleGroupType groupType) => groupType == RoutingPreferenceRuleGroupType.Segments && owner.segmentId != ElementId.InvalidElementId ? 1 : 0;
        public RoutingPreferenceRule GetRule(RoutingPreferenceRuleGroupType groupType, int index) => new RoutingPreferenceRule { MEPPartId = owner.segmentId };
    }

    public class RoutingPreferenceRule
    {
        internal RoutingPreferenceRule() { }
        public ElementId MEPPartId { get; internal set; }
        public RoutingCriterionBase GetCriterion(int index) => new PrimarySizeCriterion();
    }

    public abstract class RoutingCriterionBase { }

    /// <summary>The sizes a rule holds for: all sizes.</summary>
    public class PrimarySizeCriterion : RoutingCriterionBase
    {
        public double MinimumSize => 0;
        public double MaximumSize => double.MaxValue;
    }

    public class Segment : ElementType { }

    public abstract class MEPCurve : Element
    {
        internal MEPCurve()
        {
            AddParameter(BuiltInParameter.RBS_OFFSET_PARAM, 0.0);
            AddParameter(BuiltInParameter.RBS_START_LEVEL_PARAM, () => LevelId, v => LevelId = (ElementId)v);
            AddParameter(BuiltInParameter.CURVE_ELEM_LENGTH, () => (Location as LocationCurve)?.Curve.Length, null);
            AddParameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
        }

        List<Connector> ends;
        /// <summary>Its two connectors, at the ends of its line.</summary>
        public ConnectorManager ConnectorManager => new ConnectorManager(ends ?? (ends = Enumerable.Range(0, 2).Select(i => new Connector(this, () => ((LocationCurve)Location).Curve.GetEndPoint(i))).ToList()));
        public double Diameter => get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM)?.AsDouble() ?? 0;
        public double Width => get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM)?.AsDouble() ?? 0;
        public double Height => get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM)?.AsDouble() ?? 0;
        public Level ReferenceLevel => doc?.GetElement(LevelId) as Level;

        internal static T Make<T>(Document document, T curve, ElementId typeId, ElementId levelId, XYZ start, XYZ end) where T : MEPCurve
        {
            document.AddElement(curve);
            curve.ChangeTypeId(typeId);
            curve.LevelId = levelId;
            curve.Location = new LocationCurve(Line.CreateBound(start, end));
            return curve;
        }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class RoomTagType : FamilySymbol { }

    public class Room : SpatialElement
    {
        internal Room() { Category = Category.Of(BuiltInCategory.OST_Rooms); }

        /// <summary>Its shell as a box solid with faces.</summary>
        public override GeometryElement get_Geometry(Options options)
        {
            var g = base.get_Geometry(options);
            XYZ min, max;
            if (Box() != null && Extent(out min, out max)) g.items.Add(Boxes.Make(this, min, XYZ.BasisX, XYZ.BasisY, max.X - min.X, max.Y - min.Y, max.Z - min.Z));
            return g;
        }

        /// <summary>From its boundary at its level up its height; its point where it has no boundary.</summary>
        internal override bool Extent(out XYZ min, out XYZ max)
        {
            var b = Box();
            if (b == null) return base.Extent(out min, out max);
            double z = Level?.Elevation ?? 0;
            min = new XYZ(b[0].X, b[0].Y, z);
            max = new XYZ(b[1].X, b[1].Y, z + UnboundedHeight);
            return true;
        }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class RoomTag : Element
    {
        internal RoomTag() { Category = Category.Of(BuiltInCategory.OST_RoomTags); }
        internal ElementId roomId = ElementId.InvalidElementId;
        public Room Room => doc?.GetElement(roomId) as Room;
        public XYZ TagHeadPosition { get { return ((LocationPoint)Location).Point; } set { ((LocationPoint)Location).Point = value; } }
        public bool HasLeader { get; set; }
        internal override bool DependsOn(ElementId id) => roomId == id || OwnerViewId == id || base.DependsOn(id);
    }

    /// <summary>The element filter that passes rooms.</summary>
    public class RoomFilter : ElementSlowFilter
    {
        public RoomFilter() : base(false) { }
        internal override bool Test(Element e) => e is Room;
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    /// <summary>The element filter that passes spaces.</summary>
    public class SpaceFilter : ElementSlowFilter
    {
        public SpaceFilter() : base(false) { }
        internal override bool Test(Element e) => e is Space;
    }

    public class Space : SpatialElement
    {
        internal Space() { Category = Category.Of(BuiltInCategory.OST_MEPSpaces); }
    }

    public class Duct : MEPCurve
    {
        Duct()
        {
            Category = Category.Of(BuiltInCategory.OST_DuctCurves);
            AddParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM, 1.0);
            AddParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, 1.0);
            AddParameter(BuiltInParameter.RBS_PIPE_CALCULATED_SIZE, () => ModelFile.Mm(Width) + "x" + ModelFile.Mm(Height), null);
        }

        public static Duct Create(Document document, ElementId systemTypeId, ElementId ductTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint) => Make(document, new Duct(), ductTypeId, levelId, startPoint, endPoint);
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class Pipe : MEPCurve
    {
        Pipe()
        {
            Category = Category.Of(BuiltInCategory.OST_PipeCurves);
            AddParameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, 0.328);
            AddParameter(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER, () => Diameter, null);   // no wall thickness: the stand-in has no segment sizes
            AddParameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM, ElementId.InvalidElementId);
        }

        public new double Diameter => get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).AsDouble();

        /// <summary>A box about its line, as wide and high as its diameter (a vertical pipe has none here).</summary>
        public override GeometryElement get_Geometry(Options options)
        {
            var g = base.get_Geometry(options);
            var line = (Location as LocationCurve)?.Curve as Line;
            var side = line == null ? null : XYZ.BasisZ.CrossProduct(line.Direction);
            if (side != null && !side.IsZeroLength()) g.items.Add(Boxes.Make(this, line.GetEndPoint(0) - side.Normalize() * (Diameter / 2) - XYZ.BasisZ * (Diameter / 2), line.Direction, side.Normalize(), line.Length, Diameter, Diameter));
            return g;
        }

        public static Pipe Create(Document document, ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            var p = Make(document, new Pipe(), pipeTypeId, levelId, startPoint, endPoint);
            p.get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM).Set(systemTypeId);
            return p;
        }
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class PipeType : MEPCurveType { PipeType() { Category = Category.Of(BuiltInCategory.OST_PipeCurves); } }
    public class PipingSystemType : MEPSystemType { PipingSystemType() { } }
    public class PipeSegment : Segment { PipeSegment() { } }
}

namespace Autodesk.Revit.DB.Electrical
{
    public class CableTrayType : MEPCurveType { }

    public class CableTray : MEPCurve
    {
        CableTray()
        {
            Category = Category.Of(BuiltInCategory.OST_CableTray);
            AddParameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM, 1.0);
        }

        public static CableTray Create(Document document, ElementId cableTrayType, XYZ startPoint, XYZ endPoint, ElementId levelId) => Make(document, new CableTray(), cableTrayType, levelId, startPoint, endPoint);
    }
}

namespace Autodesk.Revit.DB.Structure.StructuralSections
{
    public enum StructuralSectionShape { NotDefined, IWideFlange, RectangleParameterized, RoundBar, RectangularBar, PipeStandard }
}
namespace Autodesk.Revit.DB
{
    /// <summary>A connector of a duct, pipe, tray or conduit (at an end of its line) or of a fitting; it knows what it is connected to.</summary>
    public class Connector
    {
        readonly Func<XYZ> origin;
        internal readonly List<Connector> refs = new List<Connector>();
        internal Connector(Element owner, Func<XYZ> origin) { Owner = owner; this.origin = origin; }
        public Element Owner { get; }
        public XYZ Origin => origin();
        /// <summary>Half the diameter of the pipe it is on.</summary>
        public double Radius => Owner is Autodesk.Revit.DB.Plumbing.Pipe pipe ? pipe.Diameter / 2 : 0;
        public void ConnectTo(Connector other) { if (!refs.Contains(other)) { refs.Add(other); other.refs.Add(this); } }
    }

    public class ConnectorSet : StandInCollection<Connector> { internal ConnectorSet(IEnumerable<Connector> items) : base(items) { } }

    public class ConnectorManager
    {
        readonly List<Connector> connectors;
        internal ConnectorManager(List<Connector> connectors) { this.connectors = connectors; }
        public ConnectorSet Connectors => new ConnectorSet(connectors);
    }

    /// <summary>The MEP side of a family instance: a fitting's connectors.</summary>
    public class MEPModel
    {
        internal MEPModel(ConnectorManager manager) { ConnectorManager = manager; }
        public ConnectorManager ConnectorManager { get; }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public static class MechanicalUtils
    {
        /// <summary>Connects the air terminal to the duct: its connector to the duct's end nearest it.</summary>
        public static bool ConnectAirTerminalOnDuct(Document document, ElementId airTerminalId, ElementId ductId)
        {
            var terminal = document.GetElement(airTerminalId) as FamilyInstance;
            var duct = document.GetElement(ductId) as MEPCurve;
            if (terminal?.Location is LocationPoint lp && duct != null)
            {
                var end = duct.ConnectorManager.Connectors.OrderBy(c => c.Origin.DistanceTo(lp.Point)).First();
                terminal.MEPModel.ConnectorManager.Connectors.First().ConnectTo(end);
                return true;
            }
            return false;
        }
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public class Conduit : MEPCurve
    {
        Conduit() { Category = Category.Of(BuiltInCategory.OST_Conduit); }
    }

    public class Wire : MEPCurve { Wire() { Category = Category.Of(BuiltInCategory.OST_Wire); } }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class FlexPipe : MEPCurve { FlexPipe() { Category = Category.Of(BuiltInCategory.OST_FlexPipeCurves); } }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class FlexDuct : MEPCurve { FlexDuct() { Category = Category.Of(BuiltInCategory.OST_FlexDuctCurves); } }
}
