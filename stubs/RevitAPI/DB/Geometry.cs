// Stand-in for Revit's API (not Revit): geometry value types that compute for real (points, vectors, transforms, lines, arcs, boxes, units).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public static readonly XYZ Zero = new XYZ(0, 0, 0);
        public static readonly XYZ BasisX = new XYZ(1, 0, 0);
        public static readonly XYZ BasisY = new XYZ(0, 1, 0);
        public static readonly XYZ BasisZ = new XYZ(0, 0, 1);

        public XYZ() { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public double this[int index] => index == 0 ? X : index == 1 ? Y : Z;
        public bool IsValidObject => true;

        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public XYZ Normalize() { double l = GetLength(); return l < 1e-12 ? Zero : new XYZ(X / l, Y / l, Z / l); }
        public XYZ Add(XYZ o) => new XYZ(X + o.X, Y + o.Y, Z + o.Z);
        public XYZ Subtract(XYZ o) => new XYZ(X - o.X, Y - o.Y, Z - o.Z);
        public XYZ Multiply(double v) => new XYZ(X * v, Y * v, Z * v);
        public XYZ Divide(double v) => new XYZ(X / v, Y / v, Z / v);
        public XYZ Negate() => new XYZ(-X, -Y, -Z);
        public double DotProduct(XYZ o) => X * o.X + Y * o.Y + Z * o.Z;
        public XYZ CrossProduct(XYZ o) => new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);
        public double TripleProduct(XYZ b, XYZ c) => DotProduct(b.CrossProduct(c));
        public double DistanceTo(XYZ o) => Subtract(o).GetLength();
        public bool IsZeroLength() => GetLength() < 1e-9;
        public bool IsUnitLength() => Math.Abs(GetLength() - 1) < 1e-9;
        public bool IsAlmostEqualTo(XYZ o) => IsAlmostEqualTo(o, 1e-9);
        public bool IsAlmostEqualTo(XYZ o, double tolerance) => DistanceTo(o) <= tolerance;
        public double AngleTo(XYZ o)
        {
            double d = GetLength() * o.GetLength();
            if (d < 1e-12) return 0;
            return Math.Acos(Math.Max(-1, Math.Min(1, DotProduct(o) / d)));
        }
        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            var a = Subtract(normal.Multiply(DotProduct(normal)));
            var b = right.Subtract(normal.Multiply(right.DotProduct(normal)));
            double angle = Math.Atan2(normal.DotProduct(a.CrossProduct(b)), a.DotProduct(b));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        public static XYZ operator +(XYZ a, XYZ b) => a.Add(b);
        public static XYZ operator -(XYZ a, XYZ b) => a.Subtract(b);
        public static XYZ operator -(XYZ a) => a.Negate();
        public static XYZ operator *(XYZ a, double v) => a.Multiply(v);
        public static XYZ operator *(double v, XYZ a) => a.Multiply(v);
        public static XYZ operator /(XYZ a, double v) => a.Divide(v);
        public override string ToString() => $"({X:0.000000000}, {Y:0.000000000}, {Z:0.000000000})";
    }

    public class UV
    {
        public static readonly UV Zero = new UV(0, 0);
        public UV() { }
        public UV(double u, double v) { U = u; V = v; }
        public double U { get; }
        public double V { get; }
        public double GetLength() => Math.Sqrt(U * U + V * V);
        public double DistanceTo(UV o) => Math.Sqrt((U - o.U) * (U - o.U) + (V - o.V) * (V - o.V));
        public UV Add(UV o) => new UV(U + o.U, V + o.V);
        public UV Subtract(UV o) => new UV(U - o.U, V - o.V);
        public UV Multiply(double d) => new UV(U * d, V * d);
        public UV Normalize() { double l = GetLength(); return l < 1e-12 ? Zero : new UV(U / l, V / l); }
        public double DotProduct(UV o) => U * o.U + V * o.V;
        public double CrossProduct(UV o) => U * o.V - V * o.U;
        public bool IsAlmostEqualTo(UV o) => DistanceTo(o) < 1e-9;
        public static UV operator +(UV a, UV b) => a.Add(b);
        public static UV operator -(UV a, UV b) => a.Subtract(b);
        public static UV operator *(UV a, double d) => a.Multiply(d);
        public override string ToString() => $"({U:0.000000000}, {V:0.000000000})";
    }

    public class Transform
    {
        public Transform(Transform other) { Origin = other.Origin; BasisX = other.BasisX; BasisY = other.BasisY; BasisZ = other.BasisZ; }
        Transform() { }

        public static Transform Identity => new Transform { Origin = XYZ.Zero, BasisX = XYZ.BasisX, BasisY = XYZ.BasisY, BasisZ = XYZ.BasisZ };
        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }
        public bool IsIdentity => Origin.IsZeroLength() && BasisX.IsAlmostEqualTo(XYZ.BasisX) && BasisY.IsAlmostEqualTo(XYZ.BasisY) && BasisZ.IsAlmostEqualTo(XYZ.BasisZ);
        public bool IsTranslation => BasisX.IsAlmostEqualTo(XYZ.BasisX) && BasisY.IsAlmostEqualTo(XYZ.BasisY) && BasisZ.IsAlmostEqualTo(XYZ.BasisZ);
        public double Scale => BasisX.GetLength();
        public Transform Inverse
        {
            get
            {
                // orthonormal bases (the only ones the stand-in makes): the inverse is the transpose
                var ix = new XYZ(BasisX.X, BasisY.X, BasisZ.X);
                var iy = new XYZ(BasisX.Y, BasisY.Y, BasisZ.Y);
                var iz = new XYZ(BasisX.Z, BasisY.Z, BasisZ.Z);
                var t = new Transform { BasisX = ix, BasisY = iy, BasisZ = iz, Origin = XYZ.Zero };
                t.Origin = t.OfVector(Origin).Negate();
                return t;
            }
        }

        public XYZ OfVector(XYZ v) => BasisX * v.X + BasisY * v.Y + BasisZ * v.Z;
        public XYZ get_Basis(int index) => index == 0 ? BasisX : index == 1 ? BasisY : BasisZ;
        public Transform ScaleBasis(double scale) => new Transform { Origin = Origin, BasisX = BasisX * scale, BasisY = BasisY * scale, BasisZ = BasisZ * scale };
        public XYZ OfPoint(XYZ p) => Origin + OfVector(p);
        public Transform Multiply(Transform right) => new Transform { Origin = OfPoint(right.Origin), BasisX = OfVector(right.BasisX), BasisY = OfVector(right.BasisY), BasisZ = OfVector(right.BasisZ) };
        public static Transform operator *(Transform a, Transform b) => a.Multiply(b);
        public bool AlmostEqual(Transform o) => Origin.IsAlmostEqualTo(o.Origin) && BasisX.IsAlmostEqualTo(o.BasisX) && BasisY.IsAlmostEqualTo(o.BasisY) && BasisZ.IsAlmostEqualTo(o.BasisZ);

        public static Transform CreateTranslation(XYZ v) { var t = Identity; t.Origin = v; return t; }

        public static Transform CreateRotation(XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, XYZ.Zero);

        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            var u = axis.Normalize();
            double c = Math.Cos(angle), s = Math.Sin(angle), k = 1 - c;
            Func<XYZ, XYZ> rot = v => v * c + u.CrossProduct(v) * s + u * (u.DotProduct(v) * k);
            var t = new Transform { BasisX = rot(XYZ.BasisX), BasisY = rot(XYZ.BasisY), BasisZ = rot(XYZ.BasisZ), Origin = XYZ.Zero };
            t.Origin = origin - t.OfVector(origin);
            return t;
        }

        public static Transform CreateReflection(Plane plane)
        {
            var n = plane.Normal.Normalize();
            Func<XYZ, XYZ> refl = v => v - n * (2 * n.DotProduct(v));
            var t = new Transform { BasisX = refl(XYZ.BasisX), BasisY = refl(XYZ.BasisY), BasisZ = refl(XYZ.BasisZ), Origin = XYZ.Zero };
            t.Origin = plane.Origin - t.OfVector(plane.Origin);
            return t;
        }
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; } = XYZ.Zero;
        public XYZ Max { get; set; } = XYZ.Zero;
        public Transform Transform { get; set; } = Transform.Identity;
        public bool Enabled { get; set; } = true;
        public bool get_MinEnabled(int dim) => true;
        public bool get_MaxEnabled(int dim) => true;
    }

    public class BoundingBoxUV
    {
        public BoundingBoxUV() { }
        public BoundingBoxUV(double minU, double minV, double maxU, double maxV) { Min = new UV(minU, minV); Max = new UV(maxU, maxV); }
        public UV Min { get; set; }
        public UV Max { get; set; }
    }

    public class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint) { MinimumPoint = minimumPoint; MaximumPoint = maximumPoint; }
        public XYZ MinimumPoint { get; set; }
        public XYZ MaximumPoint { get; set; }
        public bool IsEmpty => MinimumPoint.X > MaximumPoint.X || MinimumPoint.Y > MaximumPoint.Y || MinimumPoint.Z > MaximumPoint.Z;
        public void AddPoint(XYZ p)
        {
            MinimumPoint = new XYZ(Math.Min(MinimumPoint.X, p.X), Math.Min(MinimumPoint.Y, p.Y), Math.Min(MinimumPoint.Z, p.Z));
            MaximumPoint = new XYZ(Math.Max(MaximumPoint.X, p.X), Math.Max(MaximumPoint.Y, p.Y), Math.Max(MaximumPoint.Z, p.Z));
        }
        public bool Contains(XYZ p, double tolerance) =>
            p.X >= MinimumPoint.X - tolerance && p.Y >= MinimumPoint.Y - tolerance && p.Z >= MinimumPoint.Z - tolerance &&
            p.X <= MaximumPoint.X + tolerance && p.Y <= MaximumPoint.Y + tolerance && p.Z <= MaximumPoint.Z + tolerance;
        public bool Intersects(Outline o, double tolerance) =>
            MinimumPoint.X <= o.MaximumPoint.X + tolerance && o.MinimumPoint.X <= MaximumPoint.X + tolerance &&
            MinimumPoint.Y <= o.MaximumPoint.Y + tolerance && o.MinimumPoint.Y <= MaximumPoint.Y + tolerance &&
            MinimumPoint.Z <= o.MaximumPoint.Z + tolerance && o.MinimumPoint.Z <= MaximumPoint.Z + tolerance;
    }

    public class Plane : GeometryObject
    {
        public Plane(XYZ normal, XYZ origin) { Normal = normal.Normalize(); Origin = origin; MakeBasis(); }
        Plane() { }
        public XYZ Normal { get; private set; }
        public XYZ Origin { get; private set; }
        public XYZ XVec { get; private set; }
        public XYZ YVec { get; private set; }
        void MakeBasis()
        {
            var x = Math.Abs(Normal.Z) > 0.9 ? XYZ.BasisX : XYZ.BasisZ.CrossProduct(Normal).Normalize();
            XVec = (x - Normal * x.DotProduct(Normal)).Normalize();
            YVec = Normal.CrossProduct(XVec);
        }
        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin) => new Plane(normal, origin);
        public static Plane CreateByOriginAndBasis(XYZ origin, XYZ basisX, XYZ basisY) =>
            new Plane { Origin = origin, XVec = basisX.Normalize(), YVec = basisY.Normalize(), Normal = basisX.CrossProduct(basisY).Normalize() };
        public static Plane CreateByThreePoints(XYZ a, XYZ b, XYZ c) => new Plane((b - a).CrossProduct(c - a), a);
        public void Project(XYZ point, out UV uv, out double distance)
        {
            var d = point - Origin;
            uv = new UV(d.DotProduct(XVec), d.DotProduct(YVec));
            distance = Math.Abs(d.DotProduct(Normal));
        }
    }

    public static class UnitUtils
    {
        internal static double FeetToMm(double feet) => feet * 304.8;
        internal static double MmToFeet(double mm) => mm / 304.8;

        static double Factor(DisplayUnitType unit)
        {
            switch (unit)
            {
                case DisplayUnitType.DUT_MILLIMETERS: return 304.8;
                case DisplayUnitType.DUT_CENTIMETERS: return 30.48;
                case DisplayUnitType.DUT_METERS: return 0.3048;
                case DisplayUnitType.DUT_DECIMAL_INCHES: return 12;
                case DisplayUnitType.DUT_SQUARE_METERS: return 0.09290304;
                case DisplayUnitType.DUT_SQUARE_MILLIMETERS: return 92903.04;
                case DisplayUnitType.DUT_CUBIC_METERS: return 0.028316846592;
                case DisplayUnitType.DUT_DECIMAL_DEGREES: return 180 / Math.PI;
                default: return 1;
            }
        }

        public static double Convert(double value, DisplayUnitType from, DisplayUnitType to) => ConvertFromInternalUnits(ConvertToInternalUnits(value, from), to);
        public static double ConvertToInternalUnits(double value, DisplayUnitType unit) => value / Factor(unit);
        public static double ConvertFromInternalUnits(double value, DisplayUnitType unit) => value * Factor(unit);
        public static double ConvertToInternalUnits(double value, ForgeTypeId unit) => value / Factor(unit.Unit);
        public static double ConvertFromInternalUnits(double value, ForgeTypeId unit) => value * Factor(unit.Unit);
    }

    public enum DisplayUnitType
    {
        DUT_UNDEFINED = -2, DUT_GENERAL = -1, DUT_METERS = 0, DUT_CENTIMETERS, DUT_MILLIMETERS, DUT_DECIMAL_FEET, DUT_FEET_FRACTIONAL_INCHES,
        DUT_DECIMAL_INCHES, DUT_SQUARE_FEET, DUT_SQUARE_METERS, DUT_SQUARE_MILLIMETERS, DUT_CUBIC_FEET, DUT_CUBIC_METERS, DUT_DECIMAL_DEGREES,
    }

    public class ForgeTypeId
    {
        internal DisplayUnitType Unit;
        internal ForgeTypeId(DisplayUnitType unit) { Unit = unit; }
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId Millimeters => new ForgeTypeId(DisplayUnitType.DUT_MILLIMETERS);
        public static ForgeTypeId Meters => new ForgeTypeId(DisplayUnitType.DUT_METERS);
        public static ForgeTypeId Feet => new ForgeTypeId(DisplayUnitType.DUT_DECIMAL_FEET);
        public static ForgeTypeId SquareMeters => new ForgeTypeId(DisplayUnitType.DUT_SQUARE_METERS);
        public static ForgeTypeId CubicMeters => new ForgeTypeId(DisplayUnitType.DUT_CUBIC_METERS);
        public static ForgeTypeId Degrees => new ForgeTypeId(DisplayUnitType.DUT_DECIMAL_DEGREES);
    }

    public class GeometryObject : APIObject
    {
        public ElementId GraphicsStyleId { get; internal set; } = ElementId.InvalidElementId;
        public bool IsElementGeometry => true;
        public Visibility Visibility => Visibility.Visible;
    }

    public enum Visibility { Invisible, Visible, ViewSpecific }

    /// <summary>Element geometry: solids are Revit's engine, so elements of the stand-in carry none.</summary>
    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        internal readonly List<GeometryObject> items = new List<GeometryObject>();
        internal Element owner;
        public GeometryElement GetTransformed(Transform transform) => this;
        /// <summary>The box of the element the geometry is of (the stand-in's elements carry no geometry of their own).</summary>
        public BoundingBoxXYZ GetBoundingBox() => owner?.get_BoundingBox(null);
        public IEnumerator<GeometryObject> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Options
    {
        public bool ComputeReferences { get; set; }
        public bool IncludeNonVisibleObjects { get; set; }
        public View View { get; set; }
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;
    }

    public enum ViewDetailLevel { Undefined, Coarse, Medium, Fine }

    public class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }
        internal Reference(ElementId id, XYZ point) { ElementId = id; GlobalPoint = point; }
        public ElementId ElementId { get; }
        /// <summary>The face or edge the reference is of, where it is of one.</summary>
        internal GeometryObject geometry;
        /// <summary>The element inside a link that a linked-element pick took.</summary>
        internal ElementId linkedId;
        public ElementId LinkedElementId => linkedId ?? ElementId.InvalidElementId;
        public XYZ GlobalPoint { get; internal set; }
        /// <summary>A face's reference is of a surface, an edge's linear, an element's none.</summary>
        public ElementReferenceType ElementReferenceType => geometry is Face ? ElementReferenceType.REFERENCE_TYPE_SURFACE : geometry is Edge ? ElementReferenceType.REFERENCE_TYPE_LINEAR : ElementReferenceType.REFERENCE_TYPE_NONE;
        public string ConvertToStableRepresentation(Document document) => document.GetElement(ElementId)?.UniqueId ?? ElementId.ToString();
        public static Reference ParseFromStableRepresentation(Document document, string representation) => new Reference(document.GetElement(representation));
    }

    public enum ElementReferenceType { REFERENCE_TYPE_NONE, REFERENCE_TYPE_LINEAR, REFERENCE_TYPE_SURFACE, REFERENCE_TYPE_FOREIGN, REFERENCE_TYPE_INSTANCE, REFERENCE_TYPE_CUT_EDGE, REFERENCE_TYPE_MESH }

    public class ReferenceArray : StandInCollection<Reference>
    {
        public void Append(Reference r) { items.Add(r); }
        public Reference get_Item(int index) => items[index];
        public void Clear() { items.Clear(); }
    }

    public class ElementArray : StandInCollection<Element>
    {
        public void Append(Element e) { items.Add(e); }
        public Element get_Item(int index) => items[index];
    }
    public class ElementSet : StandInCollection<Element>
    {
        public void Insert(Element e) { if (!items.Contains(e)) items.Add(e); }
        public bool Contains(Element e) => items.Contains(e);
        public void Erase(Element e) { items.Remove(e); }
        public void Clear() { items.Clear(); }
    }

}
