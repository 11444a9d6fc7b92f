using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SelectTreeView;
using Xunit;

public class ParamsTests
{
    static readonly string Families = "1\tLevel\tName=标高 1\tElevation=0\n3\tFamily\tName=矩形柱\tCategory=OST_StructuralColumns\n4\tFamilySymbol\tName=500 x 500mm\tFamily=3\n"
        + "5\tFamilySymbol\tName=600 x 600mm\tFamily=3\n6\tFamilyInstance\tSymbol=4\tLevel=1\tPoint=0,0,0\n7\tFamily\tName=单扇门\tCategory=OST_Doors\n8\tFamilySymbol\tName=900 x 2100mm\tFamily=7\n";

    static string NameOf(TestModel m, long id) => m.Doc.GetElement(new ElementId(id))?.Name;

    [Fact]
    public void FamilyTypesAreRenamedAndUnusedOnesDeleted()
    {
        var m = TestModel.Of(Families);
        using (new Dialogs(f =>
        {
            TestModel.Controls<CheckBox>(f).Single(c => c.Text == "结构柱").Checked = true;
            var grid = TestModel.Controls<DataGridView>(f).Single();
            Assert.Equal(new[] { "500 x 500mm", "600 x 600mm" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[2].Value));
            grid.Rows[0].Cells[3].Value = "KZ-500";
            grid.ClearSelection();
            grid.Rows[1].Selected = true;
            TestModel.Press(f, "删除未用类型");   // 600 x 600mm is not placed
            grid.ClearSelection();
            grid.Rows[0].Selected = true;
            TestModel.Press(f, "删除未用类型");   // 500 x 500mm is: kept
            TestModel.Press(f, "确定");
        }))
            Assert.Equal(Result.Succeeded, m.Run(new Modify_FamilySymbol_Name.ModifyFamilySymbolCommand()));
        Assert.Equal("KZ-500", NameOf(m, 4));
        Assert.Null(NameOf(m, 5));
    }

