/*
 * A command that opens the FormNews window and reports success. Any exception while creating or
 * showing the window is swallowed, so Execute returns Succeeded either way.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.Attributes;

[TransactionAttribute(TransactionMode.Manual)]
[RegenerationAttribute(RegenerationOption.Manual)]
public class cmdGetNews : IExternalCommand
{

    #region 变量
    private List<string> resultReport;
    #endregion

    #region 主执行方法
    public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        ShowMessage();
        return Result.Succeeded;
    }
    #endregion
    public static void ShowMessage()
    {
        try
        {
            FormNews fmhandle = new FormNews();
            // Show is modeless, so the command returns while the window stays open.
            fmhandle.Show();
        }
        catch(Exception)
        {
            return;
        }
    }
}
