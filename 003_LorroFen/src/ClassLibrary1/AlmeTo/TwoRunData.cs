/*
 * Carries what creating one two-run stairs needs between the dialog and the external event: Revit
 * handles, two picked points, string-keyed tables of stairs types, levels and railing types, the
 * chosen items, dimensions, step counts, offsets and railing flags. StairsExternalEvent.Execute
 * reads the points, selections, widths, depth, counts, offsets and flags. All of these are plain
 * properties that the class does not check.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using System.Collections.Generic;

namespace ClassLibrary1.AlmeTo
{
    public class TwoRunData : StairsData
    {
        internal ExternalCommandData CommandData { get; set; }

        internal UIApplication UiApp { get; set; }

        internal UIDocument UiDoc { get; set; }

        internal Document Doc { get; set; }

        /// <summary>
        /// Outer starting corner of run one; only X and Y are used for placement.
        /// </summary>
        internal XYZ uiPtA { get; set; }

        /// <summary>
        /// Opposite corner; Execute uses only its direction from A.
        /// </summary>
        internal XYZ uiPtC { get; set; }

        internal Dictionary<string, StairsType> StairsTypes { get; set; }

        internal Dictionary<string, Level> Levels { get; set; }

        internal Dictionary<string, RailingType> RailingTypes { get; set; }

        internal StairsType SelectStairsType { get; set; }

        internal Level SelectBottomLevel { get; set; }

        internal Level SelectTopLevel { get; set; }

        /// <summary>
        /// Clear gap between the inner edges of the two runs.
        /// </summary>
        internal double WellWidth { get; set; }

        internal double StepWidth { get; set; }

        internal double StepDeep { get; set; }

        internal double LandingWidth { get; set; }

        internal int ARunStepNum { get; set; }

        /// <summary>
        /// Together with SecondStepNum this sets the total riser count and the height where run one
        /// ends.
        /// </summary>
        internal int FirstStepNum { get; set; }

        internal int SecondStepNum { get; set; }

        internal bool RailingOutside { get; set; }

        internal bool RailingInside { get; set; }

        /// <summary>
        /// Written to the stairs base and top offset parameters in Revit internal units.
        /// </summary>
        internal double BottomOffset { get; set; }

        internal double TopOffset { get; set; }

        internal RailingType SelectRailingType { get; set; }

        internal StairsExternalEvent StairsExternalEvent { get; set; }

        internal FormTwoRun FormTwoRun { get; set; }

        internal MeasureType MeasureType { get; set; }

        internal UiInteroperateMLData uiInteroperateMLData { get; set; }

        internal ExternalEvent ExternalEvent { get; set; }

        internal bool isLoadFirst { get; set; }
    }
}
