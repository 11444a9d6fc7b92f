using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Xunit;
using View = Autodesk.Revit.DB.View;

public class DimsTests
{
    /// <summary>Grids 1-3 (3, 4, 5) dimensioned by 8 (three references) and A-B (14, 15) by 16; walls 11-12 and a wall schedule 13; a plumbing fixture 19.</summary>
    static TestModel Model() => TestModel.Of("1\tLevel\tName=标高 1\tElevation=0\n2\tViewPlan\tName=标高 1\tLevel=1\n3\tGrid\tName=1\tCurve=L(0,0,0;0,10000,0)\n"
        + "4\tGrid\tName=2\tCurve=L(3000,0,0;3000,10000,0)\n5\tGrid\tName=3\tCurve=L(7500,0,0;7500,10000,0)\n6\tTextNoteType\tName=仿宋\t@TEXT_FONT:S=仿宋\n"
        + "7\tDimensionType\tName=线性尺寸\t@TEXT_SIZE:D=3.5\n8\tDimension\tView=2\tType=7\tCurve=L(0,-1000,0;7500,-1000,0)\tRefs=3,4,5\n10\tWallType\tName=常规 - 200mm\n"
        + "11\tWall\tType=10\tLevel=1\tCurve=L(0,0,0;7500,0,0)\t@WALL_USER_HEIGHT_PARAM:D=3000\t@件数:I=0\n12\tWall\tType=10\tLevel=1\tCurve=L(0,10000,0;7500,10000,0)\t@WALL_USER_HEIGHT_PARAM:D=4500\t@件数:I=0\n"
        + "13\tViewSchedule\tName=墙明细表\tCategory=OST_Walls\tFields=无连接高度,注释,件数\n14\tGrid\tName=A\tCurve=L(0,0,0;7500,0,0)\n15\tGrid\tName=B\tCurve=L(0,6000,0;7500,6000,0)\n"
        + "16\tDimension\tView=2\tType=7\tCurve=L(-1000,0,0;-1000,6000,0)\tRefs=14,15\n"
        + "17\tFamily\tName=洗脸盆\tCategory=OST_PlumbingFixtures\n18\tFamilySymbol\tName=洗脸盆\tFamily=17\n19\tFamilyInstance\tSymbol=18\tLevel=1\tPoint=1000,1000,0\n");

    static Dimension Dim(TestModel m, long id) => (Dimension)m.Doc.GetElement(new ElementId(id));

    [Fact]
    public void SelectedDimensionsGetTheirTextAboveAndSuffix()
    {
        var m = Model();
        m.UIApp.ActiveUIDocument.Selection.SetElementIds(new[] { new ElementId(16) });
        Assert.Equal(Result.Succeeded, m.Run(new RevitXZ.Cmds.cmdChangeDimensionText()));
        Assert.Equal("<>qqqqqq>>", Dim(m, 16).Above);
        Assert.Equal("<>qqqqqq>>", Dim(m, 16).Suffix);
        Assert.Equal("", Dim(m, 8).Above);
    }

    [Fact]
    public void EverySegmentOfThePickedDimensionGetsTheNewText()
    {
        var m = Model();
        HostPicks.Elements.Enqueue(new[] { new ElementId(8) });
        using (new Dialogs(f => { TestModel.Controls<TextBox>(f).Single().Text = "A-1"; TestModel.Press(f, "确认"); }))
            Assert.Equal(Result.Succeeded, m.Run(new ModifyAllDimText.CommandModifyAllDimText()));
        Assert.Equal(new[] { "3000", "4500" }, Dim(m, 8).Segments.Cast<DimensionSegment>().Select(s => s.ValueString));
        Assert.Equal(new[] { "A-1", "A-1" }, Dim(m, 8).Segments.Cast<DimensionSegment>().Select(s => s.ValueOverride));
    }

    [Fact]
    public void ASingleSegmentDimensionGetsTheNewText()
    {
        var m = Model();
        HostPicks.Elements.Enqueue(new[] { new ElementId(16) });
        int listed = 0;
        using (new Dialogs(f => { listed = TestModel.Controls<ComboBox>(f).Single().Items.Count; TestModel.Controls<TextBox>(f).Single().Text = "A-1"; TestModel.Press(f, "确认"); }))
            Assert.Equal(Result.Succeeded, m.Run(new ModifyAllDimText.CommandModifyAllDimText()));
        Assert.Equal(1, listed);   // its own value
        Assert.Equal("A-1", Dim(m, 16).ValueOverride);
    }

