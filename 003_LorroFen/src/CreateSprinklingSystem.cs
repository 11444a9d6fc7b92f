/*
 * Licence-gated command that runs the MiraDor.Plumbing sprinkler command inside one transaction
 * opened here.
 */
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using MiraDor.Plumbing;

[Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
[Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
public class CreateSprinklingSystem : IExternalCommand
{
    /// <summary>
    /// Returns Failed when neither licence check passes; otherwise it returns the inner command's
    /// result.
    /// </summary>
    public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        if (!PurchasedLicense.GetQDrawing()
            && !License.HasDrawingGracePeriod())
        {
            TaskDialog.Show("授权检查", "本功能生成消防喷淋系统图，但是本机没有橄榄山快图授权");
            return Result.Failed;
        }

        // The inner command runs inside this transaction, so its model changes are made within it.
        Transaction tsView = new Transaction(commandData.Application.ActiveUIDocument.Document);
        tsView.Start("消防喷淋系统图");

        MiraDor.Plumbing.CreateSprinklingSystem cwss = new MiraDor.Plumbing.CreateSprinklingSystem();
        Result rtn = cwss.Execute(commandData, ref messages, elements);

        // Commit runs whatever rtn holds, so changes made before a Failed or Cancelled return are
        // kept.
        tsView.Commit();

        return rtn;
    }
}
