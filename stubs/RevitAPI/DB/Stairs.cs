// Stand-in for Revit's API (not Revit): stairs made in a stairs edit scope, their straight runs (a path relative to the
// stairs' base, a top elevation, a width), automatic landings between two runs, stair and railing types, railings on stairs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Architecture
{
    public class StairsType : ElementType { StairsType() { Category = Category.Of(BuiltInCategory.OST_Stairs); } }
    public class RailingType : ElementType { RailingType() { Category = Category.Of(BuiltInCategory.OST_StairsRailing); } }

    public class Stairs : Element
    {
        internal ElementId topLevelId = ElementId.InvalidElementId;
        Stairs()
        {
            Category = Category.Of(BuiltInCategory.OST_Stairs);
            AddParameter(BuiltInParameter.STAIRS_BASE_OFFSET, 0.0);
            AddParameter(BuiltInParameter.STAIRS_TOP_OFFSET, 0.0);
        }
        public double BaseElevation => ((Level)doc.GetElement(LevelId)).Elevation + get_Parameter(BuiltInParameter.STAIRS_BASE_OFFSET).AsDouble();
        public double TopElevation => ((Level)doc.GetElement(topLevelId)).Elevation + get_Parameter(BuiltInParameter.STAIRS_TOP_OFFSET).AsDouble();
        public double Height => TopElevation - BaseElevation;
        public int DesiredRisersNumber { get; set; }
        public ICollection<ElementId> GetStairsRuns() => doc.All.OfType<StairsRun>().Where(r => r.stairsId == Id).Select(r => r.Id).ToList();
        public ICollection<ElementId> GetStairsLandings() => doc.All.OfType<StairsLanding>().Where(r => r.stairsId == Id).Select(r => r.Id).ToList();
        internal static Stairs Make(Document document, ElementId baseLevelId, ElementId topLevelId) { var s = document.AddElement(new Stairs()); s.LevelId = baseLevelId; s.topLevelId = topLevelId; return s; }
        internal override bool DependsOn(ElementId id) => topLevelId == id || base.DependsOn(id);
    }

    public enum StairsRunJustification { Center }

    /// <summary>A straight run along its path; elevations are relative to its stairs' base.</summary>
    public class StairsRun : Element
    {
        internal ElementId stairsId;
        StairsRun() { Category = Category.Of(BuiltInCategory.OST_Stairs); }
        public double BaseElevation => ((LocationCurve)Location).Curve.GetEndPoint(0).Z;
        public double TopElevation { get; set; }
        public double ActualRunWidth { get; set; }
        public Stairs GetStairs() => doc.GetElement(stairsId) as Stairs;
        internal override bool DependsOn(ElementId id) => stairsId == id || base.DependsOn(id);

        public static StairsRun CreateStraightRun(Document document, ElementId stairsId, Line locationPath, StairsRunJustification justification)
        {
            var run = document.AddElement(new StairsRun { stairsId = stairsId });
            run.Location = new LocationCurve(locationPath);
            run.TopElevation = locationPath.GetEndPoint(0).Z;
            return run;
        }
    }

    /// <summary>A landing joining the end of one run with the start of the next, at that height.</summary>
    public class StairsLanding : Element
    {
        internal ElementId stairsId;
        StairsLanding() { Category = Category.Of(BuiltInCategory.OST_Stairs); }
        public double BaseElevation { get; private set; }

        /// <summary>No landing (an empty list) where the first run does not end at the height where the second begins.</summary>
        public static IList<ElementId> CreateAutomaticLanding(Document document, ElementId firstRunId, ElementId secondRunId)
        {
            StairsRun a = (StairsRun)document.GetElement(firstRunId), b = (StairsRun)document.GetElement(secondRunId);
            if (Math.Abs(a.TopElevation - b.BaseElevation) > 1e-9) return new List<ElementId>();
            var landing = document.AddElement(new StairsLanding { stairsId = a.stairsId, BaseElevation = a.TopElevation });
            landing.Location = new LocationPoint((((LocationCurve)a.Location).Curve.GetEndPoint(1) + ((LocationCurve)b.Location).Curve.GetEndPoint(0)) / 2);
            return new List<ElementId> { landing.Id };
        }
    }

    public enum RailingPlacementPosition { Treads }

    public class Railing : Element
    {
        Railing() { Category = Category.Of(BuiltInCategory.OST_StairsRailing); }
        public ElementId HostId { get; private set; }

        /// <summary>The railings of stairs, one on each side.</summary>
        public static ICollection<ElementId> Create(Document document, ElementId stairsOrRampId, ElementId railingTypeId, RailingPlacementPosition placePosition)
        {
            var ids = new List<ElementId>();
            for (int i = 0; i < 2; i++) { var r = document.AddElement(new Railing { HostId = stairsOrRampId }); r.ChangeTypeId(railingTypeId); ids.Add(r.Id); }
            return ids;
        }
    }

    /// <summary>Stairs are made and edited in a scope: its Start makes the stairs, its Commit ends the edit.</summary>
    public class StairsEditScope : IDisposable
    {
        readonly Document doc;
        readonly TransactionGroup group;
        public StairsEditScope(Document document, string transactionName) { doc = document; group = new TransactionGroup(document, transactionName); }
        public bool IsActive => group.HasStarted();

        public ElementId Start(ElementId baseLevelId, ElementId topLevelId)
        {
            group.Start();
            using (var t = new Transaction(doc, "楼梯"))
            {
                t.Start();
                var stairs = Stairs.Make(doc, baseLevelId, topLevelId);
                t.Commit();
                return stairs.Id;
            }
        }

        public TransactionStatus Commit(IFailuresPreprocessor failuresPreprocessor)
        {
            if (failuresPreprocessor.PreprocessFailures(new FailuresAccessor(doc, null)) == FailureProcessingResult.ProceedWithRollBack) return group.RollBack();
            return group.Assimilate();
        }

        public void Dispose() { if (group.HasStarted()) group.RollBack(); }
    }
}
