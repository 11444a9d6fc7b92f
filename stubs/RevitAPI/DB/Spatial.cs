// Stand-in for Revit's API (not Revit): rooms, spaces and the MEP curve classes (pipes, ducts, cable trays).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class SpatialElement : Element
    {
        internal SpatialElement()
        {
            AddParameter(BuiltInParameter.ROOM_NAME, () => Name, v => Name = (string)v);
            AddParameter(BuiltInParameter.ROOM_NUMBER, "1");
            AddParameter(BuiltInParameter.ROOM_UPPER_OFFSET, 10.0);
            AddParameter(BuiltInParameter.ROOM_LOWER_OFFSET, 0.0);
            AddParameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
        }

        public string Number { get { return get_Parameter(BuiltInParameter.ROOM_NUMBER).AsString(); } set { get_Parameter(BuiltInParameter.ROOM_NUMBER).Set(value); } }
        public Level Level => doc?.GetElement(LevelId) as Level;
        public virtual double Area => 0;
        public double Perimeter => 0;
        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options) => new List<IList<BoundarySegment>>();
    }

    public class Area : SpatialElement
    {
        internal Area() { Category = Category.Of(BuiltInCategory.OST_Areas); }
    }

    /// <summary>The element filter that passes areas.</summary>
    public class AreaFilter : ElementSlowFilter
    {
        public AreaFilter() : base(false) { }
        internal override bool Test(Element e) => e is Area;
    }

    public class Opening : Element { internal Opening() { Category = Category.Of(BuiltInCategory.OST_SWallRectOpening); } }

    public class SpatialElementBoundaryOptions
    {
        public SpatialElementBoundaryLocation SpatialElementBoundaryLocation { get; set; }
        public bool StoreFreeBoundaryFaces { get; set; }
    }

    public enum SpatialElementBoundaryLocation { Finish, Center, CoreBoundary, CoreCenter }

    public class BoundarySegment
    {
        internal BoundarySegment(Curve curve, ElementId elementId) { this.curve = curve; ElementId = elementId; }
        readonly Curve curve;
        public Curve GetCurve() => curve;
        public ElementId ElementId { get; }
        public ElementId LinkElementId => ElementId.InvalidElementId;
    }

    public class MEPCurveType : ElementType { }

    public abstract class MEPCurve : Element
    {
        internal MEPCurve()
        {
            AddParameter(BuiltInParameter.RBS_OFFSET_PARAM, 0.0);
            AddParameter(BuiltInParameter.RBS_START_LEVEL_PARAM, () => LevelId, v => LevelId = (ElementId)v);
            AddParameter(BuiltInParameter.CURVE_ELEM_LENGTH, () => (Location as LocationCurve)?.Curve.Length, null);
            AddParameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
        }

        public double Diameter => get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM)?.AsDouble() ?? 0;
        public double Width => get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM)?.AsDouble() ?? 0;
        public double Height => get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM)?.AsDouble() ?? 0;
        public Level ReferenceLevel => doc?.GetElement(LevelId) as Level;

        internal static T Make<T>(Document document, T curve, ElementId typeId, ElementId levelId, XYZ start, XYZ end) where T : MEPCurve
        {
            document.AddElement(curve);
            curve.ChangeTypeId(typeId);
            curve.LevelId = levelId;
            curve.Location = new LocationCurve(Line.CreateBound(start, end));
            return curve;
        }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Room : SpatialElement
    {
        internal Room() { Category = Category.Of(BuiltInCategory.OST_Rooms); }
        public double UnboundedHeight => get_Parameter(BuiltInParameter.ROOM_UPPER_OFFSET).AsDouble();
        public bool IsPointInRoom(XYZ point) => false;
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class RoomTag : Element
    {
        internal RoomTag() { Category = Category.Of(BuiltInCategory.OST_RoomTags); }
        internal ElementId roomId = ElementId.InvalidElementId;
        public Room Room => doc?.GetElement(roomId) as Room;
        public XYZ TagHeadPosition { get { return ((LocationPoint)Location).Point; } set { ((LocationPoint)Location).Point = value; } }
        public bool HasLeader { get; set; }
        internal override bool DependsOn(ElementId id) => roomId == id || OwnerViewId == id || base.DependsOn(id);
    }

    /// <summary>The element filter that passes rooms.</summary>
    public class RoomFilter : ElementSlowFilter
    {
        public RoomFilter() : base(false) { }
        internal override bool Test(Element e) => e is Room;
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    /// <summary>The element filter that passes spaces.</summary>
    public class SpaceFilter : ElementSlowFilter
    {
        public SpaceFilter() : base(false) { }
        internal override bool Test(Element e) => e is Space;
    }

    public class Space : SpatialElement
    {
        internal Space() { Category = Category.Of(BuiltInCategory.OST_MEPSpaces); }
    }

    public class Duct : MEPCurve
    {
        Duct()
        {
            Category = Category.Of(BuiltInCategory.OST_DuctCurves);
            AddParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM, 1.0);
            AddParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, 1.0);
        }

        public static Duct Create(Document document, ElementId systemTypeId, ElementId ductTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint) => Make(document, new Duct(), ductTypeId, levelId, startPoint, endPoint);
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class Pipe : MEPCurve
    {
        Pipe()
        {
            Category = Category.Of(BuiltInCategory.OST_PipeCurves);
            AddParameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, 0.328);
            AddParameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM, ElementId.InvalidElementId);
        }

        public new double Diameter => get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).AsDouble();

        public static Pipe Create(Document document, ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            var p = Make(document, new Pipe(), pipeTypeId, levelId, startPoint, endPoint);
            p.get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM).Set(systemTypeId);
            return p;
        }
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class PipeType : MEPCurveType { PipeType() { Category = Category.Of(BuiltInCategory.OST_PipeCurves); } }
}

namespace Autodesk.Revit.DB.Electrical
{
    public class CableTray : MEPCurve
    {
        CableTray()
        {
            Category = Category.Of(BuiltInCategory.OST_CableTray);
            AddParameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM, 1.0);
        }

        public static CableTray Create(Document document, ElementId cableTrayType, XYZ startPoint, XYZ endPoint, ElementId levelId) => Make(document, new CableTray(), cableTrayType, levelId, startPoint, endPoint);
    }
}

namespace Autodesk.Revit.DB.Structure.StructuralSections
{
    public enum StructuralSectionShape { NotDefined, IWideFlange, RectangleParameterized, RoundBar, RectangularBar, PipeStandard }
}
