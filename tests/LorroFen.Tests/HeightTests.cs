using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Xunit;

public class HeightTests
{
    /// <summary>
    /// Walls round 6000 x 6000 on level 1, floor 10 (top at 0, 150 thick), room 11, a 300 x 600 beam 14 across the middle at
    /// 3600 (bottom at 3000), a fan 17 (mechanical equipment) with its bottom at 2500, a filled-region type 18, a text type 19.
    /// </summary>
    internal const string Model = "1\tLevel\tName=标高 1\tElevation=0\n2\tLevel\tName=标高 2\tElevation=3600\n3\tViewPlan\tName=标高 1\tLevel=1\n4\tWallType\tName=常规 - 200mm\n"
        + "5\tWall\tType=4\tLevel=1\tCurve=L(0,0,0;6000,0,0)\n6\tWall\tType=4\tLevel=1\tCurve=L(6000,0,0;6000,6000,0)\n7\tWall\tType=4\tLevel=1\tCurve=L(6000,6000,0;0,6000,0)\n"
        + "8\tWall\tType=4\tLevel=1\tCurve=L(0,6000,0;0,0,0)\n9\tFloorType\tName=常规 - 150mm\t@FLOOR_ATTR_DEFAULT_THICKNESS_PARAM:L=150\n"
        + "10\tFloor\tType=9\tLevel=1\tProfile=L(0,0,0;6000,0,0)|L(6000,0,0;6000,6000,0)|L(6000,6000,0;0,6000,0)|L(0,6000,0;0,0,0)\n"
        + "11\tRoom\tName=办公室\tLevel=1\tPoint=3000,3000,0\n12\tFamily\tName=梁\tCategory=OST_StructuralFraming\n13\tFamilySymbol\tName=300 x 600mm\tFamily=12\t@b:L=300\t@h:L=600\n"
        + "14\tFamilyInstance\tSymbol=13\tLevel=2\tCurve=L(0,3000,3600;6000,3000,3600)\tStructural=Beam\n15\tFamily\tName=风机\tCategory=OST_MechanicalEquipment\n"
        + "16\tFamilySymbol\tName=风机\tFamily=15\t@b:L=800\t@h:L=800\n17\tFamilyInstance\tSymbol=16\tLevel=1\tPoint=2000,2000,2500\tStructural=NonStructural\n"
        + "18\tFilledRegionType\tName=实体填充\n19\tTextNoteType\tName=3.5mm\n";

    static Result NetHeight(TestModel m, string bottom, bool room, string tick, params int[] picks)
    {
        if (picks.Length > 0) TestModel.Pick(picks);   // none: the pick is left with Esc
        using (new Dialogs(f =>
        {
            var form = (CaculateNetheight.FormCaculate)f;
            form.treeView1.Nodes.Find(tick, true).Single().Checked = true;   // pengzhuang, the root: every category below it
            form.textBoxTop.Text = "3000";
            form.textBoxBottom.Text = bottom;
            form.checkBoxFloor.Checked = !room;
            form.checkBoxRoom.Checked = room;
            TestModel.Press(f, "确定");
        }))
            return m.Run(new CaculateNetheight.CommmadCaculate());
    }

    [Fact]
    public void NetHeightPaintsTheFloorWithTheLowestElementAboveIt()
    {
        var m = TestModel.Of(Model);
        Assert.Equal(Result.Succeeded, NetHeight(m, "0", false, "jijiao", 10));   // 机电: the walls standing on the floor would give 0
        var region = new FilteredElementCollector(m.Doc).OfClass(typeof(FilledRegion)).Cast<FilledRegion>().Single();
        Assert.Equal(18, region.GetTypeId().IntegerValue);
        Assert.Equal(4 * TestModel.Mm(6000), region.GetBoundaries().Single().GetExactLength(), 6);   // the floor's top outline
        Assert.Equal("净高2500", new FilteredElementCollector(m.Doc).OfClass(typeof(TextNote)).Cast<TextNote>().Single().Text);
        var color = m.Doc.ActiveView.GetElementOverrides(region.Id).ProjectionFillColor;
        Assert.Equal(new byte[] { 255, 0, 0 }, new[] { color.Red, color.Green, color.Blue });   // 2500 of 3000: the upper third
    }

