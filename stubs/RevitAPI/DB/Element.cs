// Stand-in for Revit's API (not Revit): the element base class, types, locations.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Element : IDisposable
    {
        internal readonly List<Parameter> parameters = new List<Parameter>();
        internal Document doc;
        string name = "";
        Location location;
        ElementId typeId = ElementId.InvalidElementId;
        ElementId levelId = ElementId.InvalidElementId;

        protected Element() { }

        public Document Document => doc;
        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public string UniqueId => "standin-" + Id.Value.ToString("x8");
        public bool IsValidObject => doc != null && doc.GetElement(Id) == this;
        public virtual string Name { get { return name; } set { var old = name; Changed(() => name = old); name = value; } }
        public virtual Category Category { get; internal set; }
        public virtual ElementId LevelId { get { return levelId; } internal set { var old = levelId; Changed(() => levelId = old); levelId = value; } }
        public Location Location { get { return location; } internal set { location = value; if (value != null) value.owner = this; } }
        public ElementId OwnerViewId { get; internal set; } = ElementId.InvalidElementId;
        internal ElementId groupId = ElementId.InvalidElementId;
        public ElementId GroupId => groupId;
        public ElementId AssemblyInstanceId => ElementId.InvalidElementId;
        public WorksetId WorksetId => WorksetId.InvalidWorksetId;
        public bool ViewSpecific => OwnerViewId != ElementId.InvalidElementId;
        public bool Pinned { get; set; }
        public virtual ElementId GetTypeId() => typeId;
        public virtual ElementId ChangeTypeId(ElementId id) { var old = typeId; Changed(() => typeId = old); typeId = id; return id; }
        public virtual bool CanHaveTypeAssigned() => !(this is ElementType);

        public ParameterSet Parameters => new ParameterSet(parameters);
        public ParameterMap ParametersMap => new ParameterMap(parameters);
        public IList<Parameter> GetOrderedParameters() => parameters.ToList();
        public Parameter LookupParameter(string name) => parameters.FirstOrDefault(p => p.Definition.Name == name);
        public IList<Parameter> GetParameters(string name) => parameters.Where(p => p.Definition.Name == name).ToList();
        public Parameter get_Parameter(BuiltInParameter parameterId) => parameters.FirstOrDefault(p => (p.Definition as InternalDefinition)?.BuiltInParameter == parameterId);
        public Parameter get_Parameter(Guid guid) => parameters.FirstOrDefault(p => (p.Definition as ExternalDefinition)?.GUID == guid);
        public Parameter get_Parameter(Definition definition) => parameters.FirstOrDefault(p => p.Definition == definition || (p.Definition.Name == definition.Name && p.Definition.GetType() == definition.GetType()));
        public Parameter get_Parameter(string name) => LookupParameter(name);

        internal Element MemberwiseCloneElement()
        {
            var copy = (Element)Activator.CreateInstance(GetType(), true);
            copy.Category = Category;
            foreach (var p in parameters)
            {
                // A built-in parameter the copy already has takes the value; one worked out from the element's state stays as it is.
                var bip = (p.Definition as InternalDefinition)?.BuiltInParameter ?? BuiltInParameter.INVALID;
                var own = bip == BuiltInParameter.INVALID ? null : copy.parameters.FirstOrDefault(x => (x.Definition as InternalDefinition)?.BuiltInParameter == bip);
                if (own != null)
                {
                    if (own.getter == null) own.value = p.Raw;
                    continue;
                }
                var q = copy.AddParameter(p.Definition, p.StorageType, p.getter == null ? p.Raw : null);
                q.IsReadOnly = p.IsReadOnly;
            }
            CopyTo(copy);
            doc.AddElement(copy);
            return copy;
        }

        internal virtual void CopyTo(Element copy) { }

        public bool IsHidden(View view) => view.Hides(Id);

        public virtual BoundingBoxXYZ get_BoundingBox(View view)
        {
            XYZ min, max;
            if (!Extent(out min, out max)) return null;
            return new BoundingBoxXYZ { Min = min, Max = max };
        }

        /// <summary>The extent the stand-in knows of: the location, raised by the element's height where it has one.</summary>
        internal virtual bool Extent(out XYZ min, out XYZ max)
        {
            min = max = null;
            var pts = new List<XYZ>();
            if (Location is LocationCurve lc) { pts.Add(lc.Curve.GetEndPoint(0)); pts.Add(lc.Curve.GetEndPoint(1)); if (lc.Curve is Arc arc) pts.Add(arc.Evaluate(0.5, true)); }
            else if (Location is LocationPoint lp) pts.Add(lp.Point);
            if (pts.Count == 0) return false;
            double h = Height();
            min = new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z));
            max = new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z) + h);
            return true;
        }

        internal virtual double Height() => 0;

        /// <summary>Whether deleting the element with this id deletes this one too (its type, level or host).</summary>
        internal virtual bool DependsOn(ElementId id) => typeId == id || levelId == id;
        /// <summary>The elements that depend on this one (deleted with it) and pass the filter.</summary>
        public IList<ElementId> GetDependentElements(ElementFilter filter) =>
            doc.All.Where(x => x.DependsOn(Id) && (filter == null || filter.PassesFilter(x))).Select(x => x.Id).ToList();

        /// <summary>The face or edge a reference points at (walls and sized family instances have box solids).</summary>
        public GeometryObject GetGeometryObjectFromReference(Reference reference) => reference.geometry;

        public virtual GeometryElement get_Geometry(Options options) => new GeometryElement { owner = this };

        internal readonly Dictionary<Guid, ExtensibleStorage.Entity> entities = new Dictionary<Guid, ExtensibleStorage.Entity>();

        public ExtensibleStorage.Entity GetEntity(ExtensibleStorage.Schema schema)
        {
            ExtensibleStorage.Entity e;
            // no schema (none of that GUID is loaded): the element carries no entity of it
            return schema != null && entities.TryGetValue(schema.GUID, out e) ? new ExtensibleStorage.Entity(e) : new ExtensibleStorage.Entity();
        }

        public void SetEntity(ExtensibleStorage.Entity entity)
        {
            if (!entity.IsValid()) throw new Autodesk.Revit.Exceptions.ArgumentException("The entity is not valid.");
            var guid = entity.SchemaGUID;
            ExtensibleStorage.Entity old;
            bool had = entities.TryGetValue(guid, out old);
            Changed(() => { if (had) entities[guid] = old; else entities.Remove(guid); });
            entities[guid] = new ExtensibleStorage.Entity(entity);
        }

        public bool DeleteEntity(ExtensibleStorage.Schema schema)
        {
            if (!entities.ContainsKey(schema.GUID)) return false;
            var old = entities[schema.GUID];
            Changed(() => entities[schema.GUID] = old);
            return entities.Remove(schema.GUID);
        }

        public IList<Guid> GetEntitySchemaGuids() => entities.Keys.ToList();

        public virtual void Dispose() { }

        public override string ToString() => GetType().FullName;

        /// <summary>A change of an element in a document: see Document.Changed.</summary>
        internal void Changed(Action undo) => doc?.Changed(undo);

        internal Parameter AddParameter(BuiltInParameter bip, object value = null, bool readOnly = false)
        {
            var def = new InternalDefinition { Name = BuiltIns.Name(bip), BuiltInParameter = bip, Id = new ElementId(bip), ParameterType = BuiltIns.Kind(bip) };
            var p = new Parameter(this, def, BuiltIns.Storage(bip), value) { IsReadOnly = readOnly };
            parameters.RemoveAll(x => (x.Definition as InternalDefinition)?.BuiltInParameter == bip);
            parameters.Add(p);
            return p;
        }

        internal Parameter AddParameter(BuiltInParameter bip, Func<object> getter, Action<object> setter)
        {
            var p = AddParameter(bip, null, setter == null);
            p.getter = getter;
            p.setter = setter;
            return p;
        }

        internal Parameter AddParameter(Definition def, StorageType storage, object value = null)
        {
            var p = new Parameter(this, def, storage, value);
            parameters.Add(p);
            return p;
        }
    }

    public class ElementType : Element
    {
        public virtual string FamilyName => "";
        public virtual bool CanBeDeleted => true;
        public virtual ElementType Duplicate(string name)
        {
            var copy = (ElementType)MemberwiseCloneElement();
            copy.Name = name;
            return copy;
        }

    }

    public class WorksetId
    {
        public static readonly WorksetId InvalidWorksetId = new WorksetId(-1);
        public WorksetId(int id) { IntegerValue = id; }
        public int IntegerValue { get; }
    }

    public abstract class Location : APIObject
    {
        internal Element owner;
        public virtual bool Move(XYZ translation) => false;
        public virtual bool Rotate(Line axis, double angle) => false;
        internal void Changed(Action undo) => owner?.Changed(undo);
    }

    public class LocationPoint : Location
    {
        XYZ point;
        double rotation;
        public LocationPoint(XYZ point, double rotation = 0) { this.point = point; this.rotation = rotation; }
        public XYZ Point
        {
            get { return point; }
            set { var old = point; Changed(() => point = old); point = value; }
        }
        public double Rotation => rotation;
        public override bool Move(XYZ translation) { Point = point + translation; return true; }
        public override bool Rotate(Line axis, double angle)
        {
            var old = point; var oldR = rotation;
            Changed(() => { point = old; rotation = oldR; });
            point = Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin).OfPoint(point);
            rotation += angle;
            return true;
        }
    }

    public class LocationCurve : Location
    {
        Curve curve;
        public LocationCurve(Curve curve) { this.curve = curve; }
        public Curve Curve
        {
            get { return curve; }
            set { var old = curve; Changed(() => curve = old); curve = value; }
        }
        public override bool Move(XYZ translation) { Curve = curve.CreateTransformed(Transform.CreateTranslation(translation)); return true; }
        public override bool Rotate(Line axis, double angle) { Curve = curve.CreateTransformed(Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin)); return true; }
        public ElementArray get_ElementsAtJoin(int end) => new ElementArray();
        public JoinType get_JoinType(int end) => JoinType.Abut;
        public void set_JoinType(int end, JoinType type) { }
    }

    public enum JoinType { Abut, Miter, SquareOff }

    /// <summary>The list behind the API's collection classes (Size, IsEmpty, enumeration).</summary>
    public abstract class StandInCollection<T> : APIObject, IEnumerable<T>
    {
        internal readonly List<T> items;
        internal StandInCollection(IEnumerable<T> source = null) { items = source?.ToList() ?? new List<T>(); }
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class APIObject : IDisposable
    {
        public virtual bool IsReadOnly => false;
        public virtual void Dispose() { }
    }
}
