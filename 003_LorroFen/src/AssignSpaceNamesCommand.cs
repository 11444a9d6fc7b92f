/*
 * Copies room names onto the MEP spaces the user picks, after Execute confirms a licence. Each
 * picked space's location point is used to find the enclosing room, and a non-empty room name is
 * written to the space's own name parameter inside one transaction. ModelTextFilter is a selection
 * filter that admits only ModelText elements.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;

public class ModelTextFilter : ISelectionFilter
{
    public bool AllowElement(Element elem)
    {
        if (elem is ModelText)
        {
            return true;
        }
        return false;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        // References are not filtered, so the element test alone decides what can be picked.
        return true;
    }
}
///<summary>
///将房间名称赋值给空间
///</summary>
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class AssignSpaceNamesCommand : IExternalCommand
{

    public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        if (!License.HaveLicense())
            return Autodesk.Revit.UI.Result.Cancelled;
        return AssignNames(commandData);
    }

    internal Result AssignNames(ExternalCommandData commandData)
    {

        UIApplication uiapp = commandData.Application;
        Autodesk.Revit.DB.Document doc = uiapp.ActiveUIDocument.Document;
        Autodesk.Revit.UI.Selection.Selection sel = uiapp.ActiveUIDocument.Selection;
        // 选择空间

        IList<Reference> references = null;
        try
        {
            // PickObjects throws when the user cancels the pick, and the catch below turns any
            // such exception into a Cancelled result.
            references = sel.PickObjects(ObjectType.Element, new SpaceSelectionFilter(), "请选择空间来赋予房间的名字");
        }
        catch (Exception)
        {
            return Autodesk.Revit.UI.Result.Cancelled;
        }

        Transaction trans = null;
        try
        {
            trans = new Transaction(doc);
            trans.Start("AssinSpaceName");
            foreach (Reference re in references)
            {
                Space space = doc.GetElement(re) as Space;
                LocationPoint lp = space.Location as LocationPoint;
                XYZ point = lp.Point;
                // The room is looked up at the space's own location point, so a space whose point
                // falls outside every room keeps its current name.
                Room room = doc.GetRoomAtPoint(point);
                if (room != null)
                {
                    string room_Name = room.get_Parameter(BuiltInParameter.ROOM_NAME).AsString();
                    if (room_Name.Length >= 1)
                    {
                        Parameter param = space.get_Parameter(BuiltInParameter.ROOM_NAME);
                        param.Set(room_Name);
                    }
                }
            }
            trans.Commit();
        }
        catch (Exception ex)
        {
            // An exception anywhere in the loop shows its message and rolls back every name
            // assigned so far; the method then still returns Succeeded.
            TaskDialog.Show("空间名字赋值发生问题", ex.Message);
            if (trans.GetStatus() == TransactionStatus.Started)
                trans.RollBack();
        }
        return Result.Succeeded;
    }
}
