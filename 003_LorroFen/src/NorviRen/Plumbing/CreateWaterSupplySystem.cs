/*
 * Revit external command that opens one transaction on the active document, runs
 * MiraDor.Plumbing.CreateWaterSupplySystem.Execute inside it, commits, and returns Succeeded.
 * Because a transaction is already open, the called code cannot start another Transaction on the
 * same document.
 */
#region Namespaces
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
#endregion

namespace NorviRen.Plumbing
{
    /// <summary>
    /// 创建水管系统
    /// </summary>
    [Transaction( TransactionMode.Manual )]
    [Regeneration(RegenerationOption.Manual)]
    public class CreateWaterSupplySystem : IExternalCommand
    {
        public Result Execute(
          ExternalCommandData commandData,
          ref string messages,
          ElementSet elements)
        {
            Transaction t = new Transaction(commandData.Application.ActiveUIDocument.Document, "输水水管");
            t.Start();
            MiraDor.Plumbing.CreateWaterSupplySystem comd = new MiraDor.Plumbing.CreateWaterSupplySystem();
            bool process1 = comd.Execute(commandData.Application,
                                    ref messages,
                                    elements);
            t.Commit();

            return Result.Succeeded;
        }
    }
}
