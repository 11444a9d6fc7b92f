/*
 * Moves straight walls in plan so that a picked wall face passes through a point picked on a
 * column face. If the user answers No, the line offset from that face by the wall type's finish or
 * structure width is used instead. Execute checks License.HaveLicense and then calls AlignWalls,
 * which takes the column point once and then loops over wall picks, committing each move in its
 * own transaction. Escape at the column pick or at any wall pick ends the command with Succeeded.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using System.Web;
using System.IO;
using NorviRen;

[Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
[Autodesk.Revit.Attributes.Regeneration(RegenerationOption.Manual)]
public class AlignWallToColumns : Autodesk.Revit.UI.IExternalCommand
{
    /// <summary>
    /// Returns Cancelled when the license check fails; otherwise the result is whatever AlignWalls
    /// returns.
    /// </summary>
    public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        if (!License.HaveLicense())
        {
            return Autodesk.Revit.UI.Result.Cancelled;
        }

        return AlignWalls(commandData);
    }

    /// <summary>
    /// The column point is fixed once, before the wall loop, so every wall picked afterwards is
    /// aligned to that same point.
    /// </summary>
    internal Autodesk.Revit.UI.Result AlignWalls(ExternalCommandData commandData)
    {
        UIApplication uiApp = commandData.Application;
        Document doc = uiApp.ActiveUIDocument.Document;
        TaskDialogResult td = TaskDialog.Show("墙齐柱", @"选择墙的对齐面
墙的外表面对齐到柱边，还是墙的核心层（或结构层）的面对齐到柱边？
 是：墙外表面层对齐柱边？
否：墙核心层对齐柱边", TaskDialogCommonButtons.No | TaskDialogCommonButtons.Yes);
        bool selectsideasout = true;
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
        Reference pickColumn = null;
        ColumnSideFilter columnSideFilter = new ColumnSideFilter();
        columnSideFilter.doc = doc;
        FamilyInstance mySel = null;
        XYZ columnFilterPoint = null;


        try
        {
            // The picked point on the column face is the target for all later wall moves; a
            // cancelled pick or any failure in this block returns Succeeded with the model
            // unchanged.
            pickColumn = sel.PickObject(ObjectType.Face, columnSideFilter, "请点取柱上目标对齐边");
            mySel = VerTools.GetElement(doc, pickColumn.ElementId) as FamilyInstance;
            Face gSelColumnFace = mySel.GetGeometryObjectFromReference(pickColumn) as Face;

            Line gCenterLineMix = null;
            for (int i = 0; i < gSelColumnFace.EdgeLoops.Size; i++)
            //提取载面上所有面线
            {
                EdgeArray boundEdgeArray = gSelColumnFace.EdgeLoops[0];
                for (int j = 0; j < boundEdgeArray.Size; j++)
                {
                    Curve boundCurve = boundEdgeArray[j].AsCurve();
                    if (boundCurve is Line)
                    {
                        Line innerLine = boundCurve as Line;
                        if (Math.Abs(VerTools.GetCurveEndPoint(innerLine, 0).Z - VerTools.GetCurveEndPoint(innerLine, 1).Z) < 0.0001)
                        {
                            gCenterLineMix = innerLine;
                        }

                    }
                }

            }
            columnFilterPoint = pickColumn.GlobalPoint;
        }
        catch (System.Exception)
        {
            return Autodesk.Revit.UI.Result.Succeeded;
        }//当捕获到错误时，这个函数结束运行

        bool anotherSelect = true;
        // One wall per pass; any exception while picking the wall or reading its face clears
        // anotherSelect and leaves the loop, after which the method returns Succeeded.
        while (anotherSelect)
        {
            StraightWallSideFilter wallSideFilter = new StraightWallSideFilter();
            wallSideFilter.doc = doc;
            Reference gWallFaceReference2 = null;
            Wall gSelWall = null;
            Line gHorizontalLine2 = null;

            try
            {
                gWallFaceReference2 = sel.PickObject(ObjectType.Face, wallSideFilter, "请点取墙边");
                gSelWall = VerTools.GetElement(doc, gWallFaceReference2.ElementId) as Wall;
                Face gSelWallFace = gSelWall.GetGeometryObjectFromReference(gWallFaceReference2) as Face;

                // Same edge search as in AlignColumnsToWall: only EdgeLoops[0] is read, and the
                // longest level edge whose direction has a cosine below 0.001 with the wall
                // Orientation is kept.
                for (int i = 0; i < gSelWallFace.EdgeLoops.Size; i++)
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
                                if (gHorizontalLine2 == null)
                                    gHorizontalLine2 = innerLine;
                                else if (gHorizontalLine2.Length < (innerLine).Length - 0.0001)
                                    gHorizontalLine2 = innerLine;
                            }
                        }
                    }
                }
            }
            catch
            {
                anotherSelect = false;
                break;
            }



            Curve gSelWallCurve = (gSelWall.Location as LocationCurve).Curve;
            // This is the location line's end-0-to-end-1 vector, not Wall.Orientation; its cross
            // product with the picked point's offset from end 0 tells which side was picked.
            XYZ gWallOrientation = VerTools.GetCurveEndPoint(gSelWallCurve, 1) - VerTools.GetCurveEndPoint(gSelWallCurve, 0);

            XYZ gWallSelectedPoint = gWallFaceReference2.GlobalPoint;
            // A positive Z puts the point left of the location line; Flipped reverses that, and
            // the result sets the sign of the offset below.
            if (gWallOrientation.CrossProduct(gWallSelectedPoint - VerTools.GetCurveEndPoint(gSelWallCurve,0)).Z > 0.001)
            {
                //当为当，墙左侧边选中时候，当翻转时，为真，当没翻转时，为假；
                if (gSelWall.Flipped == false)
                    sideSelectedIsLeft = true;
                else sideSelectedIsLeft = false;
            }

            else//当为假，墙右侧边选中时，当翻转时，为假，当没翻转时，为真；
            {
                if (gSelWall.Flipped == false)
                    sideSelectedIsLeft = false;
                else sideSelectedIsLeft = true;

            }
            //详细分析：当选中的面首先需要提取点和载面的线，取面的时候必须取平面，判断载面：我们估计水平二维线，两条。然后判断提取我们选择的点跟这个线提取出来的点离开。
            //如果这个点和这个线在墙的左侧，选择Orientition的方法提取离开点，如果这个点和这个线在墙的右侧，选择反方向提取离开点；
            //墙左边是当：右手定则，选中直线和墙左边点的cross（右z）大于0；墙右边是假。
            //墙取orentition的方向是左>右。
            //如何处理向内提取还是向外提取的问题？可以通过isflipped逻辑解决

            Line gTheLine = null;
            // Core mode shifts the edge along the unit Orientation by minus the structure width on
            // the left side, otherwise by plus the finish width.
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
                gTheLine = VerTools.CreateTransformed(gHorizontalLine2, tempgt) as Line;

            }//当不对方墙的外表面的时候，调整直线。
            else
            {
                gTheLine = gHorizontalLine2;
            }//当对做墙的外表面的时候，直线不调整。

            Line unboundLine = VerTools.CreateUnbound(uiApp.Application.Create, VerTools.GetCurveEndPoint(gTheLine, 0),
                VerTools.GetCurveEndPoint(gTheLine, 1) - VerTools.GetCurveEndPoint(gTheLine, 0));
            IntersectionResult projectionResult = unboundLine.Project(columnFilterPoint);
            XYZ endPoint = projectionResult.XYZPoint;
            // This test measures the vector from the picked wall point to the column point, not
            // from the column point to its projection; when its absolute cosine with the line
            // exceeds 0.01, the projection is redone on the reversed line.
            if (Math.Abs(Math.Cos((columnFilterPoint - gWallSelectedPoint).AngleTo(unboundLine.Direction))) > 0.01)
            {
                //如果水平关系出现问题，那么反转夹角顺序。
                Curve reversedLine = VerTools.CreateUnbound(uiApp.Application.Create, VerTools.GetCurveEndPoint(gTheLine, 1),
                    VerTools.GetCurveEndPoint(gTheLine, 0) - VerTools.GetCurveEndPoint(gTheLine, 1));
                projectionResult = reversedLine.Project(columnFilterPoint);
                endPoint = projectionResult.XYZPoint;
            }

            
            Transaction t = new Transaction(doc);
            t.Start("MoveWallToColumns");
            // The wall moves by the vector from the projected point to the column point with Z set
            // to zero, so only its plan position changes. A column point of (5,3,2) projected to
            // (5,3.8,1) gives a move of (0,-0.8,0).
            XYZ moveVector = columnFilterPoint - endPoint;
            XYZ flatMoveVector = new XYZ(moveVector.X, moveVector.Y, 0);
            ElementTransformUtils.MoveElement(doc, gSelWall.Id, flatMoveVector);
            t.Commit();
        }
        return Autodesk.Revit.UI.Result.Succeeded;

    }



}
