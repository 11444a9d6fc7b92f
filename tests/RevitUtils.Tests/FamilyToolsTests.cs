using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitUtils;
using Xunit;

public class FamilyToolsTests : IDisposable
{
    readonly string folder = Path.Combine(Path.GetTempPath(), "famtools-" + Guid.NewGuid().ToString("N"));
    readonly Document project;

    public FamilyToolsTests()
    {
        Directory.CreateDirectory(folder);
        var app = new Application();
        project = app.NewProjectDocument(UnitSystem.Metric);
        RevitTools.RevitUIApp = new UIApplication(app);
        RevitTools.RevitUIApp.Activate(project);
    }

    public void Dispose() => Directory.Delete(folder, true);

    string WriteFamily(string name, params string[] types)
    {
        string path = Path.Combine(folder, name + ".rfa");
        File.WriteAllText(path, "RevitStandIn 2016 family OST_Furniture\n0\tFamilyParameter\tName=宽度\tType=Length\tInstance=0\tGroup=PG_GEOMETRY\n"
            + string.Concat(types.Select((t, i) => "0\tFamilyType\tName=" + t + "\t@宽度=" + (600 + 100 * i) + "\n")));
        return path;
    }

    [Fact]
    public void LoadingAFamilyPutsItInTheProjectAndMarksItLoaded()
    {
        string chair = WriteFamily("椅子", "小", "大");
        WriteFamily("桌子", "标准");

        Assert.All(FamilyTools.GetFamiliesFromFolder(folder), f => Assert.IsType<UnloadedFamily>(f));

        Assert.Equal(Result.Succeeded, FamilyTools.ExcecuteLoadFamily(chair));

        var family = new FilteredElementCollector(project).OfClass(typeof(Family)).Cast<Family>().Single();
        Assert.Equal("椅子", family.Name);
        Assert.Equal(new[] { "大", "小" }, FamilyTools.GetFamilySymbolsFromFamily(family).Select(s => s.Name).OrderBy(n => n));
        var listed = FamilyTools.GetFamiliesFromFolder(folder).ToDictionary(f => f.FamilyName);
        Assert.IsType<LoadedFamily>(listed["椅子"]);
        Assert.IsType<UnloadedFamily>(listed["桌子"]);
    }

    [Fact]
    public void ParameterTableHasAHeaderAndOneRowPerType()
    {
        var family = FamilyTools.GetMyFamilyFromFile(WriteFamily("柜子", "A", "B"));
        var table = FamilyTools.GetParameterTable(family.FamilyRfaFile, family.FamilyDocument);
        Assert.Equal(new[] { "类别名称", "宽度" }, table.Title);
        Assert.Equal(2, table.DataCount);
        Assert.Equal(new[] { "A", "600" }, table[0]);
        Assert.Equal(new[] { "B", "700" }, table[1]);
    }

    [Fact]
    public void VersionComesFromTheFileAndIsZeroForAnUnreadableOne()
    {
        Assert.Equal(2016, FamilyTools.GetVersion(WriteFamily("门", "M1")));
        string junk = Path.Combine(folder, "junk.rfa");
        File.WriteAllText(junk, "not a family");
        Assert.Equal(0, FamilyTools.GetVersion(junk));
    }
}
