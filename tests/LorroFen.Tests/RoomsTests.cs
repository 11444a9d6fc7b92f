using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Xunit;

public class RoomsTests
{
    /// <summary>Two rooms' worth of walls on level 1 (8000 x 6000, split at x = 4000), room 10 (客厅, 101) with tag 11, space 12, model text 13.</summary>
    static TestModel Model() => TestModel.Of(Lines());

    static string Lines() => "1\tLevel\tName=标高 1\tElevation=0\n2\tLevel\tName=标高 2\tElevation=3600\n3\tViewPlan\tName=标高 1\tLevel=1\n4\tWallType\tName=常规 - 200mm\n"
        + "5\tWall\tType=4\tLevel=1\tCurve=L(0,0,0;8000,0,0)\n6\tWall\tType=4\tLevel=1\tCurve=L(8000,0,0;8000,6000,0)\n7\tWall\tType=4\tLevel=1\tCurve=L(8000,6000,0;0,6000,0)\n"
        + "8\tWall\tType=4\tLevel=1\tCurve=L(0,6000,0;0,0,0)\n9\tWall\tType=4\tLevel=1\tCurve=L(4000,0,0;4000,6000,0)\n10\tRoom\tName=客厅\tLevel=1\tPoint=1000,1000,0\t@ROOM_NUMBER:S=101\n"
        + "11\tRoomTag\tRoom=10\tView=3\tPoint=1000,1000,0\n12\tSpace\tName=空间\tLevel=1\tPoint=6000,3000,0\n13\tModelText\tName=文字\tPoint=1000,1000,0\n";

    /// <summary>A point in plan, in millimetres.</summary>
    static (double, double) Plan(XYZ p) => (System.Math.Round(p.X * 304.8, 6), System.Math.Round(p.Y * 304.8, 6));

    [Fact]
    public void BatchRoomsFillTheEmptyCellsOfTheTickedLevelsThatHaveAPlan()
    {
        var m = Model();
        using (new Dialogs(f => { var list = TestModel.Controls<CheckedListBox>(f).Single(); list.SetItemChecked(1, true); list.SetItemChecked(0, true); TestModel.Press(f, "确定"); }))
            Assert.Equal(Result.Succeeded, new CreateRoomsInBatchesCommand().CreateRooms(m.CommandData));
        var rooms = new FilteredElementCollector(m.Doc).OfClass(typeof(SpatialElement)).OfType<Room>().ToList();
        Assert.Equal(2, rooms.Count);   // 标高 2 has no plan, so no rooms there
        var made = rooms.Single(r => r.Id.IntegerValue != 10);
        Assert.Equal((1, (6000.0, 3000.0)), (made.LevelId.IntegerValue, Plan(((LocationPoint)made.Location).Point)));
    }

    [Fact]
    public void BatchRoomsForTheCurrentLevelFromA3DViewMakeNone()
    {
        var m = TestModel.Of(Lines() + "20\tView3D\tName={三维}\tActive=True\n");
        using (new Dialogs(f => TestModel.Press(f, "确定")))
            Assert.Equal(Result.Succeeded, new CreateRoomsInBatchesCommand().CreateRooms(m.CommandData));
        Assert.Single(new FilteredElementCollector(m.Doc).OfClass(typeof(SpatialElement)).OfType<Room>());
    }

    [Fact]
    public void CentredTagsMoveTheRoomAndItsTagOfTheCurrentLevelToTheRoomsCentre()
    {
        var m = Model();
        using (new Dialogs(f => TestModel.Press(f, "确定")))
            Assert.Equal(Result.Succeeded, new CentralizeRoomTagsCommand().CentralizeTags(m.CommandData));
        foreach (int id in new[] { 10, 11 })
        {
            var p = ((LocationPoint)m.Doc.GetElement(new ElementId(id)).Location).Point;
            Assert.Equal((2000.0, 3000.0), Plan(p));
        }
    }

