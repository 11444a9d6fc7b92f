using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI.Selection;

/// <summary>
/// Lets the user pick only MEP spaces.
/// </summary>
public class SpaceSelectionFilter : ISelectionFilter
{
    public bool AllowElement(Element elem)
    {
        return elem is Space;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}
