/*
 * Plain data holder for one beam type: index, shape, label, width, two heights, and the symbol
 * ElementId with its type name.
 */
namespace MiraDor.Structural
{
    public class BeamType
    {
        public int index;
        public string shape;
        public string label;
        public double width;
        public double height1;
        public double height2;
        public Autodesk.Revit.DB.ElementId symbol = null;
        public string typeName = null;
    }
}
