/*
 * Selects the elements that match a picked element and stand above or below it, on the levels the
 * user ticks. ExecuteCommand builds a thin upright slab through the picked element's location that
 * spans every level and collects what intersects it. It keeps elements of the picked element's
 * category, and of its exact type when that type is a FamilySymbol. FormMultiLevelSelection then
 * lists the project's levels by elevation, and the indices checked there map onto that same
 * ordered list. Kept elements on the chosen levels become the current selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using Form = System.Windows.Forms.Form;
using Autodesk.Revit.DB.Events;
using System.Windows.Forms;


namespace MultilevelSelection
{
    [Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandMultilevelSel : Autodesk.Revit.UI.IExternalCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Delegates so the same work can run from a bare UIApplication.
            return ExecuteCommand(commandData.Application);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result ExecuteCommand(UIApplication uiApp)
        {
            #region//计算

            Document doc = uiApp.ActiveUIDocument.Document;
            Autodesk.Revit.UI.Selection.Selection sel = uiApp.ActiveUIDocument.Selection;

            Reference refer1 = null;
            try
            {
                // PickObject throws when the user cancels; the catch ends the command with
                // Succeeded.
                refer1 = sel.PickObject(ObjectType.Element);

            }
            catch
            {
                return Result.Succeeded;
            }


            Element ele = doc.GetElement(refer1);
            // If the document has no levels, the Min and Max calls below throw
            // InvalidOperationException on the empty sequence.
            var levels = new FilteredElementCollector(doc)
                .OfClass(typeof(Level))
                .WhereElementIsNotElementType()
                .ToElements();

            // When this is a FamilySymbol, matches must later share the exact type; otherwise the
            // category alone decides.
            ElementType type = doc.GetElement(ele.GetTypeId()) as ElementType;

            var elewithLev = from levelele in levels select new { element = levelele, level = doc.GetElement(levelele.Id) as Level };

            Location location = ele.Location;

            XYZ exz;
            XYZ enz;
            // A point location gives the same point for both ends; the nudge below separates them.
            if (location is LocationPoint)
            {
                LocationPoint lcP = (LocationPoint)location;
                exz = lcP.Point;
                enz = lcP.Point;
            }
            else
            {
                // A curve location, straight or curved, gives its curve's end points. An element with
                // neither, such as a floor or roof, gives the corners of its bounding box.
                Curve line = (location as LocationCurve)?.Curve;
                BoundingBoxXYZ box = ele.get_BoundingBox(null);
                exz = line != null ? line.GetEndPoint(0) : box.Min;
                enz = line != null ? line.GetEndPoint(1) : box.Max;
            }

            // Both points are nudged 0.01 ft along the direction from the project origin to each
            // point, not along the element. For example, (10,0,0) becomes (9.99,0,0). A point
            // location so gives a line long enough for Line.CreateBound.
            XYZ X1 = exz - exz.Normalize().Multiply(0.01);
            XYZ X2= enz + enz.Normalize().Multiply(0.01);
            // Elements on middle levels pad the slab by only 0.001 ft.
            XYZ  Y1= new XYZ(0, 0, -0.001),  Y2 = new XYZ(0, 0, 0.001);
            Level eleLevel = doc.GetElement(ele.LevelId) as Level;
            // Elevations are compared exactly. An element on the lowest level extends the slab 0.6
            // ft down and 0.1 ft up; one on the highest level gets 0.1 ft down and 0.6 ft up. With
            // a single level both tests hold, and the second wins.
            if (eleLevel != null && eleLevel.Elevation == elewithLev.Min(x => x.level.Elevation))
            {
                Y1 = new XYZ(0, 0, -0.6);
                Y2 = new XYZ(0, 0, 0.1);
            }
            if (eleLevel != null && eleLevel.Elevation == elewithLev.Max(x => x.level.Elevation))
            {
                Y1 = new XYZ(0, 0, -0.1);
                Y2 = new XYZ(0, 0, 0.6);
            }
            

            // The profile stands on X1–X2 from Y1 below the lowest level up to Y2 above the highest,
            // so the solid reaches the elements stacked at every level.
            double bottom = elewithLev.Min(x => x.level.Elevation) + Y1.Z, height = elewithLev.Max(x => x.level.Elevation) + Y2.Z - bottom;
            // Both base points are dropped to the slab's bottom elevation. With levels at 0 and 10
            // ft and the element on level 0, bottom is -0.6 ft and height is 10.7 ft.
            X1 = new XYZ(X1.X, X1.Y, bottom);
            X2 = new XYZ(X2.X, X2.Y, bottom);
            Line line1 = Line.CreateBound(new XYZ(X1.X, X1.Y, X1.Z + height), X1);
            Line line2 = Line.CreateBound(X2, new XYZ(X2.X, X2.Y, X2.Z + height));
            Line line3 = Line.CreateBound(X1, X2);
            Line line4 = Line.CreateBound(new XYZ(X2.X, X2.Y, X2.Z + height), new XYZ(X1.X, X1.Y, X1.Z + height));


            // Appended in this order, the four edges run head to tail around the rectangle, which
            // CurveLoop needs.
            CurveLoop curveLoop = new CurveLoop();
            curveLoop.Append(line1);
            curveLoop.Append(line3);
            curveLoop.Append(line2);
            curveLoop.Append(line4);

            List<CurveLoop> list = new List<CurveLoop>() { curveLoop };
            // The upright profile is extruded 0.1 ft sideways, square to X1–X2.
            XYZ direction = (X2 - X1).CrossProduct(XYZ.BasisZ);
            Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(list, direction, 0.1);

            // Gathers every non-type element whose solid geometry meets the slab.
            IEnumerable<Element>  ml = new FilteredElementCollector(doc).WhereElementIsNotElementType()
                  .WherePasses(new ElementIntersectsSolidFilter(solid))
                  .ToElements();

            List<Element> elementList = new List<Element>();

            foreach (Element el in ml)
            {
                // Doors are kept only when their family name contains "-M-"; every other category
                // passes.
                if (el.Category.Id.Equals(new ElementId(BuiltInCategory.OST_Doors)))
                {

                    if ((el as FamilyInstance).Symbol.Family.Name.Contains("-M-"))
                    {
                        elementList.Add(el);
                    }

                }
                else
                {

                    elementList.Add(el);

                }



            }
            ElementSet els = new ElementSet();
           
            bool Repetition_Check = false;

            foreach (Element elm in elementList)
            {

                // Either the element's own category or, for a family instance, its type's category
                // must equal the picked element's category.
                if ( (elm.Category!=null&& elm.Category.Id.Equals(ele.Category.Id))|| (elm is FamilyInstance && (elm as FamilyInstance).Symbol.Category.Id.Equals(ele.Category.Id)))
                {
                    if (type is FamilySymbol)
                    {
                        if (elm.GetTypeId() == ele.GetTypeId())
                        {
                            els.Insert(elm);
                        }
                    }
                    else
                    {
                        els.Insert(elm);
                    }

                }

            }

            // Nothing matched, so the command ends without showing the dialog.
            if (els.Size == 0)
            {
                return Result.Succeeded;
            }
            #endregion
   
            #region 楼层复选框
            // Pairs each kept element with its level; elements without one get null and are never
            // selected.
            var refelewithLev = from a in els.Cast<Element>() select new { element = a, level = doc.GetElement(a.LevelId) as Level };

            // The names go to the form in the same elevation order, so checked index i always maps
            // to levelList[i].
            List<Level> levelList = elewithLev.OrderBy(a => a.level.Elevation).Select(a => a.level).ToList();
            List<string> strings = levelList.Select(x => x.Name).ToList();
            FormMultiLevelSelection fmls = new FormMultiLevelSelection();
            fmls.stringlist = strings;
            fmls.ShowDialog();

            // formresult stays DialogResult.None when the form is closed with its close box, which
            // counts as cancel.
            if (fmls.formresult != DialogResult.OK)
            {
                return Result.Succeeded;
            }

            List<int> ints = fmls.selectIntList;
            ICollection<ElementId> selectids = new List<ElementId>();

            foreach (int i in ints)
            {
                Level level = levelList.ElementAt(i);

                foreach (var a in refelewithLev)
                {
                    // Levels are matched by Id, so only kept elements hosted on a checked level
                    // are selected.
                    if (a.level != null && a.level.Id == level.Id)
                    {
                        selectids.Add(a.element.Id);
                    }
                }
            }

            // SetElementIds replaces the current selection, so checking no level clears it.
            uiApp.ActiveUIDocument.Selection.SetElementIds(selectids);

            return Result.Succeeded;
            #endregion
        }
    }
    public class FormMultiLevelSelection : Form
    {
        /// <summary>
        /// stringlist must be set before ShowDialog, because Load adds each name to the list box in
        /// order.
        /// </summary>
        public List<string> stringlist;
        public System.Windows.Forms.DialogResult formresult;
        /// <summary>
        /// Built fresh on OK from the checked indices in ascending order; Cancel leaves whatever it
        /// held before, null on a new form.
        /// </summary>
        public List<int> selectIntList;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckedListBox checkedListBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button_AllChose;
        private System.Windows.Forms.Button button_AllNoChose;
        private System.Windows.Forms.Button button_Inverse;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Button button_Cancel;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FormMultiLevelSelection()
        {
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FormMultiLevelSelection_Load(object sender, EventArgs e)
        {
            foreach (string str in stringlist)
            {
                checkedListBox1.Items.Add(str);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void button_AllChose_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < checkedListBox1.Items.Count; i++)
            {
                checkedListBox1.SetItemChecked(i, true);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void button_AllNoChose_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < checkedListBox1.Items.Count; i++)
            {
                checkedListBox1.SetItemChecked(i, false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void button_Inverse_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < checkedListBox1.Items.Count; i++)
            {
                // Flips each item, so checked levels become unchecked and the rest become checked.
                if (checkedListBox1.GetItemChecked(i) == false)
                {
                    checkedListBox1.SetItemChecked(i, true);
                }
                else
                {
                    checkedListBox1.SetItemChecked(i, false);
                }

            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void button_OK_Click(object sender, EventArgs e)
        {
            formresult = DialogResult.OK;
            selectIntList = new List<int>();
            foreach (int i in checkedListBox1.CheckedIndices)
            {
                selectIntList.Add(i);

            }
            this.Close();



        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void button_Cancel_Click(object sender, EventArgs e)
        {
            formresult = DialogResult.Cancel;
            this.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMultiLevelSelection));
            this.checkedListBox1 = new System.Windows.Forms.CheckedListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.button_AllChose = new System.Windows.Forms.Button();
            this.button_AllNoChose = new System.Windows.Forms.Button();
            this.button_Inverse = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkedListBox1
            // 
            this.checkedListBox1.CheckOnClick = true;
            this.checkedListBox1.FormattingEnabled = true;
            this.checkedListBox1.Location = new System.Drawing.Point(15, 38);
            this.checkedListBox1.Name = "checkedListBox1";
            this.checkedListBox1.Size = new System.Drawing.Size(317, 182);
            this.checkedListBox1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(77, 15);
            this.label1.TabIndex = 1;
            this.label1.Text = "所示楼层：";
            // 
            // button_AllChose
            // 
            this.button_AllChose.Location = new System.Drawing.Point(354, 50);
            this.button_AllChose.Name = "button_AllChose";
            this.button_AllChose.Size = new System.Drawing.Size(96, 23);
            this.button_AllChose.TabIndex = 2;
            this.button_AllChose.Text = "全部选择";
            this.button_AllChose.UseVisualStyleBackColor = true;
            this.button_AllChose.Click += new System.EventHandler(this.button_AllChose_Click);
            // 
            // button_AllNoChose
            // 
            this.button_AllNoChose.Location = new System.Drawing.Point(354, 102);
            this.button_AllNoChose.Name = "button_AllNoChose";
            this.button_AllNoChose.Size = new System.Drawing.Size(96, 23);
            this.button_AllNoChose.TabIndex = 3;
            this.button_AllNoChose.Text = "全部不选";
            this.button_AllNoChose.UseVisualStyleBackColor = true;
            this.button_AllNoChose.Click += new System.EventHandler(this.button_AllNoChose_Click);
            // 
            // button_Inverse
            // 
            this.button_Inverse.Location = new System.Drawing.Point(354, 153);
            this.button_Inverse.Name = "button_Inverse";
            this.button_Inverse.Size = new System.Drawing.Size(96, 23);
            this.button_Inverse.TabIndex = 4;
            this.button_Inverse.Text = "反选";
            this.button_Inverse.UseVisualStyleBackColor = true;
            this.button_Inverse.Click += new System.EventHandler(this.button_Inverse_Click);
            // 
            // button_OK
            // 
            this.button_OK.Location = new System.Drawing.Point(108, 243);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(92, 23);
            this.button_OK.TabIndex = 5;
            this.button_OK.Text = "确认";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // button_Cancel
            // 
            this.button_Cancel.Location = new System.Drawing.Point(354, 243);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(96, 23);
            this.button_Cancel.TabIndex = 3;
            this.button_Cancel.Text = "取消";
            this.button_Cancel.UseVisualStyleBackColor = true;
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            // 
            // FormMultiLevelSelection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(488, 278);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Inverse);
            this.Controls.Add(this.button_AllNoChose);
            this.Controls.Add(this.button_AllChose);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkedListBox1);
            this.Name = "FormMultiLevelSelection";
            this.Text = "楼层多选工具";
            this.Load += new System.EventHandler(this.FormMultiLevelSelection_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion



    }
}
