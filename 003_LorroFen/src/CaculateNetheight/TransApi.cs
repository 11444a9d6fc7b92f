using Autodesk.Revit.DB;
using System;

namespace CaculateNetheight
{
    /// <summary>
    /// 比较长度、点，取构件中心点
    /// </summary>
    static class TransApi
    {
        public static bool IsEqual(double a, double b)
        {
            return Math.Abs(a - b) < 1e-6;
        }

        public static bool IsEqual(XYZ a, XYZ b)
        {
            return a.IsAlmostEqualTo(b, 1e-6);
        }

        //包围盒中心
        public static XYZ GetCenterPoint(Element e)
        {
            BoundingBoxXYZ box = e.get_BoundingBox(null);
            return (box.Min + box.Max) / 2;
        }
    }
}
