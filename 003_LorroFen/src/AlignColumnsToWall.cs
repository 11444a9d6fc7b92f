/*
 * Moves columns so that a point on them lands on a picked wall face. If the user answers No in the
 * opening dialog, the target is instead that face shifted by the wall type's finish or structure
 * width. Execute checks License.HaveLicense and then hands over to AlignColumns, which keeps
 * asking for a wall face and branches on the kind of face picked. A cylindrical face starts a
 * per-column loop that moves each picked column along the radius onto the wall's arc. A planar
 * face takes one rectangle selection and moves all its columns by the same vector toward a line on
 * the wall. Every move runs in its own transaction, and any exception inside the picking loop,
 * including Escape at a pick, ends the command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using System.Web;
using System.IO;
using NorviRen;

/// <summary>
/// Manual transaction mode means Revit opens no transaction for the command, so each model change
/// below starts and commits its own Transaction.
/// </summary>
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class AlignColumnsToWall : IExternalCommand
{
    /// <summary>
    /// Returns Cancelled without touching the model when the license check fails; otherwise the
    /// result comes from AlignColumns. The messages and elements arguments are not used.
    /// </summary>
    public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        if (!License.HaveLicense())
        {
            return Autodesk.Revit.UI.Result.Cancelled;
        }

        return AlignColumns(commandData);
    }

    /// <summary>
    /// Returns Succeeded when the outer wall pick or an arc-branch column pick throws, and
    /// Cancelled when the planar branch's rectangle or point pick throws; the loop below has no
    /// other exit.
    /// </summary>
    internal Autodesk.Revit.UI.Result AlignColumns(ExternalCommandData commandData)
    {
        UIApplication uiApp = commandData.Application;
        Document doc = uiApp.ActiveUIDocument.Document;

        // True means the picked face itself is the target; false means the target is offset by the
        // wall type's finish or structure width, computed separately in each branch.
        bool selectsideasout = true;
        TaskDialogResult td = TaskDialog.Show("柱子齐墙", "柱子可以对齐到所选中的墙侧面，或者对齐到所选中侧面该侧的核心层面。" + @"
 是：对齐到所选中的外表面？" + @"
否：对齐到核心层表面", TaskDialogCommonButtons.No | TaskDialogCommonButtons.Yes);
        if (td == TaskDialogResult.Yes)
        {
            selectsideasout = true;
        }
        else
        {
            selectsideasout = false;
        }
        bool sideSelectedIsLeft = true;
        Selection sel = uiApp.ActiveUIDocument.Selection;

        try
        {
            // Keeps asking for walls until a pick throws, so columns can be aligned against
            // several walls in one run.
            while (true)
            {
                // The filter receives the document through its doc field before it is handed to
                // the pick.
                WallSideFilter gSelFilter = new WallSideFilter();
                gSelFilter.doc = doc;
                Reference gWallFaceReference = sel.PickObject(ObjectType.Face, gSelFilter, "请点取墙边");

                Wall gSelWall = doc.GetElement(gWallFaceReference) as Wall;
                Curve gWallCurve = (gSelWall.Location as LocationCurve).Curve;
                // Vector from the location curve's end 0 to end 1; the planar branch crosses it
                // with the picked point's offset to find which side of the location line was
                // picked.
                XYZ gWallCurveDirection = VerTools.GetCurveEndPoint(gWallCurve,1) - VerTools.GetCurveEndPoint(gWallCurve,0);

                XYZ gWallSelectedPoint = gWallFaceReference.GlobalPoint;
                // The geometry behind the reference picks the branch: CylindricalFace for arc
                // walls, PlanarFace for straight ones; any other face type matches neither and the
                // loop asks for another wall.
                GeometryObject geoObject = gSelWall.GetGeometryObjectFromReference(gWallFaceReference);

                ColumnSideFilter columnSideFilter = new ColumnSideFilter();
                columnSideFilter.doc = doc;

                if (geoObject is CylindricalFace)
                {
                    //弧形墙：逐根点取柱上需要对齐的点，按ESC结束。
                    bool anotherSelect = true;
                    // Each pass handles one column; Escape at this pick throws and returns
                    // Succeeded, ending the whole command, not just this inner loop.
                    while (anotherSelect)
                    {
                        Reference pickColumn = null;
                        try
                        {
                            pickColumn = sel.PickObject(ObjectType.Face, columnSideFilter, "请点取柱上需要对齐到墙的点");
                        }
                        catch (System.Exception)
                        {
                            return Autodesk.Revit.UI.Result.Succeeded;
                        }
                        XYZ columnFilterPoint = pickColumn.GlobalPoint;
                        FamilyInstance mySel = doc.GetElement(pickColumn) as FamilyInstance;
                        CylindricalFace gSelWallFace = geoObject as CylindricalFace;
                        Arc gTheArc = null;
                        Arc gHorizontalArc = null;
                        XYZ gArcCenter = null;
                        // Keeps the longest Arc edge across all edge loops of the face, replacing
                        // the current one only when another is longer by more than 0.001; this arc
                        // supplies the centre and radius used below.
                        for (int i = 0; i < gSelWallFace.EdgeLoops.Size; i++)
                        //提取面上所有弧线
                        {
                            EdgeArray boundEdgeArray = gSelWallFace.EdgeLoops[i];
                            for (int j = 0; j < boundEdgeArray.Size; j++)
                            {
                                Curve boundCurve = boundEdgeArray[j].AsCurve();
                                if (boundCurve is Arc)
                                {
                                    Arc innerArc = boundCurve as Arc;
                                    if (gHorizontalArc == null)
                                        gHorizontalArc = boundCurve as Arc;
                                    else if (gHorizontalArc.Length < innerArc.Length - 0.001)
                                        gHorizontalArc = innerArc;
                                }
                            }
                        }
                        gArcCenter = gHorizontalArc.Center;

                        double gWallRadius = 0;
                        Arc gWallArc = (gSelWall.Location as LocationCurve).Curve as Arc;
                        gWallRadius = gWallArc.Radius;
                        // Z is dropped from both points so the distance below is compared with the
                        // location-arc radius in plan.
                        XYZ flatSelectedPoint = new XYZ(gWallSelectedPoint.X, gWallSelectedPoint.Y, 0);
                        XYZ flatArcCenter = new XYZ(gHorizontalArc.Center.X, gHorizontalArc.Center.Y, 0);
                        XYZ gWallArcStart = VerTools.GetCurveEndPoint(gWallArc, 0);
                        XYZ gWallArcDirection = VerTools.GetCurveEndPoint(gWallArc, 1) - VerTools.GetCurveEndPoint(gWallArc, 0);

                        bool pointIsLeft = true;
                        // A positive Z of the cross product puts the picked point left of the
                        // chord from the location arc's start to its end; for a chord of (10,0,0)
                        // and an offset of (5,2,0), Z is 10*2 - 0*5 = 20, so pointIsLeft is true.
                        if (gWallArcDirection.CrossProduct(gWallSelectedPoint - gWallArcStart).Z > 0.001)
                        {
                            pointIsLeft = true;
                        }
                        else
                        {
                            pointIsLeft = false;
                        }
                        bool faceIsOuter = true;
                        // A picked point farther from the centre in plan than the location-line
                        // radius is treated as lying on the outer face.
                        if (flatArcCenter.DistanceTo(flatSelectedPoint) > gWallRadius)
                        {
                            faceIsOuter = true;
                        }
                        else
                        {
                            faceIsOuter = false;
                        }
                        bool wallFlipped = gSelWall.Flipped;

                        // pointIsLeft, faceIsOuter and Flipped together decide the new radius. For
                        // an outer face, the finish or structure width is subtracted, pulling the
                        // arc toward the centre. For an inner face, that width is added, pushing
                        // the arc away from the centre.
                        if (selectsideasout == false)
                        {
                            double gWallFinishWidth;
                            double gWallCoreWidth;
                            double gWallStructureWidth;

                            WallTools.GetWallLayerWidth(gSelWall.WallType, out gWallFinishWidth, out gWallCoreWidth, out gWallStructureWidth);

                            Transform toOrigin = VerTools.CreateTranslation(new XYZ(-gHorizontalArc.Center.X, -gHorizontalArc.Center.Y, -gHorizontalArc.Center.Z));
                            Transform backToCenter = VerTools.CreateTranslation(gHorizontalArc.Center);
                            Transform scale = null;
                            double scaleRatio = 0;
                            double newRadius = 0;
                            if (pointIsLeft)
                            {
                                if (faceIsOuter)
                                {
                                    if (!wallFlipped)
                                        newRadius = gHorizontalArc.Radius - gWallStructureWidth;
                                    else
                                        newRadius = gHorizontalArc.Radius - gWallFinishWidth;
                                }
                                else if (!wallFlipped)
                                    newRadius = gHorizontalArc.Radius + gWallFinishWidth;
                                else
                                    newRadius = gHorizontalArc.Radius + gWallStructureWidth;
                            }
                            else if (faceIsOuter)
                            {
                                if (!wallFlipped)
                                    newRadius = gHorizontalArc.Radius - gWallFinishWidth;
                                else
                                    newRadius = gHorizontalArc.Radius - gWallStructureWidth;
                            }
                            else if (!wallFlipped)
                                newRadius = gHorizontalArc.Radius + gWallStructureWidth;
                            else
                                newRadius = gHorizontalArc.Radius + gWallFinishWidth;

                            // The arc is moved to the origin, scaled and moved back, so it keeps
                            // its centre and only its radius changes. For radius 10 and structure
                            // width 0.5 on an unflipped wall picked on its outer left face,
                            // newRadius is 9.5 and scaleRatio is 0.95.
                            scaleRatio = newRadius / gHorizontalArc.Radius;
                            scale = Transform.Identity.ScaleBasis(scaleRatio);
                            Transform arcTransform = backToCenter.Multiply(scale).Multiply(toOrigin);
                            gTheArc = VerTools.CreateTransformed(gHorizontalArc, arcTransform) as Arc;
                        }//当不对方墙的外表面的时候，调整弧线。
                        else
                        {
                            gTheArc = gHorizontalArc;
                        }//当对做墙的外表面的时候，弧线不调整。

                        // The column point is brought to the arc's height so that the unbound line
                        // from the centre through it lies in the arc's plane and crosses the arc
                        // along the radius through the column.
                        XYZ columnPointAtArcHeight = new XYZ(columnFilterPoint.X, columnFilterPoint.Y, gArcCenter.Z);
                        Line radialLine = VerTools.CreateUnbound(uiApp.Application.Create, gArcCenter, columnPointAtArcHeight - gArcCenter);
                        IntersectionResultArray intersections;
                        SetComparisonResult comparison = gTheArc.Intersect(radialLine, out intersections);
                        XYZ endPoint = null;
                        // Only an Overlap result moves the column, onto the first intersection
                        // returned; otherwise this column stays put and the loop asks for the next
                        // one.
                        if (comparison == SetComparisonResult.Overlap)
                        {
                            endPoint = intersections.get_Item(0).XYZPoint;
                            Transaction t = new Transaction(doc);
                            t.Start("MoveOneColumn");
                            ElementTransformUtils.MoveElement(doc, mySel.Id, endPoint - columnFilterPoint);
                            t.Commit();
                        }
                    }
                }
                else if (geoObject is PlanarFace)
                {
                    // Both picks have their own try, so Escape here returns Cancelled instead of
                    // reaching the outer handler.
                    IList<Element> pickedColumns = null;
                    XYZ columnFilterPoint = null;
                    try
                    {
                        // Every column in the rectangle is shifted by the one vector derived from
                        // the single point picked next.
                        pickedColumns = sel.PickElementsByRectangle(new ColumnFilter(), "窗选需要对齐的柱子");
                        columnFilterPoint = sel.PickPoint(ObjectSnapTypes.Midpoints | ObjectSnapTypes.Nearest | ObjectSnapTypes.Points, "请选择柱上的对齐点");
                    }
                    catch (System.Exception)
                    {
                        return Autodesk.Revit.UI.Result.Cancelled;
                    }
                    PlanarFace gSelWallFace = geoObject as PlanarFace;
                    Line gHorizontalLine = null;
                    Line gTheLine = null;
                    // Reads EdgeLoops[0] on every pass and keeps the longest edge that is level
                    // (end Z values within 0.0001). The edge must also make an angle with the wall
                    // Orientation whose cosine is below 0.001, a test that perpendicular edges
                    // pass.
                    for (int i = 0; i < gSelWallFace.EdgeLoops.Size; i++)
                    //提取载面上所有面线
                    {
                        EdgeArray boundEdgeArray = gSelWallFace.EdgeLoops[0];
                        for (int j = 0; j < boundEdgeArray.Size; j++)
                        {
                            Curve boundCurve = boundEdgeArray[j].AsCurve();
                            if (boundCurve is Line)
                            {
                                Line innerLine = boundCurve as Line;
                                if (Math.Abs(VerTools.GetCurveEndPoint(innerLine, 0).Z - VerTools.GetCurveEndPoint(innerLine, 1).Z) < 0.0001
                                && Math.Cos(innerLine.Direction.AngleTo(gSelWall.Orientation)) < 0.001)
                                {
                                    if (gHorizontalLine == null)
                                        gHorizontalLine = innerLine;
                                    else if (gHorizontalLine.Length < (innerLine).Length - 0.0001)
                                        gHorizontalLine = innerLine;
                                }
                            }
                        }
                    }

                    XYZ gCLLP = VerTools.GetCurveEndPoint(((gSelWall.Location as LocationCurve).Curve), 0);
                    // The sign of the cross product tells which side of the location line was
                    // picked, and Flipped inverts that answer to give sideSelectedIsLeft.
                    if (gWallCurveDirection.CrossProduct(gWallSelectedPoint - gCLLP).Z > 0.001)
                    {
                        //当为当，墙左侧边选中时候，当翻转时，为真，当没翻转时，为假；
                        if (gSelWall.Flipped == false)
                            sideSelectedIsLeft = true;
                        else sideSelectedIsLeft = false;
                    }
                    else
                    {
                        //当为假，墙右侧边选中时，当翻转时，为假，当没翻转时，为真；
                        if (gSelWall.Flipped == false)
                            sideSelectedIsLeft = false;
                        else sideSelectedIsLeft = true;

                    }

                    // In core mode the edge line is translated along the unit Orientation: by
                    // minus the structure width when sideSelectedIsLeft, otherwise by plus the
                    // finish width. For Orientation (0,1,0), a structure width of 0.8 shifts the
                    // line by (0,-0.8,0).
                    if (selectsideasout == false)
                    {
                        double gWallFinishWidth;
                        double gWallCoreWidth;
                        double gWallStructureWidth;

                        WallTools.GetWallLayerWidth(gSelWall.WallType, out gWallFinishWidth, out gWallCoreWidth, out gWallStructureWidth);

                        Transform tempgt = null;
                        if (sideSelectedIsLeft)
                        {
                            tempgt = VerTools.CreateTranslation(gSelWall.Orientation.Normalize() * (-gWallStructureWidth));
                        }
                        else
                        {
                            tempgt = VerTools.CreateTranslation(gSelWall.Orientation.Normalize() * (gWallFinishWidth));
                        }
                        gTheLine = VerTools.CreateTransformed(gHorizontalLine, tempgt) as Line;

                    }//当不对方墙的外表面的时候，调整直线。
                    else
                    {
                        gTheLine = gHorizontalLine;
                    }//当对做墙的外表面的时候，直线不调整。

                    // An unbound line lets the projection fall beyond the edge's ends; endPoint is
                    // the foot of the column point on it.
                    Line unboundLine = VerTools.CreateUnbound(uiApp.Application.Create, VerTools.GetCurveEndPoint(gTheLine, 0), VerTools.GetCurveEndPoint(gTheLine, 1) - VerTools.GetCurveEndPoint(gTheLine, 0));
                    IntersectionResult projectionResult = unboundLine.Project(columnFilterPoint);
                    XYZ endPoint = projectionResult.XYZPoint;
                    // If the vector from the column point to its projection is not perpendicular
                    // to the line (absolute cosine above 0.01), the projection is repeated on the
                    // same line built in the opposite direction.
                    if (Math.Abs(Math.Cos((endPoint - columnFilterPoint).AngleTo(unboundLine.Direction))) > 0.01)
                    {
                        //如果水平关系出现问题，那么反转夹角顺序。
                        Curve reversedLine = VerTools.CreateUnbound(uiApp.Application.Create, VerTools.GetCurveEndPoint(gTheLine, 1), VerTools.GetCurveEndPoint(gTheLine, 0) - VerTools.GetCurveEndPoint(gTheLine, 1));
                        projectionResult = reversedLine.Project(columnFilterPoint);
                        endPoint = projectionResult.XYZPoint;
                    }

                    // All selected columns move together in one transaction. A column point of
                    // (5,3,2) projected to (5,3.8,2) moves every column by (0,0.8,0).
                    Transaction t = new Transaction(doc);
                    t.Start("MoveColumnsToWall");
                    FamilyInstance mySel = null;
                    foreach (Element ele in pickedColumns)
                    {
                        mySel = ele as FamilyInstance;
                        ElementTransformUtils.MoveElement(doc, mySel.Id, endPoint - columnFilterPoint);
                    }
                    t.Commit();
                }
            }

        }
        catch (System.Exception)
        {
            // This is the usual way out of the while(true) loop, reached when the wall pick is
            // cancelled.
            return Autodesk.Revit.UI.Result.Succeeded;
        }//当捕获到错误时，这个函数结束运行，
    }
}
