/*
 * Holds one shared main form and shows it either modal or modeless, owned by the host's main
 * window. SetMainForm must run before either show method, because both call straight into the
 * stored form. On shutdown that form is closed and disposed only if one was set.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using System.Windows.Forms;

[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
sealed class ExplorerApp : IExternalApplication
{
    /// <summary>
    /// Wraps the host's main window handle once, so every form shown through this class gets that
    /// window as its owner.
    /// </summary>
    static WindowHandleWrapper win32Window = new WindowHandleWrapper(Autodesk.Windows.ComponentManager.ApplicationWindow);

    static FamilyExplorer.FormMain _formMain = null;

    public static FamilyExplorer.FormMain GetMainForm()
    {
        return _formMain;
    }

    public static void SetMainForm(FamilyExplorer.FormMain formMain)
    {
        _formMain = formMain;
    }

    public static DialogResult ShowMainDialog()
    {
        return _formMain.ShowDialog(win32Window);
    }

    public static void ShowMainWindow()
    {
        _formMain.Show(win32Window);
    }

    public Result OnShutdown(UIControlledApplication a)
    {
        if (_formMain != null)
        {
            _formMain.Close();
            _formMain.Dispose();
        }
        return Result.Succeeded;
    }

    public Result OnStartup(UIControlledApplication a)
    {
        return Result.Succeeded;
    }
}
