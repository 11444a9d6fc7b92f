using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace MiraDor.Architecture
{
    /// <summary>
    /// 多点测量：依次点取各点，按 Esc 结束，报告经过各点的折线总长。
    /// </summary>
    public class MeasureMultiPointLen
    {
        public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
        {
            return Execute(commandData.Application, ref messages, elements) ? Result.Succeeded : Result.Cancelled;
        }

        public bool Execute(UIApplication uiApp, ref string messages, ElementSet elements)
        {
            Selection sel = uiApp.ActiveUIDocument.Selection;
            List<XYZ> points = new List<XYZ>();
            try
            {
                while (true)
                    points.Add(sel.PickPoint("点取下一点，按 Esc 结束"));
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
            }
            if (points.Count < 2)
                return false;

            double length = 0;
            for (int i = 1; i < points.Count; i++)
                length += points[i - 1].DistanceTo(points[i]);
            messages = string.Format("{0} 个点，折线总长 {1:0.##} mm", points.Count,
                UnitUtils.ConvertFromInternalUnits(length, DisplayUnitType.DUT_MILLIMETERS));
            TaskDialog.Show("多点测量", messages);
            return true;
        }
    }
}
