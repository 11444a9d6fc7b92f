using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Xunit;

public class BrabetraTests
{
    [Fact]
    public void FileVersionIsTheReleaseTheFileWasSavedIn()
    {
        var m = TestModel.Of("1\tLevel\tName=标高 1\tElevation=0\n");
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "RevitStandIn 2016 project\n1\tLevel\tName=标高 1\tElevation=0\n");
        string shown = null;
        using (new Dialogs(f =>
        {
            TestModel.Controls<TextBox>(f).Single().Text = file;
            TestModel.Press(f, "获取版本");
            shown = TestModel.Controls<Label>(f).Single().Text;
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, m.Run(new BRABETRA.GetVersionInfo()));
        Assert.Equal("Autodesk Revit 2016", shown);
        Assert.Equal("该文件不存在", new BRABETRA.GetVersionInfo { PathName = file + ".gone" }.FileVersion());
        File.Delete(file);
    }

    [Fact]
    public void FreeDimensionsMeasureTheWallsAroundThePickedElements()
    {
        var m = TestModel.Of("1\tLevel\tName=标高 1\tElevation=0\n3\tViewPlan\tName=标高 1\tLevel=1\n4\tWallType\tName=常规 - 200mm\n"
            + "5\tWall\tType=4\tLevel=1\tCurve=L(0,0,0;8000,0,0)\n8\tWall\tType=4\tLevel=1\tCurve=L(0,6000,0;0,0,0)\n9\tWall\tType=4\tLevel=1\tCurve=L(4000,0,0;4000,6000,0)\n"
            + "13\tModelLine\tCurve=L(-500,-300,0;4300,300,0)\n");
        HostPicks.Elements.Enqueue(new[] { new Autodesk.Revit.DB.ElementId(13) });
        Assert.Equal(Result.Succeeded, m.Run(new BRABETRA.FreedomDimCmd()));
        var dims = new Autodesk.Revit.DB.FilteredElementCollector(m.Doc).OfClass(typeof(Autodesk.Revit.DB.Dimension)).Cast<Autodesk.Revit.DB.Dimension>().ToList();
        Assert.Equal(3, dims.Count);   // one along each wall the picked line's box meets, between reference planes at its ends
        Assert.Equal(new[] { "744", "744", "7938" }, dims.Select(d => d.ValueString).OrderBy(v => v));
    }

    [Fact]
    public void OverlappingElementsAreMarkedOrDeletedAndListed()
    {
        System.Func<TestModel> model = () => TestModel.Of("1\tLevel\tName=标高 1\tElevation=0\n2\tViewPlan\tName=标高 1\tLevel=1\n3\tWallType\tName=常规 - 200mm\n"
            + "4\tWall\tType=3\tLevel=1\tCurve=L(0,0,0;6000,0,0)\n5\tWall\tType=3\tLevel=1\tCurve=L(1000,0,0;5000,0,0)\n6\tWall\tType=3\tLevel=1\tCurve=L(0,3000,0;6000,3000,0)\n"
            + "7\tFamily\tName=矩形柱\tCategory=OST_StructuralColumns\n8\tFamilySymbol\tName=500 x 500mm\tFamily=7\n"
            + "9\tFamilyInstance\tSymbol=8\tLevel=1\tPoint=0,0,0\n10\tFamilyInstance\tSymbol=8\tLevel=1\tPoint=0,0,0\n");
        System.Action<TestModel, string, string> run = (m, kind, mode) =>
        {
            using (new Dialogs(f =>
            {
                TestModel.Controls<CheckedListBox>(f).Single().SetItemChecked(0, true);
                TestModel.Controls<CheckBox>(f).Single(c => c.Text == kind).Checked = true;
                TestModel.Controls<RadioButton>(f).Single(r => r.Text == mode).Checked = true;
                TestModel.Press(f, "确定");
            }))
                Assert.Equal(Result.Succeeded, m.Run(new BRABETRA.CheckOverlapElement()));
        };

        var marked = model();
        run(marked, "墙", "标记重复图元");
        Assert.Single(new Autodesk.Revit.DB.FilteredElementCollector(marked.Doc).OfClass(typeof(Autodesk.Revit.DB.ModelArc)));   // wall 5 lies within wall 4
        Assert.NotNull(marked.Doc.GetElement(new Autodesk.Revit.DB.ElementId(5)));

        System.Environment.SetEnvironmentVariable("TEMP", Path.GetTempPath());
        string list = Path.Combine(Path.GetTempPath(), "查重命令删除图元.ini");
        File.Delete(list);
        var deleted = model();
        run(deleted, "柱", "删除重复图元");
        Assert.Null(deleted.Doc.GetElement(new Autodesk.Revit.DB.ElementId(10)));
        Assert.NotNull(deleted.Doc.GetElement(new Autodesk.Revit.DB.ElementId(9)));
        Assert.Contains("类型：FamilyInstance，id：10", File.ReadAllText(list));
    }

    const string Wall = "1\tLevel\tName=标高 1\tElevation=0\n2\tViewPlan\tName=标高 1\tLevel=1\n3\tWallType\tName=常规 - 200mm\n4\tWall\tType=3\tLevel=1\tCurve=L(0,0,0;6000,0,0)\n";

    /// <summary>A transaction started on the model, as the command starts its own before the dialog; the placing commits it.</summary>
    static Autodesk.Revit.DB.Transaction Started(TestModel m)
    {
        var trans = new Autodesk.Revit.DB.Transaction(m.Doc, "test");
        trans.Start();
        return trans;
    }

    static Autodesk.Revit.DB.FamilyInstance TheBeam(TestModel m) => (Autodesk.Revit.DB.FamilyInstance)new Autodesk.Revit.DB.FilteredElementCollector(m.Doc)
        .OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFraming).OfClass(typeof(Autodesk.Revit.DB.FamilyInstance)).Single();

