using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

public class DwgTests
{
    const string Plans = "1\tLevel\tName=标高 1\tElevation=0\n2\tLevel\tName=标高 2\tElevation=3000\n3\tViewPlan\tName=标高 1\tLevel=1\n"
        + "5\tWallType\tName=常规 - 200mm\tKind=Basic\t@WALL_ATTR_WIDTH_PARAM:D=200\n6\tTextNoteType\tName=仿宋_3.5mm\n";

    // Two walls, a window in the first and a door in the second, a column at each end, a beam over the first wall.
    const string Drawing = "<Model Version=\"A3.0\" status=\"000000000\"><InsertPoint InsertPosition=\"0,0,0\" />"
        + "<WallTypes Count=\"1\"><WallType Index=\"1\" Width=\"200\" Material=\"砖\" /></WallTypes>"
        + "<ColumnTypes Count=\"1\"><ColumnType Index=\"1\" Shape=\"矩形\" Depth=\"500\" Width=\"400\" Material=\"混凝土\" Name=\"Z1\" /></ColumnTypes>"
        + "<BeamTypes Count=\"1\"><BeamType Index=\"1\" Label=\"KL1\" Height1=\"600\" Height2=\"0\" Width=\"300\" /></BeamTypes><OpeningTypes Count=\"2\">"
        + "<OpeningType Type=\"W\" Index=\"1\" Width=\"1500\" Height=\"1500\" Label=\"C1515\" />"
        + "<OpeningType Type=\"D\" Index=\"2\" Width=\"900\" Height=\"2100\" Label=\"M0921\" /></OpeningTypes><Walls>"
        + "<Wall Id=\"A1\" Shape=\"1\" LeftW=\"100\" RightW=\"100\" Usage=\"一般墙\" TypeIndex=\"1\" Height=\"3000\" SPt=\"0,0,0\" EPt=\"6000,0,0\" />"
        + "<Wall Id=\"A2\" Shape=\"1\" LeftW=\"100\" RightW=\"100\" Usage=\"一般墙\" TypeIndex=\"1\" Height=\"3000\" SPt=\"6000,0,0\" EPt=\"6000,4000,0\" />"
        + "</Walls><Openings>"
        + "<Opening Type=\"W\" TypeIndex=\"1\" HostId=\"A1\" Handle=\"B1\" Sill=\"900\" Pos=\"3000,0,0\" OpenDir=\"3000,500,0\" OpeningPt1=\"2250,0,0\" OpeningPt2=\"3750,0,0\" />"
        + "<Opening Type=\"D\" TypeIndex=\"2\" HostId=\"A2\" Handle=\"B2\" Sill=\"0\" Pos=\"6000,2000,0\" OpenDir=\"5500,2000,0\" OpeningPt1=\"6000,1550,0\" OpeningPt2=\"6000,2450,0\" />"
        + "</Openings><Columns><Column Pos=\"0,0,0\" Rotation=\"0\" TypeIndex=\"1\" S=\"0\" /><Column Pos=\"6000,4000,0\" Rotation=\"0\" TypeIndex=\"1\" S=\"0\" /></Columns><Beams><Beam Shape=\"1\" TypeIndex=\"1\" SPt=\"0,0,0\" EPt=\"6000,0,0\" Up=\"0\" /></Beams></Model>";

    /// <summary>Answers the file dialog with the file and the type dialog with its defaults.</summary>
    static void Answer(Form f, string file)
    {
        if (f is FormDWG2Rvt) TestModel.Press(f, "确定");
        else if (!TestModel.OpenFile(f, file)) f.Close();
    }

