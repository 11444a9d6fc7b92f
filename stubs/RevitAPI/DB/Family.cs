// Stand-in for Revit's API (not Revit): families, their types and instances, and the family manager of a family document.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum FamilyPlacementType { OneLevelBased, OneLevelBasedHosted, WorkPlaneBased, CurveBased }

    public class Family : Element
    {
        internal Document source;
        Category familyCategory;

        public Family()
        {
            AddParameter(BuiltInParameter.ALL_MODEL_FAMILY_NAME, () => Name, null);
        }

        public Category FamilyCategory { get { return familyCategory; } set { var old = familyCategory; Changed(() => familyCategory = old); familyCategory = value; } }
        public override Category Category { get { return null; } internal set { } }
        public FamilyPlacementType FamilyPlacementType { get; internal set; } = FamilyPlacementType.OneLevelBased;
        public bool IsEditable => source != null;
        public bool IsInPlace => false;
        public bool IsUserCreated => true;
        public ISet<ElementId> GetFamilySymbolIds() => new HashSet<ElementId>(Symbols.Select(s => s.Id));
        public FamilySymbolSet Symbols => new FamilySymbolSet(doc.All.OfType<FamilySymbol>().Where(s => s.familyId == Id));
        internal override bool DependsOn(ElementId id) => false;

        /// <summary>Makes the family of a family document stand in a project: the family element and one symbol per family type.</summary>
        internal static Family LoadInto(Document target, Document source, string name)
        {
            var family = target.AddElement(new Family());
            family.Name = name;
            family.source = source;
            family.familyCategory = source.OwnerFamily?.FamilyCategory;
            var mgr = source.FamilyManager;
            var types = mgr.Types.Cast<FamilyType>().Where(t => t.Name.Trim().Length > 0).ToList();
            if (types.Count == 0) types.Add(null);
            foreach (var type in types)
            {
                var symbol = target.AddElement(new FamilySymbol { familyId = family.Id });
                symbol.Category = family.familyCategory;
                symbol.Name = type?.Name ?? name;
                foreach (FamilyParameter fp in mgr.Parameters)
                {
                    if (fp.IsInstance) continue;
                    var p = symbol.AddParameter(fp.Definition, fp.StorageType, type?.Raw(fp));
                }
            }
            return family;
        }

        /// <summary>An instance of a family loaded from a file has the family's instance parameters, valued as the symbol's family type.</summary>
        internal void AddInstanceParameters(FamilyInstance instance)
        {
            if (source == null) return;
            var type = source.FamilyManager.types.FirstOrDefault(t => t.Name == instance.Symbol.Name);
            foreach (var fp in source.FamilyManager.parameters.Where(p => p.IsInstance)) instance.AddParameter(fp.Definition, fp.StorageType, type?.Raw(fp));
        }
    }

    /// <summary>A family document's extrusion: it keeps its profile and extent; its geometry is empty (family editing is Revit's).</summary>
    public class Extrusion : Element
    {
        internal Extrusion(CurveArrArray profile, SketchPlane sketchPlane, double end)
        {
            Sketch = profile; SketchPlane = sketchPlane; EndOffset = end;
            AddParameter(BuiltInParameter.MATERIAL_ID_PARAM, ElementId.InvalidElementId);
        }
        public CurveArrArray Sketch { get; }
        public SketchPlane SketchPlane { get; }
        public double StartOffset => 0;
        public double EndOffset { get; }
    }

    public class FamilySymbolSet : StandInCollection<FamilySymbol>
    {
        internal FamilySymbolSet(IEnumerable<FamilySymbol> symbols) : base(symbols) { }
    }

    public class FamilySymbol : ElementType
    {
        internal ElementId familyId = ElementId.InvalidElementId;
        bool active;

        public FamilySymbol()
        {
            AddParameter(BuiltInParameter.SYMBOL_NAME_PARAM, () => Name, v => Name = (string)v);
            AddParameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM, () => FamilyName, null);
            AddParameter(BuiltInParameter.ALL_MODEL_TYPE_NAME, () => Name, null);
            AddParameter(BuiltInParameter.ALL_MODEL_FAMILY_NAME, () => FamilyName, null);
            AddParameter(BuiltInParameter.ALL_MODEL_TYPE_MARK);
            AddParameter(BuiltInParameter.ALL_MODEL_TYPE_COMMENTS);
        }

        public Family Family => doc?.GetElement(familyId) as Family;
        public override string FamilyName => Family?.Name ?? "";
        public bool IsActive => active;
        public void Activate() { Changed(() => active = false); active = true; }
        internal override bool DependsOn(ElementId id) => familyId == id || base.DependsOn(id);
        internal override void CopyTo(Element copy) { ((FamilySymbol)copy).familyId = familyId; }

        /// <summary>A type that gives b and h has the box of its section about the family's origin: a beam's b across y and h below it, another's b along x and h along y.</summary>
        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            Parameter b = LookupParameter("b"), h = LookupParameter("h");
            if (b == null || h == null) return base.get_BoundingBox(view);
            double x = b.AsDouble() / 2, y = h.AsDouble() / 2;
            if (Category?.BuiltInCategory == BuiltInCategory.OST_StructuralFraming) return new BoundingBoxXYZ { Min = new XYZ(0, -x, -2 * y), Max = new XYZ(0, x, 0) };
            return new BoundingBoxXYZ { Min = new XYZ(-x, -y, 0), Max = new XYZ(x, y, 0) };
        }
    }

    public class FamilyInstance : Element
    {
        public GeometryElement GetOriginalGeometry(Options options) => get_Geometry(options);

        internal List<Connector> connectors;
        /// <summary>A family instance's connectors: a fitting has one for each run it joins, a terminal one, all at its point.</summary>
        public MEPModel MEPModel => new MEPModel(new ConnectorManager(connectors ?? (connectors = new List<Connector> { new Connector(this, () => (Location as LocationPoint)?.Point) })));

        /// <summary>A family instance whose type gives its section (b, h): a beam's box hangs below its line; a column's stands on its point.</summary>
        public override GeometryElement get_Geometry(Options options)
        {
            var g = base.get_Geometry(options);
            Parameter b = Symbol?.LookupParameter("b"), h = Symbol?.LookupParameter("h");
            if (b == null || h == null) return g;
            if ((Location as LocationCurve)?.Curve is Line line)
            {
                var side = XYZ.BasisZ.CrossProduct(line.Direction).Normalize();
                g.items.Add(Boxes.Make(this, line.GetEndPoint(0) - side * (b.AsDouble() / 2) - XYZ.BasisZ * h.AsDouble(), line.Direction, side, line.Length, b.AsDouble(), h.AsDouble()));
            }
            else if (Location is LocationPoint lp)
            {
                var t = GetTransform();
                g.items.Add(Boxes.Make(this, lp.Point - t.BasisX * (b.AsDouble() / 2) - t.BasisY * (h.AsDouble() / 2), t.BasisX, t.BasisY, b.AsDouble(), h.AsDouble(), Height()));
                g.items.Add(new GeometryInstance { Transform = t });   // its symbol's geometry is Revit's (empty); the box stands beside it
            }
            return g;
        }
        /// <summary>The box of its solid where it has one (a beam's reaches below its line).</summary>
        internal override bool Extent(out XYZ min, out XYZ max)
        {
            var solid = get_Geometry(new Options()).OfType<Solid>().FirstOrDefault();
            if (solid == null) return base.Extent(out min, out max);
            min = solid.extent.MinimumPoint;
            max = solid.extent.MaximumPoint;
            return true;
        }

        internal ElementId hostId = ElementId.InvalidElementId;

        internal FamilyInstance()
        {
            AddParameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
            AddParameter(BuiltInParameter.ALL_MODEL_MARK);
            AddParameter(BuiltInParameter.ELEM_TYPE_PARAM, () => GetTypeId(), v => ChangeTypeId((ElementId)v));
            AddParameter(BuiltInParameter.ELEM_FAMILY_PARAM, () => Symbol?.familyId, null);
            AddParameter(BuiltInParameter.FAMILY_LEVEL_PARAM, () => LevelId, v => LevelId = (ElementId)v);
            AddParameter(BuiltInParameter.INSTANCE_FREE_HOST_OFFSET_PARAM, 0.0);
            AddParameter(BuiltInParameter.INSTANCE_ELEVATION_PARAM);
            AddParameter(BuiltInParameter.ELEM_ROOM_NAME, () => Room?.Name ?? "", null);
            AddParameter(BuiltInParameter.ELEM_ROOM_NUMBER, () => Room?.Number ?? "", null);
        }

        /// <summary>The room the instance stands in (a little above its point).</summary>
        public Autodesk.Revit.DB.Architecture.Room Room => Location is LocationPoint lp ? doc?.GetRoomAtPoint(lp.Point + new XYZ(0, 0, 0.1)) : null;

        public FamilySymbol Symbol { get { return doc?.GetElement(GetTypeId()) as FamilySymbol; } set { ChangeTypeId(value.Id); } }
        public override string Name { get { return Symbol?.Name ?? base.Name; } set { base.Name = value; } }
        public override Category Category { get { return Symbol?.Category ?? base.Category; } internal set { base.Category = value; } }
        public Element Host => doc?.GetElement(hostId);
        public Autodesk.Revit.DB.Structure.StructuralType StructuralType { get; internal set; }
        public XYZ HandOrientation => GetTransform().BasisX;
        public XYZ FacingOrientation => GetTransform().BasisY;
        public bool HandFlipped { get; private set; }
        public bool FacingFlipped { get; private set; }
        public bool Mirrored => false;
        public bool CanFlipHand => true;
        public bool CanFlipFacing => true;
        public bool flipHand() { HandFlipped = !HandFlipped; return true; }
        public bool flipFacing() { FacingFlipped = !FacingFlipped; return true; }
        public Element SuperComponent => null;
        public ICollection<ElementId> GetSubComponentIds() => new List<ElementId>();
        public Autodesk.Revit.DB.Architecture.Room FromRoom => null;
        public Autodesk.Revit.DB.Architecture.Room ToRoom => null;
        internal override bool DependsOn(ElementId id) => hostId == id || base.DependsOn(id);

        public Transform GetTransform()
        {
            var t = Transform.Identity;
            if (Location is LocationPoint lp) { t = Transform.CreateRotation(XYZ.BasisZ, lp.Rotation); t.Origin = lp.Point; }
            else if (Location is LocationCurve lc) { t.Origin = lc.Curve.GetEndPoint(0); }
            return t;
        }

        public Transform GetTotalTransform() => GetTransform();

        internal override double Height()
        {
            var h = Symbol?.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM) ?? Symbol?.LookupParameter("高度") ?? Symbol?.LookupParameter("h");
            return h != null && h.StorageType == StorageType.Double ? h.AsDouble() : 0;
        }
    }

    public class FamilyManager : APIObject
    {
        readonly Document doc;
        internal readonly List<FamilyParameter> parameters = new List<FamilyParameter>();
        internal readonly List<FamilyType> types = new List<FamilyType>();
        FamilyType current;

        internal FamilyManager(Document document) { doc = document; }

        public FamilyParameterSet Parameters => new FamilyParameterSet(parameters);
        public FamilyTypeSet Types => new FamilyTypeSet(types);
        public FamilyType CurrentType { get { return current; } set { current = value; } }
        public IList<FamilyParameter> GetParameters() => parameters.ToList();
        public FamilyParameter get_Parameter(string name) => parameters.FirstOrDefault(p => p.Definition.Name == name);
        public FamilyParameter get_Parameter(BuiltInParameter bip) => parameters.FirstOrDefault(p => (p.Definition as InternalDefinition)?.BuiltInParameter == bip);

        public FamilyType NewType(string typeName)
        {
            doc.CheckModifiable();
            if (types.Any(t => t.Name == typeName)) throw new Autodesk.Revit.Exceptions.ArgumentException("The type name is in use.");
            var t = new FamilyType(typeName);
            if (current != null) foreach (var kv in current.values) t.values[kv.Key] = kv.Value;
            types.Add(t);
            doc.Record(() => types.Remove(t));
            return current = t;
        }

        public void RenameCurrentType(string typeName) { var t = current; var old = t.Name; doc.Changed(() => t.Name = old); t.Name = typeName; }

        public FamilyParameter AddParameter(string parameterName, BuiltInParameterGroup group, ParameterType type, bool isInstance)
        {
            doc.CheckModifiable();
            if (get_Parameter(parameterName) != null) throw new Autodesk.Revit.Exceptions.ArgumentException("The parameter name is in use.");
            var storage = type == ParameterType.Text || type == ParameterType.URL || type == ParameterType.MultilineText ? StorageType.String
                : type == ParameterType.Integer || type == ParameterType.YesNo ? StorageType.Integer
                : type == ParameterType.Material || type == ParameterType.FamilyType || type == ParameterType.Image ? StorageType.ElementId : StorageType.Double;
            var fp = new FamilyParameter(new InternalDefinition { Name = parameterName, ParameterGroup = group, ParameterType = type }, storage, isInstance);
            parameters.Add(fp);
            doc.Record(() => parameters.Remove(fp));
            return fp;
        }

        public FamilyParameter AddParameter(ExternalDefinition definition, BuiltInParameterGroup group, bool isInstance)
        {
            var fp = new FamilyParameter(definition, definition.ParameterType == ParameterType.Text ? StorageType.String : StorageType.Double, isInstance);
            doc.Changed(() => parameters.Remove(fp));
            parameters.Add(fp);
            return fp;
        }

        public void AssociateElementParameterToFamilyParameter(Parameter elementParameter, FamilyParameter familyParameter) { doc.CheckModifiable(); }

        public void RemoveParameter(FamilyParameter parameter) { doc.Changed(() => parameters.Add(parameter)); parameters.Remove(parameter); }

        void SetValue(FamilyParameter p, object v)
        {
            doc.CheckModifiable();
            if (current == null) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The family has no current type.");
            var t = current;
            object old; bool had = t.values.TryGetValue(p, out old);
            t.values[p] = v;
            doc.Record(() => { if (had) t.values[p] = old; else t.values.Remove(p); });
        }

        public void Set(FamilyParameter p, double v) => SetValue(p, v);
        public void Set(FamilyParameter p, int v) => SetValue(p, v);
        public void Set(FamilyParameter p, string v) => SetValue(p, v);
        public void Set(FamilyParameter p, ElementId v) => SetValue(p, v);
        public void SetFormula(FamilyParameter p, string formula) { doc.CheckModifiable(); p.Formula = formula; }
    }

    public class FamilyParameter : APIObject
    {
        internal FamilyParameter(Definition definition, StorageType storage, bool isInstance) { Definition = definition; StorageType = storage; IsInstance = isInstance; }
        public Definition Definition { get; }
        public StorageType StorageType { get; }
        public bool IsInstance { get; }
        public bool IsShared => Definition is ExternalDefinition;
        public Guid GUID => (Definition as ExternalDefinition)?.GUID ?? Guid.Empty;
        public ElementId Id => ElementId.InvalidElementId;
        public string Formula { get; internal set; }
        public bool IsDeterminedByFormula => !string.IsNullOrEmpty(Formula);
        public bool UserModifiable => true;
        public ParameterSet AssociatedParameters => new ParameterSet(Enumerable.Empty<Parameter>());
    }

    public class FamilyParameterSet : StandInCollection<FamilyParameter>
    {
        internal FamilyParameterSet(IEnumerable<FamilyParameter> parameters) : base(parameters) { }
    }

    public class FamilyType : APIObject
    {
        internal readonly Dictionary<FamilyParameter, object> values = new Dictionary<FamilyParameter, object>();
        internal FamilyType(string name) { Name = name; }
        public string Name { get; internal set; }
        internal object Raw(FamilyParameter p) { object v; return values.TryGetValue(p, out v) ? v : null; }
        public bool HasValue(FamilyParameter p) => values.ContainsKey(p);
        public double? AsDouble(FamilyParameter p) => Raw(p) is double d ? d : (double?)null;
        public int? AsInteger(FamilyParameter p) => Raw(p) is int i ? i : (int?)null;
        public string AsString(FamilyParameter p) => Raw(p) as string;
        public ElementId AsElementId(FamilyParameter p) => Raw(p) as ElementId ?? ElementId.InvalidElementId;
        public string AsValueString(FamilyParameter p)
        {
            var raw = Raw(p);
            if (raw is double d)
                return p.Definition.ParameterType == ParameterType.Length ? Math.Round(UnitUtils.FeetToMm(d)).ToString(System.Globalization.CultureInfo.InvariantCulture) : d.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return raw?.ToString();
        }
    }

    public class FamilyTypeSet : StandInCollection<FamilyType>
    {
        internal FamilyTypeSet(IEnumerable<FamilyType> types) : base(types) { }
    }

    public class ExternalDefinition : Definition
    {
        public Guid GUID { get; internal set; }
        public DefinitionGroup OwnerGroup { get; internal set; }
        public bool Visible { get; internal set; } = true;
        public string Description { get; internal set; } = "";
    }

    public partial class DefinitionGroup
    {
        public string Name { get; internal set; }
    }
}
