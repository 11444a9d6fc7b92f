/*
 * Revit external command that makes sheets for levels. For each level, it scans every view for
 * floor plans whose name matches the level's name. For the first match, it creates a sheet and
 * calls Instance.TitleLayout in one transaction, and Instance.createSheet is then called for every
 * matching plan. For example, a level "1F" with a floor plan "1F" gets one new sheet through
 * TitleLayout, followed by a createSheet call for the same plan.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Architecture;
using DA = Autodesk.Revit.DB.Architecture;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using SYVEFEN;


namespace MiraDor
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class cmd311 : IExternalCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
        {
            HttpController.MarkLicUsed(0x137);
            
            UIApplication uiApp = commandData.Application;
            Document doc = uiApp.ActiveUIDocument.Document;
            FilteredElementCollector lv = new FilteredElementCollector(doc);
            FilteredElementCollector collector = new FilteredElementCollector(doc);

            foreach (Element lvv in collector.OfClass(typeof(Level)).ToElements())
            {
                bool isfirst = true;
                Autodesk.Revit.DB.View vlan;
                // All views are collected again for each level. A view matches only when it is a
                // FloorPlan and its Name equals the level's Name exactly.
                IList<Element> col = new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.View)).ToElements();
                foreach (Autodesk.Revit.DB.View v in col)
                {
                    bool flg1 = v.ViewType == ViewType.FloorPlan;
                    bool flg2;
                    if (flg1)
                    {
                        flg2 = v.Name == ((Level) lvv).Name;
                    }
                    else
                    {
                        flg2 = false;
                    }
                    if (flg2)
                    {
                        vlan = v;


                        if (isfirst)
                        {
                            try
                            {
                                using (Transaction t = new Transaction(doc, "Move Viewports"))
                                {
                                    t.Start();
                                    // Passing InvalidElementId creates the sheet without a title
                                    // block. If anything throws before Commit, disposing the
                                    // transaction rolls back this sheet. The catch then returns
                                    // Cancelled, while sheets committed for earlier levels stay in
                                    // the document.
                                    ViewSheet viewSheet = ViewSheet.Create(doc, ElementId.InvalidElementId);
                                    Instance.TitleLayout(doc, viewSheet, (Level) lvv, vlan);
                                    t.Commit();
                                }
                            }
                            catch
                            {
                                return Result.Cancelled;
                            }


                            isfirst = false;
                        }
                        // isfirst was set to false just above, so this branch also runs for the
                        // first match. createSheet is called outside any transaction started in
                        // this method.
                        if (!isfirst)
                        {
                            Instance.createSheet(doc, (Level) lvv, vlan);
                        }
                    }
                }
            }
            // Succeeded is also returned when there are no levels or when no floor plan name
            // matches a level name.
            return Result.Succeeded;
        }
    }
}
