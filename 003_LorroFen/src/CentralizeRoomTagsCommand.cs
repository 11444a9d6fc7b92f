/*
 * Re-centres rooms and their tags on the levels picked in FormRoomTagCentral. Execute checks
 * License.HaveLicense and then hands over to CentralizeTags, which shows the dialog, gathers the
 * target levels and does every move inside one transaction. For each selected level, every
 * non-template floor plan generated by that level is scanned. For each room tag in such a plan,
 * the tagged room's location point is moved to the centroid of the first solid in the room's
 * closed shell, and the tag is then moved to the same X and Y.
 */
#region Namespaces
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
#endregion

/// <summary>
/// 集中统一调整 Room Tag 的位置.
/// </summary>
///
[Regeneration(RegenerationOption.Manual)]
[Transaction(TransactionMode.Manual)]
public class CentralizeRoomTagsCommand : IExternalCommand
{
    /// <summary>
    /// Returns Cancelled without opening any dialog when the licence check fails.
    /// </summary>
    public Autodesk.Revit.UI.Result Execute(
       Autodesk.Revit.UI.ExternalCommandData commandData,
       ref string messages,
       Autodesk.Revit.DB.ElementSet elements)
    {
        if (!License.HaveLicense()) { return Autodesk.Revit.UI.Result.Cancelled; }
        return CentralizeTags(commandData);
    }

    internal Autodesk.Revit.UI.Result CentralizeTags(Autodesk.Revit.UI.ExternalCommandData commandData)
    {
        UIApplication app = commandData.Application;
        Document doc = app.ActiveUIDocument.Document;
        FormRoomTagCentral form = new FormRoomTagCentral(doc);
        // startCommand is set before ShowDialog; any result other than OK ends the command as
        // Cancelled with nothing changed.
        form.startCommand = "CentralTag";
        if (form.ShowDialog() != System.Windows.Forms.DialogResult.OK)
        {
            return Autodesk.Revit.UI.Result.Cancelled;
        }
        // When selectMode is "0", the active view's generating level is appended to whatever the
        // dialog put in selectedLevels; a view with no generating level adds nothing.
        if (form.selectMode == "0" && doc.ActiveView.GenLevel != null)
        {
            form.selectedLevels.Add(doc.ActiveView.GenLevel);
        }


        // One transaction wraps every level, so all moves are undone together; if no levels were
        // gathered it is still started and committed with no changes.
        Transaction trans = new Transaction(doc);
        trans.Start("CentralizeRoomTag");

        for (int k = 0; k < form.selectedLevels.Count; k++)
        {
            FilteredElementCollector fec = new FilteredElementCollector(doc);
            fec.OfClass(typeof(ViewPlan));
            ViewPlan plan = null;
            // The loop does not stop at the first match, so if several floor plans share a level,
            // the tags in each are visited; a room tagged in more than one plan is re-centred
            // again and lands at the same point.
            foreach (Element elem in fec)
            {
                ViewPlan obj = elem as ViewPlan;
                if( obj.IsTemplate==false)                    
                if (obj.ViewType == ViewType.FloorPlan)
                    if (obj.GenLevel.Id.Equals( form.selectedLevels[k].Id))
                    {
                        plan = obj;

                        FilteredElementCollector collectorWall = new FilteredElementCollector(doc, plan.Id);
                        collectorWall.OfCategory(BuiltInCategory.OST_Rooms);
                        collectorWall.ToElements();

                        FilteredElementCollector collectorRoom = new FilteredElementCollector(doc, plan.Id);
                        collectorRoom.OfCategory(BuiltInCategory.OST_RoomTags);
                        // The collector is scoped to the plan view, so only tags owned by or
                        // visible in that view are returned.
                        IList<Element> roomTagList = collectorRoom.ToElements();

                        Room room = null;
                        foreach (Element elemTag in roomTagList)
                        {
                            RoomTag tag = elemTag as RoomTag;
                            if (tag != null)
                            {
                                room = tag.Room;    // 获取Room 指针
                                // Tags that have no room, such as orphaned tags, are skipped.
                                if (room != null)
                                {

                                    Solid firstSolid = null;
                                    // Only the first Solid in the closed-shell geometry is used; a
                                    // room with no solid there is skipped by the continue below.
                                    foreach (GeometryObject geob in VerTools.GetGeometryElement(room.ClosedShell))
                                    {
                                        GeometryObject geobTemp = geob;
                                        firstSolid = geobTemp as Solid;
                                        if (firstSolid != null)
                                            break;
                                    }

                                    if (firstSolid == null)
                                        continue;

                                    // 获取房间实体中心点的坐标

                                    XYZ solidCentr0 = firstSolid.ComputeCentroid();

                                    // The centroid's Z is replaced by the level elevation, so the
                                    // move is horizontal when the room point lies at that
                                    // elevation. Example: centroid (10, 5, 1.5), level elevation 3
                                    // and room point (8, 4, 3) give a move of (2, 1, 0).
                                    XYZ solidCentroid = new XYZ(solidCentr0.X, solidCentr0.Y, room.Level.Elevation);

                                    LocationPoint locPoint = room.Location as LocationPoint;
                                    ElementTransformUtils.MoveElement(doc, room.Id, solidCentroid - locPoint.Point);


                                    LocationPoint locPoint2 = tag.Location as LocationPoint;
                                    // 移动tag 的水平位置
                                    if (tag != null)
                                    {
                                        // The tag keeps its own Z and takes the solid centroid's X
                                        // and Y, so it ends up over the new room point.
                                        ElementTransformUtils.MoveElement(doc, tag.Id, new XYZ(solidCentr0.X, solidCentr0.Y, locPoint2.Point.Z) - locPoint2.Point);
                                    }
                                }
                            }
                        }
                    }

            }
        }

        trans.Commit();

        return Autodesk.Revit.UI.Result.Succeeded;
    }
}
