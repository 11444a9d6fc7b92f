/*
 * Command cmd412 asks for confirmation, then loops, placing an element on a wall from a picked
 * structural framing member. Each round picks a framing face through BeamSideFilter, then a point,
 * then a wall face. The midpoint of the first straight edge of the picked face is projected onto
 * the wall's location curve. A new instance of the member's type is hosted on the wall at that
 * point, on the member's level, rotated to match, under the duplicate-value preprocessor. Any
 * exception, including a cancelled pick, opens a dialog to continue or stop.
 */
using System.Windows.Forms;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;


[Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual), Autodesk.Revit.Attributes.Regeneration(RegenerationOption.Manual)]
public class cmd412 : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        UIApplication uiApp = commandData.Application;
        Document doc = uiApp.ActiveUIDocument.Document;


        TaskDialogResult mtdr = TaskDialog.Show(LanguageRepository.GetString("04"), LanguageRepository.GetString("4"), TaskDialogCommonButtons.Ok | TaskDialogCommonButtons.No);
        // Only OK runs the loop; No returns Succeeded with nothing changed.
        if (mtdr == TaskDialogResult.Ok)
        {

            bool flag = false;

            while (flag == false)
            {
                try
                {
                    //Pick several columns for adding column
                    Selection sel = uiApp.ActiveUIDocument.Selection;
                    // BeamSideFilter resolves references through doc, so doc is set in the
                    // initializer before picking.
                    Reference columnRef = sel.PickObject(ObjectType.Face, new BeamSideFilter { doc = doc }, LanguageRepository.GetString("7"));
                    XYZ picPoint = sel.PickPoint(LanguageRepository.GetString("5"));

                    FamilyInstance fi = doc.GetElement(columnRef) as FamilyInstance;
                    Line curve = (fi.Location as LocationCurve).Curve as Line;
                    XYZ curveEndPoint0 = curve.GetEndPoint(0);
                    XYZ curveEndPoint1 = curve.GetEndPoint(1);

                    var columnFace = doc.GetElement(columnRef).GetGeometryObjectFromReference(columnRef) as Face;
                    Line clostLine=null;

                    // Edges of the face's first loop are scanned in order. The first edge that
                    // follows the face as a Line is kept, and arcs or other curves are passed
                    // over.
                    Autodesk.Revit.DB.EdgeArray edges = columnFace.EdgeLoops.get_Item(0) as Autodesk.Revit.DB.EdgeArray;
                    int edgesSize = edges.Size;
                    for (int i = 0; i < edgesSize; i++)
                    {
                        Autodesk.Revit.DB.Curve cv = edges.get_Item(i).AsCurveFollowingFace(columnFace);
                        bool isLine = cv is Autodesk.Revit.DB.Line;
                        if (isLine)
                        {
                            Line closeLine = cv as Line;
                            clostLine = closeLine;
                            break;
                        }

                    }

                    StraightWallSideFilter wsf = new StraightWallSideFilter();
                    // The wall is picked after the framing face and point; its location curve is
                    // the projection target.
                    Reference wallRef = sel.PickObject(ObjectType.Face, wsf, LanguageRepository.GetString("6"));
                    Wall wall = doc.GetElement(wallRef) as Wall;
                    Curve wallCurve = (wall.Location as LocationCurve).Curve as Curve;

                    XYZ wallStart = wallCurve.GetEndPoint(0);
                    XYZ wallEnd = wallCurve.GetEndPoint(1);
                    // Midpoint of the kept edge; for example, ends (0,0,0) and (4,0,0) give
                    // (2,0,0).
                    XYZ closeLineMidPoint = clostLine.GetEndPoint(0) + (clostLine.GetEndPoint(1) - clostLine.GetEndPoint(0)) / 2;
                    // Project returns the point on the wall's location curve closest to that
                    // midpoint, which becomes the insertion point.
                    IntersectionResult wallcenterLineIntersectResult = wallCurve.Project(closeLineMidPoint);
                    XYZ wallcenterLineIntersectPoint = wallcenterLineIntersectResult.XYZPoint;

                    GeometryObject geoObj = doc.GetElement(wallRef).GetGeometryObjectFromReference(wallRef);
                    using (Transaction trans = new Transaction(doc))
                    {
                    trans.Start(LanguageRepository.GetString("04"));

                    {
                        FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();
                        // CreateColumnByGridFailurePreproccessor deletes elements that raise
                        // duplicate-value failures on commit and subtracts them from
                        // cmd404.ColumnNum.
                        failOpt.SetFailuresPreprocessor(new CreateColumnByGridFailurePreproccessor());
                        failOpt.SetClearAfterRollback(true);
                        trans.SetFailureHandlingOptions(failOpt);
                    }

                    // type名称
                    FamilySymbol familySymbol = fi.Symbol;
                    Level myLevel = doc.GetElement(fi.LevelId) as Level;
                    // The new instance is hosted on the wall, with the framing member's type and
                    // level, as non-structural.
                    FamilyInstance fs = doc.Create.NewFamilyInstance(wallcenterLineIntersectPoint, familySymbol, wall, myLevel, StructuralType.NonStructural);
                    // The angle is measured in plan from the new instance's X axis to the picked
                    // element's X axis, about a vertical line through the insertion point.
                    ElementTransformUtils.RotateElement(doc, fs.Id, Line.CreateBound(wallcenterLineIntersectPoint, wallcenterLineIntersectPoint + XYZ.BasisZ), fs.GetTransform().get_Basis(0).AngleOnPlaneTo(fi.GetTransform().get_Basis(0), XYZ.BasisZ));
                    trans.Commit();
                    }
                    // flag stays false after a successful round, so only the dialog in the catch
                    // block ends the loop.
                    flag = false;
                }
                catch
                {
                    TaskDialog mtd0 = new TaskDialog("Revit软件正在执行“选取墙或者点”");
                    mtd0.MainInstruction = LanguageRepository.GetString("09");
                    mtd0.MainContent = LanguageRepository.GetString("1");
                    mtd0.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, LanguageRepository.GetString("2"));
                    mtd0.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, LanguageRepository.GetString("3"));
                    mtd0.CommonButtons = TaskDialogCommonButtons.Cancel;
                    mtd0.DefaultButton = TaskDialogResult.CommandLink1;

                    TaskDialogResult tRes = mtd0.Show();
                    // CommandLink1, or any result other than CommandLink2 or Cancel, keeps
                    // picking. CommandLink2 and Cancel end the loop, and the command still returns
                    // Succeeded.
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