    [Fact]
    public void LintelsAreLaidOverTheWindowsOfTheTickedLevelAfterTheSecondLicenceCheck()
    {
        var m = TestModel.Of(Wall.Replace("6000,0,0", "3000,0,0") + "5\tFamily\tName=推拉窗\tCategory=OST_Windows\n6\tFamilySymbol\tName=1200 x 1500mm\tFamily=5\t@宽度:L=1200\t@高度:L=1500\n"
            + "7\tFamilyInstance\tSymbol=6\tLevel=1\tHost=4\tPoint=1500,0,900\n");
        var shown = new System.Collections.Generic.List<string>();
        using (new Dialogs(f =>
        {
            shown.Add(f.Text);
            if (!(f is BRABETRA.AddBeamForm)) { f.Close(); return; }
            TestModel.Controls<CheckedListBox>(f).First().SetItemChecked(0, true);   // 标高 1
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Cancelled, new BRABETRA.AddBeamInWall().AddBeams(m.CommandData));   // the second check
        Assert.Equal("创建过梁与压顶", shown.First());

        var walls = new Autodesk.Revit.DB.FilteredElementCollector(m.Doc).OfClass(typeof(Autodesk.Revit.DB.Wall)).ToElements();
        using (new Dialogs())
            Assert.Equal(Result.Succeeded, new BRABETRA.AddBeamInWall().PlaceLintels(m.UIApp.ActiveUIDocument, Started(m), walls));
        var lintel = TheBeam(m);
        Assert.Equal("过梁 200x120", lintel.Name);   // the first size row: the wall's width, 120 high, for an opening under 1500
        Assert.Equal("L(650,0,2520;2350,0,2520)", Autodesk.Revit.DB.ModelFile.CurveText(((Autodesk.Revit.DB.LocationCurve)lintel.Location).Curve));   // on the window's head (900 + 1500), 250 past each side
        Assert.True(Autodesk.Revit.DB.JoinGeometryUtils.IsCuttingElementInJoin(m.Doc, lintel, walls.Single()));
    }

    [Fact]
    public void NoLintelGoesOverAnOpeningWhoseLintelWouldRiseAboveTheWallTop()
    {
        var m = TestModel.Of(Wall.Replace("6000,0,0", "3000,0,0") + "5\tFamily\tName=推拉窗\tCategory=OST_Windows\n6\tFamilySymbol\tName=1200 x 1500mm\tFamily=5\t@宽度:L=1200\t@高度:L=1500\n"
            + "7\tFamilyInstance\tSymbol=6\tLevel=1\tHost=4\tPoint=1500,0,1500\n");
        using (new Dialogs(f =>
        {
            if (!(f is BRABETRA.AddBeamForm)) { f.Close(); return; }
            TestModel.Controls<CheckedListBox>(f).First().SetItemChecked(0, true);
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Cancelled, new BRABETRA.AddBeamInWall().AddBeams(m.CommandData));
        var walls = new Autodesk.Revit.DB.FilteredElementCollector(m.Doc).OfClass(typeof(Autodesk.Revit.DB.Wall)).ToElements();
        using (new Dialogs())
            new BRABETRA.AddBeamInWall().PlaceLintels(m.UIApp.ActiveUIDocument, Started(m), walls);
        Assert.Empty(new Autodesk.Revit.DB.FilteredElementCollector(m.Doc).OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFraming).OfClass(typeof(Autodesk.Revit.DB.FamilyInstance)));   // head 3000 + 120 is above the wall's 3048
        Assert.Equal(new[] { 4 }, m.UIApp.ActiveUIDocument.Selection.GetElementIds().Select(id => id.IntegerValue));   // the wall is selected instead
    }

    [Fact]
    public void LintelsOnAModelWithoutWallsStopAndRollBack()
    {
        var m = TestModel.Of("1\tLevel\tName=标高 1\tElevation=0\n2\tViewPlan\tName=标高 1\tLevel=1\n");
        var trans = Started(m);
        using (new Dialogs())
            Assert.Equal(Result.Cancelled, new BRABETRA.AddBeamInWall().PlaceLintels(m.UIApp.ActiveUIDocument, trans, new System.Collections.Generic.List<Autodesk.Revit.DB.Element>()));
        Assert.Equal(Autodesk.Revit.DB.TransactionStatus.RolledBack, trans.GetStatus());
    }

    [Fact]
    public void RingBeamsAreLaidOnTheTopsOfTheWallsOfTheTickedLevelAfterTheSecondLicenceCheck()
    {
        var m = TestModel.Of(Wall);
        using (new Dialogs(f =>
        {
            if (!(f is BRABETRA.RingBeamForm)) { f.Close(); return; }
            TestModel.Controls<CheckedListBox>(f).First().SetItemChecked(0, true);   // 标高 1
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Failed, new BRABETRA.CreateRingBeam().AddRingBeams(m.CommandData));   // the second check
        Assert.Equal(2000 / 304.8, BRABETRA.CreateRingBeam.m_length_space, 6);   // metres in the dialog, feet after it

        var walls = new Autodesk.Revit.DB.FilteredElementCollector(m.Doc).OfClass(typeof(Autodesk.Revit.DB.Wall)).Cast<Autodesk.Revit.DB.Wall>().ToList();
        using (new Dialogs())
            Assert.Equal(Result.Succeeded, new BRABETRA.CreateRingBeam().PlaceRingBeams(m.UIApp.ActiveUIDocument, Started(m), walls));
        var beam = TheBeam(m);
        Assert.Equal("圈梁 200x200", beam.Name);   // the dialog's size for the 200 mm wall
        Assert.Equal("L(0,0,3048;6000,0,3048)", Autodesk.Revit.DB.ModelFile.CurveText(((Autodesk.Revit.DB.LocationCurve)beam.Location).Curve));   // along the wall's top
        Assert.True(Autodesk.Revit.DB.JoinGeometryUtils.IsCuttingElementInJoin(m.Doc, beam, walls.Single()));
    }
}

public class MultiFloorTests
{
    static string Storey(int level, int id, int z) => string.Join("", new[] { "0,0;6000,0", "6000,0;6000,4000", "6000,4000;0,4000", "0,4000;0,0" }
        .Select((c, i) => (id + i) + "\tWall\tType=3\tLevel=" + level + "\tCurve=L(" + c.Replace(";", "," + z + ";") + "," + z + ")\n"))
        + (id + 4) + "\tRoom\tName=房间\tLevel=" + level + "\tPoint=1000,1000," + z + "\n";

    [Fact]
    public void FloorsFollowTheRoomsOfTheChosenLevelsAndCancelLeavesNone()
    {
        var m = TestModel.Of("1\tLevel\tName=标高 1\tElevation=0\n2\tLevel\tName=标高 2\tElevation=3000\n3\tWallType\tName=常规 - 200mm\n"
            + "4\tFloorType\tName=常规 - 150mm\n5\tFloorType\tName=常规 - 300mm\n" + Storey(1, 10, 0) + Storey(2, 20, 3000));
        using (new Dialogs(f => f.Close()))
            Assert.Equal(Result.Failed, new BRABETRA.CreateMultiFloor().CreateFloors(m.CommandData));
        var floors = new Autodesk.Revit.DB.FilteredElementCollector(m.Doc).OfClass(typeof(Autodesk.Revit.DB.Floor));
        Assert.Empty(floors);

        using (new Dialogs(f =>
        {
            TestModel.Controls<ComboBox>(f).Single().SelectedIndex = 1;
            TestModel.Controls<CheckedListBox>(f).Single().SetItemChecked(1, true);
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, new BRABETRA.CreateMultiFloor().CreateFloors(m.CommandData));
        var floor = (Autodesk.Revit.DB.Floor)new Autodesk.Revit.DB.FilteredElementCollector(m.Doc).OfClass(typeof(Autodesk.Revit.DB.Floor)).Single();
        Assert.Equal(2, floor.LevelId.IntegerValue);
        Assert.Equal("常规 - 300mm", floor.FloorType.Name);
        var box = floor.get_BoundingBox(null);
        Assert.Equal(6000, box.Max.X * 304.8 - box.Min.X * 304.8, 3);   // the room's walls bound it
    }
}
