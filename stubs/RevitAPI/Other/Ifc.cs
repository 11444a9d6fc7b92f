// Stand-in for Revit's API (not Revit): the IFC exporter utilities that the project calls. Wall joins are Revit's engine: the stand-in knows none.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.IFC
{
    public enum IFCConnectedWallDataLocation { Start, End, Middle, NotJoined }

    public class IFCConnectedWallData
    {
        public ElementId ElementId { get; internal set; }
        public IFCConnectedWallDataLocation Location { get; internal set; }
    }

    public static class ExporterIFCUtils
    {
        public static IList<IFCConnectedWallData> GetConnectedWalls(Wall wall, IFCConnectedWallDataLocation location) => new List<IFCConnectedWallData>();
        public static bool IsWallJoinedToTop(Wall wall) => false;
        /// <summary>The cut an insert makes in its wall is Revit's engine: an empty loop, cut across the wall.</summary>
        public static CurveLoop GetInstanceCutoutFromWall(Document document, Wall wall, FamilyInstance instance, out XYZ cutDir) { cutDir = wall.Orientation; return new CurveLoop(); }
    }
}
