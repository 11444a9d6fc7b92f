/*
 * Defines a record for one cable tray segment and a class that, when constructed, takes the active
 * Revit document and builds a linked DWG helper for that document's active view. The segment's
 * fields hold endpoints, a point on an arc, connectability flags, an index, three up and three
 * down indices, and size values.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;

namespace TorroTix
{
    public class CableTraySegment
    {
        /// <summary>
        /// CableTrayId is set to null explicitly, and the XYZ points also default to null, so they
        /// must be checked before use.
        /// </summary>
        public ElementId CableTrayId = null;
        public int Type;
        public XYZ StartPt;
        public XYZ EndPt;
        public XYZ PointOnArc;
        public bool StartCanConnect;
        public bool EndCanConnnect;
        public int Index;
        public int UpIndex1;
        public int UpIndex2;
        public int UpIndex3;
        public int DownIndex1;
        public int DownIndex2;
        public int DownIndex3;
        public double Width;
        public double Height;
        public double Diameter;
        public double Offset;
    }
    public class CableTraySystem
    {
        Document m_doc;
        LinkedDwgHelper m_linkdwgHelper = null;

        /// <summary>
        /// Chains to the three-argument constructor with measure set to false.
        /// </summary>
        public CableTraySystem(UIApplication uiapp, TransactionGroup transGroup) : this(uiapp, transGroup, false)
        {
        }

        /// <summary>
        /// 活动视图中的图纸；先做图纸帮助类的授权检查。measure为true时只测量，不生成
        /// </summary>
        public CableTraySystem(UIApplication uiapp, TransactionGroup transGroup, bool measure)
        {
            // ActiveUIDocument is dereferenced directly, so a document must be open in the UI.
            m_doc = uiapp.ActiveUIDocument.Document;
            // The helper receives the view active at this moment, so switching views later leaves
            // it bound to the same view.
            m_linkdwgHelper = new LinkedDwgHelper(m_doc, m_doc.ActiveView);
        }
    }
}
