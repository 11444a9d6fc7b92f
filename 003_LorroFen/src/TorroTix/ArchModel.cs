/*
 * Holds a Revit document, a linked DWG helper that starts null, and six layer-name properties that
 * callers can set but only code inside the class can read back.
 */
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;

namespace TorroTix
{
    public class ArchModel
    {
        Document m_doc;
        LinkedDwgHelper m_linkdwgHelper = null;
        public string GridLayer { private get; set; }
        public string AxisNameLayer { private get; set; }
        public string ColumnLayer { private get; set; }
        public string WallLayer { private get; set; }
        public string WinDoorLayer { private get; set; }
        public string RoomTextLayer { private get; set; }
    }

}
