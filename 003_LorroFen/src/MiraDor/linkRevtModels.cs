/*
 * Revit external command that calls HttpController.MarkLicUsed and then builds FormAddLinks from
 * the active document. It reads the form's result paths right after construction. For each path,
 * it creates a Revit link type and one link instance in a transaction of its own. If the result is
 * empty, no transaction is started and the command still returns Succeeded.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Architecture;
using DA = Autodesk.Revit.DB.Architecture;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using SYVEFEN;


namespace MiraDor
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class linkRevtModels : IExternalCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
        {
            HttpController.MarkLicUsed(0xf8);
            
            UIApplication uiApp = commandData.Application;
            Document doc = uiApp.ActiveUIDocument.Document;
            FormAddLinks links = new FormAddLinks(doc);
            foreach (string s in links.result)
            {
                Transaction t = new Transaction(doc, "Link Revit Model");
                t.Start();
                // The user-visible path string is converted into the ModelPath that
                // RevitLinkType.Create requires.
                ModelPath mp = ModelPathUtils.ConvertUserVisiblePathToModelPath(s);
                
                // Passing false to RevitLinkOptions marks the link path as not relative. The
                // instance is then created from the new link type's id.
                RevitLinkOptions ro = new RevitLinkOptions(false);
                RevitLinkLoadResult linkResult = RevitLinkType.Create(doc, mp, ro);
                RevitLinkInstance ins = RevitLinkInstance.Create(doc, linkResult.ElementId);
                // Each path commits separately, so links created for earlier paths remain in the
                // document if a later path fails.
                t.Commit();
            }
            return Result.Succeeded;
        }
    }
}
