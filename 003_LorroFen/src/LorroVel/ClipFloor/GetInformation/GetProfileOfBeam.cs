/*
 * Holds Length, Width and Height as settable doubles. The constructor takes a family instance but
 * assigns none of them, so all three start at zero.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

namespace LorroVel.ClipFloor.GetInformation
{
    public class GetProfileOfBeam
    {
        public double Length { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public GetProfileOfBeam(FamilyInstance familyInstance)
        { }
    }
}
