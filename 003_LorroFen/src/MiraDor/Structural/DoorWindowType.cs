/*
 * Plain data holder with two width and height pairs, a label, an index, and a symbol ElementId
 * with its type name.
 */
using Autodesk.Revit.DB;

namespace MiraDor.Structural
{
    public class DoorWindowType
    {
        public int index;
        public double dwidth;
        public double dheight;
        public double wwidth;
        public double wheight;
        public string label;
        public ElementId symbol;
        public string typeName;
    }
}
