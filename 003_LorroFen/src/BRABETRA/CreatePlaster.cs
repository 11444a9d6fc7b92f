/*
 * Adds plaster for an element picked in a linked model: a straight wall gets a plaster wall along
 * each face, and anything else gets a plaster floor over its bounding-box footprint. Execute gets
 * the linked element and its box through CreateFoundationBed helpers and picks a base level from
 * the levels the constructor loaded. It then builds everything in one transaction. Use the
 * four-argument constructor, since Execute reads the transform, data and reference it sets.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Collections.Generic;
using System.Linq;

namespace BRABETRA
{
    /// <summary>
    /// 抹灰：链接中的墙两侧各一道抹灰墙，梁、楼板等底面一块抹灰楼板，厚度取对话框的值
    /// </summary>
    class CreatePlaster
    {
        Document m_doc;
        PlasterData m_Data;
        List<Level> m_Levels;
        double m_dLen;           //墙长
        double m_dBeamWidth;     //梁宽
        double m_dFloorH;       //楼板厚
        Transform m_transform;
        Reference m_reference;
        public CreatePlaster(Autodesk.Revit.DB.Document doc)
        {
            m_doc = doc;
            m_Levels = new FilteredElementCollector(doc).OfClass(typeof(Level)).ToElements().Cast<Level>().ToList();
            // Ascending order lets LastOrDefault in Execute find the highest level at or below the
            // element's bottom.
            m_Levels = m_Levels.OrderBy(f => f.ProjectElevation).ToList();

        }

        /// <summary>
        /// Chains to the first constructor so the level list is filled.
        /// </summary>
        public CreatePlaster(Document doc, Transform transform, PlasterData data, Reference reference) : this(doc)
        {
            m_transform = transform;
            m_Data = data;
            m_reference = reference;
        }

        public bool Execute()
        {
            Element ele = CreateFoundationBed.LinkedElement(m_doc, m_reference);
            XYZ min, max;
            // Returns false before any transaction opens if the project has no levels or no box is
            // found.
            if (m_Levels.Count == 0 || !CreateFoundationBed.LinkedBox(m_doc, m_transform, m_reference, out min, out max))
                return false;
            // The dialog gives millimetres, but Revit works in feet.
            double t = BRABETRAUtils.MmToFeet(m_Data.Thickness);
            // 底部所在的标高：不高于底面的最高标高，都高于时取最低标高
            Level level = m_Levels.LastOrDefault(l => l.ProjectElevation <= min.Z + 1e-6) ?? m_Levels[0];
            using (Transaction trans = new Transaction(m_doc, "抹灰"))
            {
                trans.Start();
                Wall wall = ele as Wall;
                Line line = wall == null ? null : (wall.Location as LocationCurve).Curve as Line;
                if (line != null)
                {
                    WallType type = CreateFoundationBed.TypeOf<WallType>(m_doc, "抹灰", m_Data.Thickness);
                    m_dLen = line.Length;
                    XYZ start = m_transform.OfPoint(line.GetEndPoint(0)), dir = m_transform.OfVector(line.Direction), normal = m_transform.OfVector(wall.Orientation);
                    foreach (int side in new[] { 1, -1 })
                    {
                        // Offsets by half the wall width plus half the plaster thickness, so each
                        // plaster wall lies against a face; a 200 mm wall with 20 mm plaster gives
                        // 110 mm.
                        XYZ p = start + normal * side * (wall.Width + t) / 2;
                        Wall.Create(m_doc, Line.CreateBound(p, p + dir * m_dLen), type.Id, level.Id, max.Z - min.Z, min.Z - level.Elevation, false, false);
                    }
                }
                else
                {
                    // 楼板的包围盒顶即板顶，板底再减板厚
                    Floor floor = ele as Floor;
                    // Non-floors use the whole box height, so max.Z minus it puts the plaster at
                    // the box bottom.
                    m_dFloorH = floor == null ? max.Z - min.Z : floor.FloorType.get_Parameter(BuiltInParameter.FLOOR_ATTR_DEFAULT_THICKNESS_PARAM).AsDouble();
                    // Z is zero here because the elevation is passed separately.
                    XYZ[] corners = { new XYZ(min.X, min.Y, 0), new XYZ(max.X, min.Y, 0), new XYZ(max.X, max.Y, 0), new XYZ(min.X, max.Y, 0) };
                    CreateFoundationBed.NewFloor(m_doc, corners, CreateFoundationBed.TypeOf<FloorType>(m_doc, "抹灰", m_Data.Thickness), level, max.Z - m_dFloorH);
                }
                trans.Commit();
            }
            return true;
        }
    }

    /// <summary>
    /// 抹灰对话框的数据：抹灰厚(mm)
    /// </summary>
    public class PlasterData
    {
        public double Thickness;
        public string LocationPath;
    }
}
