/*
 * Revit external command that shades the outline of each picked floor or room with a filled region
 * coloured and labelled by the clear height above it. Execute reads options from a dialog, ORs the
 * category filters held in the shared DTLData dictionary, and has the user pick floors or rooms
 * through one of six selection filters. Picks come from the host or from linked models. For each
 * pick it collects host elements in a box above the base level, measures the lowest one's bottom,
 * then draws and colours a region. TreeNodeSelect copies a tree node's check state down two
 * levels, and FloorMethod tests a floor for an upward-facing planar face.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CaculateNetheight
{ 
    [Transaction(TransactionMode.Manual)]
    public partial class CommmadCaculate : IExternalCommand
    {
        private Document doc;//项目文档
        private Autodesk.Revit.ApplicationServices.Application app;

        //选项类
        private DTLOptions DTLOptions { get; set; }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            doc = uidoc.Document;
            app = commandData.Application.Application;
            using (FormCaculate form = new FormCaculate())
            {
                if (form.ShowDialog() != DialogResult.OK) return Result.Cancelled;
                DTLOptions = form.Options;
            }
            // The dictionary's values are read only after the dialog closes, so by then it must
            // hold at least one category filter; its keys are not used here.
            List<ElementFilter> filters = DTLData.mapToCategoryFilter.Values.ToList();
            if (filters.Count == 0)
            {
                message = "未选择构件类别";
                return Result.Cancelled;
            }
            // A single filter is used as it is, while several are ORed so an element in any chosen
            // category passes.
            ElementFilter catfilter = filters.Count == 1 ? filters[0] : new LogicalOrFilter(filters);
            bool both = DTLOptions.isfloor && DTLOptions.isroom;
            // Link mode picks the linked variants. With both flags set the combined filter is
            // used, otherwise the room filter if isroom is set, and the floor filter in every
            // other case, including when neither flag is set.
            ISelectionFilter pickfilter = DTLOptions.boollinkcheck
                ? (both ? new SelectBothFilterLink() : DTLOptions.isroom ? (ISelectionFilter)new SelectRoomFilterLink() : new SelectFloorFilterLink())
                : (both ? new SelectBothFilter() : DTLOptions.isroom ? (ISelectionFilter)new SelectRoomFilter() : new SelectFloorFilter());
            IList<Reference> refs;
            try
            {
                // LinkedElement lets the user pick inside a link. Pressing Esc throws
                // OperationCanceledException, which ends the command as Cancelled.
                refs = uidoc.Selection.PickObjects(DTLOptions.boollinkcheck ? ObjectType.LinkedElement : ObjectType.Element, pickfilter, "选择楼板或房间");
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return Result.Cancelled;
            }
            // Every region uses the first FilledRegionType found in the document and the
            // document's default text note type.
            ElementId filltypeid = new FilteredElementCollector(doc).OfClass(typeof(FilledRegionType)).FirstElementId();
            ElementId texttypeid = doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);
            foreach (Reference r in refs)
            {
                //链接中的楼板、房间取链接文档和变换
                Transform trans = Transform.Identity;
                // In link mode the reference resolves in the host to the RevitLinkInstance, so
                // LinkedElementId is then looked up in that link's document.
                Element e = doc.GetElement(r);
                Document edoc = doc;
                if (DTLOptions.boollinkcheck)
                {
                    RevitLinkInstance link = e as RevitLinkInstance;
                    trans = link.GetTransform();
                    edoc = link.GetLinkDocument();
                    e = edoc.GetElement(r.LinkedElementId);
                }
                //楼板取顶面，房间取底面
                double basez = e is Floor ? trans.OfPoint(e.get_BoundingBox(null).Max).Z : DTLOptions.boollinkcheck ? boxminlink(e, trans) : boxmin(e);
                // Builds a spatial filter over the floor's top face or the room's bottom face,
                // reaching up by toplimitheight. The linked versions take the transform to place
                // it in host space.
                ElementFilter boxfilter = e is Floor
                    ? (DTLOptions.boollinkcheck ? BLLGetBoxOrSolidUp.TopFaceBoxfilterLink(e, DTLOptions.toplimitheight, trans) : BLLGetBoxOrSolidUp.TopFaceBoxfilter(e, DTLOptions.toplimitheight))
                    : (DTLOptions.boollinkcheck ? BLLGetBoxOrSolidUp.BottomFaceBoxfilterLink(e, DTLOptions.toplimitheight, trans) : BLLGetBoxOrSolidUp.BottomFaceBoxfilter(e, DTLOptions.toplimitheight));
                //上方构件的最低点减去楼板顶（房间底）为净高，低于下限的不计
                List<double> heights = new FilteredElementCollector(doc).WhereElementIsNotElementType().WherePasses(catfilter).WherePasses(boxfilter)
                    .Where(o => o.Id != e.Id).Select(o => boxmin(o) - basez).Where(h => h >= DTLOptions.bottomlimitheight).ToList();
                // The clear height is the smallest remaining gap. For example, basez 10 ft and a
                // beam bottom at 18 ft gives 8 ft. When no element qualifies, double.MaxValue
                // stands for "nothing below the top limit".
                double height = heights.Count > 0 ? heights.Min() : double.MaxValue;
                // Internal feet are shown in millimetres by multiplying by 304.8, so 8 ft is
                // labelled 净高2438. With no hit, the label shows the top limit instead.
                string text = heights.Count > 0 ? "净高" + Math.Round(height * 304.8) : "净高>" + Math.Round(DTLOptions.toplimitheight * 304.8);
                // In link mode the boundary loops come from the linked element and are placed with
                // the link transform.
                IList<CurveLoop> loops = DTLOptions.boollinkcheck ? BLLPaintRegion.getCurveLoopsfromRoomOrFloorLink(e, edoc, trans) : BLLPaintRegion.getCurveLoopsfromRoomOrFloor(e, edoc);
                FilledRegion region = BLLPaintRegion.paintRegionByLoops(loops, doc, filltypeid, texttypeid, text);
                // Each picked element gets its own transaction, so overrides made for earlier
                // picks stay committed even if a later pick fails.
                Transaction tran = new Transaction(doc, "净高着色");
                tran.Start();
                // The colour override applies only to the view that is active when the command
                // runs.
                doc.ActiveView.SetElementOverrides(region.Id, new OverrideGraphicSettings().SetProjectionFillColor(getcolor(height, DTLOptions.toplimitheight, DTLOptions.color)));
                tran.Commit();
            }
            return Result.Succeeded;
        }

        //取包围盒最小点高度
        private double boxmin(Element e)
        {
            // Passing null asks for the model-space bounding box, not one clipped to a view.
            return e.get_BoundingBox(null).Min.Z;
        }

        //取链接包围盒最小点高度
        private double boxminlink(Element e, Transform trans)
        {
            // The link transform's scale is taken from its X basis length.
            return e.get_BoundingBox(null).Min.Z * trans.BasisX.GetLength();
        }

        //获取颜色
        private Color getcolor(double h, double limit,Color color)
        {
            // Bands are taken from the limit. With a limit of 9 ft, 2 ft gives green, 5 ft yellow
            // and 8 ft red. Anything above the limit, including the double.MaxValue used for "no
            // hit", gets the colour from the options.
            if (h <= limit / 3)
            {
                return new Color(0,255, 0);
            }
            else if (h <= limit * 2 / 3)
            {
                return new Color(255, 255, 0);
            }
            else if (h <= limit)
            {
                return new Color(255,0, 0);
            }
            else
            {
                return color;
            }
        }
    }
    //拾取的第一类
    class SelectFloorFilter : ISelectionFilter
    {

        /// <summary>
        /// Accepts only Floor instances picked in the active document.
        /// </summary>
        public bool AllowElement(Element elem)
        {
            return elem is Floor;
        }

        /// <summary>
        /// Rejecting every sub-element reference means picks are whole elements, never faces or
        /// edges.
        /// </summary>
        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
    //拾取的第二类
    class SelectRoomFilter : ISelectionFilter
    {

        public bool AllowElement(Element elem)
        {
            // Rooms are matched by category id, not by class.
            return elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Rooms;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
    //拾取的第三类
    class SelectBothFilter : ISelectionFilter
    {

        public bool AllowElement(Element elem)
        {
            return elem is Floor || elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Rooms;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
    //拾取的链接第一类
    class SelectFloorFilterLink : ISelectionFilter
    {

        /// <summary>
        /// Remembers the link instance last passed to AllowElement. AllowReference needs it set by
        /// that earlier call to open the right link document.
        /// </summary>
        Autodesk.Revit.DB.RevitLinkInstance m_currentInstance;
        public bool AllowElement(Element e)
        {

            this.m_currentInstance = e as RevitLinkInstance;
            // Any link instance is allowed here so the pick can go down into its elements; the
            // real floor test is in AllowReference.
            return e is RevitLinkInstance;

        }

        public bool AllowReference(Reference refer, XYZ point)
        {



            // The linked element is looked up in the link's own document, because its id has no
            // meaning in the host.
            Document doc = this.m_currentInstance.GetLinkDocument();
            Element element = doc.GetElement(refer.LinkedElementId);
            if (element is Floor)
            {
                return true;
            }


            return false;
        }

        public SelectFloorFilterLink() : base()
        { }

    }
    /// <summary>
    /// Same two-step link filtering as the floor version, but the linked element must be in the
    /// Rooms category.
    /// </summary>
    class SelectRoomFilterLink : ISelectionFilter
    {

        Autodesk.Revit.DB.RevitLinkInstance m_currentInstance;
        public bool AllowElement(Element e)
        {

            this.m_currentInstance = e as RevitLinkInstance;
            return e is RevitLinkInstance;

        }

        public bool AllowReference(Reference refer, XYZ point)
        {



            Document doc = this.m_currentInstance.GetLinkDocument();
            Element element = doc.GetElement(refer.LinkedElementId);
            if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Rooms)
            {
                return true;
            }

            return false;
        }

        public SelectRoomFilterLink() : base()
        { }

    }

    /// <summary>
    /// Accepts a linked element if it is a Floor or in the Rooms category, using the remembered
    /// link instance.
    /// </summary>
    class SelectBothFilterLink : ISelectionFilter
    {

        Autodesk.Revit.DB.RevitLinkInstance m_currentInstance;
        public bool AllowElement(Element e)
        {

            this.m_currentInstance = e as RevitLinkInstance;
            return e is RevitLinkInstance;

        }

        public bool AllowReference(Reference refer, XYZ point)
        {
            Document doc = this.m_currentInstance.GetLinkDocument();
            Element element = doc.GetElement(refer.LinkedElementId);
            if (element is Floor || element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Rooms)
            {
                return true;
            }
            return false;
        }

        public SelectBothFilterLink() : base()
        { }

    }
    //判断是否为水平面
    static class FloorMethod
    {
        /// <summary>
        /// Uses the first solid that has faces, counting invisible geometry too. With no such solid
        /// the result is false.
        /// </summary>
        public static bool IsUpPlaneHorizen(this Floor floor)
        {
            //获取几何体
            var geo = floor.get_Geometry(new Options() { IncludeNonVisibleObjects = true })
                .Where(g => g is Solid)
                .Cast<Solid>()
                .FirstOrDefault(g => g.Faces.Size > 0);
            //几何体无面，返回false
            if (null == geo || geo.Faces.Size <= 0)
            {
                return false;
            }
            //遍历面，求法向量，法向量相等返回true
            foreach (Face face in geo.Faces)
            {
                PlanarFace p_F = face as PlanarFace;
                if (null != p_F)
                {
                    // Any planar face whose normal points straight up, within Revit's default
                    // tolerance, makes the result true. A solid with no such face counts as not
                    // horizontal.
                    if (p_F.Normal.IsAlmostEqualTo(XYZ.BasisZ))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
    /// <summary>
    /// Holds the category filters in a static dictionary that lives across commands, so whatever
    /// was stored earlier is reused by the next run.
    /// </summary>
    class DTLData
    {
        public static Dictionary<string, ElementFilter> mapToCategoryFilter { get; set; }
    }
    //拾取链接中的构件或当前文档的构件
    public enum LinkMode { Current, Link }
    //选项类
    public class DTLOptions
    {
        /// <summary>
        /// Both limits are in Revit internal feet, as the 304.8 mm conversion in the label shows.
        /// Gaps below bottomlimitheight are ignored, and the search box reaches up by
        /// toplimitheight.
        /// </summary>
        public double toplimitheight { get; set; }
        public double bottomlimitheight { get; set; }
        public LinkMode linkmode { get; set; }
        public bool isfloor { get; set; }
        public bool isroom { get; set; }
        /// <summary>
        /// Decides whether picking, base heights and boundary loops work on linked elements or on
        /// host elements.
        /// </summary>
        public bool boollinkcheck { get; set; }
        /// <summary>
        /// Fill colour for picks where nothing was found within the top limit, or the gap exceeds
        /// it.
        /// </summary>
        public Color color { get; set; }
    }
    class TreeNodeSelect
    {
        /// <summary>
        /// Pushes the node's check state to its children and their children; levels deeper than
        /// that are not touched here.
        /// </summary>
        public static void newTreeNodeSelect(Object sender, TreeViewEventArgs e)
        {
            if (e.Node.Nodes.Count != 0)
            {
                foreach (TreeNode i in e.Node.Nodes)
                {



                    // Each child takes the parent's state.
                    if (e.Node.Checked == true)
                    {
                        i.Checked = true;
                    }

                    else
                    {
                        i.Checked = false;
                    }

                    if (i.Nodes.Count != 0)
                    {


                        foreach (TreeNode a in i.Nodes)
                        {

                            // The grandchild copies the child, which was just set equal to the
                            // parent, so all three levels match.
                            if (i.Checked == true)
                            {
                                a.Checked = true;
                            }

                            else
                            {
                                a.Checked = false;
                            }
                        }
                    }
                }
            }
        }
    }
}
