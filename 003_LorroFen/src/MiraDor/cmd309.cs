/*
 * Revit external command that calls HttpController.MarkLicUsed and then shows FormUnderlay as a
 * modal dialog, centered on screen. The dialog receives the command data and the active document.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Runtime.CompilerServices;
using SYVEFEN;
using System.Windows.Forms;

namespace MiraDor
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class cmd309 : IExternalCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
        {
            HttpController.MarkLicUsed(0x135);
           
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Autodesk.Revit.DB.Document doc = uidoc.Document;

            FormUnderlay up = new FormUnderlay(commandData, doc);
            up.StartPosition = FormStartPosition.CenterScreen;
            // Only an OK result reports Succeeded to Revit. Closing the dialog any other way
            // returns Cancelled. Execute starts no transaction of its own.
            if (up.ShowDialog() == DialogResult.OK)
            {
                return Result.Succeeded;
            }
            
            return Result.Cancelled;

        }
    }

}
