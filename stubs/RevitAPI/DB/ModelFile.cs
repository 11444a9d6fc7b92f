// Stand-in for Revit's API (not Revit): the plain-text model file that stands for .rvt and .rfa files.
// First line: "RevitStandIn <version> project" or "RevitStandIn <version> family <BuiltInCategory>".
// Then one element per line, tab-separated: <id> <Kind> <field>=<value>... @<parameter>:<D|I|S|E|L>=<value>... (L: a length in mm)
// A family file's parameters are lines "0 FamilyParameter Name= Type=<ParameterType> [Instance=1] [Group=] [BuiltIn=<BuiltInParameter>]", its types "0 FamilyType Name= @<parameter>=<value>...".
// A Revit link is a line "<id> RevitLinkType Path=<model file>" and its instances "<id> RevitLinkInstance Type=<id>".
// A parameter binding is a line "0 Binding Name= Guid= Type=<ParameterType> Kind=Instance|Type Categories=<BuiltInCategory>,...".
// Lengths (coordinates, elevations, length parameters) are in millimetres; the document keeps Revit's feet.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public static class ModelFile
    {
        const string Magic = "RevitStandIn";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        internal static string VersionOf(string head)
        {
            var f = (head ?? "").Split(' ');
            return f.Length >= 3 && f[0] == Magic ? f[1] : null;
        }

        public static string Mm(double feet) => Math.Round(feet * 304.8, 6).ToString("0.######", Inv);
        static double Ft(string mm) => double.Parse(mm, Inv) / 304.8;
        public static string Point(XYZ p) => Mm(p.X) + "," + Mm(p.Y) + "," + Mm(p.Z);
        static XYZ ParsePoint(string s) { var f = s.Split(','); return new XYZ(Ft(f[0]), Ft(f[1]), Ft(f[2])); }

        public static string CurveText(Curve c)
        {
            if (c is Arc) return "A(" + Point(c.GetEndPoint(0)) + ";" + Point(c.GetEndPoint(1)) + ";" + Point(c.Evaluate(0.5, true)) + ")";
            return "L(" + Point(c.GetEndPoint(0)) + ";" + Point(c.GetEndPoint(1)) + ")";
        }

        static Curve ParseCurve(string s)
        {
            var pts = s.Substring(2, s.Length - 3).Split(';').Select(ParsePoint).ToArray();
            return s[0] == 'A' ? (Curve)Arc.Create(pts[0], pts[1], pts[2]) : Line.CreateBound(pts[0], pts[1]);
        }

        /// <summary>The kind of element a line holds, or null for an element the file does not keep.</summary>
        static string Kind(Element e) =>
            e is Level || e is Grid || e is GridType || e is Family || e is FamilySymbol || e is FamilyInstance || e is ViewPlan || e is View3D || e is Wall || e is WallType
            || e is ViewFamilyType || e is ModelLine || e is ModelArc || e is GraphicsStyle || e is Pipe || e is Autodesk.Revit.DB.Mechanical.Duct || e is PipeType || e is MEPSystemType || e is PipeSegment || e is Material || e is FillPatternElement
            || e is TextNoteType || e is DimensionType || e is Dimension || e is TextNote || e is ViewSchedule
            || e is SpatialElement || e is Autodesk.Revit.DB.Architecture.RoomTag || e is ModelText || e is Floor || e is FloorType || e is FilledRegionType || e is Autodesk.Revit.DB.Architecture.StairsType || e is Autodesk.Revit.DB.Architecture.RailingType
            || e is CADLinkType || e is ImportInstance || e is RevitLinkType || e is RevitLinkInstance ? e.GetType().Name : null;

        /// <summary>The fields of an element: what its creation call takes.</summary>
        static List<string> Fields(Element e)
        {
            var f = new List<string>();
            if (!(e is FamilyInstance) && !(e is Wall) && !(e is CurveElement) && !(e is MEPCurve) && !(e is Dimension)) f.Add("Name=" + e.Name);
            if (e.Category != null && (e is Family || e is FamilySymbol)) f.Add("Category=" + e.Category.BuiltInCategory);
            if (e is Family fam && fam.FamilyCategory != null) f.Add("Category=" + fam.FamilyCategory.BuiltInCategory);
            if (e is WallType wt) { f.Add("Kind=" + wt.Kind); }
            if (e is ViewFamilyType vft) { f.Add("Family=" + vft.ViewFamily); }
            if (e is Wall wl) { f.Add("Type=" + wl.GetTypeId()); f.Add("Level=" + wl.LevelId); if (wl.Flipped) f.Add("Flipped=True"); }
            if (e is CurveElement ce) { if (ce.lineStyleId != ElementId.InvalidElementId) f.Add("Style=" + ce.lineStyleId); if (ce.Category.BuiltInCategory != BuiltInCategory.OST_Lines) f.Add("Category=" + ce.Category.BuiltInCategory); }
            if (e is MEPSystemType mst) { f.Add("Material=" + mst.materialId); f.Add("Classification=" + mst.SystemClassification); }
            if (e is FillPatternElement fp && fp.solid) f.Add("Solid=True");
            if (e is Material mat) f.Add("Color=" + mat.Color.Red + "," + mat.Color.Green + "," + mat.Color.Blue);
            if (e is MEPCurveType ct && ct.segmentId != ElementId.InvalidElementId) f.Add("Segment=" + ct.segmentId);
            if (e is MEPCurve m) { f.Add("Type=" + m.GetTypeId()); f.Add("Level=" + m.LevelId); }
            if (e is ViewSchedule vs) { f.Add("Category=" + Category.GetCategory(e.Document, vs.Definition.CategoryId).BuiltInCategory); f.Add("Fields=" + string.Join(",", vs.Definition.fields.Select(x => x.name))); }
            if (e is SpatialElement) f.Add("Level=" + e.LevelId);
            if (e is Floor fl) { f.Add("Type=" + fl.GetTypeId()); f.Add("Level=" + fl.LevelId); f.Add("Profile=" + string.Join("|", fl.sketch.Select(CurveText))); }
            if (e is CADLinkType cad && cad.path != null) f.Add("Path=" + cad.path);
            if (e is RevitLinkType rlt) f.Add("Path=" + rlt.path);
            if (e is RevitLinkInstance) f.Add("Type=" + e.GetTypeId());
            if (e is ImportInstance imp) { f.Add("Type=" + imp.GetTypeId()); f.Add("View=" + imp.OwnerViewId); if (imp.IsLinked) f.Add("Linked=True"); }
            if (e is Autodesk.Revit.DB.Architecture.RoomTag tag) { f.Add("Room=" + tag.roomId); f.Add("View=" + tag.OwnerViewId); }
            if (e is IndependentTag it) { f.Add("Tagged=" + it.taggedId); f.Add("View=" + it.OwnerViewId); }
            if (e is FilledRegion region)
            {
                f.Add("Boundary=" + string.Join("|", region.GetBoundaries().SelectMany(l => l).Select(CurveText)));
                var fill = (e.Document.GetElement(e.OwnerViewId) as View)?.GetElementOverrides(e.Id).ProjectionFillColor;
                if (fill != null) f.Add("Fill=" + fill.Red + "," + fill.Green + "," + fill.Blue);
            }
            if (e is TextNote || e is Dimension || e is FilledRegion) { f.Add("View=" + e.OwnerViewId); if (e.GetTypeId() != ElementId.InvalidElementId) f.Add("Type=" + e.GetTypeId()); }
            if (e is Dimension dim)
            {
                f.Add("Curve=" + CurveText(dim.Curve));
                f.Add("Refs=" + string.Join(",", dim.References.Cast<Reference>().Select(r => r.ElementId)));
                f.Add("Values=" + (dim.Segments.Size > 0 ? string.Join("|", dim.Segments.Cast<DimensionSegment>().Select(s => s.ValueString)) : dim.ValueString));
                var parts = new[] { dim.whole }.Concat(dim.Segments.Cast<DimensionSegment>()).ToList();
                foreach (var text in new[] { "Above", "Suffix", "Override" })
                {
                    var values = parts.Select(s => text == "Above" ? s.Above : text == "Suffix" ? s.Suffix : s.ValueOverride).ToList();
                    if (values.Any(v => v.Length > 0)) f.Add(text + "=" + string.Join("|", values));
                }
            }
            if (e is Level l) f.Add("Elevation=" + Mm(l.Elevation));
            if (e is Grid g) { f.Add("Curve=" + CurveText(g.Curve)); f.Add("Type=" + g.GetTypeId()); }
            if (e is FamilySymbol s) f.Add("Family=" + s.familyId);
            if (e is View v && v.LevelId != ElementId.InvalidElementId) f.Add("Level=" + v.LevelId);
            if (e is View && e.Document.ActiveView == e) f.Add("Active=True");
            if (e is FamilyInstance fi)
            {
                f.Add("Symbol=" + fi.GetTypeId());
                if (fi.LevelId != ElementId.InvalidElementId) f.Add("Level=" + fi.LevelId);
                if (fi.hostId != ElementId.InvalidElementId) f.Add("Host=" + fi.hostId);
                f.Add("Structural=" + fi.StructuralType);
            }
            if (!(e is Grid) && e.Location is LocationCurve lc) f.Add("Curve=" + CurveText(lc.Curve));
            if (e.Location is LocationPoint lp) { f.Add("Point=" + Point(lp.Point)); if (Math.Abs(lp.Rotation) > 1e-12) f.Add("Rotation=" + lp.Rotation.ToString("R", Inv)); }
            return f;
        }

        static string ParamKey(Parameter p)
        {
            var def = p.Definition;
            if (def is InternalDefinition i && i.BuiltInParameter != BuiltInParameter.INVALID) return i.BuiltInParameter.ToString();
            if (def is ExternalDefinition x) return "{" + x.GUID + "}" + def.Name;
            return def.Name;
        }

        static string ParamValue(Parameter p)
        {
            if (p.StorageType == StorageType.Double && IsLength(p.Definition)) return Mm(p.AsDouble());
            return p.Text();
        }

        /// <summary>The parameters whose values are stored (not derived from the element's own fields).</summary>
        public static IEnumerable<string> ParameterTexts(Element e) =>
            e.parameters.Where(p => p.getter == null && p.Raw != null && !(p.Raw is string str && str.Length == 0))
                .Select(p => "@" + ParamKey(p) + ":" + (IsLength(p.Definition) ? 'L' : "NIDSE"[(int)p.StorageType]) + "=" + ParamValue(p));

        static bool IsLength(Definition def) => def.ParameterType == ParameterType.Length;

        /// <summary>One line describing an element: id, class, category, name, location, parameters.</summary>
        public static string Describe(Element e)
        {
            var parts = new List<string> { e.Id.ToString(), e.GetType().Name, e.Category?.Name ?? "-", e.Name };
            if (e.Location is LocationCurve lc) parts.Add(CurveText(lc.Curve));
            else if (e.Location is LocationPoint lp) parts.Add("P(" + Point(lp.Point) + ")");
            parts.AddRange(Fields(e).Where(x => !x.StartsWith("Name=") && !x.StartsWith("Curve=") && !x.StartsWith("Point=")));
            parts.AddRange(ParameterTexts(e));
            return string.Join("\t", parts);
        }

        public static void Write(Document doc, string path)
        {
            var sb = new StringBuilder();
            sb.Append(Magic).Append(' ').Append(doc.Application.VersionNumber).Append(doc.IsFamilyDocument ? " family " + (doc.OwnerFamily?.FamilyCategory?.BuiltInCategory ?? BuiltInCategory.OST_GenericModel) : " project").Append('\n');
            if (doc.IsFamilyDocument)
            {
                foreach (FamilyParameter fp in doc.FamilyManager.Parameters)
                    sb.Append("0\tFamilyParameter\tName=" + fp.Definition.Name + "\tType=" + fp.Definition.ParameterType + "\tInstance=" + (fp.IsInstance ? 1 : 0) + "\tGroup=" + fp.Definition.ParameterGroup + "\n");
                foreach (FamilyType t in doc.FamilyManager.Types)
                {
                    sb.Append("0\tFamilyType\tName=" + t.Name);
                    foreach (var kv in t.values)
                        sb.Append("\t@" + kv.Key.Definition.Name + "=" + (kv.Value is double d && kv.Key.Definition.ParameterType == ParameterType.Length ? Mm(d) : Convert.ToString(kv.Value, Inv)));
                    sb.Append('\n');
                }
            }
            foreach (var kv in doc.ParameterBindings)
                sb.Append("0\tBinding\tName=" + kv.Key.Name + (kv.Key is ExternalDefinition x ? "\tGuid=" + x.GUID : "") + "\tType=" + kv.Key.ParameterType
                    + "\tKind=" + (kv.Value is TypeBinding ? "Type" : "Instance") + "\tCategories=" + string.Join(",", ((ElementBinding)kv.Value).Categories.Cast<Category>().Select(c => c.BuiltInCategory)) + "\n");
            foreach (var e in doc.All)
            {
                string kind = Kind(e);
                if (kind == null) continue;
                sb.Append(e.Id).Append('\t').Append(kind);
                foreach (var f in Fields(e).Concat(ParameterTexts(e))) sb.Append('\t').Append(f.Replace('\t', ' ').Replace('\n', ' '));
                sb.Append('\n');
            }
            File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
        }

        public static Document Read(Application app, string path)
        {
            if (!File.Exists(path)) throw new Autodesk.Revit.Exceptions.FileNotFoundException("The file does not exist: " + path);
            var lines = File.ReadAllLines(path, Encoding.UTF8);
            if (lines.Length == 0 || VersionOf(lines[0]) == null) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The file is not a model file: " + path);
            var head = lines[0].Split(' ');
            bool family = head[2] == "family";
            var doc = new Document(app, family) { PathName = path };
            doc.loading = true;
            if (family)
            {
                doc.OwnerFamily = new Family { Name = Path.GetFileNameWithoutExtension(path) };
                doc.OwnerFamily.FamilyCategory = Category.Of(head.Length > 3 ? (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), head[3]) : BuiltInCategory.OST_GenericModel);
            }
            // Bindings last: the shared parameters they add to the project take ids after the file's elements.
            var numbered = lines.Select((raw, i) => new { raw, number = i + 1, binding = raw.Contains("\tBinding\t") }).Skip(1).Where(l => l.raw.Trim().Length > 0 && !l.raw.StartsWith("#"))
                .OrderBy(l => l.binding ? 1 : 0).ToList();
            foreach (var line in numbered)
            {
                if (line.binding && doc.elements.Count > 0) doc.nextId = Math.Max(doc.nextId, doc.elements.Keys.Max() + 1);
                try { ReadLine(doc, line.raw); }
                catch (Exception ex) when (!(ex is Autodesk.Revit.Exceptions.ApplicationException))
                {
                    throw new Autodesk.Revit.Exceptions.InvalidOperationException(path + ":" + line.number + ": " + ex.Message);
                }
            }
            doc.nextId = doc.elements.Keys.DefaultIfEmpty(0).Max() + 1;
            foreach (var floor in doc.All.OfType<Floor>().ToList()) floor.AddSketchLines();
            if (!family && doc.ProjectInformation == null) doc.AddElement(new ProjectInfo());
            foreach (var g in doc.All.OfType<Grid>().Where(x => x.GridType == null).ToList()) g.GridType = GridType.Default(doc);
            doc.loading = false;
            doc.IsModified = false;
            if (doc.ActiveView == null) doc.ActiveView = doc.All.OfType<ViewPlan>().FirstOrDefault() ?? (View)doc.All.OfType<View>().FirstOrDefault();
            return doc;
        }

        static void ReadLine(Document doc, string raw)
        {
            var cells = raw.Split('\t');
            long id = long.Parse(cells[0]);
            string kind = cells[1];
            var fields = new Dictionary<string, string>();
            var parms = new List<KeyValuePair<string, string>>();
            foreach (var c in cells.Skip(2))
            {
                int eq = c.IndexOf('=');
                if (eq < 0) continue;
                if (c.StartsWith("@")) parms.Add(new KeyValuePair<string, string>(c.Substring(1, eq - 1), c.Substring(eq + 1)));
                else fields[c.Substring(0, eq)] = c.Substring(eq + 1);
            }
            Func<string, ElementId> idOf = k => fields.ContainsKey(k) ? new ElementId(long.Parse(fields[k])) : ElementId.InvalidElementId;
            if (id > 0) doc.nextId = id;
            Element e;
            var mgr = doc.FamilyManager;
            switch (kind)
            {
                case "FamilyParameter":
                    var type = (ParameterType)Enum.Parse(typeof(ParameterType), fields["Type"]);
                    var group = fields.ContainsKey("Group") ? (BuiltInParameterGroup)Enum.Parse(typeof(BuiltInParameterGroup), fields["Group"]) : BuiltInParameterGroup.PG_DATA;
                    var fp0 = mgr.AddParameter(fields["Name"], group, type, fields.ContainsKey("Instance") && fields["Instance"] == "1");
                    if (fields.ContainsKey("BuiltIn")) ((InternalDefinition)fp0.Definition).BuiltInParameter = (BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), fields["BuiltIn"]);
                    return;
                case "FamilyType":
                    mgr.NewType(fields["Name"]);
                    foreach (var kv in parms)
                    {
                        var fp = mgr.get_Parameter(kv.Key) ?? throw new FormatException("no family parameter " + kv.Key);
                        switch (fp.StorageType)
                        {
                            case StorageType.Double: mgr.Set(fp, fp.Definition.ParameterType == ParameterType.Length ? Ft(kv.Value) : double.Parse(kv.Value, Inv)); break;
                            case StorageType.Integer: mgr.Set(fp, int.Parse(kv.Value)); break;
                            case StorageType.ElementId: mgr.Set(fp, new ElementId(long.Parse(kv.Value))); break;
                            default: mgr.Set(fp, kv.Value); break;
                        }
                    }
                    return;
                case "Binding":
                    var definition = new ExternalDefinition { Name = fields["Name"], GUID = fields.ContainsKey("Guid") ? new Guid(fields["Guid"]) : Guid.NewGuid(), ParameterType = (ParameterType)Enum.Parse(typeof(ParameterType), fields["Type"]) };
                    var categories = new CategorySet();
                    foreach (var c in fields["Categories"].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) categories.Insert(Category.Of((BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), c)));
                    doc.ParameterBindings.Insert(definition, fields["Kind"] == "Type" ? (Binding)new TypeBinding(categories) : new InstanceBinding(categories));
                    return;
                case "Room":
                case "Space":
                    var lv = (Level)doc.GetElement(idOf("Level"));
                    var at = ParsePoint(fields["Point"]);
                    e = kind == "Room" ? (Element)doc.Create.NewRoom(lv, new UV(at.X, at.Y)) : doc.Create.NewSpace(lv, new UV(at.X, at.Y));
                    break;
                case "RoomTag":
                    var tagAt = ParsePoint(fields["Point"]);
                    e = doc.Create.NewRoomTag(new LinkElementId(idOf("Room")), new UV(tagAt.X, tagAt.Y), idOf("View"));
                    break;
                case "ModelText":
                    e = ModelText.Make(doc, fields["Name"], ParsePoint(fields["Point"]));
                    break;
                case "ViewSchedule":
                    var schedule = ViewSchedule.CreateSchedule(doc, new ElementId((BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), fields["Category"])));
                    foreach (var field in fields["Fields"].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) schedule.AddField(field);
                    e = schedule;
                    break;
                case "TextNoteType":
                case "DimensionType":
                case "FloorType":
                case "FilledRegionType":
                case "StairsType":
                case "RailingType":
                    e = doc.AddElement((Element)Activator.CreateInstance(typeof(Element).Assembly.GetTypes().First(t => t.Name == kind && typeof(Element).IsAssignableFrom(t)), true));
                    break;
                case "Floor":
                    var profile = new CurveArray();
                    foreach (var c in fields["Profile"].Split('|')) profile.Append(ParseCurve(c));
                    e = doc.Create.NewFloor(profile, doc.GetElement(idOf("Type")) as FloorType, doc.GetElement(idOf("Level")) as Level, false, XYZ.BasisZ);
                    break;
                case "PipeType":
                case "PipingSystemType":
                case "PipeSegment":
                    e = doc.AddElement((Element)Activator.CreateInstance(typeof(Pipe).Assembly.GetType("Autodesk.Revit.DB.Plumbing." + kind), true));
                    if (fields.ContainsKey("Segment")) ((MEPCurveType)e).segmentId = idOf("Segment");
                    if (e is MEPSystemType sys && fields.ContainsKey("Material")) { sys.materialId = idOf("Material"); sys.SystemClassification = (MEPSystemClassification)Enum.Parse(typeof(MEPSystemClassification), fields["Classification"]); }
                    break;
                case "MechanicalSystemType":
                    e = doc.AddElement((Element)Activator.CreateInstance(typeof(Autodesk.Revit.DB.Mechanical.MechanicalSystemType), true));
                    ((MEPSystemType)e).materialId = idOf("Material");
                    ((MEPSystemType)e).SystemClassification = (MEPSystemClassification)Enum.Parse(typeof(MEPSystemClassification), fields["Classification"]);
                    break;
                case "Material":
                    var rgb = fields["Color"].Split(',').Select(byte.Parse).ToArray();
                    e = doc.AddElement(new Material { Color = new Color(rgb[0], rgb[1], rgb[2]) });
                    break;
                case "FillPatternElement":
                    e = doc.AddElement(new FillPatternElement { solid = fields.ContainsKey("Solid") });
                    break;
                case "TextNote":
                    e = TextNote.Create(doc, idOf("View"), ParsePoint(fields["Point"]), fields["Name"], new TextNoteOptions(idOf("Type")) { Rotation = fields.ContainsKey("Rotation") ? double.Parse(fields["Rotation"], Inv) : 0 });
                    break;
                case "Dimension":
                    var refs = new ReferenceArray();
                    foreach (var r in fields["Refs"].Split(',')) refs.Append(new Reference(doc.GetElement(new ElementId(long.Parse(r)))));
                    var dimension = doc.Create.NewDimension(doc.GetElement(idOf("View")) as View, (Line)ParseCurve(fields["Curve"]), refs, doc.GetElement(idOf("Type")) as DimensionType);
                    var all = new[] { dimension.whole }.Concat(dimension.Segments.Cast<DimensionSegment>()).ToList();
                    Action<string, Action<DimensionSegment, string>> texts = (key, set) => { if (fields.ContainsKey(key)) { var v = fields[key].Split('|'); for (int i = 0; i < v.Length && i < all.Count; i++) set(all[i], v[i]); } };
                    texts("Above", (s, v) => s.Above = v);
                    texts("Suffix", (s, v) => s.Suffix = v);
                    texts("Override", (s, v) => s.ValueOverride = v);
                    e = dimension;
                    break;
                case "Level":
                    e = Level.Create(doc, Ft(fields["Elevation"]));
                    break;
                case "Grid":
                    var curve = ParseCurve(fields["Curve"]);
                    e = curve is Arc a ? Grid.Create(doc, a) : Grid.Create(doc, (Line)curve);
                    if (fields.ContainsKey("Type")) e.ChangeTypeId(idOf("Type"));
                    break;
                case "GridType":
                    e = GridType.Make(doc, fields["Name"]);
                    break;
                case "ViewPlan":
                    e = ViewPlan.Create(doc, ElementId.InvalidElementId, idOf("Level"));
                    break;
                case "View3D":
                    e = View3D.CreateIsometric(doc, ElementId.InvalidElementId);
                    break;
                case "WallType":
                    e = WallType.Make(doc, fields["Name"], fields.ContainsKey("Width") ? Ft(fields["Width"]) : 200 / 304.8, fields.ContainsKey("Kind") ? (WallKind)Enum.Parse(typeof(WallKind), fields["Kind"]) : WallKind.Basic);
                    break;
                case "Wall":
                    var wall = Wall.Create(doc, ParseCurve(fields["Curve"]), idOf("Type"), idOf("Level"), 10.0, 0, fields.ContainsKey("Flipped"), false);
                    e = wall;
                    break;
                case "ProjectInfo":
                    e = doc.AddElement(new ProjectInfo());
                    break;
                case "ViewFamilyType":
                    e = doc.AddElement(new ViewFamilyType { ViewFamily = (ViewFamily)Enum.Parse(typeof(ViewFamily), fields["Family"]) });
                    break;
                case "GraphicsStyle":
                    e = doc.AddElement(new GraphicsStyle { GraphicsStyleCategory = Category.Of(BuiltInCategory.OST_Lines) });
                    break;
                case "ModelLine":
                case "ModelArc":
                    var mc = doc.Create.NewModelCurve(ParseCurve(fields["Curve"]), null);
                    if (fields.ContainsKey("Style")) mc.lineStyleId = idOf("Style");
                    if (fields.ContainsKey("Category")) mc.Category = Category.Of((BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), fields["Category"]));
                    e = mc;
                    break;
                case "Family":
                    var family = doc.AddElement(new Family());
                    if (fields.ContainsKey("Category")) family.FamilyCategory = Category.Of((BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), fields["Category"]));
                    e = family;
                    break;
                case "FamilySymbol":
                    var symbol = doc.AddElement(new FamilySymbol { familyId = idOf("Family") });
                    symbol.Category = (doc.GetElement(symbol.familyId) as Family)?.FamilyCategory;
                    symbol.Activate();
                    e = symbol;
                    break;
                case "FamilyInstance":
                    var sym = doc.GetElement(idOf("Symbol")) as FamilySymbol ?? throw new FormatException("no family symbol " + fields["Symbol"]);
                    Location loc = fields.ContainsKey("Curve") ? (Location)new LocationCurve(ParseCurve(fields["Curve"]))
                        : new LocationPoint(ParsePoint(fields["Point"]), fields.ContainsKey("Rotation") ? double.Parse(fields["Rotation"], Inv) : 0);
                    var st = fields.ContainsKey("Structural") ? (StructuralType)Enum.Parse(typeof(StructuralType), fields["Structural"]) : StructuralType.NonStructural;
                    e = doc.Create.Place(sym, loc, doc.GetElement(idOf("Level")) as Level, st, doc.GetElement(idOf("Host")));
                    break;
                case "CADLinkType":
                    e = doc.AddElement(new CADLinkType { path = fields.ContainsKey("Path") ? fields["Path"] : null });
                    break;
                case "ImportInstance":
                    e = doc.AddElement(new ImportInstance { IsLinked = fields.ContainsKey("Linked"), OwnerViewId = idOf("View") });
                    e.ChangeTypeId(idOf("Type"));
                    break;
                case "RevitLinkType":   // a path relative to the model file's folder, or a full one
                    var linkPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(doc.PathName)), fields["Path"]);
                    e = doc.GetElement(RevitLinkType.Create(doc, new FilePath(linkPath), new RevitLinkOptions(false)).ElementId);
                    break;
                case "RevitLinkInstance":
                    e = RevitLinkInstance.Create(doc, idOf("Type"));
                    break;
                case "Pipe":
                case "Duct":
                    var axis = ParseCurve(fields["Curve"]);
                    e = kind == "Pipe" ? (Element)Pipe.Create(doc, ElementId.InvalidElementId, idOf("Type"), idOf("Level"), axis.GetEndPoint(0), axis.GetEndPoint(1))
                        : Autodesk.Revit.DB.Mechanical.Duct.Create(doc, ElementId.InvalidElementId, idOf("Type"), idOf("Level"), axis.GetEndPoint(0), axis.GetEndPoint(1));
                    break;
                default:
                    throw new FormatException("unknown element kind " + kind);
            }
            if (fields.ContainsKey("Name") && e.Name != fields["Name"]) e.Name = fields["Name"];
            if (fields.ContainsKey("Active")) doc.ActiveView = (View)e;
            foreach (var kv in parms) SetParameter(e, kv.Key, kv.Value);
        }

        static void SetParameter(Element e, string key, string text)
        {
            int colon = key.LastIndexOf(':');
            var storage = StorageType.String;
            bool length = colon > 0 && key[colon + 1] == 'L';   // a length in millimetres
            if (colon > 0) { storage = length ? StorageType.Double : (StorageType)"NIDSE".IndexOf(key[colon + 1]); key = key.Substring(0, colon); }
            Parameter p;
            BuiltInParameter bip;
            if (key.StartsWith("{"))
            {
                var guid = new Guid(key.Substring(1, key.IndexOf('}') - 1));
                p = e.get_Parameter(guid) ?? e.AddParameter(new ExternalDefinition { GUID = guid, Name = key.Substring(key.IndexOf('}') + 1) }, storage);
            }
            else if (Enum.TryParse(key, out bip) && !key.Any(char.IsLower))
                p = e.get_Parameter(bip) ?? e.AddParameter(bip);
            else
                p = e.LookupParameter(key) ?? e.AddParameter(new InternalDefinition { Name = key, ParameterType = length ? ParameterType.Length : ParameterType.Text }, storage);
            if (p.StorageType == StorageType.Double && IsLength(p.Definition)) text = (double.Parse(text, Inv) / 304.8).ToString("R", Inv);
            p.Parse(text);
        }
    }
}
