/*
 * Command cmd403 lets the user pick elements allowed by TagPickFilter. It places a category tag on
 * each element whose location is a straight line, all in one transaction. Each tag is anchored at
 * the line's start point, and its free leader end is moved to the centre of the element's geometry
 * bounding box. After commit, the count of tags made is shown. A cancelled pick returns Succeeded.
 * Any failure during tagging rolls back every tag and returns Cancelled.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Structure;
using System.Windows.Forms;
using System.Linq;

[Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual), Autodesk.Revit.Attributes.Regeneration(RegenerationOption.Manual)]
public class cmd403 : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        UIApplication uiApp = commandData.Application;
        Document doc = uiApp.ActiveUIDocument.Document;
        Selection sel = uiApp.ActiveUIDocument.Selection;
        try
        {
            int count = 0;
            {
                TagPickFilter groupPickFilter = new TagPickFilter();
                IList<Reference> groupedRef = null;
                try
                {
                    // Cancelling this pick ends the command as Succeeded with nothing changed.
                    groupedRef = sel.PickObjects(ObjectType.Element, groupPickFilter, LanguageRepository.GetString("81"));
                }
                catch
                {
                    return Result.Succeeded;
                }
                Transaction tName;

                {
                    tName = new Transaction(doc, LanguageRepository.GetString("82"));
                    tName.Start();
                    try
                    {
                        {
                            foreach (var greouRef in groupedRef)
                            {
                                // A null reference stops the loop, so later elements get no tag,
                                // but tags already made are still committed.
                                if (greouRef == null)
                                {
                                    break;
                                }
                                Element ele = doc.GetElement(greouRef);

                                LocationCurve locationCurve = ele.Location as LocationCurve;
                                Line line = locationCurve == null ? null : locationCurve.Curve as Line;
                                //对于不是线的元素 不予作注释
                                if (line == null)
                                {
                                    continue;
                                }
                                XYZ startP = line.GetEndPoint(0);
                                // Tagged by category, with a leader, with vertical
                                // orientation, at the line's start point.
                                IndependentTag tag = doc.Create.NewTag(doc.ActiveView, ele, true, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Vertical, startP);
                                // A Free end condition allows LeaderEnd to be set to an arbitrary
                                // point, here the geometry centre.
                                tag.LeaderEndCondition = LeaderEndCondition.Free;
                                XYZ endP = GetElementCenter(ele);
                                tag.LeaderEnd = endP;

                                // Counts only elements that received a tag; the total is reported
                                // after commit.
                                count++;
                            }
                        }
                        tName.Commit();
                        TaskDialog.Show("TS", LanguageRepository.GetString("83") + count + LanguageRepository.GetString("84"));
                    }
                    catch (Exception ex)
                    {
                        tName.RollBack();
                        // Any exception while tagging discards all tags from this run.
                        return Result.Cancelled;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            return Result.Failed;
        }

        return Result.Succeeded;
    }
    /// <summary>
    /// Get arc includes cililinder center point
    /// </summary>
    /// <param name="elem"></param>
    /// <returns>center point</returns>
    private XYZ GetElementCenter(Element elem)
    {
        // Takes the midpoint of the bounding-box corners of the element's geometry. For example,
        // Min (0,0,0) and Max (10,2,4) give (5,1,2).
        BoundingBoxXYZ bounding = elem.get_Geometry(new Options()).GetBoundingBox();
        XYZ center = (bounding.Max + bounding.Min) * 0.5;
        return center;
    }
}

/// <summary>
/// Filter for the tagging pick. Elements pass in nine categories: grids, structural framing,
/// structural columns, rebar, conduit, fabric reinforcement, wire, fascia and curtain grids. Null
/// elements, elements without a category and all references are rejected.
/// </summary>
public class TagPickFilter : ISelectionFilter
{
    public bool AllowElement(Element e)
    {
        if (e == null || e.Category == null)
        {
            return false;
        }
        if (e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Grids ||
            e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming
            || e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns
            || e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Rebar
            || e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Conduit
            || e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_FabricReinforcement
            || e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Wire
            || e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Fascia
            || e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CurtainGrids)

        {
            return true;
        }
        return false;
    }

    public bool AllowReference(Reference r, XYZ p)
    {
        return false;
    }
}
