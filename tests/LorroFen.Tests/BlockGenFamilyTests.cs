using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using BRABETRA;
using Xunit;

public class BlockGenFamilyTests
{
    const string Model = "1\tLevel\tName=标高 1\tElevation=0\n3\tViewPlan\tName=标高 1\tLevel=1\tActive=True\n"
        + "5\tCADLinkType\tName=平面.dwg\tPath=/tmp/平面.dwg\n6\tImportInstance\tType=5\tView=3\n"
        + "7\tFamily\tName=BRIRODOR_柱A\tCategory=OST_Columns\n8\tFamilySymbol\tName=600x600\tFamily=7\t@材质:S=混凝土\n"
        + "9\tFamily\tName=柱B\tCategory=OST_Columns\n10\tFamilySymbol\tName=400x400\tFamily=9\n"
        + "11\tFamilyInstance\tSymbol=8\tPoint=0,0,0\tLevel=1\t@材质:S=砖\n";

    static ComboBox Combo(Form form, string name) => TestModel.Controls<ComboBox>(form).Single(c => c.Name == name);

    static string[] Items(Form form, string name) => Combo(form, name).Items.Cast<string>().ToArray();

    [Fact]
    public void ATypeOfTheCategoryGivesTheSelectedInstancesItsValuesAndTheBlockPickStopsAtTheDrawingHelpersCheck()
    {
        var m = TestModel.Of(Model);
        var uidoc = m.UIApp.ActiveUIDocument;
        uidoc.Selection.SetElementIds(new List<ElementId> { new ElementId(11) });
        using (var form = new FormBlockGenFamily(uidoc))
        {
            form.Show();
            Assert.Equal(new[] { "无限制", "柱" }, Items(form, "comboBox_CatName"));
            Combo(form, "comboBox_CatName").SelectedIndex = 1;
            Assert.Equal(new[] { "BRIRODOR_BRIRODOR_柱A;600x600" }, Items(form, "comboBox_FamilyName"));
            Combo(form, "comboBox_FamilyName").SelectedIndex = 0;
            Assert.Equal(new[] { "600x600" }, Items(form, "comboBox_TypeName"));
            Combo(form, "comboBox_TypeName").SelectedIndex = 0;
            Assert.Equal("混凝土", m.Doc.GetElement(new ElementId(11)).LookupParameter("材质").AsString());

            TestModel.Pick(new[] { 6 });
            TestModel.Press(form, "选择CAD样本块");
            Assert.True(form.Visible);
            Assert.Equal("", TestModel.Controls<TextBox>(form).Single(t => t.Name == "textBox_BlockName").Text);

            TestModel.Press(form, "生成族");
            Assert.Empty(uidoc.Selection.GetElementIds());
            Assert.Single(new FilteredElementCollector(m.Doc).OfClass(typeof(FamilyInstance)));
        }
    }

    [Fact]
    public void NoRestrictionListsEveryFamilyAndACategoryOnlyTheBrirodorOnes()
    {
        var m = TestModel.Of(Model);
        using (var form = new FormBlockGenFamily(m.UIApp.ActiveUIDocument))
        {
            form.Show();
            Combo(form, "comboBox_CatName").SelectedIndex = 1;
            Combo(form, "comboBox_CatName").SelectedIndex = 0;
            Assert.Equal(new[] { "BRIRODOR_BRIRODOR_柱A;600x600", "BRIRODOR_柱B;400x400" }, Items(form, "comboBox_FamilyName"));
        }
    }

    [Fact]
    public void TheFormOpensWithEveryFamilyListed()
    {
        var m = TestModel.Of(Model);
        using (var form = new FormBlockGenFamily(m.UIApp.ActiveUIDocument))
        {
            form.Show();
            Assert.Equal(new[] { "BRIRODOR_BRIRODOR_柱A;600x600", "BRIRODOR_柱B;400x400" }, Items(form, "comboBox_FamilyName"));
        }
    }
}
