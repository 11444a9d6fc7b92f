// Stand-in for Revit's API (not Revit): the UI side — applications, commands, documents, selection from the host's picks, and TaskDialog as a plain Windows Forms dialog.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
        public IDictionary<string, string> JournalData { get; } = new Dictionary<string, string>();
        public View View => Application.ActiveUIDocument?.Document.ActiveView;
    }

    public class UIApplication
    {
        internal UIDocument active;

        public UIApplication(Application application) { Application = application; current = this; }

        /// <summary>The UI application that external events hand to their handlers.</summary>
        internal static UIApplication current;

        public Application Application { get; }
        public UIDocument ActiveUIDocument => active;
        /// <summary>The add-in whose command runs (the host names none: an empty id).</summary>
        public IntPtr MainWindowHandle => Autodesk.Windows.ComponentManager.ApplicationWindow;
        public bool IsValidObject => true;
        /// <summary>The add-in of the running command (the host sets it from the manifest).</summary>
        public AddInId ActiveAddInId { get; set; } = new AddInId(Guid.Empty);

        /// <summary>Opens a model file (see ModelFile) and makes it the active document.</summary>
        public UIDocument OpenAndActivateDocument(string fileName)
        {
            var doc = Application.OpenDocumentFile(fileName);
            active = new UIDocument(doc);
            return active;
        }

        /// <summary>Makes a document the active one (the host's part).</summary>
        public UIDocument Activate(Document document) { active = new UIDocument(document); return active; }

        public event EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs> Idling;

        /// <summary>Raises Idling, as Revit does while it waits for the user (the host's part).</summary>
        public void Idle() { Idling?.Invoke(this, new Autodesk.Revit.UI.Events.IdlingEventArgs()); }

        /// <summary>Raised when the active view changes; its handlers are the session's, whichever UIApplication added them.</summary>
        public event EventHandler<Autodesk.Revit.UI.Events.ViewActivatedEventArgs> ViewActivated { add { viewActivated += value; } remove { viewActivated -= value; } }
        internal static EventHandler<Autodesk.Revit.UI.Events.ViewActivatedEventArgs> viewActivated;

        public void PostCommand(RevitCommandId commandId) { }
        public static RevitCommandId LookupPostableCommandId(PostableCommand command) => new RevitCommandId();
    }

    public class UIControlledApplication
    {
        readonly List<RibbonPanel> panels = new List<RibbonPanel>();

        public UIControlledApplication(UIApplication application)
        {
            UIApp = application;
            ControlledApplication = new ControlledApplication(application.Application);
        }

        internal UIApplication UIApp { get; }
        public ControlledApplication ControlledApplication { get; }
        public IntPtr MainWindowHandle => Autodesk.Windows.ComponentManager.ApplicationWindow;
        public void CreateRibbonTab(string tabName) { }
        public RibbonPanel CreateRibbonPanel(string panelName) => CreateRibbonPanel("", panelName);
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName) { var p = new RibbonPanel(panelName); panels.Add(p); return p; }
        public List<RibbonPanel> GetRibbonPanels() => panels.ToList();
        public List<RibbonPanel> GetRibbonPanels(string tabName) => panels.ToList();
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; Selection = new Selection.Selection(document); }
        public Document Document { get; }
        public UIApplication Application => UIApplication.current;
        public Selection.Selection Selection { get; }
        public View ActiveView { get { return Document.ActiveView; } set { View left = Document.ActiveView; GetOpenUIViews(); Document.ActiveView = value; GetOpenUIViews(); if (left != value) UIApplication.viewActivated?.Invoke(Application, new Autodesk.Revit.UI.Events.ViewActivatedEventArgs(left, value, Document)); } }
        public View ActiveGraphicalView => Document.ActiveView;
        /// <summary>Revit changes the view after the command returns; the stand-in changes it at once.</summary>
        public void RequestViewChange(View view) { ActiveView = view; }
        public void RefreshActiveView() { }
        public void ShowElements(ElementId id) { }
        public void ShowElements(ICollection<ElementId> ids) { }
        public void ShowElements(Element e) { }
        /// <summary>The views open in windows: each view made active stays open until its UIView is closed.</summary>
        public IList<UIView> GetOpenUIViews()
        {
            if (Document.ActiveView != null && !open.Any(v => v.ViewId == Document.ActiveView.Id)) open.Add(new UIView(this, Document.ActiveView));
            return open.ToList();
        }
        internal readonly List<UIView> open = new List<UIView>();
        public bool SaveAndClose() { Document.Save(); return Document.Close(false); }
        /// <summary>Places one instance of the type at each point the host has left (on the active view's level), in its own transaction;
        /// when they run out the placement ends, as Esc ends it in Revit (the method returns).</summary>
        public void PromptForFamilyInstancePlacement(FamilySymbol symbol)
        {
            using (var t = new Transaction(Document, "Place"))
            {
                t.Start();
                while (HostPicks.Points.Count > 0)
                {
                    symbol.Activate();   // the placement activates the type, as Revit's does
                    Document.Create.NewFamilyInstance(HostPicks.Points.Dequeue(), symbol, Document.ActiveView?.GenLevel, DB.Structure.StructuralType.NonStructural);
                }
                t.Commit();
            }
        }
    }

    public class UIView
    {
        readonly UIDocument owner;
        IList<XYZ> corners = new List<XYZ> { new XYZ(-100, -100, 0), new XYZ(100, 100, 0) };
        internal UIView(UIDocument owner, View view) { this.owner = owner; ViewId = view.Id; }
        public ElementId ViewId { get; }

        /// <summary>Zooms to the extent of the elements that have a bounding box (levels, shown edge-on in elevations only, aside).</summary>
        public void ZoomToFit()
        {
            var boxes = owner.Document.All.Where(e => !(e is Level)).Select(e => e.get_BoundingBox(null)).Where(b => b != null).ToList();
            if (boxes.Count > 0)
                corners = new List<XYZ> { new XYZ(boxes.Min(b => b.Min.X), boxes.Min(b => b.Min.Y), boxes.Min(b => b.Min.Z)), new XYZ(boxes.Max(b => b.Max.X), boxes.Max(b => b.Max.Y), boxes.Max(b => b.Max.Z)) };
        }
        public void ZoomAndCenterRectangle(XYZ a, XYZ b) { corners = new List<XYZ> { a, b }; }
        public IList<XYZ> GetZoomCorners() => corners.ToList();

        /// <summary>Closes the view's window; the active view moves to another open view.</summary>
        public bool Close()
        {
            owner.open.Remove(this);
            if (owner.Document.ActiveView?.Id == ViewId && owner.open.Count > 0) owner.Document.ActiveView = owner.Document.GetElement(owner.open[0].ViewId) as View;
            return true;
        }
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public enum ExternalEventRequest { Accepted, Pending, Denied, TimedOut }

    /// <summary>An external event: Revit calls its handler when it is idle; the stand-in calls it when raised.</summary>
    public class ExternalEvent : IDisposable
    {
        readonly IExternalEventHandler handler;
        ExternalEvent(IExternalEventHandler handler) { this.handler = handler; }
        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);
        public ExternalEventRequest Raise()
        {
            handler.Execute(UIApplication.current);
            return ExternalEventRequest.Accepted;
        }
        public void Dispose() { }
    }

    public class RevitCommandId { public int Id => 0; public string Name => ""; }
    public enum PostableCommand { Default3DView, Delete, CloseInactiveViews }

    public class RibbonPanel
    {
        internal RibbonPanel(string name) { Name = name; }
        public string Name { get; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public string Title { get; set; }
        public RibbonItem AddItem(RibbonItemData data) => new PushButton(data.Name, (data as PushButtonData)?.Text ?? data.Name);
        public IList<RibbonItem> AddStackedItems(RibbonItemData a, RibbonItemData b) => new List<RibbonItem> { AddItem(a), AddItem(b) };
        public IList<RibbonItem> AddStackedItems(RibbonItemData a, RibbonItemData b, RibbonItemData c) => new List<RibbonItem> { AddItem(a), AddItem(b), AddItem(c) };
        public void AddSeparator() { }
        public void AddSlideOut() { }
    }

    public class RibbonItemData { public string Name { get; protected set; } public string ToolTip { get; set; } public string LongDescription { get; set; } }
    public class ButtonData : RibbonItemData
    {
        public string Text { get; set; }
    }
    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) { Name = name; Text = text; AssemblyName = assemblyName; ClassName = className; }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        public string AvailabilityClassName { get; set; }
    }
    public class PulldownButtonData : ButtonData { public PulldownButtonData(string name, string text) { Name = name; Text = text; } }
    public class RibbonItem { public string Name { get; protected set; } public string ItemText { get; set; } public bool Enabled { get; set; } = true; public bool Visible { get; set; } = true; public string ToolTip { get; set; } }
    public class RibbonButton : RibbonItem { }
    public class PushButton : RibbonButton { internal PushButton(string name, string text) { Name = name; ItemText = text; } public string AvailabilityClassName { get; set; } }
    public class PulldownButton : RibbonButton { public PushButton AddPushButton(PushButtonData data) => new PushButton(data.Name, data.Text); }

    /// <summary>A Revit preview of a document's view; the stand-in draws nothing.</summary>
    public class PreviewControl : IDisposable
    {
        public PreviewControl(Document document, ElementId viewId) { UIView = null; Document = document; ViewId = viewId; }
        public Document Document { get; }
        public ElementId ViewId { get; set; }
        public UIView UIView { get; }
        public void Dispose() { }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : EventArgs { }
    public class ViewActivatedEventArgs : EventArgs
    {
        internal ViewActivatedEventArgs(View previous, View current, Document document) { PreviousActiveView = previous; CurrentActiveView = current; Document = document; }
        public View PreviousActiveView { get; }
        public View CurrentActiveView { get; }
        public Document Document { get; }
    }
}

namespace Autodesk.Revit.DB
{
    public class AddInId
    {
        readonly Guid guid;
        public AddInId(Guid val) { guid = val; }
        public Guid GetGUID() => guid;
    }
}
