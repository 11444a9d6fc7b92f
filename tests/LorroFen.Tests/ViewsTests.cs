using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using View = Autodesk.Revit.DB.View;
using Xunit;

public class ViewsTests
{
    /// <summary>Three levels with their plans, a wall on each of the lower two, a column on each level (the top one commented "北").</summary>
    static TestModel ThreeLevels(string more = "")
    {
        return TestModel.Of("1\tLevel\tName=标高 1\tElevation=0\n2\tLevel\tName=标高 2\tElevation=3600\n3\tLevel\tName=标高 3\tElevation=7200\n"
            + "4\tViewPlan\tName=标高 1\tLevel=1\n5\tViewPlan\tName=标高 2\tLevel=2\n6\tViewPlan\tName=标高 3\tLevel=3\n7\tWallType\tName=常规 - 200mm\n"
            + "8\tWall\tType=7\tLevel=1\tCurve=L(0,0,0;6000,0,0)\n9\tWall\tType=7\tLevel=2\tCurve=L(0,0,3600;6000,0,3600)\n"
            + "10\tFamily\tName=矩形柱\tCategory=OST_StructuralColumns\n11\tFamilySymbol\tName=500 x 500mm\tFamily=10\n"
            + "12\tFamilyInstance\tSymbol=11\tLevel=1\tPoint=6000,3000,0\n13\tFamilyInstance\tSymbol=11\tLevel=2\tPoint=6000,3000,3600\n"
            + "14\tFamilyInstance\tSymbol=11\tLevel=3\tPoint=6000,3000,7200\t@ALL_MODEL_INSTANCE_COMMENTS:S=北\n" + more);
    }

    static long[] Selected(TestModel m) => m.UIApp.ActiveUIDocument.Selection.GetElementIds().Select(id => id.Value).OrderBy(v => v).ToArray();

