/*
 * Declares an internal class PathHelper with no members.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Windows.Forms;

namespace ClassLibrary1.AlmeTo
{
    class PathHelper
    {
    }
}
