/*
 * Divides a wall's straight location line into clipNumber + 1 pieces guided by the reference line
 * startEdge. Each of clipNumber interior points comes from projecting a point of startEdge and
 * shifting it by a fraction of the wall's XY extent. Consecutive points are then joined into bound
 * lines. On an exception the original curve is appended to whatever lines were already built.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace LorroFen.ClipWall.ClipWallTool
{
    /// <summary>
    /// 按距离及数量剪断墙
    /// </summary>
    public class ClipWallByDisAndNum : ClipWall
    {
        //参考线  
        Line startEdge;
        //划分间距  
        double clipLength;
        //段数  
        int clipNumber;

        public ClipWallByDisAndNum(Wall wall, Line baseLine, Line startEdge, double clipLength, int clipNumber) : base(wall)
        {
            this.startEdge = startEdge;
            this.clipLength = clipLength;
            this.clipNumber = clipNumber;
        }

        #region  方法
        /// <summary>
        /// 构建新位置线方法
        /// </summary>
        /// <returns>新位置线</returns>
        public override List<Curve> CreateNewLocationCurves()
        {
            var newLCList = new List<Curve>();
            try
            {
                //获取端点距离  
                var endpts = new List<XYZ>
                {
                    (mywall.Location as LocationCurve).Curve.GetEndPoint(0),
                    (mywall.Location as LocationCurve).Curve.GetEndPoint(1)
                };

                //求出端点距离参考线的距离  
                var s = startEdge.Project(endpts[0]).XYZPoint;
                var e = startEdge.Project(endpts[1]).XYZPoint;
                // Both distances run from startEdge's first endpoint to the projections of the
                // wall's endpoints, in internal units.
                var dtoStart = s.DistanceTo(startEdge.GetEndPoint(0));
                var dtoEnd = e.DistanceTo(startEdge.GetEndPoint(0));

                //求参考线距离(相对于总距离的比例)  
                var pCC = (mywall.Location as LocationCurve).Curve as Line;
                // For example, a 3000 mm wall gives lengthC = 2990 mm, held in internal units.
                var lengthC = pCC.Length - UnitUtils.ConvertToInternalUnits(
                    10, DisplayUnitType.DUT_MILLIMETERS);
                // dist is the start distance as a fraction of lengthC; e.g. 1000 mm over 2990 mm
                // gives about 0.334.
                Double dist = dtoStart / lengthC;
                Double dist2 = dtoEnd / lengthC;
                var count = clipNumber;
                //计算分割点(新位置线端点)  
                var epointsOfNLC = new List<XYZ> { endpts[0] };
                // X and Y are interpolated along startEdge at fraction t = dist + 1/count, e.g.
                // dist 0.334 and count 4 give t ≈ 0.584, and the point is projected back onto
                // startEdge.
                for (var i = 0; i < count; ++i)
                {
                    //中间点  
                    var midPoint = new XYZ((1 - (dist + (1.0f / count)) * 1) * startEdge.GetEndPoint(0).X + (dist + (1.0f / count)) * startEdge.GetEndPoint(1).X,
                        (1 - (dist + (1.0f / count)) * 1) * startEdge.GetEndPoint(0).Y + (dist + (1.0f / count)) * startEdge.GetEndPoint(1).Y,
                        (1 - (dist + (1.0f / count)) * 1) * startEdge.GetEndPoint(0).Z + (1 - (dist + (1.0f / count)) * 1) * startEdge.GetEndPoint(1).Z);
                    //投影点  
                    var maskResult = startEdge.Project(midPoint);
                    // A null projection throws, so the catch supplies the original curve instead
                    // of a partial split.
                    if (maskResult == null) throw new Exception();
                    var maskpoint = maskResult.XYZPoint;
                    //offset  
                    var xDis = (endpts[1].X - endpts[0].X) * (count - i - 1) / count;
                    var yDis = (endpts[1].Y - endpts[0].Y) * (count - i - 1) / count;
                    var zDis = (endpts[1].Z - endpts[0].Z) * (count - i - 1) / count;
                    epointsOfNLC.Add(new XYZ(maskpoint.X + xDis, maskpoint.Y + yDis, maskpoint.Z + 0));
                }
                // With both endpoints the list holds count + 2 points and yields count + 1 lines;
                // Line.CreateBound throws on coincident points, which also lands in the catch.
                epointsOfNLC.Add(endpts[1]);

                //生成位置  
                for (var i = 0; i < epointsOfNLC.Count - 1; ++i)
                {
                    var curve = Autodesk.Revit.DB.Line.CreateBound(epointsOfNLC[i], epointsOfNLC[i + 1]);
                    newLCList.Add(curve);
                }
            }
            catch(Exception ex)
            {
                var curve = mywall.Location as LocationCurve;
                newLCList.Add(curve.Curve);
            }
            return newLCList;
        }
        #endregion
    }
}