    [Fact]
    public void PreviousViewBringsBackTheViewThatWasLeft()
    {
        OTSetting.mConfigFilePath = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".ini");
        var m = ThreeLevels();
        m.UIApp.ActiveUIDocument.ActiveView = m.Doc.GetElement(new ElementId(4)) as View;
        m.Run(new SwitchViewCommand());
        Assert.Equal(4, m.Doc.ActiveView.Id.Value);   // nothing kept yet
        m.UIApp.ActiveUIDocument.ActiveView = m.Doc.GetElement(new ElementId(6)) as View;
        m.Run(new SwitchViewCommand());
        Assert.Equal(4, m.Doc.ActiveView.Id.Value);
        File.Delete(OTSetting.mConfigFilePath);
    }

    [Fact]
    public void FineFilterSelectsTheCheckedTypesOnTheCheckedLevelsThatMeetTheParameter()
    {
        var m = ThreeLevels();
        using (new Dialogs(f =>
        {
            TestModel.Controls<TreeView>(f).Single().Nodes.Cast<TreeNode>().Single(n => n.Text == "结构柱").Nodes[0].Checked = true;
            foreach (var level in TestModel.Controls<CheckBox>(f).Where(c => c.Text == "标高 2" || c.Text == "标高 3")) level.Checked = true;
            TestModel.Press(f, "显示所选类型的公共参数");
            TestModel.Controls<RadioButton>(f).Single(r => r.Text == "注释").Checked = true;
            TestModel.Controls<CheckBox>(f).Single(c => c.Text == "按参数值过滤").Checked = true;
            TestModel.Controls<TextBox>(f).Single().Text = "北";
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, m.Run(new FineFiltering.ElementFilterCommand()));
        Assert.Equal(new long[] { 14 }, Selected(m));
    }

    [Fact]
    public void ParameterConditionsCompareLengthsInMillimetres()
    {
        var m = ThreeLevels();
        var wall = m.Doc.GetElement(new ElementId(8));
        m.Make(d => wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).Set(TestModel.Mm(3000)));
        string height = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).Definition.Name;
        Assert.True(FineFiltering.ToolClass.meetParamValue(wall, height, "3000", "等于"));
        Assert.True(FineFiltering.ToolClass.meetParamValue(wall, height, "2999", "大于"));
        Assert.False(FineFiltering.ToolClass.meetParamValue(wall, height, "3000", "大于"));
        Assert.False(FineFiltering.ToolClass.meetParamValue(wall, height, "三千", "等于"));   // not a number
        var column = m.Doc.GetElement(new ElementId(14));
        Assert.True(FineFiltering.ToolClass.meetParamValue(column, "注释", "北", "包含"));
        Assert.False(FineFiltering.ToolClass.meetParamValue(m.Doc.GetElement(new ElementId(13)), "注释", "", "等于"));   // empty never matches
    }

    [Fact]
    public void MultilevelSelectionSelectsWhatItsSolidMeetsOnTheTickedLevels()
    {
        var m = ThreeLevels();
        HostPicks.Elements.Enqueue(new[] { new ElementId(8) });
        using (new Dialogs(f => { TestModel.Press(f, "全部选择"); TestModel.Press(f, "确认"); }))
            Assert.Equal(Result.Succeeded, m.Run(new MultilevelSelection.CommandMultilevelSel()));
        Assert.Equal(new long[] { 8, 9 }, Selected(m));
        HostPicks.Elements.Enqueue(new[] { new ElementId(8) });
        using (new Dialogs(f => { TestModel.Controls<CheckedListBox>(f).Single().SetItemChecked(1, true); TestModel.Press(f, "确认"); }))
            Assert.Equal(Result.Succeeded, m.Run(new MultilevelSelection.CommandMultilevelSel()));
        Assert.Equal(new long[] { 9 }, Selected(m));   // the wall stacked on the ticked 标高 2
    }

    [Fact]
    public void MultilevelSelectionOfAFloorOrAColumnFindsWhatIsStackedOverIt()
    {
        var m = ThreeLevels("15\tFloorType\tName=楼板\n16\tFloor\tType=15\tLevel=1\tProfile=L(0,0,0;6000,0,0)|L(6000,0,0;6000,4000,0)|L(6000,4000,0;0,4000,0)|L(0,4000,0;0,0,0)\n"
            + "17\tFloor\tType=15\tLevel=3\tProfile=L(0,0,7200;6000,0,7200)|L(6000,0,7200;6000,4000,7200)|L(6000,4000,7200;0,4000,7200)|L(0,4000,7200;0,0,7200)\n");
        HostPicks.Elements.Enqueue(new[] { new ElementId(16) });
        using (new Dialogs(f => { TestModel.Press(f, "全部选择"); TestModel.Press(f, "确认"); }))
            Assert.Equal(Result.Succeeded, m.Run(new MultilevelSelection.CommandMultilevelSel()));
        Assert.Equal(new long[] { 16, 17 }, Selected(m));
        HostPicks.Elements.Enqueue(new[] { new ElementId(12) });
        using (new Dialogs(f => { TestModel.Press(f, "全部选择"); TestModel.Press(f, "确认"); }))
            Assert.Equal(Result.Succeeded, m.Run(new MultilevelSelection.CommandMultilevelSel()));
        Assert.Equal(new long[] { 12, 13, 14 }, Selected(m));   // a column: its point gives a line long enough
    }

    [Fact]
    public void BackgroundIsBlackOnlyForTheBuildingNamedNews()
    {
        var m = ThreeLevels();
        m.Make(d => d.ProjectInformation.BuildingName = "NEWS");
        Assert.Equal(Result.Succeeded, m.Run(new QuickSWitchBackGround()));
        Assert.Equal(0, m.App.BackgroundColor.Red);
        m.Make(d => d.ProjectInformation.BuildingName = "");
        Assert.Equal(Result.Succeeded, m.Run(new QuickSWitchBackGround()));
        Assert.Equal(255, m.App.BackgroundColor.Red);
    }

    [Fact]
    public void ViewSynchronisationTilesAndClosesTheTickedViews()
    {
        var m = ThreeLevels();
        var uiDoc = m.UIApp.ActiveUIDocument;
        uiDoc.ActiveView = (View)m.Doc.GetElement(new ElementId(5));
        uiDoc.ActiveView = (View)m.Doc.GetElement(new ElementId(6));
        Assert.Equal(Result.Succeeded, m.Run(new ViewSynOpen.CommandViewSynOpen()));
        var form = ViewSynOpen.ExecuteStatus.closeForm;
        Assert.True(form.Visible);
        var list = TestModel.Controls<CheckedListBox>(form).Single();
        Assert.Equal(new[] { "标高 1", "标高 2", "标高 3" }, list.Items.Cast<object>().Select(i => i.ToString()));
        list.SetItemChecked(0, true);
        list.SetItemChecked(1, true);

        TestModel.Press(form, "平铺视图");
        var fitted = ViewSynOpen.ExecuteStatus.uiviewDic.Single(kv => kv.Key.ViewId.Value == 4).Value;
        Assert.Equal(TestModel.Mm(6100), fitted[1].X, 6);   // the walls end there, half their width beyond their axis
        TestModel.Press(form, "同步开关");   // an unsaved model: the ticked views close
        Assert.Equal(new long[] { 6 }, uiDoc.GetOpenUIViews().Select(v => v.ViewId.Value));
        TestModel.Press(form, "关闭");
        Assert.False(ViewSynOpen.ExecuteStatus.flag);
    }

    [Fact]
    public void ViewSynchronisationOfASavedModelTurnsTheActiveViewOffAndOnAgain()
    {
        var m = ThreeLevels();
        string file = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".rvt");
        m.Doc.SaveAs(file, new SaveAsOptions());
        ViewSynOpen.ExecuteStatus.uiviewDic = null;   // the views another test left tracked
        m.UIApp.ActiveUIDocument.ActiveView = (View)m.Doc.GetElement(new ElementId(4));
        Assert.Equal(Result.Succeeded, m.Run(new ViewSynOpen.CommandViewSynOpen()));
        var form = ViewSynOpen.ExecuteStatus.closeForm;
        TestModel.Press(form, "同步开关");   // a saved model: the active view is let go
        Assert.DoesNotContain(ViewSynOpen.ExecuteStatus.uiviewDic.Keys, v => v.ViewId.Value == 4);
        TestModel.Press(form, "同步开关");   // and taken up again
        Assert.Contains(ViewSynOpen.ExecuteStatus.uiviewDic.Keys, v => v.ViewId.Value == 4);
        TestModel.Press(form, "关闭");
        ViewSynOpen.ExecuteStatus.uiviewDic = null;
        File.Delete(file);
    }

    [Fact]
    public void PartialViewIsA3DViewBoxedOverThePickedAreaAndTheChosenLevels()
    {
        var m = ThreeLevels("15\tViewFamilyType\tName=三维视图\tFamily=ThreeDimensional\n");
        m.Make(d => { ((View)d.GetElement(new ElementId(5))).HideElements(new[] { new ElementId(13) }); return 0; });   // the column hidden in plan 标高 2
        foreach (var p in new[] { XYZ.Zero, new XYZ(TestModel.Mm(6000), TestModel.Mm(3000), 0) })   // the box's corners
            HostPicks.Points.Enqueue(p);
        string message = "";
        using (new Dialogs(f =>
        {
            var levels = TestModel.Controls<CheckedListBox>(f).Single();
            levels.SetItemChecked(2, true);
            levels.SetItemChecked(0, true);
            TestModel.Controls<CheckBox>(f).Single(c => c.Text == "视图名后缀").Checked = true;
            var boxes = TestModel.Controls<TextBox>(f).ToList();
            boxes[0].Text = "A区";
            boxes[1].Text = "600";   // top offset
            boxes[2].Text = "-300";   // bottom offset
            TestModel.Controls<ComboBox>(f).Single().SelectedItem = "平面图--标高 2";
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, new PartialView3DCommand().CreatePartialView(m.CommandData, ref message));
        var view = (View3D)m.Doc.ActiveView;
        Assert.Equal("局部3D视图_A区", view.Name);
        var box = view.GetSectionBox();
        Assert.True(box.Min.IsAlmostEqualTo(new XYZ(0, 0, TestModel.Mm(-300))));
        Assert.True(box.Max.IsAlmostEqualTo(new XYZ(TestModel.Mm(6000), TestModel.Mm(3000), TestModel.Mm(7200 + 600) + 15)));   // 标高 3 is the highest: its own elevation plus 15 feet
        Assert.Equal(1, view.get_Parameter(BuiltInParameter.VIEWER_CROP_REGION_VISIBLE).AsInteger());
        Assert.Equal(new[] { false, true }, new[] { 12, 13 }.Select(id => m.Doc.GetElement(new ElementId(id)).IsHidden(view)));   // as in plan 标高 2
    }
}
