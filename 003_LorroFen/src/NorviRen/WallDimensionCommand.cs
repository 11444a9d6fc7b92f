/*
 * Creates one aligned dimension along a run of walls in a plan view. After the license check, the
 * user picks walls and then a point. Every picked wall must match the first one: either all arcs
 * on one circle or all straight and on one line. While the walls are checked, the two outermost
 * endpoints of the straight run are tracked. For a straight run, references are gathered from the
 * crossing walls and from the faces of each picked wall whose normals point along the wall;
 * repeated whole-wall references are dropped, and the dimension is drawn inside a transaction,
 * offset to the picked point.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ColumnGrid;

namespace NorviRen
{
    /// <summary>
    /// 墙中对齐尺寸标注
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(RegenerationOption.Manual)]
    public class WallDimensionCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
        {
            // Returns Cancelled with no message when the license check fails; otherwise the
            // arguments pass through, so any messages and elements set below reach Revit.
            if (!License.HaveLicense()) return Result.Cancelled;
            return DimensionWalls(commandData, ref messages, elements);
        }

        /// <summary>
        /// 许可检查之后：选墙、点位置，沿墙线标注墙端面和与之相交的墙
        /// </summary>
        internal Result DimensionWalls(ExternalCommandData commandData, ref string messages, ElementSet elements)
        {
            UIApplication uiApp = commandData.Application;
            Document doc = uiApp.ActiveUIDocument.Document;
            // The dimension is placed in this view, and its GenLevel is later handed to the
            // wall-solid helper.
            if (!(doc.ActiveView is ViewPlan))
            {
                messages = "只能在平面视图运行本命令，请切换到楼层平面视图";
                return Result.Failed;
            }
            IList<Reference> pickReferenceArr = null;

            XYZ pickPoint = null;
            // Both picks share one try, so any exception from either, including the user pressing
            // Esc, ends the command as Cancelled before anything is changed.
            try
            {
                pickReferenceArr = uiApp.ActiveUIDocument.Selection.PickObjects(ObjectType.Element, new WallFilter(), "请选择墙来创建第三道尺寸线（可窗选和点选），要求所选的墙在同一条线或同一个圆上.");
                pickPoint = uiApp.ActiveUIDocument.Selection.PickPoint("点击尺寸线的目标位置");

            }
            catch (Exception)
            {
                return Result.Cancelled;
            }


            Wall pickWall = null;
            Curve curve = null;
            Autodesk.Revit.DB.Arc wallArc = null;

            Autodesk.Revit.DB.Line wallLine = null;
            // 0 means the first wall is an arc and 1 means it is straight; every later wall must
            // be of the same kind.
            int wallType = 0;
            CurveArray curveArr = uiApp.Application.Create.NewCurveArray();
            List<Reference> baseReferences = new List<Reference>();
            // end0 and end1 become the two outermost endpoints of a straight run, with end0 the
            // one with the smaller X.
            XYZ end1 = null;
            XYZ end0 = null;
            List<Wall> wallArr = new List<Wall>();

            foreach (Reference reference in pickReferenceArr)
            {
                pickWall = doc.GetElement(reference) as Wall;
                if (pickWall != null)
                {
                    var lc = pickWall.Location as LocationCurve;
                    curve = lc.Curve;
                    // The first wall seeds curveArr, wallArr, the endpoints and wallType; each
                    // later wall is compared only with the last curve in curveArr.
                    if (curveArr.Size == 0)
                    {
                        curveArr.Append(curve);
                        wallArr.Add(pickWall);
                        // Orders the endpoints so that end0 is the lower end of a vertical wall
                        // and otherwise the end with the smaller X; e.g. a wall from (5,2) to
                        // (1,2) gives end0 (1,2) and end1 (5,2).
                        if (Math.Abs(VerTools.GetCurveEndPoint(curve, 0).X - VerTools.GetCurveEndPoint(curve, 1).X) < 0.01 && VerTools.GetCurveEndPoint(curve, 0).Y < VerTools.GetCurveEndPoint(curve, 1).Y
                            || Math.Abs(VerTools.GetCurveEndPoint(curve, 0).Y - VerTools.GetCurveEndPoint(curve, 1).Y) < 0.01 && VerTools.GetCurveEndPoint(curve, 0).X < VerTools.GetCurveEndPoint(curve, 1).X
                            || VerTools.GetCurveEndPoint(curve, 0).X < VerTools.GetCurveEndPoint(curve, 1).X)
                        {
                            end0 = VerTools.GetCurveEndPoint(curve, 0);
                            end1 = VerTools.GetCurveEndPoint(curve, 1);
                        }
                        else
                        {
                            end1 = VerTools.GetCurveEndPoint(curve, 0);
                            end0 = VerTools.GetCurveEndPoint(curve, 1);
                        }
                        if (curve is Autodesk.Revit.DB.Arc) wallType = 0;
                        else wallType = 1;
                    }
                    else
                    {
                        if (curve is Autodesk.Revit.DB.Arc && wallType == 0)
                        {
                            wallArc = curve as Autodesk.Revit.DB.Arc;
                            Autodesk.Revit.DB.Arc wallArc1 = curveArr[curveArr.Size - 1] as Autodesk.Revit.DB.Arc;
                            // An arc matches when its center and radius are within 0.01 of the arc
                            // appended just before it.
                            if (wallArc.Center.DistanceTo(wallArc1.Center) < 0.01 && Math.Abs(wallArc.Radius - wallArc1.Radius) < 0.01)
                            {
                                wallArr.Add(pickWall);
                                curveArr.Append(curve);
                                continue;
                            }
                            else
                            {
                                messages = "弧形墙不在同一个圆上，无法生成标注.";
                                // A wall placed in elements is highlighted by Revit together with
                                // the failure message.
                                elements.Insert(pickWall);
                                return Result.Failed;
                            }
                        }
                        else if (curve is Autodesk.Revit.DB.Line && wallType == 1)
                        {
                            Autodesk.Revit.DB.Line wallLine1 = curveArr[curveArr.Size - 1] as Autodesk.Revit.DB.Line;
                            wallLine = curve as Autodesk.Revit.DB.Line;
                            // The sine test accepts directions that are the same or opposite; the
                            // second test requires the vector between the two start points to be
                            // parallel too, i.e. the walls are collinear. A straight wall that
                            // fails either test is skipped without an error.
                            if (Math.Sin(wallLine.Direction.AngleTo(wallLine1.Direction)) < 0.001 && Math.Sin(wallLine.Direction.AngleTo(VerTools.GetCurveEndPoint(wallLine, 0) - VerTools.GetCurveEndPoint(wallLine1, 0))) < 0.001)
                            {
                                wallArr.Add(pickWall);
                                curveArr.Append(curve);
                                if (end0 == null && end1 == null)
                                {
                                    if (Math.Abs(VerTools.GetCurveEndPoint(curve, 0).X - VerTools.GetCurveEndPoint(curve, 1).X) < 0.01 && VerTools.GetCurveEndPoint(curve, 0).Y < VerTools.GetCurveEndPoint(curve, 1).Y
                            || Math.Abs(VerTools.GetCurveEndPoint(curve, 0).Y - VerTools.GetCurveEndPoint(curve, 1).Y) < 0.01 && VerTools.GetCurveEndPoint(curve, 0).X < VerTools.GetCurveEndPoint(curve, 1).X
                            || VerTools.GetCurveEndPoint(curve, 0).X < VerTools.GetCurveEndPoint(curve, 1).X)
                                    {
                                        end0 = VerTools.GetCurveEndPoint(curve, 0);
                                        end1 = VerTools.GetCurveEndPoint(curve, 1);
                                    }
                                    else
                                    {
                                        end1 = VerTools.GetCurveEndPoint(curve, 0);
                                        end0 = VerTools.GetCurveEndPoint(curve, 1);
                                    }
                                }
                                else
                                {
                                    // Extends the run: the new wall's ends are ordered the same
                                    // way, then end1 takes the larger X and end0 the smaller; e.g.
                                    // a run (0,0)-(10,0) plus a wall (12,0)-(20,0) gives end1
                                    // (20,0) and keeps end0.
                                    XYZ newEnd1;
                                    XYZ newEnd0;
                                    if (Math.Abs(VerTools.GetCurveEndPoint(curve, 0).X - VerTools.GetCurveEndPoint(curve, 1).X) < 0.01 && VerTools.GetCurveEndPoint(curve, 0).Y < VerTools.GetCurveEndPoint(curve, 1).Y
                            || Math.Abs(VerTools.GetCurveEndPoint(curve, 0).Y - VerTools.GetCurveEndPoint(curve, 1).Y) < 0.01 && VerTools.GetCurveEndPoint(curve, 0).X < VerTools.GetCurveEndPoint(curve, 1).X
                            || VerTools.GetCurveEndPoint(curve, 0).X < VerTools.GetCurveEndPoint(curve, 1).X)
                                    {
                                        newEnd0 = VerTools.GetCurveEndPoint(curve, 0);
                                        newEnd1 = VerTools.GetCurveEndPoint(curve, 1);
                                    }
                                    else
                                    {
                                        newEnd1 = VerTools.GetCurveEndPoint(curve, 0);
                                        newEnd0 = VerTools.GetCurveEndPoint(curve, 1);
                                    }
                                    if (end1.X < newEnd1.X) end1 = newEnd1;
                                    if (end0.X > newEnd0.X) end0 = newEnd0;
                                }
                            }
                        }

                        else
                        {
                            // Reached when a wall's kind differs from the first wall's.
                            messages = "选中的墙包含了直线墙和弧形墙，无法生成标注.";
                            elements.Insert(pickWall);
                            return Result.Failed;
                        }

                    }

                }
            }
            // Only straight runs get references and a dimension; for arcs this block is skipped
            // and Succeeded is returned with nothing created.
            if (wallType==1)
            {
            foreach (Wall baseWall in wallArr) 
            { 
                //获取文档中与墙相交的其他墙，基于墙体生成solidfilter，用来包含墙的区域
                FilteredElementCollector wallCollector = new FilteredElementCollector(doc);
                wallCollector.OfClass(typeof(Wall));
                List<ElementId> baseWallList = new List<ElementId>();
                baseWallList.Add(baseWall.Id);
                // Leaves out the base wall itself, so only other walls are tested against its
                // solid.
                wallCollector.Excluding(baseWallList);
                // The solid comes from WallTools using the view's level and 0.1; any wall whose
                // geometry intersects it passes the filter.
                Solid wallSolid = WallTools.GetWallSolidFromStartToEnd(doc, baseWall, doc.ActiveView.GenLevel, 0.1);
                ElementIntersectsSolidFilter intersectsSolidFilter = new ElementIntersectsSolidFilter(wallSolid);
                wallCollector.WherePasses(intersectsSolidFilter);
                //获取相交的墙面
                foreach (Element pickElement in wallCollector)
                {
                    Wall interWall = pickElement as Wall;
                    // Keeps only walls whose orientation is perpendicular to the base wall's
                    // (cosine near 0), i.e. crossing walls. A reference made from the element
                    // itself has ElementReferenceType NONE, which the de-duplication below relies
                    // on.
                    if (Math.Abs(Math.Cos(interWall.Orientation.AngleTo(baseWall.Orientation))) < 0.001)
                    {
                        Reference baseReference = new Reference(interWall);
                        //获取墙的相交墙的作为标注参照
                        baseReferences.Add(baseReference);
                    }
                }

                //获取墙的方向
                LocationCurve lc0 = baseWall.Location as LocationCurve;
                Curve curve0 = lc0.Curve;
                XYZ point0 = VerTools.GetCurveEndPoint(curve0, 0);
                XYZ point1 = VerTools.GetCurveEndPoint(curve0, 1);
                // Left unnormalized, because only its angle to the face normals is used.
                XYZ direction = point1 - point0;
                //创建遍历墙内部面的option
                Autodesk.Revit.DB.Options geoOptions = uiApp.Application.Create.NewGeometryOptions();
                // Without ComputeReferences, face references would be null and could not be
                // dimensioned to.
                geoOptions.ComputeReferences = true;
                //获取墙的宽度
                double wallWidth = pickWall.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM).AsDouble();
                // Multiplies the base wall's width by the width parameter of pickWall, which after
                // the loop holds the last picked element; e.g. 0.5 × 0.5 gives 0.25.
                double checkSquare = baseWall.Width * wallWidth;

                GeometryElement wallGeo = baseWall.get_Geometry(geoOptions);
                // Only Solid objects among those returned by VerTools.GetGeometryElement are
                // searched for faces.
                foreach (GeometryObject gObj in VerTools.GetGeometryElement(wallGeo))
                {

                    if (gObj is Solid)
                    {
                        Solid gSolid = gObj as Solid;
                        //获取墙的几何体
                        FaceArray faceArr = gSolid.Faces;
                        foreach (Face tempFace in faceArr)
                        {
                            //获取墙基础面与相交墙和正面相交处的面，基于面的法线和面积来限定，并加入references的列表中
                            PlanarFace pFace = tempFace as PlanarFace;
                            // Keeps planar faces whose normal is perpendicular to pickWall's
                            // orientation and parallel, in either sense, to the base wall's
                            // direction, unless their area is within 0.01 of checkSquare. E.g.
                            // with a width of 0.5, a 10-high end face of area 5 is kept, while a
                            // face of area 0.25 is dropped.
                            if (null != pFace && Math.Abs(pFace.Normal.DotProduct(pickWall.Orientation)) < 0.01
                                && Math.Sin(pFace.Normal.AngleTo(direction)) < 0.001 && Math.Abs(pFace.Area - checkSquare) > 0.01)
                            {
                                baseReferences.Add(pFace.Reference);
                            }
                        }
                    }
                }
            }

            List<int> removeIndex = new List<int>();
            // For each pair of element references with the same ElementId, the earlier index n is
            // recorded and the inner loop breaks, so n is recorded once. E.g. [A,B,A] drops index
            // 0 and leaves [B,A]. References of any other type, such as the face references, are
            // never removed.
            for (int n = 0; n < baseReferences.Count - 1; n++)
            {
                for (int m = n + 1; m < baseReferences.Count; m++)
                {
                    if (baseReferences[n].ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_NONE
                        && baseReferences[m].ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_NONE)
                    {
                        ElementId eId1 = baseReferences[n].ElementId;
                        ElementId eId0 = baseReferences[m].ElementId;
                        if (eId1.Equals(eId0))
                        {
                            removeIndex.Add(n);
                            break;
                        }
                    }
                }

            }
            // removeIndex is ascending because n rises, so removing from the back keeps the
            // remaining indices valid.
            for (int r = removeIndex.Count - 1; r >= 0; r--) baseReferences.RemoveAt(removeIndex[r]);

            ReferenceArray refArray = uiApp.Application.Create.NewReferenceArray();
            foreach (Reference refer in baseReferences)
            {
                refArray.Append(refer);

            }
            Autodesk.Revit.DB.Line line = VerTools.CreateLineBound(uiApp.Application.Create, end0, end1);
            // Project returns the closest point on the bound run line to the click.
            IntersectionResult result1 = line.Project(pickPoint);
            XYZ pickEndPoint = result1.XYZPoint;
            // Unit vector from the run toward the click. E.g. for a run (0,0)-(10,0) and a click
            // at (4,3), pickEndPoint is (4,0), nomalOfXYZ is (0,1) and distance is 3.
            XYZ nomalOfXYZ = (pickPoint - pickEndPoint).Normalize();
            double distance = pickPoint.DistanceTo(pickEndPoint);

                
            //开启事务处理
            Transaction trans = new Transaction(doc);
            trans.Start("CreateDimForWall");
            // Shifts both run ends by distance along the normal; in the example, the dimension
            // line runs from (10,3) to (0,3).
            Autodesk.Revit.DB.Line newline = VerTools.CreateLineBound(uiApp.Application.Create, end1+distance*nomalOfXYZ, end0+distance*nomalOfXYZ);
            // Creates one dimension measuring between the references in refArray along newline;
            // this must happen inside the started transaction.
            doc.Create.NewDimension(doc.ActiveView, newline, refArray);

            trans.Commit();
            }
            return Result.Succeeded;



        }
    }
}
