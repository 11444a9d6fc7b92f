/*
 * Reroutes a straight pipe, duct, cable tray or conduit run in Revit into a raised, lowered or
 * sideways detour of five segments joined by four elbows. Execute shows the settings form and
 * checks licensing. BendPipes then loops on user picks (a start point, an end point, an optional
 * obstacle and optional parallel runs), reading the offset, angle and mode flags from that form.
 * Each type's bend method derives two inner points, copies the original element five times, trims
 * the copies to the new segments, deletes the original and places elbows, all in one transaction.
 * The helpers at the end supply plan-view geometry and ray searches for nearby fittings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

//C# Mechanical API
using Autodesk.Revit.DB.Mechanical;

//C# Revit  common using function

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using Autodesk.Revit.Attributes;

using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Selection;

using MiraDor.Data;

namespace PipeBend
{
    /// <summary>
    /// Manual mode lets each bend method, and the pipe merge in findAndDealValve, open and commit
    /// its own Transaction. Every bend is therefore a separate committed step, and cancelling a
    /// later pick leaves the bends already made in the model.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    public class PipeBend : IExternalCommand
    {
        /// <summary>
        /// Set as the failures preprocessor only by the pipe and cable tray bend transactions; the
        /// duct and conduit bends run without it. It keeps the text and severity of the last
        /// failure it looked at, deletes warnings, and turns the first failure of any other
        /// severity into a rollback of the whole transaction.
        /// </summary>
        public class FailureHandler : IFailuresPreprocessor
        {
            public bool isRollback=false;
            public string ErrorMessage { 
                get; 
                set; 
            }

            public string ErrorSeverity {
                get; 
                set; 
            }
            
            public  FailureHandler()
            {
                // Both properties start empty and each processed failure overwrites them, so after
                // a transaction they hold only the last message visited, not a history.
                ErrorMessage = "";
                ErrorSeverity = "";
            }
            /// <summary>
            /// Visits the failure messages in the order GetFailureMessages returns them. Warnings
            /// are deleted one by one and the loop goes on. The first message of any other severity
            /// is resolved and returns ProceedWithRollBack at once, so messages after it are never
            /// visited and ErrorMessage names that failure.
            /// </summary>
            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                IList<FailureMessageAccessor> fmas = failuresAccessor.GetFailureMessages();

                foreach (FailureMessageAccessor fma in fmas)
                {
                    FailureDefinitionId id = fma.GetFailureDefinitionId();

                    try
                    {
                        // If the description cannot be read, the fixed fallback text replaces it,
                        // so ErrorMessage never keeps the text of an earlier message in the list.
                        ErrorMessage = fma.GetDescriptionText();
                    }
                    catch
                    {
                        this.ErrorMessage = "Unknown Error";
                    }


                    try
                    {
                        // Any exception while reading the severity or deleting or resolving the
                        // message is swallowed by the empty catch, and the loop moves on to the
                        // next message.
                        FailureSeverity failureSeverity = fma.GetSeverity();


                        this.ErrorSeverity = failureSeverity.ToString();

                        if (failureSeverity == FailureSeverity.Warning)
                        {
                            // Both branches delete the warning, so the text comparison does not
                            // change the outcome: every warning is removed from the transaction
                            // whatever its wording.
                            if (this.ErrorMessage.Contains("高亮显示的墙重叠。Revit 查找房间边界时，其中一面墙可能会被忽略。"))
                            {
                                failuresAccessor.DeleteWarning(fma);
                            }
                            else
                            {
                                failuresAccessor.DeleteWarning(fma);
                            }
                        }
                        else
                        {

                            // For a non-warning failure the failure is resolved and the
                            // transaction is rolled back, so none of the copies, trims or elbows
                            // made inside that transaction remain.
                            failuresAccessor.ResolveFailure(fma);
                            //Rollback
                            return FailureProcessingResult.ProceedWithRollBack;
                        }
                    }
                    catch
                    {
                    }

                }


                // Reached when the list is empty or holds only warnings (or messages whose
                // handling threw); the transaction then goes on with the deleted warnings gone.
                return FailureProcessingResult.Continue;
            }
        }
        //选择过滤器.选择对象为管道对象
        public class RoomSelectionFilter : ISelectionFilter
        {
            /// <summary>
            /// Accepts an element only when its category id, cast to BuiltInCategory, is the pipe
            /// curve category, so ducts, trays, conduits and fittings are all rejected.
            /// </summary>
            public bool AllowElement(Element element)
            {
                BuiltInCategory tmpC = (BuiltInCategory)element.Category.Id.IntegerValue;
                if (tmpC == BuiltInCategory.OST_PipeCurves)
                    return true;
                else
                    return false;
            }

            public bool AllowReference(Reference refer, XYZ point)
            {
                // Returning false for every reference means that, under this filter, only whole
                // elements can be chosen, never faces, edges or points on them.
                return false;
            }
        } 


        //获取翻弯点数据
        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Execute only builds the form and gates on the licence; all picking and editing
            // happens in BendPipes.
            Autodesk.Revit.UI.UIApplication uiapp = commandData.Application;

            Document doc = uiapp.ActiveUIDocument.Document;
            Autodesk.Revit.UI.UIDocument uidoc = commandData.Application.ActiveUIDocument;

            // The form is built from the active document and shown modelessly before the licence
            // check, so it is already on screen when the check fails, and Dispose then closes it.
            mainForm WindForm = new mainForm(doc);
            WindForm.Show();

            //增加XXP用户控制
            if (PurchasedLicense.GetAdvance() || PurchasedLicense.GetXXP() || License.HasADVGracePeriod())
            {
                
            }
            else
            {
                // When none of the three licence checks returns true, the form is disposed and
                // Failed is returned, so BendPipes never runs and no pick prompt appears.
                WindForm.Dispose();
                return Autodesk.Revit.UI.Result.Failed;
            }
            // The form stays alive for the whole interactive session; BendPipes reads its values
            // on every pass and decides when to save its settings and dispose it.
            return BendPipes(commandData, WindForm);
        }

        /// <summary>
        /// 授权检测之后：按所选起终点翻弯管线，直到取消选择或关闭设定窗体
        /// </summary>
        internal Autodesk.Revit.UI.Result BendPipes(ExternalCommandData commandData, mainForm WindForm)
        {
            // The document is taken once; every element read, copy and deletion in the session
            // works on this same document.
            Autodesk.Revit.UI.UIApplication uiapp = commandData.Application;
            Document doc = uiapp.ActiveUIDocument.Document;

            // The outer loop repeats only when an exception reaches the handlers at its bottom:
            // ArgumentOutOfRangeException and other non-cancel exceptions restart it with a fresh
            // first pick. Reaching the final break, after a type branch ends or when the first
            // pick hits none of the four supported types, leaves it.
            while (true)  //使用循环，将窗体隐藏，选择完对象之后再显示
            {
                try
                {
                    // ModifyEnable(true) comes before each blocking start pick and
                    // ModifyEnable(false) after it, so the form's state brackets every start pick
                    // the same way.
                    WindForm.ModifyEnable(true);

                    //初始化
                    Autodesk.Revit.DB.XYZ bendPt0 = null;
                    // bendPt0 and bendPt3 are the start and end of the detour on the run's centre
                    // line; they are declared per outer pass and overwritten by every pick and by
                    // the parallel-run loops.
                    Autodesk.Revit.DB.XYZ bendPt3 = null;

                    // isClicked is true only for the first pass of a type loop: that pass reuses
                    // the reference picked below as its start point instead of asking again. It is
                    // then cleared, so each later bend asks for a new start point.
                    bool isClicked = true;


                    Autodesk.Revit.DB.Element elem = null;

                    // isMEP records whether the last obstacle had a point location. It is declared
                    // outside the type loops, so its value from one bend carries into the
                    // multi-select choice of later bends until another obstacle is picked.
                    bool isMEP = false;

                    // curve holds the obstacle's location curve when the obstacle is line-based;
                    // the multi-select code for line obstacles builds its edge lines from it, and
                    // it too keeps its value across bends.
                    Autodesk.Revit.DB.Curve curve = null;

                    Autodesk.Revit.DB.Reference reference = null;

                    Autodesk.Revit.UI.Selection.Selection sl = uiapp.ActiveUIDocument.Selection;

                    // PointOnElement picking returns both the element and the clicked point.
                    // Cancelling here throws the Revit OperationCanceledException, which the outer
                    // handler turns into a Succeeded exit after saving settings and disposing the
                    // form.
                    reference = sl.PickObject(Autodesk.Revit.UI.Selection.ObjectType.PointOnElement, "请选择翻弯起点");
                    elem = doc.GetElement(reference);

                    WindForm.ModifyEnable(false);


                    // The casts below pick the branch: each of the four type blocks runs only when
                    // elem has that type at that moment, and an element of another type skips them
                    // all and reaches the final break.
                    Autodesk.Revit.DB.Plumbing.Pipe p = elem as Autodesk.Revit.DB.Plumbing.Pipe;


                    //判断elements是否为PIPE类型
                    if (p != null)
                    {
                        // One bend per pass until the form reports it is closed. In this branch
                        // isClosed is read only at the top of a pass, so a pass already started
                        // still asks for all its picks.
                        while (!WindForm.isClosed)
                        {
                            /*******准备工作******/
                            bool isDependObject = true;

                            // crossPipeDistance starts as the form's offset and is replaced by the
                            // obstacle clearance when one applies. Being local, it leaves the
                            // form's crossDis unchanged for the next pass, unlike the duct, tray
                            // and conduit branches.
                            double crossPipeDistance = WindForm.crossDis;//翻弯距离
                            double OD = 0;//翻弯管道外径

                            // OD is used here only for the obstacle clearance (adding half a
                            // diameter); bendForPipe reads the diameter again for its own length
                            // check.
                            OD = p.get_Parameter(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER).AsDouble();

                            //翻弯点
                            int fpSelectEleID = 0;
                            // fpSelectEleID and spSelectEleID hold the integer ids of the pipes
                            // under the start and end points; findAndDealValve merges pipes only
                            // when these differ.
                            int spSelectEleID = 0;
                            Reference pr = null;

                            Autodesk.Revit.UI.Selection.Selection sl_pd = uiapp.ActiveUIDocument.Selection;   //sl_pd  为 翻弯起终点选择的Selection对象

                            Autodesk.Revit.DB.Plumbing.Pipe tmpP = null;
                            try
                            {
                                //翻弯点0
                                while (tmpP == null)
                                {
                                    // After the first pass the start point is picked anew. The
                                    // inner loop repeats the pick until a pipe is hit, showing a
                                    // message for any other element and keeping the previous
                                    // values of elem and fpSelectEleID until then.
                                    if (!isClicked)
                                    {
                                        while (tmpP == null)
                                        {
                                            WindForm.ModifyEnable(true);

                                            pr = sl_pd.PickObject(Autodesk.Revit.UI.Selection.ObjectType.PointOnElement, "请选择翻弯起点");

                                            WindForm.ModifyEnable(false);

                                            bendPt0 = pr.GlobalPoint;
                                            elem = doc.GetElement(pr);
                                            fpSelectEleID = elem.Id.IntegerValue;


                                            tmpP = elem as Autodesk.Revit.DB.Plumbing.Pipe;
                                            if (tmpP == null)
                                            {
                                                MessageBox.Show("选择的不是Pipe类型，请重新选择！");
                                                continue;
                                            }

                                            // The clicked point lies on the pipe's geometry, not
                                            // on its location line, so it is projected onto the
                                            // bounded centre-line segment. Bend points therefore
                                            // lie on the location curve, where the connectors of
                                            // the copied segments are matched later within 0.01.
                                            LocationCurve curve0 = tmpP.Location as LocationCurve;
                                            Line tmpLine0 = Line.CreateBound(curve0.Curve.GetEndPoint(0), curve0.Curve.GetEndPoint(1));
                                            IntersectionResult iResult = tmpLine0.Project(bendPt0);
                                            bendPt0 = iResult.XYZPoint;
                                        }
                                    }
                                    else
                                    {
                                        // First pass only: the start comes from the reference
                                        // picked before the type branch, so the user is not asked
                                        // twice for the same point.
                                        bendPt0 = reference.GlobalPoint;


                                        tmpP = elem as Autodesk.Revit.DB.Plumbing.Pipe;

                                        // OD is refreshed from the start pipe, which on this first
                                        // pass is the element picked before the branch.
                                        OD = tmpP.get_Parameter(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER).AsDouble();

                                        fpSelectEleID = elem.Id.IntegerValue;


                                        LocationCurve curve0 = tmpP.Location as LocationCurve;
                                        Line tmpLine0 = Line.CreateBound(curve0.Curve.GetEndPoint(0), curve0.Curve.GetEndPoint(1));
                                        IntersectionResult iResult = tmpLine0.Project(bendPt0);
                                        bendPt0 = iResult.XYZPoint;

                                        // Cleared here so that every later pass takes the
                                        // prompting branch above.
                                        isClicked = false;
                                    }
                                    
                                }
                               

                                //翻弯点3
                                tmpP = null;

                                // Read again after the start pick, because the user may change the
                                // offset on the form while the start prompt is open.
                                crossPipeDistance = WindForm.crossDis;

                                while (tmpP == null)
                                {
                                    RoomSelectionFilter rosf = new RoomSelectionFilter();

                                    // Any element may be clicked; a non-pipe end pick is rejected
                                    // below and the prompt repeats.
                                    pr = sl_pd.PickObject(Autodesk.Revit.UI.Selection.ObjectType.PointOnElement, "请选择翻弯终点");

                                    // The angle and offset drive the bend geometry (the vertical
                                    // form divides by the tangent of the angle), so the click is
                                    // discarded and the prompt repeats until both form values are
                                    // non-zero. The check reads the form after the click, so
                                    // changing the form during the prompt counts.
                                    if (WindForm.crossAngle == 0 || WindForm.crossDis == 0)
                                    {
                                        MessageBox.Show("倾斜角度及偏移距离均不能为0！\n请修改后再重新选择翻弯终点。");
                                        continue;
                                    }

                                    bendPt3 = pr.GlobalPoint;
                                    elem = doc.GetElement(pr);
                                    // spSelectEleID identifies the pipe under the end point; when
                                    // it equals fpSelectEleID, both points lie on one pipe and no
                                    // merge happens.
                                    spSelectEleID = elem.Id.IntegerValue;
                                    tmpP = elem as Autodesk.Revit.DB.Plumbing.Pipe;


                                    if (tmpP == null)
                                    {
                                        MessageBox.Show("选择的不是Pipe类型，请重新选择！");
                                        continue;
                                    }

                                    // The end point is projected onto its pipe's centre-line
                                    // segment in the same way as the start point.
                                    LocationCurve curve3 = tmpP.Location as LocationCurve;
                                    Line tmpLine3 = Line.CreateBound(curve3.Curve.GetEndPoint(0), curve3.Curve.GetEndPoint(1));
                                    IntersectionResult iResult1 = tmpLine3.Project(bendPt3);
                                    bendPt3 = iResult1.XYZPoint;
                                }
                            }
                            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                            {
                                // Cancelling either pick in this branch saves the form settings,
                                // disposes the form and ends the command with Succeeded; bends
                                // already committed stay in the model.
                                WindForm.SaveSettings();
                                WindForm.Dispose();
                                return Autodesk.Revit.UI.Result.Succeeded;
                            }
                            catch (Exception)
                            {
                                // Any other exception during the picks ends the whole command with
                                // Failed instead of restarting the loop.
                                return Autodesk.Revit.UI.Result.Failed;
                            }


                            //提取翻弯处的阀门等管件及转化节点
                            List<XYZ> pipeAccessoryPt = new List<XYZ>();//接头管件及管附件 位置
                            List<FamilySymbol> pipeAccessorySymbol = new List<FamilySymbol>();
                            List<Element> pipeAccessoryElems = new List<Element>();     //翻弯线路上的附件
                            // Runs before the obstacle and bend steps because it may replace elem,
                            // through ref, with one merged pipe spanning both picked pipes, and it
                            // fills the accessory lists that bendForPipe later moves onto the new
                            // segments. When both points lie on one pipe it leaves elem and the
                            // lists as they are.
                            findAndDealValve(doc, bendPt0, bendPt3, fpSelectEleID, spSelectEleID,ref elem, ref pipeAccessoryPt, ref pipeAccessorySymbol,ref pipeAccessoryElems);

                            //启不启用翻越对象功能，如果启用了，对翻转的过程需要做判断
                            if (WindForm.isDependObject)
                            {
                                Element elem1 = null;

                                // The obstacle is picked as a whole element with the shared
                                // selection object; its bounding box in the active view supplies
                                // the heights and corners for the clearance below.
                                Reference reference1 = sl.PickObject(ObjectType.Element, "请选择要翻越的对象");
                                elem1 = doc.GetElement(reference1);

                                BoundingBoxXYZ bbox = elem1.get_BoundingBox(doc.ActiveView);

                                Autodesk.Revit.DB.Location loc = elem1.Location;

                                if (loc != null)
                                {
                                    //基于点的翻越管线
                                    LocationPoint lp = loc as LocationPoint;


                                    if (lp != null)
                                    {
                                        // A point-located obstacle sets isMEP, which later makes
                                        // multi-select use edge lines perpendicular to the run
                                        // instead of lines along an obstacle curve.
                                        isMEP = true;

                                        if (WindForm.isCrossDirectV)
                                        {
                                            if (WindForm.crossAngle < 0)
                                            {
                                               
                                                // Downward bend: with the start at Z 10, the box
                                                // bottom at Z 8 and offset 1, the difference 2 is
                                                // above 0, so the drop becomes 1 + 2 = 3 and the run
                                                // ends at Z 7, one offset below the box. A
                                                // difference between minus the offset and 0 clears
                                                // isDependObject, so no single bend is made.
                                                if (bendPt0.Z - bbox.Min.Z < -WindForm.crossDis || bendPt0.Z - bbox.Min.Z > 0)
                                                {
                                                    crossPipeDistance = WindForm.crossDis + bendPt0.Z - bbox.Min.Z;
                                                }
                                                else
                                                {
                                                    isDependObject = false;
                                                }
                                            }
                                            else
                                            {
                                                // Upward bend: with the start at Z 10, the box top
                                                // at Z 11 and offset 1, the difference −1 is below
                                                // the offset, so the rise becomes 1 + 11 − 10 = 2
                                                // and the run ends at Z 12, one offset above the
                                                // box. When the start is already at least one offset
                                                // above the top, isDependObject is cleared.
                                                if (bendPt0.Z - bbox.Max.Z < WindForm.crossDis || bendPt0.Z - bbox.Max.Z < 0)
                                                {
                                                    crossPipeDistance = WindForm.crossDis + bbox.Max.Z - bendPt0.Z;
                                                }
                                                else
                                                {
                                                    isDependObject = false;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            //包围盒角点在翻弯线上的投影
                                            Line baseLine = Line.CreateBound(bendPt0, bendPt3);
                                            // The two box corners are projected onto the bounded
                                            // start-to-end segment, so a corner beyond either end
                                            // projects onto that end.
                                            XYZ projMin = baseLine.Project(bbox.Min).XYZPoint;
                                            XYZ projMax = baseLine.Project(bbox.Max).XYZPoint;

                                            //翻越对象两侧的边界点
                                            List<XYZ> sidePoints = new List<XYZ>();
                                            // Each corner is moved in plan by the offset toward
                                            // its projection and away from it, giving four
                                            // candidates on both sides of the box; GetEndPoint
                                            // keeps each corner's height.
                                            sidePoints.Add(GetEndPoint(bbox.Min, projMin, WindForm.crossDis));
                                            sidePoints.Add(GetEndPoint(bbox.Min, projMin, -WindForm.crossDis));
                                            sidePoints.Add(GetEndPoint(bbox.Max, projMax, WindForm.crossDis));
                                            sidePoints.Add(GetEndPoint(bbox.Max, projMax, -WindForm.crossDis));

                                            //判断偏移距离
                                            List<XYZ> leftPoints = new List<XYZ>();
                                            List<XYZ> rightPoints = new List<XYZ>();
                                            // Each candidate is sorted into the left or right list
                                            // of the start-to-end direction; a point that
                                            // PointOnLineWhichSide2D reports as on the line goes
                                            // into neither list.
                                            for (int i3 = 0; i3 < sidePoints.Count; i3++)
                                            {
                                                if (PointOnLineWhichSide2D(sidePoints[i3], bendPt0, bendPt3) == "L")
                                                {
                                                    leftPoints.Add(sidePoints[i3]);
                                                }
                                                else if (PointOnLineWhichSide2D(sidePoints[i3], bendPt0, bendPt3) == "R")
                                                {
                                                    rightPoints.Add(sidePoints[i3]);
                                                }
                                            }

                                            // In this pipe branch a positive angle uses the left
                                            // candidates and a negative one the right; if the
                                            // needed side has no candidate, isDependObject is
                                            // cleared and no single bend is made.
                                            if (WindForm.crossAngle > 0 && leftPoints.Count > 0)
                                            {
                                                baseLine = Line.CreateBound(bendPt0, bendPt3);
                                                // The comparison returns −1 when x is farther from
                                                // the bend line in plan than y and 0 otherwise; the
                                                // first element after the sort supplies the offset.
                                                leftPoints.Sort(delegate (XYZ x, XYZ y)
                                                {

                                                    if (pointDisToPoint(x, baseLine.Project(x).XYZPoint) > pointDisToPoint(y, baseLine.Project(y).XYZPoint)) return -1;
                                                    return 0;
                                                });

                                                //偏移距离
                                                crossPipeDistance = pointDisToPoint(leftPoints[0], baseLine.Project(leftPoints[0]).XYZPoint) + OD / 2;
                                            }
                                            else if (WindForm.crossAngle < 0 && rightPoints.Count > 0)
                                            {
                                                baseLine = Line.CreateBound(bendPt0, bendPt3);


                                                rightPoints.Sort(delegate (XYZ x, XYZ y)
                                                {

                                                    if (pointDisToPoint(x, baseLine.Project(x).XYZPoint) > pointDisToPoint(y, baseLine.Project(y).XYZPoint)) return -1;
                                                    return 0;
                                                });
                                                //偏移距离
                                                crossPipeDistance = pointDisToPoint(rightPoints[0], baseLine.Project(rightPoints[0]).XYZPoint) + OD / 2;
                                            }
                                            else
                                            {
                                                isDependObject = false;
                                            }
                                        }
                                    

                                    }
                                    else
                                    {


                                        // Line-based obstacles, such as drawn model lines, are
                                        // handled only in vertical mode; in plan mode they clear
                                        // isDependObject. Unlike point obstacles in vertical mode,
                                        // these heights add half the outer diameter.
                                        LocationCurve lc = loc as LocationCurve;


                                        if (lc != null)
                                        {
                                            isMEP = false;

                                            curve = lc.Curve;
                                            if (WindForm.isCrossDirectV)
                                            {
                                                if (WindForm.crossAngle < 0)
                                                {
                                                    if (bendPt0.Z - bbox.Min.Z < -WindForm.crossDis || bendPt0.Z - bbox.Min.Z > 0)
                                                    {
                                                        //翻弯管道偏移值
                                                        crossPipeDistance = WindForm.crossDis + bendPt0.Z - bbox.Min.Z+OD/2;
                                                    }
                                                    else
                                                    {
                                                        isDependObject = false;
                                                    }
                                                }
                                                else
                                                {
                                                    if (bendPt0.Z - bbox.Max.Z < WindForm.crossDis || bendPt0.Z - bbox.Max.Z < 0)
                                                    {
                                                        //翻弯管道偏移值
                                                        crossPipeDistance = WindForm.crossDis + bbox.Max.Z - bendPt0.Z+OD/2;
                                                    }
                                                    else
                                                    {
                                                        isDependObject = false;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                isDependObject = false;
                                            }
                                        }

                                    }


                                }
                                else//loc == null
                                {
                                    // An obstacle without any location is ignored, and no single
                                    // bend follows on this pass.
                                    isDependObject = false;
                                }
                            }
                        

                            //多选功能，多选管道进行并行翻弯
                            if (WindForm.isMultipleSelection)         
                            {
                                // In multi-select mode the picked pipe is bent right here and
                                // isDependObject is cleared, so the single bend at the bottom does
                                // not bend it a second time.
                                isDependObject = false;


                                // The plan angle is read before bendForPipe runs, because a
                                // successful bend deletes this element and it could no longer be
                                // read.
                                LocationCurve tempLoc = (elem as Autodesk.Revit.DB.Plumbing.Pipe).Location as LocationCurve;
                                double angleLineDeveloped = angle2D(tempLoc.Curve.GetEndPoint(0), tempLoc.Curve.GetEndPoint(1));

                                //第一条管线
                                bendForPipe(doc, bendPt0, bendPt3, elem, crossPipeDistance, WindForm.crossAngle, WindForm.isCrossDirectV,pipeAccessoryPt,pipeAccessorySymbol,pipeAccessoryElems);


                                //选择第二条管线
                                IList<Autodesk.Revit.DB.Reference> references = null;

                                // The parallel runs are picked as whole elements; cancelling this
                                // pick reaches the outer handler, which saves settings and ends
                                // the command.
                                references = sl.PickObjects(ObjectType.Element, "请选择平行管线");

                                isDependObject = false;
                                double deltaX = 0, deltaY = 0;

                                // Without an obstacle, or after a point obstacle, the edge lines
                                // run perpendicular to the first pipe with a reach of 100.
                                // Example: a pipe at 30° gives a direction of −60°, so deltaX =
                                // 100·cos(−60°) = 50 and deltaY ≈ −86.6.
                                if (!WindForm.isDependObject || isMEP)
                                {
                                    deltaX = 100 * Math.Cos((angleLineDeveloped - 90) * Math.PI / 180);
                                    deltaY = 100 * Math.Sin((angleLineDeveloped - 90) * Math.PI / 180);
                                }
                                else
                                {
                                    // For a line obstacle the edge lines follow the obstacle
                                    // curve's plan direction instead, with its full length as
                                    // their reach.
                                    int flag1 = 0;
                                    LineCrossLine2D(curve, Line.CreateBound(bendPt0, bendPt3), ref flag1);
                                    deltaX = curve.Length * Math.Cos(angle2D(curve.GetEndPoint(0), curve.GetEndPoint(1)) * Math.PI / 180);
                                    deltaY = curve.Length * Math.Sin(angle2D(curve.GetEndPoint(0), curve.GetEndPoint(1)) * Math.PI / 180);
                                }



                                //第二条管线翻弯起终点边线
                                Line edgeLine0 = Line.CreateBound(bendPt0, new XYZ(bendPt0.X + deltaX, bendPt0.Y + deltaY, 0));
                                // Each edge line starts at a bend point and ends at height 0; only
                                // plan positions matter, since LineCrossLine2D ignores Z apart
                                // from the height it copies.
                                Line edgeLine3 = Line.CreateBound(bendPt3, new XYZ(bendPt3.X + deltaX, bendPt3.Y + deltaY, 0));


                                foreach (Reference tmpReference in references)
                                {
                                    // Non-pipe elements among the picks are skipped without a
                                    // message.
                                    elem = doc.GetElement(tmpReference);
                                    //制作每个选中的管道翻弯点坐标
                                    if (!(elem is Autodesk.Revit.DB.Plumbing.Pipe))
                                        continue;
                                    LocationCurve lc = (elem as Autodesk.Revit.DB.Plumbing.Pipe).Location as LocationCurve;

                                    int flag2 = 0;
                                    int flag3 = 0;

                                    // The pipe's curve is passed first, so the returned point lies
                                    // on the pipe's own line and the flag tells whether it falls
                                    // inside the pipe (1 or 2) whatever the edge line's reach.
                                    bendPt0 = LineCrossLine2D(lc.Curve, edgeLine0, ref flag2);
                                    // The crossing point takes its height by linear interpolation
                                    // along the pipe: for a pipe rising from Z 0 to Z 2 over a
                                    // length of 10, a point whose projection is 5 from the first
                                    // end gets Z 1.
                                    bendPt0 = new XYZ(bendPt0.X, bendPt0.Y, lc.Curve.GetEndPoint(0).Z + lc.Curve.Project(bendPt0).XYZPoint.DistanceTo(lc.Curve.GetEndPoint(0)) * (lc.Curve.GetEndPoint(1).Z - lc.Curve.GetEndPoint(0).Z) / lc.Curve.Length);
                                    bendPt3 = LineCrossLine2D(lc.Curve, edgeLine3, ref flag3);
                                    bendPt3 = new XYZ(bendPt3.X, bendPt3.Y, lc.Curve.GetEndPoint(0).Z + lc.Curve.Project(bendPt3).XYZPoint.DistanceTo(lc.Curve.GetEndPoint(0)) * (lc.Curve.GetEndPoint(1).Z - lc.Curve.GetEndPoint(0).Z) / lc.Curve.Length);



                                    //1、判断起点与线段的相交性质
                                    //2、如果起终点均与边线相交，则直接进行翻弯
                                    //3、起点与边线相交，终点与边线不相交。则需要获取终点对应原线段的坐标并进行分割
                                    //4、起点与边线不相交，终点与边线 相交。则需要获取起点点对应原线段的坐标并进行分割
                                    if (flag2 == 1 || flag2 == 2)
                                    {
                                        if (flag3 == 1 || flag3 == 2)
                                        {
                                            // Both points lie on this pipe, so it is bent
                                            // directly; the accessory lists are cleared first, so
                                            // accessories on this parallel pipe are neither moved
                                            // nor removed by this bend.
                                            pipeAccessoryPt.Clear();
                                            pipeAccessorySymbol.Clear();
                                            pipeAccessoryElems.Clear();
                                            bendForPipe(doc, bendPt0, bendPt3, elem, crossPipeDistance, WindForm.crossAngle, WindForm.isCrossDirectV,pipeAccessoryPt,pipeAccessorySymbol,pipeAccessoryElems);
                                            continue;

                                        }
                                    }
                                    // Only one point lies on this pipe: every pipe curve in the
                                    // document is scanned for the pipe holding the other point. A
                                    // pipe matches when the 3D distances from the point to its
                                    // ends add up to its length within 0.1, and the last match
                                    // overwrites earlier ones.
                                    if (flag2 == 1 || flag2 == 2 || flag3 == 1 || flag3 == 2)
                                    {
                                        if (flag2 == 1)
                                        {
                                            //起点所在管线即为当前管线，查找终点所在管线
                                            fpSelectEleID = elem.Id.IntegerValue;

                                            FilteredElementCollector tmpCollector = new FilteredElementCollector(doc);
                                            foreach (Element tmpElem in tmpCollector.OfCategory(BuiltInCategory.OST_PipeCurves).ToElements())
                                            {
                                                Autodesk.Revit.DB.Plumbing.Pipe tmpPipe = tmpElem as Autodesk.Revit.DB.Plumbing.Pipe;
                                                if (tmpPipe != null)
                                                {
                                                    LocationCurve tmpLocCurve = tmpPipe.Location as LocationCurve;

                                                    // Example: a point (5, 0.02, 0) on a pipe from
                                                    // (0,0,0) to (10,0,0) gives 5.00004 + 5.00004 − 10 ≈
                                                    // 0.0001, well within 0.1.
                                                    if (Math.Abs(tmpLocCurve.Curve.GetEndPoint(0).DistanceTo(bendPt3) + tmpLocCurve.Curve.GetEndPoint(1).DistanceTo(bendPt3) - tmpLocCurve.Curve.Length) < 0.1)
                                                    {
                                                        spSelectEleID = tmpElem.Id.IntegerValue;
                                                    }
                                                }
                                            }
                                        }
                                        else if (flag3 == 1)
                                        {
                                            //终点所在管线即为当前管线，查找起点所在管线
                                            spSelectEleID = elem.Id.IntegerValue;
                                            FilteredElementCollector tmpCollector = new FilteredElementCollector(doc);
                                            foreach (Element tmpElem in tmpCollector.OfCategory(BuiltInCategory.OST_PipeCurves).ToElements())
                                            {
                                                Autodesk.Revit.DB.Plumbing.Pipe tmpPipe = tmpElem as Autodesk.Revit.DB.Plumbing.Pipe;
                                                if (tmpPipe != null)
                                                {
                                                    LocationCurve tmpLocCurve = tmpPipe.Location as LocationCurve;

                                                    if (Math.Abs(tmpLocCurve.Curve.GetEndPoint(0).DistanceTo(bendPt0) + tmpLocCurve.Curve.GetEndPoint(1).DistanceTo(bendPt0) - tmpLocCurve.Curve.Length) < 0.1)
                                                    {
                                                        fpSelectEleID = tmpElem.Id.IntegerValue;
                                                    }
                                                }
                                            }
                                        }

                                        // With both ids set, findAndDealValve merges the pipes
                                        // between the two points into one, returned through elem,
                                        // and refills the accessory lists for this pair before it
                                        // is bent.
                                        pipeAccessoryPt.Clear();
                                        pipeAccessorySymbol.Clear();
                                        pipeAccessoryElems.Clear();
                                        findAndDealValve(doc, bendPt0, bendPt3, fpSelectEleID, spSelectEleID,ref elem, ref pipeAccessoryPt, ref pipeAccessorySymbol,ref pipeAccessoryElems);
                                        bendForPipe(doc, bendPt0, bendPt3, elem, crossPipeDistance, WindForm.crossAngle, WindForm.isCrossDirectV,pipeAccessoryPt,pipeAccessorySymbol,pipeAccessoryElems);
                                        continue;

                                    }
                                }
                            }

                            //翻弯单个管道
                            //只启用了翻越对象功能，不启用多选
                            if (isDependObject)
                            {
                                // Single bend when neither multi-select nor the obstacle check
                                // cleared isDependObject.
                                bendForPipe(doc, bendPt0, bendPt3, elem, crossPipeDistance, WindForm.crossAngle, WindForm.isCrossDirectV, pipeAccessoryPt, pipeAccessorySymbol, pipeAccessoryElems);
                            }

                            // Re-enabled after a finished pass, before the loop reads isClosed
                            // again.
                            WindForm.ModifyEnable(true);
                        }
                    }

                    // If elements is Duct MEP
                    Autodesk.Revit.DB.Mechanical.Duct d = elem as Autodesk.Revit.DB.Mechanical.Duct;


                    //判断elements是否为Duct类型
                    if (d != null)
                    {
                        // Duct loop: same pick order as the pipe branch, but without the merge
                        // step, and obstacle clearances are written into the form's crossDis
                        // instead of a local.
                        while (!WindForm.isClosed)
                        {
                            /*******准备工作******/
                            bool isDependObject = true;

                            Reference pr = null;

                            Autodesk.Revit.UI.Selection.Selection sl_pd = uiapp.ActiveUIDocument.Selection;   //sl_pd  为 翻弯起终点选择的Selection对象

                            Autodesk.Revit.DB.Mechanical.Duct tmpP = null;
                            try
                            {
                                //翻弯点0
                                while (tmpP == null)
                                {
                                    // The first pass reuses the pick made before the type branch;
                                    // later passes prompt until a duct is hit.
                                    if (!isClicked)
                                    {
                                        while (tmpP == null)
                                        {
                                            RoomSelectionFilter rosf = new RoomSelectionFilter();


                                            WindForm.ModifyEnable(true);

                                            pr = sl_pd.PickObject(Autodesk.Revit.UI.Selection.ObjectType.PointOnElement, "请选择翻弯起点");

                                            WindForm.ModifyEnable(false);

                                            bendPt0 = pr.GlobalPoint;
                                            elem = doc.GetElement(pr);
                                            tmpP = elem as Autodesk.Revit.DB.Mechanical.Duct;

                                            if (tmpP == null)
                                            {
                                                MessageBox.Show("选择的不是Pipe类型，请重新选择！");
                                                continue;
                                            }
                                            // The clicked point is projected onto the duct's
                                            // centre-line segment, so later connector matching at
                                            // bend points works.
                                            LocationCurve curve0 = tmpP.Location as LocationCurve;
                                            Line tmpLine0 = Line.CreateBound(curve0.Curve.GetEndPoint(0), curve0.Curve.GetEndPoint(1));
                                            IntersectionResult iResult = tmpLine0.Project(bendPt0);
                                            bendPt0 = iResult.XYZPoint;
                                        }
                                    }
                                    else
                                    {
                                        bendPt0 = reference.GlobalPoint;
                                        tmpP = elem as Autodesk.Revit.DB.Mechanical.Duct;

                                        LocationCurve curve0 = tmpP.Location as LocationCurve;
                                        Line tmpLine0 = Line.CreateBound(curve0.Curve.GetEndPoint(0), curve0.Curve.GetEndPoint(1));
                                        IntersectionResult iResult = tmpLine0.Project(bendPt0);
                                        bendPt0 = iResult.XYZPoint;

                                        // Cleared so that every later pass prompts for its own
                                        // start point.
                                        isClicked=false;

                                    }
                                        
                                }
                                    

                                //翻弯点3
                                tmpP = null;

                                while (tmpP == null)
                                {
                                    RoomSelectionFilter rosf = new RoomSelectionFilter();

                                    pr = sl_pd.PickObject(Autodesk.Revit.UI.Selection.ObjectType.PointOnElement, "请选择翻弯终点");

                                    // Zero angle or offset on the form discards the click and
                                    // repeats the prompt, as in the pipe branch.
                                    if (WindForm.crossAngle == 0 || WindForm.crossDis == 0)
                                    {
                                        MessageBox.Show("倾斜角度及偏移距离均不能为0！\n请修改后再重新选择翻弯终点。");
                                        continue;
                                    }
                                    // Unlike the pipe branch, closing the form is also noticed
                                    // after the end pick, and the command then ends at once with
                                    // Succeeded.
                                    if (WindForm.isClosed)
                                    {
                                        return Autodesk.Revit.UI.Result.Succeeded;
                                    }

                                    bendPt3 = pr.GlobalPoint;
                                    elem = doc.GetElement(pr);
                                    tmpP = elem as Autodesk.Revit.DB.Mechanical.Duct;

                                    if (tmpP == null)
                                    {
                                        MessageBox.Show("选择的不是Pipe类型，请重新选择！");
                                        continue;
                                    }
                                    LocationCurve curve3 = tmpP.Location as LocationCurve;
                                    Line tmpLine3 = Line.CreateBound(curve3.Curve.GetEndPoint(0), curve3.Curve.GetEndPoint(1));
                                    IntersectionResult iResult1 = tmpLine3.Project(bendPt3);
                                    // The end point is moved onto the duct's centre-line segment
                                    // like the start point.
                                    bendPt3 = iResult1.XYZPoint;
                                }
                            }
                            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                            {
                                // A Revit pick cancel in this branch returns Succeeded directly,
                                // without the SaveSettings and Dispose calls made in the pipe
                                // branch.
                                return Autodesk.Revit.UI.Result.Succeeded;
                            }
                            catch (Exception ex)
                            {
                                // System.OperationCanceledException is a different type from the
                                // Revit cancel caught above; only it saves settings and disposes
                                // the form, and both cases return Failed.
                                if (ex is System.OperationCanceledException)
                                {
                                    WindForm.SaveSettings();
                                    WindForm.Dispose();
                                    return Autodesk.Revit.UI.Result.Failed;
                                }
                                return Autodesk.Revit.UI.Result.Failed;
                            }


                            #region 启不启用翻越对象功能，如果启用了，对翻转的过程需要做判断
                            if (WindForm.isDependObject)
                            {
                                Element elem1 = null;

                                // The obstacle pick here is outside the pick try block, so
                                // cancelling it reaches the outer handler.
                                Reference reference1 = sl_pd.PickObject(ObjectType.Element, "请选择要翻越的对象");

                                // Closing the form while the obstacle prompt is open ends the
                                // command with Succeeded.
                                if (WindForm.isClosed)
                                {
                                    return Autodesk.Revit.UI.Result.Succeeded;
                                }
                                elem1 = doc.GetElement(reference1);

                                BoundingBoxXYZ bbox = elem1.get_BoundingBox(doc.ActiveView);

                                Autodesk.Revit.DB.Location loc = elem1.Location;

                                if (loc != null)
                                {
                                    //基于点的翻越管线
                                    LocationPoint lp = loc as LocationPoint;


                                    if (lp != null)
                                    {
                                        isMEP = true;

                                        if (WindForm.isCrossDirectV)
                                        {
                                            if (WindForm.crossAngle < 0)
                                            {
                                               
                                                if (bendPt0.Z - bbox.Min.Z < -WindForm.crossDis || bendPt0.Z - bbox.Min.Z > 0)
                                                {
                                                    // In this branch the clearance overwrites the form's
                                                    // crossDis, so it stays on the form for later bends
                                                    // and is the value passed to bendForDuct; no
                                                    // diameter term is added. Example: start Z 10, box
                                                    // bottom Z 8, offset 1 set crossDis to 3.
                                                    WindForm.crossDis = WindForm.crossDis + bendPt0.Z - bbox.Min.Z;
                                                }
                                                else
                                                {
                                                    isDependObject = false;
                                                }
                                            }
                                            else
                                            {
                                                if (bendPt0.Z - bbox.Max.Z < WindForm.crossDis || bendPt0.Z - bbox.Max.Z < 0)
                                                {
                                                    // Example: start Z 10, box top Z 11, offset 1 set
                                                    // crossDis to 2, also kept on the form afterwards.
                                                    WindForm.crossDis = WindForm.crossDis + bbox.Max.Z - bendPt0.Z;
                                                }
                                                else
                                                {
                                                    isDependObject = false;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            //包围盒角点在翻弯线上的投影
                                            Line baseLine = Line.CreateBound(bendPt0, bendPt3);
                                            XYZ tmpP1 = baseLine.Project(bbox.Min).XYZPoint;

                                            XYZ tmpP2 = baseLine.Project(bbox.Max).XYZPoint;

                                            //翻越对象两侧的边界点
                                            List<XYZ> sidePoints = new List<XYZ>();

                                            // Each side line runs from a box corner, lifted to its
                                            // projection's height, to that projection. Evaluate
                                            // with normalized false is called at plus and minus
                                            // crossDis divided by the line's length, and both
                                            // results become candidates.
                                            baseLine = Line.CreateBound(new XYZ(bbox.Min.X, bbox.Min.Y, tmpP1.Z), tmpP1);
                                            sidePoints.Add(baseLine.Evaluate(WindForm.crossDis / baseLine.Length, false));
                                            sidePoints.Add(baseLine.Evaluate(-WindForm.crossDis / baseLine.Length, false));

                                            baseLine = Line.CreateBound(new XYZ(bbox.Max.X, bbox.Max.Y, tmpP2.Z), tmpP2);
                                            sidePoints.Add(baseLine.Evaluate(WindForm.crossDis / baseLine.Length, false));
                                            sidePoints.Add(baseLine.Evaluate(-WindForm.crossDis / baseLine.Length, false));

                                            //判断偏移距离
                                            List<XYZ> leftPoints = new List<XYZ>();
                                            List<XYZ> rightPoints = new List<XYZ>();
                                            for (int i3 = 0; i3 < sidePoints.Count; i3++)
                                            {
                                                if (PointOnLineWhichSide2D(sidePoints[i3], bendPt0, bendPt3) == "L")
                                                {
                                                    leftPoints.Add(sidePoints[i3]);
                                                }
                                                else if (PointOnLineWhichSide2D(sidePoints[i3], bendPt0, bendPt3) == "R")
                                                {
                                                    rightPoints.Add(sidePoints[i3]);
                                                }
                                            }

                                            // Here a negative angle selects the left candidates
                                            // and a positive one the right, the reverse of the
                                            // pipe branch; the chosen distance uses 3D DistanceTo
                                            // and replaces the form's crossDis.
                                            if (WindForm.crossAngle < 0 && leftPoints.Count > 0)
                                            {
                                                baseLine = Line.CreateBound(bendPt0, bendPt3);

                                                // The comparison returns −1 when x is farther from
                                                // the bend line than y and 0 otherwise; the first
                                                // element afterwards gives the new offset.
                                                leftPoints.Sort(delegate (XYZ x, XYZ y)
                                                {

                                                    if (x.DistanceTo(baseLine.Project(x).XYZPoint) > y.DistanceTo(baseLine.Project(y).XYZPoint)) return -1;
                                                    return 0;
                                                });
                                                //偏移距离
                                                WindForm.crossDis = leftPoints[0].DistanceTo(baseLine.Project(leftPoints[0]).XYZPoint);
                                            }
                                            else if (WindForm.crossAngle > 0 && rightPoints.Count > 0)
                                            {
                                                baseLine = Line.CreateBound(bendPt0, bendPt3);

                                                rightPoints.Sort(delegate (XYZ x, XYZ y)
                                                {

                                                    if (x.DistanceTo(baseLine.Project(x).XYZPoint) > y.DistanceTo(baseLine.Project(y).XYZPoint)) return -1;
                                                    return 0;
                                                });
                                                //偏移距离
                                                WindForm.crossDis = rightPoints[0].DistanceTo(baseLine.Project(rightPoints[0]).XYZPoint);
                                            }
                                            else
                                            {
                                                isDependObject = false;
                                            }
                                        }
                                    

                                    }
                                    else  //如果翻越对象是绘制的模型线，或是附加了线的族文件
                                    {


                                        LocationCurve lc = loc as LocationCurve;
                                        if (lc != null)
                                        {
                                            isMEP = false;

                                            // The obstacle curve is kept for the multi-select edge
                                            // lines; in plan mode a line obstacle clears
                                            // isDependObject.
                                            curve = lc.Curve;
                                            if (WindForm.isCrossDirectV)
                                            {
                                                if (WindForm.crossAngle < 0)
                                                {
                                                    if (bendPt0.Z - bbox.Min.Z < -WindForm.crossDis || bendPt0.Z - bbox.Min.Z > 0)
                                                    {
                                                        // Vertical clearance for a line obstacle, written to
                                                        // the form without a diameter term, using the same
                                                        // tests as the point case.
                                                        WindForm.crossDis = WindForm.crossDis + bendPt0.Z - bbox.Min.Z;
                                                    }
                                                    else
                                                    {
                                                        isDependObject = false;
                                                    }
                                                }
                                                else
                                                {
                                                    if (bendPt0.Z - bbox.Max.Z < WindForm.crossDis || bendPt0.Z - bbox.Max.Z < 0)
                                                    {
                                                        WindForm.crossDis = WindForm.crossDis + bbox.Max.Z - bendPt0.Z;
                                                    }
                                                    else
                                                    {
                                                        isDependObject = false;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                isDependObject = false;
                                            }
                                        }

                                    }


                                }
                                else//loc == null
                                {
                                    isDependObject = false;
                                }

                            }

                            #endregion

                            #region 翻越对象范围检查结束
                            //多选功能，多选管道进行并行翻弯
                            if (WindForm.isMultipleSelection)
                            {
                                
                                // Multi-select bends the picked duct here, and clearing
                                // isDependObject stops the single bend below from repeating it.
                                isDependObject = false;

                                // If the first duct cannot be bent, the pass restarts at once and
                                // no parallel ducts are requested.
                                if (!bendForDuct(doc, bendPt0, bendPt3, elem, WindForm.crossDis, WindForm.crossAngle, WindForm.isCrossDirectV))
                                    continue;


                                //选择第二条管线
                                IList<Autodesk.Revit.DB.Reference> references = null;

                                references = sl_pd.PickObjects(ObjectType.Element, "请选择平行管线");


                                // Closing the form while the parallel prompt is open ends the
                                // command with Succeeded.
                                if (WindForm.isClosed)
                                {
                                    return Autodesk.Revit.UI.Result.Succeeded;
                                }

                                // Without an obstacle, or after a point obstacle, each parallel
                                // duct takes the feet of perpendiculars from the bend points.
                                // bendPt0 and bendPt3 are overwritten in the loop, so each duct
                                // projects the points found for the duct before it.
                                if (!WindForm.isDependObject || isMEP)
                                {
                                    foreach (Reference tmpReference in references)
                                    {
                                        elem = doc.GetElement(tmpReference);
                                        d = elem as Autodesk.Revit.DB.Mechanical.Duct;

                                        // Every picked element is cast to Duct and its location
                                        // read directly; the loop expects all parallel picks to be
                                        // ducts.
                                        LocationCurve tempLoc = d.Location as LocationCurve;

                                        //使用投影得到并行管线的翻弯点
                                        bendPt0 = tempLoc.Curve.Project(bendPt0).XYZPoint;
                                        bendPt3 = tempLoc.Curve.Project(bendPt3).XYZPoint;

                                        bendForDuct(doc, bendPt0, bendPt3, elem, WindForm.crossDis, WindForm.crossAngle, WindForm.isCrossDirectV);

                                    }
                                }
                                else
                                {
                                    isDependObject = false;

                                    int flag1 = 0;

                                    LineCrossLine2D(curve, Line.CreateBound(bendPt0, bendPt3), ref flag1);

                                    //计算起终点直线投影得到第二条管线起终至线段
                                    double deltaX = curve.Length * Math.Cos(angle2D(curve.GetEndPoint(0), curve.GetEndPoint(1)) * Math.PI / 180);
                                    double deltaY = curve.Length * Math.Sin(angle2D(curve.GetEndPoint(0), curve.GetEndPoint(1)) * Math.PI / 180);

                                    //第二条管线翻弯起终点边线
                                    Line edgeLine0 = Line.CreateBound(bendPt0, new XYZ(bendPt0.X + deltaX, bendPt0.Y + deltaY, 0));
                                    Line edgeLine3 = Line.CreateBound(bendPt3, new XYZ(bendPt3.X + deltaX, bendPt3.Y + deltaY, 0));


                                    foreach (Reference tmpReference in references)
                                    {
                                        elem = doc.GetElement(tmpReference);
                                        d = elem as Autodesk.Revit.DB.Mechanical.Duct;
                                        //制作每个选中的管道翻弯点坐标
                                        LocationCurve lc = d.Location as LocationCurve;

                                        // Here the edge line is passed first, so the point lies on
                                        // the edge line's infinite line and its flag is not
                                        // examined; the height is then interpolated along the duct
                                        // as in the pipe branch.
                                        bendPt0 = LineCrossLine2D(edgeLine0, lc.Curve, ref flag1);
                                        bendPt0 = new XYZ(bendPt0.X, bendPt0.Y, lc.Curve.GetEndPoint(0).Z + lc.Curve.Project(bendPt0).XYZPoint.DistanceTo(lc.Curve.GetEndPoint(0)) * (lc.Curve.GetEndPoint(1).Z - lc.Curve.GetEndPoint(0).Z) / lc.Curve.Length);
                                        bendPt3 = LineCrossLine2D(edgeLine3, lc.Curve, ref flag1);
                                        bendPt3 = new XYZ(bendPt3.X, bendPt3.Y, lc.Curve.GetEndPoint(0).Z + lc.Curve.Project(bendPt3).XYZPoint.DistanceTo(lc.Curve.GetEndPoint(0)) * (lc.Curve.GetEndPoint(1).Z - lc.Curve.GetEndPoint(0).Z) / lc.Curve.Length);

                                        // Each parallel duct gets its own bend transaction; a
                                        // failure here shows a message and moves on to the next
                                        // duct.
                                        bendForDuct(doc, bendPt0, bendPt3, elem, WindForm.crossDis, WindForm.crossAngle, WindForm.isCrossDirectV);
                                    }
                                }
                            }

                            //翻弯单个管道
                            //只启用了翻越对象功能，不启用多选
                            if (isDependObject)
                            {
                                // Single bend when the pass was not multi-select and the obstacle
                                // check kept isDependObject.
                                bendForDuct(doc, bendPt0, bendPt3, elem, WindForm.crossDis, WindForm.crossAngle, WindForm.isCrossDirectV);
                            }

                            #endregion
                            // Re-enabled after each finished pass, before isClosed is read again.
                            WindForm.ModifyEnable(true);
                        }
                    }

                    // If elements is CableTray
                    Autodesk.Revit.DB.Electrical.CableTray e = elem as Autodesk.Revit.DB.Electrical.CableTray;


                    //判断elements是否为CableTray类型
                    if (e != null)
                    {
                        // Cable tray loop: same structure as the duct loop, also writing obstacle
                        // clearances into the form's crossDis and calling bendForCableTray.
                        while (!WindForm.isClosed)
                        {
                            /*******准备工作******/
                            bool isDependObject = true;

                            Reference pr = null;

                            Autodesk.Revit.UI.Selection.Selection sl_pd = uiapp.ActiveUIDocument.Selection;   //sl_pd  为 翻弯起终点选择的Selection对象

                            Autodesk.Revit.DB.Electrical.CableTray tmpP = null;
                            try
                            {
                                //翻弯点0
                                while (tmpP == null)
                                {
                                    if (!isClicked)
                                    {
                                        while (tmpP == null)
                                        {
                                            RoomSelectionFilter rosf = new RoomSelectionFilter();


                                            WindForm.ModifyEnable(true);

                                            pr = sl_pd.PickObject(Autodesk.Revit.UI.Selection.ObjectType.PointOnElement, "请选择翻弯起点");

                                            WindForm.ModifyEnable(false);

                                            // This branch checks isClosed right after each start
                                            // pick and ends the command with Succeeded if the form
                                            // was closed meanwhile.
                                            if (WindForm.isClosed)
                                            {
                                                return Autodesk.Revit.UI.Result.Succeeded;
                                            }
                                            bendPt0 = pr.GlobalPoint;
                                            elem = doc.GetElement(pr);
                                            tmpP = elem as Autodesk.Revit.DB.Electrical.CableTray;

                                            if (tmpP == null)
                                            {
                                                MessageBox.Show("选择的不是Pipe类型，请重新选择！");
                                                continue;
                                            }
                                            LocationCurve curve0 = tmpP.Location as LocationCurve;
                                            Line tmpLine0 = Line.CreateBound(curve0.Curve.GetEndPoint(0), curve0.Curve.GetEndPoint(1));
                                            IntersectionResult iResult = tmpLine0.Project(bendPt0);
                                            bendPt0 = iResult.XYZPoint;
                                        }
                                    }
                                    else
                                    {
                                        // First pass: the start comes from the pick made before
                                        // the type branch and is moved onto the tray's centre-line
                                        // segment.
                                        bendPt0 = reference.GlobalPoint;
                                        tmpP = elem as Autodesk.Revit.DB.Electrical.CableTray;

                                        LocationCurve curve0 = tmpP.Location as LocationCurve;
                                        Line tmpLine0 = Line.CreateBound(curve0.Curve.GetEndPoint(0), curve0.Curve.GetEndPoint(1));
                                        IntersectionResult iResult = tmpLine0.Project(bendPt0);
                                        bendPt0 = iResult.XYZPoint;

                                        isClicked = false;

                                    }

                                }


                                //翻弯点3
                                tmpP = null;

                                while (tmpP == null)
                                {
                                    RoomSelectionFilter rosf = new RoomSelectionFilter();

                                    pr = sl_pd.PickObject(Autodesk.Revit.UI.Selection.ObjectType.PointOnElement, "请选择翻弯终点");

                                    if (WindForm.crossAngle == 0 || WindForm.crossDis == 0)
                                    {
                                        MessageBox.Show("倾斜角度及偏移距离均不能为0！\n请修改后再重新选择翻弯终点。");
                                        continue;
                                    }
                                    // Closing the form during the end prompt ends the command here
                                    // as well.
                                    if (WindForm.isClosed)
                                    {
                                        return Autodesk.Revit.UI.Result.Succeeded;
                                    }

                                    bendPt3 = pr.GlobalPoint;
                                    elem = doc.GetElement(pr);
                                    tmpP = elem as Autodesk.Revit.DB.Electrical.CableTray;

                                    if (tmpP == null)
                                    {
                                        MessageBox.Show("选择的不是Pipe类型，请重新选择！");
                                        continue;
                                    }
                                    LocationCurve curve3 = tmpP.Location as LocationCurve;
                                    Line tmpLine3 = Line.CreateBound(curve3.Curve.GetEndPoint(0), curve3.Curve.GetEndPoint(1));
                                    IntersectionResult iResult1 = tmpLine3.Project(bendPt3);
                                    bendPt3 = iResult1.XYZPoint;
                                }
                            }
                            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                            {
                                // A Revit pick cancel in this branch returns Succeeded without
                                // saving settings or disposing the form.
                                return Autodesk.Revit.UI.Result.Succeeded;
                            }
                            catch (Exception ex)
                            {
                                // Only System.OperationCanceledException saves settings and
                                // disposes the form; both paths return Failed.
                                if (ex is System.OperationCanceledException)
                                {
                                    WindForm.SaveSettings();
                                    WindForm.Dispose();
                                    return Autodesk.Revit.UI.Result.Failed;
                                }
                                return Autodesk.Revit.UI.Result.Failed;
                            }


                            if (WindForm.isDependObject)
                            {
                                Element elem1 = null;

                                // Cancelling the obstacle pick reaches the outer handler, since it
                                // lies outside the pick try block.
                                Reference reference1 = sl_pd.PickObject(ObjectType.Element, "请选择要翻越的对象");
                                if (WindForm.isClosed)
                                {
                                    return Autodesk.Revit.UI.Result.Succeeded;
                                }
                                elem1 = doc.GetElement(reference1);

                                BoundingBoxXYZ bbox = elem1.get_BoundingBox(doc.ActiveView);

                                Autodesk.Revit.DB.Location loc = elem1.Location;

                                if (loc != null)
                                {
                                    //基于点的翻越管线
                                    LocationPoint lp = loc as LocationPoint;


                                    if (lp != null)
                                    {
                                        isMEP = true;

                                        if (WindForm.isCrossDirectV)
                                        {
                                            if (WindForm.crossAngle < 0)
                                            {
                                               
                                                if (bendPt0.Z - bbox.Min.Z < -WindForm.crossDis || bendPt0.Z - bbox.Min.Z > 0)
                                                {
                                                    // The downward clearance overwrites the form's
                                                    // crossDis, so later trays in the same session start
                                                    // from this value.
                                                    WindForm.crossDis = WindForm.crossDis + bendPt0.Z - bbox.Min.Z;
                                                }
                                                else
                                                {
                                                    isDependObject = false;
                                                }
                                            }
                                            else
                                            {
                                                if (bendPt0.Z - bbox.Max.Z < WindForm.crossDis || bendPt0.Z - bbox.Max.Z < 0)
                                                {
                                                    WindForm.crossDis = WindForm.crossDis + bbox.Max.Z - bendPt0.Z;
                                                }
                                                else
                                                {
                                                    isDependObject = false;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            //包围盒角点在翻弯线上的投影
                                            Line baseLine = Line.CreateBound(bendPt0, bendPt3);
                                            XYZ tmpP1 = baseLine.Project(bbox.Min).XYZPoint;

                                            XYZ tmpP2 = baseLine.Project(bbox.Max).XYZPoint;

                                            //翻越对象两侧的边界点
                                            List<XYZ> sidePoints = new List<XYZ>();

                                            baseLine = Line.CreateBound(new XYZ(bbox.Min.X, bbox.Min.Y, tmpP1.Z), tmpP1);
                                            sidePoints.Add(baseLine.Evaluate(WindForm.crossDis / baseLine.Length, false));
                                            sidePoints.Add(baseLine.Evaluate(-WindForm.crossDis / baseLine.Length, false));

                                            baseLine = Line.CreateBound(new XYZ(bbox.Max.X, bbox.Max.Y, tmpP2.Z), tmpP2);
                                            sidePoints.Add(baseLine.Evaluate(WindForm.crossDis / baseLine.Length, false));
                                            sidePoints.Add(baseLine.Evaluate(-WindForm.crossDis / baseLine.Length, false));

                                            //判断偏移距离
                                            List<XYZ> leftPoints = new List<XYZ>();
                                            List<XYZ> rightPoints = new List<XYZ>();
                                            for (int i3 = 0; i3 < sidePoints.Count; i3++)
                                            {
                                                if (PointOnLineWhichSide2D(sidePoints[i3], bendPt0, bendPt3) == "L")
                                                {
                                                    leftPoints.Add(sidePoints[i3]);
                                                }
                                                else if (PointOnLineWhichSide2D(sidePoints[i3], bendPt0, bendPt3) == "R")
                                                {
                                                    rightPoints.Add(sidePoints[i3]);
                                                }
                                            }

                                            // Negative angles use the left candidates and positive
                                            // angles the right, as in the duct branch; the
                                            // distance replaces crossDis.
                                            if (WindForm.crossAngle < 0 && leftPoints.Count > 0)
                                            {
                                                baseLine = Line.CreateBound(bendPt0, bendPt3);

                                                leftPoints.Sort(delegate (XYZ x, XYZ y)
                                                {

                                                    if (x.DistanceTo(baseLine.Project(x).XYZPoint) > y.DistanceTo(baseLine.Project(y).XYZPoint)) return -1;
                                                    return 0;
                                                });
                                                //偏移距离
                                                WindForm.crossDis = leftPoints[0].DistanceTo(baseLine.Project(leftPoints[0]).XYZPoint);
                                            }
                                            else if (WindForm.crossAngle > 0 && rightPoints.Count > 0)
                                            {
                                                baseLine = Line.CreateBound(bendPt0, bendPt3);

                                                rightPoints.Sort(delegate (XYZ x, XYZ y)
                                                {

                                                    if (x.DistanceTo(baseLine.Project(x).XYZPoint) > y.DistanceTo(baseLine.Project(y).XYZPoint)) return -1;
                                                    return 0;
                                                });
                                                //偏移距离
                                                WindForm.crossDis = rightPoints[0].DistanceTo(baseLine.Project(rightPoints[0]).XYZPoint);
                                            }
                                            else
                                            {
                                                isDependObject = false;
                                            }
                                        }
                                    

                                    }
                                    else  //如果翻越对象是绘制的模型线，或是附加了线的族文件
                                    {


                                        LocationCurve lc = loc as LocationCurve;
                                        if (lc != null)
                                        {
                                            isMEP = false;

                                            curve = lc.Curve;
                                            if (WindForm.isCrossDirectV)
                                            {
                                                if (WindForm.crossAngle < 0)
                                                {
                                                    if (bendPt0.Z - bbox.Min.Z < -WindForm.crossDis || bendPt0.Z - bbox.Min.Z > 0)
                                                    {
                                                        WindForm.crossDis = WindForm.crossDis + bendPt0.Z - bbox.Min.Z;
                                                    }
                                                    else
                                                    {
                                                        isDependObject = false;
                                                    }
                                                }
                                                else
                                                {
                                                    if (bendPt0.Z - bbox.Max.Z < WindForm.crossDis || bendPt0.Z - bbox.Max.Z < 0)
                                                    {
                                                        WindForm.crossDis = WindForm.crossDis + bbox.Max.Z - bendPt0.Z;
                                                    }
                                                    else
                                                    {
                                                        isDependObject = false;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                isDependObject = false;
                                            }
                                        }

                                    }


                                }
                                else//loc == null
                                {
                                    isDependObject = false;
                                }


                            }


                            //多选功能，多选管道进行并行翻弯
                            if (WindForm.isMultipleSelection)
                            {
                                
                                isDependObject = false;


                                // A failed first bend restarts the pass before any parallel trays
                                // are asked for.
                                if (!bendForCableTray(doc, bendPt0, bendPt3, elem, WindForm.crossDis, WindForm.crossAngle, WindForm.isCrossDirectV))
                                    continue;


                                //选择第二条管线
                                IList<Autodesk.Revit.DB.Reference> references = null;

                                references = sl_pd.PickObjects(ObjectType.Element, "请选择平行管线");


                                if (WindForm.isClosed)
                                {
                                    return Autodesk.Revit.UI.Result.Succeeded;
                                }
                                // Without an obstacle, or after a point obstacle, bend points are
                                // projected onto each tray in turn, each starting from the
                                // previous tray's projected points.
                                if (!WindForm.isDependObject || isMEP)
                                {
                                    foreach (Reference tmpReference in references)
                                    {
                                        elem = doc.GetElement(tmpReference);
                                        // Each pick is cast to CableTray and its location read
                                        // directly; the loop expects only trays among the parallel
                                        // picks.
                                        e = elem as Autodesk.Revit.DB.Electrical.CableTray;

                                        LocationCurve tempLoc = e.Location as LocationCurve;

                                        //使用投影得到并行管线的翻弯点
                                        bendPt0 = tempLoc.Curve.Project(bendPt0).XYZPoint;
                                        bendPt3 = tempLoc.Curve.Project(bendPt3).XYZPoint;

                                        bendForCableTray(doc, bendPt0, bendPt3, elem, WindForm.crossDis, WindForm.crossAngle, WindForm.isCrossDirectV);

                                    }
                                }
                                else
                                {

                                    isDependObject = false;

                                    int flag1 = 0;

                                    LineCrossLine2D(curve, Line.CreateBound(bendPt0, bendPt3), ref flag1);

                                    //计算起终点直线投影得到第二条管线起终至线段
                                    double deltaX = curve.Length * Math.Cos(angle2D(curve.GetEndPoint(0), curve.GetEndPoint(1)) * Math.PI / 180);
                                    double deltaY = curve.Length * Math.Sin(angle2D(curve.GetEndPoint(0), curve.GetEndPoint(1)) * Math.PI / 180);

                                    //第二条管线翻弯起终点边线
                                    Line edgeLine0 = Line.CreateBound(bendPt0, new XYZ(bendPt0.X + deltaX, bendPt0.Y + deltaY, 0));
                                    Line edgeLine3 = Line.CreateBound(bendPt3, new XYZ(bendPt3.X + deltaX, bendPt3.Y + deltaY, 0));


                                    foreach (Reference tmpReference in references)
                                    {
                                        elem = doc.GetElement(tmpReference);
                                        e = elem as Autodesk.Revit.DB.Electrical.CableTray;
                                        //制作每个选中的管道翻弯点坐标

                                        LocationCurve lc = e.Location as LocationCurve;

                                        // The point lies on the edge line's extension; its height
                                        // is replaced by interpolation along the tray.
                                        bendPt0 = LineCrossLine2D(edgeLine0, lc.Curve, ref flag1);
                                        bendPt0 = new XYZ(bendPt0.X, bendPt0.Y, lc.Curve.GetEndPoint(0).Z + lc.Curve.Project(bendPt0).XYZPoint.DistanceTo(lc.Curve.GetEndPoint(0)) * (lc.Curve.GetEndPoint(1).Z - lc.Curve.GetEndPoint(0).Z) / lc.Curve.Length);
                                        bendPt3 = LineCrossLine2D(edgeLine3, lc.Curve, ref flag1);
                                        bendPt3 = new XYZ(bendPt3.X, bendPt3.Y, lc.Curve.GetEndPoint(0).Z + lc.Curve.Project(bendPt3).XYZPoint.DistanceTo(lc.Curve.GetEndPoint(0)) * (lc.Curve.GetEndPoint(1).Z - lc.Curve.GetEndPoint(0).Z) / lc.Curve.Length);

                                        // Each parallel tray is bent in its own transaction with
                                        // the form's current offset and angle.
                                        bendForCableTray(doc, bendPt0, bendPt3, elem, WindForm.crossDis, WindForm.crossAngle, WindForm.isCrossDirectV);
                                    }
                                }
                            }

                            //翻弯单个管道
                            //只启用了翻越对象功能，不启用多选
                            if (isDependObject)
                            {
                                bendForCableTray(doc, bendPt0, bendPt3, elem, WindForm.crossDis, WindForm.crossAngle, WindForm.isCrossDirectV);
                            }

                            // Re-enabled after each finished pass.
                            WindForm.ModifyEnable(true);
                        }
                    }


                    // If elements is conduit 
                    Autodesk.Revit.DB.Electrical.Conduit c = elem as Autodesk.Revit.DB.Electrical.Conduit;


                    //判断elements是否为Conduit类型
                    if (c != null)
                    {
                        // Conduit loop: same structure as the duct and tray loops, calling
                        // bendForConduit and writing obstacle clearances into the form's crossDis.
                        while (!WindForm.isClosed)
                        {
                            /*******准备工作******/
                            bool isDependObject = true;

                            Reference pr = null;

                            Autodesk.Revit.UI.Selection.Selection sl_pd = uiapp.ActiveUIDocument.Selection;   //sl_pd  为 翻弯起终点选择的Selection对象

                            Autodesk.Revit.DB.Electrical.Conduit tmpC = null;
                            try
                            {
                                //翻弯点0
                                while (tmpC == null)
                                {
                                    if (!isClicked)
                                    {
                                        while (tmpC == null)
                                        {
                                            RoomSelectionFilter rosf = new RoomSelectionFilter();


                                            WindForm.ModifyEnable(true);

                                            pr = sl_pd.PickObject(Autodesk.Revit.UI.Selection.ObjectType.PointOnElement, "请选择翻弯起点");

                                            WindForm.ModifyEnable(false);
                                            // Closing the form during the start prompt ends the
                                            // command here with Succeeded.
                                            if (WindForm.isClosed)
                                            {
                                                return Autodesk.Revit.UI.Result.Succeeded;
                                            }

                                            bendPt0 = pr.GlobalPoint;
                                            elem = doc.GetElement(pr);
                                            tmpC = elem as Autodesk.Revit.DB.Electrical.Conduit;

                                            if (tmpC == null)
                                            {
                                                MessageBox.Show("选择的不是Pipe类型，请重新选择！");
                                                continue;
                                            }
                                            LocationCurve curve0 = tmpC.Location as LocationCurve;
                                            Line tmpLine0 = Line.CreateBound(curve0.Curve.GetEndPoint(0), curve0.Curve.GetEndPoint(1));
                                            IntersectionResult iResult = tmpLine0.Project(bendPt0);
                                            bendPt0 = iResult.XYZPoint;
                                        }
                                    }
                                    else
                                    {
                                        // First pass: the earlier pick becomes the start point,
                                        // moved onto the conduit's centre-line segment.
                                        bendPt0 = reference.GlobalPoint;
                                        tmpC = elem as Autodesk.Revit.DB.Electrical.Conduit;

                                        LocationCurve curve0 = tmpC.Location as LocationCurve;
                                        Line tmpLine0 = Line.CreateBound(curve0.Curve.GetEndPoint(0), curve0.Curve.GetEndPoint(1));
                                        IntersectionResult iResult = tmpLine0.Project(bendPt0);
                                        bendPt0 = iResult.XYZPoint;

                                        isClicked = false;

                                    }

                                }


                                //翻弯点3
                                tmpC = null;

                                while (tmpC == null)
                                {
                                    RoomSelectionFilter rosf = new RoomSelectionFilter();

                                    pr = sl_pd.PickObject(Autodesk.Revit.UI.Selection.ObjectType.PointOnElement, "请选择翻弯终点");

                                    // Zero angle or offset discards the end click and repeats the
                                    // prompt.
                                    if (WindForm.crossAngle == 0 || WindForm.crossDis == 0)
                                    {
                                        MessageBox.Show("倾斜角度及偏移距离均不能为0！\n请修改后再重新选择翻弯终点。");
                                        continue;
                                    }
                                    if (WindForm.isClosed)
                                    {
                                        return Autodesk.Revit.UI.Result.Succeeded;
                                    }

                                    bendPt3 = pr.GlobalPoint;
                                    elem = doc.GetElement(pr);
                                    tmpC = elem as Autodesk.Revit.DB.Electrical.Conduit;

                                    if (tmpC == null)
                                    {
                                        MessageBox.Show("选择的不是Pipe类型，请重新选择！");
                                        continue;
                                    }
                                    LocationCurve curve3 = tmpC.Location as LocationCurve;
                                    Line tmpLine3 = Line.CreateBound(curve3.Curve.GetEndPoint(0), curve3.Curve.GetEndPoint(1));
                                    IntersectionResult iResult1 = tmpLine3.Project(bendPt3);
                                    bendPt3 = iResult1.XYZPoint;
                                }
                            }
                            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                            {
                                // Like the pipe branch, a Revit pick cancel here saves settings
                                // and disposes the form before Succeeded.
                                WindForm.SaveSettings();
                                WindForm.Dispose();
                                return Autodesk.Revit.UI.Result.Succeeded;
                            }
                            catch (Exception ex)
                            {
                                // Both kinds of other exception end the command with Failed;
                                // neither saves settings.
                                if (ex is System.OperationCanceledException)
                                {
                                    return Autodesk.Revit.UI.Result.Failed;
                                }
                                return Autodesk.Revit.UI.Result.Failed;
                            }



                            #region 启不启用翻越对象功能，如果启用了，对翻转的过程需要做判断
                            if (WindForm.isDependObject)
                            {
                                Element elem1 = null;

                                // The obstacle pick lies outside the pick try block, so a cancel
                                // here goes to the outer handler.
                                Reference reference1 =  sl_pd.PickObject(ObjectType.Element, "请选择要翻越的对象");
                                if (WindForm.isClosed)
                                {
                                    return Autodesk.Revit.UI.Result.Succeeded;
                                }
                                elem1 = doc.GetElement(reference1);


                                BoundingBoxXYZ bbox = elem1.get_BoundingBox(doc.ActiveView);

                                Autodesk.Revit.DB.Location loc = elem1.Location;

                                if (loc != null)
                                {
                                    //基于点的翻越管线
                                    LocationPoint lp = loc as LocationPoint;


                                    if (lp != null)
                                    {
                                        isMEP = true;

                                        if (WindForm.isCrossDirectV)
                                        {
                                            if (WindForm.crossAngle < 0)
                                            {
                                               
                                                if (bendPt0.Z - bbox.Min.Z < -WindForm.crossDis || bendPt0.Z - bbox.Min.Z > 0)
                                                {
                                                    // The clearance overwrites the form's crossDis, as
                                                    // in the duct and tray branches.
                                                    WindForm.crossDis = WindForm.crossDis + bendPt0.Z - bbox.Min.Z;
                                                }
                                                else
                                                {
                                                    isDependObject = false;
                                                }
                                            }
                                            else
                                            {
                                                if (bendPt0.Z - bbox.Max.Z < WindForm.crossDis || bendPt0.Z - bbox.Max.Z < 0)
                                                {
                                                    WindForm.crossDis = WindForm.crossDis + bbox.Max.Z - bendPt0.Z;
                                                }
                                                else
                                                {
                                                    isDependObject = false;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            //包围盒角点在翻弯线上的投影
                                            Line baseLine = Line.CreateBound(bendPt0, bendPt3);
                                            XYZ tmpP1 = baseLine.Project(bbox.Min).XYZPoint;

                                            XYZ tmpP2 = baseLine.Project(bbox.Max).XYZPoint;

                                            //翻越对象两侧的边界点
                                            List<XYZ> sidePoints = new List<XYZ>();

                                            baseLine = Line.CreateBound(new XYZ(bbox.Min.X, bbox.Min.Y, tmpP1.Z), tmpP1);
                                            sidePoints.Add(baseLine.Evaluate(WindForm.crossDis / baseLine.Length, false));
                                            sidePoints.Add(baseLine.Evaluate(-WindForm.crossDis / baseLine.Length, false));

                                            baseLine = Line.CreateBound(new XYZ(bbox.Max.X, bbox.Max.Y, tmpP2.Z), tmpP2);
                                            sidePoints.Add(baseLine.Evaluate(WindForm.crossDis / baseLine.Length, false));
                                            sidePoints.Add(baseLine.Evaluate(-WindForm.crossDis / baseLine.Length, false));

                                            //判断偏移距离
                                            List<XYZ> leftPoints = new List<XYZ>();
                                            List<XYZ> rightPoints = new List<XYZ>();
                                            for (int i3 = 0; i3 < sidePoints.Count; i3++)
                                            {
                                                if (PointOnLineWhichSide2D(sidePoints[i3], bendPt0, bendPt3) == "L")
                                                {
                                                    leftPoints.Add(sidePoints[i3]);
                                                }
                                                else if (PointOnLineWhichSide2D(sidePoints[i3], bendPt0, bendPt3) == "R")
                                                {
                                                    rightPoints.Add(sidePoints[i3]);
                                                }
                                            }

                                            // Negative angles use the left candidates, positive
                                            // angles the right; the distance becomes the form's
                                            // crossDis.
                                            if (WindForm.crossAngle < 0 && leftPoints.Count > 0)
                                            {
                                                baseLine = Line.CreateBound(bendPt0, bendPt3);

                                                leftPoints.Sort(delegate (XYZ x, XYZ y)
                                                {

                                                    if (x.DistanceTo(baseLine.Project(x).XYZPoint) > y.DistanceTo(baseLine.Project(y).XYZPoint)) return -1;
                                                    return 0;
                                                });
                                                //偏移距离
                                                WindForm.crossDis = leftPoints[0].DistanceTo(baseLine.Project(leftPoints[0]).XYZPoint);
                                            }
                                            else if (WindForm.crossAngle > 0 && rightPoints.Count > 0)
                                            {
                                                baseLine = Line.CreateBound(bendPt0, bendPt3);

                                                rightPoints.Sort(delegate (XYZ x, XYZ y)
                                                {

                                                    if (x.DistanceTo(baseLine.Project(x).XYZPoint) > y.DistanceTo(baseLine.Project(y).XYZPoint)) return -1;
                                                    return 0;
                                                });
                                                //偏移距离
                                                WindForm.crossDis = rightPoints[0].DistanceTo(baseLine.Project(rightPoints[0]).XYZPoint);
                                            }
                                            else
                                            {
                                                isDependObject = false;
                                            }
                                        }
                                    

                                    }
                                    else  //如果翻越对象是绘制的模型线，或是附加了线的族文件
                                    {


                                        LocationCurve lc = loc as LocationCurve;
                                        if (lc != null)
                                        {
                                            isMEP = false;

                                            curve = lc.Curve;
                                            if (WindForm.isCrossDirectV)
                                            {
                                                if (WindForm.crossAngle < 0)
                                                {
                                                    if (bendPt0.Z - bbox.Min.Z < -WindForm.crossDis || bendPt0.Z - bbox.Min.Z > 0)
                                                    {
                                                        WindForm.crossDis = WindForm.crossDis + bendPt0.Z - bbox.Min.Z;
                                                    }
                                                    else
                                                    {
                                                        isDependObject = false;
                                                    }
                                                }
                                                else
                                                {
                                                    if (bendPt0.Z - bbox.Max.Z < WindForm.crossDis || bendPt0.Z - bbox.Max.Z < 0)
                                                    {
                                                        WindForm.crossDis = WindForm.crossDis + bbox.Max.Z - bendPt0.Z;
                                                    }
                                                    else
                                                    {
                                                        isDependObject = false;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                isDependObject = false;
                                            }
                                        }

                                    }


                                }
                                else//loc == null
                                {
                                    isDependObject = false;
                                }


                            }
                            #endregion


                            #region 翻越对象范围检查结束
                            //多选功能，多选管道进行并行翻弯
                            if (WindForm.isMultipleSelection)
                            {
                                
                                isDependObject = false;


                                // A failed first conduit bend restarts the pass without asking for
                                // parallel conduits.
                                if (!bendForConduit(doc, bendPt0, bendPt3, elem, WindForm.crossDis, WindForm.crossAngle, WindForm.isCrossDirectV))
                                    continue;


                                //选择第二条管线
                                IList<Autodesk.Revit.DB.Reference> references = null;

                                references = sl_pd.PickObjects(ObjectType.Element, "请选择平行管线");

                                if (WindForm.isClosed)
                                {
                                    return Autodesk.Revit.UI.Result.Succeeded;
                                }

                                // Point obstacles or no obstacle: each conduit takes the
                                // projections of the previous conduit's bend points.
                                if (!WindForm.isDependObject || isMEP)
                                {
                                    foreach (Reference tmpReference in references)
                                    {
                                        elem = doc.GetElement(tmpReference);
                                        c = elem as Autodesk.Revit.DB.Electrical.Conduit;

                                        LocationCurve tempLoc = c.Location as LocationCurve;

                                        //使用投影得到并行管线的翻弯点
                                        bendPt0 = tempLoc.Curve.Project(bendPt0).XYZPoint;
                                        bendPt3 = tempLoc.Curve.Project(bendPt3).XYZPoint;

                                        bendForConduit(doc, bendPt0, bendPt3, elem, WindForm.crossDis, WindForm.crossAngle, WindForm.isCrossDirectV);

                                    }
                                }
                                else
                                {

                                    isDependObject = false;

                                    int flag1 = 0;

                                    LineCrossLine2D(curve, Line.CreateBound(bendPt0, bendPt3), ref flag1);

                                    //计算起终点直线投影得到第二条管线起终至线段
                                    double deltaX = curve.Length * Math.Cos(angle2D(curve.GetEndPoint(0), curve.GetEndPoint(1)) * Math.PI / 180);
                                    double deltaY = curve.Length * Math.Sin(angle2D(curve.GetEndPoint(0), curve.GetEndPoint(1)) * Math.PI / 180);

                                    //第二条管线翻弯起终点边线
                                    Line edgeLine0 = Line.CreateBound(bendPt0, new XYZ(bendPt0.X + deltaX, bendPt0.Y + deltaY, 0));
                                    Line edgeLine3 = Line.CreateBound(bendPt3, new XYZ(bendPt3.X + deltaX, bendPt3.Y + deltaY, 0));


                                    foreach (Reference tmpReference in references)
                                    {
                                        elem = doc.GetElement(tmpReference);
                                        c = elem as Autodesk.Revit.DB.Electrical.Conduit;
                                        //制作每个选中的管道翻弯点坐标

                                        LocationCurve lc = c.Location as LocationCurve;

                                        // Intersection with the edge line, then height
                                        // interpolation along the conduit, as in the other
                                        // branches.
                                        bendPt0 = LineCrossLine2D(edgeLine0, lc.Curve, ref flag1);
                                        bendPt0 = new XYZ(bendPt0.X, bendPt0.Y, lc.Curve.GetEndPoint(0).Z + lc.Curve.Project(bendPt0).XYZPoint.DistanceTo(lc.Curve.GetEndPoint(0)) * (lc.Curve.GetEndPoint(1).Z - lc.Curve.GetEndPoint(0).Z) / lc.Curve.Length);
                                        bendPt3 = LineCrossLine2D(edgeLine3, lc.Curve, ref flag1);
                                        bendPt3 = new XYZ(bendPt3.X, bendPt3.Y, lc.Curve.GetEndPoint(0).Z + lc.Curve.Project(bendPt3).XYZPoint.DistanceTo(lc.Curve.GetEndPoint(0)) * (lc.Curve.GetEndPoint(1).Z - lc.Curve.GetEndPoint(0).Z) / lc.Curve.Length);

                                        bendForConduit(doc, bendPt0, bendPt3, elem, WindForm.crossDis, WindForm.crossAngle, WindForm.isCrossDirectV);
                                    }
                                }
                            }

                            //翻弯单个管道
                            //只启用了翻越对象功能，不启用多选
                            if (isDependObject)
                            {
                                // Single bend when neither multi-select nor the obstacle check
                                // cleared isDependObject.
                                bendForConduit(doc, bendPt0, bendPt3, elem, WindForm.crossDis, WindForm.crossAngle, WindForm.isCrossDirectV);
                            }
                            #endregion

                            // Re-enabled after each finished pass.
                            WindForm.ModifyEnable(true);
                        }
                    }
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException ecx)
                {
                    // Handles Revit cancels raised outside the inner pick handlers, such as the
                    // first pick, obstacle picks and parallel multi-picks: settings are saved and
                    // the form disposed before Succeeded.
                    WindForm.SaveSettings();
                    WindForm.Dispose();

                    return Autodesk.Revit.UI.Result.Succeeded;
                }
                catch (System.ArgumentOutOfRangeException ecx)
                {
                    // An out-of-range index, for example from findAndDealValve when its ray finds
                    // no pipe end points, saves the settings, shows the re-select message and
                    // restarts the outer loop with a fresh first pick while the form stays open.
                    WindForm.SaveSettings();
                    MessageBox.Show("选点不符合要求，请重新选择");
                    continue;
                }
                catch (Exception ex)
                {
                    // Any other exception restarts the outer loop silently with a new first pick.
                    continue;
                }
                // Reached when a type loop ends because the form closed, or when the first pick is
                // none of the four types; the command then ends with Succeeded.
                break;
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        //方法1：管道翻弯
        private void bendForPipe(Document doc, XYZ bendPt0, XYZ bendPt3, Element elem, double crossH, double crossAngle, bool isAvoidVertical, List<XYZ> acc, List<FamilySymbol> fs, List<Element> pipeAccessoryElems)
        {
            // Five slots for the copies made below; accessory splitting later appends halves by
            // building longer arrays, so indexes 0 to 4 keep their meaning throughout.
            Autodesk.Revit.DB.Plumbing.Pipe[] pipe = new Autodesk.Revit.DB.Plumbing.Pipe[5];//0为上游，1、2、3为翻弯段，4为下游

            XYZ bendPt1 = null;
            XYZ bendPt2 = null;
            // Vertical mode keeps the plan route and lifts the middle segment: the inner points
            // sit d = offset / tan(angle) along the run from each end, raised by the offset.
            // Example: offset 1, angle π/4 and a 10-long run give d = 1, so bendPt1 is 1 from the
            // start and bendPt2 1 from the end, both 1 higher.
            if (isAvoidVertical)
            {
                double d = crossH / Math.Tan(Math.Abs(crossAngle));

                // A negative angle turns the rise into a drop of the same size; d uses the
                // absolute angle, so the sloped legs have the same horizontal reach either way.
                if (crossAngle < 0)
                {
                    crossH = -crossH;
                }
                Autodesk.Revit.DB.Line tmpLine = Line.CreateBound(bendPt0, bendPt3);
                try
                {
                    // Evaluate is normalized, so d is divided by the run length; if the call
                    // throws, the user is told the points are too close or the offset too small,
                    // and nothing is changed.
                    bendPt1 = tmpLine.Evaluate(d / tmpLine.Length, true);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("选择的点间距太近或高度偏移距离过小，请重新选择！");
                    return;
                }
                bendPt1 = new XYZ(bendPt1.X, bendPt1.Y, bendPt1.Z + crossH);

                // The second inner point is measured back from the end by building the line in
                // reverse.
                tmpLine = Line.CreateBound(bendPt3, bendPt0);

                try
                {
                    bendPt2 = tmpLine.Evaluate(d / tmpLine.Length, true);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("选择的点间距太近或高度偏移距离过小，请重新选择！");
                    return;
                }
                bendPt2 = new XYZ(bendPt2.X, bendPt2.Y, bendPt2.Z + crossH);
            }
            else
            {

                // Plan mode shifts the middle segment sideways: a is the plan direction from start
                // to end in radians, and k is the rise per unit of plan distance, used to keep the
                // run's original slope on the new legs.
                double a = angle2D(bendPt0, bendPt3) * Math.PI / 180;
                double moveLengthPT0 = 0, moveLengthPT3 = 0;
                double deltaX, deltaY;
                double p = 2 * Math.PI;
                double k = (bendPt3.Z - bendPt0.Z) / pointDisToPoint(bendPt0, bendPt3);

                // Positive angle: the first leg leaves at plan direction a + angle, wrapped below
                // 2π, with length |offset / sin(direction)|. Example: a = 0, angle π/6, offset 1
                // and a plan run of 10 give length 2, deltaX ≈ 1.732 and deltaY = 1, so bendPt1
                // sits 1 to the left.
                if (crossAngle > 0)
                {
                    crossAngle = Math.Abs(crossAngle);
                    if (crossAngle + a > p)
                    {
                        moveLengthPT0 = Math.Abs(crossH / Math.Sin(Math.Abs(crossAngle + a - p)));
                        deltaX = moveLengthPT0 * Math.Cos(crossAngle + a - p);
                        deltaY = moveLengthPT0 * Math.Sin(crossAngle + a - p);
                    }
                    else
                    {
                        moveLengthPT0 = Math.Abs(crossH / Math.Sin(Math.Abs(crossAngle + a)));
                        deltaX = moveLengthPT0 * Math.Cos(crossAngle + a);
                        deltaY = moveLengthPT0 * Math.Sin(crossAngle + a);
                    }

                    bendPt1 = new XYZ(bendPt0.X + deltaX, bendPt0.Y + deltaY, bendPt0.Z + k*moveLengthPT0*Math.Abs(Math.Cos(crossAngle + a)));

                    // The middle segment is the plan run minus both legs' plan reach: 10 −
                    // 2·2·cos(π/6) ≈ 6.536 in the example, so bendPt2 lies at plan (8.268, 1) from
                    // the start and the last leg back to (10, 0) mirrors the first.
                    moveLengthPT3 = pointDisToPoint(bendPt0, bendPt3) - 2 * moveLengthPT0 * Math.Abs(Math.Cos(crossAngle + a));
                    
                    deltaX = moveLengthPT3 * Math.Cos(a);
                    deltaY = moveLengthPT3 * Math.Sin(a);

                    // bendPt2's height counts back from the end by the same slope, so both legs
                    // climb by the same amount.
                    bendPt2 = new XYZ(bendPt1.X + deltaX, bendPt1.Y + deltaY, bendPt3.Z-k*moveLengthPT0 * Math.Abs(Math.Abs(Math.Cos(crossAngle + a))));
                }
                else
                {
                    // Negative angle: the first leg turns to a − |angle|, wrapped above 0 by
                    // adding 2π, which puts it on the right. Example: a = 0 and angle −π/6 give
                    // direction 11π/6, deltaX ≈ 1.732 and deltaY = −1.
                    crossAngle = Math.Abs(crossAngle);
                    if (a - crossAngle < 0)
                    {
                        moveLengthPT0 = Math.Abs(crossH / Math.Sin(Math.Abs(a - crossAngle + p)));
                        deltaX = moveLengthPT0 * Math.Cos(a - crossAngle + p);
                        deltaY = moveLengthPT0 * Math.Sin(a - crossAngle + p);
                    }
                    else
                    {
                        moveLengthPT0 = Math.Abs(crossH / Math.Sin(Math.Abs(a - crossAngle + p)));
                        deltaX = moveLengthPT0 * Math.Cos(a - crossAngle);
                        deltaY = moveLengthPT0 * Math.Sin(a - crossAngle);
                    }
                    bendPt1 = new XYZ(bendPt0.X + deltaX, bendPt0.Y + deltaY, bendPt0.Z + k*moveLengthPT0 *Math.Abs(Math.Cos(a - crossAngle)));

                    // The middle length again subtracts both legs' plan reach from the plan run,
                    // so the last leg mirrors the first on the right-hand side.
                    moveLengthPT3 = pointDisToPoint(bendPt0, bendPt3) - 2 * moveLengthPT0 * Math.Abs(Math.Cos(a - crossAngle));
                    deltaX = moveLengthPT3 * Math.Cos(a);
                    deltaY = moveLengthPT3 * Math.Sin(a);

                    bendPt2 = new XYZ(bendPt1.X + deltaX, bendPt1.Y + deltaY, bendPt3.Z - k * moveLengthPT0 * Math.Abs(Math.Abs(Math.Cos(a - crossAngle))));
                }
            }
            

            double OD;
            try
            {
                OD = (elem as Autodesk.Revit.DB.Plumbing.Pipe).get_Parameter(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER).AsDouble();
            }
            catch(Exception ex)
            {
                // If the diameter cannot be read, a fixed fallback value is used for the length
                // check.
                OD = 0.164042;
            }
            // One transaction wraps the copies, trims, deletion, elbows and accessory moves, so a
            // failure anywhere undoes the whole bend.
            Transaction tran = new Transaction(doc, " ");
            try
            {

                //判断起终点与前置点距离是否足够
                if (check4BendPtsIfReasonable(doc, bendPt0, bendPt1, bendPt2, bendPt3, OD, 1))
                {
                    // With factor 1 each of the three new segments must be longer than one outer
                    // diameter; otherwise no transaction starts and only a message is shown.
                    FailureHandlingOptions options = tran.GetFailureHandlingOptions();
                    FailureHandler fh = new FailureHandler();
                    options.SetFailuresPreprocessor(fh);
                    // SetClearAfterRollback drops the failure messages when FailureHandler rolls
                    // the transaction back, so they are not posted to the user.
                    options.SetClearAfterRollback(true);
                    tran.SetFailureHandlingOptions(options);
                    tran.Start();


                    ICollection<ElementId> ids;

                    //下游管段
                    ids = ElementTransformUtils.CopyElement(doc, elem.Id, new XYZ());
                    Element tmpEle;
                    // Copying with a zero vector gives a pipe identical to the original in type
                    // and size; its location curve is then cut so only the part beyond bendPt3
                    // remains.
                    foreach (ElementId id in ids)
                    {
                        tmpEle = doc.GetElement(id);
                        pipe[4] = tmpEle as Autodesk.Revit.DB.Plumbing.Pipe;
                        LocationCurve lc = pipe[4].Location as LocationCurve;
                        Line tmpLine = Line.CreateBound(lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1));

                        //起终点与起始点的距离判断，距离较小的点为上游
                        if (bendPt0.DistanceTo(lc.Curve.GetEndPoint(0)) < bendPt3.DistanceTo(lc.Curve.GetEndPoint(0)))
                        {
                            // When the original's first end is nearer bendPt0 than bendPt3, the
                            // run goes end0, bendPt0, bendPt3, end1, so the downstream copy keeps
                            // bendPt3 to end1; otherwise the run is reversed and it keeps end0 to
                            // bendPt3.
                            lc.Curve = (Curve)Line.CreateBound(bendPt3, lc.Curve.GetEndPoint(1));
                            break;
                        }
                        else
                        {
                            lc.Curve = (Curve)Line.CreateBound(lc.Curve.GetEndPoint(0), bendPt3);
                            break;
                        }

                    }

                    //上游管段
                    ids = ElementTransformUtils.CopyElement(doc, elem.Id, new XYZ());
                    foreach (ElementId id in ids)
                    {
                        tmpEle = doc.GetElement(id);
                        pipe[0] = tmpEle as Autodesk.Revit.DB.Plumbing.Pipe;
                        LocationCurve lc = pipe[0].Location as LocationCurve;
                        Line tmpLine = Line.CreateBound(lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1));

                        if (bendPt0.DistanceTo(lc.Curve.GetEndPoint(0)) < bendPt3.DistanceTo(lc.Curve.GetEndPoint(0)))
                        {
                            // Mirror of the downstream test: the upstream copy keeps the
                            // original's end on the bendPt0 side and stops at bendPt0.
                            lc.Curve = (Curve)Line.CreateBound(lc.Curve.GetEndPoint(0), bendPt0);
                            break;
                        }
                        else
                        {
                            lc.Curve = (Curve)Line.CreateBound(bendPt0, lc.Curve.GetEndPoint(1));
                            break;
                        }
                    }

                    //翻弯段1
                    ids = ElementTransformUtils.CopyElement(doc, elem.Id, new XYZ());
                    foreach (ElementId id in ids)
                    {
                        tmpEle = doc.GetElement(id);
                        pipe[1] = tmpEle as Autodesk.Revit.DB.Plumbing.Pipe;
                        LocationCurve lc = pipe[1].Location as LocationCurve;
                        Line tmpLine = Line.CreateBound(lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1));
                        // The three middle copies are redrawn onto the detour points and inherit
                        // the original's type and size.
                        lc.Curve = (Curve)Line.CreateBound(bendPt0, bendPt1);
                        break;
                    }
                    //翻弯段2
                    ids = ElementTransformUtils.CopyElement(doc, elem.Id, new XYZ());
                    foreach (ElementId id in ids)
                    {
                        tmpEle = doc.GetElement(id);
                        pipe[2] = tmpEle as Autodesk.Revit.DB.Plumbing.Pipe;
                        LocationCurve lc = pipe[2].Location as LocationCurve;
                        Line tmpLine = Line.CreateBound(lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1));
                        lc.Curve = (Curve)Line.CreateBound(bendPt1, bendPt2);
                        break;
                    }
                    //翻弯段3
                    ids = ElementTransformUtils.CopyElement(doc, elem.Id, new XYZ());
                    foreach (ElementId id in ids)
                    {
                        tmpEle = doc.GetElement(id);
                        pipe[3] = tmpEle as Autodesk.Revit.DB.Plumbing.Pipe;
                        LocationCurve lc = pipe[3].Location as LocationCurve;
                        Line tmpLine = Line.CreateBound(lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1));
                        lc.Curve = (Curve)Line.CreateBound(bendPt2, bendPt3);
                        break;
                    }

                    //删除母线
                    doc.Delete(elem.Id);


                    //分别获取各管段在翻弯点处的连接件，在这些点上放弯头
                    Connector lastConnector = null;
                    XYZ xyz;
                    // Connectors are matched by position within 0.01 of each bend point, where the
                    // new pipes' curve ends lie; an unmatched connector stays null, and passing it
                    // to NewElbowFitting throws into the catch that rolls back.
                    foreach (Connector conn in pipe[0].ConnectorManager.Connectors)
                    {
                        xyz = conn.Origin;
                        if (xyz.DistanceTo(bendPt0) < 0.01)
                        {
                            lastConnector = conn;
                            break;
                        }

                    }

                    Connector dbPt0PassElem = null, dbPt1PassElem = null;
                    foreach (Connector conn in pipe[1].ConnectorManager.Connectors)
                    {
                        xyz = conn.Origin;
                        if (xyz.DistanceTo(bendPt0) < 0.01)
                        {
                            dbPt0PassElem = conn;
                        }
                        if (xyz.DistanceTo(bendPt1) < 0.01)
                        {
                            dbPt1PassElem = conn;
                        }
                    }

                    Connector dbPt0PassElem1 = null, dbPt1PassElem1 = null;
                    foreach (Connector conn in pipe[2].ConnectorManager.Connectors)
                    {
                        xyz = conn.Origin;
                        if (xyz.DistanceTo(bendPt1) < 0.01)
                        {
                            dbPt0PassElem1 = conn;
                        }
                        if (xyz.DistanceTo(bendPt2) < 0.01)
                        {
                            dbPt1PassElem1 = conn;
                        }
                    }

                    Connector dbPt0PassElem2 = null, dbPt1PassElem2 = null;
                    foreach (Connector conn in pipe[3].ConnectorManager.Connectors)
                    {
                        xyz = conn.Origin;
                        if (xyz.DistanceTo(bendPt2) < 0.01)
                        {
                            dbPt0PassElem2 = conn;
                        }
                        if (xyz.DistanceTo(bendPt3) < 0.01)
                        {
                            dbPt1PassElem2 = conn;
                        }
                    }

                    Connector lastConnector1 = null;
                    foreach (Connector conn in pipe[4].ConnectorManager.Connectors)
                    {
                        xyz = conn.Origin;
                        if (xyz.DistanceTo(bendPt3) < 0.01)
                        {
                            lastConnector1 = conn;
                            break;
                        }
                    }

                    //创建弯头
                    doc.Create.NewElbowFitting(lastConnector, dbPt0PassElem);
                    // Four elbows join upstream to leg 1, leg 1 to the middle, the middle to leg
                    // 3, and leg 3 to downstream; each call pairs the two connectors found at the
                    // same bend point.
                    doc.Create.NewElbowFitting(dbPt1PassElem, dbPt0PassElem1);
                    doc.Create.NewElbowFitting(dbPt1PassElem1, dbPt0PassElem2);
                    doc.Create.NewElbowFitting(dbPt1PassElem2, lastConnector1);

                    //将翻弯范围内的管附件移动到新管段上
                    for (int j = 0; j < acc.Count; j++)
                    {
                        bool isInPipeLine = false;
                        // Each collected accessory point is tested against every new segment.
                        // A segment split below is deleted and skipped; its two halves are
                        // added to pipe[], so later accessories are tested against them.
                        for (int i = 0; i < pipe.Count(); i++)
                        {
                            if (!pipe[i].IsValidObject)
                                continue;
                            LocationCurve lcAccessory = pipe[i].Location as LocationCurve;
                            // An accessory point belongs to a segment when, in plan, its distances
                            // to both ends add up to the segment's plan length within 0.1.
                            // Example: a point 3 and 7 from the ends of a 10-long segment passes.
                            if (Math.Abs(pointDisToPoint(acc[j], lcAccessory.Curve.GetEndPoint(0)) + pointDisToPoint(acc[j], lcAccessory.Curve.GetEndPoint(1)) - pointDisToPoint(lcAccessory.Curve.GetEndPoint(0), lcAccessory.Curve.GetEndPoint(1))) < 0.1)
                            {

                                isInPipeLine = true;

                                XYZ pip0 = lcAccessory.Curve.GetEndPoint(0);
                                XYZ pip1 = lcAccessory.Curve.GetEndPoint(1);
                                // k is the segment's height at the accessory, interpolated by plan
                                // distance: ends at Z 0 and Z 2, 10 apart in plan, with the point
                                // 3 from the first end give Z 0.6.
                                double k = pip0.Z + pointDisToPoint(pip0,acc[j]) * (pip1.Z - pip0.Z) / pointDisToPoint(pip0,pip1);

                                XYZ pip2 = ((LocationPoint)(pipeAccessoryElems[j].Location)).Point;
                                // The accessory is moved by the difference between its own
                                // location point and that target, so it lands on the segment's
                                // centre line at the segment's height.
                                pipeAccessoryElems[j].Location.Move(new XYZ( acc[j].X -pip2.X, acc[j].Y - pip2.Y, k- pip2.Z));

                                // The rotation axis is horizontal, passes through the accessory
                                // and lies perpendicular in plan to the segment, so rotating about
                                // it tilts the accessory within the segment's vertical plane.
                                double roAngle = angle2D(pip0, pip1)*Math.PI / 180 - Math.PI/2;

                                Line rotateAxis = Line.CreateUnbound(new XYZ(acc[j].X, acc[j].Y, k) ,
                                                new XYZ(lcAccessory.Curve.Length * Math.Cos(roAngle) + acc[j].X, lcAccessory.Curve.Length * Math.Sin(roAngle) + acc[j].Y, k)- new XYZ(acc[j].X, acc[j].Y, k) );

                                // The rotation angle is the segment's slope: a rise of 1 over a
                                // plan length of 1 gives atan(1) = π/4, and a level segment gives
                                // 0.
                                double rotateAngle = Math.Atan((lcAccessory.Curve.GetEndPoint(1).Z - lcAccessory.Curve.GetEndPoint(0).Z) / pointDisToPoint(lcAccessory.Curve.GetEndPoint(0), lcAccessory.Curve.GetEndPoint(1)));
                                pipeAccessoryElems[j].Location.Rotate(rotateAxis, rotateAngle);

                                FamilyInstance testElems = pipeAccessoryElems[j] as FamilyInstance;


                                MEPModel mepModel = testElems.MEPModel;

                                
                                //获取附件两侧管件的连接件
                                Connector cs1=null, cs2=null;
                                // getNearFittingConnector returns the outer connectors of the
                                // fittings on both sides of the accessory and rotates those
                                // fittings by the same angle; a side without a fitting falls back
                                // to the accessory's own connector.
                                getNearFittingConnector(doc, pipeAccessoryElems[j], BuiltInCategory.OST_PipeFitting, rotateAxis, rotateAngle, ref cs1, ref cs2);
                                
                                // The copy from pip0 ends at whichever connector is nearer pip0
                                // and the copy from pip1 at the other, leaving a gap for the
                                // accessory and its fittings. Example: cs1 2.9 and cs2 3.1 from
                                // pip0 give halves pip0 to cs1 and pip1 to cs2.
                                if (cs1.Origin.DistanceTo(pip0) < cs2.Origin.DistanceTo(pip0))
                                {
                                    //将原管道在管件两侧分割
                                    ids = ElementTransformUtils.CopyElement(doc, pipe[i].Id, new XYZ());
                                    Autodesk.Revit.DB.Plumbing.Pipe tmpP = null;
                                    foreach (ElementId id in ids)
                                    {
                                        tmpEle = doc.GetElement(id);
                                        tmpP = tmpEle as Autodesk.Revit.DB.Plumbing.Pipe;
                                        LocationCurve lcPipe = tmpP.Location as LocationCurve;
                                        lcPipe.Curve = (Curve)Line.CreateBound(pip0, cs1.Origin);
                                        pipe = pipe.Concat(new[] { tmpP }).ToArray();
                                    }
                                    ids = ElementTransformUtils.CopyElement(doc, pipe[i].Id, new XYZ());
                                    foreach (ElementId id in ids)
                                    {
                                        tmpEle = doc.GetElement(id);
                                        tmpP = tmpEle as Autodesk.Revit.DB.Plumbing.Pipe;
                                        LocationCurve lcPipe = tmpP.Location as LocationCurve;
                                        lcPipe.Curve = (Curve)Line.CreateBound(pip1, cs2.Origin);
                                        pipe = pipe.Concat(new[] { tmpP }).ToArray();
                                    }

                                    doc.Delete(pipe[i].Id);
                                    continue;
                                }
                                else
                                {
                                    //将原管道在管件两侧分割
                                    ids = ElementTransformUtils.CopyElement(doc, pipe[i].Id, new XYZ());
                                    Autodesk.Revit.DB.Plumbing.Pipe tmpP = null;
                                    foreach (ElementId id in ids)
                                    {
                                        tmpEle = doc.GetElement(id);
                                        tmpP = tmpEle as Autodesk.Revit.DB.Plumbing.Pipe;
                                        LocationCurve lcPipe = tmpP.Location as LocationCurve;
                                        lcPipe.Curve = (Curve)Line.CreateBound(pip0, cs2.Origin);
                                        pipe = pipe.Concat(new[] { tmpP }).ToArray();
                                    }
                                    ids = ElementTransformUtils.CopyElement(doc, pipe[i].Id, new XYZ());
                                    foreach (ElementId id in ids)
                                    {
                                        tmpEle = doc.GetElement(id);
                                        tmpP = tmpEle as Autodesk.Revit.DB.Plumbing.Pipe;
                                        LocationCurve lcPipe = tmpP.Location as LocationCurve;
                                        lcPipe.Curve = (Curve)Line.CreateBound(pip1, cs1.Origin);
                                        pipe = pipe.Concat(new[] { tmpP }).ToArray();
                                    }
                                    doc.Delete(pipe[i].Id);
                                    continue;
                                }

                            }

                            
                        }
                        //附件不在新管段上时删除附件及其两侧的弯头
                        if (!isInPipeLine)
                        {
                            // An accessory whose point lies on none of the new segments is removed
                            // together with the fittings attached at its connectors, so nothing is
                            // left off the new route.
                            delValveSideFitting(doc, pipeAccessoryElems[j]);
                            doc.Delete(pipeAccessoryElems[j].Id);
                        }

                    }

                    tran.Commit();
                }
                else
                {
                    MessageBox.Show("两个翻弯点的间距太小，请重新选择");
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed elbow, rolls back the transaction if it was
                // started; the caller is not told, since this method returns nothing.
                MessageBox.Show("选择不符合要求，请重新选择");
                if (tran.GetStatus() == TransactionStatus.Started)
                    tran.RollBack();
            }
        }

        //方法2：风管翻弯
        private bool bendForDuct(Document doc, XYZ bendPt0, XYZ bendPt3, Element elem, double crossH, double crossAngle, bool isAvoidVertical)
        {
            // Returns true only after a committed bend; the multi-select code uses false to
            // restart the pass before asking for parallel ducts.
            Autodesk.Revit.DB.Mechanical.Duct p1 = null, p2 = null, p3 = null, p4 = null, p5 = null;

            XYZ bendPt1=null;
            XYZ bendPt2=null;


            if (isAvoidVertical)
            {
                // Vertical mode as in bendForPipe: the inner points sit offset / tan(angle) from
                // each end along the run and are raised, or lowered for a negative angle, by the
                // offset.
                double d = crossH / Math.Tan(Math.Abs(crossAngle));

                if (crossAngle < 0)
                {
                    crossH = -crossH;
                }
                Autodesk.Revit.DB.Line tmpLine = Line.CreateBound(bendPt0, bendPt3);
                try
                {
                    bendPt1 = tmpLine.Evaluate(d / tmpLine.Length, true);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("选择的点间距太近或高度偏移距离过小，请重新选择！");
                    return false;
                }
                bendPt1 = new XYZ(bendPt1.X, bendPt1.Y, bendPt1.Z + crossH);

                tmpLine = Line.CreateBound(bendPt3, bendPt0);

                try
                {
                    bendPt2 = tmpLine.Evaluate(d / tmpLine.Length, true);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("选择的点间距太近或高度偏移距离过小，请重新选择！");
                    return false;
                }
                bendPt2 = tmpLine.Evaluate(d / tmpLine.Length, true);
                bendPt2 = new XYZ(bendPt2.X, bendPt2.Y, bendPt2.Z + crossH);
            }
            else
            {
                #region 求取翻弯过程中长度补偿段的坐标bendpt1&bendpt2
                // Same plan geometry as bendForPipe, except that bendPt2's height is built forward
                // from bendPt1, adding k times the remaining plan distance.
                double alpha = angle2D(bendPt0, bendPt3) * Math.PI / 180;
                double moveLengthPT0 = 0, moveLengthPT3 = 0;
                double deltaX, deltaY;
                double p = 2 * Math.PI;
                double k = (bendPt3.Z - bendPt0.Z) / bendPt0.DistanceTo(bendPt3);

                if (crossAngle > 0)
                {
                    crossAngle = Math.Abs(crossAngle);
                    if (crossAngle + alpha > p)
                    {
                        moveLengthPT0 = Math.Abs(crossH / Math.Sin(Math.Abs(crossAngle + alpha - p)));
                        deltaX = moveLengthPT0 * Math.Cos(crossAngle + alpha - p);
                        deltaY = moveLengthPT0 * Math.Sin(crossAngle + alpha - p);
                    }
                    else
                    {
                        moveLengthPT0 = Math.Abs(crossH / Math.Sin(Math.Abs(crossAngle + alpha)));
                        deltaX = moveLengthPT0 * Math.Cos(crossAngle + alpha);
                        deltaY = moveLengthPT0 * Math.Sin(crossAngle + alpha);
                    }

                    bendPt1 = new XYZ(bendPt0.X + deltaX, bendPt0.Y + deltaY, bendPt0.Z + k * moveLengthPT0 * Math.Cos(crossAngle+ alpha));

                    moveLengthPT3 = bendPt0.DistanceTo(bendPt3) - 2 * moveLengthPT0 * Math.Abs(Math.Cos(crossAngle + alpha));

                    deltaX = moveLengthPT3 * Math.Cos(alpha);
                    deltaY = moveLengthPT3 * Math.Sin(alpha);
                    
                    bendPt2 = new XYZ(bendPt1.X + deltaX, bendPt1.Y + deltaY, bendPt1.Z + k * (bendPt3.DistanceTo(bendPt0) - moveLengthPT0 * Math.Abs(Math.Cos(crossAngle + alpha))));
                }
                else
                {
                    crossAngle = Math.Abs(crossAngle);
                    if (alpha - crossAngle < 0)
                    {
                        moveLengthPT0 = Math.Abs(crossH / Math.Sin(Math.Abs(alpha - crossAngle + p)));
                        deltaX = moveLengthPT0 * Math.Cos(alpha - crossAngle + p);
                        deltaY = moveLengthPT0 * Math.Sin(alpha - crossAngle + p);
                    }
                    else
                    {
                        moveLengthPT0 = Math.Abs(crossH / Math.Sin(Math.Abs(alpha - crossAngle + p)));
                        deltaX = moveLengthPT0 * Math.Cos(alpha - crossAngle);
                        deltaY = moveLengthPT0 * Math.Sin(alpha - crossAngle);
                    }
                    bendPt1 = new XYZ(bendPt0.X + deltaX, bendPt0.Y + deltaY, bendPt0.Z + k * moveLengthPT0 * Math.Abs(Math.Cos(alpha - crossAngle)));

                    moveLengthPT3 = bendPt0.DistanceTo(bendPt3) - 2 * moveLengthPT0 * Math.Abs(Math.Cos(alpha - crossAngle));
                    deltaX = moveLengthPT3 * Math.Cos(alpha);
                    deltaY = moveLengthPT3 * Math.Sin(alpha);

                    bendPt2 = new XYZ(bendPt1.X + deltaX, bendPt1.Y + deltaY, bendPt1.Z + k * (bendPt3.DistanceTo(bendPt0) - moveLengthPT0 * Math.Abs(Math.Cos(alpha - crossAngle))));
                }
                #endregion
            }

            // This transaction has neither a failures preprocessor nor a minimum-length check;
            // Revit's default failure handling applies.
            Transaction tran = new Transaction(doc, " ");

            try
            {

                tran.Start();

                Autodesk.Revit.DB.Options op = new Options();

                // sdtmp ends as the cast of the last geometry object, so it is the duct's solid
                // only when that object is a Solid.
                GeometryElement ge = elem.get_Geometry(op);
                Solid sdtmp = null;
                foreach (GeometryObject go in ge)
                {
                    sdtmp = go as Solid;

                }

                //查找与风管相交的风口等末端
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                // Together the three filters keep only duct terminals whose geometry intersects
                // that solid, excluding the duct itself.
                ElementIntersectsSolidFilter esFilter= new ElementIntersectsSolidFilter(sdtmp);
                collector.WherePasses(esFilter);
                List<ElementId> excludeType = new List<ElementId>();
                excludeType.Add(elem.Id);
                collector.Excluding(excludeType);
                collector.OfCategory(BuiltInCategory.OST_DuctTerminal);

                List<XYZ> pipeAccessoryPt = new List<XYZ>();
                List<FamilySymbol> pipeAccessorySymbol = new List<FamilySymbol>();
                List<XYZ> xyzs = new List<XYZ>();
                List<Element> terminalElems = new List<Element>();
                List<double> deltaZs = new List<double>();
                foreach (Element ductTerminalElem in collector)
                {
                    if (ductTerminalElem.Location as LocationPoint != null)
                    {
                        // Each terminal is recorded once, with its point, facing and symbol, so
                        // creatTerminal can place a new instance of the same type on whichever new
                        // segment passes under it.
                        if (!terminalElems.Exists(delegate (Element s) { return s.Id.IntegerValue == ductTerminalElem.Id.IntegerValue; }))
                        {
                            pipeAccessoryPt.Add((ductTerminalElem.Location as LocationPoint).Point);
                            XYZ tmpPoint=Line.CreateBound(bendPt0, bendPt3).Project((ductTerminalElem.Location as LocationPoint).Point).XYZPoint;
                            deltaZs.Add(tmpPoint.Z - (ductTerminalElem.Location as LocationPoint).Point.Z);
                            FamilyInstance tmpElement = ductTerminalElem as FamilyInstance;
                            FamilySymbol tmpFS = tmpElement.Symbol;

                            xyzs.Add(tmpElement.FacingOrientation);

                            pipeAccessorySymbol.Add(tmpFS);

                            terminalElems.Add(ductTerminalElem);
                        }
                    }

                }

                //下游风管
                ICollection<ElementId> ids = ElementTransformUtils.CopyElement(doc, elem.Id, new XYZ());
                foreach (ElementId id in ids)
                {
                    Element tmpEle = doc.GetElement(id);
                    p5 = tmpEle as Autodesk.Revit.DB.Mechanical.Duct;
                    LocationCurve lc = p5.Location as LocationCurve;

                    Line tmpLine = Line.CreateBound(lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1));

                    if (bendPt0.DistanceTo(lc.Curve.GetEndPoint(0)) < bendPt3.DistanceTo(lc.Curve.GetEndPoint(0)))
                    {
                        lc.Curve = (Curve)Line.CreateBound(bendPt3, lc.Curve.GetEndPoint(1));
                    }
                    else
                    {
                        lc.Curve = (Curve)Line.CreateBound(lc.Curve.GetEndPoint(0), bendPt3);

                    }
                    // Terminals are placed on each copy right after it is trimmed, while the
                    // original duct still exists.
                    creatTerminal(doc, p5, lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1), pipeAccessoryPt, xyzs, pipeAccessorySymbol, terminalElems);
                    break;

                }

                //上游风管
                ids = ElementTransformUtils.CopyElement(doc, elem.Id, new XYZ());
                foreach (ElementId id in ids)
                {
                    Element tmpEle = doc.GetElement(id);
                    p1 = tmpEle as Autodesk.Revit.DB.Mechanical.Duct;
                    LocationCurve lc = p1.Location as LocationCurve;

                    Line tmpLine = Line.CreateBound(lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1));

                    if (bendPt0.DistanceTo(lc.Curve.GetEndPoint(0)) < bendPt3.DistanceTo(lc.Curve.GetEndPoint(0)))
                    {
                        lc.Curve = (Curve)Line.CreateBound(lc.Curve.GetEndPoint(0), bendPt0);

                    }
                    else
                    {
                        lc.Curve = (Curve)Line.CreateBound(bendPt0, lc.Curve.GetEndPoint(1));
                    }
                    creatTerminal(doc, p1, lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1), pipeAccessoryPt, xyzs, pipeAccessorySymbol, terminalElems);
                    break;

                }

                ids = ElementTransformUtils.CopyElement(doc, elem.Id, new XYZ());
                foreach (ElementId id in ids)
                {
                    Element tmpEle = doc.GetElement(id);
                    p2 = tmpEle as Autodesk.Revit.DB.Mechanical.Duct;
                    LocationCurve lc = p2.Location as LocationCurve;
                    Line tmpLine = Line.CreateBound(lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1));
                    lc.Curve = (Curve)Line.CreateBound(bendPt0, bendPt1);
                    creatTerminal(doc, p2, lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1), pipeAccessoryPt, xyzs, pipeAccessorySymbol, terminalElems);
                    break;
                }

                ids = ElementTransformUtils.CopyElement(doc, elem.Id, new XYZ());
                foreach (ElementId id in ids)
                {
                    Element tmpEle = doc.GetElement(id);
                    p3 = tmpEle as Autodesk.Revit.DB.Mechanical.Duct;
                    LocationCurve lc = p3.Location as LocationCurve;
                    Line tmpLine = Line.CreateBound(lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1));
                    lc.Curve = (Curve)Line.CreateBound(bendPt1, bendPt2);
                    creatTerminal(doc, p3, lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1), pipeAccessoryPt, xyzs, pipeAccessorySymbol, terminalElems);
                    break;

                }
                ids = ElementTransformUtils.CopyElement(doc, elem.Id, new XYZ());
                foreach (ElementId id in ids)
                {
                    Element tmpEle = doc.GetElement(id);
                    p4 = tmpEle as Autodesk.Revit.DB.Mechanical.Duct;
                    LocationCurve lc = p4.Location as LocationCurve;
                    Line tmpLine = Line.CreateBound(lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1));
                    lc.Curve = (Curve)Line.CreateBound(bendPt2, bendPt3);
                    creatTerminal(doc, p4, lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1), pipeAccessoryPt, xyzs, pipeAccessorySymbol, terminalElems);
                    break;

                }

                // The original is deleted only after all five copies exist, since each copy is
                // made from it.
                doc.Delete(elem.Id);//先删除


                //获取各风管在翻弯点处的连接件
                Connector cn1 = null;
                foreach (Connector cn in p1.ConnectorManager.Connectors)
                {
                    var origin = cn.Origin;
                    if (origin.DistanceTo(bendPt0)< 0.01)
                    {
                        cn1 = cn;
                        break;
                    }
                }
                Connector cn2 = null;
                Connector cn3 = null;
                foreach (Connector cn in p2.ConnectorManager.Connectors)
                {
                    var origin = cn.Origin;
                    if (origin.DistanceTo(bendPt0) < 0.01)
                    {
                        cn2 = cn;
                    }
                    if (origin.DistanceTo(bendPt1) < 0.01)
                    {
                        cn3 = cn;
                    }
                }
                Connector cn4 = null;
                Connector cn5 = null;
                foreach (Connector cn in p3.ConnectorManager.Connectors)
                {
                    var origin = cn.Origin;
                    if (origin.DistanceTo(bendPt1) < 0.01)
                    {
                        cn4 = cn;
                    }
                    if (origin.DistanceTo(bendPt2) < 0.01)
                    {
                        cn5 = cn;
                    }
                }
                Connector cn6 = null;
                Connector cn7 = null;
                foreach (Connector cn in p4.ConnectorManager.Connectors)
                {
                    var origin = cn.Origin;
                    if (origin.DistanceTo(bendPt2) < 0.01)
                    {
                        cn6 = cn;
                    }
                    if (origin.DistanceTo(bendPt3) < 0.01)
                    {
                        cn7 = cn;
                    }
                }
                Connector cn8 = null;
                foreach (Connector cn in p5.ConnectorManager.Connectors)
                {
                    var origin = cn.Origin;
                    if (origin.DistanceTo(bendPt3) < 0.01)
                    {
                        cn8 = cn;
                        break;
                    }
                }
                // Unlike the pipe version, connectors are first joined directly with ConnectTo and
                // then given elbows; a null connector at any bend point throws and the bend is
                // rolled back.
                cn1.ConnectTo(cn2);
                cn3.ConnectTo(cn4);
                cn5.ConnectTo(cn6);
                cn7.ConnectTo(cn8);
                doc.Create.NewElbowFitting(cn1, cn2);
                doc.Create.NewElbowFitting(cn3, cn4);
                doc.Create.NewElbowFitting(cn5, cn6);
                doc.Create.NewElbowFitting(cn7, cn8);

                tran.Commit();
            }
            catch (Exception ex)
            {
                // The special message is chosen by comparing the exception text with one exact
                // string; any other text gives the generic re-select message.
                if (ex.Message.ToString() == "failed to insert elbow.")
                    MessageBox.Show("风管缺少相应的弯头，无法形成弯道");
                else
                    MessageBox.Show("选择的点不符合要求，请重新选择");
                if (tran.GetStatus() == TransactionStatus.Started)
                    tran.RollBack();
                return false;
            }
            return true;
        }

        //方法3：电缆桥架弯
        private bool bendForCableTray(Document doc, XYZ bendPt0, XYZ bendPt3, Element elem, double crossH, double crossAngle, bool isAvoidVertical)
        {
            // Returns true after a committed bend, and false when the vertical Evaluate fails or
            // any exception occurs inside the transaction.
            Autodesk.Revit.DB.Electrical.CableTray p1 = null, p2 = null, p3 = null, p4 = null, p5 = null;

            XYZ bendPt1=null;
            XYZ bendPt2=null;


            if (isAvoidVertical)
            {
                // Vertical mode: inner points offset / tan(angle) from each end, raised or, for a
                // negative angle, lowered by the offset.
                double d = crossH / Math.Tan(Math.Abs(crossAngle));

                if (crossAngle < 0)
                {
                    crossH = -crossH;
                }
                Autodesk.Revit.DB.Line tmpLine = Line.CreateBound(bendPt0, bendPt3);
                try
                {
                    bendPt1 = tmpLine.Evaluate(d / tmpLine.Length, true);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("选择的点间距太近或高度偏移距离过小，请重新选择！");
                    return false;
                }
                bendPt1 = new XYZ(bendPt1.X, bendPt1.Y, bendPt1.Z + crossH);

                tmpLine = Line.CreateBound(bendPt3, bendPt0);

                try
                {
                    bendPt2 = tmpLine.Evaluate(d / tmpLine.Length, true);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("选择的点间距太近或高度偏移距离过小，请重新选择！");
                    return false;
                }
                bendPt2 = new XYZ(bendPt2.X, bendPt2.Y, bendPt2.Z + crossH);
            }
            else
            {
                #region 求取翻弯过程中长度补偿段的坐标bendpt1&bendpt2
                // Same plan geometry as bendForPipe: legs turned by the angle from the run
                // direction, with a middle segment parallel to the run.
                double alpha = angle2D(bendPt0, bendPt3) * Math.PI / 180;
                double moveLengthPT0 = 0, moveLengthPT3 = 0;
                double deltaX, deltaY;
                double p = 2 * Math.PI;
                double k = (bendPt3.Z - bendPt0.Z) / pointDisToPoint(bendPt0, bendPt3);

                if (crossAngle > 0)
                {
                    crossAngle = Math.Abs(crossAngle);
                    if (crossAngle + alpha > p)
                    {
                        moveLengthPT0 = Math.Abs(crossH / Math.Sin(Math.Abs(crossAngle + alpha - p)));
                        deltaX = moveLengthPT0 * Math.Cos(crossAngle + alpha - p);
                        deltaY = moveLengthPT0 * Math.Sin(crossAngle + alpha - p);
                    }
                    else
                    {
                        moveLengthPT0 = Math.Abs(crossH / Math.Sin(Math.Abs(crossAngle + alpha)));
                        deltaX = moveLengthPT0 * Math.Cos(crossAngle + alpha);
                        deltaY = moveLengthPT0 * Math.Sin(crossAngle + alpha);
                    }

                    bendPt1 = new XYZ(bendPt0.X + deltaX, bendPt0.Y + deltaY, bendPt0.Z + k * moveLengthPT0 * Math.Abs(Math.Cos(crossAngle + alpha)));

                    moveLengthPT3 = pointDisToPoint(bendPt0, bendPt3) - 2 * moveLengthPT0 * Math.Abs(Math.Cos(crossAngle + alpha));

                    deltaX = moveLengthPT3 * Math.Cos(alpha);
                    deltaY = moveLengthPT3 * Math.Sin(alpha);

                    bendPt2 = new XYZ(bendPt1.X + deltaX, bendPt1.Y + deltaY, bendPt3.Z - k * moveLengthPT0 * Math.Abs(Math.Abs(Math.Cos(crossAngle + alpha))));
                }
                else
                {
                    crossAngle = Math.Abs(crossAngle);
                    if (alpha - crossAngle < 0)
                    {
                        moveLengthPT0 = Math.Abs(crossH / Math.Sin(Math.Abs(alpha - crossAngle + p)));
                        deltaX = moveLengthPT0 * Math.Cos(alpha - crossAngle + p);
                        deltaY = moveLengthPT0 * Math.Sin(alpha - crossAngle + p);
                    }
                    else
                    {
                        moveLengthPT0 = Math.Abs(crossH / Math.Sin(Math.Abs(alpha - crossAngle + p)));
                        deltaX = moveLengthPT0 * Math.Cos(alpha - crossAngle);
                        deltaY = moveLengthPT0 * Math.Sin(alpha - crossAngle);
                    }
                    bendPt1 = new XYZ(bendPt0.X + deltaX, bendPt0.Y + deltaY, bendPt0.Z + k * moveLengthPT0 * Math.Abs(Math.Cos(alpha - crossAngle)));

                    moveLengthPT3 = pointDisToPoint(bendPt0, bendPt3) - 2 * moveLengthPT0 * Math.Abs(Math.Cos(alpha - crossAngle));
                    deltaX = moveLengthPT3 * Math.Cos(alpha);
                    deltaY = moveLengthPT3 * Math.Sin(alpha);

                    bendPt2 = new XYZ(bendPt1.X + deltaX, bendPt1.Y + deltaY, bendPt3.Z - k * moveLengthPT0 * Math.Abs(Math.Abs(Math.Cos(crossAngle + alpha))));
                }
                #endregion
            }

            double width;
            try
            {
                width = (elem as Autodesk.Revit.DB.Electrical.CableTray).get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).AsDouble();
            }
            catch (Exception ex)
            {
                //不存在的属性
            }

            Transaction tran = new Transaction(doc, " ");
            try
            {
                // As in bendForPipe, FailureHandler turns any non-warning failure into a rollback
                // and the rolled-back messages are cleared.
                FailureHandlingOptions options = tran.GetFailureHandlingOptions();
                FailureHandler fh = new FailureHandler();
                options.SetFailuresPreprocessor(fh);
                options.SetClearAfterRollback(true);
                tran.SetFailureHandlingOptions(options);

                tran.Start();

                ICollection<ElementId> ids;

                //下游桥架
                ids = ElementTransformUtils.CopyElement(doc, elem.Id, new XYZ());
                Element tmpEle;
                foreach (ElementId id in ids)
                {
                    tmpEle = doc.GetElement(id);
                    p5 = tmpEle as Autodesk.Revit.DB.Electrical.CableTray;
                    LocationCurve lc = p5.Location as LocationCurve;
                    Line tmpLine = Line.CreateBound(lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1));

                    // Same end choice as the pipe version: the copy keeps the original's end on
                    // the far side of bendPt3.
                    if (bendPt0.DistanceTo(lc.Curve.GetEndPoint(0)) < bendPt3.DistanceTo(lc.Curve.GetEndPoint(0)))
                    {
                        lc.Curve = (Curve)Line.CreateBound(bendPt3, lc.Curve.GetEndPoint(1));
                        break;
                    }
                    else
                    {
                        lc.Curve = (Curve)Line.CreateBound(lc.Curve.GetEndPoint(0), bendPt3);
                        break;
                    }

                }

                //上游桥架
                ids = ElementTransformUtils.CopyElement(doc, elem.Id, new XYZ());
                foreach (ElementId id in ids)
                {
                    tmpEle = doc.GetElement(id);
                    p1 = tmpEle as Autodesk.Revit.DB.Electrical.CableTray;
                    LocationCurve lc = p1.Location as LocationCurve;
                    Line tmpLine = Line.CreateBound(lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1));

                    if (bendPt0.DistanceTo(lc.Curve.GetEndPoint(0)) < bendPt3.DistanceTo(lc.Curve.GetEndPoint(0)))
                    {
                        lc.Curve = (Curve)Line.CreateBound(lc.Curve.GetEndPoint(0), bendPt0);
                        break;
                    }
                    else
                    {
                        lc.Curve = (Curve)Line.CreateBound(bendPt0, lc.Curve.GetEndPoint(1));
                        break;
                    }
                }

                //翻弯段1
                ids = ElementTransformUtils.CopyElement(doc, elem.Id, new XYZ());
                foreach (ElementId id in ids)
                {
                    tmpEle = doc.GetElement(id);
                    p2 = tmpEle as Autodesk.Revit.DB.Electrical.CableTray;
                    LocationCurve lc = p2.Location as LocationCurve;
                    Line tmpLine = Line.CreateBound(lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1));
                    lc.Curve = (Curve)Line.CreateBound(bendPt0, bendPt1);
                    break;
                }
                //翻弯段2
                ids = ElementTransformUtils.CopyElement(doc, elem.Id, new XYZ());
                foreach (ElementId id in ids)
                {
                    tmpEle = doc.GetElement(id);
                    p3 = tmpEle as Autodesk.Revit.DB.Electrical.CableTray;
                    LocationCurve lc = p3.Location as LocationCurve;
                    Line tmpLine = Line.CreateBound(lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1));
                    lc.Curve = (Curve)Line.CreateBound(bendPt1, bendPt2);
                    break;
                }
                //翻弯段3
                ids = ElementTransformUtils.CopyElement(doc, elem.Id, new XYZ());
                foreach (ElementId id in ids)
                {
                    tmpEle = doc.GetElement(id);
                    p4 = tmpEle as Autodesk.Revit.DB.Electrical.CableTray;
                    LocationCurve lc = p4.Location as LocationCurve;
                    Line tmpLine = Line.CreateBound(lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1));
                    lc.Curve = (Curve)Line.CreateBound(bendPt2, bendPt3);
                    break;
                }

                //删除母线
                doc.Delete(elem.Id);


                //分别获取各段在翻弯点处的连接件，在这些点上放弯头
                Connector lastConnector = null;
                XYZ xyz;
                foreach (Connector conn in p1.ConnectorManager.Connectors)
                {
                    xyz = conn.Origin;
                    if (xyz.DistanceTo(bendPt0) < 0.01)
                    {
                        lastConnector = conn;
                        break;
                    }

                }

                Connector dbPt0PassElem = null, dbPt1PassElem = null;
                foreach (Connector conn in p2.ConnectorManager.Connectors)
                {
                    xyz = conn.Origin;
                    if (xyz.DistanceTo(bendPt0) < 0.01)
                    {
                        dbPt0PassElem = conn;
                    }
                    if (xyz.DistanceTo(bendPt1) < 0.01)
                    {
                        dbPt1PassElem = conn;
                    }
                }

                Connector dbPt0PassElem1 = null, dbPt1PassElem1 = null;
                foreach (Connector conn in p3.ConnectorManager.Connectors)
                {
                    xyz = conn.Origin;
                    if (xyz.DistanceTo(bendPt1) < 0.01)
                    {
                        dbPt0PassElem1 = conn;
                    }
                    if (xyz.DistanceTo(bendPt2) < 0.01)
                    {
                        dbPt1PassElem1 = conn;
                    }
                }

                Connector dbPt0PassElem2 = null, dbPt1PassElem2 = null;
                foreach (Connector conn in p4.ConnectorManager.Connectors)
                {
                    xyz = conn.Origin;
                    if (xyz.DistanceTo(bendPt2) < 0.01)
                    {
                        dbPt0PassElem2 = conn;
                    }
                    if (xyz.DistanceTo(bendPt3) < 0.01)
                    {
                        dbPt1PassElem2 = conn;
                    }
                }

                Connector lastConnector1 = null;
                foreach (Connector conn in p5.ConnectorManager.Connectors)
                {
                    xyz = conn.Origin;
                    if (xyz.DistanceTo(bendPt3) < 0.01)
                    {
                        lastConnector1 = conn;
                        break;
                    }
                }

                //创建弯头
                doc.Create.NewElbowFitting(lastConnector, dbPt0PassElem);
                // Four elbows, one at each bend point, in upstream-to-downstream order.
                doc.Create.NewElbowFitting(dbPt1PassElem, dbPt0PassElem1);
                doc.Create.NewElbowFitting(dbPt1PassElem1, dbPt0PassElem2);
                doc.Create.NewElbowFitting(dbPt1PassElem2, lastConnector1);

                tran.Commit();
            }
            catch (Exception ex)
            {
                MessageBox.Show("选点不符合要求，请重新选择");
                tran.RollBack();
                return false;
            }
            return true;
        }
        //方法4：电线管翻弯
        private bool bendForConduit(Document doc, XYZ bendPt0, XYZ bendPt3, Element elem, double crossH, double crossAngle, bool isAvoidVertical)
        {
            // Returns true after a committed bend, and false on a failed vertical Evaluate or an
            // exception; a failed length check shows a message and still returns true.
            Autodesk.Revit.DB.Electrical.Conduit p1 = null, p2 = null, p3 = null, p4 = null, p5 = null;

            XYZ bendPt1=null;
            XYZ bendPt2=null;


            if (isAvoidVertical)
            {
                // Vertical mode as in the other bend methods: inner points offset / tan(angle)
                // from each end, shifted up or down by the offset.
                double d = crossH / Math.Tan(Math.Abs(crossAngle));

                if (crossAngle < 0)
                {
                    crossH = -crossH;
                }
                Autodesk.Revit.DB.Line tmpLine = Line.CreateBound(bendPt0, bendPt3);
                try
                {
                    bendPt1 = tmpLine.Evaluate(d / tmpLine.Length, true);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("选择的点间距太近或高度偏移距离过小，请重新选择！");
                    return false;
                }
                bendPt1 = new XYZ(bendPt1.X, bendPt1.Y, bendPt1.Z + crossH);

                tmpLine = Line.CreateBound(bendPt3, bendPt0);

                try
                {
                    bendPt2 = tmpLine.Evaluate(d / tmpLine.Length, true);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("选择的点间距太近或高度偏移距离过小，请重新选择！");
                    return false;
                }
                bendPt2 = tmpLine.Evaluate(d / tmpLine.Length, true);
                bendPt2 = new XYZ(bendPt2.X, bendPt2.Y, bendPt2.Z + crossH);
            }
            else
            {
                #region 求取翻弯过程中长度补偿段的坐标bendpt1&bendpt2
                // Plan geometry as in bendForPipe, with both inner heights derived from k and the
                // legs' plan reach.
                double alpha = angle2D(bendPt0, bendPt3) * Math.PI / 180;
                double moveLengthPT0 = 0, moveLengthPT3 = 0;
                double deltaX, deltaY;
                double p = 2 * Math.PI;
                double k = (bendPt3.Z - bendPt0.Z) / pointDisToPoint(bendPt0, bendPt3);

                if (crossAngle > 0)
                {
                    crossAngle = Math.Abs(crossAngle);
                    if (crossAngle + alpha > p)
                    {
                        moveLengthPT0 = Math.Abs(crossH / Math.Sin(Math.Abs(crossAngle + alpha - p)));
                        deltaX = moveLengthPT0 * Math.Cos(crossAngle + alpha - p);
                        deltaY = moveLengthPT0 * Math.Sin(crossAngle + alpha - p);
                    }
                    else
                    {
                        moveLengthPT0 = Math.Abs(crossH / Math.Sin(Math.Abs(crossAngle + alpha)));
                        deltaX = moveLengthPT0 * Math.Cos(crossAngle + alpha);
                        deltaY = moveLengthPT0 * Math.Sin(crossAngle + alpha);
                    }

                    bendPt1 = new XYZ(bendPt0.X + deltaX, bendPt0.Y + deltaY, bendPt0.Z + k * moveLengthPT0 * Math.Abs(Math.Cos(crossAngle + alpha)));

                    moveLengthPT3 = pointDisToPoint(bendPt0, bendPt3) - 2 * moveLengthPT0 * Math.Abs(Math.Cos(crossAngle + alpha));

                    deltaX = moveLengthPT3 * Math.Cos(alpha);
                    deltaY = moveLengthPT3 * Math.Sin(alpha);

                    bendPt2 = new XYZ(bendPt1.X + deltaX, bendPt1.Y + deltaY, bendPt3.Z - k * moveLengthPT0 * Math.Abs(Math.Abs(Math.Cos(crossAngle + alpha))));
                }
                else
                {
                    crossAngle = Math.Abs(crossAngle);
                    if (alpha - crossAngle < 0)
                    {
                        moveLengthPT0 = Math.Abs(crossH / Math.Sin(Math.Abs(alpha - crossAngle + p)));
                        deltaX = moveLengthPT0 * Math.Cos(alpha - crossAngle + p);
                        deltaY = moveLengthPT0 * Math.Sin(alpha - crossAngle + p);
                    }
                    else
                    {
                        moveLengthPT0 = Math.Abs(crossH / Math.Sin(Math.Abs(alpha - crossAngle + p)));
                        deltaX = moveLengthPT0 * Math.Cos(alpha - crossAngle);
                        deltaY = moveLengthPT0 * Math.Sin(alpha - crossAngle);
                    }
                    bendPt1 = new XYZ(bendPt0.X + deltaX, bendPt0.Y + deltaY, bendPt0.Z + k * moveLengthPT0 * Math.Abs(Math.Cos(alpha - crossAngle)));

                    moveLengthPT3 = pointDisToPoint(bendPt0, bendPt3) - 2 * moveLengthPT0 * Math.Abs(Math.Cos(alpha - crossAngle));
                    deltaX = moveLengthPT3 * Math.Cos(alpha);
                    deltaY = moveLengthPT3 * Math.Sin(alpha);

                    bendPt2 = new XYZ(bendPt1.X + deltaX, bendPt1.Y + deltaY, bendPt3.Z - k * moveLengthPT0 * Math.Abs(Math.Abs(Math.Cos(crossAngle + alpha))));
                }
                #endregion
            }

            double OD=0;
            try
            {
                OD = (elem as Autodesk.Revit.DB.Electrical.Conduit).get_Parameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM).AsDouble();
            }
            catch (Exception ex)
            {
                // If the diameter cannot be read it becomes 0, so the length check then only
                // requires positive segment lengths.
                OD = 0;
            }
  
            Transaction tran = new Transaction(doc, " ");
            try
            {
                //判断起终点与前置点距离是否足够
                if (check4BendPtsIfReasonable(doc, bendPt0, bendPt1, bendPt2, bendPt3, OD, 3))
                {
                    // With factor 3 each new segment must be longer than three conduit diameters.
                    // Example: diameter 0.1 needs every segment above 0.3.
                    tran.Start();

                    ICollection<ElementId> ids;

                    //下游线管
                    ids = ElementTransformUtils.CopyElement(doc, elem.Id, new XYZ());
                    Element tmpEle;
                    foreach (ElementId id in ids)
                    {
                        tmpEle = doc.GetElement(id);
                        p5 = tmpEle as Autodesk.Revit.DB.Electrical.Conduit;
                        LocationCurve lc = p5.Location as LocationCurve;
                        Line tmpLine = Line.CreateBound(lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1));

                        // The downstream copy keeps the original's end on the far side of bendPt3,
                        // decided by which bend point the original's first end is nearer to.
                        if (bendPt0.DistanceTo(lc.Curve.GetEndPoint(0)) < bendPt3.DistanceTo(lc.Curve.GetEndPoint(0)))
                        {
                            lc.Curve = (Curve)Line.CreateBound(bendPt3, lc.Curve.GetEndPoint(1));
                            break;
                        }
                        else
                        {
                            lc.Curve = (Curve)Line.CreateBound(lc.Curve.GetEndPoint(0), bendPt3);
                            break;
                        }

                    }

                    //上游线管
                    ids = ElementTransformUtils.CopyElement(doc, elem.Id, new XYZ());
                    foreach (ElementId id in ids)
                    {
                        tmpEle = doc.GetElement(id);
                        p1 = tmpEle as Autodesk.Revit.DB.Electrical.Conduit;
                        LocationCurve lc = p1.Location as LocationCurve;
                        Line tmpLine = Line.CreateBound(lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1));

                        if (bendPt0.DistanceTo(lc.Curve.GetEndPoint(0)) < bendPt3.DistanceTo(lc.Curve.GetEndPoint(0)))
                        {
                            lc.Curve = (Curve)Line.CreateBound(lc.Curve.GetEndPoint(0), bendPt0);
                            break;
                        }
                        else
                        {
                            lc.Curve = (Curve)Line.CreateBound(bendPt0, lc.Curve.GetEndPoint(1));
                            break;
                        }
                    }

                    //翻弯段1
                    ids = ElementTransformUtils.CopyElement(doc, elem.Id, new XYZ());
                    foreach (ElementId id in ids)
                    {
                        tmpEle = doc.GetElement(id);
                        p2 = tmpEle as Autodesk.Revit.DB.Electrical.Conduit;
                        LocationCurve lc = p2.Location as LocationCurve;
                        Line tmpLine = Line.CreateBound(lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1));
                        lc.Curve = (Curve)Line.CreateBound(bendPt0, bendPt1);
                        break;
                    }
                    //翻弯段2
                    ids = ElementTransformUtils.CopyElement(doc, elem.Id, new XYZ());
                    foreach (ElementId id in ids)
                    {
                        tmpEle = doc.GetElement(id);
                        p3 = tmpEle as Autodesk.Revit.DB.Electrical.Conduit;
                        LocationCurve lc = p3.Location as LocationCurve;
                        Line tmpLine = Line.CreateBound(lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1));
                        lc.Curve = (Curve)Line.CreateBound(bendPt1, bendPt2);
                        break;
                    }
                    //翻弯段3
                    ids = ElementTransformUtils.CopyElement(doc, elem.Id, new XYZ());
                    foreach (ElementId id in ids)
                    {
                        tmpEle = doc.GetElement(id);
                        p4 = tmpEle as Autodesk.Revit.DB.Electrical.Conduit;
                        LocationCurve lc = p4.Location as LocationCurve;
                        Line tmpLine = Line.CreateBound(lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1));
                        lc.Curve = (Curve)Line.CreateBound(bendPt2, bendPt3);
                        break;
                    }

                    //删除母线
                    doc.Delete(elem.Id);


                    //分别获取各段在翻弯点处的连接件，在这些点上放弯头
                    Connector lastConnector = null;
                    XYZ xyz;
                    foreach (Connector conn in p1.ConnectorManager.Connectors)
                    {
                        xyz = conn.Origin;
                        if (xyz.DistanceTo(bendPt0) < 0.01)
                        {
                            lastConnector = conn;
                            break;
                        }

                    }

                    Connector dbPt0PassElem = null, dbPt1PassElem = null;
                    foreach (Connector conn in p2.ConnectorManager.Connectors)
                    {
                        xyz = conn.Origin;
                        if (xyz.DistanceTo(bendPt0) < 0.01)
                        {
                            dbPt0PassElem = conn;
                        }
                        if (xyz.DistanceTo(bendPt1) < 0.01)
                        {
                            dbPt1PassElem = conn;
                        }
                    }

                    Connector dbPt0PassElem1 = null, dbPt1PassElem1 = null;
                    foreach (Connector conn in p3.ConnectorManager.Connectors)
                    {
                        xyz = conn.Origin;
                        if (xyz.DistanceTo(bendPt1) < 0.01)
                        {
                            dbPt0PassElem1 = conn;
                        }
                        if (xyz.DistanceTo(bendPt2) < 0.01)
                        {
                            dbPt1PassElem1 = conn;
                        }
                    }

                    Connector dbPt0PassElem2 = null, dbPt1PassElem2 = null;
                    foreach (Connector conn in p4.ConnectorManager.Connectors)
                    {
                        xyz = conn.Origin;
                        if (xyz.DistanceTo(bendPt2) < 0.01)
                        {
                            dbPt0PassElem2 = conn;
                        }
                        if (xyz.DistanceTo(bendPt3) < 0.01)
                        {
                            dbPt1PassElem2 = conn;
                        }
                    }

                    Connector lastConnector1 = null;
                    foreach (Connector conn in p5.ConnectorManager.Connectors)
                    {
                        xyz = conn.Origin;
                        if (xyz.DistanceTo(bendPt3) < 0.01)
                        {
                            lastConnector1 = conn;
                            break;
                        }
                    }

                    //创建弯头
                    doc.Create.NewElbowFitting(lastConnector, dbPt0PassElem);
                    // Elbows at bendPt1 and bendPt2 join the sloped legs to the shifted middle
                    // segment.
                    doc.Create.NewElbowFitting(dbPt1PassElem, dbPt0PassElem1);
                    doc.Create.NewElbowFitting(dbPt1PassElem1, dbPt0PassElem2);
                    doc.Create.NewElbowFitting(dbPt1PassElem2, lastConnector1);

                    tran.Commit();
                }
                else
                {
                    MessageBox.Show("选择的点间距太小，请重新选择！");
                }
            }
            catch (Exception ex)
            {
                // The conduit-specific message is chosen by an exact text comparison with the
                // exception message.
                if (ex.Message.ToString() == "failed to insert elbow.")
                    MessageBox.Show("线管缺少相应的弯头，无法形成弯道");
                else
                    MessageBox.Show("选择的点不符合要求，请重新选择");
                if (tran.GetStatus() == TransactionStatus.Started)
                    tran.RollBack();
                return false;
            }
            return true;
        }

        //检查翻弯点距离的合理性
        private bool check4BendPtsIfReasonable(Document doc, XYZ bendPt0, XYZ bendPt1, XYZ bendPt2, XYZ bendPt3, double R, double k)
        {
            // Distances here are 3D, unlike pointDisToPoint. Example: segments 0.25, 6.5 and 0.25
            // long with R 0.2 pass with k 1 (limit 0.2) but fail with k 3 (limit 0.6).
            if(bendPt0.DistanceTo(bendPt1)>k*R && bendPt1.DistanceTo(bendPt2)>k*R && bendPt2.DistanceTo(bendPt3)>k*R)
            {
                return true;
            }
            return false;
        }

        //清除阀门两侧的弯头
        private void delValveSideFitting(Document doc, Element elem)
        {
            FamilyInstance fa = elem as FamilyInstance;
            MEPModel mepModel = fa.MEPModel;


            Connector cs1 = null;
            Connector cs2 = null;
            int TheCount = 0;
            // The first connector becomes cs1 and each later one overwrites cs2, so for a two-port
            // accessory they are its two ends.
            foreach (Connector conn in mepModel.ConnectorManager.Connectors)
            {
                if (TheCount == 0)
                {
                    cs1 = conn;
                }
                else
                {
                    cs2 = conn;
                }
                TheCount++;
            }



            // The ray is cast from the point that Evaluate(-1.0, false) gives on the cs1–cs2 line,
            // in the direction of cs2; every hit is checked below against the two connector
            // positions.
            XYZ SP = Line.CreateBound(cs1.Origin, cs2.Origin).Evaluate(-1.0, false);
            XYZ EP = cs2.Origin;
            ReferenceIntersector RI = new ReferenceIntersector(RayView(doc));
             
            IList<ReferenceWithContext> refers = RI.Find(SP, EP - SP);
            List<Element> terminalElems = new List<Element>();
            List<XYZ> pipeAccessoryPt = new List<XYZ>();
            List<ElementId> delid = new List<ElementId>();
            foreach (ReferenceWithContext refM in refers)
            {
                Reference refer = refM.GetReference();//Reference对象
                Element elemFitting = doc.GetElement(refer);//管件图元

                // Only pipe fittings with a connector within 0.01 of either accessory connector
                // are marked; the id lists make sure no fitting is examined or deleted twice.
                if (elemFitting.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                {
                    if (!terminalElems.Exists(delegate (Element s) { return s.Id.IntegerValue == elemFitting.Id.IntegerValue; }))
                    {
                        terminalElems.Add(elemFitting);

                        FamilyInstance elemFittingFI = elemFitting as FamilyInstance;

                        MEPModel mepM = elemFittingFI.MEPModel;
                        foreach (Connector cs in mepM.ConnectorManager.Connectors)
                        {
                            if (cs1.Origin.DistanceTo(cs.Origin) < 0.01)
                            {

                                if (!delid.Exists(delegate (ElementId s) { return s.IntegerValue == elemFitting.Id.IntegerValue; }))
                                    delid.Add(elemFitting.Id);
                            }

                            if (cs2.Origin.DistanceTo(cs.Origin) < 0.01)
                            {
                                if (!delid.Exists(delegate (ElementId s) { return s.IntegerValue == elemFitting.Id.IntegerValue; }))
                                    delid.Add(elemFitting.Id);
                            }
                        }
                    }
                }
               
            }

            // Deletion waits until every hit has been examined.
            foreach (ElementId d in delid)
            {
                doc.Delete(d);
            }


        }

        //创建风管的静压口、风口、散流器等附件
        private void creatTerminal(Document doc,Autodesk.Revit.DB.Mechanical.Duct duct,XYZ ductPt0, XYZ ductPt1, List<XYZ> terminalPt, List<XYZ> facingXYZ, List<FamilySymbol> terminalFS, List<Element> terminalElems)
        {
            // The plan test has no tolerance: a terminal passes only when its distances to the two
            // ends add up to no more than the segment's plan length.
            for (int i = 0; i < terminalPt.Count; i++)
            {
                //只处理位于当前风管段上的末端
                if (pointDisToPoint(ductPt0, terminalPt[i]) + pointDisToPoint(ductPt1, terminalPt[i]) > pointDisToPoint(ductPt0, ductPt1))
                {
                    continue;
                }
                else
                {
                    // deltaZ is the segment's rise from its first end at the terminal, by plan
                    // distance. Example: ends at Z 3 and Z 4, 10 apart, with the terminal 5 from
                    // the first end give 0.5, added to the terminal's stored height.
                    double deltaZ = pointDisToPoint(ductPt0, terminalPt[i]) * (ductPt1.Z - ductPt0.Z) / pointDisToPoint(ductPt0, ductPt1);
                    
                    FamilyInstance dtmp = doc.Create.NewFamilyInstance(new XYZ(terminalPt[i].X, terminalPt[i].Y, terminalPt[i].Z+ deltaZ), terminalFS[i], Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                    // The new terminal is connected to this new segment, since the original duct
                    // is deleted after all copies are made.
                    MechanicalUtils.ConnectAirTerminalOnDuct(doc, dtmp.Id, duct.Id);
                }
            }
        }

        //获取翻弯范围内的管附件的附加节点的两个Connector
        private void getNearFittingConnector(Document doc, Element elem, BuiltInCategory bic,Line aixs ,double roAngle, ref Connector  c0, ref Connector c1)
        {
            FamilyInstance elemF = elem as FamilyInstance;
            MEPModel mepModel = elemF.MEPModel;

    
            Connector cs1 = null;
            Connector cs2 = null;
            int TheCount = 0;
            // As in delValveSideFitting, cs1 is the first connector and cs2 the last one.
            foreach (Connector conn in mepModel.ConnectorManager.Connectors)
            {
                if (TheCount == 0)
                {
                    cs1 = conn;
                }
                else
                {
                    cs2 = conn;
                }
                TheCount++;
            }

            XYZ SP = Line.CreateBound(cs1.Origin, cs2.Origin).Evaluate(-1.0, false);
            XYZ EP = cs2.Origin;
            ReferenceIntersector RI = new ReferenceIntersector(RayView(doc));

            // The ray runs through the accessory's connector line; hits are filtered by category
            // and connector position below.
            IList<ReferenceWithContext> refers = RI.Find(SP, EP - SP);
            List<Element> terminalElems = new List<Element>();
            List<XYZ> pipeAccessoryPt = new List<XYZ>();
            foreach (ReferenceWithContext refM in refers)
            {
                Reference refer = refM.GetReference();//Reference对象
                Element elemFitting = doc.GetElement(refer);//管件图元

                // Only hits of the requested category are considered, each element once.
                if (elemFitting.Category.Id.IntegerValue == (int)bic)
                {
                    if (!terminalElems.Exists(delegate (Element s) { return s.Id.IntegerValue == elemFitting.Id.IntegerValue; }))
                    {
                        terminalElems.Add(elemFitting);

                        FamilyInstance elemFittingFI = elemFitting as FamilyInstance;

                        MEPModel mepM = elemFittingFI.MEPModel;
                        foreach (Connector cs in mepM.ConnectorManager.Connectors)
                        {
                            // When a fitting sits on cs1, c0 becomes the last of its connectors
                            // not at cs1, the far port of a two-port fitting, and the fitting is
                            // rotated about the accessory's axis by the same angle.
                            if (cs1.Origin.DistanceTo(cs.Origin) < 0.01)
                            {
                                foreach (Connector conn in (elemFitting as FamilyInstance).MEPModel.ConnectorManager.Connectors)
                                {
                                    if (conn.Origin.DistanceTo(cs1.Origin) <0.01)
                                        continue;
                                    else
                                        c0 = conn;
                                }

                                //旋转到共线
                                elemFitting.Location.Rotate(aixs, roAngle);


                            }
                            
                            // The same for a fitting on cs2, which gives c1.
                            if (cs2.Origin.DistanceTo(cs.Origin) <0.01)
                            {
                                foreach (Connector conn in (elemFitting as FamilyInstance).MEPModel.ConnectorManager.Connectors)
                                {
                                    if (conn.Origin.DistanceTo(cs2.Origin) < 0.01)
                                        continue;
                                    else
                                        c1 = conn;
                                }
                                elemFitting.Location.Rotate(aixs, roAngle);

                                
                            }
                            
                        }
                    }
                }
                // The search stops as soon as both sides have a fitting connector.
                if (c0 != null && c1 != null)
                    break;    
            }

            // Sides without a fitting fall back to the accessory's own connectors, so the caller
            // always receives two connectors.
            if (c0 == null && c1 == null)
            {
                c0 = cs1;
                c1 = cs2;
                return;
            }
            else if (c0 == null && c1 != null)
            {
                c0 = cs1;
                return;
            }
            else if (c0 != null && c1 == null)
            {
                c1 = cs2;
                return;
            }
            else
                return;
        }
        

        /// <summary>
        /// ReferenceIntersector needs a 3D view: the active view when it is one, else the
        /// document's first 3D view that is not a template. Without any, the constructor throws.
        /// </summary>
        private static View3D RayView(Document doc)
        {
            return doc.ActiveView as View3D ?? new FilteredElementCollector(doc).OfClass(typeof(View3D)).Cast<View3D>().FirstOrDefault(v => !v.IsTemplate);
        }

        //查找翻弯范围内的管道及阀门，合并管道
        private void findAndDealValve(Document doc,XYZ bendPt0, XYZ bendPt3, int selectEleID0, int selectEleID1,ref Element elem, ref List<XYZ> pipeAccessoryPt, ref List<FamilySymbol> pipeAccessorySymbol,ref List<Element> pipeAccessoryElems)
        {
            List<XYZ> isParallelLineXYZStand = new List<XYZ>();


            // Runs only when the start and end were picked on different pipes; for a single pipe
            // elem and the lists stay as they are.
            if (selectEleID0 != selectEleID1)
            {
                ReferenceIntersector RI = new ReferenceIntersector(RayView(doc));
                // A ray from the start point toward the end point collects everything it hits in
                // that 3D view. Hits past bendPt3 are filtered below by the on-segment test.
                IList<ReferenceWithContext> refers = RI.Find(bendPt0, bendPt3 - bendPt0);
                // p holds the pipes to be merged and isParallelLineXYZ their end points, two per
                // pipe.
                List<Autodesk.Revit.DB.Plumbing.Pipe> p = new List<Autodesk.Revit.DB.Plumbing.Pipe>();
                List<XYZ> isParallelLineXYZ = new List<XYZ>();
                foreach (ReferenceWithContext refM in refers)
                {
                    Reference refer = refM.GetReference();
                    Element elemPipe = doc.GetElement(refer);
                    Autodesk.Revit.DB.Plumbing.Pipe pipeM = elemPipe as Autodesk.Revit.DB.Plumbing.Pipe;

                    if (pipeM != null)
                    {
                        LocationCurve lc = pipeM.Location as LocationCurve;


                        //管道任一端点位于翻弯范围内
                        if (!(pointDisToPoint(bendPt0, lc.Curve.GetEndPoint(0)) + pointDisToPoint(bendPt3, lc.Curve.GetEndPoint(0)) > pointDisToPoint(bendPt0, bendPt3)) || !(pointDisToPoint(bendPt0, lc.Curve.GetEndPoint(1)) + pointDisToPoint(bendPt3, lc.Curve.GetEndPoint(1)) > pointDisToPoint(bendPt0, bendPt3)))
                        {
                            // A pipe is kept when at least one of its ends lies in plan on the
                            // segment from bendPt0 to bendPt3 (distances adding up to no more than
                            // the segment length), and each pipe is added once by id.
                            if (!p.Exists(delegate (Autodesk.Revit.DB.Plumbing.Pipe s) { return s.Id.IntegerValue == pipeM.Id.IntegerValue; }))
                            {
                                p.Add(pipeM);
                                isParallelLineXYZ.Add(lc.Curve.GetEndPoint(0));
                                isParallelLineXYZ.Add(lc.Curve.GetEndPoint(1));
                            }

                        }
                    }

                    // Elements with this category id are kept as accessories when their point lies
                    // on the bend segment in plan, stored in hit order with their point and
                    // symbol.
                    if (elemPipe.Category.Id.IntegerValue == -2008055)
                    {
                        if (!pipeAccessoryElems.Exists(delegate (Element s) { return s.Id.IntegerValue == elemPipe.Id.IntegerValue; }))
                        {
                            LocationPoint lp = elemPipe.Location as LocationPoint;


                            //管附件位于翻弯范围内
                            if (!(pointDisToPoint(bendPt0, lp.Point) + pointDisToPoint(bendPt3, lp.Point) > pointDisToPoint(bendPt0, bendPt3)))
                            {
                                pipeAccessoryElems.Add(elemPipe);
                                pipeAccessoryPt.Add(lp.Point);
                                FamilyInstance fi = elemPipe as FamilyInstance;

                                isParallelLineXYZStand.Add(fi.FacingOrientation);
                                pipeAccessorySymbol.Add(fi.Symbol);
                            }
                        }
                    }


                }

                //判断合并后管道的起点/终点
                XYZ EndBend0 = null;
                XYZ EndBend1 = null;

                // The comparison returns −1 when x is farther from bendPt0 than y and 0 otherwise;
                // the code after it reads the first entries as candidate ends.
                isParallelLineXYZ.Sort(delegate (XYZ x, XYZ y)
                {

                    if (x.DistanceTo(bendPt0) > y.DistanceTo(bendPt0)) return -1;
                    return 0;
                });

                // If the first entry lies in bendPt3's plan direction from bendPt0 (within 2°), it
                // becomes the far end, and the near end is the first later entry whose direction
                // differs by more than 2° and less than 182°; otherwise the first two entries are
                // used. Example: bendPt3 at 0° with entries at 0.5° and 180° gives far and near
                // ends.
                if (Math.Abs(angle2D(bendPt0, isParallelLineXYZ[0])-angle2D(bendPt0,bendPt3))< 2 || Math.Abs(angle2D(bendPt0, isParallelLineXYZ[0]) - angle2D(bendPt0, bendPt3)) > 359)
                {
                    EndBend1 = isParallelLineXYZ[0];
                    for (int i = 1; i < isParallelLineXYZ.Count; i++)
                    {
                        if (Math.Abs(angle2D(bendPt0, isParallelLineXYZ[i]) - angle2D(bendPt0, bendPt3)) > 2 && Math.Abs(angle2D(bendPt0, isParallelLineXYZ[i]) - angle2D(bendPt0, bendPt3)) < 182)
                        {
                            EndBend0 = isParallelLineXYZ[i];
                            break;
                        }
                    }

                }
                else
                {
                    EndBend0 = isParallelLineXYZ[0];
                    EndBend1 = isParallelLineXYZ[1];
                }
                
                //用一根管道替换翻弯范围内的管道
                Transaction t = new Transaction(doc, "sdfsf");
                t.Start();


                // The merged pipe is a copy of the first collected pipe redrawn from EndBend0 to
                // EndBend1; it is returned through elem so the bend works on it, and every
                // collected pipe is then deleted.
                ICollection<ElementId> ids = ElementTransformUtils.CopyElement(doc, p[0].Id, new XYZ());
                Element tmpEle = null;
                foreach (ElementId id in ids)
                {
                    tmpEle = doc.GetElement(id);
                    Autodesk.Revit.DB.Plumbing.Pipe pipeTmp1 = tmpEle as Autodesk.Revit.DB.Plumbing.Pipe;
                    LocationCurve lc = pipeTmp1.Location as LocationCurve;
                    lc.Curve = (Curve)Line.CreateBound(EndBend0, EndBend1);
                    elem = tmpEle;
                }


                for (int i = 0; i < p.Count; i++)
                {
                    doc.Delete(p[i].Id);
                }
                t.Commit();
            }
        }

        //距离计算
        private double pointDisToPoint(XYZ pt0, XYZ pt1)
        {
            // Plan distance only, with Z ignored: (0,0,0) to (3,4,9) gives 5.
            return Math.Pow(Math.Pow(pt0.X - pt1.X, 2) + Math.Pow(pt0.Y - pt1.Y, 2), 0.5);
        }

        //角度计算
        private double angle2D(XYZ pt1, XYZ pt2)
        {
            // Returns the plan direction from pt1 to pt2 in degrees within [0, 360). Axis
            // directions are set exactly; otherwise the arctangent is shifted by quadrant: (−1, 1)
            // gives −45 + 180 = 135 and (1, −1) gives −45 + 360 = 315. Points that coincide in
            // plan reach Math.Atan with 0/0 and give NaN.
            double deltaX = pt2.X - pt1.X; double deltaY = pt2.Y - pt1.Y; double angleRe = 0;
            //特殊情况处理
            if (deltaY == 0 && deltaX > 0)
            {
                angleRe = 0;
            }
            else if (deltaY == 0 && deltaX < 0)
            {
                angleRe = 180;
            }
            else if (deltaX == 0 && deltaY > 0)
            {
                angleRe = 90;
            }
            else if (deltaX == 0 && deltaY < 0)
            {
                angleRe = 270;
            }
            //一般情况处理
            else
            {
                angleRe = Math.Atan(deltaY / deltaX) * 180 / Math.PI;
                //第一象限
                if (deltaX > 0 && deltaY > 0)
                {
                    ;
                }
                //第二象限，第三象限
                else if ((deltaX < 0 && deltaY > 0) || (deltaX < 0 && deltaY < 0))
                {
                    angleRe = 180 + angleRe;

                }
                //第四象限
                else if ((deltaX > 0 && deltaY < 0))
                {
                    angleRe = 360 + angleRe;
                }
            }
            return angleRe;
        }

        /***
        * 判断点在线的哪侧
        * Param:pt,pt1,pt2
        * Return:L，R，OL   L代表左侧，R代表右侧，OL代表在线上
        */
        public string PointOnLineWhichSide2D(XYZ pt, XYZ pt1, XYZ pt2)
        {
            double A = pt2.X - pt1.X;
            double B = pt2.Y - pt1.Y;
            double C = 0;
            // C is the negated plan cross product of pt1→pt2 and pt1→pt. For pt1 (0,0) and pt2
            // (1,0) it equals −pt.Y, so (0,1) gives −1, "L", and (0,−1) gives 1, "R". Because C <
            // 0 is tested first, a tiny negative C returns "L" rather than "OL".
            C = B * pt.X - A * pt.Y + pt2.X * pt1.Y - pt1.X * pt2.Y;

            if (C < 0)
                return "L";
            else if (Math.Abs(C) < 0.001)
                return "OL";
            else
                return "R";
        }

        //线_线相交点
        private XYZ LineCrossLine2D(Curve line1, Curve line2, ref int intersectionFlag)
        {
            XYZ pHZPoint0 = new XYZ();

            // The denominator is the plan cross product of the two directions; below 0.001 in size
            // the lines count as parallel, the flag becomes 0 and the zero point is returned.
            double Denominator = (line2.GetEndPoint(1).X - line2.GetEndPoint(0).X) * (line1.GetEndPoint(1).Y - line1.GetEndPoint(0).Y) - (line1.GetEndPoint(1).X - line1.GetEndPoint(0).X) * (line2.GetEndPoint(1).Y - line2.GetEndPoint(0).Y);

            double Numerator1 = 0;
            double Numerator2 = 0;

            if (Math.Abs(Denominator) < 0.001)
            {
                intersectionFlag = 0;
            }
            else
            {
                Numerator1 = (line2.GetEndPoint(1).X - line2.GetEndPoint(0).X) * (line2.GetEndPoint(0).Y - line1.GetEndPoint(0).Y) - (line2.GetEndPoint(0).X - line1.GetEndPoint(0).X) * (line2.GetEndPoint(1).Y - line2.GetEndPoint(0).Y);

                Numerator2 = (line1.GetEndPoint(1).X - line1.GetEndPoint(0).X) * (line2.GetEndPoint(0).Y - line1.GetEndPoint(0).Y) - (line2.GetEndPoint(0).X - line1.GetEndPoint(0).X) * (line1.GetEndPoint(1).Y - line1.GetEndPoint(0).Y);

                // Ua is the position along line1 and Ub along line2, each between 0 and 1 inside
                // its segment. Example: line1 (0,0)–(2,0) and line2 (1,−1)–(1,1) give denominator
                // −4, both numerators −2, Ua = Ub = 0.5, point (1,0) and flag 1.
                double Ua = Numerator1 / Denominator;
                double Ub = Numerator2 / Denominator;

                // The point lies on line1's infinite line, so it is returned even outside both
                // segments, and it takes line1's start height.
                pHZPoint0 = new XYZ(line1.GetEndPoint(0).X + (line1.GetEndPoint(1).X - line1.GetEndPoint(0).X) * Ua, line1.GetEndPoint(0).Y + (line1.GetEndPoint(1).Y - line1.GetEndPoint(0).Y) * Ua, line1.GetEndPoint(0).Z);

                // Flags: 1 inside both segments, 2 inside line1 only, 3 inside line2 only, 4
                // inside neither.
                if (Ua >= 0 && Ua <= 1)
                {
                    if (Ub >= 0 && Ub <= 1)
                    {
                        intersectionFlag = 1;
                    }
                    else
                    {
                        intersectionFlag = 2;
                    }
                }
                else
                {
                    if (Ub >= 0 && Ub <= 1)
                    {
                        intersectionFlag = 3;
                    }
                    else
                    {
                        intersectionFlag = 4;
                    }
                }
            }

            return pHZPoint0;
        }

        //已知起点坐标，已知偏离方向和偏离距离。求终点坐标
        public XYZ GetEndPoint(XYZ pt1, XYZ pt2, double  dis)
        {
            // Moves pt1 in plan by dis in the direction of pt2 and keeps pt1's height; a negative
            // dis moves away from pt2. Example: pt1 (0,0,5), pt2 (3,4,·) and dis 10 give (6,8,5).
            double angle =angle2D(pt1, pt2);
            double deltaX = dis * Math.Cos(angle * Math.PI / 180);
            double deltaY = dis * Math.Sin(angle * Math.PI / 180);
            return new XYZ(pt1.X + deltaX, pt1.Y + deltaY, pt1.Z);


        }
    }
}
