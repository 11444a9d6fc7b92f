// The host example: does Revit's part for an add-in. It reads a manifest, loads the assembly, starts the applications,
// opens a model as the active document, runs one command on it, prints the result and the model, shuts the applications down
// and saves when asked.
// mono RevitHost.exe <manifest.addin> [--model FILE] [--run FULLCLASSNAME] [--select ID[,ID...]] [--pick ID[,ID...]]... [--point X,Y,Z]... [--save FILE]
// Points are in millimetres, like the model file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

static class RevitHost
{
    [STAThread]
    static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: RevitHost.exe <manifest.addin> [--model FILE] [--run FULLCLASSNAME] [--select ID[,ID...]] [--pick ID[,ID...]]... [--point X,Y,Z]... [--save FILE]");
            return 2;
        }
        string manifest = args[0], model = null, run = null, save = null;
        List<ElementId> select = null;   // what the user has selected when the command starts
        for (int i = 1; i < args.Length; i++)
        {
            string value = i + 1 < args.Length ? args[i + 1] : throw new ArgumentException(args[i] + " needs a value");
            List<ElementId> Ids() => value.Split(',').Select(s => new ElementId(long.Parse(s))).ToList();
            switch (args[i++])
            {
                case "--model": model = value; break;
                case "--run": run = value; break;
                case "--save": save = value; break;
                case "--select": select = Ids(); break;
                case "--pick": HostPicks.Elements.Enqueue(Ids()); break;
                case "--point":
                    var mm = value.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture) / 304.8).ToArray();
                    HostPicks.Points.Enqueue(new XYZ(mm[0], mm[1], mm[2]));
                    break;
                default: throw new ArgumentException("unknown option " + args[i - 1]);
            }
        }

        var entries = XDocument.Load(manifest).Root.Elements("AddIn").Select(a => new
        {
            Type = (string)a.Attribute("Type"),
            Assembly = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(manifest)), ((string)a.Element("Assembly")).Replace('\\', '/')),
            ClassName = ((string)a.Element("FullClassName") ?? (string)a.Element("ClientId")).Trim(),
            AddInId = (string)a.Element("AddInId"),
        }).ToList();

        AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
        {
            string name = new AssemblyName(e.Name).Name + ".dll";
            return entries.Select(x => Path.Combine(Path.GetDirectoryName(x.Assembly), name)).Where(File.Exists).Select(Assembly.LoadFrom).FirstOrDefault();
        };

        var app = new Application();
        var uiApp = new UIApplication(app);
        var controlled = new UIControlledApplication(uiApp);
        Func<string, string, object> create = (file, cls) =>
            Activator.CreateInstance(Assembly.LoadFrom(file).GetType(cls, true), true);

        var started = new List<IExternalApplication>();
        foreach (var entry in entries.Where(x => x.Type == "Application"))
        {
            var application = (IExternalApplication)create(entry.Assembly, entry.ClassName);
            Console.WriteLine("OnStartup " + entry.ClassName + ": " + application.OnStartup(controlled));
            started.Add(application);
        }

        Document doc = model != null ? app.OpenDocumentFile(model) : app.NewProjectDocument(UnitSystem.Metric);
        uiApp.Activate(doc);
        if (select != null) uiApp.ActiveUIDocument.Selection.SetElementIds(select);

        if (run != null)
        {
            var entry = entries.FirstOrDefault(x => x.Type == "Command" && x.ClassName == run) ?? throw new ArgumentException("no command " + run + " in " + manifest);
            var command = (IExternalCommand)create(entry.Assembly, entry.ClassName);
            if (entry.AddInId != null) uiApp.ActiveAddInId = new AddInId(new Guid(entry.AddInId.Trim()));
            var mode = command.GetType().GetCustomAttribute<TransactionAttribute>()?.Mode ?? TransactionMode.Manual;
            string message = "";
            Result result;
            Transaction transaction = mode == TransactionMode.Automatic ? new Transaction(doc, run) : null;
            transaction?.Start();
            try
            {
                result = command.Execute(new ExternalCommandData(uiApp), ref message, new ElementSet());
                while (System.Windows.Forms.Application.OpenForms.Count > 0)
                {
                    System.Windows.Forms.Application.DoEvents();
                    uiApp.Idle();
                    System.Threading.Thread.Sleep(20);
                }
            }
            catch (Exception ex)
            {
                result = Result.Failed;
                message = ex.GetType().FullName + ": " + ex.Message;
                if (Environment.GetEnvironmentVariable("REVITHOST_TRACE") != null) Console.Error.WriteLine(ex);
            }
            if (transaction != null && transaction.GetStatus() == TransactionStatus.Started)
            {
                if (result == Result.Succeeded) transaction.Commit(); else transaction.RollBack();
            }
            Console.WriteLine("Result: " + result);
            Console.WriteLine("Message: " + message);
            var selected = uiApp.ActiveUIDocument.Selection.GetElementIds();
            if (selected.Count > 0) Console.WriteLine("Selected: " + string.Join(",", selected));
        }

        doc = uiApp.ActiveUIDocument.Document;
        Console.WriteLine("Model " + (doc.PathName.Length > 0 ? doc.PathName : doc.Title) + ":");
        foreach (Element e in new FilteredElementCollector(doc)) Console.WriteLine(ModelFile.Describe(e));

        foreach (var application in started) Console.WriteLine("OnShutdown " + application.GetType().FullName + ": " + application.OnShutdown(controlled));

        if (save != null)
        {
            try
            {
                doc.SaveAs(Path.GetFullPath(save), new SaveAsOptions { OverwriteExistingFile = true });
                Console.WriteLine("Saved " + save);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Not saved: " + ex.Message);
                return 1;
            }
        }
        // Ends here, as Revit does: forms an add-in left undisposed would otherwise be finalized by Mono's
        // shutdown after their fonts, which throws.
        Environment.Exit(0);
        return 0;
    }
}
