// Stand-in for Revit's API (not Revit): the application object, its document events, attributes and exceptions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public enum LanguageType { Unknown = -1, English_USA = 0, Chinese_Simplified = 9 }
    public enum ProductType { Unknown, Revit, MEP, Architecture, Structure, LT, MEPSystemBrowser }

    public class ControlledApplication
    {
        internal readonly Application app;
        internal ControlledApplication(Application app) { this.app = app; }
        public string VersionNumber => app.VersionNumber;
        public string VersionName => app.VersionName;
        public LanguageType Language => app.Language;
        public event EventHandler<DocumentSavingEventArgs> DocumentSaving { add { app.DocumentSaving += value; } remove { app.DocumentSaving -= value; } }
        public event EventHandler<DocumentSavingAsEventArgs> DocumentSavingAs { add { app.DocumentSavingAs += value; } remove { app.DocumentSavingAs -= value; } }
        public event EventHandler<DocumentSynchronizingWithCentralEventArgs> DocumentSynchronizingWithCentral { add { app.DocumentSynchronizingWithCentral += value; } remove { app.DocumentSynchronizingWithCentral -= value; } }
        public event EventHandler<FileExportingEventArgs> FileExporting { add { app.FileExporting += value; } remove { app.FileExporting -= value; } }
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened { add { app.DocumentOpened += value; } remove { app.DocumentOpened -= value; } }
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged { add { app.DocumentChanged += value; } remove { app.DocumentChanged -= value; } }
    }

    public class Application
    {
        internal readonly List<Document> documents = new List<Document>();

        /// <summary>The stand-in host's application (Revit makes its own).</summary>
        public Application() { }

        public string VersionNumber => "2018";
        public string VersionName => "Autodesk Revit 2018";
        public string VersionBuild => "20180000_0000(x64)";
        public string SubVersionNumber => "2018.0";
        public LanguageType Language => LanguageType.Chinese_Simplified;
        public ProductType Product => ProductType.Revit;
        public string Username { get; set; } = Environment.UserName;
        public string SharedParametersFilename { get; set; } = "";
        public Color BackgroundColor { get; set; } = new Color(255, 255, 255);
        public bool IsValidObject => true;
        public Autodesk.Revit.Creation.Application Create => new Autodesk.Revit.Creation.Application(this);
        /// <summary>The shortest curve Revit makes (feet).</summary>
        public double ShortCurveTolerance => 0.00256;
        public DocumentSet Documents => new DocumentSet(documents);

        public event EventHandler<DocumentSavingEventArgs> DocumentSaving;
        public event EventHandler<DocumentSavingAsEventArgs> DocumentSavingAs;
        public event EventHandler<DocumentSynchronizingWithCentralEventArgs> DocumentSynchronizingWithCentral;
        public event EventHandler<FileExportingEventArgs> FileExporting;
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;
        public event EventHandler<FailuresProcessingEventArgs> FailuresProcessing;
        internal FailureProcessingResult RaiseFailuresProcessing(FailuresAccessor accessor)
        {
            var e = new FailuresProcessingEventArgs(accessor);
            Raise(FailuresProcessing, e);
            return e.GetProcessingResult();
        }

        internal void RaiseSaving(DocumentSavingEventArgs e) => Raise(DocumentSaving, e);
        /// <summary>The added elements are gathered only when someone listens.</summary>
        internal void RaiseDocumentChanged(Func<DocumentChangedEventArgs> args) { if (DocumentChanged != null) Raise(DocumentChanged, args()); }
        internal void RaiseSavingAs(DocumentSavingAsEventArgs e) => Raise(DocumentSavingAs, e);
        internal void RaiseExporting(FileExportingEventArgs e) => Raise(FileExporting, e);

        /// <summary>Calls each handler; one that throws is reported, and a cancellable operation is then cancelled, so that no check a handler makes is passed by its failure.</summary>
        void Raise<T>(EventHandler<T> handlers, T args) where T : EventArgs
        {
            if (handlers == null) return;
            foreach (EventHandler<T> h in handlers.GetInvocationList())
            {
                try { h(this, args); }
                catch (Exception ex)
                {
                    Console.WriteLine("An event handler of " + h.Method.DeclaringType + " failed: " + ex.GetType().Name + ": " + ex.Message);
                    var pre = args as RevitAPIPreDocEventArgs;
                    if (pre != null && pre.Cancellable) pre.Cancel();
                }
            }
        }

        public Document NewProjectDocument(string templateFileName) => NewProjectDocument(UnitSystem.Metric);
        public Document NewProjectDocument(UnitSystem unitSystem)
        {
            var d = new Document(this, false);
            d.loading = true;
            d.AddElement(new ProjectInfo());
            d.loading = false;
            documents.Add(d);
            return d;
        }

        public Document NewFamilyDocument(string templateFileName)
        {
            var d = new Document(this, true);
            documents.Add(d);
            return d;
        }

        /// <summary>Opens a stand-in model file (see ModelFile).</summary>
        public Document OpenDocumentFile(string fileName)
        {
            var open = documents.FirstOrDefault(d => d.PathName.Length > 0 && Path.GetFullPath(d.PathName) == Path.GetFullPath(fileName));
            if (open != null) return open;
            var doc = ModelFile.Read(this, fileName);
            documents.Add(doc);
            DocumentOpened?.Invoke(this, new DocumentOpenedEventArgs(doc));
            return doc;
        }

        public DefinitionFile OpenSharedParameterFile() => DefinitionFile.Open(SharedParametersFilename);
    }

    public class DocumentSet : StandInCollection<Document>
    {
        internal DocumentSet(IEnumerable<Document> docs) : base(docs) { }
    }
}

