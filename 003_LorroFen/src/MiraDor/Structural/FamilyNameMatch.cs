/*
 * Pairs a Revit Family with a name string and holds no logic.
 */
using Autodesk.Revit.DB;

namespace MiraDor.Structural
{
    public class FamilyNameMatch
    {
        public Family f;
        public string name;
    }
}
