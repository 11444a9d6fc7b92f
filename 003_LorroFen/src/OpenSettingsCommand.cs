/*
 * Revit command that, after a license check, gives the active document and UI application to one
 * shared settings form and shows it, owned by the host process's main window wrapped in
 * OTWindowHandle.
 */
using System;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;


using TalteNix;

[TransactionAttribute(TransactionMode.Manual)]
[RegenerationAttribute(RegenerationOption.Manual)]
public class OpenSettingsCommand : IExternalCommand
{
    static bool bEventRegistered = false;
    static TimeSpan timeSpan = new TimeSpan();
    static DateTime lastSavedTime;
    Document mDoc;
    public Result Execute(ExternalCommandData commandData,ref string messages,ElementSet elements)
    {
        if (!License.HaveLicense())
            return Result.Cancelled;
        mDoc = commandData.Application.ActiveUIDocument.Document;

        System.Diagnostics.Process currentpro = System.Diagnostics.Process.GetCurrentProcess();
        IntPtr pHandle = currentpro.MainWindowHandle;

        DialogClass.form.mDoc = mDoc;
        DialogClass.form.uiApp = commandData.Application;
        DialogClass.form.Show(new OTWindowHandle(pHandle));

        return Result.Succeeded;
    }

}
public class DialogClass
{
    public DialogClass()
    {
    }
    /// <summary>
    /// Created once, when DialogClass is first used, so every run of the command reuses this
    /// instance and overwrites its document and application.
    /// </summary>
    public static SaveSettingForm form = new SaveSettingForm();
}
