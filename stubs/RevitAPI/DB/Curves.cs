// Stand-in for Revit's API (not Revit): lines and arcs, evaluated, projected and intersected for real.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum SetComparisonResult { RightEmpty = 1, Disjoint = 2, Overlap = 4, Subset = 8, Superset = 16, Equal = 64 }

    public class IntersectionResult
    {
        public XYZ XYZPoint { get; internal set; }
        public UV UVPoint { get; internal set; }
        public double Parameter { get; internal set; }
        public double Distance { get; internal set; }
        public double EdgeParameter { get; internal set; }
    }

    public class IntersectionResultArray : StandInCollection<IntersectionResult>
    {
        public IntersectionResult get_Item(int index) => items[index];
        [System.Runtime.CompilerServices.IndexerName("At")] public IntersectionResult this[int index] => items[index];
    }

    public abstract class Curve : GeometryObject
    {
        internal const double Tol = 1e-9;
        protected double p0, p1;
        internal bool bound = true;

        public bool IsBound => bound;
        public virtual bool IsCyclic => false;
        public virtual double Period => 0;
        public double Length => bound ? ArcLength(p1 - p0) : double.PositiveInfinity;
        public double ApproximateLength => Length;
        public Reference Reference => null;
        public Reference GetEndPointReference(int index) => null;

        internal abstract XYZ At(double raw);
        internal abstract XYZ TangentAt(double raw);
        internal abstract double ArcLength(double rawSpan);
        internal abstract double RawOf(XYZ point);
        internal abstract Curve Copy();

        public double GetEndParameter(int index) => index == 0 ? p0 : p1;
        public XYZ GetEndPoint(int index)
        {
            if (!bound) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The curve is unbound.");
            return At(index == 0 ? p0 : p1);
        }
        public double ComputeNormalizedParameter(double raw) => (raw - p0) / (p1 - p0);
        public double ComputeRawParameter(double normalized) => p0 + normalized * (p1 - p0);
        public XYZ Evaluate(double parameter, bool normalized) => At(normalized ? ComputeRawParameter(parameter) : parameter);
        public Transform ComputeDerivatives(double parameter, bool normalized)
        {
            double raw = normalized ? ComputeRawParameter(parameter) : parameter;
            var t = Transform.Identity;
            t.Origin = At(raw);
            t.BasisX = TangentAt(raw);
            t.BasisY = XYZ.Zero;
            t.BasisZ = XYZ.Zero;
            return t;
        }

        public void MakeBound(double start, double end) { p0 = start; p1 = end; bound = true; }
        public void MakeUnbound() { bound = false; }
        public Curve Clone() => Copy();
        public abstract Curve CreateTransformed(Transform transform);
        public abstract Curve CreateReversed();
        public abstract Curve CreateOffset(double distance, XYZ referenceVector);

        public IList<XYZ> Tessellate()
        {
            int n = this is Line ? 1 : 24;
            return Enumerable.Range(0, n + 1).Select(i => At(p0 + (p1 - p0) * i / n)).ToList();
        }

        public IntersectionResult Project(XYZ point)
        {
            double raw = RawOf(point);
            if (bound)
            {
                double lo = Math.Min(p0, p1), hi = Math.Max(p0, p1);
                if (raw < lo || raw > hi)
                    raw = point.DistanceTo(At(p0)) <= point.DistanceTo(At(p1)) ? p0 : p1;
            }
            var q = At(raw);
            return new IntersectionResult { XYZPoint = q, Parameter = raw, Distance = q.DistanceTo(point) };
        }

        public double Distance(XYZ point) => Project(point).Distance;

        internal bool Contains(double raw) => !bound || (raw >= Math.Min(p0, p1) - Tol && raw <= Math.Max(p0, p1) + Tol);

        public SetComparisonResult Intersect(Curve other) { IntersectionResultArray r; return Intersect(other, out r); }

        public SetComparisonResult Intersect(Curve other, out IntersectionResultArray results)
        {
            results = new IntersectionResultArray();
            var overlap = Overlap(other);
            if (overlap.HasValue) return overlap.Value;
            foreach (var p in Crossings(other))
            {
                if (Contains(RawOf(p)) && other.Contains(other.RawOf(p)) && At(RawOf(p)).DistanceTo(p) < 1e-6 && !results.items.Any(r => r.XYZPoint.IsAlmostEqualTo(p, 1e-6)))
                    results.items.Add(new IntersectionResult { XYZPoint = p, Parameter = RawOf(p), UVPoint = new UV(RawOf(p), other.RawOf(p)) });
            }
            if (results.Size == 0) { results = null; return SetComparisonResult.Disjoint; }
            return SetComparisonResult.Overlap;
        }

        /// <summary>Collinear (or co-circular) overlap of positive length, else null.</summary>
        SetComparisonResult? Overlap(Curve other)
        {
            if (this is Line a && other is Line b)
            {
                if (a.Direction.CrossProduct(b.Direction).GetLength() > 1e-9 || b.Distance0(a.Origin) > 1e-9) return null;
                if (!a.bound || !b.bound) return a.bound == b.bound ? SetComparisonResult.Equal : (a.bound ? SetComparisonResult.Subset : SetComparisonResult.Superset);
                double s0 = a.RawOf(b.GetEndPoint(0)), s1 = a.RawOf(b.GetEndPoint(1));
                double lo = Math.Min(s0, s1), hi = Math.Max(s0, s1);
                double ov = Math.Min(hi, a.p1) - Math.Max(lo, a.p0);
                if (ov < -Tol) return SetComparisonResult.Disjoint;
                if (ov <= Tol) return null;
                bool aInB = lo <= a.p0 + Tol && hi >= a.p1 - Tol, bInA = lo >= a.p0 - Tol && hi <= a.p1 + Tol;
                return aInB && bInA ? SetComparisonResult.Equal : aInB ? SetComparisonResult.Subset : bInA ? SetComparisonResult.Superset : SetComparisonResult.Overlap;
            }
            return null;
        }

        IEnumerable<XYZ> Crossings(Curve other)
        {
            if (this is Line a && other is Line b) return LineLine(a, b);
            if (this is Line l && other is Arc c) return LineArc(l, c);
            if (this is Arc c2 && other is Line l2) return LineArc(l2, c2);
            if (this is Arc x && other is Arc y) return ArcArc(x, y);
            return Enumerable.Empty<XYZ>();
        }

        static IEnumerable<XYZ> LineLine(Line a, Line b)
        {
            var w = a.Origin - b.Origin;
            var n = a.Direction.CrossProduct(b.Direction);
            if (n.GetLength() < 1e-12) yield break;
            if (Math.Abs(w.DotProduct(n.Normalize())) > 1e-6) yield break;
            double t = (b.Origin - a.Origin).CrossProduct(b.Direction).DotProduct(n) / n.DotProduct(n);
            yield return a.Origin + a.Direction * t;
        }

        static IEnumerable<XYZ> LineArc(Line l, Arc c)
        {
            var d = l.Direction;
            if (Math.Abs(d.DotProduct(c.Normal)) > 1e-9)
            {
                double t = (c.Center - l.Origin).DotProduct(c.Normal) / d.DotProduct(c.Normal);
                var p = l.Origin + d * t;
                if (Math.Abs(p.DistanceTo(c.Center) - c.Radius) < 1e-6) yield return p;
                yield break;
            }
            if (Math.Abs((l.Origin - c.Center).DotProduct(c.Normal)) > 1e-6) yield break;
            var f = l.Origin - c.Center;
            double bq = 2 * f.DotProduct(d), cq = f.DotProduct(f) - c.Radius * c.Radius, disc = bq * bq - 4 * cq;
            if (disc < -1e-9) yield break;
            disc = Math.Sqrt(Math.Max(0, disc));
            yield return l.Origin + d * ((-bq - disc) / 2);
            if (disc > 1e-9) yield return l.Origin + d * ((-bq + disc) / 2);
        }

        static IEnumerable<XYZ> ArcArc(Arc a, Arc b)
        {
            if (a.Normal.CrossProduct(b.Normal).GetLength() > 1e-9 || Math.Abs((b.Center - a.Center).DotProduct(a.Normal)) > 1e-6) yield break;
            var dv = b.Center - a.Center;
            double d = dv.GetLength();
            if (d < 1e-12 || d > a.Radius + b.Radius + 1e-9 || d < Math.Abs(a.Radius - b.Radius) - 1e-9) yield break;
            double x = (d * d + a.Radius * a.Radius - b.Radius * b.Radius) / (2 * d);
            double h = Math.Sqrt(Math.Max(0, a.Radius * a.Radius - x * x));
            var u = dv / d;
            var v = a.Normal.CrossProduct(u);
            yield return a.Center + u * x + v * h;
            if (h > 1e-9) yield return a.Center + u * x - v * h;
        }
    }

    public class Line : Curve
    {
        Line(XYZ origin, XYZ direction) { Origin = origin; Direction = direction.Normalize(); }

        public XYZ Origin { get; private set; }
        public XYZ Direction { get; private set; }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            double len = endpoint1.DistanceTo(endpoint2);
            if (len < 0.00256) throw new Autodesk.Revit.Exceptions.ArgumentsInconsistentException("Curve length is too small for Revit's tolerance.");
            var l = new Line(endpoint1, endpoint2 - endpoint1);
            l.p0 = 0; l.p1 = len;
            return l;
        }

        public static Line CreateUnbound(XYZ origin, XYZ direction) { var l = new Line(origin, direction); l.bound = false; l.p0 = 0; l.p1 = 1; return l; }

        internal override XYZ At(double raw) => Origin + Direction * raw;
        internal override XYZ TangentAt(double raw) => Direction;
        internal override double ArcLength(double span) => Math.Abs(span);
        internal override double RawOf(XYZ point) => (point - Origin).DotProduct(Direction);
        internal double Distance0(XYZ point) => At(RawOf(point)).DistanceTo(point);
        internal override Curve Copy() { var l = new Line(Origin, Direction); l.p0 = p0; l.p1 = p1; l.bound = bound; return l; }

        public override Curve CreateTransformed(Transform t)
        {
            if (!bound) return CreateUnbound(t.OfPoint(Origin), t.OfVector(Direction));
            return CreateBound(t.OfPoint(GetEndPoint(0)), t.OfPoint(GetEndPoint(1)));
        }
        public override Curve CreateReversed() => bound ? CreateBound(GetEndPoint(1), GetEndPoint(0)) : CreateUnbound(Origin, Direction.Negate());
        public override Curve CreateOffset(double distance, XYZ referenceVector)
        {
            var off = referenceVector.CrossProduct(Direction).Normalize() * distance;
            return CreateTransformed(Transform.CreateTranslation(off));
        }
    }

    public class Arc : Curve
    {
        Arc() { }

        public XYZ Center { get; private set; }
        public double Radius { get; private set; }
        public XYZ Normal { get; private set; }
        public XYZ XDirection { get; private set; }
        public XYZ YDirection { get; private set; }
        public override bool IsCyclic => true;
        public override double Period => 2 * Math.PI;

        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            var x = xAxis.Normalize();
            var y = yAxis.Normalize();
            return new Arc { Center = center, Radius = radius, XDirection = x, YDirection = y, Normal = x.CrossProduct(y).Normalize(), p0 = startAngle, p1 = endAngle };
        }

        public static Arc Create(Plane plane, double radius, double startAngle, double endAngle) => Create(plane.Origin, radius, startAngle, endAngle, plane.XVec, plane.YVec);

        /// <summary>The arc from end0 to end1 through pointOnArc.</summary>
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            var a = pointOnArc - end0;
            var b = end1 - end0;
            var n = a.CrossProduct(b);
            if (n.GetLength() < 1e-12) throw new Autodesk.Revit.Exceptions.ArgumentException("The points are collinear.");
            // circumcentre of end0, end1 and pointOnArc
            var center = end0 + (b.CrossProduct(n) * a.DotProduct(a) + n.CrossProduct(a) * b.DotProduct(b)) / (2 * n.DotProduct(n));
            double r = center.DistanceTo(end0);
            var normal = n.Normalize();
            var x = (end0 - center).Normalize();
            var y = normal.CrossProduct(x);
            var arc = new Arc { Center = center, Radius = r, Normal = normal, XDirection = x, YDirection = y, p0 = 0 };
            arc.p1 = arc.Angle(end1);
            return arc;
        }

        double Angle(XYZ p)
        {
            var d = p - Center;
            double ang = Math.Atan2(d.DotProduct(YDirection), d.DotProduct(XDirection));
            while (ang < p0 - Tol) ang += 2 * Math.PI;
            return ang;
        }

        internal override XYZ At(double raw) => Center + XDirection * (Radius * Math.Cos(raw)) + YDirection * (Radius * Math.Sin(raw));
        internal override XYZ TangentAt(double raw) => (XDirection * -Math.Sin(raw) + YDirection * Math.Cos(raw)) * Radius;
        internal override double ArcLength(double span) => Math.Abs(span) * Radius;
        internal override double RawOf(XYZ point) => Angle(point);
        internal override Curve Copy() => new Arc { Center = Center, Radius = Radius, Normal = Normal, XDirection = XDirection, YDirection = YDirection, p0 = p0, p1 = p1, bound = bound };

        public override Curve CreateTransformed(Transform t) =>
            new Arc { Center = t.OfPoint(Center), Radius = Radius * t.Scale, XDirection = t.OfVector(XDirection).Normalize(), YDirection = t.OfVector(YDirection).Normalize(), Normal = t.OfVector(XDirection).CrossProduct(t.OfVector(YDirection)).Normalize(), p0 = p0, p1 = p1, bound = bound };

        public override Curve CreateReversed() => Create(GetEndPoint(1), GetEndPoint(0), Evaluate(0.5, true));

        public override Curve CreateOffset(double distance, XYZ referenceVector)
        {
            double sign = referenceVector.DotProduct(Normal) >= 0 ? 1 : -1;
            return new Arc { Center = Center, Radius = Radius + sign * distance, XDirection = XDirection, YDirection = YDirection, Normal = Normal, p0 = p0, p1 = p1, bound = bound };
        }
    }

    public class CurveArray : StandInCollection<Curve>
    {
        public void Add(Curve c) { items.Add(c); }
        public void Append(Curve c) { items.Add(c); }
        public void Insert(Curve c, int index) { items.Insert(index, c); }
        public void Clear() { items.Clear(); }
        public Curve get_Item(int index) => items[index];
        [System.Runtime.CompilerServices.IndexerName("At")] public Curve this[int index] => items[index];
    }

    public class CurveArrArray : StandInCollection<CurveArray>
    {
        public void Append(CurveArray c) { items.Add(c); }
        public CurveArray get_Item(int index) => items[index];
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        readonly List<Curve> items = new List<Curve>();
        public static CurveLoop Create(IList<Curve> curves) { var l = new CurveLoop(); foreach (var c in curves) l.Append(c); return l; }
        public void Append(Curve c)
        {
            if (items.Count > 0 && !items[items.Count - 1].GetEndPoint(1).IsAlmostEqualTo(c.GetEndPoint(0), 1e-6))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The curve is not contiguous with the loop.");
            items.Add(c);
        }
        public int NumberOfCurves() => items.Count;
        public bool IsOpen() => items.Count == 0 || !items[items.Count - 1].GetEndPoint(1).IsAlmostEqualTo(items[0].GetEndPoint(0), 1e-6);
        public double GetExactLength() => items.Sum(c => c.Length);
        public bool HasPlane() => true;
        /// <summary>The loop's plane: its normal by the loop's turn (counter-clockwise seen from +Z gives +Z), through its first point.</summary>
        public Plane GetPlane()
        {
            var p = items.Select(c => c.GetEndPoint(0)).ToList();
            var n = XYZ.Zero;
            for (int i = 0; i < p.Count; i++) { XYZ a = p[i], b = p[(i + 1) % p.Count]; n = n + new XYZ((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y)); }
            return new Plane(n, p[0]);
        }
        public static CurveLoop CreateViaTransform(CurveLoop loop, Transform transform) { var l = new CurveLoop(); foreach (var c in loop.items) l.items.Add(c.CreateTransformed(transform)); return l; }
        public void Flip() { var r = items.Select(c => c.CreateReversed()).Reverse().ToList(); items.Clear(); items.AddRange(r); }
        public static CurveLoop CreateViaOffset(CurveLoop loop, double offset, XYZ normal)
        {
            var l = new CurveLoop();
            foreach (var c in loop.items) l.items.Add(c.CreateOffset(offset, normal));
            return l;
        }
        public IEnumerator<Curve> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
