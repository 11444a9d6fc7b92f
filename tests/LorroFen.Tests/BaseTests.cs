using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Xunit;

public class BaseTests
{
    [Fact]
    public void SelectionFiltersPassOnlyTheirElements()
    {
        var m = new TestModel(TestModel.ExampleModel);
        var level = (Level)m.Doc.GetElement(new ElementId(1));
        var structural = m.Make(d => VerTools.CreateWall(d, Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), (WallType)d.GetElement(new ElementId(5)), level, 10, 0, false, true));
        var room = m.Make(d => d.Create.NewRoom(level, new UV(3, 3)));
        var all = new FilteredElementCollector(m.Doc).WhereElementIsNotElementType().ToElementIds().ToList();
        Func<ISelectionFilter, long[]> pick = filter =>
        {
            HostPicks.Elements.Enqueue(all);
            return m.UIApp.ActiveUIDocument.Selection.PickObjects(ObjectType.Element, filter).Select(r => r.ElementId.Value).ToArray();
        };

        Assert.Equal(new long[] { 6, 7, 8 }, pick(new GridFilter()));
        Assert.Equal(new[] { room.Id.Value }, pick(new RoomFilter()));
        Assert.Equal(new long[] { 12 }, pick(new ColumnFilter()));
        Assert.Equal(new[] { 9, structural.Id.Value }, pick(new ColumnGrid.WallFilter()));
        Assert.Equal(new[] { structural.Id.Value }, pick(new ColumnGrid.StructWallFilter()));
        CategoryFilter.currentCat = null;
        Assert.Empty(pick(new CategoryFilter()));
        CategoryFilter.currentCat = Category.GetCategory(m.Doc, BuiltInCategory.OST_Levels);
        Assert.Equal(new long[] { 1, 2 }, pick(new CategoryFilter()));
        Assert.Throws<Autodesk.Revit.Exceptions.OperationCanceledException>(() => m.UIApp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, new GridFilter()));
    }

    [Fact]
    public void BaseCurveFilterTellsLineKindsAndLayersApart()
    {
        var m = TestModel.Of("1\tGraphicsStyle\tName=基线\n2\tModelLine\tCurve=L(0,0,0;3000,0,0)\tStyle=1\n3\tModelLine\tCurve=L(0,0,0;3000,0,0)\n");
        var model = m.Doc.GetElement(new ElementId(2));
        var otherLayer = m.Doc.GetElement(new ElementId(3));
        var separator = m.Make(d => d.Create.NewRoomBoundaryLines(null, new CurveArray { Line.CreateBound(XYZ.Zero, XYZ.BasisX) }, null).get_Item(0));
        var filter = new BaseCurveFilter();

        BaseCurveFilter.lineType = BaseLineType.Model;
        BaseCurveFilter.layerName = "基线";
        Assert.True(filter.AllowElement(model));
        Assert.False(filter.AllowElement(otherLayer));
        BaseCurveFilter.lineType = BaseLineType.RoomSeparator;
        Assert.True(filter.AllowElement(separator));
        Assert.False(filter.AllowElement(model));
        BaseCurveFilter.lineType = BaseLineType.AreaBoundary;
        Assert.False(filter.AllowElement(separator));
    }

    [Fact]
    public void VerToolsMakeNamedViewsAndDeleteWithDependents()
    {
        var m = new TestModel(TestModel.ExampleModel);
        var level2 = (Level)m.Doc.GetElement(new ElementId(2));
        var plan = m.Make(d => VerTools.CreateViewPlan(d, "二层平面", level2, ViewPlanType.FloorPlan));
        Assert.Equal("二层平面", plan.Name);
        Assert.Same(level2, VerTools.GetLevel(plan));
        Assert.Throws<InvalidOperationException>(() => m.Make(d => VerTools.CreateViewPlan(d, "天花", level2, ViewPlanType.CeilingPlan)));

        var set = new ElementSet();
        set.Insert(m.Doc.GetElement(new ElementId(1)));
        m.Make(d => { VerTools.DeleteElements(d, set); return 0; });
        Assert.Null(m.Doc.GetElement(new ElementId(9)));   // the wall on the deleted level goes too
        Assert.Null(m.Doc.GetElement(new ElementId(12)));
        Assert.NotNull(m.Doc.GetElement(new ElementId(6)));
    }

    [Fact]
    public void ArcDistanceIsMeasuredFromTheStartAroundTheLongWay()
    {
        var arc = Arc.Create(XYZ.Zero, 2, 0, Math.PI / 2, XYZ.BasisX, XYZ.BasisY);
        Assert.Equal(2 * Math.PI / 6, GeoTools.GetDistanceToMoreThanHalfArcStart(arc, new XYZ(Math.Cos(Math.PI / 6), Math.Sin(Math.PI / 6), 0) * 2), 6);
        var beyondEnd = new XYZ(Math.Cos(2 * Math.PI / 3), Math.Sin(2 * Math.PI / 3), 0) * 2;
        Assert.Equal((2 * Math.PI - Math.PI / 2 - Math.PI / 6) * 2, GeoTools.GetDistanceToMoreThanHalfArcStart(arc, beyondEnd), 6);
    }
}
