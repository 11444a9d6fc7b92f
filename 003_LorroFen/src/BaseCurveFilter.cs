/*
 * Restricts interactive picking to Line or Arc curve elements of one kind, chosen by the static
 * lineType: model curves are matched by line style name, and the other kinds by class and category
 * id. AllowReference accepts every reference.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

public class BaseCurveFilter : ISelectionFilter
{
    /// <summary>
    /// Static, so it is shared by every filter instance; set it, and layerName, before handing a
    /// filter to a pick call.
    /// </summary>
    public static BaseLineType lineType = BaseLineType.Model;
    public static string layerName = "";

    public bool AllowElement(Element elem)
    {
        bool result = false;

        if (lineType == BaseLineType.Model)
        {
            ModelCurve curve = elem as ModelCurve;
            // Equals makes the style name match exact and case-sensitive.
            if (curve != null && (curve.GeometryCurve is Arc || curve.GeometryCurve is Line) && curve.LineStyle.Name.Equals(layerName))
            {
                result = true;
            }
        }
        else
        {
            // Each branch also needs the class to match: Detail takes DetailCurve, while
            // AreaBoundary and RoomSeparator take ModelCurve, each with its own category id. A
            // lineType outside these branches leaves result false.
            if (lineType == BaseLineType.Detail)
            {
                if (elem is DetailCurve)
                {
                    int iCurveCateId = elem.Category.Id.IntegerValue;
                    //Category  Id: -2,000,051
                    if (iCurveCateId.Equals(-2000051))
                    {
                        DetailCurve detailCurve = elem as DetailCurve;
                        // Splines, ellipses and other curve shapes fail even when the class and
                        // category match.
                        if (detailCurve.GeometryCurve is Arc || detailCurve.GeometryCurve is Line)
                        {
                            result = true;
                        }
                    }
                }
            }
            else if (lineType == BaseLineType.AreaBoundary)
            {
                if (elem is ModelCurve)
                {
                    int iCurveCateId = elem.Category.Id.IntegerValue;
                    //Category  Id:-2,000,079
                    if (iCurveCateId.Equals(-2000079))
                    {
                        ModelCurve modelCurve = elem as ModelCurve;

                        if (modelCurve.GeometryCurve is Arc || modelCurve.GeometryCurve is Line)
                        {
                            result = true;
                        }
                    }
                }
            }
            else if (lineType == BaseLineType.RoomSeparator)
            {
                if (elem is ModelCurve)
                {
                    int iCurveCateId = elem.Category.Id.IntegerValue;
                    //Category  Id:-2,000,066
                    if (iCurveCateId.Equals(-2000066))
                    {
                        ModelCurve modelCurve = elem as ModelCurve;

                        if (modelCurve.GeometryCurve is Arc || modelCurve.GeometryCurve is Line)
                        {
                            result = true;
                        }
                    }
                }
            }
        }
        
        return result;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}
