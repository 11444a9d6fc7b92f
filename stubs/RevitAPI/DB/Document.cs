// Stand-in for Revit's API (not Revit): a document holding its elements in memory by id, with the undo log that transactions roll back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    public class Document : IDisposable
    {
        internal readonly SortedDictionary<long, Element> elements = new SortedDictionary<long, Element>();
        internal readonly List<Action> undoLog = new List<Action>();
        internal readonly List<object> openScopes = new List<object>();
        internal long nextId = 1;
        internal bool loading;

        internal Document(Application application, bool isFamily)
        {
            Application = application;
            IsFamilyDocument = isFamily;
            Create = new Autodesk.Revit.Creation.Document(this);
            FamilyCreate = new Autodesk.Revit.Creation.FamilyItemFactory(this);
            if (isFamily) FamilyManager = new FamilyManager(this);
            ParameterBindings.Owner = this;
            Settings.Categories.doc = this;
        }

        public Application Application { get; }
        public Autodesk.Revit.Creation.Document Create { get; }
        public Autodesk.Revit.Creation.FamilyItemFactory FamilyCreate { get; }
        public bool IsFamilyDocument { get; }
        public FamilyManager FamilyManager { get; }
        /// <summary>In a family document: the family it defines (its category and name).</summary>
        public Family OwnerFamily { get; internal set; }
        public string PathName { get; internal set; } = "";
        public string Title => PathName.Length > 0 ? Path.GetFileNameWithoutExtension(PathName) : (IsFamilyDocument ? "族1" : "项目1");
        public bool IsModified { get; internal set; }
        public bool IsReadOnly => false;
        public bool IsWorkshared => false;
        public bool IsLinked { get; internal set; }
        public bool IsModifiable => openScopes.OfType<Transaction>().Any();
        public Settings Settings { get; } = new Settings();
        public View ActiveView { get; set; }
        public ProjectInfo ProjectInformation => elements.Values.OfType<ProjectInfo>().FirstOrDefault();
        public BindingMap ParameterBindings { get; } = new BindingMap();
        public bool IsValidObject => !closed;
        internal bool closed;

        public Element GetElement(ElementId id)
        {
            Element e;
            return id != null && elements.TryGetValue(id.Value, out e) ? e : null;
        }

        public Autodesk.Revit.DB.Architecture.Room GetRoomAtPoint(XYZ point) => elements.Values.OfType<Autodesk.Revit.DB.Architecture.Room>().FirstOrDefault(r => r.IsPointInRoom(point));

        /// <summary>The first type of the group that the document holds.</summary>
        public ElementId GetDefaultElementTypeId(ElementTypeGroup group)
        {
            var type = group == ElementTypeGroup.TextNoteType ? typeof(TextNoteType) : group == ElementTypeGroup.LinearDimensionType ? typeof(DimensionType) : group == ElementTypeGroup.WallType ? typeof(WallType) : typeof(ElementType);
            return elements.Values.FirstOrDefault(e => type.IsInstanceOfType(e))?.Id ?? ElementId.InvalidElementId;
        }

        public Element GetElement(string uniqueId) => elements.Values.FirstOrDefault(e => e.UniqueId == uniqueId);
        public Element GetElement(Reference reference) => reference == null ? null : GetElement(reference.ElementId);

        internal void CheckModifiable()
        {
            if (!loading && !IsModifiable)
                throw new Autodesk.Revit.Exceptions.ModificationOutsideTransactionException("Attempt to modify the model outside of transaction.");
        }

        /// <summary>Checks that a transaction is open and keeps the undo of a change for its roll-back.</summary>
        internal void Changed(Action undo)
        {
            CheckModifiable();
            Record(undo);
        }

        internal void Record(Action undo)
        {
            if (loading) return;
            undoLog.Add(undo);
            IsModified = true;
        }

        internal void UndoTo(int mark)
        {
            for (int i = undoLog.Count - 1; i >= mark; i--) undoLog[i]();
            undoLog.RemoveRange(mark, undoLog.Count - mark);
        }

        /// <summary>Adds a new element under the next free id (or under the id a model file names).</summary>
        internal T AddElement<T>(T element) where T : Element
        {
            CheckModifiable();
            long id = nextId++;
            element.Id = new ElementId(id);
            element.doc = this;
            elements[id] = element;
            ParameterBindings.Apply(element);
            Record(() => { elements.Remove(id); element.doc = null; });
            return element;
        }

        internal IEnumerable<Element> All => elements.Values;

        public ICollection<ElementId> Delete(ElementId id) => Delete(new List<ElementId> { id });

        public ICollection<ElementId> Delete(ICollection<ElementId> ids)
        {
            CheckModifiable();
            var gone = new List<ElementId>();
            var queue = new Queue<ElementId>(ids);
            while (queue.Count > 0)
            {
                var id = queue.Dequeue();
                var e = GetElement(id);
                if (e == null) continue;
                elements.Remove(id.Value);
                gone.Add(id);
                var kept = e;
                Record(() => { elements[kept.Id.Value] = kept; kept.doc = this; });
                foreach (var d in elements.Values.Where(x => x.DependsOn(id)).Select(x => x.Id).ToList()) queue.Enqueue(d);
            }
            return gone;
        }

        public void Regenerate() { }
        public void AutoJoinElements() { }

        public Units GetUnits() => new Units(UnitSystem.Metric);
        public PhaseArray Phases => new PhaseArray(elements.Values.OfType<Phase>());

        public bool Close() => Close(true);
        public bool Close(bool saveModified)
        {
            if (saveModified && IsModified && PathName.Length > 0) Save();
            closed = true;
            Application.documents.Remove(this);
            return true;
        }

        public void Save()
        {
            var args = new Events.DocumentSavingEventArgs(this);
            Application.RaiseSaving(args);
            if (args.Cancelled) throw new Autodesk.Revit.Exceptions.OperationCanceledException("The save was cancelled.");
            ModelFile.Write(this, PathName);
            IsModified = false;
        }
        public void Save(SaveOptions options) => Save();
        public void SaveAs(string path) => SaveAs(path, new SaveAsOptions());
        public void SaveAs(string path, SaveAsOptions options)
        {
            if (File.Exists(path) && !options.OverwriteExistingFile)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The file already exists: " + path);
            var args = new Events.DocumentSavingAsEventArgs(this, path);
            Application.RaiseSavingAs(args);
            if (args.Cancelled) throw new Autodesk.Revit.Exceptions.OperationCanceledException("The save was cancelled.");
            ModelFile.Write(this, path);
            PathName = path;
            IsModified = false;
        }

        public bool Export(string folder, string name, ICollection<ElementId> views, DWGExportOptions options)
        {
            var args = new Events.FileExportingEventArgs(this, Path.Combine(folder, name));
            Application.RaiseExporting(args);
            return !args.Cancelled;
        }

        /// <summary>Imports a DWG file into a view: an import instance named after the file; its drawing is not read (imports are Revit's).</summary>
        public bool Import(string file, DWGImportOptions options, View view, out ElementId elementId)
        {
            CheckModifiable();
            if (!File.Exists(file)) throw new Autodesk.Revit.Exceptions.FileNotFoundException("The file does not exist: " + file);
            var import = AddElement(new ImportInstance { Name = Path.GetFileName(file), OwnerViewId = view.Id });
            elementId = import.Id;
            return true;
        }

        /// <summary>Links a CAD drawing into the view: a link type for the file and its instance; the drawing itself is not read.</summary>
        public bool Link(string file, DWGImportOptions options, View view, out ElementId elementId)
        {
            var type = AddElement(new CADLinkType { path = file, Name = System.IO.Path.GetFileName(file) });
            var inst = AddElement(new ImportInstance { IsLinked = true, OwnerViewId = view?.Id ?? ElementId.InvalidElementId });
            inst.ChangeTypeId(type.Id);
            elementId = inst.Id;
            return true;
        }

        /// <summary>Loads a family file (a stand-in model file holding a family) into this document.</summary>
        public bool LoadFamily(string filename, out Family family)
        {
            family = null;
            CheckModifiable();
            if (!File.Exists(filename)) return false;
            string name = Path.GetFileNameWithoutExtension(filename);
            if (elements.Values.OfType<Family>().Any(f => f.Name == name)) return false;
            var source = ModelFile.Read(Application, filename);
            if (!source.IsFamilyDocument) throw new Autodesk.Revit.Exceptions.ArgumentException("The file is not a family file.");
            family = Family.LoadInto(this, source, name);
            return true;
        }

        public bool LoadFamily(string filename) { Family f; return LoadFamily(filename, out f); }
        public bool LoadFamily(string filename, IFamilyLoadOptions options, out Family family) => LoadFamily(filename, out family);

        /// <summary>Loads this family document into a project.</summary>
        public Family LoadFamily(Document targetDocument)
        {
            if (!IsFamilyDocument) throw new Autodesk.Revit.Exceptions.InvalidOperationException("This document is not a family document.");
            if (targetDocument.IsModifiable) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The target document has an open transaction.");
            var t = new Transaction(targetDocument, "Load family");
            t.Start();
            var family = Family.LoadInto(targetDocument, this, Title);
            t.Commit();
            return family;
        }

        public Family LoadFamily(Document targetDocument, IFamilyLoadOptions options) => LoadFamily(targetDocument);

        public bool LoadFamilySymbol(string filename, string name, out FamilySymbol symbol)
        {
            Family f;
            symbol = null;
            if (!LoadFamily(filename, out f)) return false;
            symbol = f.GetFamilySymbolIds().Select(GetElement).OfType<FamilySymbol>().FirstOrDefault(s => s.Name == name);
            return symbol != null;
        }

        public Document EditFamily(Family family)
        {
            if (family.source == null) throw new Autodesk.Revit.Exceptions.ArgumentException("The family cannot be edited.");
            return family.source;
        }

        public void Dispose() { }
    }

    public class Settings
    {
        public Categories Categories { get; } = new Categories();
    }

    public class SaveOptions { }
    public class SaveAsOptions { public bool OverwriteExistingFile { get; set; } public bool Compact { get; set; } public int MaximumBackups { get; set; } }
    public class DWGExportOptions { }
    public enum ImportColorMode { Preserved }
    public enum ImportPlacement { Origin }
    public enum ImportUnit { Centimeter }
    public class DWGImportOptions
    {
        public ImportColorMode ColorMode { get; set; }
        public ImportPlacement Placement { get; set; }
        public ImportUnit Unit { get; set; }
        public bool OrientToView { get; set; }
    }
    public interface IFamilyLoadOptions
    {
        bool OnFamilyFound(bool familyInUse, out bool overwriteParameterValues);
        bool OnSharedFamilyFound(Family sharedFamily, bool familyInUse, out FamilySource source, out bool overwriteParameterValues);
    }
    public enum FamilySource { Family, Project }

    public class Phase : Element { }
    public class PhaseArray : StandInCollection<Phase>
    {
        internal PhaseArray(IEnumerable<Phase> phases) : base(phases) { }
        public Phase get_Item(int index) => items[index];
    }

    public class ProjectInfo : Element
    {
        internal ProjectInfo()
        {
            Category = Category.Of(BuiltInCategory.OST_ProjectInformation);
            Name = "项目信息";
            AddParameter(BuiltInParameter.PROJECT_BUILDING_NAME, "");
        }

        public string BuildingName { get { return get_Parameter(BuiltInParameter.PROJECT_BUILDING_NAME).AsString(); } set { get_Parameter(BuiltInParameter.PROJECT_BUILDING_NAME).Set(value); } }
    }

    public class Color
    {
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }

    public enum UnitSystem { Metric, Imperial }
    public partial class Units
    {
        public Units(UnitSystem system) { System = system; }
        public UnitSystem System { get; }
    }

    /// <summary>Revit file facts read from a stand-in model file's first line.</summary>
    public class BasicFileInfo
    {
        public string SavedInVersion { get; private set; }
        public bool IsWorkshared => false;
        public bool IsCentral => false;
        public string Format { get; private set; }

        public static BasicFileInfo Extract(string file)
        {
            string head;
            using (var r = new StreamReader(file)) head = r.ReadLine();
            string version = ModelFile.VersionOf(head);
            if (version == null) throw new Autodesk.Revit.Exceptions.InvalidOperationException("Not a Revit file: " + file);
            return new BasicFileInfo { SavedInVersion = "Autodesk Revit " + version, Format = version };
        }
    }
}
