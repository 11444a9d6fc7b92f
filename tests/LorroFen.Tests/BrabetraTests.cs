using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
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
}
