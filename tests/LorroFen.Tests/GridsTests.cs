using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Xunit;

public class GridsTests
{
    /// <summary>A level with its plan, a grid type and a linear dimension type; no grids.</summary>
    const string Types = "1\tLevel\tName=标高 1\tElevation=0\n3\tViewPlan\tName=标高 1\tLevel=1\n4\tGridType\tName=6.5mm 编号\n12\tDimensionType\tName=线性尺寸标注样式\n";
    const string Net = Types
        + "5\tGrid\tName=1\tCurve=L(0,-1000,0;0,13000,0)\n6\tGrid\tName=2\tCurve=L(6000,-1000,0;6000,13000,0)\n"
        + "7\tGrid\tName=3\tCurve=L(12000,-1000,0;12000,13000,0)\n8\tGrid\tName=4\tCurve=L(18000,-1000,0;18000,13000,0)\n"
        + "9\tGrid\tName=A\tCurve=L(-1000,0,0;19000,0,0)\n10\tGrid\tName=B\tCurve=L(-1000,6000,0;19000,6000,0)\n";

    static string[] Names(TestModel m, params int[] ids) => ids.Select(id => m.Doc.GetElement(new ElementId(id)).Name).ToArray();

    static void Type(Form f, string text)
    {
        TestModel.Controls<TextBox>(f).Single().Text = text;
        TestModel.Press(f, "确定");
    }

    [Fact]
    public void RenamingAGridShiftsTheFollowingNamesUp()
    {
        var m = TestModel.Of(Net);
        TestModel.Pick(new[] { 6 });
        using (new Dialogs(f => Type(f, "3")))
            Assert.Equal(Result.Succeeded, m.Run(new GridRenameCommand()));
        Assert.Equal(new[] { "1", "3", "4", "5" }, Names(m, 5, 6, 7, 8));
    }

