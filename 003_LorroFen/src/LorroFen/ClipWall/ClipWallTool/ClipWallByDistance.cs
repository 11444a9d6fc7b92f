/*
 * Divides a wall's straight location line using startEdge, with the number of interior points
 * derived from clipLength against the wall length in millimetres. Interior points are projected
 * onto startEdge and offset by a falling fraction of the wall's XY extent. Point generation stops
 * early near the wall's end, and consecutive points become bound lines. An exception appends the
 * original curve to whatever lines were already built.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace LorroFen.ClipWall.ClipWallTool
{
    /// <summary>
    /// 按距离剪断墙
    /// </summary>
    public class ClipWallByDistance : ClipWall
    {
        //参考线  
        Line startEdge;
        //划分间距  
        double clipLength;

        public ClipWallByDistance(Wall wall, Line baseLine, Line startEdge, double clipLength) : base(wall)
        {
            this.startEdge = startEdge;
            this.clipLength = clipLength;
        }
        /// <summary>
        /// 构建新位置线方法
        /// </summary>
        /// <returns>新位置线</returns>
        public override List<Curve> CreateNewLocationCurves()
        {
            var newLCList = new List<Curve>();
            try
            {
                //获取旧位置线的端点  
                var endpts = new List<XYZ>
                {
                    (mywall.Location as LocationCurve).Curve.GetEndPoint(0),
                    (mywall.Location as LocationCurve).Curve.GetEndPoint(1)
                };
                //求出端点距离参考线的距离  
                var s = startEdge.Project(endpts[0]).XYZPoint;
                var e = startEdge.Project(endpts[1]).XYZPoint;
                var dtoStart = s.DistanceTo(startEdge.GetEndPoint(0));
                var dtoEnd = e.DistanceTo(startEdge.GetEndPoint(0));
                //求参考线距离(相对于总距离的比例)  
                var pCC = (mywall.Location as LocationCurve).Curve as Line;
                // Lengths here are in millimetres: a 3000 mm wall gives lengthC 2990, and dist is
                // the start distance divided by that.
                var lengthC = UnitUtils.ConvertFromInternalUnits(
                    pCC.Length, DisplayUnitType.DUT_MILLIMETERS) - 10;
                var dist = UnitUtils.ConvertFromInternalUnits(dtoStart, DisplayUnitType.DUT_MILLIMETERS) / lengthC;
                var dist2 = UnitUtils.ConvertFromInternalUnits(dtoEnd, DisplayUnitType.DUT_MILLIMETERS) / lengthC;
                // count = ceil(clipLength / lengthC); e.g. 5000 over 2990 gives ceil(1.67) = 2,
                // while clipLength 0 gives count 0, no interior points and one line between the
                // endpoints.
                var count = (int)Math.Ceiling(clipLength / lengthC);
                //计算分割点(新位置线端点)  
                var epointsOfNLC = new List<XYZ> { endpts[0] };
                for (var i = 0; i < count; ++i)
                {
                    //中间点
                    var midPoint = new XYZ((1 - (dist + (1.0f / count)) * 1) * startEdge.GetEndPoint(0).X + (dist + (1.0f / count)) * startEdge.GetEndPoint(1).X,
                        (1 - (dist + (1.0f / count)) * 1) * startEdge.GetEndPoint(0).Y + (dist + (1.0f / count)) * startEdge.GetEndPoint(1).Y,
                        (1 - (dist + (1.0f / count)) * 1) * startEdge.GetEndPoint(0).Z + (1 - (dist + (1.0f / count)) * 1) * startEdge.GetEndPoint(1).Z);
                    var maskResult = startEdge.Project(midPoint);
                    // A null projection skips only this point rather than failing the whole split.
                    if (maskResult == null) continue;
                    var maskpoint = maskResult.XYZPoint;
                    // Generation stops once the distance to the wall end times 0.304 is below
                    // 0.15, i.e. under about 0.49 internal units.
                    if((maskpoint.DistanceTo(endpts[1]))*0.304 < 0.15)break;
                    //offset  
                    var xDis = (endpts[1].X - endpts[0].X) * (count - i - 1) / count;
                    var yDis = (endpts[1].Y - endpts[0].Y) * (count - i - 1) / count;
                    var zDis = (endpts[1].Z - endpts[0].Z) * (count - i - 1) / count;
                    epointsOfNLC.Add(new XYZ(maskpoint.X + xDis, maskpoint.Y + yDis, maskpoint.Z + 0));
                }
                epointsOfNLC.Add(endpts[1]);
                //生成位置  
                for (var i = 0; i < epointsOfNLC.Count - 1; ++i)
                {
                    var curve = Line.CreateBound(epointsOfNLC[i], epointsOfNLC[i + 1]);
                    newLCList.Add(curve);
                }
            }
            catch
            {
                // Fallback: the wall's unchanged location curve is appended.
                var curve = mywall.Location as LocationCurve;
                newLCList.Add(curve.Curve);
            }
            return newLCList;
        }
    }
}
