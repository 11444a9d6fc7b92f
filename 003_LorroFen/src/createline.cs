/*
 * Lets the user place instances of the generic model family type named "DrawLine" and then reports
 * how many were added. PlaceLines records the ids of all generic model family instances before the
 * placement prompt, runs the prompt, and then counts instances of that category that were not in
 * the recorded set. The count appears in a task dialog.
 */
#region Namespaces
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Structure;
using System.Windows.Forms;
#endregion

[Regeneration(RegenerationOption.Manual)]
[Transaction(TransactionMode.Manual)]
public class createline : IExternalCommand
{
    public Autodesk.Revit.UI.Result Execute(
      ExternalCommandData commandData,
      ref string messages,
      ElementSet elements)
    {
        if (!License.HaveLicense()) { return Autodesk.Revit.UI.Result.Cancelled; }
        return PlaceLines(commandData);
    }

    internal Autodesk.Revit.UI.Result PlaceLines(ExternalCommandData commandData)
    {
        Autodesk.Revit.DB.Document doc = commandData.Application.ActiveUIDocument.Document;
         //First get all the family instances which are already in the document
        FilteredElementCollector instanceCollector = new FilteredElementCollector(doc);
        instanceCollector.OfCategory(BuiltInCategory.OST_GenericModel);
        instanceCollector.OfClass(typeof(FamilyInstance));
        FilteredElementCollector symbolCollector = new FilteredElementCollector(doc);
        symbolCollector.OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_GenericModel);
        FamilySymbol sym = null;
        foreach (Element e in symbolCollector)
        {
            // The first symbol whose name matches exactly is used; if none exists, no prompt
            // appears and the reported count is normally zero.
            if (e.Name.Equals("DrawLine"))
            {
                sym = e as FamilySymbol;
                break;
            }
        }


        // The ids are taken before the prompt, so they describe the document as it was before
        // placement.
        System.Collections.Generic.ICollection<ElementId> originInstanceIds = instanceCollector.ToElementIds();

        Autodesk.Revit.UI.UIDocument uidoc = new Autodesk.Revit.UI.UIDocument(doc);

        try
        {
            // The prompt keeps placing instances until the user cancels, which surfaces as
            // OperationCanceledException and is swallowed so the count still runs.
            if (sym != null) uidoc.PromptForFamilyInstancePlacement(sym);
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException) { }
         //after placement, count the newly placed instances

        FilteredElementCollector newInstanceCollector = new FilteredElementCollector(doc);
        // Excluding the earlier ids leaves only instances created during the prompt. Revit refuses
        // an empty exclusion list, so it is applied only when there were instances before.
        if (originInstanceIds.Count > 0)
            newInstanceCollector.Excluding(originInstanceIds);
        newInstanceCollector.OfCategory(BuiltInCategory.OST_GenericModel);
        newInstanceCollector.OfClass(typeof(FamilyInstance));
        // The count covers every generic model instance created during the prompt, whatever its
        // type.
        int currentInstanceCount = newInstanceCollector.ToElementIds().Count;
        TaskDialog.Show("title", currentInstanceCount.ToString()+" lines just appended");

        return Autodesk.Revit.UI.Result.Succeeded;

    }
}
