/*
 * Holds the results of a model check. Three lists hold the ids of the columns, beams and walls
 * that were checked. Each dictionary maps a string key to one element id for one kind of problem,
 * grouped by beams, columns and walls. None of the properties is initialised here, so each stays
 * null until it is assigned.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace TorroTix
{
    /// <summary>
    /// 模型检查结果的图元信息
    /// </summary>
    public class ResultElements
    {
        public List<ElementId> checkedColumns { get; set; }
        public List<ElementId> checkedBeams { get; set; }
        public List<ElementId> checkedWalls { get; set; }
        /// <summary>
        /// A dictionary maps a key to only one element, and calling Add with a key already present
        /// throws ArgumentException.
        /// </summary>
        public Dictionary<string, ElementId> beamFaceError { get; set; }
        public Dictionary<string, ElementId> beamLabelError { get; set; }
        public Dictionary<string, ElementId> beamLabelLost { get; set; }
        public Dictionary<string, ElementId> beamLost { get; set; }
        public Dictionary<string, ElementId> beamDwgReadError { get; set; }
        public Dictionary<string, ElementId> beamOffsetError { get; set; }
        public Dictionary<string, ElementId> beamOffsetLost { get; set; }
        public Dictionary<string, ElementId> beamHeightGuess { get; set; }
        public Dictionary<string, ElementId> beamSpecial { get; set; }
        public Dictionary<string, ElementId> columnFaceError { get; set; }
        public Dictionary<string, ElementId> columnHeightError { get; set; }
        public Dictionary<string, ElementId> columnLabelError { get; set; }
        public Dictionary<string, ElementId> columnRotateError { get; set; }
        public Dictionary<string, ElementId> columnLabelLost { get; set; }
        public Dictionary<string, ElementId> columnLost { get; set; }
        public Dictionary<string, ElementId> columnSpecial { get; set; }
        public Dictionary<string, ElementId> wallHeightError { get; set; }
        public Dictionary<string, ElementId> wallWidthError { get; set; }
        public Dictionary<string, ElementId> wallLost { get; set; }
    }
}
