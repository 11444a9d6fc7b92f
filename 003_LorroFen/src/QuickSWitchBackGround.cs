/*
 * Revit command that sets the application's background color from the active project's building
 * name: black when it is "NEWS", white otherwise. Any exception is reported through the message,
 * with a failed result.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;

[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class QuickSWitchBackGround : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        UIApplication uiapp = commandData.Application;
        Document document = uiapp.ActiveUIDocument.Document;
        Autodesk.Revit.DB.Color bkColor_new;
        Result result;
        try
        {
            // The string comparison is exact and case-sensitive, so "news" or "NEWS " gives white.
            if (document.ProjectInformation.BuildingName == "NEWS")
            {
                bkColor_new = new Autodesk.Revit.DB.Color(0, 0, 0);
            }
            else
            {
                bkColor_new = new Autodesk.Revit.DB.Color(255, 255, 255);
            }
            uiapp.Application.BackgroundColor = bkColor_new;
            result = Result.Succeeded;
        }
        catch (Exception ex)
        {
            // Passes back the full exception text, including the stack trace.
            messages = ex.ToString();
            result = Result.Failed;
        }
        return result;
    }
}
