using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Xunit;

public class BeamCutTests
{
    const string Levels = "1\tLevel\tName=标高 1\tElevation=0\n2\tLevel\tName=标高 2\tElevation=3000\n3\tViewPlan\tName=标高 1\tLevel=1\n"
        + "10\tFamily\tName=混凝土-矩形梁\tCategory=OST_StructuralFraming\n11\tFamilySymbol\tName=300 x 600mm\tFamily=10\t@b:L=300\t@h:L=600\n"
        + "12\tFamilySymbol\tName=200 x 400mm\tFamily=10\t@b:L=200\t@h:L=400\n";

    static string Ends(TestModel m, int id)
    {
        var c = ((LocationCurve)m.Doc.GetElement(new ElementId(id)).Location).Curve;
        return ModelFile.Point(c.GetEndPoint(0)) + ";" + ModelFile.Point(c.GetEndPoint(1));
    }

    static string[] Beams(TestModel m) => new FilteredElementCollector(m.Doc).OfCategory(BuiltInCategory.OST_StructuralFraming).OfClass(typeof(FamilyInstance))
        .Select(e => Ends(m, e.Id.IntegerValue)).OrderBy(s => s).ToArray();

    [Fact]
    public void ColumnsCutTheBeamsTheyMeet()
    {
        var m = TestModel.Of(Levels + "20\tFamily\tName=矩形柱\tCategory=OST_StructuralColumns\n21\tFamilySymbol\tName=500 x 500mm\tFamily=20\t@b:L=500\t@h:L=500\n"
            + "22\tFamilyInstance\tSymbol=21\tLevel=1\tPoint=3000,0,0\tStructural=Column\t@FAMILY_TOP_LEVEL_PARAM:E=2\n"
            + "30\tFamilyInstance\tSymbol=11\tLevel=2\tCurve=L(0,0,3000;6000,0,3000)\tStructural=Beam\n"
            + "31\tFamilyInstance\tSymbol=11\tLevel=2\tCurve=L(3000,4000,3000;3000,0,3000)\tStructural=Beam\n");
        TestModel.Pick(new[] { 22 });
        Assert.Equal(Result.Succeeded, new ColumnCutBeamCommand().CutBeams(m.CommandData));
        Assert.Equal("3000,4000,3000;3000,250,3000", Ends(m, 31));   // a beam ending in the column stops at its face
        Assert.Equal(new[] { "0,0,3000;3000,0,3000", "3000,0,3000;6000,0,3000", "3000,4000,3000;3000,250,3000" }, Beams(m));   // one through it is split at its point
    }

    [Fact]
    public void SecondaryBeamsAreCutAtTheTallerMainBeam()
    {
        var m = TestModel.Of(Levels + "30\tFamilyInstance\tSymbol=11\tLevel=2\tCurve=L(0,3000,3000;6000,3000,3000)\tStructural=Beam\n"
            + "31\tFamilyInstance\tSymbol=12\tLevel=2\tCurve=L(2000,0,3000;2000,6000,3000)\tStructural=Beam\n");
        TestModel.Pick(new[] { 30, 31 });
        string message = "";
        Assert.Equal(Result.Succeeded, new Crop_Beam.BeamCropCommand().CropBeams(m.CommandData, ref message));
        Assert.Null(m.Doc.GetElement(new ElementId(31)));
        Assert.Equal(new[] { "0,3000,3000;6000,3000,3000", "2000,0,3000;2000,2850,3000", "2000,3150,3000;2000,6000,3000" }, Beams(m));
    }

    [Fact]
    public void ABeamCutEarlierStillCutsTheBeamsPickedAfterIt()
    {
        var m = TestModel.Of(Levels + "13\tFamilySymbol\tName=150 x 300mm\tFamily=10\t@b:L=150\t@h:L=300\n"
            + "30\tFamilyInstance\tSymbol=11\tLevel=2\tCurve=L(0,3000,3000;6000,3000,3000)\tStructural=Beam\n"
            + "31\tFamilyInstance\tSymbol=12\tLevel=2\tCurve=L(2000,0,3000;2000,6000,3000)\tStructural=Beam\n"
            + "32\tFamilyInstance\tSymbol=13\tLevel=2\tCurve=L(0,1000,3000;4000,1000,3000)\tStructural=Beam\n");
        TestModel.Pick(new[] { 30, 31, 32 });   // 31 is cut at 30 before 32 meets a piece of it
        string message = "";
        Assert.Equal(Result.Succeeded, new Crop_Beam.BeamCropCommand().CropBeams(m.CommandData, ref message));
        Assert.Null(m.Doc.GetElement(new ElementId(32)));
        Assert.Equal(new[] { "0,1000,3000;1900,1000,3000", "0,3000,3000;6000,3000,3000", "2000,0,3000;2000,2850,3000", "2000,3150,3000;2000,6000,3000", "2100,1000,3000;4000,1000,3000" }, Beams(m));
    }
}

public class AlignTests
{
    // a wall along x (its outer face at y -100) and a 400 mm column 900 mm off it
    const string Model = "1\tLevel\tName=标高 1\tElevation=0\n3\tViewPlan\tName=标高 1\tLevel=1\n5\tWallType\tName=常规 - 200mm\tWidth=200\n"
        + "9\tWall\tType=5\tLevel=1\tCurve=L(0,0,0;6000,0,0)\t@WALL_USER_HEIGHT_PARAM:L=3000\n"
        + "20\tFamily\tName=矩形柱\tCategory=OST_StructuralColumns\n21\tFamilySymbol\tName=400 x 400mm\tFamily=20\t@b:L=400\t@h:L=400\n"
        + "22\tFamilyInstance\tSymbol=21\tLevel=1\tPoint=3000,-1000,0\tStructural=Column\n";

    static string At(TestModel m, int id)
    {
        var l = m.Doc.GetElement(new ElementId(id)).Location;
        return l is LocationPoint p ? ModelFile.Point(p.Point) : ModelFile.CurveText(((LocationCurve)l).Curve);
    }

    [Fact]
    public void ColumnsMoveOntoThePickedWallFace()
    {
        var m = TestModel.Of(Model);
        TaskDialog.Answer = d => TaskDialogResult.Yes;   // to the picked face
        TestModel.Pick(new[] { 9 }, new[] { 22 });
        HostPicks.Points.Enqueue(new XYZ(TestModel.Mm(3000), TestModel.Mm(-800), 0));   // the column's face towards the wall
        Assert.Equal(Result.Succeeded, new AlignColumnsToWall().AlignColumns(m.CommandData));
        Assert.Equal("3000,-300,0", At(m, 22));
    }

    [Fact]
    public void TheWallMovesOntoThePickedColumnFace()
    {
        var m = TestModel.Of(Model);
        TaskDialog.Answer = d => TaskDialogResult.Yes;   // its outer face
        TestModel.Pick(new[] { 22 }, new[] { 9 });
        Assert.Equal(Result.Succeeded, new AlignWallToColumns().AlignWalls(m.CommandData));
        Assert.Equal("L(0,-700,0;6000,-700,0)", At(m, 9));
        Assert.Equal("3000,-1000,0", At(m, 22));
    }
}
