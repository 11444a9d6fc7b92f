using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using OfficeOpenXml;
using Xunit;

public class NetHeightAnalysisTests
{
    /// <summary>The height model with link 31 of a model holding level 1 and floor 3 (top at 3700).</summary>
    static TestModel LinkedModel(string host = "")
    {
        string link = Path.GetTempFileName();
        File.WriteAllText(link, "RevitStandIn 2018 project\n1\tLevel\tName=结构 1\tElevation=3700\n2\tFloorType\tName=楼板 120\t@FLOOR_ATTR_DEFAULT_THICKNESS_PARAM:L=120\n"
            + "3\tFloor\tType=2\tLevel=1\tProfile=L(0,0,3700;6000,0,3700)|L(6000,0,3700;6000,6000,3700)|L(6000,6000,3700;0,6000,3700)|L(0,6000,3700;0,0,3700)\n");
        return TestModel.Of(HeightTests.Model + "30\tRevitLinkType\tPath=" + link + "\n31\tRevitLinkInstance\tType=30\n" + host);
    }

    [Fact]
    public void NetHeightAnalysisGoesPastTheRefusedDongleOnOkToTheFloorFormOfThePickedLink()
    {
        var m = LinkedModel();
        TestModel.Pick(new[] { 31 });
        string[] levels = null;
        using (new Dialogs(f => { levels = ((NetHeightAnalysis.NetHeightAnalysisFloorForm)f).treeView1.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray(); f.Close(); }))
            Assert.Equal(Result.Succeeded, m.Run(new NetHeightAnalysis.NetHeightAnalysis()));
        Assert.Single(m.TaskDialogs, t => t.StartsWith("其他提示--Login") && t.EndsWith(": 0"));   // the refusal and the issued-number reply
        Assert.Equal(new[] { "标高 1", "标高 2" }, levels);
        // Cancel on the dongle prompt ends the command before the pick
        TaskDialog.Answer = d => TaskDialogResult.Cancel;
        Assert.Equal(Result.Cancelled, m.Run(new NetHeightAnalysis.NetHeightAnalysis()));
    }

    [Fact]
    public void NetHeightAnalysisReportsTheHostElementsWithinTheTypedHeightAboveTheLinkedFloor()
    {
        OTSetting.mConfigFilePath = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".ini");
        OTSetting.Write("NetHeightAnalysis", "HasCurrentSelection", "True");
        // fans 40 (4000 to 4800) and 41 (5000 to 5800) over the linked floor's top at 3700: 1000 above it takes 40 only
        var m = LinkedModel("40\tFamilyInstance\tSymbol=16\tLevel=1\tPoint=2000,2000,4000\tStructural=NonStructural\n"
            + "41\tFamilyInstance\tSymbol=16\tLevel=1\tPoint=2000,2000,5000\tStructural=NonStructural\n");
        TestModel.Pick(new[] { 31 });
        using (new Dialogs(f =>
        {
            if (f is NetHeightAnalysis.NetHeightAnalysisFloorForm)
            {
                TestModel.Controls<TextBox>(f).Single().Text = "1000";
                TestModel.Press(f, "确定");
            }
            else f.Close();   // the jump list
        }))
            Assert.Equal(Result.Succeeded, m.Run(new NetHeightAnalysis.NetHeightAnalysis()));
        Assert.Contains("Result: 3：40", m.TaskDialogs);
        File.Delete(OTSetting.mConfigFilePath);
    }

    [Fact]
    public void LinkedFloorPickTakesTheFloorInsideTheLinkAndRefusesOtherElements()
    {
        var m = LinkedModel();
        TestModel.Pick(new[] { 31, 10 });
        var picked = m.UIApp.ActiveUIDocument.Selection.PickObjects(ObjectType.LinkedElement, new NetHeightAnalysis.FloorFilterDocLink());
        Assert.Equal(31, picked.Single().ElementId.IntegerValue);
        Assert.Equal(3, picked.Single().LinkedElementId.IntegerValue);
    }

    [Fact]
    public void FloorFormTakesNumbersOnlyCopiesTheLevelNameAndSelectsWholeRows()
    {
        var m = TestModel.Of(HeightTests.Model);
        using (var form = new NetHeightAnalysis.NetHeightAnalysisFloorForm(m.UIApp, new Reference[0]))
        {
            form.Show();
            var box = TestModel.Controls<TextBox>(form).Single();
            var onKeyPress = typeof(Control).GetMethod("OnKeyPress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Assert.Equal(new[] { false, true, false }, "1a.".Select(c => { var e = new KeyPressEventArgs(c); onKeyPress.Invoke(box, new object[] { e }); return e.Handled; }));
            form.treeView1.SelectedNode = form.treeView1.Nodes[1];
            TestModel.Press(form, "取标高名");
            Assert.Equal("标高 2", box.Text);
            form.grid2.ColumnsCount = 3;
            form.grid2.RowsCount = 2;
            form.grid2.ClearSelection();
            ((DataGridView)form.grid2).Rows[1].Cells[1].Selected = true;
            TestModel.Press(form, "选择行");
            Assert.Equal(new[] { 1 }, form.grid2.Selection.GetSelectionRegion().GetRowsIndex());
            Assert.Equal(3, form.grid2.SelectedCells.Count);
        }
    }

    [Fact]
    public void ClashFormTreeHasEachCategoryWithItsTypeNames()
    {
        var m = TestModel.Of(HeightTests.Model);
        using (var form = new ClashDetection.UIClashForm(m.Doc))
        {
            var nodes = form.treeView1.Nodes.Cast<TreeNode>().ToDictionary(n => n.Text, n => n.Nodes.Cast<TreeNode>().Select(c => c.Text).ToArray());
            Assert.Equal(new[] { "常规 - 200mm" }, nodes[m.Doc.GetElement(new ElementId(5)).Category.Name + "-5"]);
            Assert.Equal(new[] { "常规 - 150mm" }, nodes[m.Doc.GetElement(new ElementId(10)).Category.Name + "-10"]);
            Assert.Equal(new[] { "300 x 600mm" }, nodes[m.Doc.GetElement(new ElementId(14)).Category.Name + "-14"]);
        }
    }

    [Fact]
    public void ClashGridTakesItsHardRowsAndAReportFromExcel()
    {
        ClashDetection.MyCommand.hardlist.Clear();
        ClashDetection.MyCommand.hardlist[new ElementId(5)] = new[] { new ElementId(14), new ElementId(17) };
        var grid = new SourceGrid.Grid { ColumnsCount = 3 };
        var paint = new ClashDetection.BLLPaintGrid { grid = grid };
        paint.WriteHardGrid();
        Assert.Equal(3, grid.RowsCount);
        Assert.Equal("编号", grid[0, 1].Value);
        string file = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".xlsx");
        using (var package = new ExcelPackage(new FileInfo(file)))
        {
            var sheet = package.Workbook.Worksheets.Add("硬碰撞");
            sheet.Cells[1, 1].Value = "编号";
            sheet.Cells[2, 1].Value = 1;
            sheet.Cells[2, 2].Value = "墙";
            sheet.Cells[3, 1].Value = 2;
            package.Save();
        }
        paint.WriteImportHardGrid(file);
        Assert.Equal(5, grid.RowsCount);
        Assert.Equal(new object[] { "1", "墙", "2", "" }, new object[] { grid[1, 0].Value, grid[1, 1].Value, grid[2, 0].Value, grid[2, 1].Value });
        File.Delete(file);
    }
}
