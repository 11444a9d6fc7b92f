using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

namespace BRABETRA
{
    /// <summary>
    /// 批量建板：在对话框所选的各楼层上，沿每个房间的边界建一块所选类型的楼板
    /// </summary>
    public class FloorsManager
    {
        Document m_doc;
        public List<FloorType> m_floorTypes;
        public List<Level> m_levels;
        /// <summary>对话框确定时写入：楼板类型与楼层</summary>
        public FloorType m_floorType;
        public List<Level> m_selectedLevels = new List<Level>();

        public FloorsManager(ref ExternalCommandData commandData)
        {
            m_doc = commandData.Application.ActiveUIDocument.Document;
            m_floorTypes = new FilteredElementCollector(m_doc).OfClass(typeof(FloorType)).Cast<FloorType>().ToList();
            m_levels = LevelTools.getLevelsInOrder(m_doc);
        }

        public Result create_floor()
        {
            Transaction trans = new Transaction(m_doc, "批量建板");
            trans.Start();
            foreach (Room room in new FilteredElementCollector(m_doc).OfCategory(BuiltInCategory.OST_Rooms).OfType<Room>())
            {
                if (!m_selectedLevels.Any(l => l.Id == room.LevelId))
                    continue;
                // 房间的外边界为板边
                foreach (IList<BoundarySegment> loop in room.GetBoundarySegments(new SpatialElementBoundaryOptions()).Take(1))
                {
                    CurveArray profile = new CurveArray();
                    foreach (BoundarySegment segment in loop)
                        profile.Append(segment.GetCurve());
                    m_doc.Create.NewFloor(profile, m_floorType, room.Level, false);
                }
            }
            trans.Commit();
            return Result.Succeeded;
        }
    }
}
