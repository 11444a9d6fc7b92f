/*
 * External command that asks the user to pick one element and reads its runtime type and category.
 * It changes nothing in the document and returns Succeeded.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI.Selection;


[Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
public class NumberByCategoryCommand : Autodesk.Revit.UI.IExternalCommand
{
    public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {

        UIApplication uiapp = commandData.Application;
        UIDocument uidoc = uiapp.ActiveUIDocument;
        Document doc = uidoc.Document;

        // Pressing Esc makes PickObject throw, and this method has no catch around it.
        Autodesk.Revit.DB.Reference r = uidoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, "请选择一个对象，本命令将该类别的对象进行编号");

        Element e = doc.GetElement(r);
        var n = e.GetType();
        var cat = e.Category;

        return Result.Succeeded;
    }


}
