using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Xunit;

public class BeamsTests
{
    internal const string Frame = "1\tLevel\tName=标高 1\tElevation=0\n2\tLevel\tName=标高 2\tElevation=3600\n3\tViewPlan\tName=标高 1\tLevel=1\n"
        + "5\tGrid\tName=1\tCurve=L(0,-1000,0;0,7000,0)\n"
        + "10\tFamily\tName=混凝土-矩形梁\tCategory=OST_StructuralFraming\n11\tFamilySymbol\tName=300 x 600mm\tFamily=10\n"
        + "12\tFamilyInstance\tSymbol=11\tLevel=2\tCurve=L(0,0,3600;6000,0,3600)\tStructural=Beam\t@ALL_MODEL_MARK:S=KL1\n"
        + "13\tFamilyInstance\tSymbol=11\tLevel=2\tCurve=L(0,6000,3600;6000,6000,3600)\tStructural=Beam\n"
        + "14\tTextNoteType\tName=3.5mm\n15\tTextNote\tView=3\tType=14\tPoint=3000,3000,0\tName=7\n16\tTextNote\tView=3\tType=14\tPoint=0,0,0\tName=KL\n";

    static string Mark(TestModel m, int id) => m.Doc.GetElement(new ElementId(id)).get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString();

    [Fact]
    public void BeamsAreNumberedFromThePickedTextAndAWordIsRefused()
    {
        var m = TestModel.Of(Frame);
        TestModel.Pick(new[] { 12, 13 }, new[] { 16 }, new[] { 12, 13 }, new[] { 15 });   // "KL" is no number: asked again
        Assert.Equal(Result.Succeeded, m.Run(new cmd4061()));
        Assert.Equal(new[] { "JL7", "JL8" }, new[] { Mark(m, 12), Mark(m, 13) });
        Assert.Single(m.TaskDialogs);
    }

    [Fact]
    public void PickedLinearElementsAreTaggedWithALeaderToTheirMiddle()
    {
        var m = TestModel.Of(Frame);
        TestModel.Pick(new[] { 12, 13, 5, 15 });   // the text note is not taggable
        Assert.Equal(Result.Succeeded, m.Run(new cmd403()));
        var tags = new FilteredElementCollector(m.Doc).OfClass(typeof(IndependentTag)).Cast<IndependentTag>().ToList();
        Assert.Equal(new[] { 12, 13, 5 }, tags.Select(t => t.TaggedLocalElementId.IntegerValue));
        Assert.True(tags[0].LeaderEnd.IsAlmostEqualTo(new XYZ(TestModel.Mm(3000), 0, TestModel.Mm(3600))));
        Assert.Equal("TS: 已标注 3 个构件", m.TaskDialogs.Single());
    }

