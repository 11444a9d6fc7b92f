/*
 * Selection filter that passes only elements in the OST_Columns category, compared by category id.
 * Elements without a category are rejected, and every reference is accepted.
 */
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

public class ColumnFilter : ISelectionFilter
{
    
    public bool AllowElement(Element elem)
    {
        bool isCol = false;
        if (elem.Category != null)
        {
            isCol = elem.Category.Id.IntegerValue == (int)(BuiltInCategory.OST_Columns);
        }
        return (isCol);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}
