using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

/// <summary>A stand-in document made the way the host makes one, with helpers to add elements inside a transaction.</summary>
class TestModel
{
    public readonly Autodesk.Revit.ApplicationServices.Application App = new Autodesk.Revit.ApplicationServices.Application();
    public readonly UIApplication UIApp;
    public readonly Document Doc;
    /// <summary>The task dialogs the code showed, as "title: instruction"; each is answered OK.</summary>
    public readonly List<string> TaskDialogs = new List<string>();

    /// <summary>The host example's model: levels 1-2, plans 3-4, wall type 5, grids 6-8, wall 9, column 10-12.</summary>
    public static readonly string ExampleModel = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "RevitHost", "example.rvt");

    public TestModel(string model = null)
    {
        UIApp = new UIApplication(App);
        Doc = model == null ? App.NewProjectDocument(UnitSystem.Metric) : App.OpenDocumentFile(model);
        UIApp.Activate(Doc);
        HostPicks.Clear();
        TaskDialog.Answer = d => { TaskDialogs.Add(d.Title + ": " + d.MainInstruction); return TaskDialogResult.Ok; };
    }

    /// <summary>A model from the lines of a model file (written to a file that is gone once read; its path does not end in .rvt).</summary>
    public static TestModel Of(string modelFile)
    {
        string file = System.IO.Path.GetTempFileName();
        System.IO.File.WriteAllText(file, "RevitStandIn 2018 project\n" + modelFile);
        var m = new TestModel(file);
        System.IO.File.Delete(file);
        return m;
    }

    public ExternalCommandData CommandData => new ExternalCommandData(UIApp);

    public Result Run(IExternalCommand command)
    {
        string message = "";
        return command.Execute(CommandData, ref message, new ElementSet());
    }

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

    /// <summary>What the user picks, one group of element ids a pick.</summary>
    public static void Pick(params int[][] groups)
    {
        foreach (var g in groups) HostPicks.Elements.Enqueue(g.Select(id => new ElementId(id)).ToList());
    }

    /// <summary>The controls of a form of the given type, however deep.</summary>
    public static IEnumerable<T> Controls<T>(Control parent) where T : Control =>
        parent.Controls.Cast<Control>().SelectMany(c => (c is T t ? new[] { t } : new T[0]).Concat(Controls<T>(c)));

    /// <summary>The text of a message box (Mono draws it itself and keeps it in a field).</summary>
    public static string MessageText(Form box) => (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(box);

    public static void Press(Control form, string text) => Controls<Button>(form).First(b => b.Text == text).PerformClick();

    /// <summary>Answers Mono's file dialog (a DialogForm) with the file, in its file-name box; false for another form.</summary>
    public static bool OpenFile(Form form, string file)
    {
        if (form.GetType().Name != "DialogForm") return false;
        Controls<ComboBox>(form).First(c => c.DropDownStyle != ComboBoxStyle.DropDownList).Text = file;
        Press(form, "Open");
        return true;
    }
}

/// <summary>Closes the Windows Forms dialogs (message boxes) that the code under test opens, counting them; or answers each once as told.</summary>
class Dialogs : IDisposable
{
    readonly System.Threading.Timer timer;
    readonly HashSet<Form> closed = new HashSet<Form>();
    readonly Action<Form> answer;
    public int Closed { get { lock (closed) return closed.Count; } }

    public Dialogs(Action<Form> answer = null) { this.answer = answer ?? (f => f.Close()); timer = new System.Threading.Timer(_ => Sweep(), null, 200, 200); }

    void Sweep()
    {
        try
        {
            foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                if (form.IsHandleCreated && form.Visible && !Answered(form)) form.BeginInvoke((Action)(() =>
                {
                    lock (closed) if (!closed.Add(form)) return;
                    try { answer(form); }
                    catch (Exception ex) { failure = failure ?? ex; form.Close(); }   // a failed answer must not leave the dialog open
                }));
        }
        catch (Exception) { }   // the list changes while the code under test opens and closes forms
    }

    Exception failure;

    bool Answered(Form form) { lock (closed) return closed.Contains(form); }

    public void Dispose()
    {
        timer.Dispose();
        if (failure != null) throw new Exception("answering a dialog failed", failure);
    }
}
