using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Xunit;

public class GridsTests
{
    const string Net = "1\tLevel\tName=标高 1\tElevation=0\n3\tViewPlan\tName=标高 1\tLevel=1\n4\tGridType\tName=6.5mm 编号\n"
        + "5\tGrid\tName=1\tCurve=L(0,-1000,0;0,13000,0)\n6\tGrid\tName=2\tCurve=L(6000,-1000,0;6000,13000,0)\n"
        + "7\tGrid\tName=3\tCurve=L(12000,-1000,0;12000,13000,0)\n8\tGrid\tName=4\tCurve=L(18000,-1000,0;18000,13000,0)\n"
        + "9\tGrid\tName=A\tCurve=L(-1000,0,0;19000,0,0)\n10\tGrid\tName=B\tCurve=L(-1000,6000,0;19000,6000,0)\n12\tDimensionType\tName=线性尺寸标注样式\n";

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
    public void RectangularGridFormReadsSpansAndAsksForTheAngleOrStaysOnABadSpan()
    {
        var form = new ForGridNet(new List<string> { "6.5mm 编号" }, new List<string> { "线性尺寸标注样式" });
        bool stayed = false;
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
                TestModel.Press(f, "拾取角度");
            }
            else f.Close();   // the message about the bad span
        }))
            Assert.Equal(DialogResult.Retry, form.ShowDialog());
        Assert.True(stayed);
        Assert.Equal(new[] { "6000x2", "4500x1" }, form.xSpanUps.Select(s => s.span + "x" + s.repeat));
        Assert.Empty(form.xSpanDowns);
        Assert.Equal("6.5mm 编号", form.selectedGridHead);
        Assert.Equal(1, form.axisVerticalIncreaseOption);   // the lettering carries its own increase
    }

    [Fact]
    public void ArcGridFormAsksForTheBoundaryGridAndAnglesFollowTheChosenDirection()
    {
        var form = new ForGridArc(new List<string> { "6.5mm 编号" }, new List<string> { "线性尺寸标注样式" });
        using (new Dialogs(f => TestModel.Press(f, "拾取边界轴线")))
            Assert.Equal(DialogResult.Retry, form.ShowDialog());
        Assert.Equal(ForGridArc.InteractionMode.PickPoint, form.interactionMode);

        var down = new XYZ(0, -1, 0);
        Assert.Equal(270, VectorTool.GetVectorStartAngleForForm(down, PositiveAngle.CounterClock, System.Math.Atan(-1 / 1e-12)), 6);
        Assert.Equal(90, VectorTool.GetVectorStartAngleForForm(down, PositiveAngle.ClockWise, System.Math.Atan(-1 / 1e-12)), 6);
        Assert.Equal(180, VectorTool.GetVectorStartAngleForForm(new XYZ(-1, 0, 0), PositiveAngle.CounterClock, 0), 6);
        var arc = Arc.Create(XYZ.Zero, 10, 0, System.Math.PI / 2, XYZ.BasisX, XYZ.BasisY);
        Assert.True(VectorTool.CalculateArcTangetOutsideVector(new XYZ(-1, 0, 0), arc, new XYZ(10, 0, 0)).IsAlmostEqualTo(new XYZ(0, -1, 0)));   // away from the arc's middle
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
