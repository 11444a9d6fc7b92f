using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using MiraDor.Architecture;
using System.Windows.Forms;

/// <summary>
/// Revit reads these attributes: manual regeneration, and the command opens its own transactions
/// when it needs them.
/// </summary>
[Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
[Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
public class MeasureMultiPointLen : IExternalCommand
{
    /// <summary>
    /// This wrapper only gates the command on the licence. The measuring itself is done by the
    /// MiraDor.Architecture class of the same name.
    /// </summary>
    public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        // The command runs if either a purchased drawing licence or the drawing grace period is
        // present. It fails only when both are absent.
        if (!PurchasedLicense.GetQDrawing() 
            && !License.HasDrawingGracePeriod())
        {
            TaskDialog.Show("授权检查", "没有快图授权");
            return Result.Failed;
        }

        MiraDor.Architecture.MeasureMultiPointLen mmpl = new MiraDor.Architecture.MeasureMultiPointLen();
        return mmpl.Execute(commandData, ref messages, elements);
    }
}