    [Fact]
    public void FamiliesAreRenamedFromTheGrid()
    {
        var m = TestModel.Of(Families);
        using (new Dialogs(f =>
        {
            var grid = TestModel.Controls<DataGridView>(f).Single();
            Assert.Equal(new[] { "单扇门", "矩形柱" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[1].Value).OrderBy(n => n));
            grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[1].Value == "矩形柱").Cells[1].Value = "混凝土柱";
            TestModel.Press(f, "确定");
            f.Close();
        }))
            Assert.Equal(Result.Succeeded, m.Run(new Modify_Family_Name.RenameFamily()));
        Assert.Equal("混凝土柱", NameOf(m, 3));
        Assert.Equal("单扇门", NameOf(m, 7));
    }

    [Fact]
    public void AFamilyRenameThatFailsLeavesEveryNameAsItWas()
    {
        var m = TestModel.Of(Families);
        using (new Dialogs(f =>
        {
            var rows = TestModel.Controls<DataGridView>(f).Single().Rows.Cast<DataGridViewRow>().ToList();
            rows.Single(r => (string)r.Cells[1].Value == "矩形柱").Cells[1].Value = "混凝土柱";
            rows.Single(r => (string)r.Cells[1].Value == "单扇门").Cells[1].Value = null;   // after the column's row: its rename throws
            TestModel.Press(f, "确定");
            f.Close();
        }))
            Assert.Equal(Result.Succeeded, m.Run(new Modify_Family_Name.RenameFamily()));
        Assert.Equal(new[] { "项目有使用族，无法修改: 项目有使用族，无法修改" }, m.TaskDialogs);
        Assert.Equal("矩形柱", NameOf(m, 3));
    }

    [Fact]
    public void SharedParametersBoundToEveryCategoryAreRemovedAndBackedUp()
    {
        var all = string.Join(",", Enum.GetValues(typeof(BuiltInCategory)).Cast<BuiltInCategory>().Where(c => c != BuiltInCategory.INVALID));
        var m = TestModel.Of("0\tBinding\tName=图纸编号\tType=Text\tKind=Instance\tCategories=" + all + "\n0\tBinding\tName=施工阶段\tType=Text\tKind=Instance\tCategories=OST_Walls\n1\tLevel\tName=标高 1\tElevation=0\n");
        string backup = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "LorraVia", "备份.txt");
        if (File.Exists(backup)) File.Delete(backup);
        TaskDialog.Answer = d => TaskDialogResult.Yes;
        using (new Dialogs(f =>
        {
            var tree = TestModel.Controls<MultiSelectTreeView>(f).Single();
            tree.Pick(tree.Nodes[0], Keys.None);
            tree.Pick(tree.Nodes[1], Keys.Control);
            TestModel.Press(f, ">>");
            TestModel.Press(f, "删除");
        }))
            Assert.Equal(Result.Succeeded, m.Run(new DeleteSharedParameters.DeleteSharedParametersCmd()));
        Assert.Equal(new[] { "施工阶段" }, m.Doc.ParameterBindings.Cast<System.Collections.Generic.KeyValuePair<Definition, Autodesk.Revit.DB.Binding>>().Select(kv => kv.Key.Name));   // bound to walls only: kept
        Assert.Equal(new[] { "图纸编号", "施工阶段" }, File.ReadAllLines(backup).Where(l => l.Length > 0));
    }

    [Fact]
    public void RemovingAPickedParameterTwiceKeepsTheRestPicked()
    {
        var all = string.Join(",", Enum.GetValues(typeof(BuiltInCategory)).Cast<BuiltInCategory>().Where(c => c != BuiltInCategory.INVALID));
        var m = TestModel.Of("0\tBinding\tName=图纸编号\tType=Text\tKind=Instance\tCategories=" + all + "\n0\tBinding\tName=图纸名称\tType=Text\tKind=Instance\tCategories=" + all + "\n1\tLevel\tName=标高 1\tElevation=0\n");
        TaskDialog.Answer = d => TaskDialogResult.No;
        string kept = null;
        using (new Dialogs(f =>
        {
            var tree = TestModel.Controls<MultiSelectTreeView>(f).Single();
            tree.Pick(tree.Nodes[0], Keys.None);
            tree.Pick(tree.Nodes[1], Keys.Control);
            TestModel.Press(f, ">>");
            var picked = TestModel.Controls<ListBox>(f).Single();
            picked.SelectedIndex = 0;
            kept = (string)picked.SelectedItem;
            TestModel.Press(f, "<<");
            TestModel.Press(f, "<<");   // nothing is selected now
            TestModel.Press(f, "删除");
        }))
            Assert.Equal(Result.Succeeded, m.Run(new DeleteSharedParameters.DeleteSharedParametersCmd()));
        Assert.Equal(new[] { kept }, m.Doc.ParameterBindings.Cast<System.Collections.Generic.KeyValuePair<Definition, Autodesk.Revit.DB.Binding>>().Select(kv => kv.Key.Name));
    }

    [Fact]
    public void SharedParameterFormGivesTheChosenParametersCategoriesAndKind()
    {
        var m = TestModel.Of("1\tLevel\tName=标高 1\tElevation=0\n");
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "*GROUP\tID\tNAME\nGROUP\t1\t结构\n*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\n"
            + "PARAM\t" + Guid.NewGuid() + "\t构件编号\tTEXT\t\t1\t1\nPARAM\t" + Guid.NewGuid() + "\t混凝土等级\tTEXT\t\t1\t1\n");
        m.App.SharedParametersFilename = file;
        var form = new AddSharedParameters.AddSharedParametersForm(m.UIApp.ActiveUIDocument);
        using (new Dialogs(f =>
        {
            var parameters = TestModel.Controls<GroupBox>(f).Single(g => g.Text == "添加参数");
            var paramTree = TestModel.Controls<MultiSelectTreeView>(parameters).Single();
            paramTree.Pick(paramTree.Nodes[0].Nodes[1], Keys.None);
            TestModel.Press(parameters, "添加>>");
            var categories = TestModel.Controls<GroupBox>(f).Single(g => g.Text == "添加到类别");
            var categoryTree = TestModel.Controls<MultiSelectTreeView>(categories).Single();
            categoryTree.Pick(categoryTree.Nodes.Cast<TreeNode>().Single(n => n.Text == "墙"), Keys.None);
            TestModel.Press(categories, "添加>>");
            TestModel.Controls<RadioButton>(f).Single(r => r.Text == "类型参数").Checked = true;
            TestModel.Press(f, "确认");
        }))
            Assert.Equal(DialogResult.OK, form.ShowDialog());
        Assert.Equal(new[] { "混凝土等级" }, form._definitions.Select(d => d.Name));
        Assert.Equal(new[] { "墙" }, form._categorys.Cast<Category>().Select(c => c.Name));
        Assert.True(form._isType);
        File.Delete(file);
    }
}
