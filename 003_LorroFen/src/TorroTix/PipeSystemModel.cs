/*
 * Provides data classes for pipe segments, text items and curve objects, plus builders that read a
 * drawing linked into the active view through LinkedDwgHelper and create Revit elements from it.
 * StruModel places beams along the curves of a chosen drawing layer. TextModel places one rotated
 * text note per stored TextNode. Each builder does its work inside its own Transaction on the
 * active document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;

namespace TorroTix
{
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

        /// <summary>生成时自动连接墙</summary>
        public static bool AutoConnectWall;

        /// <summary>
        /// 活动视图中的图纸；先做图纸帮助类的授权检查
        /// </summary>
        public StruModel(UIApplication uiapp)
        {
            // Both constructors take the document from the active UI document, and the helper is
            // bound to the view that is active at this moment.
            m_doc = uiapp.ActiveUIDocument.Document;
            m_linkdwgHelper = new LinkedDwgHelper(m_doc, m_doc.ActiveView);
        }

        /// <summary>
        /// Chains to the basic constructor and then runs beam generation at once, so building the
        /// object this way already changes the document.
        /// </summary>
        public StruModel(UIApplication uiapp, TransactionGroup transGroup) : this(uiapp)
        {
            CreateStruModel();
        }

        /// <summary>
        /// 沿梁图层上的线在活动视图的标高上生成梁(第一个结构框架类型)
        /// </summary>
        public void CreateStruModel()
        {
            // When beam generation is switched off, the method returns before any transaction is
            // opened, so nothing is created.
            if (!StruParas.Instance.GenBeam)
                return;
            // Takes the first structural framing type the collector returns and throws if the
            // project has none.
            FamilySymbol symbol = new FilteredElementCollector(m_doc).OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_StructuralFraming).Cast<FamilySymbol>().FirstOrDefault();
            if (symbol == null)
                throw new GeometryNotFoundException("项目中没有梁类型");
            // BeamLayerName holds an element id as text, and int.Parse throws if it is not
            // numeric; if that element is not a GraphicsStyle, a null layer name is passed to the
            // helper.
            GraphicsStyle style = m_doc.GetElement(new ElementId(int.Parse(StruParas.Instance.BeamLayerName))) as GraphicsStyle;
            using (Transaction trans = new Transaction(m_doc, "生成结构模型"))
            {
                trans.Start();
                // OfType<Curve> drops any result that is not a curve, and each remaining curve
                // becomes one beam on the active view's generated level.
                foreach (Curve curve in m_linkdwgHelper.GetLineArcPolyLines(style?.GraphicsStyleCategory.Name).OfType<Curve>())
                    m_doc.Create.NewFamilyInstance(curve, symbol, m_doc.ActiveView.GenLevel, Autodesk.Revit.DB.Structure.StructuralType.Beam);
                trans.Commit();
            }
        }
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

        /// <summary>生成的文字或房间标记的类型</summary>
        public ElementType m_RoomTagType;

        /// <summary>
        /// 活动视图中图纸的文字(块的文字)；先做图纸帮助类的授权检查
        /// </summary>
        public TextModel(UIApplication uiapp)
        {
            m_doc = uiapp.ActiveUIDocument.Document;
            m_linkdwgHelper = new LinkedDwgHelper(m_doc, m_doc.ActiveView);
            m_textNodeList = new List<TextNode>();
        }

        /// <summary>
        /// 在活动视图中按图纸文字的位置和角度生成文字
        /// </summary>
        public void CreateTextModel()
        {
            using (Transaction trans = new Transaction(m_doc, "生成文字"))
            {
                trans.Start();
                foreach (TextNode node in m_textNodeList)
                {
                    // m_RoomTagType must be set before this runs, because its Id is read for every
                    // note.
                    TextNote note = TextNote.Create(m_doc, m_doc.ActiveView.Id, node.Position, node.Text, m_RoomTagType.Id);
                    // A zero angle skips rotation; otherwise the note turns by Angle radians about
                    // a vertical axis through its insertion point.
                    if (node.Angle != 0)
                        ElementTransformUtils.RotateElement(m_doc, note.Id, Line.CreateBound(node.Position, node.Position + XYZ.BasisZ), node.Angle);
                }
                trans.Commit();
            }
        }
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
        private List<Tuple<FamilyInstance, Outline>> m_familyOutlineList;
    }
}
