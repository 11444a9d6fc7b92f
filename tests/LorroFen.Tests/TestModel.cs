using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

/// <summary>A stand-in document made the way the host makes one, with helpers to add elements inside a transaction.</summary>
class TestModel
{
    public readonly Application App = new Application();
    public readonly UIApplication UIApp;
    public readonly Document Doc;

    public TestModel(string model = null)
    {
        UIApp = new UIApplication(App);
        Doc = model == null ? App.NewProjectDocument(UnitSystem.Metric) : App.OpenDocumentFile(model);
        UIApp.Activate(Doc);
        HostPicks.Clear();
        TaskDialog.Answer = d => TaskDialogResult.Ok;
    }

    public ExternalCommandData CommandData => new ExternalCommandData(UIApp);

    public T Make<T>(System.Func<Document, T> create)
    {
        using (var t = new Transaction(Doc, "test"))
        {
            t.Start();
            T result = create(Doc);
            t.Commit();
            return result;
        }
    }

    public static double Mm(double mm) => mm / 304.8;
}
