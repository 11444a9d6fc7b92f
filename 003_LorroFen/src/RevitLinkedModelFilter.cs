using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

/// <summary>
/// Lets the user pick only Revit links.
/// </summary>
public class RevitLinkedModelFilter : ISelectionFilter
{
    public bool AllowElement(Element elem)
    {
        return elem is RevitLinkInstance;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}
