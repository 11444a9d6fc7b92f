/*
 * Runs a Revit external command that, after a license check, lets the user set options in a
 * ParameterForm and then creates floors through a FloorsManager. All the work runs inside one
 * TransactionGroup. Cancelling the dialog or any exception rolls the group back, while success
 * assimilates its transactions into a single undo step.
 */
#region Namespaces
using System;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.ApplicationServices;
#endregion
namespace BRABETRA
{
    /// <summary>
    /// Revit Multi Floor Creation
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]

    public class CreateMultiFloor : IExternalCommand
    {
        Result IExternalCommand.Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Cancels unless at least one of the four license checks passes, so neither the form
            // nor floor creation is reached.
            if (!PurchasedLicense.GetAdvance() && !PurchasedLicense.GetRAC() &&
                !PurchasedLicense.GetRST() && !License.HasADVGracePeriod())
            {
                System.Windows.Forms.MessageBox.Show("自动建板功能只有在建筑或结构或模型深化模块中可用。本机没有这些功能模块的授权");
                return Result.Cancelled;
            }
            return CreateFloors(commandData);
        }

        internal Result CreateFloors(ExternalCommandData commandData)
        {
            TransactionGroup trans = new TransactionGroup(commandData.Application.ActiveUIDocument.Document, "批量建板");
            // The group starts before the manager and form are built, so any transactions they
            // commit are gathered under it.
            trans.Start("批量建板");
            try
            {
                FloorsManager manager = new FloorsManager(ref commandData);
                using (var form = new ParameterForm(manager, ref commandData))
                {
                    // Any result other than OK, including closing the dialog, rolls back and
                    // returns Failed rather than Cancelled.
                    if (System.Windows.Forms.DialogResult.OK != form.ShowDialog())
                    {
                        trans.RollBack();
                        return Result.Failed;
                    }
                }
                Result result = manager.create_floor();
                // Assimilate runs only while the group is still Started; otherwise the manager's
                // result is returned as it is.
                if (trans.GetStatus() == TransactionStatus.Started)
                {
                    trans.Assimilate();
                }
                return result;
            }
            catch (Exception ex)
            {
                TaskDialog.Show("error", ex.Message);
                // Rollback is guarded the same way, since the exception may be raised after the
                // group has already ended.
                if (trans.GetStatus() == TransactionStatus.Started)
                    trans.RollBack();
                return Result.Failed;
            }

        }
    }
}
