/*
 * Opens a fixed web page in the user's default browser when run as a Revit external command,
 * leaving the document untouched.
 */
#region Namespaces

using System.Diagnostics;
using System.Security.Permissions;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;


#endregion

[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]

public class OpenBrabeTraArticleCommand
    :IExternalCommand {
    public  Result Execute( ExternalCommandData commandData, ref string messages, ElementSet elements ) {
        // R网址
        var p = new Process();
        // A web address works as FileName only because .NET Framework defaults UseShellExecute to
        // true, which lets the shell pick the browser.
        p.StartInfo.FileName = "http://www.bimsite.example/index.aspx?q=/content/article/22";
        p.Start();
        return Result.Succeeded;
    }
}