    static Result Convert(TestModel m, string drawing)
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".Glsa");
        File.WriteAllText(file, drawing);
        try
        {
            using (new Dialogs(f => Answer(f, file)))
                return new DwgToRevitCommand().BuildModel(m.CommandData);
        }
        finally { File.Delete(file); }
    }

    [Fact]
    public void ConversionBuildsTheWallsColumnsBeamsAndOpeningsOfTheDrawingAndMarksTheUnlicensedModel()
    {
        var m = TestModel.Of(Plans);
        Assert.Equal(Result.Succeeded, Convert(m, Drawing));
        var walls = new FilteredElementCollector(m.Doc).OfClass(typeof(Wall)).Cast<Wall>().ToList();
        Assert.Equal(new[] { "0,0,0 6000,0,0", "6000,0,0 6000,4000,0" }, walls.Select(w => ModelFile.Point(((LocationCurve)w.Location).Curve.GetEndPoint(0)) + " " + ModelFile.Point(((LocationCurve)w.Location).Curve.GetEndPoint(1))));
        Assert.All(walls, w => Assert.Equal(new ElementId(2), w.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).AsElementId()));
        var instances = new FilteredElementCollector(m.Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
        var columns = instances.Where(c => c.Symbol.FamilyName == "矩形柱").ToList();
        Assert.Equal(new[] { "0,0,0", "6000,4000,0" }, columns.Select(c => ModelFile.Point(((LocationPoint)c.Location).Point)));
        Assert.All(columns, c => Assert.Equal("400", ModelFile.Mm(c.Symbol.LookupParameter("宽度").AsDouble())));
        var window = instances.Single(i => i.Symbol.FamilyName == "推拉窗");
        var door = instances.Single(i => i.Symbol.FamilyName == "单扇平开木门");
        Assert.Equal(walls[0].Id, window.Host.Id);
        Assert.Equal(walls[1].Id, door.Host.Id);
        Assert.Equal("C1515", window.Symbol.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK).AsString());
        Assert.Equal("900", ModelFile.Mm(window.get_Parameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM).AsDouble()));
        Assert.Equal("1500", ModelFile.Mm(window.Symbol.get_Parameter(BuiltInParameter.GENERIC_WIDTH).AsDouble()));
        var beam = instances.Single(i => i.Symbol.FamilyName == "矩形梁");
        Assert.Equal("L(0,0,3000;6000,0,3000)", ModelFile.CurveText(((LocationCurve)beam.Location).Curve));   // at the top level
        Assert.Equal("KL1", beam.Symbol.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK).AsString());
        Assert.Equal("0", SharedParameterTool.GetMarkFromProjectInfo(m.Doc));   // made without a licence: the model is not saved
    }

    [Fact]
    public void AStructuralFileThatTheDialogListsIsBuiltWithStructuralColumns()
    {
        var m = TestModel.Of(Plans);
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "结构.Glss"), Drawing);
        using (new Dialogs(f =>
        {
            if (f is FormDWG2Rvt || !TestModel.OpenFile(f, folder)) { Answer(f, null); return; }
            var files = TestModel.Controls<ListView>(f).Single();   // the folder's files that the dialog's pattern lists
            for (int i = 0; i < 300 && files.Items.Count == 0; i++) { System.Windows.Forms.Application.DoEvents(); System.Threading.Thread.Sleep(100); }
            files.Items[0].Selected = true;
            TestModel.Press(f, "Open");
        }))
            Assert.Equal(Result.Succeeded, new DwgToRevitCommand().BuildModel(m.CommandData));
        Directory.Delete(folder, true);
        var columns = new FilteredElementCollector(m.Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(c => c.Symbol.FamilyName.EndsWith("矩形柱"));
        Assert.Equal(new[] { "结构矩形柱", "结构矩形柱" }, columns.Select(c => c.Symbol.FamilyName));
    }

    [Fact]
    public void AFileWithoutAnInsertPointIsNoConversionFile()
    {
        var m = TestModel.Of(Plans);
        Assert.Equal(Result.Failed, Convert(m, "<Model Version=\"A3.0\" status=\"000000000\"><Walls /></Model>"));
        Assert.Empty(new FilteredElementCollector(m.Doc).OfClass(typeof(Wall)));
    }

    [Fact]
    public void TheChosenDrawingIsImportedIntoTheActiveView()
    {
        var m = TestModel.Of(Plans);
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dwg");
        File.WriteAllText(file, "");
        using (new Dialogs(f => Answer(f, file)))
            Assert.Equal(Result.Succeeded, new MiraDor.CommandLinkDwg().ImportDwg(m.CommandData));
        var import = new FilteredElementCollector(m.Doc).OfClass(typeof(ImportInstance)).Single();
        Assert.Equal(Path.GetFileName(file), import.Name);
        Assert.Equal(m.Doc.ActiveView.Id, import.OwnerViewId);
        File.Delete(file);
    }
}