    [Fact]
    public void FixedDimensionBecomesAGroupOfTextAndLines()
    {
        var m = Model();
        HostPicks.Elements.Enqueue(new[] { new ElementId(16) });
        Assert.Equal(Result.Succeeded, m.Run(new FixedDimension.FixedDimensionCmd()));
        var note = new FilteredElementCollector(m.Doc).OfClass(typeof(TextNote)).Cast<TextNote>().Single();
        Assert.Equal("6000", note.Text);
        Assert.Equal(System.Math.PI / 2, ((LocationPoint)note.Location).Rotation, 6);   // a vertical dimension's text stands up
        Assert.StartsWith("VG cymevia_dim fixed 文字大小", m.Doc.GetElement(note.GetTypeId()).Name);
        var group = new FilteredElementCollector(m.Doc).OfClass(typeof(Group)).Cast<Group>().Single();
        Assert.Equal(4, group.GetMemberIds().Count);   // three lines and the text
    }

    [Fact]
    public void ScheduleFormulaFillsTheResultFieldAndIsKeptOnTheSchedule()
    {
        var m = Model();
        Assert.Equal(Result.Cancelled, m.Run(new FormulaScheduleCommand()));   // a plan is active
        m.UIApp.ActiveUIDocument.ActiveView = (View)m.Doc.GetElement(new ElementId(13));
        using (new Dialogs(f =>
        {
            TestModel.Controls<TextBox>(f).Single().Text = "[无连接高度]/1000";
            TestModel.Controls<ComboBox>(f).Single().SelectedItem = "注释";
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, m.Run(new FormulaScheduleCommand()));
        Assert.Equal(new[] { "3", "4.5" }, new[] { 11L, 12L }.Select(id => m.Doc.GetElement(new ElementId(id)).LookupParameter("注释").AsString()));

        string formula = null;
        using (new Dialogs(f => { formula = TestModel.Controls<TextBox>(f).Single().Text; f.Close(); }))
            Assert.Equal(Result.Cancelled, m.Run(new FormulaScheduleCommand()));
        Assert.Equal("[无连接高度]/1000", formula);
    }

    [Fact]
    public void ScheduleFormulaWritesALengthInTheDisplayedUnitAndAnIntegerRounded()
    {
        var m = Model();
        m.UIApp.ActiveUIDocument.ActiveView = (View)m.Doc.GetElement(new ElementId(13));
        using (new Dialogs(f =>
        {
            TestModel.Controls<TextBox>(f).Single().Text = "[无连接高度]/2";
            TestModel.Controls<ComboBox>(f).Single().SelectedItem = "无连接高度";
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, m.Run(new FormulaScheduleCommand()));
        Assert.Equal(new[] { "1500", "2250" }, new[] { 11L, 12L }.Select(id => m.Doc.GetElement(new ElementId(id)).LookupParameter("无连接高度").AsValueString()));
        using (new Dialogs(f =>
        {
            TestModel.Controls<TextBox>(f).Single().Text = "[无连接高度]/700";
            TestModel.Controls<ComboBox>(f).Single().SelectedItem = "件数";
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, m.Run(new FormulaScheduleCommand()));
        Assert.Equal(new[] { 2, 3 }, new[] { 11L, 12L }.Select(id => m.Doc.GetElement(new ElementId(id)).LookupParameter("件数").AsInteger()));   // an integer takes the result rounded
    }

    [Fact]
    public void ScheduleIsMadeForCircuits()
    {
        var m = Model();
        Assert.Equal(Result.Succeeded, m.Run(new NorviRen.Cmds.cmd622()));   // the fixture 19 has no 敞口标高
        Assert.Single(new FilteredElementCollector(m.Doc).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>(), v => v.Definition.CategoryId == new ElementId(BuiltInCategory.OST_ElectricalCircuit));
    }

    [Fact]
    public void TextStylesGoThroughTheirFileOntoATextType()
    {
        var m = Model();
        string file = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".ini");
        TextStyleTool.WriteTextStyle(new System.Collections.Generic.List<TextStyle> { new TextStyle { name = "说明", fontName = "仿宋", height = 3.5, tagHeight = 12.7, bold = 1, whFactor = 0.7 } }, file);
        var style = TextStyleTool.ReadTextStyles(file).Single();
        Assert.Equal("仿宋", style.fontName);
        Assert.Equal(3.5, style.height);
        var type = (TextElementType)m.Doc.GetElement(new ElementId(6));
        Assert.True(m.Make(d => TextStyleTool.AssignToTextElement(style, type)));
        Assert.Equal(3.5, type.get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble() * 304.8, 6);
        Assert.Equal(1, type.get_Parameter(BuiltInParameter.TEXT_STYLE_BOLD).AsInteger());
        Assert.False(TextStyleTool.AssignToTextElement(style, null));
        File.Delete(file);
    }
}
