/*
 * Selection filter that passes only elements whose category id matches the static currentCat. It
 * rejects every reference.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

public class CategoryFilter : ISelectionFilter
{
    /// <summary>
    /// The caller sets this shared static before picking. While it is null, every element is
    /// rejected.
    /// </summary>
    public static Category currentCat;

    public bool AllowElement(Element elem)
    {
        bool isSameCat = false;
        if (elem.Category != null && currentCat != null)
        {
            isSameCat = elem.Category.Id.IntegerValue == currentCat.Id.IntegerValue;
        }
        return isSameCat;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return false;
    }
}
