/*
 * Declares StraightRunData as a StairsData subtype with no members.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

namespace ClassLibrary1.AlmeTo
{
    class StraightRunData : StairsData
    {
    }
}
