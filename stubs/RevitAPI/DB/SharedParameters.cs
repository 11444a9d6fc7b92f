// Stand-in for Revit's API (not Revit): shared-parameter files (Revit's tab-separated text format) and parameter bindings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Autodesk.Revit.DB
{
    public class CategorySet : StandInCollection<Category>
    {
        public bool Insert(Category c) { if (c == null || items.Contains(c)) return false; items.Add(c); return true; }
        public bool Contains(Category c) => items.Contains(c);
        public bool Erase(Category c) => items.Remove(c);
        public void Clear() { items.Clear(); }
    }

    public abstract class Binding { }
    public abstract class ElementBinding : Binding
    {
        protected ElementBinding(CategorySet categories) { Categories = categories; }
        public CategorySet Categories { get; set; }
    }
    public class TypeBinding : ElementBinding { public TypeBinding(CategorySet categories) : base(categories) { } public TypeBinding() : base(new CategorySet()) { } }
    public class InstanceBinding : ElementBinding { public InstanceBinding(CategorySet categories) : base(categories) { } public InstanceBinding() : base(new CategorySet()) { } }

    public class ExternalDefinitionCreationOptions
    {
        public ExternalDefinitionCreationOptions(string name, ParameterType type) { Name = name; Type = type; }
        public string Name { get; set; }
        public ParameterType Type { get; set; }
        public Guid GUID { get; set; } = Guid.Empty;
        public bool Visible { get; set; } = true;
        public bool UserModifiable { get; set; } = true;
        public string Description { get; set; } = "";
    }

    public class Definitions : StandInCollection<ExternalDefinition>
    {
        readonly DefinitionFile file;
        readonly DefinitionGroup group;
        internal Definitions(DefinitionFile file, DefinitionGroup group) { this.file = file; this.group = group; }
        public Definition get_Item(string name) => items.FirstOrDefault(d => d.Name == name);
        public Definition Create(ExternalDefinitionCreationOptions options)
        {
            if (items.Any(d => d.Name == options.Name)) throw new Autodesk.Revit.Exceptions.ArgumentException("The name is in use in this group.");
            var d = new ExternalDefinition { Name = options.Name, ParameterType = options.Type, GUID = options.GUID == Guid.Empty ? Guid.NewGuid() : options.GUID, OwnerGroup = group, Visible = options.Visible, Description = options.Description ?? "" };
            items.Add(d);
            file?.Write();
            return d;
        }
    }

    public class DefinitionGroups : StandInCollection<DefinitionGroup>
    {
        readonly DefinitionFile file;
        internal DefinitionGroups(DefinitionFile file) { this.file = file; }
        public DefinitionGroup get_Item(string name) => items.FirstOrDefault(g => g.Name == name);
        public DefinitionGroup Create(string name)
        {
            if (get_Item(name) != null) throw new Autodesk.Revit.Exceptions.ArgumentException("The group exists.");
            var g = new DefinitionGroup { Name = name };
            g.Definitions = new Definitions(file, g);
            items.Add(g);
            file?.Write();
            return g;
        }
    }

    public partial class DefinitionGroup
    {
        public Definitions Definitions { get; internal set; }
    }

    /// <summary>A shared-parameter file in Revit's text format: *META, *GROUP and *PARAM tables, tab-separated.</summary>
    public class DefinitionFile
    {
        DefinitionFile(string path) { Filename = path; Groups = new DefinitionGroups(this); }

        public string Filename { get; }
        public DefinitionGroups Groups { get; }

        internal static DefinitionFile Open(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
            var file = new DefinitionFile(path);
            var groups = new Dictionary<string, DefinitionGroup>();
            foreach (var line in File.ReadAllLines(path))
            {
                var f = line.Split('\t');
                if (f[0] == "GROUP" && f.Length >= 3)
                {
                    var g = new DefinitionGroup { Name = f[2] };
                    g.Definitions = new Definitions(file, g);
                    groups[f[1]] = g;
                    file.Groups.items.Add(g);
                }
                else if (f[0] == "PARAM" && f.Length >= 6)
                {
                    DefinitionGroup g;
                    if (!groups.TryGetValue(f[5], out g)) continue;
                    g.Definitions.items.Add(new ExternalDefinition { GUID = new Guid(f[1]), Name = f[2], ParameterType = TypeOf(f[3]), OwnerGroup = g, Visible = f.Length < 7 || f[6] != "0", Description = f.Length > 7 ? f[7] : "" });
                }
            }
            return file;
        }

        static readonly string[] types = { "TEXT", "INTEGER", "NUMBER", "LENGTH", "AREA", "VOLUME", "ANGLE", "URL", "MATERIAL", "YESNO" };
        static ParameterType TypeOf(string text)
        {
            int i = Array.IndexOf(types, text);
            return i < 0 ? ParameterType.Text : (ParameterType)(i + 1);
        }

        internal void Write()
        {
            var sb = new StringBuilder();
            sb.AppendLine("# This is a Revit shared parameter file.");
            sb.AppendLine("# Do not edit manually.");
            sb.AppendLine("*META\tVERSION\tMINVERSION");
            sb.AppendLine("META\t2\t1");
            sb.AppendLine("*GROUP\tID\tNAME");
            for (int i = 0; i < Groups.items.Count; i++) sb.AppendLine("GROUP\t" + (i + 1) + "\t" + Groups.items[i].Name);
            sb.AppendLine("*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE");
            for (int i = 0; i < Groups.items.Count; i++)
                foreach (var d in Groups.items[i].Definitions.items)
                    sb.AppendLine("PARAM\t" + d.GUID + "\t" + d.Name + "\t" + types[Math.Max(0, (int)d.ParameterType - 1) % types.Length] + "\t\t" + (i + 1) + "\t" + (d.Visible ? 1 : 0) + "\t" + d.Description + "\t1");
            File.WriteAllText(Filename, sb.ToString(), Encoding.Unicode);
        }
    }
}