    [Fact]
    public void CentredTagsPassOverATaggedRoomThatIsNotEnclosed()
    {
        var m = TestModel.Of(Lines() + "14\tRoom\tName=走廊\tLevel=1\tPoint=20000,1000,0\n15\tRoomTag\tRoom=14\tView=3\tPoint=20000,1000,0\n");
        using (new Dialogs(f => TestModel.Press(f, "确定")))
            Assert.Equal(Result.Succeeded, new CentralizeRoomTagsCommand().CentralizeTags(m.CommandData));
        Assert.Equal((2000.0, 3000.0), Plan(((LocationPoint)m.Doc.GetElement(new ElementId(11)).Location).Point));
        Assert.Equal((20000.0, 1000.0), Plan(((LocationPoint)m.Doc.GetElement(new ElementId(15)).Location).Point));
    }

    [Fact]
    public void ModelTextIsCopiedOntoEachTaggedRoomWithTheRoomsName()
    {
        var m = Model();
        TestModel.Pick(new[] { 13 });
        using (new Dialogs(f => TestModel.Press(f, "确定")))
            Assert.Equal(Result.Succeeded, new RoomModelTextCommand().CreateModelText(m.CommandData));
        var made = new FilteredElementCollector(m.Doc).OfClass(typeof(ModelText)).Cast<ModelText>().Single(t => t.Id.IntegerValue != 13);
        Assert.Equal("客厅", made.Text);
        var p = ((LocationPoint)made.Location).Point;
        Assert.Equal((1000.0, 1000.0), Plan(p));   // on the room's tag
    }

    [Fact]
    public void ModelTextPassesOverATickedLevelThatHasNoPlan()
    {
        var m = Model();
        TestModel.Pick(new[] { 13 });
        using (new Dialogs(f => { var list = TestModel.Controls<CheckedListBox>(f).Single(); list.SetItemChecked(0, true); list.SetItemChecked(1, true); TestModel.Press(f, "确定"); }))
            Assert.Equal(Result.Succeeded, new RoomModelTextCommand().CreateModelText(m.CommandData));   // 标高 2 has no plan
        Assert.Equal("客厅", new FilteredElementCollector(m.Doc).OfClass(typeof(ModelText)).Cast<ModelText>().Single(t => t.Id.IntegerValue != 13).Text);
    }

    [Fact]
    public void RoomMatchMakesARoomAtAnEmptyPointWithThePickedRoomsTickedValuesAndATag()
    {
        var m = Model();
        TestModel.Pick(new[] { 10 });
        HostPicks.Points.Enqueue(new XYZ(TestModel.Mm(7000), TestModel.Mm(5000), 0));
        using (new Dialogs(f =>
        {
            var list = TestModel.Controls<CheckedListBox>(f).Single();
            list.SetItemChecked(list.Items.IndexOf("编号"), true);
            TestModel.Controls<CheckBox>(f).Single().Checked = true;   // make a room where there is none
            TestModel.Press(f, "确定");
        }))
        {
            string message = "";
            Assert.Equal(Result.Succeeded, new RoomMatchCommand().MatchRooms(m.CommandData, ref message));
        }
        var made = new FilteredElementCollector(m.Doc).OfClass(typeof(SpatialElement)).OfType<Room>().Single(r => r.Id.IntegerValue != 10);
        Assert.Equal("101", made.Number);
        var tag = new FilteredElementCollector(m.Doc).OfCategory(BuiltInCategory.OST_RoomTags).Cast<RoomTag>().Single(t => t.Room.Id == made.Id);
        foreach (var p in new[] { ((LocationPoint)made.Location).Point, ((LocationPoint)tag.Location).Point })
            Assert.Equal((6000.0, 3000.0), Plan(p));   // the room's centre
    }

