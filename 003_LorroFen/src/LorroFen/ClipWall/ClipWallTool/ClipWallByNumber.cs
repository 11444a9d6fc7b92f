/*
 * Splits a wall's location into clipNum equal straight pieces by placing clipNum − 1 evenly spaced
 * points between its endpoints. An exception appends the original curve to whatever lines were
 * already built.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace LorroFen.ClipWall.ClipWallTool
{
    /// <summary>
    /// 按数量进行断墙
    /// </summary>
    public class ClipWallByNumber : ClipWall
    {
        private int clipNum;// 划分段数  

        public ClipWallByNumber(Wall wall, Line baseLine, int clipNum) : base(wall)
        {
            this.clipNum = clipNum;
        }

        /// <summary>
        /// 按数量分割墙   土方墙体分割
        /// </summary>

        /// <returns>新位置线列表  </returns>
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

                //计算分割点列表  
                var epointsOfNLC = new List<XYZ> { endpts[0] };
                // With clipNum 4 the points sit at 1/4, 2/4 and 3/4 of the endpoint difference,
                // giving 5 points and 4 lines; clipNum 1 or less adds none and yields a single
                // line.
                for (var i = 0; i < clipNum - 1; ++i)
                {
                    //offset  
                    var xDis = (endpts[1].X - endpts[0].X) * (i + 1) / clipNum;
                    var yDis = (endpts[1].Y - endpts[0].Y) * (i + 1) / clipNum;
                    var zDis = (endpts[1].Z - endpts[0].Z) * (i + 1) / clipNum;
                    epointsOfNLC.Add(new XYZ(endpts[0].X + xDis, endpts[0].Y + yDis, endpts[0].Z + zDis));
                }
                // Only the endpoints are read, so a curved location is replaced by straight
                // chords.
                epointsOfNLC.Add(endpts[1]);
                //生成位置曲线列表  
                for (var i = 0; i < epointsOfNLC.Count - 1; ++i)
                {
                    var curve = Line.CreateBound(epointsOfNLC[i], epointsOfNLC[i + 1]);
                    newLCList.Add(curve);
                }
            }
            catch
            {
                var curve = mywall.Location as LocationCurve;
                newLCList.Add(curve.Curve);
            }


            return newLCList;
        }
    }
}
