using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Xunit;
using View = Autodesk.Revit.DB.View;

public class MiraDorDocTests
{
    static string Folder()
    {
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(folder);
        return folder;
    }

    static readonly string Plans = "1\tLevel\tName=标高 1\tElevation=0\n2\tLevel\tName=标高 2\tElevation=3600\n3\tViewPlan\tName=标高 1\tLevel=1\n4\tViewPlan\tName=标高 2\tLevel=2\n";

    [Fact]
    public void UpgraderSavesTheFamiliesOfTheFolderAndItsSubfoldersInThisVersion()
    {
        var m = TestModel.Of(Plans);
        string folder = Folder();
        Directory.CreateDirectory(Path.Combine(folder, "门"));
        File.WriteAllText(Path.Combine(folder, "柱.rfa"), "RevitStandIn 2016 family OST_Columns\n");
        File.WriteAllText(Path.Combine(folder, "门", "单扇门.rfa"), "RevitStandIn 2016 family OST_Doors\n");
        var form = new FormUpgrader(m.Doc, m.CommandData);
        using (new Dialogs(f =>
        {
            if (f != form) { f.Close(); return; }   // the count of upgraded files
            TestModel.Controls<TextBox>(f).Single().Text = folder;
            TestModel.Press(f, "升级");
        }))
            Assert.Equal(DialogResult.OK, form.ShowDialog());
        Assert.All(Directory.GetFiles(folder, "*.rfa", SearchOption.AllDirectories), f => Assert.StartsWith("RevitStandIn 2018 family", File.ReadAllLines(f)[0]));
        Directory.Delete(folder, true);
    }

    [Fact]
    public void UpgradeLeavesTheOpenModelInTheFolderAlone()
    {
        string folder = Folder(), model = Path.Combine(folder, "模型.rvt");
        File.WriteAllText(model, "RevitStandIn 2016 project\n" + Plans);
        var m = new TestModel(model);
        using (new Dialogs(f =>
        {
            if (!(f is FormUpgrader)) { f.Close(); return; }
            TestModel.Controls<TextBox>(f).Single().Text = folder;
            TestModel.Press(f, "升级");
        }))
            m.Run(new UpgradeCommand());
        Assert.StartsWith("RevitStandIn 2016 project", File.ReadAllLines(model)[0]);
        Directory.Delete(folder, true);
    }

    [Fact]
    public void EachLevelPlanGetsOneSheet()
    {
        var m = TestModel.Of(Plans);
        foreach (var level in new FilteredElementCollector(m.Doc).OfClass(typeof(Level)).Cast<Level>())
        {
            var plan = new FilteredElementCollector(m.Doc).OfClass(typeof(ViewPlan)).Cast<View>().Single(v => v.Name == level.Name);
            MiraDor.Instance.createSheet(m.Doc, level, plan);
            MiraDor.Instance.createSheet(m.Doc, level, plan);   // already on a sheet: no second one
        }
        Assert.Equal(new[] { "标高 1 平面图", "标高 2 平面图" }, new FilteredElementCollector(m.Doc).OfClass(typeof(ViewSheet)).Select(s => s.Name));
        Assert.Equal(new long[] { 3, 4 }, new FilteredElementCollector(m.Doc).OfClass(typeof(Viewport)).Cast<Viewport>().Select(p => p.ViewId.Value));
    }

    [Fact]
    public void LinkFormGivesTheListedModelsOnlyWhenConfirmed()
    {
        var m = TestModel.Of(Plans);
        Func<string, MiraDor.FormAddLinks> choose = button =>
        {
            using (new Dialogs(f => { TestModel.Controls<ListBox>(f).Single().Items.Add("/models/结构.rvt"); TestModel.Press(f, button); }))
                return new MiraDor.FormAddLinks(m.Doc);
        };
        Assert.Equal(new[] { "/models/结构.rvt" }, choose("链接").result);
        Assert.Empty(choose("取消").result);
    }

    [Fact]
    public void ChangedLinkedModelIsReloadedWhenRevitIdles()
    {
        var m = TestModel.Of(Plans);
        string linked = Path.Combine(Folder(), "结构.rvt");
        File.WriteAllText(linked, "RevitStandIn 2018 project\n" + Plans);
        var instance = m.Make(d => RevitLinkInstance.Create(d, RevitLinkType.Create(d, ModelPathUtils.ConvertUserVisiblePathToModelPath(linked), new RevitLinkOptions(false)).ElementId));
        Assert.True(new RevitLinkedModelFilter().AllowElement(instance));
        Assert.False(new RevitLinkedModelFilter().AllowElement(m.Doc.GetElement(new ElementId(3))));

        LinkedModelStoage.AddFile(linked, File.GetLastWriteTime(linked));
        m.UIApp.Idling += LinkedModelStoage.Application_Idling;
        File.AppendAllText(linked, "5\tLevel\tName=标高 3\tElevation=7200\n");
        File.SetLastWriteTime(linked, DateTime.Now.AddMinutes(1));
        m.UIApp.Idle();
        m.UIApp.Idling -= LinkedModelStoage.Application_Idling;
        Assert.Equal(3, new FilteredElementCollector(instance.GetLinkDocument()).OfClass(typeof(Level)).GetElementCount());
        LinkedModelStoage.DeleteFile(linked, m.Doc);
    }

