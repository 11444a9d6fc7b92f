/*
 * Copies chosen parameter values from one picked room to other rooms, like a format painter.
 * MatchRooms has the user pick a source room through RoomFilter and lets FormRoomMatch choose
 * parameter names and whether new rooms may be created. It records the source values in a list
 * aligned by index with those names. It then loops over picked points until the pick is cancelled.
 * Each point gets its own transaction, in which the target room is found or created, receives the
 * values, is moved to the centroid of its closed shell, and has its tag placed or moved there.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;

using System.Windows.Forms;

using System.Linq;
using Autodesk.Revit.DB.Structure;
#endregion

// 格式刷工具

[Regeneration(RegenerationOption.Manual)]
[Transaction(TransactionMode.Manual)]

public class RoomMatchCommand : IExternalCommand
{
    /// <summary>
    /// The licence check runs before any pick and returns Cancelled when it fails.
    /// </summary>
    public Autodesk.Revit.UI.Result Execute(
       Autodesk.Revit.UI.ExternalCommandData commandData,
       ref string messages,
       Autodesk.Revit.DB.ElementSet elements)
    {
        if (!License.HaveLicense()) { return Autodesk.Revit.UI.Result.Cancelled; }
        return MatchRooms(commandData, ref messages);
    }

    internal Autodesk.Revit.UI.Result MatchRooms(Autodesk.Revit.UI.ExternalCommandData commandData, ref string messages)
    {
        UIApplication app = commandData.Application;
        Document doc = app.ActiveUIDocument.Document;

        Selection sel = commandData.Application.ActiveUIDocument.Selection;
        RoomFilter roomFilter = new RoomFilter();
        Reference ray = null;
        // Any exception from PickObject, including the user pressing Esc, ends the command as
        // Cancelled.
        try
        {
            ray = sel.PickObject(ObjectType.Element, roomFilter, "请选择房间，从这个房间获取房间的信息");
        }
        catch (Exception e)
        {
            return Autodesk.Revit.UI.Result.Cancelled;
        }

        Room room = doc.GetElement(ray) as Room;

        FormRoomMatch frm = new FormRoomMatch(room);
        // Only Cancel stops here, and it reports Succeeded because nothing was changed; any other
        // dialog result continues.
        if (frm.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
        {
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        List<String> valueList = new List<string>();
        //  记录数值
        int i = 0;
        // valueList holds one entry per selected name, in the same order, so index i below refers
        // to the same parameter on source and target; names not found on the source room get a
        // sentinel string that later means the parameter is left untouched.
        for (i = 0; i < frm.selectParameterName.Count; i++)
        {
            Parameter para = VerTools.GetParameterByName(room, frm.selectParameterName[i] );
            if (para != null)
            {
                valueList.Add(para.AsString());
            }
            else
            {
                valueList.Add("无需赋值");
            }
        }
        bool stillToClick = true;
        // The loop runs until PickPoint throws, which happens when the user cancels the point
        // pick; both catch clauses break out, and the method then returns Succeeded.
        while (stillToClick)
        {
            XYZ point;
            try
            {
                string sPromot = null;
                if (frm.createNewRoom)
                {
                    sPromot = "点击房间内一点.若点击处没有房间，将在该位置处创建房间对象";
                }
                else
                {
                    sPromot = "点击房间内一点，格式化房间信息到该房间.";
                }
                point = sel.PickPoint(sPromot);
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException e)
            {
                stillToClick = false;  // 退出循环
                break;
            }
            catch (Exception e)
            {
                stillToClick = false;  // 退出循环
                break;
            }

            bool roomCreated = true;
            // Without createNewRoom, a point outside any room is ignored and the next pick begins.
            Room targetRoom = doc.GetRoomAtPoint(point);
            if (targetRoom == null)
            {
                if (frm.createNewRoom)
                {
                    roomCreated = true; // 选择的点没有房间，需要创建房间
                }
                else
                {
                    continue;  // 跳过本点的操作，继续循环点击操作
                }
            }
            else
            {
                roomCreated = false; // 已有房间，无需创建
            }


            
            // With one transaction per point, each filled or created room can be undone on its
            // own, and a rolled-back attempt does not affect rooms already done.
            Transaction trans = new Transaction(doc);
            trans.Start("CreateRoom");
           

            
            if (roomCreated) 
            {
                //如果所选点处没有房间， 那么创建房间
                try
                {
                    // The room is placed on the active view's level at the picked X and Y; a null
                    // result, or an area below 0.01 in Revit's internal square feet, rolls back
                    // and moves on to the next pick.
                    targetRoom = doc.Create.NewRoom(doc.ActiveView.GenLevel, new UV(point.X, point.Y));
                    if (targetRoom == null)
                    {
                        messages = "在所选点处无法创建房间，请改变选择点的位置";
                        trans.RollBack(); ;
                        continue;
                    }
                    SpatialElementBoundaryOptions boundaryOptions = new SpatialElementBoundaryOptions();
                    boundaryOptions.SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Center;
                    if (targetRoom.Area < 1E-2)
                    {
                        trans.RollBack();

                        continue;
                    }
                }
                catch (Exception e)
                {
                    // An exception during creation is shown to the user and rolls back only this
                    // point's transaction.
                    System.Windows.Forms.MessageBox.Show(e.Message);
                    trans.RollBack();
                    continue;
                }
            }

           
            

            // 赋值给房间的对应的属性
            for (i = 0; i < frm.selectParameterName.Count; i++)
            {
                Parameter para = VerTools.GetParameterByName(targetRoom, frm.selectParameterName[i].ToString());
                if (valueList[i]!="无需赋值")
                {
                    para.Set(valueList[i]);
                }
            }

            Solid firstSolid = null;
            foreach (GeometryObject geob in VerTools.GetGeometryElement(targetRoom.ClosedShell))
            {
                GeometryObject geobTemp = geob;
                firstSolid = geobTemp as Solid;
                if (firstSolid != null)
                    break;
            }

            // 获取房间实体中心点的坐标

            XYZ solidCenter0 = firstSolid.ComputeCentroid();
            // The centroid's Z is replaced by the active view level's elevation, so the room point
            // moves only in plan.
            XYZ solidCentroid = new XYZ(solidCenter0.X, solidCenter0.Y, doc.ActiveView.GenLevel.Elevation);

            LocationPoint locPoint = targetRoom.Location as LocationPoint;
            ElementTransformUtils.MoveElement(doc, targetRoom.Id, solidCentroid - locPoint.Point);

            RoomTag tagInst = null;

            // A new room gets a fresh tag at the centroid in the active view; for an existing
            // room, the first tag found for it in the document, if any, is moved there and keeps
            // its own Z.
            if (roomCreated)
                tagInst = VerTools.NewRoomTag(targetRoom.Document.Create, targetRoom, new UV(solidCentroid.X, solidCentroid.Y), targetRoom.Document.ActiveView);
            else
            {
                tagInst = GetRoomTag(doc, targetRoom);
                if( tagInst != null)
                {
                    LocationPoint loceTag = tagInst.Location as LocationPoint;
                    ElementTransformUtils.MoveElement(doc, tagInst.Id, new XYZ(solidCentroid.X, solidCentroid.Y, loceTag.Point.Z) - loceTag.Point);
                }
            }

            trans.Commit();
            // The target room is added to the selection after the commit, so the rooms handled so
            // far stay highlighted while the user keeps clicking.
            VerTools.AddToSelection(sel, targetRoom);



        }


        return Autodesk.Revit.UI.Result.Succeeded;
    }


    /// <summary>
    /// Scans every room tag in the document, not just the active view, and returns the first one
    /// whose room id equals the given room's; returns null when the room has no tag.
    /// </summary>
    private RoomTag GetRoomTag(Document document, Room room)
    {
        RoomTag targetTag = null;
        FilteredElementCollector fec = new FilteredElementCollector(document);
        fec.OfCategory(BuiltInCategory.OST_RoomTags).OfType<RoomTag>();
        foreach (Element elem in fec)
        {
            RoomTag tagObj = elem as RoomTag;
            if (tagObj != null)
            {


                // Tags whose room was deleted have a null Room, so they are skipped.
                if( tagObj.Room != null && tagObj.Room.Id.IntegerValue.Equals(room.Id.IntegerValue))
                {
                    targetTag = tagObj; break;
                }
            }
        }

        return targetTag;
        
    }

}