    [Fact]
    public void SuperBrushCopiesTheTickedParametersToElementsOfTheSameCategory()
    {
        var m = TestModel.Of(Frame);
        TestModel.Pick(new[] { 12 }, new[] { 13, 5 });
        using (new Dialogs(f =>
        {
            var list = TestModel.Controls<CheckedListBox>(f).Single();
            list.SetItemChecked(list.Items.IndexOf("标记"), true);
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, m.Run(new cmd306()));
        Assert.Equal("KL1", Mark(m, 13));
    }

    [Fact]
    public void BeamSettingsAreKeptForTheNextTime()
    {
        OTSetting.mConfigFilePath = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".ini");
        var m = TestModel.Of(Frame);
        using (new Dialogs(f =>
        {
            var combos = TestModel.Controls<ComboBox>(f).ToList();   // family, type, way of picking, offset
            combos[2].SelectedIndex = 2;
            combos[3].Text = "100";
            TestModel.Controls<TextBox>(f).Single().Text = "-50";
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, m.Run(new cmd406()));
        var form = new InsertBeamForm(m.Doc);
        Assert.Equal(("混凝土-矩形梁", "300 x 600mm", "100", "-50"), (form.familyName, form.familyType, form.mOffset, form.vOffset));
        Assert.Equal(CurveDriveInsertMode.ByExtireNet, form.mAxisOrSegment);
        Assert.False(form.escapeBySelectMode);   // opening it is no switch of the way of picking
        Assert.Equal(new[] { "标高 1" }, form.CLBLevel.CheckedItems.Cast<string>());   // levels start from the plan's own
    }

    [Fact]
    public void FramingAndColumnsAreCopiedOntoPickedWalls()
    {
        var m = TestModel.Of(Frame.Replace("Family=10\n", "Family=10\t@b:L=300\t@h:L=600\n") + "17\tWallType\tName=常规 - 200mm\n"
            + "18\tWall\tType=17\tLevel=1\tCurve=L(3000,-500,0;3000,6500,0)\n19\tWall\tType=17\tLevel=1\tCurve=L(0,0,0;0,5000,0)\n"
            + "20\tFamily\tName=矩形柱\tCategory=OST_StructuralColumns\n21\tFamilySymbol\tName=500 x 500mm\tFamily=20\t@b:L=500\t@h:L=500\n"
            + "22\tFamilyInstance\tSymbol=21\tLevel=1\tPoint=0,0,0\tStructural=Column\n");
        TaskDialog.Answer = d => d.Title.StartsWith("Revit软件正在执行") ? TaskDialogResult.CommandLink2 : TaskDialogResult.Ok;   // go on, then leave
        TestModel.Pick(new[] { 12 }, new[] { 18 });
        HostPicks.Points.Enqueue(XYZ.Zero);
        Assert.Equal(Result.Succeeded, m.Run(new cmd412()));
        TestModel.Pick(new[] { 19 }, new[] { 22 });
        Assert.Equal(Result.Succeeded, m.Run(new cmd402()));
        var copies = new FilteredElementCollector(m.Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(f => f.Host != null).ToList();
        Assert.Equal(new[] { 18, 19 }, copies.Select(f => f.Host.Id.IntegerValue));
        Assert.True(((LocationPoint)copies[0].Location).Point.IsAlmostEqualTo(new XYZ(TestModel.Mm(3000), TestModel.Mm(-150), 0)));   // the framing's top edge meets the wall line
        Assert.True(((LocationPoint)copies[1].Location).Point.IsAlmostEqualTo(new XYZ(0, TestModel.Mm(150), 0)));   // where the wall leaves the column's circle
    }

    [Fact]
    public void AColumnCopiedOntoAWallIsTurnedLikeThePickedColumn()
    {
        var m = TestModel.Of("1\tLevel\tName=标高 1\tElevation=0\n3\tViewPlan\tName=标高 1\tLevel=1\n17\tWallType\tName=常规 - 200mm\n"
            + "19\tWall\tType=17\tLevel=1\tCurve=L(0,0,0;0,5000,0)\n20\tFamily\tName=矩形柱\tCategory=OST_StructuralColumns\n"
            + "21\tFamilySymbol\tName=500 x 500mm\tFamily=20\t@b:L=500\t@h:L=500\n22\tFamilyInstance\tSymbol=21\tLevel=1\tPoint=0,0,0\tRotation=0.5\tStructural=Column\n");
        TaskDialog.Answer = d => d.Title.StartsWith("Revit软件正在执行") ? TaskDialogResult.CommandLink2 : TaskDialogResult.Ok;
        TestModel.Pick(new[] { 19 }, new[] { 22 });
        Assert.Equal(Result.Succeeded, m.Run(new cmd402()));
        var copy = new FilteredElementCollector(m.Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single(f => f.Host != null);
        Assert.Equal(0.5, ((LocationPoint)copy.Location).Rotation, 6);
    }

    [Fact]
    public void BeamsLyingInAPickedWallAreMirroredInItsPlane()
    {
        var m = TestModel.Of("1\tLevel\tName=标高 1\tElevation=0\n3\tViewPlan\tName=标高 1\tLevel=1\n4\tWallType\tName=常规 - 200mm\n"
            + "5\tWall\tType=4\tLevel=1\tCurve=L(3000,0,0;3000,6000,0)\n10\tFamily\tName=梁\tCategory=OST_StructuralFraming\n"
            + "11\tFamilySymbol\tName=50 x 300mm\tFamily=10\t@b:L=50\t@h:L=300\n"
            + "12\tFamilyInstance\tSymbol=11\tLevel=1\tCurve=L(3050,1000,2000;3050,5000,2000)\tStructural=Beam\n"
            + "13\tFamilyInstance\tSymbol=11\tLevel=1\tCurve=L(0,3000,2000;6000,3000,2000)\tStructural=Beam\n");
        TestModel.Pick(new[] { 5 });
        Assert.Equal(Result.Succeeded, m.Run(new SplitBeam.StruWallSplitBeam()));
        Assert.True(((LocationCurve)m.Doc.GetElement(new ElementId(12)).Location).Curve.GetEndPoint(0).IsAlmostEqualTo(new XYZ(TestModel.Mm(2950), TestModel.Mm(1000), TestModel.Mm(2000))));
        Assert.True(((LocationCurve)m.Doc.GetElement(new ElementId(13)).Location).Curve.GetEndPoint(0).IsAlmostEqualTo(new XYZ(0, TestModel.Mm(3000), TestModel.Mm(2000))));   // a beam across the wall stays
    }

    [Fact]
    public void GatedBeamCommandsStopAtTheLicenceCheck()
    {
        var m = TestModel.Of(Frame);
        TestModel.Pick(new[] { 12 });
        using (new Dialogs())
            foreach (IExternalCommand c in new IExternalCommand[] { new CreateBeamByGridCommand(), new ChangeBeamSizeByTextCommand(), new PlaceGroupOnLevelsCommand(),
                new SuperBrushCommand(), new UnderlayCommand(), new CollectFamilyGeometryCommand(), new ColumnCutBeamCommand(), new Crop_Beam.BeamCropCommand(),
                new AlignColumnsToWall(), new AlignWallToColumns() })
                Assert.NotEqual(Result.Succeeded, m.Run(c));
        Assert.Single(HostPicks.Elements);
    }

    [Fact]
    public void GroupLevelsLeaveOutTheGroupsOwnLevel()
    {
        var m = TestModel.Of(Frame);
        var form = new FormSelectLevels(m.Doc, (Level)m.Doc.GetElement(new ElementId(1)));
        using (new Dialogs(f =>
        {
            var list = TestModel.Controls<CheckedListBox>(f).Single();
            Assert.Equal(new[] { "标高 2" }, list.Items.Cast<string>());
            list.SetItemChecked(0, true);
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(DialogResult.OK, form.ShowDialog());
        Assert.Equal(2, form.selectedLevels.Single().Id.IntegerValue);
    }
}

public class BeamsBehindCheckTests
{
    static string Message = "";

    [Fact]
    public void ABeamTypeWithNoBoxInTheViewIsAlignedByItsWidthB()
    {
        OTSetting.mConfigFilePath = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".ini");
        var m = TestModel.Of(BeamsTests.Frame.Replace("Family=10\n", "Family=10\t@b:L=300\n")   // no h: the type has no box
            + "6\tGrid\tName=2\tCurve=L(6000,-1000,0;6000,7000,0)\n7\tGrid\tName=A\tCurve=L(-1000,0,0;7000,0,0)\n8\tGrid\tName=B\tCurve=L(-1000,6000,0;7000,6000,0)\n");
        using (new Dialogs(f =>
        {
            TestModel.Controls<ComboBox>(f).ToList()[3].SelectedIndex = 1;   // 左(上)边对齐轴线, on the picked grid's segment
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, m.Run(new cmd406()));
        TestModel.Pick(new[] { 5 });
        Assert.Equal(Result.Succeeded, new CreateBeamByGridCommand().CreateBeams(m.CommandData, ref Message));
        var beams = new FilteredElementCollector(m.Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(f => f.LevelId.IntegerValue == 1);
        Assert.Equal(new[] { "L(150,0,0;150,6000,0)" }, beams.Select(b => ModelFile.CurveText(((LocationCurve)b.Location).Curve)));   // half of b off the grid
    }

    [Fact]
    public void BeamsAreLaidAlongTheWindowedGridsWithTheSettingsOfTheBeamDialog()
    {
        OTSetting.mConfigFilePath = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".ini");
        var m = TestModel.Of(BeamsTests.Frame.Replace("Family=10\n", "Family=10\t@b:L=300\t@h:L=600\n")
            + "6\tGrid\tName=2\tCurve=L(6000,-1000,0;6000,7000,0)\n7\tGrid\tName=A\tCurve=L(-1000,0,0;7000,0,0)\n8\tGrid\tName=B\tCurve=L(-1000,6000,0;7000,6000,0)\n");
        using (new Dialogs(f =>
        {
            TestModel.Controls<ComboBox>(f).ToList()[2].SelectedIndex = 2;   // 窗选轴网，整根轴线
            TestModel.Controls<TextBox>(f).Single().Text = "-50";
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, m.Run(new cmd406()));
        TestModel.Pick(new[] { 5, 6, 7, 8 });
        Assert.Equal(Result.Succeeded, new CreateBeamByGridCommand().CreateBeams(m.CommandData, ref Message));
        var beams = new FilteredElementCollector(m.Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(f => f.LevelId.IntegerValue == 1);
        Assert.Equal(new[] { "L(0,0,-50;0,6000,-50)", "L(6000,0,-50;6000,6000,-50)", "L(6000,0,-50;0,0,-50)", "L(6000,6000,-50;0,6000,-50)" },
            beams.Select(b => ModelFile.CurveText(((LocationCurve)b.Location).Curve)));   // each grid between its outer crossings, 50 mm below the plan's level
    }

    [Fact]
    public void BeamSizesAreReadFromThePickedText()
    {
        var m = TestModel.Of(BeamsTests.Frame.Replace("Family=10\n", "Family=10\t@b:L=300\t@h:L=600\n")
            + "17\tTextNote\tView=3\tType=14\tPoint=0,0,0\tName=KL2 250x500\n");
        TestModel.Pick(new[] { 12 }, new[] { 17 }, new[] { 16 }, new[] { 17 });
        Assert.Equal(Result.Succeeded, m.Make(d => new ChangeBeamSizeByTextCommand().ChangeBeamSizes(m.CommandData, ref Message)));   // the host's automatic transaction
        var symbol = m.Doc.GetElement(new ElementId(11));
        Assert.Equal((250.0, 500.0), (System.Math.Round(symbol.LookupParameter("b").AsDouble() * 304.8, 6), System.Math.Round(symbol.LookupParameter("h").AsDouble() * 304.8, 6)));   // millimetres of the text, set in feet
    }

    [Fact]
    public void TheGroupIsCopiedToTheChosenLevels()
    {
        OTSetting.mConfigFilePath = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".ini");
        var m = TestModel.Of(BeamsTests.Frame);
        var group = m.Make(d => d.Create.NewGroup(new[] { new ElementId(13) }));
        TestModel.Pick(new[] { group.Id.IntegerValue });
        using (new Dialogs(f =>
        {
            TestModel.Controls<CheckedListBox>(f).Single().SetItemChecked(0, true);
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, new PlaceGroupOnLevelsCommand().PlaceGroups(m.CommandData, ref Message));
        var copy = new FilteredElementCollector(m.Doc).OfClass(typeof(Group)).Cast<Group>().Single(g => g.Id != group.Id);
        Assert.Equal("3000,6000,0", ModelFile.Point(((LocationPoint)copy.Location).Point));   // from level 2 (3600) down to level 1 (0)
        Assert.Equal("L(0,6000,0;6000,6000,0)", ModelFile.CurveText(((LocationCurve)m.Doc.GetElement(copy.GetMemberIds().Single()).Location).Curve));
    }

    [Fact]
    public void TheTickedParametersAreBrushedOntoTheTargets()
    {
        var m = TestModel.Of(BeamsTests.Frame.Replace("Family=10\n", "Family=10\n18\tFamilySymbol\tName=400 x 800mm\tFamily=10\n")
            .Replace("Symbol=11\tLevel=2\tCurve=L(0,6000", "Symbol=18\tLevel=2\tCurve=L(0,6000"));
        TestModel.Pick(new[] { 12 }, new[] { 13, 5 });   // the grid is of another category
        using (new Dialogs(f =>
        {
            var list = TestModel.Controls<CheckedListBox>(f).Single();
            list.SetItemChecked(list.Items.IndexOf("标记"), true);
            TestModel.Controls<CheckBox>(f).Single().Checked = true;   // 同时复制类型
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, new SuperBrushCommand().CopyParameters(m.CommandData));
        var target = (FamilyInstance)m.Doc.GetElement(new ElementId(13));
        Assert.Equal(("300 x 600mm", "KL1"), (target.Symbol.Name, target.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString()));
    }

    [Fact]
    public void TheTickedPlansGetTheChosenUnderlay()
    {
        var m = TestModel.Of(BeamsTests.Frame + "4\tViewPlan\tName=标高 2\tLevel=2\n");
        using (new Dialogs(f =>
        {
            TestModel.Controls<CheckedListBox>(f).Single().SetItemChecked(1, true);
            TestModel.Controls<ComboBox>(f).Single().SelectedIndex = 1;
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, new UnderlayCommand().SetUnderlay(m.CommandData));
        System.Func<int, int> underlay = id => m.Doc.GetElement(new ElementId(id)).get_Parameter(BuiltInParameter.VIEW_UNDERLAY_BOTTOM_ID).AsElementId().IntegerValue;
        Assert.Equal(1, underlay(4));
        Assert.Equal(-1, underlay(3));   // not ticked
    }
}
