using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace MyFuntions_struct_class
{
    /// <summary>
    /// 一条线段：起点 pt1，终点 pt2
    /// </summary>
    public struct MyLine
    {
        public XYZ pt1;
        public XYZ pt2;

        public MyLine(XYZ pt1, XYZ pt2)
        {
            this.pt1 = pt1;
            this.pt2 = pt2;
        }

        public double Length()
        {
            return pt1.DistanceTo(pt2);
        }
    }

    public class MyFuntions
    {
        /// <summary>
        /// 点在线的哪一侧（平面内，沿 pt1→pt2 看）："L" 左侧，"R" 右侧，"O" 在线上
        /// </summary>
        public string PointOnLineWhichSide2D(XYZ point, MyLine line)
        {
            double cross = (line.pt2.X - line.pt1.X) * (point.Y - line.pt1.Y) - (line.pt2.Y - line.pt1.Y) * (point.X - line.pt1.X);
            if (Math.Abs(cross) < 1e-9)
                return "O";
            return cross > 0 ? "L" : "R";
        }

        /// <summary>
        /// 两点在平面内的距离
        /// </summary>
        public double PointToPoint2DDis(XYZ a, XYZ b)
        {
            return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
        }

        /// <summary>
        /// 把线段写到临时文件夹下的 name.txt（每行 x1,y1,z1,x2,y2,z2，毫米），用于检查轮廓；append 非 0 时追加
        /// </summary>
        public void TxtOutPutSingle(List<MyLine> lines, string name, int append)
        {
            Func<XYZ, string> mm = p => string.Join(",", new[] { p.X, p.Y, p.Z }.Select(v => Math.Round(v * 304.8, 3).ToString(System.Globalization.CultureInfo.InvariantCulture)));
            IEnumerable<string> text = (lines ?? new List<MyLine>()).Select(l => mm(l.pt1) + "," + mm(l.pt2));
            string file = Path.Combine(Path.GetTempPath(), name + ".txt");
            if (append != 0)
                File.AppendAllLines(file, text);
            else
                File.WriteAllLines(file, text);
        }

        /// <summary>
        /// 在墙的房间一侧底部做踢脚线（墙饰条）：距楼面 disFloor、离墙面 disWall；不用默认轮廓时用所选的轮廓族类型
        /// </summary>
        public WallSweep CreatWallSweep(Document doc, Wall wall, double disFloor, double disWall, FamilySymbol profile, bool isDefaultSweep, Level level)
        {
            WallSweepInfo info = new WallSweepInfo(WallSweepType.Sweep, false);
            info.Distance = disFloor;
            info.WallOffset = disWall;
            info.DistanceMeasuredFrom = DistanceMeasuredFrom.Base;
            if (!isDefaultSweep && profile != null)
                info.ProfileId = profile.Id;
            ElementId typeId = new FilteredElementCollector(doc).OfClass(typeof(ElementType)).OfCategory(BuiltInCategory.OST_Cornices).FirstElementId();
            return WallSweep.Create(wall, typeId, info);
        }
    }
}
