using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace BRABETRA
{
    /// <summary>
    /// 过梁、压顶与圈梁共用的族类型与单位工具
    /// </summary>
    public static class BRABETRAUtils
    {
        public static double MmToFeet(double mm)
        {
            return mm / 304.8;
        }

        public static double FeetToMm(double feet)
        {
            return feet * 304.8;
        }

        /// <summary>
        /// 按类与名称查找图元，找不到时返回null
        /// </summary>
        public static Element FindElement(Document doc, Type type, string name)
        {
            return new FilteredElementCollector(doc).OfClass(type).FirstOrDefault(e => e.Name == name);
        }

        /// <summary>
        /// 取族中名为“前缀+宽x高”(mm)的类型，没有时复制第一个类型并设宽b、高h；宽以英尺、高以毫米传入
        /// </summary>
        public static FamilySymbol CreateNewSymbol(Document doc, double width, double height, string familyName, string typePrefix)
        {
            Family family = FindElement(doc, typeof(Family), familyName) as Family;
            string name = typePrefix + Math.Round(FeetToMm(width)) + "x" + Math.Round(height);
            List<FamilySymbol> symbols = family.GetFamilySymbolIds().Select(id => doc.GetElement(id) as FamilySymbol).ToList();
            FamilySymbol symbol = symbols.FirstOrDefault(s => s.Name == name);
            if (symbol == null)
            {
                symbol = symbols[0].Duplicate(name) as FamilySymbol;
                symbol.LookupParameter("b").Set(width);
                symbol.LookupParameter("h").Set(MmToFeet(height));
            }
            if (!symbol.IsActive)
            {
                symbol.Activate();
            }
            return symbol;
        }

        /// <summary>
        /// 点是否已在点集中
        /// </summary>
        public static bool ExistPoints(XYZ point, List<XYZ> points)
        {
            return points.Any(p => p.IsAlmostEqualTo(point));
        }
    }

    /// <summary>
    /// 生成过梁、圈梁时连接几何的警告不弹出
    /// </summary>
    public class DisappearJoinGeoWarning : DeleteWarningMsg
    {
    }
}
