/*
 * Runs a Revit external command that announces a recalculation in a task dialog and runs the
 * myFunctions clear-height computation inside one manual transaction. After that it arranges the
 * view windows and reports completion by showing the same dialog again. The transaction has to be
 * started before the helper edits the model, and it is committed before the windows are arranged.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;


namespace RenroNor
{
    /// <summary>
    /// Manual mode means Revit opens no transaction for the command, so any model change must
    /// happen inside the transaction started below.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class RestoreForBeamClearHeightCompute : IExternalCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;
            Autodesk.Revit.ApplicationServices.Application app = doc.Application;
            myFunctions mytestfunctions = new myFunctions();

            TaskDialog mainDialog = new TaskDialog("PeltaVel重计算");
            mainDialog.MainContent = string.Format("梁底净空重新计算开始。", DateTime.Now.ToString());
            mainDialog.AllowCancellation = true;
            mainDialog.CommonButtons = TaskDialogCommonButtons.Ok;
            TaskDialogResult value = mainDialog.Show(); 

          

            // Commit is reached only if the computation returns normally; an exception skips it
            // and leaves Execute.
            Transaction transaction = new Transaction(doc, "梁底室内净空重计算");
            transaction.Start();
           
            //调用计算
            int numberOfAreaEdited = mytestfunctions.computeClearHeightAtCeilingIn2ndWay(doc);

            transaction.Commit();

            //计算完成后，整理视图窗口
            mytestfunctions.setWindows(doc);

            //交互提示
            mainDialog.MainContent = string.Format("梁底室内净空重新计算已完成。");
            // The same TaskDialog object is reused; only its main content is replaced before it is
            // shown a second time.
            mainDialog.AllowCancellation = true;
            mainDialog.CommonButtons = TaskDialogCommonButtons.Ok;
            value = mainDialog.Show();
            // Succeeded is returned whatever button was chosen and whatever count the computation
            // returned.
            return Result.Succeeded;
        }
    }
}
