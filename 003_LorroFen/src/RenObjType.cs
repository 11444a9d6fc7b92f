/*
 * Table of element kinds that the renumbering command can work on, each with a display name, the
 * built-in parameter that holds its number, a predicate that accepts picked elements of that kind,
 * and a filter that narrows a collector to the same kind. Grids use DATUM_TEXT. Rooms and spaces
 * both use ROOM_NUMBER. ToString returns the name, which is what a combo box bound to RenObjTypes
 * displays.
 */
using Autodesk.Revit.DB;
using DB = Autodesk.Revit.DB;

public class RenObjType
{
    public delegate bool IsOfTypeDelegate(DB.Element elem);
    public delegate void AddFilterDelegate(FilteredElementCollector collector);

    public IsOfTypeDelegate IsOfType;
    public AddFilterDelegate AddFilter;
    public string Name;
    public BuiltInParameter ElementParameter;

    /// <summary>
    /// Order here is the order the entries appear in when this array fills a list control.
    /// </summary>
    public static RenObjType[] RenObjTypes = {       
        new RenObjType("轴线"  ,BuiltInParameter.DATUM_TEXT     ,
                             elem=>((elem as Grid)!=null)           ,
                             collector=>collector.OfClass(typeof(Grid))  ),


        new RenObjType("房间"   ,BuiltInParameter.ROOM_NUMBER   ,
                             elem=>((elem as Autodesk.Revit.DB.Architecture.Room)!=null) ,
                             collector=>collector.OfCategory(BuiltInCategory.OST_Rooms)),

        new RenObjType("空间"   ,BuiltInParameter.ROOM_NUMBER   ,
                             elem=>((elem as Autodesk.Revit.DB.Mechanical.Space)!=null)  ,
                             collector=>collector.WherePasses(new Autodesk.Revit.DB.Mechanical.SpaceFilter()  )),

    };

    public override string ToString()
    {
        return Name;
    }
    public RenObjType(string name, BuiltInParameter elementParameter,
                               IsOfTypeDelegate isOfType, AddFilterDelegate addFilter)
    {
        Name = name;
        ElementParameter = elementParameter;
        IsOfType = isOfType;
        AddFilter = addFilter;
    }

}