    [Fact]
    public void NetHeightCountsATickedStructureCategory()
    {
        var m = TestModel.Of(Model + "20\tFloor\tType=9\tLevel=1\tProfile=L(1000,1000,2800;3000,1000,2800)|L(3000,1000,2800;3000,3000,2800)|L(3000,3000,2800;1000,3000,2800)|L(1000,3000,2800;1000,1000,2800)\n");
        Assert.Equal(Result.Succeeded, NetHeight(m, "0", false, "楼板", 10));
        // the floor above, bottom at 2650; the fan at 2500 is no ticked category
        Assert.Equal("净高2650", new FilteredElementCollector(m.Doc).OfClass(typeof(TextNote)).Cast<TextNote>().Single().Text);
    }

    [Fact]
    public void NetHeightOfALinkedFloorPaintsItsTopOutlineAndFindsWhatIsOverItsFarCorner()
    {
        string link = System.IO.Path.GetTempFileName();
        System.IO.File.WriteAllText(link, "RevitStandIn 2018 project\n1\tLevel\tName=标高 1\tElevation=0\n9\tFloorType\tName=常规 - 150mm\t@FLOOR_ATTR_DEFAULT_THICKNESS_PARAM:L=150\n"
            + "10\tFloor\tType=9\tLevel=1\tProfile=L(0,0,0;30000,0,0)|L(30000,0,0;30000,30000,0)|L(30000,30000,0;0,30000,0)|L(0,30000,0;0,0,0)\n");
        // fan 22 over the far corner, 2000 above the floor
        var m = TestModel.Of(Model + "20\tRevitLinkType\tPath=" + link + "\n21\tRevitLinkInstance\tType=20\n22\tFamilyInstance\tSymbol=16\tLevel=1\tPoint=28000,28000,2000\tStructural=NonStructural\n");
        System.IO.File.Delete(link);
        TestModel.Pick(new[] { 21 });
        using (new Dialogs(f =>
        {
            var form = (CaculateNetheight.FormCaculate)f;
            form.treeView1.Nodes.Find("jijiao", true).Single().Checked = true;
            form.textBoxTop.Text = "3000";
            form.checkBoxLink.Checked = true;
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, m.Run(new CaculateNetheight.CommmadCaculate()));
        var region = new FilteredElementCollector(m.Doc).OfClass(typeof(FilledRegion)).Cast<FilledRegion>().Single();
        Assert.Equal(4 * TestModel.Mm(30000), region.GetBoundaries().Single().GetExactLength(), 6);   // the linked floor's top outline, edge to edge
        Assert.Equal("净高2000", new FilteredElementCollector(m.Doc).OfClass(typeof(TextNote)).Cast<TextNote>().Single().Text);   // not fan 17's 2500
    }

    [Fact]
    public void NetHeightOfARoomSkipsWhatIsBelowTheLowerLimitAndOnlyCountsTheTickedCategories()
    {
        var m = TestModel.Of(Model);
        Assert.Equal(Result.Succeeded, NetHeight(m, "2600", true, "pengzhuang", 11));
        // the fan is below 2600 and the beam is no ticked category: nothing within the upper limit
        Assert.Equal("净高>3000", new FilteredElementCollector(m.Doc).OfClass(typeof(TextNote)).Cast<TextNote>().Single().Text);
        var color = m.Doc.ActiveView.GetElementOverrides(new FilteredElementCollector(m.Doc).OfClass(typeof(FilledRegion)).Cast<FilledRegion>().Single().Id).ProjectionFillColor;
        Assert.Equal(new byte[] { 0, 0, 255 }, new[] { color.Red, color.Green, color.Blue });   // the colour chosen for above the limit
    }

    [Fact]
    public void NetHeightCancelledInItsFormOrPicksChangesNothing()
    {
        var m = TestModel.Of(Model);
        using (new Dialogs(f => TestModel.Press(f, "取消")))
            Assert.Equal(Result.Cancelled, m.Run(new CaculateNetheight.CommmadCaculate()));
        Assert.Equal(Result.Cancelled, NetHeight(m, "0", false, "pengzhuang"));
        Assert.Empty(new FilteredElementCollector(m.Doc).OfClass(typeof(FilledRegion)).Cast<FilledRegion>());
    }

    [Fact]
    public void BeamClearHeightSetsEachRoomsHeightToTheLowestBeamBottomAboveIt()
    {
        var m = TestModel.Of(Model);
        using (new Dialogs())
            Assert.Equal(Result.Succeeded, m.Run(new RenroNor.RestoreForBeamClearHeightCompute()));
        var room = (Room)m.Doc.GetElement(new ElementId(11));
        Assert.Equal(3000, room.UnboundedHeight * 304.8, 6);
        Assert.Equal(2, m.TaskDialogs.Count);
    }

    [Fact]
    public void ClashFormListsTheLinksAndLevelsOfTheModel()
    {
        var m = TestModel.Of(Model);
        using (var form = new ClashDetection.UIClashForm(m.Doc))
        {
            Assert.Empty(form.CBdocNameLink.Items);
            Assert.Equal(new[] { "标高 1", "标高 2" }, form.CBlevel.Items.Cast<string>());
        }
    }

    [Fact]
    public void TwoRunStairsClimbFromTheBottomToTheTopLevelInTwoRunsWithALandingBetween()
    {
        var m = TestModel.Of(Model + "20\tStairsType\tName=整体浇筑楼梯\n21\tRailingType\tName=900mm\n");
        var doc = m.Doc;
        var data = new ClassLibrary1.AlmeTo.TwoRunData
        {
            Doc = doc, uiPtA = XYZ.Zero, uiPtC = new XYZ(TestModel.Mm(4000), TestModel.Mm(2500), 0),
            SelectBottomLevel = (Level)doc.GetElement(new ElementId(1)), SelectTopLevel = (Level)doc.GetElement(new ElementId(2)),
            SelectStairsType = (StairsType)doc.GetElement(new ElementId(20)), SelectRailingType = (RailingType)doc.GetElement(new ElementId(21)),
            StepDeep = TestModel.Mm(280), StepWidth = TestModel.Mm(1200), WellWidth = TestModel.Mm(100), FirstStepNum = 12, SecondStepNum = 12,
            RailingInside = true,
        };
        new ClassLibrary1.AlmeTo.StairsExternalEvent { TwoRunData = data }.Execute(m.UIApp);
        var stairs = new FilteredElementCollector(doc).OfClass(typeof(Stairs)).Cast<Stairs>().Single();
        Assert.Equal(20, stairs.GetTypeId().IntegerValue);
        var runs = stairs.GetStairsRuns().Select(id => (StairsRun)doc.GetElement(id)).ToList();
        Assert.Equal(new[] { 0, 1800.0 }, runs.Select(r => System.Math.Round(r.BaseElevation * 304.8, 6)));
        Assert.Equal(new[] { 1800.0, 3600 }, runs.Select(r => System.Math.Round(r.TopElevation * 304.8, 6)));
        // the second run starts beside the first's end across the well and comes back along x
        var second = ((LocationCurve)runs[1].Location).Curve;
        Assert.True(second.GetEndPoint(0).IsAlmostEqualTo(new XYZ(TestModel.Mm(3360), TestModel.Mm(1900), TestModel.Mm(1800)), 1e-9));
        Assert.True(second.GetEndPoint(1).IsAlmostEqualTo(new XYZ(0, TestModel.Mm(1900), TestModel.Mm(1800)), 1e-9));
        Assert.Single(stairs.GetStairsLandings());
        Assert.Equal(2, new FilteredElementCollector(doc).OfClass(typeof(Railing)).GetElementCount());
    }
}
