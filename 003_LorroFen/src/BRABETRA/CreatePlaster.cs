using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Collections.Generic;
using System.Linq;

namespace BRABETRA
{
    class CreatePlaster
    {
        Document m_doc;
        PlasterData m_Data;
        List<Level> m_Levels;
        double m_dLen;           //墙长
        double m_dBeamWidth;     //梁宽
        double m_dFloorH;       //楼板厚
        public CreatePlaster(Autodesk.Revit.DB.Document doc)
        {
            m_doc = doc;
            m_Levels = new FilteredElementCollector(doc).OfClass(typeof(Level)).ToElements().Cast<Level>().ToList();
            // Ascending by elevation, so index 0 is the lowest level; OrderBy is stable, so equal
            // elevations keep collector order.
            m_Levels = m_Levels.OrderBy(f => f.ProjectElevation).ToList();

        }
    }
}