    [Fact]
    public void AutoSaveSavesAModifiedModelWhenTheIntervalHasPassed()
    {
        OTSetting.mConfigFilePath = Path.Combine(Folder(), "settings.ini");
        string model = Path.Combine(Folder(), "模型.rvt");
        File.WriteAllText(model, "RevitStandIn 2018 project\n" + Plans);
        var m = new TestModel(model);
        var form = new SaveSettingForm { mDoc = m.Doc, uiApp = m.UIApp };
        form.Show();
        TestModel.Controls<CheckBox>(form).Single().Checked = true;
        TestModel.Press(form, "确定");
        Assert.False(form.Visible);
        Assert.True(form.AutoSave);

        m.Make(d => Level.Create(d, 10));
        m.UIApp.Idle();
        Assert.True(m.Doc.IsModified);   // not yet: 15 minutes by default
        OTSetting.Write("AutoSave", "Minutes", "0");
        m.UIApp.Idle();
        Assert.False(m.Doc.IsModified);
        Assert.Equal(3, File.ReadAllLines(model).Count(l => l.Contains("\tLevel\t")));
    }

    [Fact]
    public void NewsAndRequestsSayTheServerCannotBeReached()
    {
        var news = new FormNews();
        news.Show();
        Assert.StartsWith("无法连接资讯服务器 http://127.0.0.1:", TestModel.Controls<TextBox>(news).Single().Text);
        news.Close();

        string said = null;
        var request = new FormUserRequest();
        using (new Dialogs(f =>
        {
            if (f == request) { TestModel.Controls<TextBox>(f).First().Text = "希望增加楼梯工具"; TestModel.Press(f, "提交"); }
            else { said = TestModel.MessageText(f); f.Close(); request.Close(); }
        }))
            request.ShowDialog();
        Assert.StartsWith("无法连接服务器 http://127.0.0.1:", said);
    }

    [Fact]
    public void CadPlugInFilesAreCopiedWhenNewerOrChanged()
    {
        string bundle = Folder(), install = Folder();
        Directory.CreateDirectory(Path.Combine(bundle, "Support"));
        File.WriteAllText(Path.Combine(bundle, "a.arx"), "new");
        File.WriteAllText(Path.Combine(bundle, "Support", "b.lsp"), "new");
        File.WriteAllText(Path.Combine(install, "a.arx"), "old");
        File.SetLastWriteTime(Path.Combine(install, "a.arx"), DateTime.Now.AddHours(-1));
        Assert.True(new UpdateARXByCopy.CheckNeedCopyFile().checkFileDate(install, bundle));
        Assert.Equal("new", File.ReadAllText(Path.Combine(install, "a.arx")));
        Assert.Equal("new", File.ReadAllText(Path.Combine(install, "Support", "b.lsp")));

        File.WriteAllText(Path.Combine(install, "a.arx"), "changed");   // newer, but different: the hash check copies back
        Assert.True(new UpdateARXByCopy.CheckNeedCopyFile().CheckNewFileByFolder(bundle, install));
        Assert.Equal("new", File.ReadAllText(Path.Combine(install, "a.arx")));

        File.WriteAllText(Path.Combine(bundle, "a.arx"), "newer");
        File.SetLastWriteTime(Path.Combine(bundle, "a.arx"), DateTime.Now.AddMinutes(-3));   // less than five minutes newer: kept
        File.SetLastWriteTime(Path.Combine(install, "a.arx"), DateTime.Now.AddMinutes(-6));
        Assert.True(new UpdateARXModule().CopyNewFile(Path.Combine(bundle, "a.arx"), Path.Combine(install, "a.arx")));
        Assert.Equal("new", File.ReadAllText(Path.Combine(install, "a.arx")));
        File.SetLastWriteTime(Path.Combine(install, "a.arx"), DateTime.Now.AddHours(-1));
        Assert.True(new UpdateARXModule().CopyNewFile(Path.Combine(bundle, "a.arx"), Path.Combine(install, "a.arx")));
        Assert.Equal("newer", File.ReadAllText(Path.Combine(install, "a.arx")));
    }

    [Fact]
    public void RecommendCodesCarryTheirCheckDigit()
    {
        Assert.Equal("AB9", RecommendManager.ValicateString("AB"));
        string code = RecommendManager.ValicateString("K3X9Q");
        Assert.True(RecommendManager.IsValicatedString(code));
        Assert.False(RecommendManager.IsValicatedString(code.Substring(0, 5) + (char)(code[5] == '9' ? '0' : code[5] + 1)));
        Assert.False(RecommendManager.IsValicatedString("K3X9Q"));   // too short
    }

    [Fact]
    public void PickToolsStopAtTheLicenceMarkBeforeTheirPick()
    {
        var m = TestModel.Of(Plans);
        HostPicks.Elements.Enqueue(new[] { new ElementId(3) });
        foreach (IExternalCommand command in new IExternalCommand[] { new MiraDor.cmd3081(), new MiraDor.cmd314(), new MiraDor.cmd316() })
            Assert.Throws<UnauthorizedAccessException>(() => m.Run(command));
        Assert.Single(HostPicks.Elements);
    }
}
