/*
 * Splits a wall at the point of its location curve nearest to clipPoint, giving one line from the
 * start to that point and one from it to the end.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace LorroFen.ClipWall.ClipWallTool
{
    /// <summary>
    /// 按点剪断墙
    /// </summary>
    public class ClipWallByPoint : ClipWall
    {
        //参考点  
        XYZ clipPoint;

        public ClipWallByPoint(Wall wall, XYZ clipPoint) : base(wall)
        {
            this.clipPoint = clipPoint;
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
                //求出位置线上参考点  
                var curve = (mywall.Location as LocationCurve).Curve;
                var resultC = curve.Project(clipPoint);
                // A null projection, or a curve that is not a Line, sends control to the catch.
                if (resultC == null) throw new Exception();
                var ptC = resultC.XYZPoint;

                var endpts = new List<XYZ>
                {
                    (curve as Line).GetEndPoint(0),
                    ptC,
                    (curve as Line).GetEndPoint(1)
                };
                //生成位置  
                for (var i = 0; i < endpts.Count - 1; ++i)
                {
                    // If CreateBound fails, for instance on a point equal to an endpoint, the
                    // catch appends the original curve after any line already added.
                    var curves = Line.CreateBound(endpts[i], endpts[i + 1]);
                    newLCList.Add(curves);
                }
            }
            catch
            {
                // If the location is not a LocationCurve, the returned list stays empty.
                if (mywall.Location is LocationCurve curve)
                {
                    newLCList.Add(curve.Curve);
                }
            }
            return newLCList;
        }
    }
}
