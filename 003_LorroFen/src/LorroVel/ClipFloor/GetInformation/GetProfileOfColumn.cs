/*
 * Holds Length, Width and Height as settable doubles. Constructing it from a family instance
 * assigns none of them, so all three start at zero.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

namespace LorroVel.ClipFloor.GetInformation
{
    public class GetProfileOfColumn
    {
        public double Length { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public GetProfileOfColumn(FamilyInstance familyInstance)
        { }
    }

}
