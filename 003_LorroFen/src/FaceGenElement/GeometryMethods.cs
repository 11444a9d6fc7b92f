using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace FaceGenElement
{
    static class CreateSolid
    {
        /// <summary>
        /// 两角点围成的长方体（轴向）
        /// </summary>
        public static Solid FromPointRange(XYZ p1, XYZ p2)
        {
            XYZ min = new XYZ(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Min(p1.Z, p2.Z));
            XYZ max = new XYZ(Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y), Math.Max(p1.Z, p2.Z));
            XYZ[] pts = { min, new XYZ(max.X, min.Y, min.Z), new XYZ(max.X, max.Y, min.Z), new XYZ(min.X, max.Y, min.Z) };
            CurveLoop loop = new CurveLoop();
            for (int i = 0; i < 4; i++) loop.Append(Line.CreateBound(pts[i], pts[(i + 1) % 4]));
            return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, XYZ.BasisZ, max.Z - min.Z);
        }
    }

    static class SolidUtilsMethods
    {
        /// <summary>
        /// 几何中的全部实体，含实例几何
        /// </summary>
        public static IEnumerable<Solid> GetAllSolids(GeometryElement geometry)
        {
            foreach (GeometryObject obj in geometry)
            {
                if (obj is Solid) yield return obj as Solid;
                else if (obj is GeometryInstance)
                    foreach (Solid s in GetAllSolids((obj as GeometryInstance).GetInstanceGeometry())) yield return s;
                else if (obj is GeometryElement)
                    foreach (Solid s in GetAllSolids(obj as GeometryElement)) yield return s;
            }
        }
    }

    static class SolidMethods
    {
        public static IEnumerable<PlanarFace> GetSpecificFaces(Solid solid, Func<PlanarFace, bool> predicate)
        {
            return solid.Faces.OfType<PlanarFace>().Where(predicate);
        }
    }

    static class PointMethods
    {
        public static bool IsNearTo(XYZ p1, XYZ p2, double tolerance)
        {
            return p1.DistanceTo(p2) <= Math.Max(tolerance, 1e-9);
        }

        /// <summary>
        /// 点到平面（过origin，法向normal）的有向距离
        /// </summary>
        public static double PointsOfDistanceToPlane(XYZ origin, XYZ point, XYZ normal)
        {
            return (point - origin).DotProduct(normal.Normalize());
        }

        /// <summary>
        /// 点集包围盒的中点
        /// </summary>
        public static XYZ GetMidPoint(this List<XYZ> pts)
        {
            return new XYZ((pts.Max(p => p.X) + pts.Min(p => p.X)) / 2, (pts.Max(p => p.Y) + pts.Min(p => p.Y)) / 2, (pts.Max(p => p.Z) + pts.Min(p => p.Z)) / 2);
        }
    }

    static class PlanarFaceMethods
    {
        public static IEnumerable<CurveLoop> GetBoundaryCurves(List<PlanarFace> faces)
        {
            return faces.SelectMany(f => f.GetEdgesAsCurveLoops());
        }
    }

    static class CurveLoopMethods
    {
        /// <summary>
        /// 去掉短于Revit短线容差的线
        /// </summary>
        public static CurveLoop RemoveShortCurves(CurveLoop loop)
        {
            return CurveLoop.Create(loop.Where(c => c.ApproximateLength > 2.6246719160104987E-3).ToList());
        }
    }
}
