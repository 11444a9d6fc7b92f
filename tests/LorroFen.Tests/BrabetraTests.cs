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
}
