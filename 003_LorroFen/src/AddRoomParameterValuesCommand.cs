/*
 * Fills two shared text parameters, room number and room name, on the family instances of the
 * active document, in one transaction after a Yes/No confirmation. Execute checks the licence and
 * hands off to AddRoomValues. AddRoomValues binds the shared parameters to an instance's category
 * when the name parameter is missing, then copies the room values Revit already reports for that
 * instance. When the reported number is an empty string, it finds the room itself by probing a
 * point derived from the instance's level or location. A failed binding rolls back everything
 * written so far and returns Failed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// 添加房间编号和房间名称共享参数（参数属性组为：房间属性）-添加房间所在的房间的名称和编号的参数值
/// </summary>
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class AddRoomParameterValuesCommand : Autodesk.Revit.UI.IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        // Without a licence the command stops before any dialog or transaction and returns
        // Cancelled.
        if (!License.HaveLicense())
            return Autodesk.Revit.UI.Result.Cancelled;
        return AddRoomValues(commandData);
    }

    internal Result AddRoomValues(ExternalCommandData commandData)
    {

        UIApplication uiApp = commandData.Application;
        Document doc = uiApp.ActiveUIDocument.Document;


        //弹窗提示
        if (TaskDialog.Show("房间工具", "本命令即将给当前模型中的所有可赋予房间参数的族实例添加或更新其所在的房间名称和房间编号.\r\n 确认继续吗?", TaskDialogCommonButtons.No | TaskDialogCommonButtons.Yes) == TaskDialogResult.No)
        {
            return Autodesk.Revit.UI.Result.Cancelled;
        }

        FilteredElementCollector instancecollector = new FilteredElementCollector(doc);
        instancecollector.OfClass(typeof(FamilyInstance));

        Transaction trans = new Transaction(doc);
        trans.Start("AddRoomParamValue");


        // The collected instances are taken into a list here, so the loop walks a fixed set while
        // it writes parameters.
        IList<Element> instances = instancecollector.ToElements();
        foreach (Element element in instances)
        {
            FamilyInstance f = element as FamilyInstance;
            // Annotation symbols, curtain-wall mullions and panels are skipped even though they
            // are FamilyInstance subclasses.
            if (f != null && !(f is AnnotationSymbol) && !(f is Mullion) && !(f is Panel))
            {
                //添加参数
                String roomNoName = "房间编号";
                String roomNameName = "房间名称";
                Parameter roomNoParam = VerTools.GetParameterByName(f, roomNoName);
                Parameter roomNameParam = VerTools.GetParameterByName(f, roomNameName);
                // Binding runs only when the name parameter is missing, and it then requests both
                // parameters for this instance's category.
                if (roomNameParam == null)
                {
                    CategorySet ct = uiApp.Application.Create.NewCategorySet();
                    // Categories that cannot take bound parameters are passed over, so their
                    // instances get no values at all.
                    if (!f.Category.AllowsBoundParameters)
                    {
                        continue;
                    }

                    ct.Insert(f.Category);
                    Boolean isSuccess = true;
                    isSuccess = SharedParameterTool.AddSharedParameter(ct, doc,
                          roomNoName, BuiltInParameterGroup.PG_IDENTITY_DATA, ParameterType.Text, "房间属性", true, true,
                           out String retMsg);
                    if (!isSuccess)
                    {
                        TaskDialog.Show("添加房间共享参数-房间编号", retMsg);
                        // Rolling back here also discards the values already written to earlier
                        // instances, because every write shares this one transaction.
                        trans.RollBack();
                        return Result.Failed;
                    }
                    isSuccess = SharedParameterTool.AddSharedParameter(ct, doc,
                             roomNameName, BuiltInParameterGroup.PG_IDENTITY_DATA, ParameterType.Text, "房间属性", true, true,
                              out retMsg);
                    if (!isSuccess)
                    {
                        TaskDialog.Show("添加房间共享参数-房间名称", retMsg);
                        trans.RollBack();
                        return Result.Failed;
                    }
                    // The lookups are repeated because the Parameter objects fetched before
                    // binding were null.
                    roomNoParam = VerTools.GetParameterByName(f, roomNoName);
                    roomNameParam = VerTools.GetParameterByName(f, roomNameName);
                }
                // ELEM_ROOM_NAME and ELEM_ROOM_NUMBER are the room values Revit reports for the
                // instance; a null or empty name leaves the name parameter untouched.
                String roomName = f.get_Parameter(BuiltInParameter.ELEM_ROOM_NAME)?.AsString();
                if (roomName != null && roomName != "" && roomNameParam != null)
                    roomNameParam.Set(roomName);
                String roomNumber = f.get_Parameter(BuiltInParameter.ELEM_ROOM_NUMBER)?.AsString();
                // A null number, meaning the instance has no such built-in parameter, skips both
                // the copy and the room lookup below; only an empty string triggers the lookup.
                if (roomNumber != null)
                {
                    if (roomNumber != "" && roomNoParam != null)
                    {
                        roomNoParam.Set(roomNumber);
                    }
                    else if (roomNumber == "" && roomNoParam != null)
                    {//以上条件不满足说明族实例上没有预赋值房间名称和房间编号或值为空  再以标高和位置计算获取
                        // With a host level, the probe keeps the instance's X and Y but sits one
                        // unit above the level's elevation. For example, a level at 10.0 and an
                        // instance at (3, 4, 12) give the probe (3, 4, 11). If the level does not
                        // resolve or the location is not a point, nothing is written.
                        Parameter param = f.get_Parameter(BuiltInParameter.FAMILY_LEVEL_PARAM);
                        if (param != null)
                        {
                            Level lvl = VerTools.GetElement(doc, param.AsElementId()) as Level;
                            if (lvl != null)
                            {
                                double elev = lvl.Elevation;
                                if (f.Location as LocationPoint != null)
                                {
                                    XYZ p = (f.Location as LocationPoint).Point;
                                    XYZ p1 = new XYZ(p.X, p.Y, elev + 1);
                                    Room room = doc.GetRoomAtPoint(p1);
                                    if (room != null)
                                    {
                                        roomName = room.get_Parameter(BuiltInParameter.ROOM_NAME).AsString();
                                        roomNameParam.Set(roomName);
                                        roomNumber = room.get_Parameter(BuiltInParameter.ROOM_NUMBER).AsString();
                                        roomNoParam.Set(roomNumber);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without a level parameter, the probe instead drops five units below
                            // the location, so (3, 4, 12) becomes (3, 4, 7).
                            Location location = f.Location;
                            if (location is LocationPoint)
                            {
                                XYZ point = (location as LocationPoint).Point;
                                point = new XYZ(point.X, point.Y, point.Z - 5);
                                Room room1 = doc.GetRoomAtPoint(point);
                                if (room1 != null)
                                {

                                    roomName = room1.get_Parameter(BuiltInParameter.ROOM_NAME).AsString();
                                    roomNameParam.Set(roomName);
                                    roomNumber = room1.get_Parameter(BuiltInParameter.ROOM_NUMBER).AsString();
                                    roomNoParam.Set(roomNumber);
                                }
                            }
                            else if (location is LocationCurve)
                            {
                                // Curve-located instances use the average of the points returned
                                // for indices 0 and 1. For example, (0, 0, 10) and (4, 2, 10) give
                                // (2, 1, 10), which is probed at (2, 1, 5). Any other location
                                // type gets no values.
                                Curve curve = (location as LocationCurve).Curve;
                                XYZ firstPoint = VerTools.GetCurveEndPoint(curve, 0);
                                XYZ endPoint = VerTools.GetCurveEndPoint(curve, 1);
                                XYZ centerPoint = (firstPoint + endPoint) * 0.5;
                                XYZ point = new XYZ(centerPoint.X, centerPoint.Y, centerPoint.Z - 5);
                                Room room1 = doc.GetRoomAtPoint(point);
                                if (room1 != null)
                                {

                                    roomName = room1.get_Parameter(BuiltInParameter.ROOM_NAME).AsString();
                                    roomNameParam.Set(roomName);
                                    roomNumber = room1.get_Parameter(BuiltInParameter.ROOM_NUMBER).AsString();
                                    roomNoParam.Set(roomNumber);
                                }
                            }
                        }
                    }
                }
            }
        }
        // A single commit covers every instance, so the whole run is one undo step.
        trans.Commit();
        return Result.Succeeded;
    }
}
