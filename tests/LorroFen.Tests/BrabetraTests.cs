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

    [Fact]
    public void LintelsAskTheirDialogThenStopAtTheSecondLicenceCheck()
    {
        var m = TestModel.Of(Wall);
        var shown = new System.Collections.Generic.List<string>();
        using (new Dialogs(f =>
        {
            shown.Add(f.Text);
            if (f is BRABETRA.AddBeamForm)
            {
                TestModel.Controls<CheckedListBox>(f).First().SetItemChecked(0, true);
                TestModel.Press(f, "确定");
            }
            else f.Close();
        }))
            Assert.Equal(Result.Cancelled, new BRABETRA.AddBeamInWall().AddBeams(m.CommandData));
        Assert.Equal("创建过梁与压顶", shown.First());
        Assert.Equal(new[] { "常规 - 200mm" }, BRABETRA.AddBeamInWall.m_wallTypeNeeded);
        Assert.Equal("标高 1", BRABETRA.AddBeamInWall.m_levelNums.Single().Name);
        Assert.Equal(3, BRABETRA.AddBeamInWall.m_sizes.Count);
        Assert.Empty(new Autodesk.Revit.DB.FilteredElementCollector(m.Doc).OfClass(typeof(Autodesk.Revit.DB.Family)));   // rolled back
    }

    [Fact]
    public void RingBeamsAskTheirDialogThenStopAtTheSecondLicenceCheck()
    {
        var m = TestModel.Of(Wall);
        using (new Dialogs(f => { if (f is BRABETRA.RingBeamForm) TestModel.Press(f, "确定"); else f.Close(); }))
            Assert.Equal(Result.Failed, new BRABETRA.CreateRingBeam().AddRingBeams(m.CommandData));
        Assert.Equal(200, BRABETRA.CreateRingBeam.m_sizes.Single().Width_Wall);
        Assert.Equal(2000 / 304.8, BRABETRA.CreateRingBeam.m_length_space, 6);   // metres in the dialog, feet after it
        Assert.True(BRABETRA.CreateRingBeam.m_isAuto);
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
