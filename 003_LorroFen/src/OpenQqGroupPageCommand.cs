/*
 * Runs as a Revit external command that opens a fixed group page in the default browser, ignoring
 * the document, selection and message arguments.
 */
#region Namespaces

using System.Diagnostics;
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
public class OpenQqGroupPageCommand
    :IExternalCommand {
    public  Result Execute( ExternalCommandData commandData, ref string messages, ElementSet elements ) {
        // R网址
        var p = new Process();
        p.StartInfo.FileName = "http://qun.qq.com/air/#123456789";
        // Launch errors surface as exceptions from Start, so the command reports success once the
        // call returns.
        p.Start();
        return Result.Succeeded;
    }
}
