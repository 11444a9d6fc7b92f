/*
 * Helpers for Revit walls: building box solids over a straight wall's footprint, reading and
 * rewriting compound-structure layer widths, converting a location-line choice into an offset from
 * the wall centre, and splitting one wall into two around a gap. SplitWall copies the wall and
 * reshapes both curves. It deletes hosted instances that fall outside the new curves, and it uses
 * IsPointOnLine, IsPointOnArc and MathLib.CalPtOnArc for the geometry. The methods that change
 * walls or types edit the document, so the caller needs an open transaction.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Data.OleDb;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using WinForms = System.Windows.Forms;

namespace NorviRen
{
    public class WallTools
    {
        /// <summary>
        /// Builds a box over a straight wall's footprint, widened by enlarge on each side and
        /// extruded 6 internal units up from the given level's elevation. It returns null for arc
        /// or other non-line walls.
        /// </summary>
        public static Solid GetWallSolidFromStartToEnd(Document doc, Wall wall1,
            Level currentLevel, double enlarge)
        {
            Solid wallSolid = null;
            LocationCurve lc2 = (LocationCurve)(wall1.Location);
            Curve wall1Curve = lc2.Curve;
            // enlarge is added to each side. A 0.5-wide wall with enlarge 0.1 gives a half width
            // of 0.35 and a footprint 0.7 across.
            double wall1HalfWidth = wall1.Width / 2.0 + enlarge;
            Line wall1Line = null;
            XYZ start, end;
            XYZ ori2 = wall1.Orientation.Normalize();
            if (wall1Curve is Line)
            {
                wall1Line = wall1Curve as Line;
                start = VerTools.GetCurveEndPoint(wall1Line, 0);
                end = VerTools.GetCurveEndPoint(wall1Line, 1);
                // Each corner is the endpoint pushed along the wall normal, flattened to the level
                // elevation. For a wall from (0,0) to (10,0) with orientation (0,1,0) and half
                // width 0.35, the corners are P1 (0,-0.35), P3 (10,-0.35), P4 (10,0.35) and P2
                // (0,0.35).
                XYZ p1 = start - wall1HalfWidth * ori2;
                XYZ P1 = new XYZ(p1.X, p1.Y, currentLevel.Elevation);
                XYZ p2 = start + wall1HalfWidth * ori2;
                XYZ P2 = new XYZ(p2.X, p2.Y, currentLevel.Elevation);
                XYZ p3 = end - wall1HalfWidth * ori2;
                XYZ P3 = new XYZ(p3.X, p3.Y, currentLevel.Elevation);
                XYZ p4 = end + wall1HalfWidth * ori2;
                XYZ P4 = new XYZ(p4.X, p4.Y, currentLevel.Elevation);

                // The order P1→P3→P4→P2→P1 walks the rectangle's perimeter, giving the closed,
                // non-crossing loop that the extrusion needs. Joining P1→P4 directly would make a
                // bow-tie.
                Line l1 = VerTools.CreateLineBound(doc.Application.Create, P1, P3);
                Line l2 = VerTools.CreateLineBound(doc.Application.Create, P3, P4);
                Line l3 = VerTools.CreateLineBound(doc.Application.Create, P4, P2);
                Line l4 = VerTools.CreateLineBound(doc.Application.Create, P2, P1);
                CurveLoop Profile = new CurveLoop();
                Profile.Append(l1);
                Profile.Append(l2);
                Profile.Append(l3);
                Profile.Append(l4);

                List<CurveLoop> CurveLoops = new List<CurveLoop>();
                CurveLoops.Add(Profile);
                XYZ Direction = new XYZ(0, 0, 1);
                // The extrusion runs straight up the Z axis, so any slope of the wall curve is
                // ignored because all corners share the level elevation.
                wallSolid = GeometryCreationUtilities.CreateExtrusionGeometry(CurveLoops, Direction, 6);
            }
            return wallSolid;
        }

        /// <summary>
        /// Same footprint box as GetWallSolidFromStartToEnd, except the extra half width is fixed
        /// at 0.1 and the enlarge argument plays no part. The height comes from the wall's user
        /// height parameter.
        /// </summary>
        public static Solid GetWallSolid(Document doc, Wall wall1, double enlarge)
        {
            //取墙参照标高
            Level currentLevel = VerTools.GetWallLevel(wall1);
            // The extrusion height is this parameter's raw value in internal units. The base stays
            // at the reference level's elevation.
            Parameter wallHeight = wall1.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);
            double height = wallHeight.AsDouble();
            Solid wallSolid = null;
            LocationCurve lc2 = (LocationCurve)(wall1.Location);
            Curve wall1Curve = lc2.Curve;
            double wall1HalfWidth = wall1.Width / 2.0 + 0.1;
            Line wall1Line = null;
            XYZ start, end;
            XYZ ori2 = wall1.Orientation.Normalize();
            if (wall1Curve is Line)
            {
                wall1Line = wall1Curve as Line;
                start = VerTools.GetCurveEndPoint(wall1Line, 0);
                end = VerTools.GetCurveEndPoint(wall1Line, 1);
                XYZ p1 = start - wall1HalfWidth * ori2;
                XYZ P1 = new XYZ(p1.X, p1.Y, currentLevel.Elevation);
                XYZ p2 = start + wall1HalfWidth * ori2;
                XYZ P2 = new XYZ(p2.X, p2.Y, currentLevel.Elevation);
                XYZ p3 = end - wall1HalfWidth * ori2;
                XYZ P3 = new XYZ(p3.X, p3.Y, currentLevel.Elevation);
                XYZ p4 = end + wall1HalfWidth * ori2;
                XYZ P4 = new XYZ(p4.X, p4.Y, currentLevel.Elevation);

                Line l1 = VerTools.CreateLineBound(doc.Application.Create, P1, P3);
                Line l2 = VerTools.CreateLineBound(doc.Application.Create, P3, P4);
                Line l3 = VerTools.CreateLineBound(doc.Application.Create, P4, P2);
                Line l4 = VerTools.CreateLineBound(doc.Application.Create, P2, P1);
                CurveLoop Profile = new CurveLoop();
                Profile.Append(l1);
                Profile.Append(l2);
                Profile.Append(l3);
                Profile.Append(l4);

                List<CurveLoop> CurveLoops = new List<CurveLoop>();
                CurveLoops.Add(Profile);
                XYZ Direction = new XYZ(0, 0, 1);
                // As in the other builder, the result stays null when the wall curve is not a
                // Line.
                wallSolid = GeometryCreationUtilities.CreateExtrusionGeometry(CurveLoops, Direction, height);
            }
            return wallSolid;
        }

        //获得墙位置线 偏移的量
        public static double GetWallOffsetToCenter(WallType wallType, WallLocationLineType locationLineType, double offset)
        {
            // Returns how far the chosen location line lies from the wall centre, plus offset.
            // Curtain walls, types without a compound structure and unlisted line types all return
            // offset unchanged.
            double ret = 0;
            if (wallType.Kind != WallKind.Curtain)
            {
                double interiorNonStructWidth = 0.0;
                double structWidth = 0.0;
                double exteriorNonStructWidth = 0.0;
                CompoundStructure cs = wallType.GetCompoundStructure();
                if (cs == null)
                {
                    return offset;
                }
                IList<CompoundStructureLayer> layers = cs.GetLayers();
                if (layers == null)
                {
                    ret = offset;
                    return ret;
                }

                double wallWidth = wallType.Width;
                CompoundStructureLayer aLayer = null;
                // This loop sums the widths of the layers before the first Structure layer and
                // takes only that layer's width as the core. If no layer is Structure, the sum
                // covers every layer and the core stays 0.
                for (int i = 0; i < layers.Count; i++)
                {
                    aLayer = layers[i];
                    if (aLayer.Function != MaterialFunctionAssignment.Structure)
                    {
                        interiorNonStructWidth += aLayer.Width;
                    }
                    else if (aLayer.Function == MaterialFunctionAssignment.Structure)
                    {
                        structWidth = aLayer.Width;
                        break;
                    }
                }

                // Walking back from the last layer gives the width of the non-structure layers
                // after the last Structure layer.
                for (int i = layers.Count - 1; i >= 0; i--)
                {
                    aLayer = layers[i];
                    if (aLayer.Function != MaterialFunctionAssignment.Structure)
                    {
                        exteriorNonStructWidth += aLayer.Width;
                    }
                    else if (aLayer.Function == MaterialFunctionAssignment.Structure)
                    {
                        break;
                    }
                }

                switch (locationLineType)
                {
                    case WallLocationLineType.WallCenter:
                        ret = offset;
                        break;
                    case WallLocationLineType.CoreCenter:
                        // Worked example: layers [0.05 finish, 0.6 structure, 0.1 finish] with a
                        // total width of 0.75 give interiorNonStructWidth 0.05 and structWidth
                        // 0.6. CoreCenter is then 0.05 + 0.3 − 0.375 = −0.025 plus offset.
                        ret = interiorNonStructWidth + 0.5 * structWidth - 0.5 * wallWidth + offset;
                        break;
                    case WallLocationLineType.FinishExternal:
                        ret = -0.5 * wallWidth + offset;
                        break;
                    case WallLocationLineType.FinishInterior:
                        ret = 0.5 * wallWidth + offset;
                        break;
                    case WallLocationLineType.CoreExternal:
                        ret = interiorNonStructWidth - 0.5 * wallWidth + offset;
                        break;
                    case WallLocationLineType.CoreInterior:
                        // With the same example, exteriorNonStructWidth is 0.1, so CoreInterior
                        // gives 0.375 − 0.1 = 0.275 plus offset.
                        ret = 0.5 * wallWidth - exteriorNonStructWidth + offset;
                        break;
                    default:
                        ret = offset;
                        break;
                }
            }
            else if (wallType.Kind == WallKind.Curtain)
            {
                ret = offset;
            }
            return ret;
        }

        //获得墙芯层的厚度
        public static double GetWallCoreWidth(WallType wallType, out int layerCount)
        {
            // Returns the width of the first Structure layer, or 0 when there is none. layerCount
            // reports all layers, and it stays 0 when the type has no compound structure or no
            // layer list.
            double ret = 0.0;
            layerCount = 0;
            CompoundStructure cs = wallType.GetCompoundStructure();
            if (cs == null)
            {
                return ret;
            }
            IList<CompoundStructureLayer> layers = cs.GetLayers();
            if (layers == null)
            {
                return ret;
            }

            double wallWidth = wallType.Width;
            layerCount = layers.Count;
            CompoundStructureLayer aLayer = null;
            for (int i = 0; i < layers.Count; i++)
            {
                aLayer = layers[i];
                if (aLayer.Function == MaterialFunctionAssignment.Structure)
                {
                    ret = aLayer.Width;
                    break;
                }
            }
            return ret;
        }

        public static bool ChangeWallCoreWidth(WallType wallType,double width)
        {
            // Sets the first Structure layer to width. It returns false only when the structure or
            // its layer list is missing, and still returns true when no layer is Structure and
            // nothing changed.
            CompoundStructure cs = wallType.GetCompoundStructure();
            if (cs == null)
            {
                return false;
            }
            IList<CompoundStructureLayer> layers = cs.GetLayers();
            if (layers == null)
            {
                return false;
            }
            int layerCount = layers.Count;
            CompoundStructureLayer aLayer = null;
            for (int i = 0; i < layers.Count; i++)
            {
                aLayer = layers[i];
                if (aLayer.Function == MaterialFunctionAssignment.Structure)
                {
                    // cs.SetLayerWidth changes the structure object; the new width reaches the
                    // type only through the SetCompoundStructure call that follows. Assigning
                    // aLayer.Width affects only the layer object read from the list.
                    aLayer.Width = width;
                    cs.SetLayerWidth(i, width);
                    wallType.SetCompoundStructure(cs);
                    break;
                }
            }
            return true;
        }

        //取墙各构造层厚度信息
        public static void GetWallLayerWidth(WallType wallType,
            out double interiorNonStructWidth, out double structWidth, out double exteriorNonStructWidth)
        {
            double innerWidth = 0.0;
            double coreWidth = 0.0;
            double outerWidth = 0.0;
            interiorNonStructWidth = 0;
            structWidth = 0;
            exteriorNonStructWidth = 0;
            // Curtain types show a dialog and leave all three outputs at 0. A missing structure or
            // layer list also leaves them at 0, but without a dialog.
            if (wallType.Kind == WallKind.Curtain)
            {
                TaskDialog.Show("GetWallLayerWidth", "本函数无法对幕墙类型求各层的厚度");
                return;
            }

            CompoundStructure cs = wallType.GetCompoundStructure();
            if (cs == null)
            {
                return;
            }
            IList<CompoundStructureLayer> layers = cs.GetLayers();
            if (layers == null)
            {
                return;
            }

            double wallWidth = wallType.Width;
            CompoundStructureLayer aLayer = null;
            // innerWidth collects the layers before the first Structure layer, and coreWidth is
            // that one layer's width.
            for (int i = 0; i < layers.Count; i++)
            {
                aLayer = layers[i];
                if (aLayer.Function != MaterialFunctionAssignment.Structure)
                {
                    innerWidth += aLayer.Width;
                }
                else if (aLayer.Function == MaterialFunctionAssignment.Structure)
                {
                    coreWidth = aLayer.Width;
                    break;
                }
            }

            // outerWidth collects the layers after the last Structure layer, counting back from
            // the end.
            for (int i = layers.Count - 1; i >= 0; i--)
            {
                aLayer = layers[i];
                if (aLayer.Function != MaterialFunctionAssignment.Structure)
                {
                    outerWidth += aLayer.Width;
                }
                else if (aLayer.Function == MaterialFunctionAssignment.Structure)
                {
                    break;
                }
            }

            // interiorNonStructWidth takes the trailing sum, and exteriorNonStructWidth is
            // whatever remains of the total width. With layers [0.05, 0.6 structure, 0.1] and a
            // width of 0.75, the outputs are 0.1, 0.6 and 0.75 − 0.1 − 0.6 = 0.05.
            interiorNonStructWidth = outerWidth;
            structWidth = coreWidth;
            exteriorNonStructWidth = wallType.Width - interiorNonStructWidth - structWidth;
        }

        /// <summary>
        /// Splits hostWall at a gap from pt1 to pt2. pt is projected onto the wall curve, and in
        /// the arc case it picks which side of the arc it lies on. A zero-offset copy becomes the
        /// far piece: the host is cut back to run from its start to the gap, and the copy runs from
        /// the gap to the host's original end. The copy is returned.
        /// </summary>
        public static Wall SplitWall(Document doc,Wall hostWall, XYZ pt, XYZ pt1, XYZ pt2)
        {
            // The copy is the last Wall element among the returned ids; newWall stays null if none
            // of them is a Wall.
            ICollection<ElementId> copeIds = ElementTransformUtils.CopyElement(
                    doc, hostWall.Id, new XYZ(0, 0, 0)) as ICollection<ElementId>;
            Wall newWall = null;
            foreach (ElementId copyId in copeIds)
            {
                Element copyEle = VerTools.GetElement(doc, copyId);
                if (copyEle is Wall)
                {
                    newWall = copyEle as Wall;
                }
            }
            // The join state of both host ends is recorded before any change so the outer ends can
            // be restored later.
            bool hostLeft = Autodesk.Revit.DB.WallUtils.IsWallJoinAllowedAtEnd(hostWall, 0);
            bool hostRight = Autodesk.Revit.DB.WallUtils.IsWallJoinAllowedAtEnd(hostWall, 1);

            // Joins are disallowed on all four ends while the curves are reset. Afterwards only
            // host end 0 and copy end 1 get their recorded state back. Host end 1 and copy end 0,
            // which face the gap, stay disallowed.
            Autodesk.Revit.DB.WallUtils.DisallowWallJoinAtEnd(hostWall, 0);
            Autodesk.Revit.DB.WallUtils.DisallowWallJoinAtEnd(hostWall, 1);
            Autodesk.Revit.DB.WallUtils.DisallowWallJoinAtEnd(newWall, 0);
            Autodesk.Revit.DB.WallUtils.DisallowWallJoinAtEnd(newWall, 1);

            List<FamilyInstance> winAndDoors = new List<FamilyInstance>();

            // The ids after the copy's id are scanned one by one until the first id that yields no
            // element. Each FamilyInstance met that is not a Panel is treated as belonging to the
            // copy.
            bool isNext = true;
            int next = 1;
            while (isNext)
            {
                Element nextEle = VerTools.GetElement(doc,
                    new ElementId(newWall.Id.IntegerValue + next));
                next++;
                if (nextEle == null)
                {
                    break;
                }
                if (nextEle is FamilyInstance && !(nextEle is Panel))
                {
                    winAndDoors.Add(nextEle as FamilyInstance);
                }
            }

            // Every family instance in the document whose Host is hostWall is gathered here,
            // matched by integer id.
            FilteredElementCollector col = new FilteredElementCollector(doc);
            col.OfClass(typeof(FamilyInstance));
            //找到墙上的门窗和柱子
            List<FamilyInstance> hostWinAndDoor = new List<FamilyInstance>();
            foreach (Element ele in col)
            {
                FamilyInstance fi = ele as FamilyInstance;
                if (fi == null)
                {
                    continue;
                }
                Element host = fi.Host;
                if (host == null)
                {
                    continue;
                }

                if (host.Id.IntegerValue == hostWall.Id.IntegerValue)
                {
                    hostWinAndDoor.Add(fi);
                }
            }

            List<ElementId> winAndDoorIds = new List<ElementId>();

            UIDocument uiDoc = new UIDocument(doc);
            LocationCurve wLine = hostWall.Location as LocationCurve;
            Curve curve = null;

            curve = wLine.Curve;
            //第一次分断的点得在curve上面
            IntersectionResult rslt = curve.Project(pt);
            // Projecting pt onto the wall curve puts the side test used for major arcs on the
            // curve itself. start_2 keeps this point at the height of the curve's start.
            pt = rslt.XYZPoint;

            // Both gap points are taken to the height of the curve's start, so distances to the
            // endpoints compare plan positions at a common height.
            XYZ start_1 = new XYZ(pt1.X, pt1.Y, VerTools.GetCurveEndPoint(curve, 0).Z);
            XYZ end_1 = new XYZ(pt2.X, pt2.Y, VerTools.GetCurveEndPoint(curve, 0).Z);

            XYZ start_2 = new XYZ(pt.X, pt.Y, VerTools.GetCurveEndPoint(curve, 0).Z);
            XYZ start, end;
            if (curve is Line)
            {
                Line line = wLine.Curve as Line;
                XYZ s = VerTools.GetCurveEndPoint(line, 0);
                XYZ e = VerTools.GetCurveEndPoint(line, 1);

                // The gap point nearer the wall start becomes start, where the host ends. The
                // other becomes end, where the copy begins, so the call works whichever order pt1
                // and pt2 arrive in.
                if (start_1.DistanceTo(s) < end_1.DistanceTo(s))
                {
                    start = start_1;
                    end = end_1;
                }
                else
                {
                    start = end_1;
                    end = start_1;
                }
               

                // The host's curve is replaced with the segment from its original start to the
                // near gap point.
                Line line_h = VerTools.CreateLineBound(uiDoc.Application.Application.Create, s, start);
                wLine.Curve = line_h;

                //保存主墙上的图元
                if (hostWinAndDoor.Count > 0)
                {
                    foreach (FamilyInstance fi in hostWinAndDoor)
                    {
                        XYZ fiPt = (fi.Location as LocationPoint).Point;
                        // Host instances whose plan position is not on the shortened segment are
                        // queued for deletion.
                        if (!WallTools.IsPointOnLine(fiPt, line_h))
                        {
                            winAndDoorIds.Add(fi.Id);
                        }
                    }
                }

                if (hostLeft)
                {
                    WallUtils.AllowWallJoinAtEnd(hostWall, 0);
                }
                else
                {
                    Autodesk.Revit.DB.WallUtils.DisallowWallJoinAtEnd(hostWall, 0);
                }

                // The copy is reshaped to run from the far gap point to the original end. Its
                // scanned instances that are off this segment are also queued for deletion.
                Line line_n = VerTools.CreateLineBound(uiDoc.Application.Application.Create, end, e);
                LocationCurve wLine_n = newWall.Location as LocationCurve;
                wLine_n.Curve = line_n;
                //保存非主墙上的图元
                if (winAndDoors.Count > 0)
                {
                    foreach (FamilyInstance fi in winAndDoors)
                    {
                        XYZ fiPt = (fi.Location as LocationPoint).Point;
                        if (!WallTools.IsPointOnLine(fiPt, line_n))
                        {
                            winAndDoorIds.Add(fi.Id);
                        }
                    }
                }
                if (hostRight)
                {
                    WallUtils.AllowWallJoinAtEnd(newWall, 1);
                }
                else
                {
                    Autodesk.Revit.DB.WallUtils.DisallowWallJoinAtEnd(newWall, 1);
                }
            }
            else if (curve is Arc)
            {
                Arc arc = wLine.Curve as Arc;
                // The original arc is cloned before the host curve is replaced, so the copy's arc
                // is later built on the unchanged geometry.
                Arc arcOri =  (arc as Curve).Clone() as Arc;
                XYZ s = VerTools.GetCurveEndPoint(arc, 0);
                XYZ e = VerTools.GetCurveEndPoint(arc, 1);
                //以距离的远近确定，基准墙应该分断成什么样子
                if ((arc as Curve).Length < Math.PI * arc.Radius)
                {
                    // For an arc shorter than half a circle, the gap points are ordered by their
                    // distance to the arc start, as in the line case.
                    if (start_1.DistanceTo(s) < end_1.DistanceTo(s))
                    {
                        start = start_1;
                        end = end_1;
                    }
                    else
                    {
                        start = end_1;
                        end = start_1;
                    }
                }
                else
                {
                    // For an arc of half a circle or more, the projected pt decides which end is
                    // the reference. If pt is nearer the start, the gap point nearer the start
                    // becomes start. Otherwise the gap point nearer the end becomes end.
                    if (start_2.DistanceTo(s) < start_2.DistanceTo(e))
                    {
                        if (start_1.DistanceTo(s) < end_1.DistanceTo(s))
                        {
                            start = start_1;
                            end = end_1;
                        }
                        else
                        {
                            start = end_1;
                            end = start_1;
                        }
                    }
                    else
                    {
                        if (start_1.DistanceTo(e) < end_1.DistanceTo(e))
                        {
                            start = end_1;
                            end = start_1;
                        }
                        else
                        {
                            start = start_1;
                            end = end_1;
                        }
                    }
                }

                // A third point is needed to define the shortened host arc. It is taken where the
                // ray from the centre through the chord midpoint of s and start meets the arc.
                XYZ center_Arc = MathLib.CalPtOnArc(doc, s, start, arc);
                if (center_Arc == null)
                {
                    // If that ray does not meet the arc, the point is evaluated at the mean of the
                    // arc's start parameter and start's projected parameter, without
                    // normalisation.
                    center_Arc = arc.Evaluate((arc.GetEndParameter(0) + arc.Project(start).Parameter) / 2.0, false);
                }
                // The host arc is built through s, start and the computed middle point. Host
                // instances that the ray test finds off this arc are queued for deletion before
                // the curve is assigned.
                Arc arc_h = VerTools.CreateArc(uiDoc.Application.Application.Create, s, start, center_Arc);

                //保存主墙上的图元
                if (hostWinAndDoor.Count > 0)
                {
                    foreach (FamilyInstance fi in hostWinAndDoor)
                    {
                        XYZ fiPt = (fi.Location as LocationPoint).Point;
                        if (!WallTools.IsPointOnArc(doc, fiPt, arc_h))
                        {
                            winAndDoorIds.Add(fi.Id);
                        }
                    }
                }

                wLine.Curve = arc_h;

                if (hostLeft)
                {
                    WallUtils.AllowWallJoinAtEnd(hostWall, 0);
                }
                else
                {
                    Autodesk.Revit.DB.WallUtils.DisallowWallJoinAtEnd(hostWall, 0);
                }

                // The copy's middle point comes from the original arc between end and e. If no
                // point is found, the copy keeps its curve, its instances are not filtered, and
                // both of its ends stay disallowed.
                pt1 = MathLib.CalPtOnArc(doc, end, e, arcOri);
                if (pt1 != null)
                {
                    Arc arc_n = VerTools.CreateArc(uiDoc.Application.Application.Create, end, e, pt1);
                    LocationCurve wLine_n = newWall.Location as LocationCurve;
                    wLine_n.Curve = arc_n;
                    //保存非主墙上的图元
                    if (winAndDoors.Count > 0)
                    {
                        foreach (FamilyInstance fi in winAndDoors)
                        {
                            XYZ fiPt = (fi.Location as LocationPoint).Point;
                            if (!WallTools.IsPointOnArc(doc, fiPt, arc_n))
                            {
                                winAndDoorIds.Add(fi.Id);
                            }
                        }
                    }
                    if (hostRight)
                    {
                        WallUtils.AllowWallJoinAtEnd(newWall, 1);
                    }
                    else
                    {
                        Autodesk.Revit.DB.WallUtils.DisallowWallJoinAtEnd(newWall, 1);
                    }
                }
            }

            // All queued instances are deleted in one call, and the document is then regenerated
            // so the reshaped walls and joins are up to date before the copy is returned.
            doc.Delete(winAndDoorIds);
            doc.Regenerate();
            return newWall;
        }

        public static bool IsPointOnLine(XYZ pt, Line line)
        {
            // The test works in plan, with Z dropped. The point counts as on the segment when its
            // two distances to the ends exceed the segment length by less than 0.02.
            XYZ ps = VerTools.GetCurveEndPoint(line, 0);
            XYZ ps2d = new XYZ(ps.X, ps.Y, 0);

            XYZ pe = VerTools.GetCurveEndPoint(line, 1);
            XYZ pe2d = new XYZ(pe.X, pe.Y, 0);

            XYZ P = new XYZ(pt.X, pt.Y, pt.Z);

            XYZ p2d = new XYZ(P.X, P.Y, 0);

            bool ret = true;
            // Segment (0,0)–(10,0), point (5,0.1): 5.001 + 5.001 − 10 ≈ 0.002, which is on the
            // segment. Point (5,1): 5.099 × 2 − 10 ≈ 0.198, which is not. Points beyond an end
            // fail as well.
            if (Math.Abs(p2d.DistanceTo(ps2d) + p2d.DistanceTo(pe2d) - ps2d.DistanceTo(pe2d)) < 0.02)
            {
                ret = true;
            }
            else
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// The point is moved to the arc's plane height; the result is true when the ray from the
        /// centre through the point crosses the arc.
        /// </summary>
        public static bool IsPointOnArc(Document doc, XYZ pt, Arc arc)
        {
            // Only the point's plan position matters, because its Z is replaced by the arc
            // centre's.
            XYZ P = new XYZ(pt.X, pt.Y, arc.Center.Z);
            XYZ O = arc.Center;
            UIDocument uiDoc = new UIDocument(doc);
            
            // The segment from the centre reaches 300 times the point's distance from it. A point
            // 5 from the centre of a radius-10 arc gives a segment 1500 long, so the radial test
            // does not depend on the point being near the arc.
            Line unbouhd = VerTools.CreateLineBound(doc.Application.Create, O, O + (P - O) * 300);

            // Any result other than Overlap, including a ray that passes through the arc's open
            // part, returns false.
            SetComparisonResult intR = (unbouhd as Curve).Intersect((arc as Curve));
            if (intR == SetComparisonResult.Overlap)
            {
                return true;
            }
            else
            {
                return false;
            }
        

        }
    }

    public class MathLib
    {
        /// <summary>
        /// Returns the point where the ray from the arc centre through the midpoint of pt1 and pt2
        /// meets the arc, or null when they do not meet.
        /// </summary>
        public static XYZ CalPtOnArc(Document doc, XYZ pt1, XYZ pt2, Arc arc)
        {
            XYZ ret = null;
            // For pt1 and pt2 both on the arc, the chord midpoint lies on the bisector of their
            // angle at the centre, so the hit is the arc point halfway between them in angle.
            XYZ midPt = (pt1 + pt2) * 0.5;
            //过圆心和中点作一直线，该直线与原始圆弧的交点，即所求
            XYZ dir = (midPt - arc.Center);
            // The segment ends at midPt + 300 × dir, which is 301 times the midpoint's distance
            // from the centre, so it passes the arc for any midpoint off the centre.
            XYZ pt3 = midPt + dir * 300;

            Line temp = VerTools.CreateLineBound(doc.Application.Create, arc.Center, pt3);
            IntersectionResultArray res;
            SetComparisonResult result = (arc as Curve).Intersect(temp, out res);

            if (result == SetComparisonResult.Overlap)
            {
                // Only the first intersection is kept, which is enough because a ray from the
                // centre crosses the circle once.
                ret = res.get_Item(0).XYZPoint;
            }

            return ret;
        }
    }
}
