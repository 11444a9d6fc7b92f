using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Xunit;

public class MepTests
{
    [Fact]
    public void PipeBendingShowsItsSettingsThenStopsAtTheLicenceCheck()
    {
        var m = new TestModel(TestModel.ExampleModel);
        int shown = 0;
        using (new Dialogs(f => { if (f is MiraDor.Data.mainForm) shown++; else f.Close(); }))
            Assert.Equal(Result.Failed, m.Run(new PipeBend.PipeBend()));
        Assert.Equal(1, shown);
    }
    [Fact]
    public void PipeIsBentUpBetweenThePickedPoints()
    {
        var m = TestModel.Of("1\tLevel\tName=标高 1\tElevation=0\n30\tPipeSegment\tName=钢管\n31\tPipeType\tName=标准\tSegment=30\n"
            + "33\tPipe\tType=31\tLevel=1\tCurve=L(0,0,3000;6000,0,3000)\n");
        TestModel.Pick(new[] { 33 }, new[] { 33 });
        HostPicks.Points.Enqueue(new XYZ(TestModel.Mm(1000), 0, TestModel.Mm(3000)));
        HostPicks.Points.Enqueue(new XYZ(TestModel.Mm(5000), 0, TestModel.Mm(3000)));
        Assert.Equal(Result.Succeeded, new PipeBend.PipeBend().BendPipes(m.CommandData, new MiraDor.Data.mainForm(m.Doc)));   // 45, 300 mm, up
        var pipes = new FilteredElementCollector(m.Doc).OfClass(typeof(Autodesk.Revit.DB.Plumbing.Pipe)).Cast<Autodesk.Revit.DB.Plumbing.Pipe>()
            .Select(p => { var c = ((LocationCurve)p.Location).Curve; return ModelFile.Point(c.GetEndPoint(0)) + " " + ModelFile.Point(c.GetEndPoint(1)); });
        Assert.Equal(new[] { "5000,0,3000 6000,0,3000", "0,0,3000 1000,0,3000", "1000,0,3000 1185.210887,0,3300", "1185.210887,0,3300 4814.789113,0,3300", "4814.789113,0,3300 5000,0,3000" },
            pipes);   // the angle's degrees are taken as radians: 300 mm / tan(45)
        Assert.Equal(4, new FilteredElementCollector(m.Doc).OfCategory(BuiltInCategory.OST_PipeFitting).WhereElementIsNotElementType().Count());
    }
    [Fact]
    public void TwoPipesPickedInAPlanViewAreJoinedAndBent()
    {
        var m = TestModel.Of("1\tLevel\tName=标高 1\tElevation=0\n2\tViewPlan\tName=标高 1\tLevel=1\tActive=True\n3\tView3D\tName={三维}\n"
            + "30\tPipeSegment\tName=钢管\n31\tPipeType\tName=标准\tSegment=30\n"
            + "33\tPipe\tType=31\tLevel=1\tCurve=L(0,0,3000;3000,0,3000)\n34\tPipe\tType=31\tLevel=1\tCurve=L(3000,0,3000;6000,0,3000)\n");
        TestModel.Pick(new[] { 33 }, new[] { 34 });
        HostPicks.Points.Enqueue(new XYZ(TestModel.Mm(1000), 0, TestModel.Mm(3000)));
        HostPicks.Points.Enqueue(new XYZ(TestModel.Mm(5000), 0, TestModel.Mm(3000)));
        Assert.Equal(Result.Succeeded, new PipeBend.PipeBend().BendPipes(m.CommandData, new MiraDor.Data.mainForm(m.Doc)));   // the ray between the points is cast in the 3D view
        var pipes = new FilteredElementCollector(m.Doc).OfClass(typeof(Autodesk.Revit.DB.Plumbing.Pipe)).Cast<Autodesk.Revit.DB.Plumbing.Pipe>()
            .Select(p => { var c = ((LocationCurve)p.Location).Curve; return ModelFile.Point(c.GetEndPoint(0)) + " " + ModelFile.Point(c.GetEndPoint(1)); });
        Assert.Equal(new[] { "5000,0,3000 6000,0,3000", "0,0,3000 1000,0,3000", "1000,0,3000 1185.210887,0,3300", "1185.210887,0,3300 4814.789113,0,3300", "4814.789113,0,3300 5000,0,3000" },
            pipes);
    }
    [Fact]
    public void PipeBentSidewaysTheOtherWayKeepsTheGradeOfASlopedPipe()
    {
        var m = TestModel.Of("1\tLevel\tName=标高 1\tElevation=0\n30\tPipeSegment\tName=钢管\n31\tPipeType\tName=标准\tSegment=30\n"
            + "33\tPipe\tType=31\tLevel=1\tCurve=L(0,0,3000;5196.152423,3000,3600)\n");   // 6000 long at 30° in plan, 600 up
        TestModel.Pick(new[] { 33 }, new[] { 33 });
        HostPicks.Points.Enqueue(new XYZ(TestModel.Mm(866.025404), TestModel.Mm(500), TestModel.Mm(3100)));
        HostPicks.Points.Enqueue(new XYZ(TestModel.Mm(4330.127019), TestModel.Mm(2500), TestModel.Mm(3500)));
        var form = new MiraDor.Data.mainForm(m.Doc) { crossAngle = -45, isCrossDirectV = false };   // -45, 300 mm, sideways
        Assert.Equal(Result.Succeeded, new PipeBend.PipeBend().BendPipes(m.CommandData, form));
        var middle = new FilteredElementCollector(m.Doc).OfClass(typeof(Autodesk.Revit.DB.Plumbing.Pipe)).Cast<Autodesk.Revit.DB.Plumbing.Pipe>()
            .Select(p => ((LocationCurve)p.Location).Curve).ElementAt(3);
        XYZ p1 = middle.GetEndPoint(0), p2 = middle.GetEndPoint(1);
        Assert.Equal(0.1, (p2.Z - p1.Z) / System.Math.Sqrt((p2.X - p1.X) * (p2.X - p1.X) + (p2.Y - p1.Y) * (p2.Y - p1.Y)), 6);   // the offset run keeps the pipe's 1:10
    }

