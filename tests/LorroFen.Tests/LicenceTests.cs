using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Xunit;

public class LicenceTests
{
    [Fact]
    public void ChecksRefuseWhenTheLicenceServiceRefuses()
    {
        using (var dialogs = new Dialogs())
        {
            Assert.False(License.HaveLicense());
            Assert.False(License.HasADVGracePeriod());
            Assert.False(PurchasedLicense.GetRAC());
            Assert.False(new License("").CheckAllFunction(License.AllFunction.Item7));
            Assert.False(NetLicenseManager.IsloggedIn);
            Assert.True(dialogs.Closed > 0);   // "未找到可用单机或网络授权"
        }
        var dongle = new DllTool();
        Assert.Equal("0", dongle.lic_is_nbr_issued());
        Assert.Equal("1", dongle.lic_is_expired());
        Assert.NotEmpty(dongle.lic_get_last_err_details());
    }

    [Fact]
    public void GatedCommandStopsAtTheCheckBeforeItsPick()
    {
        var m = new TestModel(TestModel.ExampleModel);
        HostPicks.Elements.Enqueue(new[] { new ElementId(9) });
        string message = "";
        using (new Dialogs())
            Assert.Equal(Result.Cancelled, new SelectTrimBoundaryCommand().Execute(m.CommandData, ref message, new ElementSet()));
        Assert.Single(HostPicks.Elements);
    }

    static TestModel ModelWithWalls(int count, bool marked)
    {
        var m = new TestModel(TestModel.ExampleModel);
        var type = (WallType)m.Doc.GetElement(new ElementId(5));
        var level = (Level)m.Doc.GetElement(new ElementId(1));
        m.Make(d =>
        {
            for (int i = 1; i < count; i++) Wall.Create(d, Line.CreateBound(new XYZ(0, i * 5, 0), new XYZ(20, i * 5, 0)), type.Id, level.Id, 10, 0, false, false);
            if (marked) ExtensibleTools.AddDataToElement(type.Id, d);
            return 0;
        });
        return m;
    }

    [Fact]
    public void SaveGuardRefusesAMarkedModelOverTheFreeCapAndLetsAnUnmarkedOneThrough()
    {
        string target = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".rvt");
        var marked = ModelWithWalls(21, true);
        string message = "";
        Assert.Equal(Result.Succeeded, new SaveLicenseGuard().Execute(marked.CommandData, ref message, new ElementSet()));

        Assert.Throws<Autodesk.Revit.Exceptions.OperationCanceledException>(() => marked.Doc.SaveAs(target));
        Assert.False(File.Exists(target));

        var unmarked = ModelWithWalls(21, false);
        new SaveLicenseGuard().Execute(unmarked.CommandData, ref message, new ElementSet());
        unmarked.Doc.SaveAs(target);
        Assert.Equal(21, new FilteredElementCollector(unmarked.App.OpenDocumentFile(target)).OfClass(typeof(Wall)).GetElementCount());
        File.Delete(target);
        Assert.Empty(unmarked.TaskDialogs);
    }

    [Fact]
    public void MarkedModelsUnderTheCapAndClearedMarksMaySave()
    {
        var m = ModelWithWalls(20, true);
        string error;
        Assert.True(SaveDetectTool.CanSave(m.Doc, out error));
        m.Make(d => Wall.Create(d, Line.CreateBound(new XYZ(0, -5, 0), new XYZ(20, -5, 0)), new ElementId(5), new ElementId(1), 10, 0, false, false));
        // over the cap, the refusal opens the purchase page, which Mono cannot open: the check fails closed
        Assert.ThrowsAny<Exception>(() => SaveDetectTool.CanSave(m.Doc, out error));
        m.Make(d => { ExtensibleTools.ChangeDataToElement(new ElementId(5), d, "0"); return 0; });
        Assert.True(SaveDetectTool.CanSave(m.Doc, out error));
    }

    [Fact]
    public void UnlicensedDocumentsFallThroughToTheCountChecks()
    {
        var m = ModelWithWalls(21, true);
        SaveDetectTool.docNamesWithoutLicense.Add(m.Doc.Title);
        SaveDetectTool.docNamesWithModelType.Add("ARC");
        string error;
        using (var dialogs = new Dialogs())
        {
            Assert.ThrowsAny<Exception>(() => SaveDetectTool.CanSave(m.Doc, out error));
            Assert.Equal(2, dialogs.Closed);   // RAC, then the network licence: both refused, so the wall count decides
        }
        SaveDetectTool.docNamesWithoutLicense.Clear();
        SaveDetectTool.docNamesWithModelType.Clear();
    }

    [Fact]
    public void ImportMarkZeroBlocksTheSave()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "RevitStandIn 2018 project\n1\tProjectInfo\tName=项目信息\t@保存状态:S=0\n");
        var m = new TestModel(file);
        Assert.False(SaveDetectTool.DetecImportFileLicensed(m.Doc));
        string message = "";
        new SaveLicenseGuard().Execute(m.CommandData, ref message, new ElementSet());
        Assert.Throws<Autodesk.Revit.Exceptions.OperationCanceledException>(() => m.Doc.Save());
        Assert.StartsWith("授权检测: ", m.TaskDialogs.Single());

        m.Make(d => d.ProjectInformation.LookupParameter("保存状态").Set("1"));
        Assert.True(SaveDetectTool.DetecImportFileLicensed(m.Doc));
        Assert.True(SaveDetectTool.DetecImportFileLicensed(new TestModel(TestModel.ExampleModel).Doc));
    }
}
