// Stand-in for Revit's API (not Revit): geometry objects of elements. Solid geometry is Revit's engine: the stand-in gives straight walls, sized family instances and pipes box solids (faces, edges), and solids made from profiles keep the box they sweep.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Solid : GeometryObject
    {
        public FaceArray Faces { get; } = new FaceArray();
        public EdgeArray Edges { get; } = new EdgeArray();
        public double Volume => extent == null ? 0 : (extent.MaximumPoint.X - extent.MinimumPoint.X) * (extent.MaximumPoint.Y - extent.MinimumPoint.Y) * (extent.MaximumPoint.Z - extent.MinimumPoint.Z);
        public double SurfaceArea => Faces.Sum(f => f.Area);
        public XYZ ComputeCentroid() => extent == null ? XYZ.Zero : (extent.MinimumPoint + extent.MaximumPoint) / 2;
        /// <summary>The box a solid made from a profile sweeps; elements' solids have none.</summary>
        internal Outline extent;
        public BoundingBoxXYZ GetBoundingBox() => extent == null ? new BoundingBoxXYZ() : new BoundingBoxXYZ { Min = extent.MinimumPoint, Max = extent.MaximumPoint };
        public SolidCurveIntersection IntersectWithCurve(Curve curve, SolidCurveIntersectionOptions options) => new SolidCurveIntersection();
    }

    /// <summary>Solids from profiles: the stand-in keeps only the box that the profile sweeps.</summary>
    public static class GeometryCreationUtilities
    {
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
        {
            var pts = profileLoops.SelectMany(l => l).SelectMany(c => new[] { c.GetEndPoint(0), c.GetEndPoint(1) }).ToList();
            var box = new Outline(pts[0], pts[0]);
            foreach (var p in pts) { box.AddPoint(p); box.AddPoint(p + extrusionDir.Normalize() * extrusionDist); }
            return new Solid { extent = box };
        }
    }

    public static class SolidUtils
    {
        /// <summary>The box of the solid, its corners moved by the transform.</summary>
        public static Solid CreateTransformed(Solid solid, Transform transform)
        {
            if (solid.extent == null) return new Solid();
            XYZ a = solid.extent.MinimumPoint, b = solid.extent.MaximumPoint;
            var box = new Outline(transform.OfPoint(a), transform.OfPoint(a));
            foreach (double x in new[] { a.X, b.X }) foreach (double y in new[] { a.Y, b.Y }) foreach (double z in new[] { a.Z, b.Z }) box.AddPoint(transform.OfPoint(new XYZ(x, y, z)));
            return new Solid { extent = box };
        }
    }

    /// <summary>Passes the elements whose extent meets the box of a solid made from a profile (not levels and grids: they have no solid).</summary>
    public class ElementIntersectsSolidFilter : ElementSlowFilter
    {
        readonly Solid solid;
        public ElementIntersectsSolidFilter(Solid solid) : this(solid, false) { }
        public ElementIntersectsSolidFilter(Solid solid, bool inverted) : base(inverted) { this.solid = solid; }
        internal override bool Test(Element e) { XYZ a, b; return solid.extent != null && !(e is DatumPlane) && e.Extent(out a, out b) && solid.extent.Intersects(new Outline(a, b), 0); }
    }

    /// <summary>Passes the elements whose extent meets the given element's extent.</summary>
    public class ElementIntersectsElementFilter : ElementSlowFilter
    {
        readonly Element element;
        public ElementIntersectsElementFilter(Element element, bool inverted) : base(inverted) { this.element = element; }
        internal override bool Test(Element e) { XYZ a, b, c, d; return e != element && element.Extent(out a, out b) && e.Extent(out c, out d) && new Outline(a, b).Intersects(new Outline(c, d), 0); }
    }

    public enum BooleanOperationsType { Union, Difference, Intersect }

    public static class BooleanOperationsUtils
    {
        /// <summary>The union of a box with one inside it is the outer box; else the union's box holds both (without faces). The other operations are left to Revit's engine (the first solid comes back).</summary>
        public static Solid ExecuteBooleanOperation(Solid solid0, Solid solid1, BooleanOperationsType type)
        {
            if (type != BooleanOperationsType.Union || solid0.extent == null) return type == BooleanOperationsType.Union ? solid1 : solid0;
            if (solid1.extent == null || solid0.extent.Contains(solid1.extent.MinimumPoint, 1e-9) && solid0.extent.Contains(solid1.extent.MaximumPoint, 1e-9)) return solid0;
            if (solid1.extent.Contains(solid0.extent.MinimumPoint, 1e-9) && solid1.extent.Contains(solid0.extent.MaximumPoint, 1e-9)) return solid1;
            var e = new Outline(solid0.extent.MinimumPoint, solid0.extent.MaximumPoint);
            e.AddPoint(solid1.extent.MinimumPoint);
            e.AddPoint(solid1.extent.MaximumPoint);
            return new Solid { extent = e };
        }
    }

    public class ReferenceWithContext
    {
        readonly Reference reference;
        internal ReferenceWithContext(Reference reference, double proximity) { this.reference = reference; Proximity = proximity; }
        public double Proximity { get; }
        public Reference GetReference() => reference;
    }

    /// <summary>Casts a ray against the faces of the box solids in the view's document, nearest first.</summary>
    public enum FindReferenceTarget { Element, Mesh, Edge, Curve, Face, All }

    public class ReferenceIntersector
    {
        readonly View3D view;
        public ReferenceIntersector(View3D view) { if (view == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException("view3d"); this.view = view; }
        ICollection<ElementId> targets;
        ElementFilter filter;
        public bool FindReferencesInRevitLinks { get; set; }
        public FindReferenceTarget TargetType { get; set; } = FindReferenceTarget.Face;
        public void SetTargetElementIds(ICollection<ElementId> ids) { targets = ids.ToList(); }
        public void SetFilter(ElementFilter filter) { this.filter = filter; }

        public IList<ReferenceWithContext> Find(XYZ origin, XYZ direction)
        {
            var d = direction.Normalize();
            var hits = new List<ReferenceWithContext>();
            foreach (var face in view.Document.All.Where(e => (targets == null || targets.Contains(e.Id)) && (filter == null || filter.PassesFilter(e))).SelectMany(e => e.get_Geometry(new Options()).OfType<Solid>()).SelectMany(s => s.Faces).OfType<PlanarFace>())
            {
                double along = d.DotProduct(face.FaceNormal);
                if (Math.Abs(along) < 1e-12) continue;
                double t = (face.Origin - origin).DotProduct(face.FaceNormal) / along;
                var p = origin + d * t - face.Origin;
                double u = p.DotProduct(face.XVector), v = p.DotProduct(face.YVector);
                var loop = face.EdgeLoops.get_Item(0);
                if (t >= 0 && u >= -1e-9 && v >= -1e-9 && u <= loop.get_Item(0).ApproximateLength + 1e-9 && v <= loop.get_Item(1).ApproximateLength + 1e-9)
                    hits.Add(new ReferenceWithContext(face.Reference, t));
            }
            return hits.OrderBy(h => h.Proximity).ToList();
        }

        public ReferenceWithContext FindNearest(XYZ origin, XYZ direction) => Find(origin, direction).FirstOrDefault();
    }

    /// <summary>Joining geometry changes how Revit draws and cuts elements; the stand-in keeps which pairs are joined, and its box solids stay as they are.</summary>
    public static class JoinGeometryUtils
    {
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Document, HashSet<Tuple<long, long>>> joins = new System.Runtime.CompilerServices.ConditionalWeakTable<Document, HashSet<Tuple<long, long>>>();
        static Tuple<long, long> Pair(Element a, Element b) => Tuple.Create(Math.Min(a.Id.Value, b.Id.Value), Math.Max(a.Id.Value, b.Id.Value));

        public static void JoinGeometry(Document document, Element firstElement, Element secondElement)
        {
            var set = joins.GetOrCreateValue(document);
            var pair = Pair(firstElement, secondElement);
            if (!set.Contains(pair)) { document.Changed(() => set.Remove(pair)); set.Add(pair); SetCutter(document, pair, firstElement.Id.Value); }
        }

        /// <summary>Which element of each joined pair cuts the other: the first one joined, until the order is switched.</summary>
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Document, Dictionary<Tuple<long, long>, long>> cutters = new System.Runtime.CompilerServices.ConditionalWeakTable<Document, Dictionary<Tuple<long, long>, long>>();
        static void SetCutter(Document document, Tuple<long, long> pair, long id)
        {
            var map = cutters.GetOrCreateValue(document);
            long old;
            bool had = map.TryGetValue(pair, out old);
            document.Changed(() => { if (had) map[pair] = old; else map.Remove(pair); });
            map[pair] = id;
        }

        public static bool IsCuttingElementInJoin(Document document, Element firstElement, Element secondElement)
        {
            long id;
            return AreElementsJoined(document, firstElement, secondElement) && cutters.GetOrCreateValue(document).TryGetValue(Pair(firstElement, secondElement), out id) && id == firstElement.Id.Value;
        }

        public static void SwitchJoinOrder(Document document, Element firstElement, Element secondElement)
        {
            var pair = Pair(firstElement, secondElement);
            if (!AreElementsJoined(document, firstElement, secondElement)) throw new Autodesk.Revit.Exceptions.ArgumentException("The elements are not joined.");
            SetCutter(document, pair, IsCuttingElementInJoin(document, firstElement, secondElement) ? secondElement.Id.Value : firstElement.Id.Value);
        }

        public static void UnjoinGeometry(Document document, Element firstElement, Element secondElement)
        {
            var set = joins.GetOrCreateValue(document);
            var pair = Pair(firstElement, secondElement);
            if (set.Contains(pair)) { document.Changed(() => set.Add(pair)); set.Remove(pair); }
        }

        public static bool AreElementsJoined(Document document, Element firstElement, Element secondElement) => joins.GetOrCreateValue(document).Contains(Pair(firstElement, secondElement));
    }

    public class SolidCurveIntersection : StandInCollection<Curve>
    {
        internal SolidCurveIntersection() { }
        public int SegmentCount => Size;
        public Curve GetCurveSegment(int index) => items[index];
    }

    public class SolidCurveIntersectionOptions { }

    /// <summary>The box solids the stand-in gives walls and sized family instances: six planar faces, each with its loop of edges.</summary>
    internal static class Boxes
    {
        /// <summary>A box from a bottom corner along two plan directions and up; its outer side along +y comes first, then -y, the ends, bottom and top.</summary>
        internal static Solid Make(Element owner, XYZ origin, XYZ x, XYZ y, double lx, double ly, double lz)
        {
            XYZ X = x * lx, Y = y * ly, Z = XYZ.BasisZ * lz;
            var solid = new Solid { extent = new Outline(origin, origin) };
            foreach (var p in new[] { X, Y, Z, X + Y + Z }) solid.extent.AddPoint(origin + p);
            Face(solid, owner, origin + Y, X, Z, y);
            Face(solid, owner, origin, X, Z, y.Negate());
            Face(solid, owner, origin, Y, Z, x.Negate());
            Face(solid, owner, origin + X, Y, Z, x);
            Face(solid, owner, origin, X, Y, XYZ.BasisZ.Negate());
            Face(solid, owner, origin + Z, X, Y, XYZ.BasisZ);
            return solid;
        }

        internal static void Face(Solid solid, Element owner, XYZ o, XYZ u, XYZ v, XYZ normal)
        {
            var face = new PlanarFace { Origin = o, XVector = u.Normalize(), YVector = v.Normalize(), FaceNormal = normal, Area = u.GetLength() * v.GetLength(), owner = owner };
            var loop = new EdgeArray();
            var corners = new[] { o, o + u, o + u + v, o + v, o };
            for (int i = 0; i < 4; i++) { var edge = new Edge(Line.CreateBound(corners[i], corners[i + 1])) { owner = owner }; loop.items.Add(edge); solid.Edges.items.Add(edge); }
            face.EdgeLoops.items.Add(loop);
            solid.Faces.items.Add(face);
        }
    }

    public abstract class Face : GeometryObject
    {
        internal Element owner;
        public double Area { get; internal set; }
        /// <summary>A reference to this face of its element, at its middle.</summary>
        public Reference Reference => owner == null ? null : new Reference(owner.Id, (this as PlanarFace)?.Middle) { geometry = this };
        public EdgeArrayArray EdgeLoops { get; } = new EdgeArrayArray();
        public IList<CurveLoop> GetEdgesAsCurveLoops() => EdgeLoops.Select(l => CurveLoop.Create(l.Select(e => e.AsCurve()).ToList())).ToList();
        /// <summary>A planar face (a rectangle here) gives the foot of the point on its plane where that falls on the face; else null.</summary>
        public IntersectionResult Project(XYZ point)
        {
            var pf = this as PlanarFace;
            if (pf == null || EdgeLoops.Size == 0) return null;
            double u = (point - pf.Origin).DotProduct(pf.XVector), v = (point - pf.Origin).DotProduct(pf.YVector);
            if (!OnRectangle(u, v)) return null;
            var q = pf.Origin + pf.XVector * u + pf.YVector * v;
            return new IntersectionResult { XYZPoint = q, UVPoint = new UV(u, v), Distance = q.DistanceTo(point) };
        }
        public XYZ Evaluate(UV uv) => XYZ.Zero;
        public XYZ ComputeNormal(UV uv) => XYZ.BasisZ;
        public bool IsInside(UV uv) => false;
        public Mesh Triangulate() => new Mesh();
        public SetComparisonResult Intersect(Curve curve) { IntersectionResultArray r; return Intersect(curve, out r); }
        /// <summary>A line (bound or unbound) meets a box's face where it crosses the face's plane inside its rectangle (other faces and curves meet nothing here).</summary>
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
        {
            results = null;
            var face = this as PlanarFace;
            if (face == null || !(curve is Line) || EdgeLoops.Size == 0) return SetComparisonResult.Disjoint;
            XYZ a = curve.At(curve.GetEndParameter(0)) - face.Origin, b = curve.At(curve.GetEndParameter(1)) - face.Origin;
            double da = a.DotProduct(face.FaceNormal), db = b.DotProduct(face.FaceNormal);
            if ((curve.IsBound && da * db > 0) || da == db) return SetComparisonResult.Disjoint;
            var p = a + (b - a) * (da / (da - db));
            double u = p.DotProduct(face.XVector), v = p.DotProduct(face.YVector);
            if (!OnRectangle(u, v)) return SetComparisonResult.Disjoint;
            results = new IntersectionResultArray();
            results.items.Add(new IntersectionResult { XYZPoint = face.Origin + p, UVPoint = new UV(u, v), Parameter = curve.RawOf(face.Origin + p) });
            return SetComparisonResult.Overlap;
        }
        public BoundingBoxUV GetBoundingBox() => new BoundingBoxUV(0, 0, 0, 0);

        /// <summary>Whether (u, v) from the origin along the face's X and Y lies on its rectangle (its first two edges' lengths).</summary>
        bool OnRectangle(double u, double v)
        {
            var loop = EdgeLoops.get_Item(0);
            return u >= -1e-9 && v >= -1e-9 && u <= loop.get_Item(0).ApproximateLength + 1e-9 && v <= loop.get_Item(1).ApproximateLength + 1e-9;
        }
    }

    public class PlanarFace : Face
    {
        internal XYZ Middle => EdgeLoops.Size == 0 ? Origin : EdgeLoops.get_Item(0).Select(e => e.AsCurve().GetEndPoint(0)).Aggregate((a, b) => a + b) / 4;
        public XYZ FaceNormal { get; internal set; } = XYZ.BasisZ;
        public XYZ Normal => FaceNormal;
        public XYZ Origin { get; internal set; } = XYZ.Zero;
        public XYZ XVector { get; internal set; } = XYZ.BasisX;
        public XYZ YVector { get; internal set; } = XYZ.BasisY;
    }

    public class CylindricalFace : Face { public XYZ Origin { get; internal set; } = XYZ.Zero; public XYZ Axis { get; internal set; } = XYZ.BasisZ; }

    public class Edge : GeometryObject
    {
        readonly Curve curve;
        internal Element owner;
        internal Edge(Curve curve) { this.curve = curve; }
        public Curve AsCurve() => curve;
        public Curve AsCurveFollowingFace(Face face) => curve;
        public IList<XYZ> Tessellate() => curve.Tessellate();
        /// <summary>A reference to this edge of its element, at its middle.</summary>
        public Reference Reference => owner == null ? null : new Reference(owner.Id, curve.Evaluate(0.5, true)) { geometry = this };
        public Reference GetEndPointReference(int index) => null;
        public double ApproximateLength => curve.Length;
        public XYZ Evaluate(double param) => curve.Evaluate(param, true);
    }

    public class FaceArray : StandInCollection<Face> { internal FaceArray() { } public Face get_Item(int index) => items[index]; }
    public class EdgeArray : StandInCollection<Edge>
    {
        internal EdgeArray() { }
        public Edge get_Item(int index) => items[index];
        [System.Runtime.CompilerServices.IndexerName("At")] public Edge this[int index] => items[index];
    }
    public class EdgeArrayArray : StandInCollection<EdgeArray>
    {
        internal EdgeArrayArray() { }
        public EdgeArray get_Item(int index) => items[index];
        [System.Runtime.CompilerServices.IndexerName("At")] public EdgeArray this[int index] => items[index];
    }

    public class Mesh : GeometryObject
    {
        public IList<XYZ> Vertices { get; } = new List<XYZ>();
        public int NumTriangles => 0;
        public MeshTriangle get_Triangle(int index) => throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException("index");
    }

    public class MeshTriangle { public XYZ get_Vertex(int index) => XYZ.Zero; }

    public class PolyLine : GeometryObject
    {
        readonly IList<XYZ> points;
        PolyLine(IList<XYZ> points) { this.points = points; }
        public static PolyLine Create(IList<XYZ> coordinates) => new PolyLine(coordinates.ToList());
        public IList<XYZ> GetCoordinates() => points.ToList();
        public int NumberOfCoordinates => points.Count;
        public XYZ GetCoordinate(int index) => points[index];
        /// <summary>The point at a parameter from 0 (first point) to 1 (last), even between the points.</summary>
        public XYZ Evaluate(double parameter)
        {
            double at = parameter * (points.Count - 1);
            int i = Math.Min((int)Math.Floor(at), points.Count - 2);
            return points.Count == 1 ? points[0] : points[i] + (points[i + 1] - points[i]) * (at - i);
        }
    }

    public class Point : GeometryObject
    {
        Point(XYZ coord) { Coord = coord; }
        public XYZ Coord { get; }
        public static Point Create(XYZ coord) => new Point(coord);
    }

    public class GeometryInstance : GeometryObject
    {
        public Transform Transform { get; internal set; } = Transform.Identity;
        public GeometryElement GetInstanceGeometry() => new GeometryElement();
        public GeometryElement GetInstanceGeometry(Transform transform) => new GeometryElement();
        public GeometryElement GetSymbolGeometry() => new GeometryElement();
        public GeometryElement GetSymbolGeometry(Transform transform) => new GeometryElement();
        public GeometryElement SymbolGeometry => new GeometryElement();
        public Element Symbol => null;
    }
}
