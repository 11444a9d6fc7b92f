/*
 * Enforces two save conditions by hooking four application events: saving, saving as,
 * synchronizing with central, and exporting. Execute only subscribes the handlers and returns at
 * once. Every handler checks SaveDetectTool.CanSave first, which also supplies the message text.
 * Only when that passes does it run DetecImportFileLicensed. A failed check shows a dialog and
 * cancels the operation when the event allows cancelling.
 */
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Events; 


[Regeneration(RegenerationOption.Manual)]
[Transaction(TransactionMode.Manual)]
public class SaveLicenseGuard : IExternalCommand

{
    List<string> resultReport;


    /// <summary>
    /// Each run adds another subscription for each of the four handlers, so running the command
    /// twice makes every check and dialog happen twice per event.
    /// </summary>
    public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
   {
        Autodesk.Revit.ApplicationServices.Application app = commandData.Application.Application;

        app.DocumentSaving += (ControlledApplication_DocumentSaving);


        app.DocumentSynchronizingWithCentral +=(   
             ControlledApplication_DocumentSynchronizingWithCentral   
         ); 



        app.DocumentSavingAs += (ControlledApplication_DocumentSavingAs); 


        app.FileExporting += (ControlledApplication_FileExporting);

          return Result.Succeeded;

      }//end Execute   


    private void ControlledApplication_FileExporting(object sender, FileExportingEventArgs e)
    {

        string strErr = null;
        // The element-count check comes first; the import-license check runs only when the count
        // check passes, so at most one dialog appears per event.
        if (!SaveDetectTool.CanSave(e.Document, out strErr))
        {
            TaskDialog.Show("免费版不允许导出过多构件", strErr);
            // When the event cannot be cancelled, the dialog still shows but the export goes
            // ahead.
            if (e.Cancellable)
            {
                e.Cancel();
                return;
            }
        }
        else if (!SaveDetectTool.DetecImportFileLicensed(e.Document))
        {
            TaskDialog.Show("授权检测", "当前文档曾导入过没有青禾快模专业版授权的机器上生成的模型中间文件或其它原因，不能保存本文档。请使用具有青禾授权的机器生成的中间文件。\r\n撤销(Ctrl+Z)导入操作可以保存你的模型");
            if (e.Cancellable)
            {
                e.Cancel();
            }
        }
    }

    /// <summary>
    /// Same two checks as the export handler, for Save As.
    /// </summary>
    private void ControlledApplication_DocumentSavingAs(object sender, DocumentSavingAsEventArgs e)
    {
        string strErr = null;
        if (!SaveDetectTool.CanSave(e.Document, out strErr))
        {
            TaskDialog.Show("免费版不允许保存过多构件", strErr);
            if (e.Cancellable)
            {
                e.Cancel();
                return;
            }
        }
        else if (!SaveDetectTool.DetecImportFileLicensed(e.Document))
        {
            TaskDialog.Show("授权检测", "当前文档曾导入过没有青禾快模专业版授权的机器上生成的模型中间文件或其它原因，所以不能保存本文档。请使用具有青禾授权的机器生成的中间文件.\r\n撤销(Ctrl+Z)导入操作可以保存你的模型");
            if (e.Cancellable)
            {
                e.Cancel();
            }
        }

    }
    /// <summary>
    /// Same checks, run before a workshared document synchronizes with central.
    /// </summary>
    private void ControlledApplication_DocumentSynchronizingWithCentral(object sender, DocumentSynchronizingWithCentralEventArgs e)
    {

        string strErr = null;
        if (!SaveDetectTool.CanSave(e.Document, out strErr))
        {
            TaskDialog.Show("免费版不允许保存过多构件", strErr);
            if (e.Cancellable)
            {
                e.Cancel();
                return;
            }
        }
        else if (!SaveDetectTool.DetecImportFileLicensed(e.Document))
        {
            TaskDialog.Show("授权检测", "当前文档曾导入过没有青禾快模专业版授权的机器上生成的模型中间文件或其它原因，所以不能保存本文档。请使用具有青禾授权的机器生成的中间文件.\r\n撤销(Ctrl+Z)导入操作可以保存你的模型");
            if (e.Cancellable)
            {
                e.Cancel();
            }
        }

    }

    /// <summary>
    /// Same checks for a plain save; its license message differs slightly in wording from the other
    /// handlers.
    /// </summary>
    private void ControlledApplication_DocumentSaving(object sender, DocumentSavingEventArgs e)
    {
        string strErr=null;
        if (!SaveDetectTool.CanSave(e.Document, out strErr))
        {
            TaskDialog.Show("免费版不允许保存过多构件", strErr);
            if (e.Cancellable)
            {
                e.Cancel();
                return;
            }
        }
        else if(!SaveDetectTool.DetecImportFileLicensed(e.Document))
        {
            TaskDialog.Show("授权检测", "当前文档曾导入过没有青禾快模专业版授权的机器上生成的模型中间文件，所以不能保存本文档。请使用具有青禾授权的机器生成的中间文件.\r\n撤销(Ctrl+Z)导入操作可以保存你的模型");
            if (e.Cancellable)
            {
                e.Cancel();
            }
        }
    }
}
