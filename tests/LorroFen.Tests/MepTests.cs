using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Xunit;

public class MepTests
{
    [Fact]
    public void PipeBendingShowsItsSettingsThenStopsAtTheLicenceCheck()
    {
        var m = new TestModel(TestModel.ExampleModel);
        int shown = 0;
        using (new Dialogs(f => { if (f is MiraDor.Data.mainForm) shown++; else f.Close(); }))
            Assert.Equal(Result.Failed, m.Run(new PipeBend.PipeBend()));
        Assert.Equal(1, shown);
    }
    [Fact]
    public void TagsAddedWhileTheDialogIsOpenAreDeletedOnOk()
    {
        var m = new TestModel(TestModel.ExampleModel);
        var wall = m.Doc.GetElement(new Autodesk.Revit.DB.ElementId(9));
        Autodesk.Revit.DB.IndependentTag before = m.Make(d => d.Create.NewTag(d.ActiveView, wall, false, Autodesk.Revit.DB.TagMode.TM_ADDBY_CATEGORY, Autodesk.Revit.DB.TagOrientation.Horizontal, Autodesk.Revit.DB.XYZ.Zero)), during = null;
        using (new Dialogs(f =>
        {
            during = m.Make(d => d.Create.NewTag(d.ActiveView, wall, false, Autodesk.Revit.DB.TagMode.TM_ADDBY_CATEGORY, Autodesk.Revit.DB.TagOrientation.Horizontal, Autodesk.Revit.DB.XYZ.Zero));
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, m.Run(new DeleteMepTag.DeleteMepTagCmd()));
        Assert.NotNull(m.Doc.GetElement(before.Id));
        Assert.Null(m.Doc.GetElement(during.Id));
    }
    [Fact]
    public void HoleSettingsComeBackFromTheDialogAndABadSizeKeepsItOpen()
    {
        var form = new FormHole();
        bool stayed = false;
        using (new Dialogs(f =>
        {
            if (!(f is FormHole)) { f.Close(); return; }   // the message about the bad size
            var combos = TestModel.Controls<ComboBox>(f).ToList();
            combos[0].SelectedIndex = 1;   // pipes
            combos.Last().SelectedIndex = 1;   // the sleeve two sizes up
            var boxes = TestModel.Controls<TextBox>(f).ToList();
            boxes[6].Text = "x";   // the sleeve diameter
            TestModel.Press(f, "确定");
            stayed = f.Visible;
            boxes[6].Text = "200";
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(DialogResult.OK, form.ShowDialog());
        Assert.True(stayed);
        Assert.Equal((TargetMEPCurveType.Pipe, 2, 200.0), (form.pipeOrDuct, form.upperPipeLevel, form.casingDiameter));
    }

    [Fact]
    public void PipeDialogReadsTheDiameterTableAndKeepsItsSettings()
    {
        OTSetting.mConfigFilePath = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".ini");
        var m = new TestModel(TestModel.ExampleModel);
        var form = new InsertPipeForm(m.Doc);
        Assert.True(form.bLoadDiameter);   // config\PipeList.xml beside the add-in's folder
        Assert.Equal(100, form.lastDiameter);   // DN100 at first
        form.SetLayerName("给水");
        form.WriteSettings();
        Assert.Equal("给水", new InsertPipeForm(m.Doc).lastLayerName);
        Assert.False(form.escapeBySelectMode);
    }

    [Fact]
    public void DrawLinesArePlacedAtThePointsUntilTheyRunOut()
    {
        var m = TestModel.Of("1\tLevel\tName=标高 1\tElevation=0\n2\tViewPlan\tName=标高 1\tLevel=1\tActive=True\n"
            + "3\tFamily\tName=线\tCategory=OST_GenericModel\n4\tFamilySymbol\tName=DrawLine\tFamily=3\n");
        HostPicks.Points.Enqueue(new XYZ(0, 0, 0));
        HostPicks.Points.Enqueue(new XYZ(10, 0, 0));
        Assert.Equal(Result.Succeeded, new createline().PlaceLines(m.CommandData));
        var placed = new FilteredElementCollector(m.Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
        Assert.Equal(new[] { "0,0,0", "3048,0,0" }, placed.Select(f => ModelFile.Point(((LocationPoint)f.Location).Point)));
        Assert.All(placed, f => Assert.Equal(4, f.Symbol.Id.IntegerValue));
        Assert.Equal("title: 0 lines just appended", m.TaskDialogs.Single());   // the ids before are read again after the placement
    }

    [Fact]
    public void GatedMepCommandsStopAtTheirChecks()
    {
        var m = new TestModel(TestModel.ExampleModel);
        using (new Dialogs())
        {
            Assert.Equal(Result.Cancelled, m.Run(new AddHoleCommand()));
            Assert.Equal(Result.Cancelled, m.Run(new ExportScheduleToCsv()));
            Assert.Equal(Result.Cancelled, m.Run(new NorviRen.SprinklerPipeImportCommand()));   // after its help dialog
            Assert.Equal(Result.Failed, m.Run(new CreatePipesAlongBaseLines()));   // Revit MEP only
        }
    }
}
