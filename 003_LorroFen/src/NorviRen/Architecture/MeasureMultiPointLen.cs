/*
 * Revit external command that passes the UI application, message and element set to
 * MiraDor.Architecture.MeasureMultiPointLen.Execute. It returns Succeeded whatever that call
 * reports. The transaction mode is Manual, so any transaction is up to the called code.
 */
#region Namespaces
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
#endregion

namespace NorviRen.Architecture
{
    [Transaction( TransactionMode.Manual )]
    [Regeneration(RegenerationOption.Manual)]
    public class MeasureMultiPointLen : IExternalCommand
    {
        public Result Execute(
          ExternalCommandData commandData,
          ref string messages,
          ElementSet elements)
        {
            MiraDor.Architecture.MeasureMultiPointLen mmpl = new MiraDor.Architecture.MeasureMultiPointLen();
            bool process1 = mmpl.Execute(commandData.Application,
                                    ref messages,
                                    elements);
            bool process = true;
            return Result.Succeeded;
        }
    }
}
