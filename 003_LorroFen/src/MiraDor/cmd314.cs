/*
 * Revit external command that calls HttpController.MarkLicUsed, asks the user to pick one element,
 * and returns Succeeded. It starts no transaction and makes no change to the document.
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
    public class cmd314 : IExternalCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
        {
            HttpController.MarkLicUsed(0x141);
            
            UIApplication uiApp = commandData.Application;
            Document doc = uiApp.ActiveUIDocument.Document;
            Selection sel = uiApp.ActiveUIDocument.Selection;
            // If the user presses Esc, PickObject throws, so Succeeded is reached only after an
            // element has actually been picked.
            Reference element = sel.PickObject(ObjectType.Element, "选择对象");
            return Result.Succeeded;
        }
    }

}
