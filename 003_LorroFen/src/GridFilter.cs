/*
 * Selection filter that admits only Grid elements and accepts every reference on them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

public class GridFilter : ISelectionFilter
{
    public bool AllowElement(Element elem)
    {
        return elem is Grid;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}
