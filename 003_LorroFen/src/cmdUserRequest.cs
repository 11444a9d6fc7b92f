/*
 * Revit command that shows the FormUserRequest dialog modally and reports success once the dialog
 * closes.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class cmdUserRequest : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        FormUserRequest form = new FormUserRequest();
        form.ShowDialog();
        // The dialog's outcome is not checked.
        return Result.Succeeded;
    }
}
