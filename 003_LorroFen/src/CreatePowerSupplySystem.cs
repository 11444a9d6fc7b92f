/*
 * Licence-gated command that, when the check passes, hands the whole job to the MiraDor.Electrical
 * command of the same name.
 */
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using MiraDor.Electrical;
using System.Windows.Forms;

/// <summary>
/// Manual transaction mode. The MiraDor.Electrical command does its own model changes.
/// </summary>
[Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
[Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
public class CreatePowerSupplySystem : IExternalCommand
{
    /// <summary>
    /// Returns Failed with a dialog when neither licence check passes; otherwise it returns
    /// whatever the inner command returns.
    /// </summary>
    public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        // Either a purchased licence or a grace period is enough to continue.
        if (!PurchasedLicense.GetQDrawing()
            && !License.HasDrawingGracePeriod())
        {
            TaskDialog.Show("授权检查", "本命令生成电气系统图，但是本机没有橄榄山快图授权");
            return Result.Failed;
        }

        // The arguments are passed through unchanged, including the ref messages string.
        MiraDor.Electrical.CreatePowerSupplySystem cps = new MiraDor.Electrical.CreatePowerSupplySystem();
        return cps.Execute(commandData, ref messages, elements);
    }
}
