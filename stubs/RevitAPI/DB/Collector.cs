// Stand-in for Revit's API (not Revit): the element collector and its filters, filtering the document's elements for real.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        readonly Document doc;
        IEnumerable<Element> source;
        readonly List<Func<Element, bool>> tests = new List<Func<Element, bool>>();

        public FilteredElementCollector(Document document) { doc = document; source = document.All; }
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            doc = document;
            source = document.All.Where(e => !(e is ElementType) && !(e is View) && (e.OwnerViewId == ElementId.InvalidElementId || e.OwnerViewId == viewId));
        }
        public FilteredElementCollector(Document document, ICollection<ElementId> ids) { doc = document; var set = new HashSet<ElementId>(ids); source = document.All.Where(e => set.Contains(e.Id)); }

        IEnumerable<Element> Items => source.ToList().Where(e => tests.All(t => t(e)));

        FilteredElementCollector Add(Func<Element, bool> test) { tests.Add(test); return this; }
        public FilteredElementCollector OfClass(Type type) => Add(e => type.IsInstanceOfType(e));
        public FilteredElementCollector OfCategory(BuiltInCategory category) => Add(e => e.Category?.BuiltInCategory == category);
        public FilteredElementCollector OfCategoryId(ElementId categoryId) => Add(e => e.Category != null && e.Category.Id == categoryId);
        public FilteredElementCollector WhereElementIsElementType() => Add(e => e is ElementType);
        public FilteredElementCollector WhereElementIsNotElementType() => Add(e => !(e is ElementType));
        public FilteredElementCollector WhereElementIsViewIndependent() => Add(e => !e.ViewSpecific);
        public FilteredElementCollector WherePasses(ElementFilter filter) => Add(filter.PassesFilter);
        public FilteredElementCollector OwnedByView(ElementId viewId) => Add(e => e.OwnerViewId == viewId);
        public FilteredElementCollector Excluding(ICollection<ElementId> ids) { var set = new HashSet<ElementId>(ids); return Add(e => !set.Contains(e.Id)); }
        public FilteredElementCollector UnionWith(FilteredElementCollector other) { var mine = Items.ToList(); source = mine.Union(other.Items).OrderBy(e => e.Id.Value); tests.Clear(); return this; }
        public FilteredElementCollector IntersectWith(FilteredElementCollector other) { var theirs = new HashSet<Element>(other.Items); return Add(theirs.Contains); }

        public IList<Element> ToElements() => Items.ToList();
        public ICollection<ElementId> ToElementIds() => Items.Select(e => e.Id).ToList();
        public Element FirstElement() => Items.FirstOrDefault();
        public ElementId FirstElementId() => Items.FirstOrDefault()?.Id ?? ElementId.InvalidElementId;
        public int GetElementCount() => Items.Count();
        public FilteredElementIterator GetElementIterator() => new FilteredElementIterator(Items.ToList());
        public FilteredElementIdIterator GetElementIdIterator() => new FilteredElementIdIterator(Items.Select(e => e.Id).ToList());
        public IEnumerator<Element> GetEnumerator() => Items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
    }

    public class StandInIterator<T> : IEnumerator<T>
    {
        readonly List<T> items;
        int index = -1;
        internal StandInIterator(List<T> items) { this.items = items; }
        public T Current => items[index];
        object System.Collections.IEnumerator.Current => Current;
        public bool MoveNext() => ++index < items.Count;
        public void Reset() { index = -1; }
        public bool IsDone() => index >= items.Count;
        public void Dispose() { }
    }

    public class FilteredElementIterator : StandInIterator<Element> { internal FilteredElementIterator(List<Element> items) : base(items) { } }
    public class FilteredElementIdIterator : StandInIterator<ElementId> { internal FilteredElementIdIterator(List<ElementId> items) : base(items) { } }

    public abstract class ElementFilter : IDisposable
    {
        protected ElementFilter(bool inverted = false) { Inverted = inverted; }
        public bool Inverted { get; }
        internal abstract bool Test(Element e);
        public bool PassesFilter(Element element) => Test(element) != Inverted;
        public bool PassesFilter(Document document, ElementId id) => PassesFilter(document.GetElement(id));
        public void Dispose() { }
    }

    public abstract class ElementQuickFilter : ElementFilter { protected ElementQuickFilter(bool inverted) : base(inverted) { } }
    public abstract class ElementSlowFilter : ElementFilter { protected ElementSlowFilter(bool inverted) : base(inverted) { } }
    public abstract class ElementLogicalFilter : ElementFilter
    {
        protected readonly List<ElementFilter> filters;
        protected ElementLogicalFilter(IEnumerable<ElementFilter> filters) { this.filters = filters.ToList(); }
        public IList<ElementFilter> GetFilters() => filters.ToList();
    }

    public class ElementClassFilter : ElementQuickFilter
    {
        readonly Type type;
        public ElementClassFilter(Type type) : this(type, false) { }
        public ElementClassFilter(Type type, bool inverted) : base(inverted) { this.type = type; }
        internal override bool Test(Element e) => type.IsInstanceOfType(e);
    }

    public class ElementCategoryFilter : ElementQuickFilter
    {
        readonly ElementId category;
        public ElementCategoryFilter(BuiltInCategory category) : this(category, false) { }
        public ElementCategoryFilter(BuiltInCategory category, bool inverted) : base(inverted) { this.category = new ElementId(category); }
        public ElementCategoryFilter(ElementId categoryId) : this(categoryId, false) { }
        public ElementCategoryFilter(ElementId categoryId, bool inverted) : base(inverted) { category = categoryId; }
        public ElementId CategoryId => category;
        internal override bool Test(Element e) => e.Category != null && e.Category.Id == category;
    }

    public class ElementMulticategoryFilter : ElementQuickFilter
    {
        readonly HashSet<ElementId> categories;
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories) : this(categories, false) { }
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories, bool inverted) : base(inverted) { this.categories = new HashSet<ElementId>(categories.Select(c => new ElementId(c))); }
        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds) : this(categoryIds, false) { }
        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds, bool inverted) : base(inverted) { categories = new HashSet<ElementId>(categoryIds); }
        internal override bool Test(Element e) => e.Category != null && categories.Contains(e.Category.Id);
    }

    public class ElementMulticlassFilter : ElementQuickFilter
    {
        readonly List<Type> types;
        public ElementMulticlassFilter(IList<Type> types) : this(types, false) { }
        public ElementMulticlassFilter(IList<Type> types, bool inverted) : base(inverted) { this.types = types.ToList(); }
        internal override bool Test(Element e) => types.Any(t => t.IsInstanceOfType(e));
    }

    public class ElementIsElementTypeFilter : ElementQuickFilter
    {
        public ElementIsElementTypeFilter() : this(false) { }
        public ElementIsElementTypeFilter(bool inverted) : base(inverted) { }
        internal override bool Test(Element e) => e is ElementType;
    }

    public class ElementLevelFilter : ElementQuickFilter
    {
        readonly ElementId level;
        public ElementLevelFilter(ElementId levelId) : this(levelId, false) { }
        public ElementLevelFilter(ElementId levelId, bool inverted) : base(inverted) { level = levelId; }
        internal override bool Test(Element e) => e.LevelId == level;
    }

    /// <summary>The stand-in's models have no design options: every element is in the main model, which the active option's filter keeps.</summary>
    public class DesignOption : Element
    {
        public static ElementId GetActiveDesignOptionId(Document document) => ElementId.InvalidElementId;
    }

    public class ElementDesignOptionFilter : ElementQuickFilter
    {
        public ElementDesignOptionFilter(ElementId designOptionId) : base(false) { }
        internal override bool Test(Element e) => true;
    }

    public class ElementOwnerViewFilter : ElementQuickFilter
    {
        readonly ElementId view;
        public ElementOwnerViewFilter(ElementId viewId) : this(viewId, false) { }
        public ElementOwnerViewFilter(ElementId viewId, bool inverted) : base(inverted) { view = viewId; }
        internal override bool Test(Element e) => e.OwnerViewId == view;
    }

    public class FamilySymbolFilter : ElementQuickFilter
    {
        readonly ElementId family;
        public FamilySymbolFilter(ElementId familyId) : base(false) { family = familyId; }
        internal override bool Test(Element e) => e is FamilySymbol s && s.familyId == family;
    }

    public class FamilyInstanceFilter : ElementSlowFilter
    {
        readonly ElementId symbol;
        public FamilyInstanceFilter(Document document, ElementId familySymbolId) : base(false) { symbol = familySymbolId; }
        internal override bool Test(Element e) => e is FamilyInstance && e.GetTypeId() == symbol;
    }

    public class ExclusionFilter : ElementQuickFilter
    {
        readonly HashSet<ElementId> ids;
        public ExclusionFilter(ICollection<ElementId> ids) : base(false) { this.ids = new HashSet<ElementId>(ids); }
        internal override bool Test(Element e) => !ids.Contains(e.Id);
    }

    public class BoundingBoxIntersectsFilter : ElementQuickFilter
    {
        readonly Outline outline;
        readonly double tolerance;
        public BoundingBoxIntersectsFilter(Outline outline) : this(outline, 0, false) { }
        public BoundingBoxIntersectsFilter(Outline outline, bool inverted) : this(outline, 0, inverted) { }
        public BoundingBoxIntersectsFilter(Outline outline, double tolerance) : this(outline, tolerance, false) { }
        public BoundingBoxIntersectsFilter(Outline outline, double tolerance, bool inverted) : base(inverted) { this.outline = outline; this.tolerance = tolerance; }
        internal override bool Test(Element e) { XYZ a, b; return e.Extent(out a, out b) && outline.Intersects(new Outline(a, b), tolerance); }
    }

    public class BoundingBoxIsInsideFilter : ElementQuickFilter
    {
        readonly Outline outline;
        readonly double tolerance;
        public BoundingBoxIsInsideFilter(Outline outline) : this(outline, 0, false) { }
        public BoundingBoxIsInsideFilter(Outline outline, bool inverted) : this(outline, 0, inverted) { }
        public BoundingBoxIsInsideFilter(Outline outline, double tolerance) : this(outline, tolerance, false) { }
        public BoundingBoxIsInsideFilter(Outline outline, double tolerance, bool inverted) : base(inverted) { this.outline = outline; this.tolerance = tolerance; }
        internal override bool Test(Element e) { XYZ a, b; return e.Extent(out a, out b) && outline.Contains(a, tolerance) && outline.Contains(b, tolerance); }
    }

    public class BoundingBoxContainsPointFilter : ElementQuickFilter
    {
        readonly XYZ point;
        readonly double tolerance;
        public BoundingBoxContainsPointFilter(XYZ point) : this(point, 0, false) { }
        public BoundingBoxContainsPointFilter(XYZ point, double tolerance) : this(point, tolerance, false) { }
        public BoundingBoxContainsPointFilter(XYZ point, double tolerance, bool inverted) : base(inverted) { this.point = point; this.tolerance = tolerance; }
        internal override bool Test(Element e) { XYZ a, b; return e.Extent(out a, out b) && new Outline(a, b).Contains(point, tolerance); }
    }

    public class LogicalOrFilter : ElementLogicalFilter
    {
        public LogicalOrFilter(ElementFilter a, ElementFilter b) : base(new[] { a, b }) { }
        public LogicalOrFilter(IList<ElementFilter> filters) : base(filters) { }
        internal override bool Test(Element e) => filters.Any(f => f.PassesFilter(e));
    }

    public class LogicalAndFilter : ElementLogicalFilter
    {
        public LogicalAndFilter(ElementFilter a, ElementFilter b) : base(new[] { a, b }) { }
        public LogicalAndFilter(IList<ElementFilter> filters) : base(filters) { }
        internal override bool Test(Element e) => filters.All(f => f.PassesFilter(e));
    }

    public class ElementParameterFilter : ElementSlowFilter
    {
        readonly List<FilterRule> rules;
        public ElementParameterFilter(FilterRule rule) : this(new List<FilterRule> { rule }, false) { }
        public ElementParameterFilter(FilterRule rule, bool inverted) : this(new List<FilterRule> { rule }, inverted) { }
        public ElementParameterFilter(IList<FilterRule> rules) : this(rules, false) { }
        public ElementParameterFilter(IList<FilterRule> rules, bool inverted) : base(inverted) { this.rules = rules.ToList(); }
        internal override bool Test(Element e) => rules.All(r => r.Passes(e));
    }

    /// <summary>A rule on one parameter, given by its id (a built-in parameter's id).</summary>
    public abstract class FilterRule
    {
        internal ElementId parameter;
        internal abstract bool Passes(Element e);
        internal Parameter Find(Element e) => e.parameters.FirstOrDefault(p => p.Id == parameter);
        public ElementId GetRuleParameter() => parameter;
    }

    public class FilterStringRule : FilterRule
    {
        readonly Func<string, bool> test;
        internal FilterStringRule(ElementId parameter, Func<string, bool> test) { this.parameter = parameter; this.test = test; }
        public FilterStringRule(ParameterValueProvider valueProvider, FilterStringRuleEvaluator evaluator, string ruleString, bool caseSensitive)
            : this(valueProvider.Parameter, v => evaluator.Eval(v, ruleString, caseSensitive)) { }
        internal override bool Passes(Element e) { var p = Find(e); return p != null && test(p.StorageType == StorageType.String ? p.AsString() ?? "" : p.AsValueString() ?? ""); }
    }

    public class FilterDoubleRule : FilterRule
    {
        readonly Func<double, bool> test;
        internal FilterDoubleRule(ElementId parameter, Func<double, bool> test) { this.parameter = parameter; this.test = test; }
        internal override bool Passes(Element e) { var p = Find(e); return p != null && test(p.AsDouble()); }
    }

    public class FilterIntegerRule : FilterRule
    {
        readonly Func<int, bool> test;
        internal FilterIntegerRule(ElementId parameter, Func<int, bool> test) { this.parameter = parameter; this.test = test; }
        internal override bool Passes(Element e) { var p = Find(e); return p != null && test(p.AsInteger()); }
    }

    public class FilterElementIdRule : FilterRule
    {
        readonly Func<ElementId, bool> test;
        internal FilterElementIdRule(ElementId parameter, Func<ElementId, bool> test) { this.parameter = parameter; this.test = test; }
        internal override bool Passes(Element e) { var p = Find(e); return p != null && test(p.AsElementId()); }
    }

    public class ParameterValueProvider
    {
        public ParameterValueProvider(ElementId parameter) { Parameter = parameter; }
        public ElementId Parameter { get; }
    }

    public abstract class FilterStringRuleEvaluator { internal abstract bool Eval(string value, string rule, bool caseSensitive); }
    public class FilterStringEquals : FilterStringRuleEvaluator { internal override bool Eval(string v, string r, bool cs) => string.Equals(v, r, cs ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase); }
    public class FilterStringContains : FilterStringRuleEvaluator { internal override bool Eval(string v, string r, bool cs) => v.IndexOf(r, cs ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) >= 0; }
    public class FilterStringBeginsWith : FilterStringRuleEvaluator { internal override bool Eval(string v, string r, bool cs) => v.StartsWith(r, cs ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase); }
    public class FilterStringEndsWith : FilterStringRuleEvaluator { internal override bool Eval(string v, string r, bool cs) => v.EndsWith(r, cs ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase); }

    public static class ParameterFilterRuleFactory
    {
        const double Eps = 1e-6;
        public static FilterRule CreateEqualsRule(ElementId parameter, string value, bool caseSensitive) => new FilterStringRule(parameter, v => string.Equals(v, value, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase));
        public static FilterRule CreateEqualsRule(ElementId parameter, string value) => CreateEqualsRule(parameter, value, true);
        public static FilterRule CreateNotEqualsRule(ElementId parameter, string value, bool caseSensitive) => new FilterStringRule(parameter, v => !string.Equals(v, value, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase));
        public static FilterRule CreateContainsRule(ElementId parameter, string value, bool caseSensitive) => new FilterStringRule(parameter, v => new FilterStringContains().Eval(v, value, caseSensitive));
        public static FilterRule CreateContainsRule(ElementId parameter, string value) => CreateContainsRule(parameter, value, true);
        public static FilterRule CreateNotContainsRule(ElementId parameter, string value, bool caseSensitive) => new FilterStringRule(parameter, v => !new FilterStringContains().Eval(v, value, caseSensitive));
        public static FilterRule CreateBeginsWithRule(ElementId parameter, string value, bool caseSensitive) => new FilterStringRule(parameter, v => new FilterStringBeginsWith().Eval(v, value, caseSensitive));
        public static FilterRule CreateEqualsRule(ElementId parameter, double value, double epsilon) => new FilterDoubleRule(parameter, v => Math.Abs(v - value) <= epsilon);
        public static FilterRule CreateGreaterRule(ElementId parameter, double value, double epsilon) => new FilterDoubleRule(parameter, v => v > value + epsilon);
        public static FilterRule CreateGreaterOrEqualRule(ElementId parameter, double value, double epsilon) => new FilterDoubleRule(parameter, v => v >= value - epsilon);
        public static FilterRule CreateLessRule(ElementId parameter, double value, double epsilon) => new FilterDoubleRule(parameter, v => v < value - epsilon);
        public static FilterRule CreateLessOrEqualRule(ElementId parameter, double value, double epsilon) => new FilterDoubleRule(parameter, v => v <= value + epsilon);
        public static FilterRule CreateEqualsRule(ElementId parameter, int value) => new FilterIntegerRule(parameter, v => v == value);
        public static FilterRule CreateNotEqualsRule(ElementId parameter, int value) => new FilterIntegerRule(parameter, v => v != value);
        public static FilterRule CreateGreaterRule(ElementId parameter, int value) => new FilterIntegerRule(parameter, v => v > value);
        public static FilterRule CreateLessRule(ElementId parameter, int value) => new FilterIntegerRule(parameter, v => v < value);
        public static FilterRule CreateEqualsRule(ElementId parameter, ElementId value) => new FilterElementIdRule(parameter, v => v == value);
        public static FilterRule CreateNotEqualsRule(ElementId parameter, ElementId value) => new FilterElementIdRule(parameter, v => v != value);
    }
}