    [Fact]
    public void TagsAddedWhileTheDialogIsOpenAreDeletedOnOk()
    {
        var m = new TestModel(TestModel.ExampleModel);
        var wall = m.Doc.GetElement(new Autodesk.Revit.DB.ElementId(9));
        Autodesk.Revit.DB.IndependentTag before = m.Make(d => d.Create.NewTag(d.ActiveView, wall, false, Autodesk.Revit.DB.TagMode.TM_ADDBY_CATEGORY, Autodesk.Revit.DB.TagOrientation.Horizontal, Autodesk.Revit.DB.XYZ.Zero));
        Assert.Equal(Result.Succeeded, m.Run(new DeleteMepTag.DeleteMepTagCmd()));   // the dialog stays open without blocking the model
        var form = System.Windows.Forms.Application.OpenForms.OfType<DeleteMepTag.DeleteMepTagForm>().Single();
        var during = m.Make(d => d.Create.NewTag(d.ActiveView, wall, false, Autodesk.Revit.DB.TagMode.TM_ADDBY_CATEGORY, Autodesk.Revit.DB.TagOrientation.Horizontal, Autodesk.Revit.DB.XYZ.Zero));
        TestModel.Press(form, "确定");
        Assert.NotNull(m.Doc.GetElement(before.Id));
        Assert.Null(m.Doc.GetElement(during.Id));
    }
    [Fact]
    public void HoleSettingsComeBackFromTheDialogAndABadSizeKeepsItOpen()
    {
        var form = new FormHole();
        bool stayed = false;
        using (new Dialogs(f =>
        {
            if (!(f is FormHole)) { f.Close(); return; }   // the message about the bad size
            var combos = TestModel.Controls<ComboBox>(f).ToList();
            combos[0].SelectedIndex = 1;   // pipes
            combos.Last().SelectedIndex = 1;   // the sleeve two sizes up
            var boxes = TestModel.Controls<TextBox>(f).ToList();
            boxes[6].Text = "x";   // the sleeve diameter
            TestModel.Press(f, "确定");
            stayed = f.Visible;
            boxes[6].Text = "200";
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(DialogResult.OK, form.ShowDialog());
        Assert.True(stayed);
        Assert.Equal((TargetMEPCurveType.Pipe, 2, 200.0), (form.pipeOrDuct, form.upperPipeLevel, form.casingDiameter));
    }

    // a wall along x, a 100 mm pipe (33) and a 600x400 duct (34) crossing it
    const string WallPipeAndDuct = "1\tLevel\tName=标高 1\tElevation=0\n5\tWallType\tName=常规 - 200mm\tKind=Basic\t@WALL_ATTR_WIDTH_PARAM:D=200\n"
        + "9\tWall\tType=5\tLevel=1\tCurve=L(0,1000,0;6000,1000,0)\t@WALL_USER_HEIGHT_PARAM:D=3600\n30\tPipeSegment\tName=钢管\n31\tPipeType\tName=标准\tSegment=30\n"
        + "33\tPipe\tType=31\tLevel=1\tCurve=L(1000,0,1500;1000,2000,1500)\t@RBS_PIPE_DIAMETER_PARAM:L=100\n"
        + "34\tDuct\tLevel=1\tCurve=L(4000,0,2500;4000,2000,2500)\t@RBS_CURVE_WIDTH_PARAM:L=600\t@RBS_CURVE_HEIGHT_PARAM:L=400\n";

    [Fact]
    public void HolesAreCutWhereThePickedPipeAndDuctCrossTheWall()
    {
        var m = TestModel.Of(WallPipeAndDuct);
        TestModel.Pick(new[] { 33, 34 });
        using (new Dialogs(f =>
        {
            TestModel.Controls<CheckBox>(f).Last().Checked = false;   // no sleeve: its family does not ship
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, new AddHoleCommand().CutHoles(m.CommandData));
        var holes = new FilteredElementCollector(m.Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
        Assert.Equal(new[] { "圆洞口 139直径 1000,1000,1430.15 1500", "方洞口 洞650x450 4000,1000,2500 2500" }, holes.Select(h => h.Symbol.Family.Name + " " + h.Symbol.Name
            + " " + ModelFile.Point(((LocationPoint)h.Location).Point) + " " + ModelFile.Mm(h.LookupParameter("洞中心高").AsDouble())));
        Assert.All(holes, h => Assert.Equal(9, h.Host.Id.IntegerValue));
    }

    [Fact]
    public void HolesAreCutAtTheWallsMiddleWhenThePipeAndDuctEndInsideIt()
    {
        var m = TestModel.Of(WallPipeAndDuct.Replace("2000,", "1000,"));   // both end at the wall's middle line
        TestModel.Pick(new[] { 33, 34 });
        using (new Dialogs(f =>
        {
            TestModel.Controls<CheckBox>(f).Last().Checked = false;
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, new AddHoleCommand().CutHoles(m.CommandData));
        Assert.Equal(new[] { "1000,1000,1430.15", "4000,1000,2500" }, new FilteredElementCollector(m.Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
            .Select(h => ModelFile.Point(((LocationPoint)h.Location).Point)));
    }

    [Fact]
    public void APairOfKindsCutsHolesForThoseKindsOnly()
    {
        var m = TestModel.Of(WallPipeAndDuct);
        TestModel.Pick(new[] { 33, 34 });
        using (new Dialogs(f =>
        {
            TestModel.Controls<ComboBox>(f).First().SelectedIndex = 5;   // 水管和桥架: no ducts
            TestModel.Controls<CheckBox>(f).Last().Checked = false;
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, new AddHoleCommand().CutHoles(m.CommandData));
        Assert.Equal(new[] { "圆洞口" }, new FilteredElementCollector(m.Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Select(h => h.Symbol.Family.Name));
    }

    [Fact]
    public void PipeDialogReadsTheDiameterTableAndKeepsItsSettings()
    {
        OTSetting.mConfigFilePath = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".ini");
        var m = new TestModel(TestModel.ExampleModel);
        var form = new InsertPipeForm(m.Doc);
        Assert.True(form.bLoadDiameter);   // config\PipeList.xml beside the add-in's folder
        Assert.Equal(100, form.lastDiameter);   // DN100 at first
        form.SetLayerName("给水");
        form.WriteSettings();
        Assert.Equal("给水", new InsertPipeForm(m.Doc).lastLayerName);
        Assert.False(form.escapeBySelectMode);
    }

    [Fact]
    public void DrawLinesArePlacedAtThePointsUntilTheyRunOut()
    {
        var m = TestModel.Of("1\tLevel\tName=标高 1\tElevation=0\n2\tViewPlan\tName=标高 1\tLevel=1\tActive=True\n"
            + "3\tFamily\tName=线\tCategory=OST_GenericModel\n4\tFamilySymbol\tName=DrawLine\tFamily=3\n");
        HostPicks.Points.Enqueue(new XYZ(0, 0, 0));
        HostPicks.Points.Enqueue(new XYZ(10, 0, 0));
        Assert.Equal(Result.Succeeded, new createline().PlaceLines(m.CommandData));
        var placed = new FilteredElementCollector(m.Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
        Assert.Equal(new[] { "0,0,0", "3048,0,0" }, placed.Select(f => ModelFile.Point(((LocationPoint)f.Location).Point)));
        Assert.All(placed, f => Assert.Equal(4, f.Symbol.Id.IntegerValue));
        Assert.Equal("title: 2 lines just appended", m.TaskDialogs.Single());
    }

    [Fact]
    public void TheActiveScheduleIsWrittenAsCsvInGb2312()
    {
        var m = TestModel.Of("1\tLevel\tName=标高 1\tElevation=0\n5\tWallType\tName=常规 - 200mm\tKind=Basic\t@WALL_ATTR_WIDTH_PARAM:D=200\n"
            + "9\tWall\tType=5\tLevel=1\tCurve=L(0,0,0;6000,0,0)\t@WALL_USER_HEIGHT_PARAM:D=3600\t@ALL_MODEL_INSTANCE_COMMENTS:S=外墙\n"
            + "13\tViewSchedule\tName=墙明细表\tCategory=OST_Walls\tFields=无连接高度,注释\tActive=True\n");
        var opened = Record.Exception(() => new ExportScheduleToCsv().ExportCsv(m.CommandData));   // the file is opened last (Process.Start)
        Assert.True(opened == null || opened is System.ComponentModel.Win32Exception);   // Mono refuses where no opener is installed
        string file = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), m.Doc.Title + "__墙明细表.csv");
        Assert.Equal(new[] { "无连接高度,注释", "3600,外墙" }, File.ReadAllLines(file, System.Text.Encoding.GetEncoding("GB2312")));
        File.Delete(file);
        File.Delete(Path.Combine(Path.GetDirectoryName(file), "Transient.csv"));
    }

    [Fact]
    public void GatedMepCommandsStopAtTheirChecks()
    {
        var m = new TestModel(TestModel.ExampleModel);
        using (new Dialogs())
        {
            Assert.Equal(Result.Cancelled, m.Run(new AddHoleCommand()));
            Assert.Equal(Result.Cancelled, m.Run(new ExportScheduleToCsv()));
            Assert.Equal(Result.Cancelled, m.Run(new NorviRen.SprinklerPipeImportCommand()));   // after its help dialog
            Assert.Equal(Result.Failed, m.Run(new CreatePipesAlongBaseLines()));   // Revit MEP only
        }
    }
}
