using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

public class BrabetraFaceTests
{
    [Fact]
    public void FloorFromAFaceCoversThePickedFloorsTopOnTheChosenLevel()
    {
        var m = TestModel.Of("1\tLevel\tName=标高 1\tElevation=0\n2\tLevel\tName=标高 2\tElevation=3000\n3\tWallType\tName=常规 - 200mm\n4\tFloorType\tName=常规 - 150mm\n"
            + "5\tFloor\tType=4\tLevel=2\tProfile=L(0,0,3000;4000,0,3000)|L(4000,0,3000;4000,3000,3000)|L(4000,3000,3000;0,3000,3000)|L(0,3000,3000;0,0,3000)\n");
        TestModel.Pick(new[] { 5 });
        using (new Dialogs(f =>
        {
            TestModel.Controls<ComboBox>(f).Single(c => c.Items.Contains("标高 3000")).SelectedIndex = 1;
            TestModel.Controls<NumericUpDown>(f).Single().Text = "5";
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, m.Run(new BRABETRA.FaceGenElementCmd()));
        var floor = new FilteredElementCollector(m.Doc).OfClass(typeof(Floor)).Cast<Floor>().Single(f => f.Id.IntegerValue != 5);
        Assert.Equal(new ElementId(2), floor.LevelId);
        Assert.Equal("5", floor.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString());
        Assert.Equal("楼板", floor.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).AsString());
        Assert.Equal(100, floor.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM).AsDouble() * 304.8, 6);   // on the picked floor's top
        var box = floor.get_BoundingBox(null);
        Assert.Equal(new[] { 0.0, 0, 4000, 3000 }, new[] { box.Min.X, box.Min.Y, box.Max.X, box.Max.Y }.Select(v => System.Math.Round(v * 304.8)));
    }
}