    [Fact]
    public void RoomValuesAreWrittenIntoSharedParametersMadeOnceAndBoundToEachInstancesCategory()
    {
        var m = TestModel.Of(Lines() + "20\tFamily\tName=桌\tCategory=OST_Furniture\n21\tFamilySymbol\tName=桌\tFamily=20\n22\tFamilyInstance\tSymbol=21\tLevel=1\tPoint=2000,2000,0\n"
            + "23\tFamily\tName=门\tCategory=OST_Doors\n24\tFamilySymbol\tName=门\tFamily=23\n25\tFamilyInstance\tSymbol=24\tLevel=1\tPoint=6000,3000,0\n");
        m.App.SharedParametersFilename = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".txt");
        Assert.Equal(Result.Succeeded, new AddRoomParameterValuesCommand().AddRoomValues(m.CommandData));
        System.Func<int, string, string> value = (id, name) => m.Doc.GetElement(new ElementId(id)).LookupParameter(name).AsString();
        Assert.Equal(("101", "客厅"), (value(22, "房间编号"), value(22, "房间名称")));
        Assert.Equal((null, null), (value(25, "房间编号"), value(25, "房间名称")));   // no room there: nothing set
        var binding = (InstanceBinding)m.Doc.ParameterBindings.Cast<System.Collections.Generic.KeyValuePair<Definition, Autodesk.Revit.DB.Binding>>().First().Value;
        Assert.Equal(new[] { "家具", "门" }, binding.Categories.Cast<Category>().Select(c => c.Name).OrderBy(n => n));
        Assert.Equal(2, m.App.OpenSharedParameterFile().Groups.get_Item("房间属性").Definitions.Cast<Definition>().Count());
        File.Delete(m.App.SharedParametersFilename);
    }

    [Fact]
    public void PickedSpacesTakeTheNameOfTheRoomAtTheirPoint()
    {
        var m = Model();
        var inRoom = m.Make(d => d.Create.NewSpace((Level)d.GetElement(new ElementId(1)), new UV(TestModel.Mm(2000), TestModel.Mm(2000))));
        TestModel.Pick(new[] { inRoom.Id.IntegerValue, 12 });
        Assert.Equal(Result.Succeeded, new AssignSpaceNamesCommand().AssignNames(m.CommandData));
        Assert.Equal(("客厅", "空间"), (inRoom.Name, m.Doc.GetElement(new ElementId(12)).Name));   // space 12 stands in no room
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
    public void FinishesAreMadeInThePickedRoomFromThePlanChosenAndCancelLeavesNothing()
    {
        var m = TestModel.Of(Lines() + "20\tFloorType\tName=面层 100mm\n21\tView3D\tName={三维}\tActive=True\n");
        int count = new FilteredElementCollector(m.Doc).GetElementCount();
        TestModel.Pick(new[] { 10 });
        using (new Dialogs(f => TestModel.Press(f, "取消")))   // the plan to go to
            Assert.Equal(Result.Failed, new AutoDecorateRooms.decorate().DecorateRooms(m.CommandData));
        Assert.Equal(count, new FilteredElementCollector(m.Doc).GetElementCount());

        using (new Dialogs(f =>
        {
            if (f is AutoDecorateRooms.FormProperty)
            {
                var boxes = TestModel.Controls<TextBox>(f).ToList();   // wall base, floor offset, ceiling, skirting from wall and floor (mm)
                for (int i = 0; i < boxes.Count; i++) boxes[i].Text = new[] { "100", "50", "2500", "0", "0" }[i];
            }
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, new AutoDecorateRooms.decorate().DecorateRooms(m.CommandData));
        Assert.Equal(3, m.Doc.ActiveView.Id.IntegerValue);
        var walls = new FilteredElementCollector(m.Doc).OfClass(typeof(Wall)).Cast<Wall>().Where(w => w.Id.IntegerValue > 21).ToList();
        Assert.Equal(new[] { "L(75,100,0;3925,100,0)", "L(3900,75,0;3900,5925,0)", "L(3925,5900,0;75,5900,0)", "L(100,5925,0;100,75,0)" },
            walls.Select(w => ModelFile.CurveText(((LocationCurve)w.Location).Curve)));   // half their width inside the room's boundary (the stand-in's is the walls' centre lines)
        Assert.All(walls, w => Assert.Equal(100, w.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble() * 304.8, 6));
        var slabs = new FilteredElementCollector(m.Doc).OfClass(typeof(Floor)).Cast<Floor>().Select(f => System.Math.Round(f.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM).AsDouble() * 304.8, 6));
        Assert.Equal(new[] { 50.0, 2600, 2700 }, slabs);   // the floor, then the ceiling and its surface layer stacked each a thickness above the height, as the code has it
        Assert.Equal(4, new FilteredElementCollector(m.Doc).OfClass(typeof(WallSweep)).Count());   // a skirting on each finish wall
    }

}
