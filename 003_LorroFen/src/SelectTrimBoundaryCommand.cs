/*
 * External command that, with a licence, asks the user to pick a face as the trim or extend
 * boundary and returns Succeeded. Without a licence it returns Cancelled. Any exception from the
 * pick, including the one thrown on Esc, is swallowed, so Esc also ends in Succeeded.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Architecture;


[Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
[Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
public class SelectTrimBoundaryCommand : IExternalCommand
{

    public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        if (!License.HaveLicense()) return Result.Cancelled;
        UIApplication uiapp = commandData.Application;
        Document doc = uiapp.ActiveUIDocument.Document;
        Selection sel = uiapp.ActiveUIDocument.Selection;

        try
        {
            var e = sel.PickObject(ObjectType.Face, "请选择裁剪或延伸的边界面");

        }
        catch (Exception) { }
        return Result.Succeeded;
    }   

} //end of class
