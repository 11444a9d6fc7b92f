// Stand-in for Revit's API (not Revit): creation calls that add real elements with the values passed in.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural, Beam, Brace, Column, Footing, UnknownFraming }
    public class Rebar : Element { internal Rebar() { Category = Category.Of(BuiltInCategory.OST_Rebar); } }
}

namespace Autodesk.Revit.Creation
{
    public class Document
    {
        internal readonly Autodesk.Revit.DB.Document doc;
        internal Document(Autodesk.Revit.DB.Document document) { doc = document; }

        /// <summary>The older text-note call: a note in the view at the origin, its text along baseVec.</summary>
        public TextNote NewTextNote(View view, XYZ origin, XYZ baseVec, XYZ upVec, double lineWidth, TextAlignFlags textAlign, string text)
        {
            var note = TextNote.Create(doc, view.Id, origin, text, new TextNoteOptions { Rotation = Math.Atan2(baseVec.Y, baseVec.X) });
            note.Width = lineWidth;
            return note;
        }

        internal FamilyInstance Place(FamilySymbol symbol, Location location, Level level, StructuralType type, Element host)
        {
            if (symbol == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException("symbol");
            if (!symbol.IsActive && !doc.loading) throw new Autodesk.Revit.Exceptions.ArgumentException("The symbol is not active.");
            var fi = doc.AddElement(new FamilyInstance());
            fi.ChangeTypeId(symbol.Id);
            symbol.Family?.AddInstanceParameters(fi);
            // a beam always lies along a line: one placed at a point starts there, a foot along X, until its curve is set
            fi.Location = type == StructuralType.Beam && location is LocationPoint start ? new LocationCurve(Line.CreateBound(start.Point, start.Point + XYZ.BasisX)) : location;
            fi.StructuralType = type;
            if (level != null) fi.LevelId = level.Id;
            if (host != null) fi.hostId = host.Id;
            var category = symbol.Category?.BuiltInCategory;
            if (category == BuiltInCategory.OST_Columns || category == BuiltInCategory.OST_StructuralColumns) { fi.AddParameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM, ElementId.InvalidElementId); fi.AddParameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM, () => fi.LevelId, v => fi.LevelId = (ElementId)v); fi.AddParameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM); fi.AddParameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM); }
            if (category == BuiltInCategory.OST_Doors || category == BuiltInCategory.OST_Windows) fi.AddParameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM, 0.0);
            if (type == StructuralType.Beam) foreach (var bip in new[] { BuiltInParameter.BEAM_H_JUSTIFICATION, BuiltInParameter.BEAM_V_JUSTIFICATION, BuiltInParameter.STRUCTURAL_MIRRORED }) fi.AddParameter(bip);
            if (level != null && location is LocationPoint lp) fi.get_Parameter(BuiltInParameter.INSTANCE_FREE_HOST_OFFSET_PARAM).Set(lp.Point.Z - level.Elevation);
            return fi;
        }

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType) => Place(symbol, new LocationPoint(location), null, structuralType, null);
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType) => Place(symbol, new LocationPoint(location), level, structuralType, null);
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, StructuralType structuralType) => Place(symbol, new LocationPoint(location), doc.GetElement(host?.LevelId ?? ElementId.InvalidElementId) as Level, structuralType, host);
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Level level, StructuralType structuralType) => Place(symbol, new LocationPoint(location), level, structuralType, host);
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, XYZ referenceDirection, Element host, StructuralType structuralType)
        {
            double angle = Math.Atan2(referenceDirection.Y, referenceDirection.X);
            return Place(symbol, new LocationPoint(location, angle), doc.GetElement(host?.LevelId ?? ElementId.InvalidElementId) as Level, structuralType, host);
        }
        public FamilyInstance NewFamilyInstance(Curve curve, FamilySymbol symbol, Level level, StructuralType structuralType) => Place(symbol, new LocationCurve(curve), level, structuralType, null);
        public FamilyInstance NewFamilyInstance(Line line, FamilySymbol symbol, View specView) { var fi = Place(symbol, new LocationCurve(line), null, StructuralType.NonStructural, null); fi.OwnerViewId = specView.Id; return fi; }
        public FamilyInstance NewFamilyInstance(XYZ origin, FamilySymbol symbol, View specView) { var fi = Place(symbol, new LocationPoint(origin), null, StructuralType.NonStructural, null); fi.OwnerViewId = specView.Id; return fi; }
        public FamilyInstance NewFamilyInstance(Reference reference, XYZ location, XYZ referenceDirection, FamilySymbol symbol) => Place(symbol, new LocationPoint(location), null, StructuralType.NonStructural, doc.GetElement(reference.ElementId));
        public FamilyInstance NewFamilyInstance(Reference reference, Line position, FamilySymbol symbol) => Place(symbol, new LocationCurve(position), null, StructuralType.NonStructural, doc.GetElement(reference.ElementId));

        public Autodesk.Revit.DB.Architecture.RoomTag NewRoomTag(LinkElementId roomId, UV point, ElementId viewId)
        {
            var room = doc.GetElement(roomId.HostElementId) as Autodesk.Revit.DB.Architecture.Room ?? throw new Autodesk.Revit.Exceptions.ArgumentException("roomId is not a room.");
            var tag = doc.AddElement(new Autodesk.Revit.DB.Architecture.RoomTag { roomId = room.Id, OwnerViewId = viewId });
            tag.Location = new LocationPoint(new XYZ(point.U, point.V, (room.Level?.Elevation ?? 0)));
            return tag;
        }

        public ModelCurve NewModelCurve(Curve curve, SketchPlane sketchPlane)
        {
            var mc = doc.AddElement(curve is Arc ? (ModelCurve)new ModelArc() : new ModelLine());
            mc.Location = new LocationCurve(curve);
            mc.SketchPlane = sketchPlane;
            return mc;
        }

        public Dimension NewDimension(View view, Line line, ReferenceArray references) => NewDimension(view, line, references, null);
        public Dimension NewDimension(View view, Line line, ReferenceArray references, DimensionType dimensionType)
        {
            if (references.Size < 2) throw new Autodesk.Revit.Exceptions.ArgumentException("A dimension needs two references.");
            var dim = doc.AddElement((Dimension)Activator.CreateInstance(typeof(Dimension), true));
            dim.OwnerViewId = view.Id;
            dim.line = line;
            foreach (Reference r in references) dim.References.Append(r);
            dim.ChangeTypeId((dimensionType ?? doc.All.OfType<DimensionType>().FirstOrDefault())?.Id ?? ElementId.InvalidElementId);
            dim.Measure();
            return dim;
        }

        public Group NewGroup(ICollection<ElementId> elementIds) => Group.Make(doc, elementIds);
        public Group PlaceGroup(XYZ location, GroupType groupType) => Group.Place(doc, location, groupType);
        public Floor NewFloor(CurveArray profile, FloorType floorType, Level level, bool structural, XYZ normal) => Floor.Make(doc, profile, floorType, level, structural);
        public Floor NewFloor(CurveArray profile, FloorType floorType, Level level, bool structural) => Floor.Make(doc, profile, floorType, level, structural);
        /// <summary>A rectangular opening in a wall between two corners.</summary>
        public Opening NewOpening(Wall wall, XYZ pntStart, XYZ pntEnd) => Opening.Make(doc, wall, pntStart, pntEnd);

        public FamilyInstance NewElbowFitting(Connector connector1, Connector connector2) => Fitting(connector1, connector2);
        public FamilyInstance NewTeeFitting(Connector connector1, Connector connector2, Connector connector3) => Fitting(connector1, connector2, connector3);
        public FamilyInstance NewUnionFitting(Connector connector1, Connector connector2) => Fitting(connector1, connector2);
        public FamilyInstance NewCrossFitting(Connector connector1, Connector connector2, Connector connector3, Connector connector4) => Fitting(connector1, connector2, connector3, connector4);

        /// <summary>A fitting joining the runs: at the middle of the connectors (a tee or cross at the first two's), one connector of its own connected to each.</summary>
        FamilyInstance Fitting(params Connector[] runs)
        {
            var fitting = doc.AddElement(new FamilyInstance());
            var kind = runs[0].Owner.Category.BuiltInCategory;
            fitting.Category = Category.Of(kind == BuiltInCategory.OST_DuctCurves ? BuiltInCategory.OST_DuctFitting : kind == BuiltInCategory.OST_PipeCurves ? BuiltInCategory.OST_PipeFitting
                : kind == BuiltInCategory.OST_Conduit ? BuiltInCategory.OST_ConduitFitting : BuiltInCategory.OST_CableTrayFitting);
            fitting.Location = new LocationPoint((runs[0].Origin + runs[1].Origin) / 2);
            fitting.connectors = runs.Select(run => new Connector(fitting, () => run.Origin)).ToList();
            for (int i = 0; i < runs.Length; i++) fitting.connectors[i].ConnectTo(runs[i]);
            return fitting;
        }
        public IndependentTag NewTag(View view, Element elementToTag, bool addLeader, TagMode tagMode, TagOrientation tagOrientation, XYZ point) => IndependentTag.Make(doc, view, elementToTag, addLeader, point);
        public ReferencePlane NewReferencePlane(XYZ bubbleEnd, XYZ freeEnd, XYZ cutVec, View pView) => ReferencePlane.Make(doc, bubbleEnd, freeEnd, cutVec, pView);

        public DetailCurve NewDetailCurve(View view, Curve curve)
        {
            var dc = doc.AddElement(curve is Arc ? (DetailCurve)new DetailArc() : new DetailLine());
            dc.Location = new LocationCurve(curve);
            dc.OwnerViewId = view.Id;
            return dc;
        }

        public ModelCurveArray NewRoomBoundaryLines(SketchPlane sketchPlane, CurveArray curves, View view) => Lines(sketchPlane, curves, BuiltInCategory.OST_RoomSeparationLines);
        public ModelCurveArray NewAreaBoundaryLine(SketchPlane sketchPlane, Curve curve, ViewPlan view) => Lines(sketchPlane, new CurveArray { curve }, BuiltInCategory.OST_AreaSchemeLines);

        ModelCurveArray Lines(SketchPlane sketchPlane, CurveArray curves, BuiltInCategory category)
        {
            var result = new ModelCurveArray();
            foreach (Curve c in curves)
            {
                var mc = NewModelCurve(c, sketchPlane);
                mc.Category = Category.Of(category);
                result.Append(mc);
            }
            return result;
        }

        public Autodesk.Revit.DB.Architecture.Room NewRoom(Level level, UV point)
        {
            var room = doc.AddElement(new Autodesk.Revit.DB.Architecture.Room());
            room.LevelId = level.Id;
            room.Location = new LocationPoint(new XYZ(point.U, point.V, level.Elevation));
            room.Name = "房间";
            room.Number = (doc.All.OfType<Autodesk.Revit.DB.Architecture.Room>().Count()).ToString();
            return room;
        }

        public Autodesk.Revit.DB.Mechanical.Space NewSpace(Level level, UV point)
        {
            var space = doc.AddElement((Autodesk.Revit.DB.Mechanical.Space)Activator.CreateInstance(typeof(Autodesk.Revit.DB.Mechanical.Space), true));
            space.LevelId = level.Id;
            space.Location = new LocationPoint(new XYZ(point.U, point.V, level.Elevation));
            space.Name = "空间";
            return space;
        }

        public ICollection<ElementId> NewRooms2(Level level, Phase phase) => NewRooms2(level);

        /// <summary>A room in each closed region of the level that has none: the cells between the level's walls.</summary>
        public ICollection<ElementId> NewRooms2(Level level)
        {
            var made = new List<ElementId>();
            var walls = doc.All.OfType<Wall>().Where(w => w.LevelId == level.Id).Select(w => (w.Location as LocationCurve)?.Curve as Line).Where(c => c != null).ToList();
            var xs = walls.Where(c => Math.Abs(c.Direction.X) < 1e-9).Select(c => c.GetEndPoint(0).X).Distinct().OrderBy(x => x).ToList();
            var ys = walls.Where(c => Math.Abs(c.Direction.Y) < 1e-9).Select(c => c.GetEndPoint(0).Y).Distinct().OrderBy(y => y).ToList();
            for (int i = 1; i < xs.Count; i++)
                for (int j = 1; j < ys.Count; j++)
                {
                    var centre = new XYZ((xs[i - 1] + xs[i]) / 2, (ys[j - 1] + ys[j]) / 2, level.Elevation);
                    if (doc.GetRoomAtPoint(centre) != null) continue;
                    var room = NewRoom(level, new UV(centre.X, centre.Y));
                    if (room.Area > 0) made.Add(room.Id); else doc.Delete(room.Id);
                }
            return made;
        }

        public Grid NewGrid(Line line) => Grid.Create(doc, line);
        public Grid NewGrid(Arc arc) => Grid.Create(doc, arc);
        public Level NewLevel(double elevation) => Level.Create(doc, elevation);
        public ViewPlan NewViewPlan(string name, Level level, ViewPlanType type) { var v = ViewPlan.Create(doc, ElementId.InvalidElementId, level.Id); if (name != null) v.Name = name; return v; }
    }



    public class FamilyItemFactory : Document
    {
        internal FamilyItemFactory(Autodesk.Revit.DB.Document document) : base(document) { }
        public Extrusion NewExtrusion(bool isSolid, CurveArrArray profile, SketchPlane sketchPlane, double end) => doc.AddElement(new Extrusion(profile, sketchPlane, end));
        /// <summary>Locks a face to a plane in Revit; nothing moves in the stand-in.</summary>
        public Dimension NewAlignment(View view, Reference reference1, Reference reference2) { doc.CheckModifiable(); return null; }
    }

    public class Application
    {
        readonly Autodesk.Revit.ApplicationServices.Application app;
        internal Application(Autodesk.Revit.ApplicationServices.Application app) { this.app = app; }
        public XYZ NewXYZ(double x, double y, double z) => new XYZ(x, y, z);
        public Options NewGeometryOptions() => new Options();
        public ElementSet NewElementSet() => new ElementSet();
        public Line NewLineBound(XYZ a, XYZ b) => Line.CreateBound(a, b);
        public Line NewLineUnbound(XYZ origin, XYZ direction) => Line.CreateUnbound(origin, direction);
        public Arc NewArc(XYZ end0, XYZ end1, XYZ pointOnArc) => Arc.Create(end0, end1, pointOnArc);
        public CurveArray NewCurveArray() => new CurveArray();
        public CurveArrArray NewCurveArrArray() => new CurveArrArray();
        public ReferenceArray NewReferenceArray() => new ReferenceArray();
        
        public Plane NewPlane(XYZ normal, XYZ origin) => new Plane(normal, origin);
        public ExternalDefinitionCreationOptions NewExternalDefinitionCreationOptions(string name, ParameterType type) => new ExternalDefinitionCreationOptions(name, type);
        public TypeBinding NewTypeBinding(CategorySet categories) => new TypeBinding(categories);
        public InstanceBinding NewInstanceBinding(CategorySet categories) => new InstanceBinding(categories);
        public CategorySet NewCategorySet() => new CategorySet();
    }
}
