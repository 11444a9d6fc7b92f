/*
 * Revit command that returns to the view that was active before the current one. On the first run
 * it hooks ViewActivated, and from then on every view change stores the name of the view just left
 * in a settings section keyed by document title. Each run reads that name for the active document
 * and activates the first view with that name. If there is none, it scans the open documents for a
 * view with the same name.
 */
using System;
using System.Linq;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

[TransactionAttribute(TransactionMode.Manual)]
[RegenerationAttribute(RegenerationOption.Manual)]
public class SwitchViewCommand : IExternalCommand
{
    static bool bEventRegistered = false;
    static TimeSpan timeSpan = new TimeSpan();
    static DateTime lastSavedTime;
    Document mDoc;
    public Result Execute(ExternalCommandData commandData,ref string messages,ElementSet elements)
    {
        mDoc = commandData.Application.ActiveUIDocument.Document;
        // The view left on each change of the active view is recorded; the handler is added once a session.
        if (!bEventRegistered)
        {
            commandData.Application.ViewActivated += new EventHandler<ViewActivatedEventArgs>(OnViewActivated);
            bEventRegistered = true;
        }
        // Yields an empty string when no name has been stored for this title yet.
        String viewName = OTSetting.Read("SwitchView_" + mDoc.Title, "PreviousView", "", 255);
        FilteredElementCollector collector = new FilteredElementCollector(mDoc);
        collector.OfCategory(BuiltInCategory.OST_Views);
        // Matching uses String.Equals, so it is exact and case-sensitive; when several views share
        // the name, First takes whichever the collector yields first.
        var elementCol = from element in collector where element.Name.Equals(viewName) select element;

        View view = null;
        if (elementCol.Count() > 0)
        {
            view = elementCol.First() as View;
            commandData.Application.ActiveUIDocument.ActiveView = view;

        }
        else
        {
            // Fallback over all open documents; each document's views are searched for the
            // stored name.
            foreach (Document doc in commandData.Application.Application.Documents)
            {
                OTSetting.Read("SwitchView_" + doc.Title, "PreviousView", "", 255);
                FilteredElementCollector collectors = new FilteredElementCollector(doc);
                collectors.OfCategory(BuiltInCategory.OST_Views);
                // Searches for viewName, the name read for the active document, not a name stored
                // for doc.
                var elementCols = from element in collectors where element.Name.Equals(viewName) select element;

                View views = null;
                if (elementCols.Count() > 0)
                {
                    views = elementCols.First() as View;
                    UIDocument uiDoc = new UIDocument(doc);
                    if (uiDoc != null)
                    {
                        uiDoc.ActiveView = views;
                        // The first document containing a match wins and the scan stops.
                        break;
                    }
                }
            }
        }
        
        return Result.Succeeded;
    }

    static void OnViewActivated(object sender, ViewActivatedEventArgs e)
    {
        if (e.PreviousActiveView != null)
        {
            // Keyed only by title, so two open documents with the same title share one stored
            // name.
            OTSetting.Write("SwitchView_" + e.Document.Title, "PreviousView", e.PreviousActiveView.Name);
        }
    }

}
