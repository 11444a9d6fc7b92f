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
}
