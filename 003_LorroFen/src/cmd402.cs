/*
 * Command cmd402 asks for confirmation, then loops, placing a column on a wall beside a picked
 * column. Each round picks a wall face and then a column face, builds a circle at the column, and
 * intersects it with the wall's location curve. When there is exactly one intersection, a new
 * instance of the picked column's type is hosted on the wall at that point, on the column's level,
 * and rotated to match. Any exception, including a cancelled pick, opens a dialog to keep going or
 * stop.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;


[Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual), Autodesk.Revit.Attributes.Regeneration(RegenerationOption.Manual)]
public class cmd402 : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        UIApplication uiApp = commandData.Application;
        Document doc = uiApp.ActiveUIDocument.Document;


        // Only OK runs the placement loop; No returns Succeeded with nothing changed.
        TaskDialogResult mtdr = TaskDialog.Show(LanguageRepository.GetString("04"), LanguageRepository.GetString("4"), TaskDialogCommonButtons.Ok | TaskDialogCommonButtons.No);
        if (mtdr == TaskDialogResult.Ok)
        {


            // Pick several wall for adding column
            Selection sel = uiApp.ActiveUIDocument.Selection;
            bool flag = false;

            // flag stays false after a successful round, so the loop ends only through the dialog
            // in the catch block.
            while (flag == false)
            {
                try
                {
                    WallSideFilter wsf = new WallSideFilter();
                    Reference wallRef = sel.PickObject(ObjectType.Face, wsf, LanguageRepository.GetString("5"));
                    Wall wall = doc.GetElement(wallRef) as Wall;
                    Curve curve = (wall.Location as LocationCurve).Curve as Curve;
                    XYZ curveStart = curve.GetEndPoint(0);
                    XYZ curveEnd = curve.GetEndPoint(1);
                    GeometryObject geoObj = doc.GetElement(wallRef).GetGeometryObjectFromReference(wallRef);

                    ColumnSideFilter csf = new ColumnSideFilter();
                    csf.doc = doc;
                    // Selects the wall so it stays highlighted while the column face is picked.
                    sel.SetElementIds(new ElementId[] { wall.Id });
                    Reference columnFaceRef = sel.PickObject(ObjectType.Face, csf, LanguageRepository.GetString("6"));
                    FamilyInstance fi = doc.GetElement(columnFaceRef) as FamilyInstance;
                    CylindricalFace cf = doc.GetElement(columnFaceRef).GetGeometryObjectFromReference(columnFaceRef) as CylindricalFace;
                    Arc offsetArc = null;
                    if (cf != null)
                    {
                        // The first edge of the cylindrical face's first edge loop is read as an
                        // arc; its radius r serves as the column radius.
                        Arc arc0 = cf.EdgeLoops.get_Item(0).get_Item(0).AsCurve() as Arc;
                        XYZ ArcCenterPt = arc0.Center;
                        double offsetDis = arc0.Radius;
                        // Builds two full circles of radius r whose centres sit r along XDirection
                        // on either side of the column centre, so each circle passes through that
                        // centre. For example, centre (0,0,0), r 1 and XDirection +X give centres
                        // (1,0,0) and (-1,0,0).
                        Arc arcLeft = Arc.Create(arc0.Center + offsetDis * arc0.XDirection, offsetDis, 0, 2 * Math.PI, arc0.XDirection, arc0.YDirection);
                        Arc arcRight = Arc.Create(arc0.Center - offsetDis * arc0.XDirection, offsetDis, 0, 2 * Math.PI, arc0.XDirection, arc0.YDirection);
                        XYZ interPtLeft = null;
                        bool leftInt = new cmd406().GetArcLineIntersectPt(arcLeft, curve, ArcCenterPt, out interPtLeft);
                        XYZ interPtRight = null;
                        bool rightInt = new cmd406().GetArcLineIntersectPt(arcRight, curve, ArcCenterPt, out interPtRight);
                        // The left circle is used when it meets the wall curve; otherwise the
                        // right one is used, whatever its own result.
                        offsetArc = leftInt ? arcLeft : arcRight;
                    }
                    else
                    {
                        XYZ columnCenter = (fi.Location as LocationPoint).Point;
                        // 150 / 304.8 converts 150 mm to Revit's internal feet, about 0.49 ft. The
                        // result is a horizontal circle around the column's location point.
                        offsetArc = Arc.Create(columnCenter, 150 / 304.8, 0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);
                    }
                    XYZ interPt = null;
                    // With no close point, only a single intersection succeeds; none or two hits
                    // skip placement for this round.
                    bool isInt = new cmd406().GetArcLineIntersectPt(offsetArc, curve, null, out interPt);
                    if (isInt)
                    {
                        using (Transaction trans = new Transaction(doc))
                        {
                        trans.Start(LanguageRepository.GetString("04"));

                        {
                            FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();
                            // Failures raised on commit pass through
                            // CreateColumnByGridFailurePreproccessor, which deletes
                            // duplicate-value elements. ClearAfterRollback clears the failures if
                            // the transaction rolls back.
                            failOpt.SetFailuresPreprocessor(new CreateColumnByGridFailurePreproccessor());
                            failOpt.SetClearAfterRollback(true);
                            trans.SetFailureHandlingOptions(failOpt);
                        }

                        // type名称
                        FamilySymbol familySymbol = fi.Symbol;
                        Level myLevel = doc.GetElement(fi.LevelId) as Level;

                        // The new instance is hosted on the wall, with the picked column's type
                        // and level, as non-structural.
                        FamilyInstance fs = doc.Create.NewFamilyInstance(interPt, familySymbol, wall, myLevel, StructuralType.NonStructural);
                        // The angle is measured in plan from the new instance's X axis to the picked
                        // column's X axis, about a vertical line through the insertion point.
                        ElementTransformUtils.RotateElement(doc, fs.Id, Line.CreateBound(interPt, interPt + XYZ.BasisZ), fs.GetTransform().get_Basis(0).AngleOnPlaneTo(fi.GetTransform().get_Basis(0), XYZ.BasisZ));
                        trans.Commit();
                        }
                    }
                    flag = false;
                }
                catch
                {
                    TaskDialog mtd0 = new TaskDialog("Revit软件正在执行“选取柱边或者点”的操作");
                    mtd0.MainInstruction = LanguageRepository.GetString("09");
                    mtd0.MainContent = LanguageRepository.GetString("1");
                    mtd0.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, LanguageRepository.GetString("2"));
                    mtd0.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, LanguageRepository.GetString("3"));
                    mtd0.CommonButtons = TaskDialogCommonButtons.Cancel;
                    mtd0.DefaultButton = TaskDialogResult.CommandLink1;

                    // CommandLink1, or any result other than CommandLink2 or Cancel, keeps the
                    // loop going. CommandLink2 and Cancel end it, and the command still returns
                    // Succeeded.
                    TaskDialogResult tRes = mtd0.Show();
                    if (TaskDialogResult.CommandLink1 == tRes)
                    {
                        flag = false;
                    }
                    else if (TaskDialogResult.CommandLink2 == tRes)
                    {
                        flag = true;
                        break;
                    }
                    else if (TaskDialogResult.Cancel == tRes)
                    {
                        flag = true;
                        break;
                    }
                    continue;
                }
            }
        }
        return Result.Succeeded;
    }
}
