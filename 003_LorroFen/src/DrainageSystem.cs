/*
 * Licence-gated command that runs MiraDor.Plumbing.CreateDrainageSystem inside one transaction
 * opened and committed here.
 */
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using MiraDor.Plumbing;

[Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
[Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
public class DrainageSystem : IExternalCommand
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
            TaskDialog.Show("授权检查", "本功能生成排水系统图，但是本机没有橄榄山快图授权");
            return Result.Failed;
        }

        // All model changes made by the inner command fall inside this single transaction.
        Transaction tsView = new Transaction(commandData.Application.ActiveUIDocument.Document);
        tsView.Start("排水系统图");

        MiraDor.Plumbing.CreateDrainageSystem cwss = new MiraDor.Plumbing.CreateDrainageSystem();
        Result rtn = cwss.Execute(commandData, ref messages, elements);

        // The commit runs regardless of rtn, so changes made before a non-success result are kept.
        tsView.Commit();

        return rtn;
    }
}
