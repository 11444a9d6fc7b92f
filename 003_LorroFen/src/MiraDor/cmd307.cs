/*
 * Revit external command that calls HttpController.MarkLicUsed and then opens FormUpgrader as a
 * modal dialog, centered on screen, passing it the active document and the command data. The
 * command returns Succeeded only when the dialog closes with OK; any other dialog result returns
 * Cancelled.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Architecture;
using DA = Autodesk.Revit.DB.Architecture;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using SYVEFEN;


namespace MiraDor
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class cmd307 : IExternalCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
        {
            HttpController.MarkLicUsed(0x133);

            Autodesk.Revit.UI.UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;
            FormUpgrader up = new FormUpgrader(doc, commandData);
            up.StartPosition = FormStartPosition.CenterScreen;
            // Execute starts no transaction itself; the command's only result is the dialog
            // outcome.
            if (up.ShowDialog() == DialogResult.OK)
            {
                return Result.Succeeded;
            }
            return Result.Cancelled;
        }
    }
}
