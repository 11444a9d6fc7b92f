/*
 * A Revit command that opens a modal dialog bound to this command object and reports success or
 * failure from how the dialog closes. FileVersion reads the file at PathName without opening it in
 * Revit and returns either the saved-in version or a message.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;

namespace BRABETRA
{
    [Autodesk.Revit.Attributes.TransactionAttribute(TransactionMode.Manual)]
    public class GetVersionInfo : IExternalCommand
    {
        public string PathName { get; set; }
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiApplication = commandData.Application;
            Autodesk.Revit.ApplicationServices.Application arApplication = uiApplication.Application;
            UIDocument uiDocument = uiApplication.ActiveUIDocument;
            Document document = uiDocument.Document;
            // Manual transaction mode makes the command start its own transaction; it is committed
            // on both the cancel path and the OK path, so none is left open.
            Transaction transaction = new Transaction(document, "获取文件版本信息");
            transaction.Start();
            using (GetVersionInfoForm form = new GetVersionInfoForm(this))
            {
                // Any result other than OK, such as closing the dialog, makes the command return
                // Failed.
                if (DialogResult.OK != form.ShowDialog())
                {
                    transaction.Commit();
                    return Result.Failed;
                }
                
            }
            transaction.Commit();
            
            return Result.Succeeded;
        }
        public string FileVersion()  //获取版本信息
        {
            string result = null;
            BasicFileInfo bfint = null;
            // A missing file, an extraction error and a null version each produce a message
            // instead of a version, so the caller always gets a non-null string.
            bool isExist = System.IO.File.Exists(PathName);
            if (isExist)
            {
                try
                {
                    bfint = BasicFileInfo.Extract(PathName);
                }
                catch
                {
                    result = "此文件为更高版本，无法获取版本信息。";

                    return result;
                }
                if ((bfint.SavedInVersion) == null)
                { result = "没有获取到文件版本信息。"; }
                else
                {
                    result = bfint.SavedInVersion;
                }
            }
            else
            {
                result ="该文件不存在";
            }
            return result;
        }
    }

}
