using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace Autodesk.Revit.DB.LinkedDwg
{
    /// <summary>
    /// 选择CAD图纸上的图层：只能选导入的图纸，选中对象的图层名记入names
    /// </summary>
    public class CADLayerSelectionFilter : ISelectionFilter
    {
        protected readonly Document m_doc;
        protected readonly string m_dwgFile;
        protected readonly List<string> m_names;

        public CADLayerSelectionFilter(Document doc, string dwgFile, List<string> names)
        {
            m_doc = doc;
            m_dwgFile = dwgFile;
            m_names = names;
        }

        public bool AllowElement(Element elem)
        {
            return elem is ImportInstance;
        }

        public virtual bool AllowReference(Reference reference, XYZ position)
        {
            GeometryObject obj = (m_doc.GetElement(reference) as ImportInstance)?.GetGeometryObjectFromReference(reference);
            if (obj == null || !(obj is Curve || obj is PolyLine))
                return false;
            AddLayerName(obj);
            return true;
        }

        protected void AddLayerName(GeometryObject obj)
        {
            GraphicsStyle style = m_doc.GetElement(obj.GraphicsStyleId) as GraphicsStyle;
            if (style != null && !m_names.Contains(style.GraphicsStyleCategory.Name))
                m_names.Add(style.GraphicsStyleCategory.Name);
        }
    }

    /// <summary>
    /// 选择CAD图纸上的文字图层：只选文字和块
    /// </summary>
    public class CADTextLayerSelectionFilter : CADLayerSelectionFilter
    {
        public CADTextLayerSelectionFilter(Document doc, string dwgFile, List<string> names) : base(doc, dwgFile, names)
        {
        }

        public override bool AllowReference(Reference reference, XYZ position)
        {
            GeometryObject obj = (m_doc.GetElement(reference) as ImportInstance)?.GetGeometryObjectFromReference(reference);
            if (obj == null || obj is Curve || obj is PolyLine)
                return false;
            AddLayerName(obj);
            return true;
        }
    }
}

namespace TorroTix.Commands
{
    /// <summary>
    /// 只能选导入的CAD图纸
    /// </summary>
    public class DwgElementSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            return elem is ImportInstance;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }

    /// <summary>
    /// CAD图层(导入图纸类别的子类别)在视图中的可见性
    /// </summary>
    public static class LayerVisibility
    {
        static Category Layer(Document doc, ElementId categoryId, string layerName)
        {
            return Category.GetCategory(doc, categoryId).SubCategories.get_Item(layerName);
        }

        public static void SetLayerVisibility(this View view, ElementId categoryId, string layerName, bool visible)
        {
            Layer(view.Document, categoryId, layerName)?.set_Visible(view, visible);
        }

        /// <summary>图层在活动视图中是否已被设为可见</summary>
        public static bool IsLayerVisibilityOverridden(this ImportInstance inst, ElementId categoryId, string layerName)
        {
            Category layer = Layer(inst.Document, categoryId, layerName);
            return layer != null && layer.get_Visible(inst.Document.ActiveView);
        }

        public static Element ToElement(this ElementId id, Document doc)
        {
            return doc.GetElement(id);
        }

        public static void set_LayerVisibility(this ImportInstance inst, View view, ElementId categoryId, string layerName, bool visible)
        {
            view.SetLayerVisibility(categoryId, layerName, visible);
        }
    }
}

namespace TorroTix
{
    /// <summary>
    /// 只能选CAD图纸上的块
    /// </summary>
    public class DwgBlockFilter : Commands.DwgElementSelectionFilter
    {
        /// <summary>选块时也取块名</summary>
        public bool bFecthEntityName;
    }

    /// <summary>
    /// 只能选CAD图纸上的线和多段线
    /// </summary>
    public class DwgPolyLineFilter : Commands.DwgElementSelectionFilter
    {
    }

    /// <summary>
    /// 只能选CAD图纸上的填充
    /// </summary>
    public class DwgHatchFilter : Commands.DwgElementSelectionFilter
    {
        public UIApplication uiapplication;
    }
}
