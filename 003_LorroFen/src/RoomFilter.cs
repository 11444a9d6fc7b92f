/*
 * Limits interactive Revit picking to rooms: an element passes only when it casts to Room, while
 * every reference is accepted.
 */
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;

public class RoomFilter : ISelectionFilter
{
    public RoomFilter()
    {
    }
    #region ISelectionFilter Members
    public bool AllowElement(Element c)
    {
      return (c as Room != null);
    }

    public bool AllowReference(Reference c, XYZ f)
    {
      return true;
    }
    #endregion
}
