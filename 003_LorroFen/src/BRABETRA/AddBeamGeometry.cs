using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace BRABETRA
{
    /// <summary>
    /// 过梁与圈梁的定位几何
    /// </summary>
    public static class AddBeamGeometry
    {
        /// <summary>
        /// 沿圆弧从point走过弧长length后的点：isStart为真时向角度减小一侧，否则向角度增大一侧
        /// </summary>
        public static XYZ NewArcToPoint(Arc arc, double length, XYZ point, bool isStart)
        {
            XYZ center = arc.Center;
            double angle = Math.Atan2(point.Y - center.Y, point.X - center.X) + (isStart ? -1 : 1) * length / arc.Radius;
            return new XYZ(center.X + arc.Radius * Math.Cos(angle), center.Y + arc.Radius * Math.Sin(angle), point.Z);
        }

        /// <summary>
        /// 点移向核心层中线的方向角：墙的外侧方向，偏移为负时反向
        /// </summary>
        public static double GetMoveAngle(Wall wall, XYZ direct, double offsetWidth)
        {
            XYZ move = offsetWidth < 0 ? wall.Orientation.Negate() : wall.Orientation;
            return Math.Atan2(move.Y, move.X);
        }

        /// <summary>
        /// 墙线在洞口面高度处与洞口面边线的两个交点，抬高height、各向外伸出length(mm)后的梁线；交点不足两个时返回null
        /// </summary>
        public static Line IntersectLine(Wall wall, IList<Curve> curves, XYZ dir_wall, Curve c_line, double height, double length)
        {
            Line wallLine = Line.CreateUnbound(c_line.GetEndPoint(0), dir_wall);
            List<XYZ> points = new List<XYZ>();
            foreach (Curve c in curves)
            {
                IntersectionResultArray ira;
                if (wallLine.Intersect(c, out ira) == SetComparisonResult.Overlap && ira.Size == 1)
                {
                    points.Add(ira.get_Item(0).XYZPoint);
                }
            }
            if (points.Count < 2)
            {
                return null;
            }
            points = points.OrderBy(p => p.DotProduct(dir_wall)).ToList();
            XYZ up = XYZ.BasisZ * height;
            double lengthOut = BRABETRAUtils.MmToFeet(length);
            return Line.CreateBound(points.First() + up - dir_wall * lengthOut, points.Last() + up + dir_wall * lengthOut);
        }

        /// <summary>
        /// 沿vector移动distance后的点，isxPostive为假时反向
        /// </summary>
        public static XYZ GetTransformPoint(XYZ point, double distance, Wall wall, bool isxPostive, XYZ vector)
        {
            return point + vector.Normalize() * (isxPostive ? distance : -distance);
        }
    }
}
