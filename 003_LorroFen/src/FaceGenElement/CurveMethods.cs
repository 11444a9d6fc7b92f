/*
 * Geometry helpers for Revit curves. GetOpeningPts turns a curve set into tessellated points
 * translated by the point that pts.GetMidPoint returns, and lowers them to Z = 0 when they all
 * share one height. MakeOffset offsets a line, using the given normal crossed with the line
 * direction as the reference vector. GetMidPoint averages a curve's two endpoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.Creation;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;

namespace FaceGenElement
{
    static class CurveMethods
    {

        /// <summary>
        /// 返回曲线开口方向
        /// </summary>
        /// <param name="curves"></param>
        /// <returns></returns>
        internal static List<XYZ> GetOpeningPts(this List<Curve> curves)
        {
            // The Max and Min calls below throw on an empty sequence, so the curves must yield at
            // least one tessellated point.
            List<XYZ> pts = new List<XYZ>();
            curves.ForEach(c => {pts.AddRange(c.Tessellate());});
            Transform transform = Transform.CreateTranslation(pts.GetMidPoint());
            // Applying the inverse of a translation by the midpoint subtracts that point, which
            // makes it the new origin.
            pts = pts.Select(p => transform.Inverse.OfPoint(p)).ToList();

            double xmAbs = Math.Abs(pts.Select(p => p.X).Max() - pts.Select(p => p.X).Min());
            double ymAbs = Math.Abs(pts.Select(p => p.Y).Max() - pts.Select(p => p.Y).Min());
            double xzAbs = Math.Abs(pts.Select(p => p.Z).Max() - pts.Select(p => p.Z).Min());
            double zMin = pts.Select(p => p.Z).Min();

            // 10e-7 equals 1e-6. A near-zero X or Y spread means the points lie in a vertical
            // plane, and they are returned with only the translation applied.
            if (xmAbs < 10e-7 || ymAbs < 10e-7)
                return pts;
            else if(xzAbs < 10e-7 && !(Math.Abs(zMin) < 10e-7))
            {
                XYZ pMin = pts.Where(p => p.Z == zMin).First();
                pts = pts.Select(p => new XYZ(p.X, p.Y, p.Z - zMin)).ToList();
                pts.ForEach(
                    p => 
                    {
                        if (p.DistanceTo(pMin) < 10e-6)
                        {
                            p = new XYZ(p.X, p.Y, 0);
                        }
                    }
                );
            }

            return pts;
        }

        internal static Curve MakeOffset(this Curve curve, XYZ normal, double distance)
        {
            // Only Line is handled, and any other curve type returns null, so callers must check
            // the result.
            if (curve is Line)
            {
                Line line = curve as Line;
                XYZ dir = normal.CrossProduct(line.Direction);
                Curve line_newHorizontal = line.CreateOffset(distance, dir);
                return line_newHorizontal;
            }
            return null;
        }

        /// <summary>
        /// 求中点
        /// </summary>
        /// <param name="curve"></param>
        /// <returns></returns>
        public static XYZ GetMidPoint(this Curve curve)
        {
            XYZ p1 = curve.GetEndPoint(0);
            XYZ p2 = curve.GetEndPoint(1);
            // Plain endpoint average: (0,0,0) and (2,4,0) give (1,2,0). For an arc this is the
            // midpoint of the chord, not a point on the arc.
            XYZ midPoint = new XYZ((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2, (p1.Z + p2.Z) / 2);

            return midPoint;
        }

    }
}
