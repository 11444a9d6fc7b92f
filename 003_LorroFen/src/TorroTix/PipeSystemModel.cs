using System;
using System.Collections.Generic;
using System.Windows.Forms;


using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;

namespace TorroTix
{
    /// <summary>
    /// Plain data record for one drawn pipe or duct segment; fields are public and filled directly
    /// by callers.
    /// </summary>
    public class PipeSegment
    {
        public ElementId PipeId;
        public int Type;
        public XYZ StartPt;
        public XYZ EndPt;
        public XYZ PointOnArc;
        public bool StartCanConnect;
        public bool EndCanConnnect;
        public int Index;
        /// <summary>
        /// A segment holds at most three upstream and three downstream neighbour indices; a fourth
        /// connection has no slot.
        /// </summary>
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

    public class PipeSystemModel
    {
        private Document m_doc;
        private LinkedDwgHelper m_linkdwgHelper;
        private int m_nType;
    }

    public class StruModel
    {
        private Document m_doc;
        private LinkedDwgHelper m_linkdwgHelper;
    }

    public class TextNode
    {
        public string Text;
        public XYZ Position;
        public double Angle;
    }

    public class TextModel
    {
        private Document m_doc;
        private LinkedDwgHelper m_linkdwgHelper;
        private List<TextNode> m_textNodeList;
    }

    public class CurveObject
    {
        public string Shape;
        public List<XYZ> Points;
    }

    public class WireModel
    {
        private Document m_doc;
        private LinkedDwgHelper m_linkdwgHelper;
        private List<CurveObject> m_CurveObjectList;
        /// <summary>
        /// Each family instance is paired with an Outline, an axis-aligned box given by its minimum
        /// and maximum points.
        /// </summary>
        private List<Tuple<FamilyInstance, Outline>> m_familyOutlineList;
    }
}
namespace RenroNor
{
    [Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public partial class ComputeClearHeightOfBeams : IExternalCommand
    {
    }
}
