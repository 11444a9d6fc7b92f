/*
 * Revit external command that calls HttpController.MarkLicUsed, asks the user to pick one element,
 * and looks that element up in the active document. It returns Cancelled whenever it reaches the
 * end.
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
    public class cmd3081 : IExternalCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            HttpController.MarkLicUsed(0x135);
            
            UIApplication uiApp = commandData.Application;
            UIDocument uiDoc = uiApp.ActiveUIDocument;
            Document doc = uiDoc.Document;
            // The prompt asks the user to select the column to be annotated. If the user cancels
            // the pick, PickObject throws, so the lookup below is never reached.
            Reference pickedElement = uiDoc.Selection.PickObject(ObjectType.Element, "选择标注需要标注的柱子");
            Element element = doc.GetElement(pickedElement);
            return Result.Cancelled;
        }
    }

}
