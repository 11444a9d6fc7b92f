using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace LorroFen.ClipWall.ClipWallTool
{
    /// <summary>
    /// 剪断墙所用参数名
    /// </summary>
    public class WallParaNames
    {
        /// <summary>
        /// 墙线时间戳
        /// </summary>
        public string lineTime = "lineTime";
    }

    /// <summary>
    /// 剪断墙时读写墙及门窗信息
    /// </summary>
    public static class WallExtensions
    {
        static readonly WallParaNames paraNames = new WallParaNames();

        extension(Wall wall)
        {
            public WallParaNames ParaNames => paraNames;
        }

        public static (ElementId WallTypeId, ElementId LevelId) CreateWallSectionData(this Wall wall) => (wall.WallType.Id, wall.LevelId);

        public static Int64 GetTime(this Wall wall)
        {
            Int64.TryParse(wall.LookupParameter(paraNames.lineTime)?.AsString(), out var time);
            return time;
        }

        public static void SetParamInt64Value(this Wall wall, string name, Int64 value) => wall.LookupParameter(name)?.Set(value.ToString());

        /// <summary>
        /// 复制旧墙可写的同名参数值
        /// </summary>
        public static void RepeatElementParameter(this Wall wall, Wall oldWall)
        {
            foreach (Parameter oldPara in oldWall.Parameters)
            {
                var para = wall.LookupParameter(oldPara.Definition.Name);
                if (para == null || para.IsReadOnly || !oldPara.HasValue) continue;
                SuperBrushCommand.CopyParameterValue(oldPara, para);
            }
        }

        /// <summary>
        /// 顶部约束：顶部标高、顶部偏移、底部偏移
        /// </summary>
        public static IEnumerable<Tuple<ElementId, double, double>> GetTopConstraintList(this Wall wall)
        {
            var topLevelId = wall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).AsElementId();
            if (topLevelId == ElementId.InvalidElementId) yield break;
            yield return Tuple.Create(topLevelId, wall.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET).AsDouble(),
                wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble());
        }

        public static void SetTopConstraint(this Wall wall, ElementId topLevelId, double topOffset, double baseOffset)
        {
            wall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).Set(topLevelId);
            wall.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET).Set(topOffset);
            wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).Set(baseOffset);
        }

        public static Tuple<bool> GetLockState(this Wall wall) => Tuple.Create(wall.Pinned);

        public static void RemoveLockState(this Wall wall) => wall.Pinned = false;

        public static Curve GetLocationCurve(this Wall wall) => (wall.Location as LocationCurve).Curve;

        public static Location GetLocation(this FamilyInstance instance) => instance.Location;
    }
}
