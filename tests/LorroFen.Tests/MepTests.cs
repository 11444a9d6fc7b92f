using Autodesk.Revit.UI;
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
}