namespace Autodesk.Revit.DB.Events
{
    public enum EventStatus { Succeeded, Failed, Cancelled }

    public class RevitAPIEventArgs : EventArgs
    {
        public bool Cancellable { get; protected set; }
        internal bool Cancelled { get; private set; }
        public bool IsCancelled() => Cancelled;
        public void Cancel()
        {
            if (!Cancellable) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The event is not cancellable.");
            Cancelled = true;
        }
    }

    public class RevitAPIPreDocEventArgs : RevitAPIEventArgs
    {
        internal RevitAPIPreDocEventArgs(Document document) { Document = document; Cancellable = true; }
        public Document Document { get; }
    }

    public class DocumentSavingEventArgs : RevitAPIPreDocEventArgs { internal DocumentSavingEventArgs(Document d) : base(d) { } }
    public class DocumentSavingAsEventArgs : RevitAPIPreDocEventArgs
    {
        internal DocumentSavingAsEventArgs(Document d, string path) : base(d) { PathName = path; }
        public string PathName { get; }
        public bool IsSavingAsCentralFile => false;
    }
    public class DocumentSynchronizingWithCentralEventArgs : RevitAPIPreDocEventArgs { internal DocumentSynchronizingWithCentralEventArgs(Document d) : base(d) { } public string Location => Document.PathName; public string Comments => ""; }
    public class FileExportingEventArgs : RevitAPIPreDocEventArgs { internal FileExportingEventArgs(Document d, string path) : base(d) { Path = path; } public string Path { get; } public string Format => "DWG"; }
    public class DocumentOpenedEventArgs : RevitAPIEventArgs { internal DocumentOpenedEventArgs(Document d) { Document = d; } public Document Document { get; } public EventStatus Status => EventStatus.Succeeded; }
    /// <summary>Raised when a transaction commits, after its own failure preprocessor, with the failures still posted.</summary>
    public class FailuresProcessingEventArgs : RevitAPIEventArgs
    {
        readonly FailuresAccessor accessor;
        FailureProcessingResult result = FailureProcessingResult.Continue;
        internal FailuresProcessingEventArgs(FailuresAccessor accessor) { this.accessor = accessor; }
        public FailuresAccessor GetFailuresAccessor() => accessor;
        public void SetProcessingResult(FailureProcessingResult value) { result = value; }
        public FailureProcessingResult GetProcessingResult() => result;
    }

    /// <summary>Raised when a transaction commits, with the elements it added.</summary>
    public class DocumentChangedEventArgs : RevitAPIEventArgs
    {
        readonly Document doc;
        readonly List<ElementId> added;
        internal DocumentChangedEventArgs(Document document, List<ElementId> added) { doc = document; this.added = added; }
        public Document GetDocument() => doc;
        public ICollection<ElementId> GetAddedElementIds() => added.ToList();
        public ICollection<ElementId> GetModifiedElementIds() => new List<ElementId>();
        public ICollection<ElementId> GetDeletedElementIds() => new List<ElementId>();
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Automatic, Manual, ReadOnly }
    public enum RegenerationOption { Automatic, Manual }
    public enum JournalingMode { UsingCommandData, NoCommandData }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute { public TransactionAttribute(TransactionMode mode) { Mode = mode; } public TransactionMode Mode { get; } }
    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute { public RegenerationAttribute(RegenerationOption option) { Option = option; } public RegenerationOption Option { get; } }
    [AttributeUsage(AttributeTargets.Class)]
    public class JournalingAttribute : Attribute { public JournalingAttribute(JournalingMode mode) { Mode = mode; } public JournalingMode Mode { get; } }
}

namespace Autodesk.Revit.Exceptions
{
    public class ApplicationException : System.ApplicationException { public ApplicationException() { } public ApplicationException(string message) : base(message) { } }
    public class InvalidOperationException : ApplicationException { public InvalidOperationException() { } public InvalidOperationException(string message) : base(message) { } }
    public class ModificationOutsideTransactionException : InvalidOperationException { public ModificationOutsideTransactionException(string message) : base(message) { } }
    public class OperationCanceledException : ApplicationException { public OperationCanceledException() : base("The user aborted the pick operation.") { } public OperationCanceledException(string message) : base(message) { } }
    public class ArgumentException : ApplicationException { public ArgumentException() { } public ArgumentException(string message) : base(message) { } }
    public class ArgumentNullException : ArgumentException { public ArgumentNullException(string message) : base(message) { } }
    public class ArgumentOutOfRangeException : ArgumentException { public ArgumentOutOfRangeException(string message) : base(message) { } }
    public class ArgumentsInconsistentException : ArgumentException { public ArgumentsInconsistentException(string message) : base(message) { } }
    public class InvalidObjectException : InvalidOperationException { public InvalidObjectException(string message) : base(message) { } }
    public class FileNotFoundException : ApplicationException { public FileNotFoundException(string message) : base(message) { } }
}