    [Fact]
    public void TwoPointDimensionRenumbersTheRunLeftInAndDimensionsIt()
    {
        var m = TestModel.Of(Net);
        TestModel.Pick(new[] { 5 }, new[] { 8 }, new[] { 7 });   // first, last, then one left out
        using (new Dialogs(f =>
        {
            TestModel.Controls<NumericUpDown>(f).Single().Value = 11;
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, m.Run(new GridTwoPointDimension()));
        Assert.Equal(new[] { "11", "12", "3", "13" }, Names(m, 5, 6, 7, 8));
        var dims = new FilteredElementCollector(m.Doc).OfClass(typeof(Dimension)).Cast<Dimension>().ToList();
        Assert.Equal("18000", dims.Single(d => d.Segments.Size == 0).ValueString);
        Assert.Equal(new[] { "6000", "12000" }, dims.Single(d => d.Segments.Size > 0).Segments.Cast<DimensionSegment>().Select(s => s.ValueString));
        Assert.Single(new FilteredElementCollector(m.Doc).OfClass(typeof(GridType)));   // the highlight type is gone again
    }

    [Fact]
    public void TwoPointDimensionTakesAShorterGridThatStartsBeyondThePickedOnes()
    {
        var m = TestModel.Of(Net.Replace("6\tGrid\tName=2\tCurve=L(6000,-1000,0;6000,13000,0)", "6\tGrid\tName=2\tCurve=L(6000,14000,0;6000,20000,0)"));
        TestModel.Pick(new[] { 5 }, new[] { 8 });
        using (new Dialogs(f =>
        {
            TestModel.Controls<NumericUpDown>(f).Single().Value = 11;
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, m.Run(new GridTwoPointDimension()));
        Assert.Equal(new[] { "11", "12", "13", "14" }, Names(m, 5, 6, 7, 8));
    }

    [Fact]
    public void TwoPointDimensionAsksBeforeTakingANameAnotherGridHolds()
    {
        var m = TestModel.Of(Net);
        TestModel.Pick(new[] { 5 }, new[] { 8 }, new[] { 7 });
        TaskDialog.Answer = d => TaskDialogResult.CommandLink1;   // rename the other grid
        using (new Dialogs(f => TestModel.Press(f, "确定")))
            Assert.Equal(Result.Succeeded, m.Run(new GridTwoPointDimension()));
        Assert.Equal(new[] { "1", "2", "3 1", "3" }, Names(m, 5, 6, 7, 8));
    }

    [Fact]
    public void SuffixGoesOnEveryPickedGridAndEachPickedGridCanBeRenamed()
    {
        var m = TestModel.Of(Net);
        TestModel.Pick(new[] { 9, 10 });
        using (new Dialogs(f => Type(f, "-1")))
            Assert.Equal(Result.Succeeded, m.Run(new cmd302()));
        Assert.Equal(new[] { "A-1", "B-1" }, Names(m, 9, 10));

        var names = new Queue<string>(new[] { "D", "2" });   // "2" is taken: the command stops there
        TestModel.Pick(new[] { 9, 10 });
        using (new Dialogs(f => Type(f, names.Dequeue())))
            Assert.Equal(Result.Succeeded, m.Run(new cmd303()));
        Assert.Equal(new[] { "D", "B-1" }, Names(m, 9, 10));
    }

    [Fact]
    public void GridNamesFollowTheirNumberAndLetterRules()
    {
        var m = TestModel.Of(Net);
        Assert.True(Utils.GridTools.HasNumberSufix("A12", out string prefix, out int number));
        Assert.Equal(("A", 12), (prefix, number));
        Assert.False(Utils.GridTools.HasNumberSufix("B", out prefix, out number));
        Assert.Equal(new[] { "2", "3", "4" }, Utils.GridTools.RetrieveGreaterGrid(m.Doc, null, 2, out string top).Select(g => g.Name));
        Assert.Equal("5", top);
        Assert.Equal(new[] { "A", "B" }, Utils.GridTools.RetrieveGreaterGrid(m.Doc, "A", out top).Select(g => g.Name));
        Assert.Equal("C", top);

        string[] skip = { "I", "O", "Z" };
        System.Func<int, string, int, string> next = (mode, name, option) =>
        {
            RectangularGridCommand.CalculateNextGridName(mode, ref name, skip, out string shown, option, "<", ">");
            return name + " " + shown;
        };
        Assert.Equal("J J", next(0, "H", 0));   // I is skipped
        Assert.Equal("B1 B1", next(0, "A1", 0));
        Assert.Equal("BA BA", next(1, "AA", 1));
        Assert.Equal("P <P>", next(2, "N", 0));   // O is skipped; only the custom mode wraps the name
    }

    [Fact]
    public void GatedGridCommandsStopAtTheLicenceCheck()
    {
        var m = TestModel.Of(Net);
        TestModel.Pick(new[] { 6 });
        using (new Dialogs())
        {
            Assert.Equal(Result.Cancelled, m.Run(new GridDeleteCommand()));
            Assert.Equal(Result.Cancelled, m.Run(new RectangularGridCommand()));
            Assert.Equal(Result.Cancelled, m.Run(new ArcGridCommand()));
        }
        Assert.Single(HostPicks.Elements);
        Assert.Equal(6, new FilteredElementCollector(m.Doc).OfClass(typeof(Grid)).Count());
    }

    [Fact]
    public void DeletingAGridMovesTheFollowingNamesDown()
    {
        var m = TestModel.Of(Net);
        TestModel.Pick(new[] { 6 });   // then Esc
        Assert.Equal(Result.Succeeded, new GridDeleteCommand().DeleteGrids(m.CommandData));
        Assert.Null(m.Doc.GetElement(new ElementId(6)));
        Assert.Equal(new[] { "1", "2", "3", "A", "B" }, Names(m, 5, 7, 8, 9, 10));
    }

    /// <summary>Each grid as "name:x,y" in whole millimetres, the middle of a line, the centre and radius of an arc.</summary>
    static string[] Grids(TestModel m) => new FilteredElementCollector(m.Doc).OfClass(typeof(Grid)).Cast<Grid>()
        .Select(g => g.Name + ":" + (g.Curve is Arc a ? Mm(a.Center) + " r" + System.Math.Round(a.Radius * 304.8) : Mm(g.Curve.Evaluate(0.5, true)))).ToArray();

    /// <summary>A form that the command shows again after its picks is answered 确定 then (the dialog sweep answers a form once).</summary>
    static void OkWhenShownAgain(Form f) => f.VisibleChanged += delegate { if (f.Visible) f.BeginInvoke((System.Action)(() => TestModel.Press(f, "确定"))); };

    static string Mm(XYZ p) => System.Math.Round(p.X * 304.8) + "," + System.Math.Round(p.Y * 304.8);

    /// <summary>Each dimension, a whole one as its length, a chain as its segments.</summary>
    static string[] Dims(TestModel m) => new FilteredElementCollector(m.Doc).OfClass(typeof(Dimension)).Cast<Dimension>()
        .Select(d => d.ValueString ?? string.Join(" ", d.Segments.Cast<DimensionSegment>().Select(s => s.ValueString))).ToArray();

    [Fact]
    public void RectangularGridIsMadeNamedDimensionedAndTurnedAsItsFormSays()
    {
        var m = TestModel.Of(Types);
        foreach (var p in new[] { XYZ.Zero, XYZ.BasisY, new XYZ(TestModel.Mm(1000), TestModel.Mm(2000), 0) })   // the angle (90°), then the corner
            HostPicks.Points.Enqueue(p);
        bool stayed = false;
        string message = "";
        using (new Dialogs(f =>
        {
            if (f is ForGridNet)
            {
                var boxes = TestModel.Controls<TextBox>(f).ToList();
                boxes[0].Text = "6000*2 4500";
                boxes[1].Text = "3000*x";
                TestModel.Press(f, "确定");
                stayed = f.Visible;
                boxes[1].Text = "";
                TestModel.Controls<ComboBox>(f).ElementAt(1).SelectedIndex = 1;   // rows lettered A, B … AA
                OkWhenShownAgain(f);   // after the angle's picks
                TestModel.Press(f, "拾取角度");
            }
            else f.Close();   // the message about the bad span
        }))
            Assert.Equal(Result.Succeeded, new RectangularGridCommand().CreateGrids(m.CommandData, ref message));
        Assert.True(stayed);
        // spans 6000 6000 4500 across, 6000 6000 up, from the corner (1000, 2000), then turned 90° about it
        Assert.Equal(new[] { "1:-5000,2000", "2:-5000,8000", "3:-5000,14000", "4:-5000,18500", "A:1000,10250", "B:-5000,10250", "C:-11000,10250" }, Grids(m));
        Assert.Equal(new[] { "16500", "6000 6000 4500", "16500", "6000 6000 4500", "12000", "6000 6000", "12000", "6000 6000" }, Dims(m));   // the whole and the chain on all four sides
    }

    [Fact]
    public void RectangularGridTurnsClockwiseWhenItsAngleIsPickedDownwards()
    {
        var m = TestModel.Of(Types);
        foreach (var p in new[] { XYZ.Zero, new XYZ(0, -1, 0), new XYZ(TestModel.Mm(1000), TestModel.Mm(2000), 0) })   // the angle (-90°), then the corner
            HostPicks.Points.Enqueue(p);
        string message = "";
        using (new Dialogs(f =>
        {
            OkWhenShownAgain(f);   // after the angle's picks
            TestModel.Press(f, "拾取角度");
        }))
            Assert.Equal(Result.Succeeded, new RectangularGridCommand().CreateGrids(m.CommandData, ref message));
        // spans 6000 6000 6000 across, 6000 6000 up, from the corner (1000, 2000), then turned 90° clockwise about it
        Assert.Equal(new[] { "1:7000,2000", "2:7000,-4000", "3:7000,-10000", "4:7000,-16000", "A:1000,-7000", "B:7000,-7000", "C:13000,-7000" }, Grids(m));
    }

    [Fact]
    public void ArcGridGoesOnFromTheBoundaryGridItsFormPicksNamedAndDimensioned()
    {
        var m = TestModel.Of(Net);
        TestModel.Pick(new[] { 5 });   // grid 1, which A and B cross 6000 apart
        foreach (var p in new[] { new XYZ(TestModel.Mm(1000), TestModel.Mm(-500), 0), new XYZ(0, TestModel.Mm(-6000), 0) })   // its lower end, to its right; then the centre
            HostPicks.Points.Enqueue(p);
        using (new Dialogs(f =>
        {
            var boxes = TestModel.Controls<TextBox>(f).ToList();
            boxes[4].Text = "5";   // rays 5, 6 …
            boxes[7].Text = "C";   // arcs C, D …
            OkWhenShownAgain(f);   // after the picks
            TestModel.Press(f, "拾取边界轴线");
        }))
            Assert.Equal(Result.Succeeded, new ArcGridCommand().CreateArcGrids(m.CommandData));
        // rays every 30° clockwise from grid 1 (at 90°), from 300 short of the inner arc to 1000 beyond the outer; arcs 6000 and 12000 round the centre
        Assert.Equal(new[] { "5:4675,2097", "6:8097,-1325", "7:9350,-6000", "C:0,-6000 r6000", "D:0,-6000 r12000" }, Grids(m).Skip(6));
        Assert.Equal(new[] { "6000", "6000" }, Dims(m));   // the start side's chain and whole, along ray 5
    }

    [Fact]
    public void AClockwiseArcGridInsertedAtItsEndSideHasItsCentreBackAlongTheLastRay()
    {
        var m = TestModel.Of(Types);
        HostPicks.Points.Enqueue(XYZ.Zero);   // the inner end of the last ray
        using (new Dialogs(f =>
        {
            var combos = TestModel.Controls<ComboBox>(f).ToList();
            combos[0].SelectedIndex = 0;   // clockwise
            combos[5].SelectedIndex = 3;   // 终止边内侧
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, new ArcGridCommand().CreateArcGrids(m.CommandData));
        // rays at 0°, -30°, -60° and -90°: the last runs down from the centre to the picked point
        Assert.Equal(new[] { "A:0,6000 r6000", "B:0,6000 r12000", "C:0,6000 r18000" }, Grids(m).Where(g => g.Contains(" r")));
    }

    [Fact]
    public void RenumberingNumbersThePickedGridsAndSwapsANumberInUse()
    {
        var m = TestModel.Of(Net + "20\tRoom\tName=客厅\tLevel=1\tPoint=1000,1000,0\n");
        TestModel.Pick(new[] { 20, 9 }, new[] { 10 });   // the room is not of the form's kind (轴线)
        Assert.Equal(Result.Succeeded, m.Run(new RenumberElementsCommand()));
        Assert.Equal(new[] { "A", "B", "3", "4", "1", "2" }, Names(m, 5, 6, 7, 8, 9, 10));   // 1 and 2 were in use: asked, then swapped
        Assert.Equal(2, m.TaskDialogs.Count);
    }
}
