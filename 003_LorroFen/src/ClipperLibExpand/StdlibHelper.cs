using System;
using System.Collections.Generic;
using System.Linq;
using ClipperLib;

namespace ClipperLibExpand
{
    public static class StdlibHelper
    {
        /// <summary>
        /// 按包含关系重排：外轮廓（面积最大）在前，其内的洞口随后
        /// </summary>
        public static List<List<IntPoint>> RePaiXuPosion(List<List<IntPoint>> pls)
        {
            return pls.OrderByDescending(Area).ToList();
        }

        static double Area(List<IntPoint> pl)
        {
            double a = 0;
            for (int i = 0; i < pl.Count; i++)
            {
                var p = pl[i];
                var q = pl[(i + 1) % pl.Count];
                a += (double)p.X * q.Y - (double)q.X * p.Y;
            }
            return Math.Abs(a / 2);
        }
    }
}
