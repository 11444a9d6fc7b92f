/*
 * Holds two external commands. cmd406 opens InsertBeamForm as a modal dialog owned by the Revit
 * main window and returns Failed on any exception. It also holds GetArcLineIntersectPt, which
 * other commands call by constructing a cmd406. cmd4061 repeats rounds: the user picks beams and
 * one text note holding a whole number, and the command writes "JL" plus consecutive numbers into
 * the beams' Mark parameter. Each round uses its own transaction. The rounds end when the beam
 * pick is cancelled or writing fails.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Attributes;
using System.Windows.Forms;
using System.Linq;
using System.Diagnostics;



[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class cmd406 : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        UIApplication uiApp = commandData.Application;
        Document doc = uiApp.ActiveUIDocument.Document;
        Selection sel = uiApp.ActiveUIDocument.Selection;
        //Create beam by picking grid
        GridFilter gridF = new GridFilter();
        List<Grid> gridRef = new List<Grid>();
        try
        {
            IntPtr mainWindowHandle = commandData.Application.MainWindowHandle;
            // Finds the running process whose main window is the Revit window, so the form can be
            // parented to it. FirstOrDefault yields null when no process matches.
            Process process = (from p in Process.GetProcesses()
                               where p.MainWindowHandle == mainWindowHandle
                               select p).DefaultIfEmpty<Process>(null).FirstOrDefault<Process>();
            Process pro = process;


            InsertBeamForm form = new InsertBeamForm(commandData);
            // NativeWindow wraps the existing Revit handle so ShowDialog blocks Revit's window.
            // ReleaseHandle detaches the wrapper afterwards without closing that window.
            NativeWindow owner = new NativeWindow();
            if (pro.MainWindowTitle.Contains("Revit"))
            {
                owner.AssignHandle(pro.MainWindowHandle);
            }
            form.ShowDialog(owner);
            owner.ReleaseHandle();
        }
        catch
        {
            return Result.Failed;
        }
        return Result.Succeeded;
    }
    /// <summary>
    /// Return intersect point between arc and line
    /// </summary>
    /// <param name="offsetArc">arc radius is column radius</param>
    /// <param name="line">wall center line</param>
    /// <param name="ptClosePt">column face center point</param>
    /// <param name="resultPt">intersect point</param>
    public bool GetArcLineIntersectPt(Arc offsetArc, Curve line, XYZ ptClosePt, out XYZ resultPt)
    {
        IntersectionResultArray intResArray = new IntersectionResultArray();

        SetComparisonResult setRes = offsetArc.Intersect(line, out intResArray);

        // For curves, Overlap means the arc and line meet at one or more points listed in
        // intResArray. Every other result falls through to a false return with a null point.
        if (setRes == SetComparisonResult.Overlap)
        {
            if (intResArray == null || intResArray.Size == 0)
            {
                resultPt = null;
                return false;
            }

            if (intResArray.Size == 1)
            {
                IntersectionResult intPt = intResArray.get_Item(0);
                resultPt = intPt.XYZPoint;
                return true;
            }

            // With two or more hits, the first is returned only if it lies within 0.0001 of
            // ptClosePt; otherwise the second is returned. For example, hits at ptClosePt and 1 ft
            // away give ptClosePt. With ptClosePt null and several hits, the method returns false.
            if (intResArray.Size > 1 && ptClosePt != null)
            {
                IntersectionResult intPt2 = intResArray.get_Item(0);
                IntersectionResult intPt = intResArray.get_Item(1);
                XYZ ptArc = intPt2.XYZPoint;

                if ((ptArc - ptClosePt).GetLength() <= 0.0001)
                {
                    resultPt = intPt2.XYZPoint;
                    return true;
                }
                else
                {
                    resultPt = intPt.XYZPoint;
                    return true;
                }
            }
        }

        resultPt = null;
        return false;
    }
}
[Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual), Autodesk.Revit.Attributes.Regeneration(RegenerationOption.Manual)]
public class cmd4061 : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        UIApplication uiApp = commandData.Application;
        Document doc = uiApp.ActiveUIDocument.Document;

        bool flag = false;

        // Leaving through break on a cancelled beam pick still returns Succeeded. An empty beam
        // pick returns Failed at once.
        while (!flag)
        {
            Selection sel = uiApp.ActiveUIDocument.Selection;
            BeamFilter beamF = new BeamFilter();
            TextNoteFilter textNoteF = new TextNoteFilter();

            IList<Reference> beamgridRef = null;
            try
            {
                beamgridRef = sel.PickObjects(ObjectType.Element, beamF, LanguageRepository.GetString("91"));
            }
            catch
            {
                break;
            }
            if (beamgridRef == null || beamgridRef.Count == 0)
            {
                return Result.Failed;
            }
            Reference tnRef;
            string noteString = "";
            int tempNum = 1, i = 0;
            int len;
            // The transaction is opened before the text note pick, so the warning branch below
            // rolls it back before starting a new round.
            Transaction t1 = new Transaction(doc, LanguageRepository.GetString("92"));
            t1.Start();
            try
            {
                tnRef = sel.PickObject(ObjectType.Element, textNoteF, LanguageRepository.GetString("93"));
                TextNote tn = doc.GetElement(tnRef) as TextNote;

                noteString = tn.Text;
                // Parse throws on non-numeric or empty text such as "A1". That lands in the catch
                // with len 0, which shows the warning and starts a new round.
                tempNum = Int32.Parse(noteString);
                len = noteString.Length;
            }
            catch (Exception)
            {
                len = 0;
            }
            if (len < 1)
            {
                TaskDialog.Show("TS", LanguageRepository.GetString("0915"));
                t1.RollBack();
                continue;
            }
            try
            {
                foreach (Reference beamRef in beamgridRef)
                {
                    FamilyInstance fi = doc.GetElement(beamRef) as FamilyInstance;
                    if (fi == null)
                    {
                        continue;
                    }
                    // Numbers advance only for FamilyInstances, in pick order. For example, text
                    // "12" with three beams gives JL12, JL13 and JL14. i restarts at 0 each round.
                    string note = "JL" + (tempNum + i++).ToString();
                    Parameter param = fi.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                    // A missing or read-only Mark is skipped, but its number has already been used
                    // up.
                    if (param != null && !param.IsReadOnly)
                    {
                        param.Set(note);
                    }
                }
                t1.Commit();
            }
            catch (Exception)
            {
                // Any failure while writing marks undoes the whole round and ends the command.
                t1.RollBack();
                break;
            }
        }
        return Result.Succeeded;
    }
}
