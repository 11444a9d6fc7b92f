/*
 * Revit external command that calls HttpController.MarkLicUsed and asks the user to pick an
 * element. It then resolves that element as a Revit link instance and reaches its linked document.
 * After that it calls MarkLicUsed a second time, and any failure of that call is turned into a
 * warning and a Cancelled result.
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
    public class cmd316 : IExternalCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
        {
            HttpController.MarkLicUsed(0x143);
            
            UIApplication uiApp = commandData.Application;
            Document doc = uiApp.ActiveUIDocument.Document;
            Selection sel = uiApp.ActiveUIDocument.Selection;
            Reference element = sel.PickObject(ObjectType.Element, "选择对象");
            // The as-cast gives null for any element that is not a link instance. In that case
            // doc1 is also null and no exception is raised.
            RevitLinkInstance instance = doc.GetElement(element) as RevitLinkInstance;
            Document doc1 = instance != null ? instance.GetLinkDocument() : null;

            // Only this second call is guarded. A failure here shows a warning asking the user to
            // turn on the network and returns Cancelled, while a failure of the first call at
            // entry propagates out of Execute.
            try
            {
                HttpController.MarkLicUsed(0x13b);
            }
            catch
            {
                TaskDialog.Show("警告", "请开启网络，每周日上午，本插件有3小时网络维护！");
                return Result.Cancelled;
            }

            return Result.Succeeded;
        }
    }

}
