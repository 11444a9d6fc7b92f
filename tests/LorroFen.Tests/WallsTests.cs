using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Xunit;

public class WallsTests
{
    const string Frame = "1\tLevel\tName=标高 1\tElevation=0\n2\tLevel\tName=标高 2\tElevation=3000\n3\tViewPlan\tName=标高 1\tLevel=1\n4\tView3D\tName={三维}\tActive=True\n"
        + "5\tWallType\tName=常规 - 200mm\n"
        + "6\tWall\tType=5\tLevel=1\tCurve=L(0,0,0;9000,0,0)\t@WALL_HEIGHT_TYPE:E=2\n"
        + "7\tWall\tType=5\tLevel=1\tCurve=L(9000,0,0;15000,0,0)\t@WALL_HEIGHT_TYPE:E=2\n"
        + "8\tWall\tType=5\tLevel=1\tCurve=L(0,6000,0;6000,6000,0)\t@WALL_HEIGHT_TYPE:E=2\n"
        + "9\tWall\tType=5\tLevel=1\tCurve=L(4000,-3000,0;4000,0,0)\t@WALL_HEIGHT_TYPE:E=2\n";

    /// <summary>The walls along y = 0, by their ends in millimetres.</summary>
    static string[] Run0(TestModel m) => new FilteredElementCollector(m.Doc).OfClass(typeof(Wall)).Cast<Wall>()
        .Select(w => ((LocationCurve)w.Location).Curve).Where(c => c.GetEndPoint(0).Y == 0 && c.GetEndPoint(1).Y == 0).OrderBy(c => c.GetEndPoint(0).X)
        .Select(c => $"{c.GetEndPoint(0).X * 304.8:0}-{c.GetEndPoint(1).X * 304.8:0}").ToArray();

    static Dialogs Answer(params string[] texts) => new Dialogs(f =>
    {
        var boxes = TestModel.Controls<TextBox>(f).OrderBy(b => b.Top).ToList();
        for (int i = 0; i < texts.Length; i++) boxes[i].Text = texts[i];
        TestModel.Press(f, "确定");
    });

