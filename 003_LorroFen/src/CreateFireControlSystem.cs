/*
 * Licence-gated command that, when the check passes, runs the MiraDor.Electrical command of the
 * same name and returns its result.
 */
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using MiraDor.Electrical;
using System.Windows.Forms;

/// <summary>
/// Manual transaction mode. The model changes are made by the MiraDor.Electrical command.
/// </summary>
[Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
[Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
public class CreateFireControlSystem : IExternalCommand
{
    /// <summary>
    /// Returns Failed without calling the inner command when neither licence check passes.
    /// </summary>
    public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        // The command is allowed if either a purchased licence or a grace period is present.
        if (!PurchasedLicense.GetQDrawing()
            && !License.HasDrawingGracePeriod())
        {
            TaskDialog.Show("授权检查", "本命令生成电消防系统图，但是本机没有橄榄山快图授权");
            return Result.Failed;
        }

        // The inner command gets the same arguments, so anything it writes to messages reaches
        // Revit.
        MiraDor.Electrical.CreateFireControlSystem cfc = new MiraDor.Electrical.CreateFireControlSystem();
        return cfc.Execute(commandData, ref messages, elements);
    }
}
