using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

public class BrabetraLinkTests
{
    /// <summary>A host with a link (instance 5) of a model holding a wall 4 (6 m along x, 3 m high) and a floor 5 (150 mm, top at 3 m); the link is preselected and the element picked.</summary>
    static TestModel Linked(int picked = 4)
    {
        string link = Path.GetTempFileName();
        File.WriteAllText(link, "RevitStandIn 2018 project\n1\tLevel\tName=标高 1\tElevation=0\n2\tWallType\tName=常规 - 200mm\n3\tFloorType\tName=常规 - 150mm\t@FLOOR_ATTR_DEFAULT_THICKNESS_PARAM:L=150\n"
            + "4\tWall\tType=2\tLevel=1\tCurve=L(0,0,0;6000,0,0)\t@WALL_USER_HEIGHT_PARAM:L=3000\n"
            + "5\tFloor\tType=3\tLevel=1\tProfile=L(0,0,3000;6000,0,3000)|L(6000,0,3000;6000,4000,3000)|L(6000,4000,3000;0,4000,3000)|L(0,4000,3000;0,0,3000)\n");
        var m = TestModel.Of("1\tLevel\tName=标高 1\tElevation=0\n2\tWallType\tName=常规 - 200mm\n3\tFloorType\tName=常规 - 150mm\n4\tRevitLinkType\tPath=" + link + "\n5\tRevitLinkInstance\tType=4\n");
        File.Delete(link);
        m.UIApp.ActiveUIDocument.Selection.SetElementIds(new[] { new ElementId(5) });
        TestModel.Pick(new[] { picked });
        return m;
    }

    static System.Collections.Generic.List<T> All<T>(TestModel m) => new FilteredElementCollector(m.Doc).OfClass(typeof(T)).Cast<T>().ToList();

    [Fact]
    public void FoundationBedLaysItsLayersUnderThePickedLinkedElement()
    {
        var m = Linked();
        using (new Dialogs(f =>
        {
            TestModel.Controls<CheckBox>(f).Single().Checked = true;
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, m.Run(new BRABETRA.CommandFoundationBed()));
        var floors = All<Floor>(m).OrderByDescending(f => f.get_BoundingBox(null).Max.Z).ToList();
        Assert.Equal(new[] { "防水层 4mm", "找平层 20mm", "垫层 100mm" }, floors.Select(f => f.FloorType.Name));
        Assert.Equal(new[] { 0.0, -4, -24 }, floors.Select(f => System.Math.Round(f.get_BoundingBox(null).Max.Z * 304.8, 3)));
        var box = floors[2].get_BoundingBox(null);
        Assert.Equal(2400, box.Min.X * 304.8, 3);   // 1200 wide, centred on the wall's middle
        Assert.Equal(-600, box.Min.Y * 304.8, 3);
        var walls = All<Wall>(m);
        Assert.Equal(4, walls.Count);   // the side waterproofing around the wall
        Assert.All(walls, w => Assert.Equal(4, w.Width * 304.8, 3));
    }

    [Fact]
    public void FoundationBedUnderALinkedFloorStartsAtTheFloorsBottom()
    {
        var m = Linked(5);
        using (new Dialogs(f => TestModel.Press(f, "确定")))
            Assert.Equal(Result.Succeeded, m.Run(new BRABETRA.CommandFoundationBed()));
        Assert.Equal(2850, All<Floor>(m).Max(f => f.get_BoundingBox(null).Max.Z) * 304.8, 3);   // the waterproof layer's top
    }

    [Fact]
    public void PlasterLinesBothSidesOfThePickedLinkedWall()
    {
        var m = Linked();
        using (new Dialogs(f => TestModel.Press(f, "确定")))
            Assert.Equal(Result.Succeeded, m.Run(new BRABETRA.CommandPlaster()));
        var walls = All<Wall>(m);
        Assert.Equal(new[] { -110.0, 110 }, walls.Select(w => System.Math.Round(((LocationCurve)w.Location).Curve.GetEndPoint(0).Y * 304.8, 3)).OrderBy(y => y));
        Assert.All(walls, w => Assert.Equal("抹灰 20mm", w.WallType.Name));
        Assert.All(walls, w => Assert.Equal(6000, ((LocationCurve)w.Location).Curve.Length * 304.8, 3));
    }
}
