/*
 * Creates Revit MEP pipes along model lines of one chosen line style and joins them with elbows,
 * tees and crosses; it also exports the active schedule to a CSV file. CreatePipesAlongBaseLines
 * keeps a modeless InsertPipeForm open and loops, reading flags on the form to decide how base
 * lines are picked. CurvesTools turns the picked lines into segments, and each batch of segments
 * becomes pipes and fittings in its own transaction. PipeBaseFilter limits picking to straight
 * lines whose style name equals the form's lastLayerName. ExportScheduleToCsv stands apart: it
 * exports the active schedule view to the Documents folder and rewrites the copy in GB2312.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using Autodesk.Revit.UI.Selection;
using Utils;
using Autodesk.Revit.DB.Plumbing;
using System.IO;
using System.Diagnostics;

/// <summary>
/// Manual transaction mode: each pass of the picking loop opens its own Transaction, so an error in
/// one batch rolls back only that batch's pipes and fittings.
/// </summary>
[Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
[Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
public class CreatePipesAlongBaseLines : IExternalCommand
{
    /// <summary>
    /// Returns Failed outside Revit MEP, Cancelled without a licence or when the form reports it
    /// could not load diameters, and Succeeded when the loop ends.
    /// </summary>
    public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        if (commandData.Application.Application.Product != Autodesk.Revit.ApplicationServices.ProductType.MEP
            && commandData.Application.Application.Product != Autodesk.Revit.ApplicationServices.ProductType.MEPSystemBrowser)
        {
            TaskDialog.Show("线生管", "本命令只能在Revit MEP 里面启动");
            return Result.Failed;
        }

        // No dialog is shown here; the command simply ends as Cancelled.
        if (!License.HaveLicense())
        {
            return Result.Cancelled;
        }
        UIApplication uiapp = commandData.Application;
        Document doc = uiapp.ActiveUIDocument.Document;

        // The Revit process's main window handle is passed to Show as the owner of the modeless
        // form.
        Process cp = Process.GetCurrentProcess();
        IntPtr aHandle = cp.MainWindowHandle;
        InsertPipeForm frmIp = new InsertPipeForm(doc);
        frmIp.mainWindowHandle = aHandle;
        if (frmIp.bLoadDiameter)
        {
            frmIp.Show(new OTWindowHandle(aHandle));
        }
        else
        {
            return Result.Cancelled;
        }
        // These hold the last pick between passes: aCurve and aXYZ serve the segment modes, and
        // lCurve serves the window mode.
        XYZ aXYZ = null;
        Autodesk.Revit.DB.Curve aCurve = null;
        IList<Autodesk.Revit.DB.Element> elements2 = null;

        List<Autodesk.Revit.DB.Curve> lCurve = new List<Autodesk.Revit.DB.Curve>();
        // The catch blocks read this flag to decide whether an aborted pick restarts the loop or
        // ends the command.
        frmIp.escapeBySelectMode = false;
        bool bPrompt = true;
        Selection selection = uiapp.ActiveUIDocument.Selection;
       
        while (bPrompt)
        {
            try
            {
                // When the form asks for a layer, one model line is picked only to read its line
                // style name. The flag is cleared first so the request runs once.
                if (frmIp.PickBaseLineForLayer == true)
                {
                    frmIp.PickBaseLineForLayer = false;
                    try
                    {
                        Reference reToCopy = selection.PickObject(ObjectType.Element, new ModelLineFilter(), "请选择管道的基线，将获取其所在的图层名");
                        Element ele = doc.GetElement(reToCopy);
                        if (ele is CurveElement)
                        {
                            // The line style name serves as the layer name that PipeBaseFilter and
                            // CurvesTools later match against.
                            frmIp.SetLayerName((ele as CurveElement).LineStyle.Name);
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show("线生管", "选择的线不是模型线");
                        }
                        frmIp.Show();
                        // Skips pipe creation for this pass and goes straight back to picking.
                        continue;
                    }
                    catch (Autodesk.Revit.Exceptions.InvalidOperationException e1)
                    {
                        // An aborted layer pick re-shows the form and falls through to the normal
                        // pick in the same pass.
                        frmIp.Show();
                    }
                    catch (Exception ex)
                    {
                        frmIp.Show();
                    }
                }
                // Built anew on every pass, so a layer name changed in the form takes effect on
                // the next pick.
                PipeBaseFilter af = new PipeBaseFilter();
                af.layerName = frmIp.lastLayerName;
                if (frmIp.mAxisOrSegment == CurveDriveInsertMode.ByCurrentSegment ||
                    frmIp.mAxisOrSegment == CurveDriveInsertMode.ByDividedSegments)
                {
                    Reference reToCopy = selection.PickObject(ObjectType.Element, af, "请点选管道的基线位置");
                    Autodesk.Revit.DB.CurveElement ele = doc.GetElement(reToCopy) as Autodesk.Revit.DB.CurveElement;
                    aCurve = ele.GeometryCurve;
                    // GlobalPoint is the clicked point on the line, passed to
                    // CalculateGridSegments together with the curve.
                    aXYZ = reToCopy.GlobalPoint;
                }
                else if (frmIp.mAxisOrSegment == CurveDriveInsertMode.ByDividedNet)
                {
                    af.layerName = frmIp.lastLayerName;
                    // Window mode. The previous window's curves are cleared so that only this
                    // selection is used, and non-curve elements are skipped.
                    elements2 = selection.PickElementsByRectangle(af, "请窗选管道的基线(自右下至左上选择相交目标类型的基线)");
                    if (lCurve.Count > 0)
                    {
                        lCurve.Clear();
                    }
                    for (int i = 0; i < elements2.Count; i++)
                    {
                        Autodesk.Revit.DB.CurveElement ce = elements2[i] as Autodesk.Revit.DB.CurveElement;
                        if (ce != null)
                        {
                            lCurve.Add(ce.GeometryCurve);
                        }
                    }
                }
                else if (frmIp.mAxisOrSegment == CurveDriveInsertMode.ByNone)
                {
                    // ByNone ends the command normally after saving the form's settings.
                    frmIp.WriteSettings();
                    return Result.Succeeded;
                }
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException ex)
            {
                // If the form set escapeBySelectMode, the pick was interrupted by the form; the
                // flag is reset and the loop asks again. Otherwise settings are saved, the form is
                // disposed and the loop ends.
                if (frmIp.escapeBySelectMode == true)
                {
                    frmIp.escapeBySelectMode = false;
                    continue;
                }

                bPrompt = false;
                frmIp.WriteSettings();
                frmIp.Dispose();
                break;
            }
            catch (Exception ex)
            {
                // Any other exception is handled exactly as the Revit InvalidOperationException
                // above.
                if (frmIp.escapeBySelectMode == true)
                {
                    frmIp.escapeBySelectMode = false;
                    continue;
                }

                bPrompt = false;
                frmIp.WriteSettings();
                frmIp.Dispose();
                break;
            }

            List<Autodesk.Revit.DB.Curve> lCurveResult = new List<Autodesk.Revit.DB.Curve>();
            try
            {
                // This static value is set before either call, so CurvesTools sees the current
                // layer name.
                CurvesTools.LayerNameOfCurve = frmIp.lastLayerName;
                if (frmIp.mAxisOrSegment == CurveDriveInsertMode.ByDividedSegments ||
                    frmIp.mAxisOrSegment == CurveDriveInsertMode.ByCurrentSegment)
                {
                    lCurveResult = CurvesTools.CalculateGridSegments(frmIp.mAxisOrSegment, doc,
                        aCurve, aXYZ, 0);
                }
                else
                {
                    lCurveResult = CurvesTools.CalculateGridSegmentsWindow(frmIp.mAxisOrSegment,
                        doc, lCurve);
                }
            }
            catch (Exception ex)
            {
                // On failure lCurveResult stays empty, so the transaction below creates nothing,
                // and the loop then stops because bPrompt is false.
                bPrompt = false;
                frmIp.WriteSettings();
                frmIp.Dispose();
                ErrorHandle.Show("线生管发生错误", ex);
            }

            List<Autodesk.Revit.DB.Plumbing.Pipe> plymbingPipes = new List<Autodesk.Revit.DB.Plumbing.Pipe>();
            Transaction tsView = new Transaction(doc);
            tsView.Start("CreatePipeByCurves");
            // pAllList holds the distinct pipe end points found so far. lPipeJoint[i] lists the
            // pipes that end at pAllList[i], so the two lists stay the same length.
            List<XYZ> pAllList = new List<XYZ>();
            List<PipeJoint> lPipeJoint = new List<PipeJoint>();
            try
            {
                foreach (Autodesk.Revit.DB.Curve curve in lCurveResult)
                {
                    XYZ p1 = VerTools.GetCurveEndPoint(curve, 0);
                    XYZ p2 = VerTools.GetCurveEndPoint(curve, 1);

                    // Each segment becomes one straight pipe from its start point to its end
                    // point, using the system type, pipe type and level chosen in the form.
                    Autodesk.Revit.DB.Plumbing.Pipe p = Autodesk.Revit.DB.Plumbing.Pipe.Create(doc, 
                        frmIp.targetPipeSystemType.Id, frmIp.pipeType.Id, frmIp.level.Id,p1, p2);

                    Parameter pDiameter = p.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                    // The form's diameter and offset are in millimetres, and Revit parameters take
                    // feet (304.8 mm per foot). For example, 100 mm becomes 100 / 304.8 ≈ 0.328
                    // ft.
                    pDiameter.Set(frmIp.lastDiameter / 304.8);
                    Parameter pLevel = p.get_Parameter(BuiltInParameter.RBS_START_LEVEL_PARAM);
                    pLevel.Set(frmIp.level.Id);
                    Parameter pOffset = p.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM);
                    pOffset.Set(frmIp.lastOffset / 304.8);

                    plymbingPipes.Add(p);
                    // The first pipe always creates two new joints, one at each of its ends.
                    if (pAllList.Count == 0)
                    {
                        pAllList.Add(p1);
                        pAllList.Add(p2);
                        PipeJoint j1 = new PipeJoint();
                        j1.pipeList.Add(p);
                        lPipeJoint.Add(j1);
                        PipeJoint j2 = new PipeJoint();
                        j2.pipeList.Add(p);
                        lPipeJoint.Add(j2);

                    }
                    else
                    {
                        // The count is taken before this pipe adds anything, so p1 and p2 are
                        // compared only with the end points of earlier pipes.
                        int j = pAllList.Count;
                        bool add1 = true, add2 = true;
                        for (int i = 0; i < j; i++)
                        {
                            // Points within 0.01 ft (about 3 mm) count as the same joint. For
                            // example, pipe A (0,0)→(10,0) and pipe B (10,0)→(10,5) give points
                            // [(0,0),(10,0),(10,5)] with joints [A], [A,B], [B].
                            if (pAllList[i].DistanceTo(p1) < 0.01)
                            {
                                add1 = false;
                                lPipeJoint[i].pipeList.Add(p);
                            }
                            if (pAllList[i].DistanceTo(p2) < 0.01)
                            {
                                add2 = false;
                                lPipeJoint[i].pipeList.Add(p);
                            }
                        }
                        // An end that matched no earlier point starts a new joint containing only
                        // this pipe.
                        if (add1)
                        {
                            pAllList.Add(p1);
                            PipeJoint pj = new PipeJoint();
                            pj.pipeList.Add(p);
                            lPipeJoint.Add(pj);
                        }
                        if (add2)
                        {
                            pAllList.Add(p2);
                            PipeJoint pj = new PipeJoint();
                            pj.pipeList.Add(p);
                            lPipeJoint.Add(pj);

                        }
                    }
                }
                // Regenerating first makes the new diameters and offsets take effect before
                // connectors are looked up at the joint points.
                doc.Regenerate();
                Connector con1 = null;
                
                Connector con2 = null;
                Connector con3 = null;
                Connector con4 = null;
               
                // Joint i lies at pAllList[i]. Joints with one pipe or more than four get no
                // fitting.
                for (int i = 0; i < lPipeJoint.Count; i++)
                {

                    PipeJoint pj = lPipeJoint[i];
                   
                    int j = pj.pipeList.Count;
                   
                    if (j == 2)
                    {
                        
                        // Each pipe's connector is found at the shared joint point, and a fitting
                        // is attempted only when every connector is found.
                        con1 = MEPTools.FindPipeConnector(pj.pipeList[0], pAllList[i]);
                      
                            con2 = MEPTools.FindPipeConnector(pj.pipeList[1], pAllList[i]);
                            if (con1 != null && con2 != null)
                            {
                                Autodesk.Revit.DB.Line l1 = (pj.pipeList[0].Location as LocationCurve).Curve as Autodesk.Revit.DB.Line;
                                Autodesk.Revit.DB.Line l2 = (pj.pipeList[1].Location as LocationCurve).Curve as Autodesk.Revit.DB.Line;
                                // Only two pipes whose direction vectors are almost equal are left
                                // unjoined; any other pair gets an elbow.
                                if (!l1.Direction.IsAlmostEqualTo(l2.Direction))
                                {
                                    doc.Create.NewElbowFitting(con1, con2);
                                }
                            }
                        
                    }
                    else if (j == 3)
                    {
                        con1 = MEPTools.FindPipeConnector(pj.pipeList[0], pAllList[i]);
                       
                            con2 = MEPTools.FindPipeConnector(pj.pipeList[1], pAllList[i]);
                            con3 = MEPTools.FindPipeConnector(pj.pipeList[2], pAllList[i]);
                            if (con1 != null && con2 != null && con3 != null)
                            {
                                Autodesk.Revit.DB.Line l1 = (pj.pipeList[0].Location as LocationCurve).Curve as Autodesk.Revit.DB.Line;
                                Autodesk.Revit.DB.Line l2 = (pj.pipeList[1].Location as LocationCurve).Curve as Autodesk.Revit.DB.Line;
                                Autodesk.Revit.DB.Line l3 = (pj.pipeList[2].Location as LocationCurve).Curve as Autodesk.Revit.DB.Line;
                                // NewTeeFitting takes the two run connectors first and the branch
                                // last. The pair with equal directions is treated as the run; if
                                // neither 1–2 nor 2–3 match, pipes 1 and 3 are taken as the run.
                                if (l1.Direction.IsAlmostEqualTo(l2.Direction))
                                {
                                    doc.Create.NewTeeFitting(con1, con2, con3);
                                }
                                else if (l2.Direction.IsAlmostEqualTo(l3.Direction))
                                {
                                    doc.Create.NewTeeFitting(con2, con3, con1);
                                }
                                else
                                {
                                    doc.Create.NewTeeFitting(con1, con3, con2);
                                }
                            }
                       

                    }
                    else if (j == 4)
                    {
                        con1 = MEPTools.FindPipeConnector(pj.pipeList[0], pAllList[i]);
                      
                            con2 = MEPTools.FindPipeConnector(pj.pipeList[1], pAllList[i]);
                            con3 = MEPTools.FindPipeConnector(pj.pipeList[2], pAllList[i]);
                            con4 = MEPTools.FindPipeConnector(pj.pipeList[3], pAllList[i]);
                            if (con1 != null && con2 != null && con3 != null && con4 != null)
                            {
                                Autodesk.Revit.DB.Line l1 = (pj.pipeList[0].Location as LocationCurve).Curve as Autodesk.Revit.DB.Line;
                                Autodesk.Revit.DB.Line l2 = (pj.pipeList[1].Location as LocationCurve).Curve as Autodesk.Revit.DB.Line;
                                Autodesk.Revit.DB.Line l3 = (pj.pipeList[2].Location as LocationCurve).Curve as Autodesk.Revit.DB.Line;
                                Autodesk.Revit.DB.Line l4 = (pj.pipeList[3].Location as LocationCurve).Curve as Autodesk.Revit.DB.Line;
                                // AngleTo gives 0 to π. sin·cos equals half of sin(2θ), so it is
                                // near zero only at 0, 90° or 180°.
                                double d1 = l1.Direction.AngleTo(l2.Direction);
                                double d2 = l2.Direction.AngleTo(l3.Direction);
                                double d3 = l3.Direction.AngleTo(l4.Direction);
                                double d4 = l4.Direction.AngleTo(l1.Direction);
                                // A cross is made only when each neighbouring pair of pipes is
                                // parallel or perpendicular; otherwise the four pipes are left
                                // without a fitting.
                                if (Math.Abs(Math.Sin(d1)*Math.Cos(d1)) < 0.0001 && Math.Abs(Math.Sin(d2) * Math.Cos(d2)) < 0.0001 && Math.Abs(Math.Sin(d3) * Math.Cos(d3)) < 0.0001 && Math.Abs(Math.Sin(d4) * Math.Cos(d4)) < 0.0001)
                                {
                                    doc.Create.NewCrossFitting(con1, con2, con3, con4);
                                }
                            }

                    }
                }

                tsView.Commit();               
            }
            catch (Exception ex)
            {
                // Rolls back every pipe and fitting from this pass, shows the error with a hint
                // about the pipe type's fitting settings, and goes back to picking.
                tsView.RollBack();

                TaskDialog.Show("生成管道错误", ex.Message + "\r\n可能原因之一：管道类型没有指定弯头，三通等的连接定义。请指定当前管道类型连接方式（管道属性界面）\r\n  " 
                    + ex.StackTrace);
                continue;
            }
        }

        return Result.Succeeded;
    }
}
/// <summary>
/// Selection filter used for base-line picks: it accepts only model curve elements whose geometry
/// is a straight Line and whose line style name equals layerName.
/// </summary>
public class PipeBaseFilter : Autodesk.Revit.UI.Selection.ISelectionFilter
{
    /// <summary>
    /// Set from the form before each pick. When it is null, Equals returns false, so no element
    /// passes.
    /// </summary>
    public string layerName;
 
    public bool AllowElement(Element elem)
    {
        bool bR = false;
        Autodesk.Revit.DB.CurveElement c =elem as Autodesk.Revit.DB.CurveElement;
            if (c != null && (c as Autodesk.Revit.DB.CurveElement).GeometryCurve is Autodesk.Revit.DB.Line && (c as Autodesk.Revit.DB.CurveElement).LineStyle.Name.Equals(layerName))
            { bR = true; }

            return bR;
    }

    /// <summary>
    /// Every reference is accepted; all filtering happens in AllowElement.
    /// </summary>
    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}
/// <summary>
/// Exports the active schedule to a CSV file in the user's Documents folder and then opens that
/// file.
/// </summary>
[Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
[Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
public class ExportScheduleToCsv : IExternalCommand
{     
    Document mDoc;
    public static FormQuickFilter form = null;
    /// <summary>
    /// Returns Cancelled without a licence and otherwise passes on the result of ExportCsv.
    /// </summary>
    public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        if (!License.HaveLicense())
        {
            return Result.Cancelled;
        }
        return ExportCsv(commandData);
    }

    /// <summary>
    /// Returns Succeeded after exporting, or Cancelled with a dialog when the active view is not a
    /// schedule.
    /// </summary>
    internal Result ExportCsv(ExternalCommandData commandData)
    {
        UIApplication app = commandData.Application;
        Document doc = app.ActiveUIDocument.Document;
        mDoc = doc;

        if (doc.ActiveView is ViewSchedule)
        {
             ViewSchedule vschPart = doc.ActiveView as ViewSchedule;
             // The fields are separated by commas and no text qualifier is used, so values are
             // written without quotes.
             ViewScheduleExportOptions devseoptions = new ViewScheduleExportOptions();
            devseoptions.FieldDelimiter = ",";
            devseoptions.TextQualifier = ExportTextQualifier.None;

            // The schedule is first exported to this fixed temporary name, which is overwritten on
            // every run.
            string exportFileName = "Transient.csv";
            vschPart.Export(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\", exportFileName, devseoptions);

            string sourceName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\" + exportFileName;
            // The final name combines the document title and the schedule name, for example
            // "Model__Doors.csv".
            string targetName = doc.Title + "__" + vschPart.ViewName + ".csv";

            StreamReader sr = new StreamReader(sourceName);

            string targetFilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\" + targetName;

            // false means an existing file with the same name is overwritten. Lines are copied one
            // by one, so only the encoding changes to GB2312.
            StreamWriter sw = new StreamWriter(targetFilePath, false, Encoding.GetEncoding("GB2312"));
            while (sr.Peek() >= 0)
            {
                string line = sr.ReadLine();
                sw.WriteLine(line);
            }
            sr.Close();
            sw.Close();


            // Opens the CSV file with whatever program Windows associates with its extension.
            Process.Start(targetFilePath);
            
        }
        else
        {
            TaskDialog.Show("导出明细表", "只有当前视图是明细表时，本命令才能正常执行");
            return Result.Cancelled;
        }

        return Result.Succeeded;
    }
}