namespace Autodesk.Revit.DB
{
    public class DefinitionBindingMapIterator
    {
        readonly List<KeyValuePair<Definition, Binding>> items;
        int index = -1;
        internal DefinitionBindingMapIterator(List<KeyValuePair<Definition, Binding>> items) { this.items = items; }
        public bool MoveNext() => ++index < items.Count;
        public void Reset() { index = -1; }
        public Definition Key => items[index].Key;
        public object Current => items[index].Value;
    }

    /// <summary>A shared parameter that the project holds (made when its definition is first bound).</summary>
    public class SharedParameterElement : Element
    {
        internal SharedParameterElement() { }
        public Guid GuidValue { get; internal set; }
    }

    /// <summary>Parameters bound to categories: each element of a bound category carries the parameter (instances or types, as bound).</summary>
    public class BindingMap : IEnumerable<KeyValuePair<Definition, Binding>>
    {
        readonly List<KeyValuePair<Definition, ElementBinding>> items = new List<KeyValuePair<Definition, ElementBinding>>();
        Document doc;
        internal Document Owner { set { doc = value; } }

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public bool Contains(Definition definition) => items.Any(kv => kv.Key.Name == definition.Name);
        public Binding get_Item(Definition definition) => items.FirstOrDefault(kv => kv.Key.Name == definition.Name).Value;
        [System.Runtime.CompilerServices.IndexerName("Indexed")]
        public Binding this[Definition definition] => get_Item(definition);

        public bool Insert(Definition definition, Binding binding) => Insert(definition, binding, BuiltInParameterGroup.PG_DATA);
        public bool Insert(Definition definition, Binding binding, BuiltInParameterGroup group)
        {
            if (Contains(definition)) return false;
            var kv = new KeyValuePair<Definition, ElementBinding>(definition, (ElementBinding)binding);
            doc.Changed(() => items.Remove(kv));
            items.Add(kv);
            if (definition is ExternalDefinition x && !doc.All.OfType<SharedParameterElement>().Any(p => p.GuidValue == x.GUID))
                doc.AddElement(new SharedParameterElement { GuidValue = x.GUID, Name = x.Name });
            foreach (var e in doc.All.ToList()) Apply(e);
            return true;
        }

        public DefinitionBindingMapIterator ForwardIterator() => new DefinitionBindingMapIterator(items.Select(kv => new KeyValuePair<Definition, Binding>(kv.Key, kv.Value)).ToList());

        public bool ReInsert(Definition definition, Binding binding) => ReInsert(definition, binding, BuiltInParameterGroup.PG_DATA);
        public bool ReInsert(Definition definition, Binding binding, BuiltInParameterGroup group)
        {
            var old = items.FirstOrDefault(kv => kv.Key.Name == definition.Name);
            if (old.Key == null) return false;
            doc.Changed(() => items.Add(old));
            items.Remove(old);
            return Insert(definition, binding, group);
        }

        public bool Remove(Definition definition)
        {
            var old = items.FirstOrDefault(kv => kv.Key.Name == definition.Name);
            if (old.Key == null) return false;
            doc.Changed(() => items.Add(old));
            items.Remove(old);
            return true;
        }

        /// <summary>Gives an element the bound parameters of its category that it does not carry yet.</summary>
        internal void Apply(Element e)
        {
            if (e.Category == null) return;
            foreach (var kv in items)
            {
                bool wanted = kv.Value is TypeBinding ? e is ElementType : !(e is ElementType);
                if (!wanted || !kv.Value.Categories.Contains(e.Category) || e.LookupParameter(kv.Key.Name) != null) continue;
                var storage = kv.Key.ParameterType == ParameterType.Text || kv.Key.ParameterType == ParameterType.URL ? StorageType.String
                    : kv.Key.ParameterType == ParameterType.Integer || kv.Key.ParameterType == ParameterType.YesNo ? StorageType.Integer : StorageType.Double;
                e.AddParameter(kv.Key, storage);
            }
        }

        public IEnumerator<KeyValuePair<Definition, Binding>> GetEnumerator() => items.Select(kv => new KeyValuePair<Definition, Binding>(kv.Key, kv.Value)).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
