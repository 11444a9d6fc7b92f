/*
 * Revit external command that passes the UI application, message and element set to
 * MiraDor.Electrical.CreatePowerSupplySystem.Execute. It returns Succeeded whatever that call
 * reports. No transaction is opened here, so the called code must manage its own transaction if it
 * changes the document.
 */
#region Namespaces
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using Autodesk.Revit.DB.ExtensibleStorage;
#endregion

namespace NorviRen.Electrical
{
    /// <summary>
    /// 创建电力系统
    /// </summary>
    [Transaction( TransactionMode.Manual )]
    [Regeneration(RegenerationOption.Manual)]
    public class CreatePowerSupplySystem : IExternalCommand
    {
        public Result Execute(
          ExternalCommandData commandData,
          ref string messages,
          ElementSet elements)
        {
            MiraDor.Electrical.CreatePowerSupplySystem comd = new MiraDor.Electrical.CreatePowerSupplySystem();
            bool process1 = comd.Execute(commandData.Application,
                                    ref messages,
                                    elements);
            bool process = true;
            return Result.Succeeded;
        }
    }
}
