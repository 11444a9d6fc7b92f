// Stand-in for the ClipperLib polygon clipper: only the members the add-in calls (ClipFloorTool, GetPolyTree).
// The clipping itself is done by the Clipper2 package.
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;

namespace ClipperLib
{
    public enum PolyType { ptSubject, ptClip }
    public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor }
    public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative }

    public struct IntPoint
    {
        public long X;
        public long Y;
        public IntPoint(long x, long y) { X = x; Y = y; }
        public IntPoint(double x, double y) { X = (long)x; Y = (long)y; }
    }

    public class PolyNode
    {
        public List<IntPoint> Contour { get; } = new List<IntPoint>();
        public List<PolyNode> Childs { get; } = new List<PolyNode>();
        public int ChildCount => Childs.Count;
    }

    public class PolyTree : PolyNode
    {
    }

    public class Clipper
    {
        private readonly Paths64 subjects = new Paths64();
        private readonly Paths64 clips = new Paths64();

        /// <summary>Clipper2 always gives simple polygons; the flag is kept for the callers.</summary>
        public bool StrictlySimple { get; set; }

        public bool AddPaths(List<List<IntPoint>> paths, PolyType polyType, bool closed)
        {
            var target = polyType == PolyType.ptSubject ? subjects : clips;
            foreach (var path in paths)
                target.Add(new Path64(path.Select(p => new Point64(p.X, p.Y))));
            return true;
        }

        /// <summary>Clipper2 takes one fill rule for both sets: the subject's.</summary>
        public bool Execute(ClipType clipType, PolyTree polytree, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            var clipper = new Clipper64();
            clipper.AddSubject(subjects);
            clipper.AddClip(clips);
            var tree = new PolyTree64();
            var type = clipType == ClipType.ctIntersection ? Clipper2Lib.ClipType.Intersection
                : clipType == ClipType.ctUnion ? Clipper2Lib.ClipType.Union
                : clipType == ClipType.ctDifference ? Clipper2Lib.ClipType.Difference : Clipper2Lib.ClipType.Xor;
            if (!clipper.Execute(type, (FillRule)(int)subjFillType, tree)) return false;
            polytree.Childs.Clear();
            Fill(polytree, tree);
            return true;
        }

        private static void Fill(PolyNode node, PolyPath64 path)
        {
            for (int i = 0; i < path.Count; i++)
            {
                var child = new PolyNode();
                child.Contour.AddRange(path[i].Polygon.Select(p => new IntPoint(p.X, p.Y)));
                Fill(child, path[i]);
                node.Childs.Add(child);
            }
        }
    }
}
