/*
 * Backs the floor dialog that the command opens. It lists the host document's levels and takes a
 * height in millimetres. For each linked floor the command picked, it finds the host elements that
 * intersect a solid extruded from that floor's sketch for that height. The OK button stores each
 * floor's results in DataClass.mapIdToElementIds and sets DialogResult.OK, which the command then
 * reads. Helper methods measure bounding-box heights against a level and build bounding-box
 * filters, and their linked variants first move points into host coordinates through a Transform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI.Selection;

using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Architecture;

namespace NetHeightAnalysis
{
    public partial class NetHeightAnalysisFloorForm : Form
    {

        #region 字段及传入值
        public IntPtr mainWindowHandle = new IntPtr();//方法获取Revit的窗体句柄
        private Document LinkedDoc;                   //所有的Document
        private Transform trasf;                      //链接文件的trasf
        private List<ElementFilter> CatFilterList;         //类别Filter的类别列表   
        private IList<Reference> refs;                //传入的Reference列表
        private Dictionary<string, Level> mapNameToLevel;
        private Dictionary<ElementId, List<ElementId>> mapFloorIdToALLElementId;
        private Dictionary<string, ElementFilter> mapToCategoryFilter;
        // 链接模型楼板相关
        //要参考的标高，
        //参考标高以上净高是否超过这么高，是-要处理
        public Level level;
        /// <summary>
        /// Set by the OK button from textBox1, converted from millimetres to feet; it is the
        /// extrusion height of each floor's solid.
        /// </summary>
        public double UseHeight;
        //被处理过的构件id列表——标记时使用
        public List<ElementId> EleIds; 
        public ExternalEvent exevent { get; set; }    //外部事件
        private List<Level> levels;                       //所有标高的列表
        private List<ElementId> List;                     //连接文件楼板id的列表
        public UIApplication uiapp;                  //Document
        private Document doc;                         //CurrentDocument
        private ElementFilter FloorBoxfilter;              //当前楼板的FloorBoxfilter
        #endregion 字段及传入值

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Label label3;
        private SourceGrid.Grid grid1;
        public SourceGrid.Grid grid2;
        public System.Windows.Forms.Label label4;
        public System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button button2;
        public System.Windows.Forms.Label label6;
        public System.Windows.Forms.Label label7;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button3;

        #region -------------------------导地库平面图静高--------------------------

        private void TextBox1_KeyPress(object sender, KeyPressEventArgs e)
         
        {
            //输入检查，除进位的小数点两位计算，其他输入无效
            JudgeNumber Judge = new JudgeNumber();
            Judge.OnlyNumberInput(sender, e, false);
        }

        /// <summary>
        /// Runs when the form loads and fills treeView1 with one checkable node per Level in doc,
        /// named after the level and tagged with its ElementId.
        /// </summary>
        private void NetHeightAnalysisForm_Load(object sender, EventArgs e)
        {
            try
            {
                FilteredElementCollector levelCollector
                              = new FilteredElementCollector(doc);
                // The loop below still type-checks each element, so only Level instances become
                // nodes.
                levelCollector.OfCategory(BuiltInCategory.OST_Levels);
                this.treeView1.CheckBoxes = true;
                foreach (Element element in levelCollector)
                {
                    //筛选出标高
                    if (element is Level)
                    {
                        TreeNode roomNode = new TreeNode();
                        roomNode.Text = element.Name;
                        roomNode.Tag = element.Id;
                        treeView1.Nodes.Add(roomNode);
                    }
                }
            }
            catch (System.ApplicationException ex)
            {
                // Only ApplicationException is caught here; any other exception leaves Load.
                TaskDialog.Show("Revit", ex.Message);
            }
            if (DataClass.selectmode == Selectmode.Selectlink)
            {
                // With several picked references, LinkedDoc ends up as the document of the last
                // one; the cast relies on each reference pointing at a link instance, as the
                // picking filter requires.
                foreach (Reference reference in this.refs)
                {
                    RevitLinkInstance rli = doc.GetElement(reference.ElementId) as RevitLinkInstance;
                    LinkedDoc = rli.GetLinkDocument();
                }
            }

        }

        /// <summary>
        /// Uses the model bounding box (null view), so the value is in the element's own document
        /// coordinates; BoxMax works the same way.
        /// </summary>
        public double BoxMin(Element element) //构件的X,Y,Z轴最低点
        {
            BoundingBoxXYZ bounding = element.get_BoundingBox(null);
            double MinHeight = bounding.Min.Z;
            return MinHeight;
        }

        public double BoxMax(Element element) //构件的X,Y,Z轴最高点
        {
            BoundingBoxXYZ bounding = element.get_BoundingBox(null);
            double MaxHeight = bounding.Max.Z;
            return MaxHeight;
        }

        /// <summary>
        /// Values are in Revit internal feet. For example, an element top at 12.5 with the level's
        /// elevation at 3.0 gives 9.5.
        /// </summary>
        public double NetHeighttoLevel(Level l, Element e)//构件顶部到标高垂直距离
        {
            double height = BoxMax(e) - l.ProjectElevation;
            return height;
        }

        /// <summary>
        /// Gives the same value as NetHeighttoLevel with the arguments swapped: the bounding-box
        /// top minus the level's ProjectElevation.
        /// </summary>
        public double floorheight(Element e, Level l)
        {
            BoundingBoxXYZ bounding = e.get_BoundingBox(null);
            double MaxHeight = bounding.Max.Z;
            return (MaxHeight - l.ProjectElevation);
        }

        /// <summary>
        /// Moves the top corner into host coordinates before subtracting the level elevation; for a
        /// link raised by 10 feet, a top Z of 3 becomes 13, and a level at 4 gives 9.
        /// </summary>
        public double linkedfloorheight(Element e, Level l, Transform trasf)
        {
            // Side effect: every call replaces DataClass.MapEidToChange with an empty dictionary.
            DataClass.MapEidToChange = new Dictionary<ElementId, string>();
            BoundingBoxXYZ bounding = e.get_BoundingBox(null);
            double MaxHeight = trasf.OfPoint(bounding.Max).Z;
            return (MaxHeight - l.ProjectElevation);
        }

        /// <summary>
        /// Builds the volume above a floor: its sketch lines are joined into one loop, offset in
        /// the loop's plane and extruded along the plane normal for height feet, with all lookups
        /// made in the floor's own document.
        /// </summary>
        private Solid CreatSolidByFloor(Floor floor, double height)//绘制到构件顶部的实心
        {
            Reference reference = HostObjectUtils.GetTopFaces(floor as HostObject).FirstOrDefault();

            // Sketch lines are found as dependent elements of the floor in the OST_SketchLines
            // category, and their GeometryCurve values are handed to ToCurveLoop in that order.
            CurveLoop curveLoop = floor.GetDependentElements(new ElementCategoryFilter(BuiltInCategory.OST_SketchLines)).Select(x =>
                floor.Document.GetElement(x) as CurveElement).Select(y => y.GeometryCurve).ToList().ToCurveLoop();

            Face topFace = floor.Document.GetElement(reference).GetGeometryObjectFromReference(reference) as Face;

            CurveLoop curveLoop1 = topFace.GetEdgesAsCurveLoops().FirstOrDefault();

            XYZ vector = curveLoop.GetPlane().Normal;

            List<CurveLoop> curveLoops = new List<CurveLoop> { curveLoop };
            // Replaces the list with the offset loop alone; the 0.0015-foot offset is about 0.46
            // mm.
            curveLoops = new List<CurveLoop> { Autodesk.Revit.DB.CurveLoop.CreateViaOffset(curveLoop, 0.0015, vector) };

            // With the height from the OK button, 2400 mm becomes an extrusion of about 7.87 feet.
            Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoops, vector, height);

            return solid;
        }


        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The outline spans the element's bounding box, with the maximum corner moved by 0.0015 in
        /// X and Y and by 0.00015 in Z.
        /// </summary>
        private ElementFilter TopFaceBoxfilter(Element Ele, double Height)//SOLID过滤
        {
            BoundingBoxXYZ bounding = Ele.get_BoundingBox(null);
            Outline myOutLine = new Outline(bounding.Min, bounding.Max + new XYZ(0.0015, 0.0015, 0.00015));
            BoundingBoxIntersectsFilter box = new BoundingBoxIntersectsFilter(myOutLine);

            ElementFilter logicalAndFilter = box;

            return logicalAndFilter;
        }

        /// <summary>
        /// Transforms four corners of the linked box into host coordinates, grows an outline to
        /// enclose them, then widens the maximum corner; a box (0,0,0)-(10,5,1) moved by (100,0,0)
        /// gives (100,0,0)-(110.0015,5.0015,1.00015).
        /// </summary>
        private ElementFilter TopFaceBoxfilterlinked(Element Ele, double Height, Transform trasf)//SOLID过滤
        {
            BoundingBoxXYZ bounding = Ele.get_BoundingBox(null);
            XYZ p0 = trasf.OfPoint(bounding.Min);
            Outline myOutLine = new Outline(p0, p0);
            myOutLine.AddPoint(trasf.OfPoint(bounding.Max));
            myOutLine.AddPoint(trasf.OfPoint(new XYZ(bounding.Min.X, bounding.Max.Y, bounding.Min.Z)));
            myOutLine.AddPoint(trasf.OfPoint(new XYZ(bounding.Max.X, bounding.Min.Y, bounding.Max.Z)));
            myOutLine.MaximumPoint = myOutLine.MaximumPoint + new XYZ(0.0015, 0.0015, 0.00015);
            BoundingBoxIntersectsFilter box = new BoundingBoxIntersectsFilter(myOutLine);

            ElementFilter logicalAndFilter = box;

            return logicalAndFilter;
        }

        private void button2_Click(object sender, EventArgs e)
        {
            GetSelectRows getselectrows = new GetSelectRows();
            getselectrows.selectRows(grid2);
        }


        /// <summary>
        /// 确定：每块选中的链接楼板顶面以上净高(mm)范围内的本模型构件，记入DataClass.mapIdToElementIds
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            // textBox1 must hold a number, or double.Parse throws; dividing millimetres by 304.8
            // gives Revit's internal feet, so 3000 becomes about 9.84.
            UseHeight = double.Parse(textBox1.Text) / 304.8;
            foreach (Reference reference in this.refs)
            {
                // The link instance comes from the host document by ElementId, and the floor comes
                // from that link's document by LinkedElementId.
                Floor floor = (doc.GetElement(reference.ElementId) as RevitLinkInstance).GetLinkDocument().GetElement(reference.LinkedElementId) as Floor;
                // Collects every non-type element of the host document that intersects the floor's
                // solid; EleIds is overwritten for each floor, so after the loop it holds only the
                // last floor's ids.
                EleIds = new FilteredElementCollector(doc).WhereElementIsNotElementType().WherePasses(new ElementIntersectsSolidFilter(CreatSolidByFloor(floor, UseHeight))).ToElementIds().ToList();
                // The indexer adds or replaces, so picking the same floor twice leaves one entry.
                DataClass.mapIdToElementIds[floor.Id] = EleIds;
            }
            // Setting DialogResult closes the modal form, and this value is what the command
            // checks after ShowDialog.
            this.DialogResult = DialogResult.OK;
        }

        private void label6_Click(object sender, EventArgs e)
        {

        }

        private void button1_Click_1(object sender, EventArgs e)
        {
            // Copies the selected level node's text into textBox1; with no node selected, the box
            // keeps its text.
            var selectedNode = this.treeView1.SelectedNode;

            if (selectedNode != null)
                this.textBox1.Text = selectedNode.Text;
        }
        #endregion -------------------------导地库平面图--------------------------


        /// <summary>
        /// Win32 PostMessage queues a message for a window without waiting; SetLastError lets
        /// Marshal.GetLastWin32Error report why a zero return failed.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "PostMessage", SetLastError = true)]
        public static extern int PostMessage(IntPtr HWnd, uint Msg, int WParam, int LParam);

    }
}
