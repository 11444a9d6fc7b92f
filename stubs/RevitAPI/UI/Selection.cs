// Stand-in for Revit's API (not Revit): selection answers from the picks the host was given, in order, and throws OperationCanceledException when they run out, as Revit does on Esc.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Nothing, Element, PointOnElement, Edge, Face, LinkedElement, Subelement }
    public enum ObjectSnapTypes { None = 0, Endpoints = 1, Midpoints = 2, Nearest = 4, WorkPlaneGrid = 8, Intersections = 16, Centers = 32, Perpendicular = 64, Tangents = 128, Quadrants = 256, Points = 512 }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    /// <summary>What the host was given to pick: groups of element ids (one --pick each) and points (one --point each).</summary>
    public static class HostPicks
    {
        public static readonly Queue<IList<ElementId>> Elements = new Queue<IList<ElementId>>();
        public static readonly Queue<XYZ> Points = new Queue<XYZ>();
        public static void Clear() { Elements.Clear(); Points.Clear(); }
    }

    public class Selection
    {
        readonly Document doc;
        List<ElementId> selected = new List<ElementId>();

        internal Selection(Document document) { doc = document; }

        public ICollection<ElementId> GetElementIds() => selected.ToList();
        public void SetElementIds(ICollection<ElementId> ids) { selected = ids.ToList(); }
        /// <summary>The old API's live selection set: adding to it or clearing it changes the selection.</summary>
        public SelElementSet Elements => new SelElementSet(this, selected.Select(doc.GetElement).Where(e => e != null));

        internal List<ElementId> Selected => selected;

        static Exception Cancel() => new Autodesk.Revit.Exceptions.OperationCanceledException("The user aborted the pick operation.");

        /// <summary>The next group of picks that the filter lets through; references are asked about only when the pick is not of whole elements.
        /// A face or edge pick takes the first face or edge of the element's solid that the filter lets through (an element without faces stands for itself).</summary>
        List<Reference> NextGroup(ISelectionFilter filter, ObjectType objectType = ObjectType.Element)
        {
            if (HostPicks.Elements.Count == 0) throw Cancel();
            var found = new List<Reference>();
            foreach (var id in HostPicks.Elements.Dequeue())
            {
                var e = doc.GetElement(id);
                if (e == null) continue;
                if (filter != null && !filter.AllowElement(e)) continue;
                var candidates = new List<Reference> { new Reference(e.Id, PointOf(e)) };
                if (objectType == ObjectType.Face || objectType == ObjectType.Edge)
                {
                    var solids = e.get_Geometry(new Options()).OfType<Solid>();
                    var faces = objectType == ObjectType.Face ? solids.SelectMany(s => s.Faces).Select(f => f.Reference).ToList() : solids.SelectMany(s => s.Edges).Select(f => f.Reference).ToList();
                    if (faces.Count > 0) candidates = faces;
                }
                // A point on the element is the next point the host was given, where one is left.
                // A linked-element pick of a link instance takes the first element of the linked model that the filter lets through.
                if (objectType == ObjectType.LinkedElement && e is RevitLinkInstance link && link.GetLinkDocument() != null)
                    candidates = link.GetLinkDocument().All.Select(x => new Reference(e.Id, PointOf(x)) { linkedId = x.Id }).ToList();
                if (objectType == ObjectType.PointOnElement && HostPicks.Points.Count > 0) candidates[0].GlobalPoint = HostPicks.Points.Dequeue();
                var pick = objectType == ObjectType.Element || filter == null ? candidates[0] : candidates.FirstOrDefault(r => filter.AllowReference(r, r.GlobalPoint));
                if (pick != null) found.Add(pick);
            }
            return found;
        }

        static XYZ PointOf(Element e)
        {
            if (e.Location is LocationPoint lp) return lp.Point;
            if (e.Location is LocationCurve lc) return lc.Curve.Evaluate(0.5, true);
            return XYZ.Zero;
        }

        public Reference PickObject(ObjectType objectType) => PickObject(objectType, null, "");
        public Reference PickObject(ObjectType objectType, string statusPrompt) => PickObject(objectType, null, statusPrompt);
        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter) => PickObject(objectType, selectionFilter, "");
        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            while (true)
            {
                var group = NextGroup(selectionFilter, objectType);
                if (group.Count > 0) return group[0];
            }
        }

        public IList<Reference> PickObjects(ObjectType objectType) => PickObjects(objectType, null, "");
        public IList<Reference> PickObjects(ObjectType objectType, string statusPrompt) => PickObjects(objectType, null, statusPrompt);
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter) => PickObjects(objectType, selectionFilter, "");
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt) => NextGroup(selectionFilter, objectType);
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, IList<Reference> pPreSelected) =>
            PickObjects(objectType, selectionFilter, statusPrompt);

        public IList<Element> PickElementsByRectangle() => PickElementsByRectangle(null, "");
        public IList<Element> PickElementsByRectangle(string statusPrompt) => PickElementsByRectangle(null, statusPrompt);
        public IList<Element> PickElementsByRectangle(ISelectionFilter selectionFilter) => PickElementsByRectangle(selectionFilter, "");
        public IList<Element> PickElementsByRectangle(ISelectionFilter selectionFilter, string statusPrompt) => NextGroup(selectionFilter).Select(r => doc.GetElement(r)).ToList();

        public XYZ PickPoint() => PickPoint(ObjectSnapTypes.None, "");
        public XYZ PickPoint(string statusPrompt) => PickPoint(ObjectSnapTypes.None, statusPrompt);
        public XYZ PickPoint(ObjectSnapTypes snapSettings) => PickPoint(snapSettings, "");
        public XYZ PickPoint(ObjectSnapTypes snapSettings, string statusPrompt)
        {
            if (HostPicks.Points.Count == 0) throw Cancel();
            return HostPicks.Points.Dequeue();
        }

        public PickedBox PickBox(PickBoxStyle style) => PickBox(style, "");
        public PickedBox PickBox(PickBoxStyle style, string statusPrompt) => new PickedBox(PickPoint(), PickPoint());
    }

    public class SelElementSet : ElementSet
    {
        readonly Selection owner;
        internal SelElementSet(Selection owner, IEnumerable<Element> elements) { this.owner = owner; foreach (var e in elements) base.Insert(e); }
        public void Add(Element e) { base.Insert(e); if (!owner.Selected.Contains(e.Id)) owner.Selected.Add(e.Id); }
        public new void Insert(Element e) => Add(e);
        public new void Clear() { base.Clear(); owner.Selected.Clear(); }
    }

    public enum PickBoxStyle { Crossing, Enclosing, Directional }

    public class PickedBox
    {
        internal PickedBox(XYZ min, XYZ max) { Min = min; Max = max; }
        public XYZ Min { get; }
        public XYZ Max { get; }
    }
}
