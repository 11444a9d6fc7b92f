/*
 * Licence-gated command that runs the MiraDor.Plumbing water supply command inside a transaction
 * opened and committed here.
 */
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using MiraDor.Plumbing;
using System.Windows.Forms;

[Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
[Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
public class CreateWaterSupplySystem : IExternalCommand
{
    /// <summary>
    /// Returns Failed when neither licence check passes; otherwise it returns the inner command's
    /// result unchanged.
    /// </summary>
    public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        if (!PurchasedLicense.GetQDrawing()
            && !License.HasDrawingGracePeriod())
        {
            TaskDialog.Show("授权检查", "本命令生成给水系统图，但是本机没有橄榄山快图授权");
            return Result.Failed;
        }

        // The transaction wraps the whole inner command, so its changes commit together.
        Transaction tsView = new Transaction(commandData.Application.ActiveUIDocument.Document);
        tsView.Start("给水系统图");

        MiraDor.Plumbing.CreateWaterSupplySystem cwss = new MiraDor.Plumbing.CreateWaterSupplySystem();
        Result rtn = cwss.Execute(commandData, ref messages, elements);

        // The commit does not depend on rtn, so changes made before a Failed or Cancelled result
        // are kept.
        tsView.Commit();

        return rtn;
    }
}
