/*
 * Command cmd306 copies chosen parameter values from one picked element to other elements of the
 * same category. The user picks a source, then chooses parameter names in FormSuperBrush, then
 * picks targets through CategoryFilter. CategoryFilter's static currentCat must be set to the
 * source's category before that target pick. All copies run in one transaction, so any exception
 * rolls back every target.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

[Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual), Autodesk.Revit.Attributes.Regeneration(RegenerationOption.Manual)]
public class cmd306 : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        UIApplication uiApp = commandData.Application;
        Document doc = uiApp.ActiveUIDocument.Document;
        Selection sel = uiApp.ActiveUIDocument.Selection;

        Reference sourceRef;
        try
        {
            sourceRef = sel.PickObject(ObjectType.Element, "Pick the source element");
        }
        catch
        {
            return Result.Cancelled;
        }
        Element sourceElem = doc.GetElement(sourceRef);

        FormSuperBrush form = new FormSuperBrush(sourceElem);
        if (form.ShowDialog() != DialogResult.OK)
        {
            return Result.Cancelled;
        }
        // Cancelling the form or choosing no parameters ends as Cancelled with nothing changed.
        List<string> paramNames = form.selectParameterName;
        if (paramNames == null || paramNames.Count == 0)
        {
            return Result.Cancelled;
        }

        // Set before PickObjects because the filter reads this static while picking. A source
        // without a category leaves it null, which blocks every target.
        CategoryFilter.currentCat = sourceElem.Category;
        CategoryFilter catFilter = new CategoryFilter();
        IList<Reference> targetRefs;
        try
        {
            targetRefs = sel.PickObjects(ObjectType.Element, catFilter, "Pick the target elements");
        }
        catch
        {
            return Result.Cancelled;
        }

        Transaction trans = new Transaction(doc, "Super brush");
        trans.Start();
        try
        {
            foreach (Reference targetRef in targetRefs)
            {
                Element targetElem = doc.GetElement(targetRef);
                foreach (string name in paramNames)
                {
                    // Parameters are matched by name on both elements. A name missing on either
                    // element is skipped.
                    CopyParameterValue(sourceElem.LookupParameter(name), targetElem.LookupParameter(name));
                }
            }
            trans.Commit();
        }
        catch (Exception)
        {
            trans.RollBack();
            return Result.Failed;
        }
        return Result.Succeeded;
    }

    private void CopyParameterValue(Parameter source, Parameter target)
    {
        // A missing source, a missing target or a read-only target leaves the target unchanged.
        if (source == null || target == null || target.IsReadOnly)
        {
            return;
        }
        // The value is read with the accessor for the source's storage type. StorageType.None
        // copies nothing.
        if (source.StorageType == StorageType.Double)
        {
            target.Set(source.AsDouble());
        }
        else if (source.StorageType == StorageType.Integer)
        {
            target.Set(source.AsInteger());
        }
        else if (source.StorageType == StorageType.String)
        {
            target.Set(source.AsString());
        }
        else if (source.StorageType == StorageType.ElementId)
        {
            target.Set(source.AsElementId());
        }
    }
}
