// Stand-in for Revit's API (not Revit): floors (and the floor types that ceilings here are made of too) and wall sweeps.
// A floor keeps its boundary as its sketch (and as sketch lines that depend on it); its level, offset and type are parameters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FloorType : HostObjAttributes
    {
        FloorType()
        {
            Category = Category.Of(BuiltInCategory.OST_Floors);
            AddParameter(BuiltInParameter.FLOOR_ATTR_DEFAULT_THICKNESS_PARAM, 100 / 304.8);
        }
        /// <summary>One layer as thick as the type.</summary>
        public override CompoundStructure GetCompoundStructure() => new CompoundStructure(new List<CompoundStructureLayer> { new CompoundStructureLayer(get_Parameter(BuiltInParameter.FLOOR_ATTR_DEFAULT_THICKNESS_PARAM).AsDouble(), MaterialFunctionAssignment.Structure, ElementId.InvalidElementId) });
        public override void SetCompoundStructure(CompoundStructure structure) { get_Parameter(BuiltInParameter.FLOOR_ATTR_DEFAULT_THICKNESS_PARAM).Set(structure.GetWidth()); }
    }

    public class Floor : HostObject
    {
        internal readonly List<Curve> sketch = new List<Curve>();
        Floor()
        {
            Category = Category.Of(BuiltInCategory.OST_Floors);
            AddParameter(BuiltInParameter.LEVEL_PARAM, () => LevelId, v => LevelId = (ElementId)v);
            AddParameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM, 0.0);
            AddParameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
            AddParameter(BuiltInParameter.ALL_MODEL_MARK);
        }
        public FloorType FloorType { get { return doc.GetElement(GetTypeId()) as FloorType; } set { ChangeTypeId(value.Id); } }

        internal static Floor Make(Document document, CurveArray profile, FloorType type, Level level, bool structural)
        {
            var loop = profile.Cast<Curve>().ToList();
            if (loop.Count < 3) throw new Autodesk.Revit.Exceptions.ArgumentException("The floor boundary is not closed.");
            var floor = document.AddElement(new Floor());
            floor.sketch.AddRange(loop);
            if (!document.loading) floor.AddSketchLines();
            floor.ChangeTypeId((type ?? document.All.OfType<FloorType>().FirstOrDefault())?.Id ?? ElementId.InvalidElementId);
            floor.LevelId = (level ?? document.All.OfType<Level>().OrderBy(l => Math.Abs(l.Elevation - loop[0].GetEndPoint(0).Z)).FirstOrDefault())?.Id ?? ElementId.InvalidElementId;
            if (structural) floor.AddParameter(BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL, 1);
            return floor;
        }

        /// <summary>Its sketch lines (a model file's floors get theirs once the file has given its elements their ids).</summary>
        internal void AddSketchLines() { foreach (var c in sketch) doc.AddElement(new SketchLine(Id, c)); }

        /// <summary>A box under the extent of its sketch (its top), as thick as its type.</summary>
        public override GeometryElement get_Geometry(Options options)
        {
            var g = base.get_Geometry(options);
            XYZ min, max;
            double t = FloorType?.get_Parameter(BuiltInParameter.FLOOR_ATTR_DEFAULT_THICKNESS_PARAM).AsDouble() ?? 0;
            if (Extent(out min, out max) && t > 0) g.items.Add(Boxes.Make(this, new XYZ(min.X, min.Y, max.Z - t), XYZ.BasisX, XYZ.BasisY, max.X - min.X, max.Y - min.Y, t));
            return g;
        }

        internal override bool Extent(out XYZ min, out XYZ max)
        {
            var pts = sketch.SelectMany(c => new[] { c.GetEndPoint(0), c.GetEndPoint(1) }).ToList();
            double t = FloorType?.get_Parameter(BuiltInParameter.FLOOR_ATTR_DEFAULT_THICKNESS_PARAM).AsDouble() ?? 0;
            min = new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z) - t);
            max = new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z));
            return true;
        }
    }

    public enum WallSweepType { Sweep, Reveal }
    public enum DistanceMeasuredFrom { Base, Top }

    public class WallSweepInfo
    {
        public WallSweepInfo(WallSweepType type, bool isVertical) { WallSweepType = type; IsVertical = isVertical; }
        public WallSweepType WallSweepType { get; }
        public bool IsVertical { get; }
        public double Distance { get; set; }
        public double WallOffset { get; set; }
        public DistanceMeasuredFrom DistanceMeasuredFrom { get; set; }
        public ElementId ProfileId { get; set; } = ElementId.InvalidElementId;
    }

    public class WallSweep : Element
    {
        WallSweep() { Category = Category.Of(BuiltInCategory.OST_Cornices); }
        ElementId wallId;

        public static WallSweep Create(Wall wall, ElementId wallSweepTypeId, WallSweepInfo wallSweepInfo)
        {
            var sweep = wall.Document.AddElement(new WallSweep { wallId = wall.Id });
            sweep.ChangeTypeId(wallSweepTypeId ?? ElementId.InvalidElementId);
            sweep.LevelId = wall.LevelId;
            sweep.Location = new LocationCurve(((LocationCurve)wall.Location).Curve);
            return sweep;
        }

        internal override bool DependsOn(ElementId id) => wallId == id || base.DependsOn(id);
    }
}