    [Fact]
    public void AWallIsSplitIntoTheTypedNumberOfEqualPiecesThatKeepItsTop()
    {
        var m = TestModel.Of(Frame);
        TestModel.Pick(new[] { 6 });
        using (Answer("3"))
            Assert.Equal(Result.Succeeded, m.Run(new LorroFen.ClipWall.CmdByNumber()));
        Assert.Equal(new[] { "0-3000", "3000-6000", "6000-9000", "9000-15000" }, Run0(m));
        Assert.All(new FilteredElementCollector(m.Doc).OfClass(typeof(Wall)), w => Assert.Equal(2, w.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).AsElementId().IntegerValue));
    }

    [Fact]
    public void AWallIsSplitAtThePickedPointOrAtThePickedVerticalEdge()
    {
        var m = TestModel.Of(Frame);
        TestModel.Pick(new[] { 6 });
        HostPicks.Points.Enqueue(new XYZ(TestModel.Mm(2500), 0, 0));
        Assert.Equal(Result.Succeeded, m.Run(new LorroFen.ClipWall.CmdByPoint()));
        Assert.Equal(new[] { "0-2500", "2500-9000", "9000-15000" }, Run0(m));

        m = TestModel.Of(Frame);
        TestModel.Pick(new[] { 6 }, new[] { 9 });   // the first vertical edge of wall 9 stands at x = 4100
        using (Answer("2000"))
            Assert.Equal(Result.Succeeded, m.Run(new LorroFen.ClipWall.CmdByDistance()));
        Assert.Equal(new[] { "0-4100", "4100-9000", "9000-15000" }, Run0(m));
    }

    [Fact]
    public void SplittingByDistanceAndNumberGivesOneMorePieceThanTheNumberOnlyInA3DView()
    {
        var m = TestModel.Of(Frame);
        TestModel.Pick(new[] { 6 }, new[] { 9 });
        using (Answer("1000", "2"))
            Assert.Equal(Result.Succeeded, m.Run(new LorroFen.ClipWall.CmdByDisAndNum()));
        var pieces = new FilteredElementCollector(m.Doc).OfClass(typeof(Wall)).Cast<Wall>().Where(w => w.Id.IntegerValue > 9).Select(w => ((LocationCurve)w.Location).Curve).ToList();
        Assert.Equal(3, pieces.Count);
        Assert.True(pieces.First().GetEndPoint(0).IsAlmostEqualTo(XYZ.Zero) && pieces.Last().GetEndPoint(1).IsAlmostEqualTo(new XYZ(TestModel.Mm(9000), 0, 0)));
        Assert.Null(m.Doc.GetElement(new ElementId(6)));

        m = TestModel.Of(Frame.Replace("\tActive=True", "") );   // the plan is active
        Assert.Equal(Result.Failed, m.Run(new LorroFen.ClipWall.CmdByNumber()));
    }

    [Fact]
    public void CollinearWallsAreMergedIntoOneAfterYes()
    {
        var m = TestModel.Of(Frame);
        TestModel.Pick(new[] { 6, 7 });
        using (new Dialogs(f => TestModel.Press(f, "是")))
            Assert.Equal(Result.Succeeded, m.Run(new LorroFen.ConnectWall.CmdMultiWalls()));
        Assert.Equal(new[] { "0-15000" }, Run0(m));
        var merged = new FilteredElementCollector(m.Doc).OfClass(typeof(Wall)).Cast<Wall>().Single(w => w.Id.IntegerValue > 9);
        Assert.Equal(2, merged.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).AsElementId().IntegerValue);

        m = TestModel.Of(Frame);
        TestModel.Pick(new[] { 6, 8 });   // parallel, but on another line: the code groups them too
        using (new Dialogs(f => TestModel.Press(f, "否")))
            Assert.Equal(Result.Succeeded, m.Run(new LorroFen.ConnectWall.CmdMultiWalls()));
        Assert.Equal(4, new FilteredElementCollector(m.Doc).OfClass(typeof(Wall)).GetElementCount());
    }

    [Fact]
    public void TwoWallsMayJoinOnlyWhenTheyMeetAtARightAngle()
    {
        var m = TestModel.Of(Frame);
        TestModel.Pick(new[] { 6 }, new[] { 9 });
        Assert.Equal(Result.Succeeded, m.Run(new LorroFen.ConnectWall.CmdTwoWalls()));
        TestModel.Pick(new[] { 6 }, new[] { 8 });
        Assert.Equal(Result.Cancelled, m.Run(new LorroFen.ConnectWall.CmdTwoWalls()));
    }

    [Fact]
    public void GatedWallCommandsStopAtTheirCheckBeforeAnyPick()
    {
        var m = TestModel.Of(Frame);
        TestModel.Pick(new[] { 6 });
        using (new Dialogs())
            foreach (var command in new IExternalCommand[] { new CreateWallByGridCommand(), new NorviRen.BeamCutWallCommand(), new NorviRen.WallDimensionCommand() })
                Assert.Equal(Result.Cancelled, m.Run(command));
        Assert.Single(HostPicks.Elements);
    }

    [Fact]
    public void AWallIsBuiltBetweenTheGridsAroundThePickOnAGridUpToTheLevelAbove()
    {
        OTSetting.mConfigFilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid() + ".ini");
        var m = TestModel.Of(Frame.Replace("\tActive=True", "") + "20\tGrid\tName=A\tCurve=L(-1000,0,0;10000,0,0)\n"
            + "21\tGrid\tName=1\tCurve=L(0,-1000,0;0,7000,0)\n22\tGrid\tName=2\tCurve=L(4000,-1000,0;4000,7000,0)\n23\tGrid\tName=3\tCurve=L(8000,-1000,0;8000,7000,0)\n");
        TestModel.Pick(new[] { 20 });   // grid A, at its middle (x = 4500)
        string message = "";
        using (new Dialogs())
            Assert.Equal(Result.Succeeded, new CreateWallByGridCommand().CreateWalls(m.CommandData, ref message));
        var wall = new FilteredElementCollector(m.Doc).OfClass(typeof(Wall)).Cast<Wall>().Single(w => w.Id.IntegerValue > 23);
        var c = ((LocationCurve)wall.Location).Curve;
        Assert.Equal("8000-4000", $"{c.GetEndPoint(0).X * 304.8:0}-{c.GetEndPoint(1).X * 304.8:0}");
        Assert.Equal(1, wall.LevelId.IntegerValue);
        Assert.Equal(2, wall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).AsElementId().IntegerValue);
        System.IO.File.Delete(OTSetting.mConfigFilePath);
    }

    [Fact]
    public void StructuralWallsOfATypedHeightAreStructural()
    {
        OTSetting.mConfigFilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid() + ".ini");
        OTSetting.Write("CreateWallByGrid", "archiStruc", "1");
        OTSetting.Write("CreateWallByGrid", "top", "3");   // 3 m, no level
        var m = TestModel.Of(Frame.Replace("\tActive=True", "") + "20\tGrid\tName=A\tCurve=L(-1000,0,0;10000,0,0)\n"
            + "21\tGrid\tName=1\tCurve=L(0,-1000,0;0,7000,0)\n22\tGrid\tName=2\tCurve=L(4000,-1000,0;4000,7000,0)\n23\tGrid\tName=3\tCurve=L(8000,-1000,0;8000,7000,0)\n");
        TestModel.Pick(new[] { 20 });
        string message = "";
        using (new Dialogs())
            Assert.Equal(Result.Succeeded, new CreateWallByGridCommand().CreateWalls(m.CommandData, ref message));
        var wall = new FilteredElementCollector(m.Doc).OfClass(typeof(Wall)).Cast<Wall>().Single(w => w.Id.IntegerValue > 23);
        Assert.Equal(3000, wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble() * 304.8, 6);
        Assert.Equal(1, wall.get_Parameter(BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT).AsInteger());
        System.IO.File.Delete(OTSetting.mConfigFilePath);
    }

    [Fact]
    public void CollinearWallsAreDimensionedThroughTheirEndsAndTheWallsAcrossThem()
    {
        var m = TestModel.Of(Frame.Replace("\tActive=True", ""));
        TestModel.Pick(new[] { 6, 7 });
        HostPicks.Points.Enqueue(new XYZ(TestModel.Mm(3000), TestModel.Mm(1000), 0));
        string message = "";
        Assert.Equal(Result.Succeeded, new NorviRen.WallDimensionCommand().DimensionWalls(m.CommandData, ref message, new ElementSet()));
        var dim = new FilteredElementCollector(m.Doc).OfClass(typeof(Dimension)).Cast<Dimension>().Single();
        // wall 9 across wall 6 (the element), then the end faces of walls 6 and 7, on a line through the picked point
        var at = dim.References.Cast<Reference>().Select(r => (m.Doc.GetElement(r).GetGeometryObjectFromReference(r) as PlanarFace)?.Origin.X ?? ((LocationCurve)m.Doc.GetElement(r).Location).Curve.GetEndPoint(0).X);
        Assert.Equal(new[] { "4000", "0", "9000", "9000", "15000" }, at.Select(x => $"{x * 304.8:0}"));
        Assert.Equal("L(15000,1000,0;0,1000,0)", ModelFile.CurveText(dim.Curve));
    }

    [Fact]
    public void AWallTopIsLoweredToTheParallelBeamAbove()
    {
        var m = TestModel.Of(Frame + "10\tFamily\tName=梁\tCategory=OST_StructuralFraming\n11\tFamilySymbol\tName=300 x 600mm\tFamily=10\t@b:L=300\t@h:L=600\n"
            + "12\tFamilyInstance\tSymbol=11\tLevel=2\tCurve=L(0,0,3000;9000,0,3000)\tStructural=Beam\n");
        var wall = (Wall)m.Doc.GetElement(new ElementId(6));
        Assert.True(m.Make(d => new NorviRen.BeamCutWallCommand().BeamCutWall(d, wall)));
        Assert.Equal(-600, wall.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET).AsDouble() * 304.8, 6);
        Assert.False(m.Make(d => new NorviRen.BeamCutWallCommand().BeamCutWall(d, (Wall)d.GetElement(new ElementId(9)))));   // a beam across the wall is no top for it
    }

    [Fact]
    public void CropByLineReturnsAtOnceAndItsHelperCutsBeamsWhereLinesCrossThem()
    {
        var m = TestModel.Of(Frame + "10\tFamily\tName=梁\tCategory=OST_StructuralFraming\n11\tFamilySymbol\tName=300 x 600mm\tFamily=10\n"
            + "12\tFamilyInstance\tSymbol=11\tLevel=2\tCurve=L(0,0,3000;9000,0,3000)\tStructural=Beam\n");
        Assert.Equal(Result.Succeeded, m.Run(new CropByLine.CmdCropElem()));
        Assert.Single(new FilteredElementCollector(m.Doc).OfCategory(BuiltInCategory.OST_StructuralFraming).OfClass(typeof(FamilyInstance)));
        var lines = new[] { 6000, 3000, 9000 }.Select(x => Line.CreateBound(new XYZ(TestModel.Mm(x), -1, 0), new XYZ(TestModel.Mm(x), 1, 0))).ToList<Line>();
        m.Make(d => { new CropByLine.CropBeamByLine(d, d.GetElement(new ElementId(12)), lines).executeCrop(); return 0; });
        var beams = new FilteredElementCollector(m.Doc).OfCategory(BuiltInCategory.OST_StructuralFraming).OfClass(typeof(FamilyInstance))
            .Select(b => ((LocationCurve)b.Location).Curve).Select(c => $"{c.GetEndPoint(0).X * 304.8:0}-{c.GetEndPoint(1).X * 304.8:0}").OrderBy(s => s.Length).ThenBy(s => s);
        Assert.Equal(new[] { "0-3000", "3000-6000", "6000-9000" }, beams);   // the line at the beam's end cuts nothing
    }

    [Fact]
    public void CroppingACurvedBeamKeepsEachPieceOnItsArc()
    {
        var m = TestModel.Of(Frame + "10\tFamily\tName=梁\tCategory=OST_StructuralFraming\n11\tFamilySymbol\tName=300 x 600mm\tFamily=10\n");
        var arc = Arc.Create(new XYZ(TestModel.Mm(4000), 0, TestModel.Mm(3000)), TestModel.Mm(4000), 0, System.Math.PI, XYZ.BasisX, XYZ.BasisY);   // from x = 8000 over y = 4000 to x = 0
        var beam = m.Make(d => d.Create.NewFamilyInstance(arc, (FamilySymbol)d.GetElement(new ElementId(11)), (Level)d.GetElement(new ElementId(2)), Autodesk.Revit.DB.Structure.StructuralType.Beam));
        var lines = new[] { Line.CreateBound(new XYZ(TestModel.Mm(4000), 0, 0), new XYZ(TestModel.Mm(4000), TestModel.Mm(5000), 0)) }.ToList();
        m.Make(d => { new CropByLine.CropBeamByLine(d, beam, lines).executeCrop(); return 0; });
        var pieces = new FilteredElementCollector(m.Doc).OfCategory(BuiltInCategory.OST_StructuralFraming).OfClass(typeof(FamilyInstance))
            .Select(b => ((LocationCurve)b.Location).Curve).ToList();
        Assert.Equal(2, pieces.Count);
        Assert.All(pieces, c => Assert.True(c is Arc));   // halves of the arc, not its chords
    }
}
