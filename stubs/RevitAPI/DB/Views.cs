// Stand-in for Revit's API (not Revit): views, levels and grids.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ViewType
    {
        Undefined, FloorPlan, EngineeringPlan, AreaPlan, CeilingPlan, Elevation, Section, Detail, ThreeD, Schedule, DraftingView,
        DrawingSheet, Legend, Report, ProjectBrowser, SystemBrowser, CostReport, LoadsReport, PresureLossReport, PanelSchedule,
        ColumnSchedule, Walkthrough, Rendering, Internal,
    }

    public enum ViewFamily { Invalid, FloorPlan, CeilingPlan, Elevation, Section, Detail, ThreeDimensional, Schedule, Drafting, Sheet, Legend, StructuralPlan, AreaPlan, Walkthrough }

    public enum DisplayStyle { Wireframe, HLR }

    public class View : Element
    {
        internal ViewType viewType;
        internal readonly Dictionary<ElementId, OverrideGraphicSettings> filterOverrides = new Dictionary<ElementId, OverrideGraphicSettings>();
        /// <summary>Adds the filter to the view, with these overrides.</summary>
        public void SetFilterOverrides(ElementId filterElementId, OverrideGraphicSettings settings) { filterOverrides[filterElementId] = settings; }
        int scale = 100;

        internal View()
        {
            Category = Category.Of(BuiltInCategory.OST_Views);
            AddParameter(BuiltInParameter.VIEW_NAME, () => Name, v => Name = (string)v);
            AddParameter(BuiltInParameter.VIEW_SCALE, () => Scale, v => Scale = (int)v);
            AddParameter(BuiltInParameter.VIEW_PHASE, () => ElementId.InvalidElementId, null);   // the stand-in keeps no phases
        }

        public ViewType ViewType => viewType;
        public string ViewName => Name;
        public virtual bool CanBePrinted => !IsTemplate && viewType != ViewType.Internal && viewType != ViewType.ProjectBrowser && viewType != ViewType.SystemBrowser;
        public bool IsTemplate { get; internal set; }
        public Level GenLevel => doc?.GetElement(LevelId) as Level;
        public int Scale { get { return scale; } set { var old = scale; Changed(() => scale = old); scale = value; } }
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;
        public DisplayStyle DisplayStyle { get; set; } = DisplayStyle.HLR;
        public void SetCategoryHidden(ElementId categoryId, bool hide) => Category.GetCategory(Document, categoryId).set_Visible(this, !hide);
        public XYZ ViewDirection => viewType == ViewType.ThreeD ? new XYZ(-1, 1, -1).Normalize() : XYZ.BasisZ;
        public XYZ UpDirection => XYZ.BasisY;
        public XYZ RightDirection => XYZ.BasisX;
        public XYZ Origin => XYZ.Zero;
        public BoundingBoxXYZ CropBox { get; set; } = new BoundingBoxXYZ { Min = new XYZ(-1000, -1000, -1000), Max = new XYZ(1000, 1000, 1000) };
        public bool CropBoxActive { get; set; }
        public bool CropBoxVisible { get; set; }
        public SketchPlane SketchPlane { get; set; }
        public ElementId ViewTemplateId { get; set; } = ElementId.InvalidElementId;
        public BoundingBoxUV Outline => new BoundingBoxUV(0, 0, 1, 1);
        public override string ToString() => Name;

        internal readonly HashSet<ElementId> hidden = new HashSet<ElementId>();
        internal readonly HashSet<ElementId> hiddenCategories = new HashSet<ElementId>();
        public void HideElements(ICollection<ElementId> ids) { var add = ids.Where(i => !hidden.Contains(i)).ToList(); Changed(() => hidden.ExceptWith(add)); hidden.UnionWith(add); }
        public void UnhideElements(ICollection<ElementId> ids) { var gone = ids.Where(hidden.Contains).ToList(); Changed(() => hidden.UnionWith(gone)); hidden.ExceptWith(gone); }
        internal bool Hides(ElementId id) => hidden.Contains(id);
        readonly Dictionary<ElementId, OverrideGraphicSettings> overrides = new Dictionary<ElementId, OverrideGraphicSettings>();
        public void SetElementOverrides(ElementId id, OverrideGraphicSettings settings)
        {
            OverrideGraphicSettings old;
            bool had = overrides.TryGetValue(id, out old);
            Changed(() => { if (had) overrides[id] = old; else overrides.Remove(id); });
            overrides[id] = settings;
        }
        public OverrideGraphicSettings GetElementOverrides(ElementId id) { OverrideGraphicSettings s; return overrides.TryGetValue(id, out s) ? s : new OverrideGraphicSettings(); }
        public bool GetVisibility(Category category) => true;
        public bool IsElementVisibleInTemporaryViewMode(TemporaryViewMode mode, ElementId id) => !hidden.Contains(id);
    }

    public class OverrideGraphicSettings
    {
        public Color ProjectionFillColor { get; private set; }
        public OverrideGraphicSettings SetProjectionFillColor(Color color) { ProjectionFillColor = color; return this; }
        internal Color projectionLineColor, surfaceForegroundPatternColor, surfaceBackgroundPatternColor;
        public OverrideGraphicSettings SetProjectionLineColor(Color color) { projectionLineColor = color; return this; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternColor(Color color) { surfaceForegroundPatternColor = color; return this; }
        public OverrideGraphicSettings SetSurfaceBackgroundPatternColor(Color color) { surfaceBackgroundPatternColor = color; return this; }
    }

    public enum TemporaryViewMode { TemporaryHideIsolate, RevealHiddenElements, WorksharingDisplay }

    public class ViewSection : View { }

    public class ViewPlan : View
    {
        ViewPlan() { AddParameter(BuiltInParameter.VIEW_UNDERLAY_BOTTOM_ID); }

        public static ViewPlan Create(Document document, ElementId viewFamilyTypeId, ElementId levelId)
        {
            var level = document.GetElement(levelId) as Level ?? throw new Autodesk.Revit.Exceptions.ArgumentException("levelId is not a level.");
            var v = document.AddElement(new ViewPlan { viewType = ViewType.FloorPlan });
            v.LevelId = levelId;
            v.ChangeTypeId(viewFamilyTypeId);
            v.Name = level.Name;
            return v;
        }
    }

    public class View3D : View
    {
        View3D() { AddParameter(BuiltInParameter.VIEWER_CROP_REGION_VISIBLE, () => CropBoxVisible ? 1 : 0, v => CropBoxVisible = (int)v != 0); }
        public bool IsPerspective => false;
        public bool IsSectionBoxActive => sectionBox != null;
        BoundingBoxXYZ sectionBox;
        public BoundingBoxXYZ GetSectionBox() => sectionBox ?? new BoundingBoxXYZ();
        public void SetSectionBox(BoundingBoxXYZ box) { var old = sectionBox; Changed(() => sectionBox = old); sectionBox = box; }

        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            var v = document.AddElement(new View3D { viewType = ViewType.ThreeD });
            v.ChangeTypeId(viewFamilyTypeId);
            v.Name = "三维视图 " + v.Id.IntegerValue;
            return v;
        }
    }

    public class ViewSheet : View
    {
        public string SheetNumber { get; set; } = "";
        public static ViewSheet Create(Document document, ElementId titleBlockTypeId)
        {
            var v = document.AddElement(new ViewSheet { viewType = ViewType.DrawingSheet });
            v.Name = "未命名";
            return v;
        }
    }

    public class ViewDrafting : View { }

    public class ViewFamilyType : ElementType
    {
        public ViewFamily ViewFamily { get; internal set; }
    }

    public class SketchPlane : Element
    {
        public Plane GetPlane() => plane;
        internal Plane plane;
        public static SketchPlane Create(Document document, Plane plane) { var s = document.AddElement(new SketchPlane()); s.plane = plane; return s; }
        public static SketchPlane Create(Document document, ElementId levelId)
        {
            var level = (Level)document.GetElement(levelId);
            return Create(document, new Plane(XYZ.BasisZ, new XYZ(0, 0, level.Elevation)));
        }
    }

    public class DatumPlane : Element
    {
        public bool IsBubbleVisibleInView(DatumEnds end, View view) => true;
        public void ShowBubbleInView(DatumEnds end, View view) { }
        public void HideBubbleInView(DatumEnds end, View view) { }
        public bool CanBeVisibleInView(View view) => true;
    }

    public enum DatumEnds { End0, End1 }

    public class Level : DatumPlane
    {
        double elevation;

        Level()
        {
            Category = Category.Of(BuiltInCategory.OST_Levels);
            AddParameter(BuiltInParameter.LEVEL_ELEV, () => Elevation, v => Elevation = (double)v);
            AddParameter(BuiltInParameter.DATUM_TEXT, () => Name, v => Name = (string)v);
            AddParameter(BuiltInParameter.EXTENTS_BUILDING_HEIGHT, () => Elevation, null);
        }

        public double Elevation { get { return elevation; } set { var old = elevation; Changed(() => elevation = old); elevation = value; } }
        public double ProjectElevation => elevation;
        public Reference PlaneReference => new Reference(this);

        public static Level Create(Document document, double elevation)
        {
            var l = document.AddElement(new Level());
            l.elevation = elevation;
            l.Name = "标高 " + (document.All.OfType<Level>().Count());
            return l;
        }

        internal override bool Extent(out XYZ min, out XYZ max) { min = new XYZ(-1e4, -1e4, elevation); max = new XYZ(1e4, 1e4, elevation); return true; }
        internal override bool DependsOn(ElementId id) => false;
    }

    public class Grid : DatumPlane
    {
        Grid()
        {
            Category = Category.Of(BuiltInCategory.OST_Grids);
            AddParameter(BuiltInParameter.DATUM_TEXT, () => Name, v => Name = (string)v);
        }

        public Curve Curve => ((LocationCurve)Location).Curve;
        public GridType GridType { get { return doc.GetElement(GetTypeId()) as GridType; } set { ChangeTypeId(value.Id); } }
        public bool IsCurved => Curve is Arc;

        public static Grid Create(Document document, Line line) => Make(document, line);
        public static Grid Create(Document document, Arc arc) => Make(document, arc);

        static Grid Make(Document document, Curve curve)
        {
            var g = document.AddElement(new Grid());
            g.Location = new LocationCurve(curve);
            if (!document.loading) g.GridType = GridType.Default(document);
            int n = document.All.OfType<Grid>().Count();
            string name = n.ToString();
            while (document.All.OfType<Grid>().Any(x => x != g && x.Name == name)) name = (++n).ToString();
            g.Name = name;
            return g;
        }

        public override string Name
        {
            get { return base.Name; }
            set
            {
                if (doc != null && doc.All.OfType<Grid>().Any(x => x != this && x.Name == value))
                    throw new Autodesk.Revit.Exceptions.ArgumentException("The name is already in use by another grid.");
                base.Name = value;
            }
        }

        public IList<Curve> GetCurvesInView(DatumExtentType extentType, View view) => new List<Curve> { Curve };
        public void SetCurveInView(DatumExtentType extentType, View view, Curve curve) { ((LocationCurve)Location).Curve = curve; }
        public void SetVerticalExtents(double bottom, double top) { }
        public Outline GetExtents() { XYZ a, b; Extent(out a, out b); return new Outline(a, b); }
        public ElementId ExtendToAllLevels() => Id;
    }

    /// <summary>A grid type: which ends show their bubble (1 shown, 0 hidden) and the line weight.</summary>
    public class GridType : ElementType
    {
        GridType()
        {
            Category = Category.Of(BuiltInCategory.OST_Grids);
            foreach (var p in new[] { BuiltInParameter.GRID_BUBBLE_START, BuiltInParameter.GRID_BUBBLE_END, BuiltInParameter.GRID_TOP_BUBBLE_VISIBLE, BuiltInParameter.GRID_BOTTOM_BUBBLE_VISIBLE })
                AddParameter(p, 1);
            AddParameter(BuiltInParameter.INSTANCE_GRID_LWEIGHT_PARAM, 1);
        }

        internal static GridType Make(Document doc, string name) { var t = doc.AddElement(new GridType()); t.Name = name; return t; }
        internal static GridType Default(Document doc) => doc.All.OfType<GridType>().FirstOrDefault() ?? Make(doc, "轴网");
    }

    public enum DatumExtentType { Model, ViewSpecific }
}

namespace Autodesk.Revit.DB.Analysis
{
    /// <summary>Keeps the namespace that the add-in's using lines name; nothing in it is called.</summary>
    static class NamespaceHolder { }
}
