using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Xunit;
using Func = System.Func<Autodesk.Revit.DB.BuiltInCategory, bool>;

public class RoomsTests
{
    /// <summary>Two rooms' worth of walls on level 1 (8000 x 6000, split at x = 4000), room 10 (客厅, 101) with tag 11, space 12, model text 13.</summary>
    static TestModel Model() => TestModel.Of("1\tLevel\tName=标高 1\tElevation=0\n2\tLevel\tName=标高 2\tElevation=3600\n3\tViewPlan\tName=标高 1\tLevel=1\n4\tWallType\tName=常规 - 200mm\n"
        + "5\tWall\tType=4\tLevel=1\tCurve=L(0,0,0;8000,0,0)\n6\tWall\tType=4\tLevel=1\tCurve=L(8000,0,0;8000,6000,0)\n7\tWall\tType=4\tLevel=1\tCurve=L(8000,6000,0;0,6000,0)\n"
        + "8\tWall\tType=4\tLevel=1\tCurve=L(0,6000,0;0,0,0)\n9\tWall\tType=4\tLevel=1\tCurve=L(4000,0,0;4000,6000,0)\n10\tRoom\tName=客厅\tLevel=1\tPoint=1000,1000,0\t@ROOM_NUMBER:S=101\n"
        + "11\tRoomTag\tRoom=10\tView=3\tPoint=1000,1000,0\n12\tSpace\tName=空间\tLevel=1\tPoint=6000,3000,0\n13\tModelText\tName=客厅\tPoint=1000,1000,0\n");

    [Fact]
    public void LevelFormGivesTheTickedLevelsFromLowToHighOrTheCurrentOne()
    {
        var m = Model();
        var form = new FormRoomTagCentral(m.Doc) { startCommand = "CreateRoomsInBatches" };
        using (new Dialogs(f => { var list = TestModel.Controls<CheckedListBox>(f).Single(); list.SetItemChecked(1, true); list.SetItemChecked(0, true); TestModel.Press(f, "确定"); }))
            Assert.Equal(DialogResult.OK, form.ShowDialog());
        Assert.Equal("1", form.selectMode);
        Assert.Equal(new[] { "标高 1", "标高 2" }, form.selectedLevels.Select(l => l.Name));

        form = new FormRoomTagCentral(m.Doc) { startCommand = "CentralTag" };
        using (new Dialogs(f => TestModel.Press(f, "确定")))
            Assert.Equal(DialogResult.OK, form.ShowDialog());
        Assert.Equal("0", form.selectMode);   // the command takes the current plan's level
        Assert.Empty(form.selectedLevels);
    }

    [Fact]
    public void RoomMatchFormGivesTheTickedTextParameters()
    {
        var m = Model();
        var room = (Room)m.Doc.GetElement(new ElementId(10));
        var form = new FormRoomMatch(room);
        using (new Dialogs(f =>
        {
            var list = TestModel.Controls<CheckedListBox>(f).Single();
            Assert.Contains("编号", list.Items.Cast<string>());
            list.SetItemChecked(list.Items.IndexOf("编号"), true);
            TestModel.Controls<CheckBox>(f).Single().Checked = true;
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(DialogResult.OK, form.ShowDialog());
        Assert.Equal(new[] { "编号" }, form.selectParameterName);
        Assert.True(form.createNewRoom);
    }

    [Fact]
    public void SharedParameterIsMadeOnceAndBoundToEveryCategoryAskedFor()
    {
        var m = Model();
        m.App.SharedParametersFilename = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".txt");
        string message;
        Func add = c =>
        {
            var set = new CategorySet();
            set.Insert(Category.GetCategory(m.Doc, c));
            return m.Make(d => SharedParameterTool.AddSharedParameter(set, d, "房间名称", BuiltInParameterGroup.PG_IDENTITY_DATA, ParameterType.Text, "房间属性", true, true, out message));
        };
        Assert.True(add(BuiltInCategory.OST_Furniture));
        Assert.True(add(BuiltInCategory.OST_Doors));
        var binding = (InstanceBinding)m.Doc.ParameterBindings.Cast<System.Collections.Generic.KeyValuePair<Definition, Autodesk.Revit.DB.Binding>>().Single().Value;
        Assert.Equal(new[] { "家具", "门" }, binding.Categories.Cast<Category>().Select(c => c.Name).OrderBy(n => n));
        Assert.Single(m.App.OpenSharedParameterFile().Groups.get_Item("房间属性").Definitions.Cast<Definition>());
        File.Delete(m.App.SharedParametersFilename);
    }

    [Fact]
    public void PickFiltersPassOnlySpacesOrModelText()
    {
        var m = Model();
        var space = m.Doc.GetElement(new ElementId(12));
        var room = m.Doc.GetElement(new ElementId(10));
        Assert.True(new SpaceSelectionFilter().AllowElement(space));
        Assert.False(new SpaceSelectionFilter().AllowElement(room));
        Assert.False(new ModelTextFilter().AllowElement(room));
        Assert.True(new ModelTextFilter().AllowElement(m.Doc.GetElement(new ElementId(13))));
        Assert.True(new RoomFilter().AllowElement(room));
    }
    [Fact]
    public void FinishSettingsComeInTheUnitsTheFinishesUseAndCancelLeavesNothing()
    {
        var m = Model();
        var form = new AutoDecorateRooms.FormProperty(new[] { "常规 - 200mm" }.ToList(), new[] { "楼板" }.ToList(), new[] { "楼板" }.ToList(), new[] { "吊顶" }.ToList(), new[] { "吊顶" }.ToList(),
            new[] { "标高 1", "标高 2" }.ToList(), new[] { "0", "3.6" }.ToList(), 0, 0, "/tmp/rooms.rvt", m.Doc);
        using (new Dialogs(f =>
        {
            TestModel.Controls<ComboBox>(f).Single(c => c.Items.Contains("墙中心")).SelectedIndex = 1;
            var boxes = TestModel.Controls<TextBox>(f).ToList();   // wall base, floor offset, ceiling, skirting from wall and floor
            for (int i = 0; i < boxes.Count; i++) boxes[i].Text = (100 * (i + 1)).ToString();
            TestModel.Press(f, "确定");
        }))
            form.ShowDialog();
        Assert.True(form.isPressOK);
        Assert.Equal(3600 / 304.8, form.outDecoWallElevation, 6);   // finish walls up to the next level
        Assert.Equal((100.0, 200.0), (form.outDecoWallBottomOffset, form.outOffset_Floor));   // these stay millimetres
        Assert.Equal(300 / 304.8, form.outCeilingElevation, 6);
        Assert.Equal((400 / 304.8, 500 / 304.8), (form.outDis_Wallsweep_and_Wall, form.outDis_Wallsweep_and_Floor));
        Assert.Equal(2, form.outFloorBoundaryLocation);   // core boundary

        var jump = new AutoDecorateRooms.FormJumpView(new[] { "标高 1" }.ToList());
        using (new Dialogs(f => TestModel.Press(f, "取消")))
            jump.ShowDialog();
        Assert.True(jump.IsDisposed && !jump.isPressOK);   // the command stops there
    }
}
