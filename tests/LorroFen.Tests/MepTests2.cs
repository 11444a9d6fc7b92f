using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Xunit;

public class MepTests2
{
    /// <summary>Two levels, a pipe segment, a pipe type whose routing names it, a piping system, a sprinkler type.</summary>
    const string Types = "1\tLevel\tName=标高 1\tElevation=0\n2\tLevel\tName=标高 2\tElevation=3600\n4\tViewPlan\tName=标高 2\tLevel=2\tActive=True\n"
        + "30\tPipeSegment\tName=钢管\n31\tPipeType\tName=标准\tSegment=30\n32\tPipingSystemType\tName=湿式消防系统\n"
        + "40\tFamily\tName=喷头\tCategory=OST_Sprinklers\n41\tFamilySymbol\tName=下喷\tFamily=40\n";

    [Fact]
    public void UBypassJoinsTheTwoPickedPipesOverTheLevelHeight()
    {
        var m = TestModel.Of(Types + "33\tPipe\tType=31\tLevel=2\tCurve=L(5000,0,3600;0,0,3600)\t@RBS_PIPING_SYSTEM_TYPE_PARAM:E=32\n"
            + "34\tPipe\tType=31\tLevel=2\tCurve=L(6000,0,3600;11000,0,3600)\t@RBS_PIPING_SYSTEM_TYPE_PARAM:E=32\n");
        TestModel.Pick(new[] { 33 }, new[] { 34 });
        Assert.Equal(Result.Succeeded, m.Run(new NorviRen.cmd713()));
        var added = new FilteredElementCollector(m.Doc).OfClass(typeof(Pipe)).Cast<Pipe>().Where(p => p.Id.IntegerValue > 34).ToList();
        Assert.Equal(new[] { "2500,0,3600 2500,0,7200", "2500,0,7200 8500,0,7200", "8500,0,7200 8500,0,3600" },
            added.Select(p => { var c = ((LocationCurve)p.Location).Curve; return ModelFile.Point(c.GetEndPoint(0)) + " " + ModelFile.Point(c.GetEndPoint(1)); }));
        Assert.All(added, p => Assert.Equal(32, p.get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM).AsElementId().IntegerValue));
        Assert.Equal(4, new FilteredElementCollector(m.Doc).OfCategory(BuiltInCategory.OST_PipeFitting).WhereElementIsNotElementType().Count());
    }

    [Fact]
    public void UBypassNeedsASegmentInTheRoutingOfTheFirstPipe()
    {
        var m = TestModel.Of(Types + "35\tPipeType\tName=无分段\n33\tPipe\tType=35\tLevel=2\tCurve=L(5000,0,3600;0,0,3600)\n"
            + "34\tPipe\tType=31\tLevel=2\tCurve=L(6000,0,3600;11000,0,3600)\n");
        TestModel.Pick(new[] { 33 }, new[] { 34 });
        Assert.Equal(Result.Failed, m.Run(new NorviRen.cmd713()));
        TestModel.Pick(new[] { 33 });
        Assert.Equal(Result.Failed, m.Run(new NorviRen.cmd713()));   // the second pick cancelled
        Assert.Equal(2, new FilteredElementCollector(m.Doc).OfClass(typeof(Pipe)).Count());
    }

    // imports the pipe trees into a model of Types from a file in a new folder, and gives the folder
    static TestModel Import(string trees, out string dir)
    {
        OTSetting.mConfigFilePath = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".ini");
        dir = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString());
        Directory.CreateDirectory(dir);
        string file = Path.Combine(dir, "喷淋.Glsw");
        File.WriteAllText(file, "<Model Version=\"F1\" status=\"0\"><InsertPoint InsertPosition=\"1000,1000,0\"/><PLPipes>" + trees + "</PLPipes></Model>");
        var m = TestModel.Of(Types);
        m.UIApp.ActiveAddInId = new AddInId(System.Guid.NewGuid());
        string message = "";
        using (new Dialogs(f =>
        {
            if (f is FormDWT2RevitPenlin)
            {
                TestModel.Controls<CheckBox>(f).First().Checked = false;   // the insert point by coordinates
                TestModel.Press(f, "确定");
            }
            else if (!TestModel.OpenFile(f, file))
                f.Close();
        }))
            Assert.Equal(Result.Succeeded, new NorviRen.SprinklerPipeImportCommand().Import(m.CommandData, ref message));
        File.Delete(OTSetting.mConfigFilePath);
        return m;
    }

    static IEnumerable<string> Pipes(TestModel m) => new FilteredElementCollector(m.Doc).OfClass(typeof(Pipe)).Cast<Pipe>()
        .Select(p => { var c = ((LocationCurve)p.Location).Curve; return ModelFile.Point(c.GetEndPoint(0)) + " " + ModelFile.Point(c.GetEndPoint(1)) + " " + ModelFile.Mm(p.Diameter); });

    [Fact]
    public void SprinklerImportBuildsThePipeTreesOfTheFileAndLogsWhatItCouldNotJoin()
    {
        string dir;
        var m = Import("<Tree><P Index=\"0\" SPt=\"1000,1000,0\" EPt=\"4000,1000,0\" Size=\"100\" PI=\"-1\" SI=\"1\" HT=\"0\" HP=\"4000,1000,0\"/>"
            + "<P Index=\"1\" SPt=\"4000,1000,0\" EPt=\"4000,3000,0\" Size=\"50\" PI=\"0\" SI=\"\" HT=\"-1\" HP=\"4000,3000,0\"/></Tree>"
            + "<Tree><P Index=\"0\" SPt=\"0,5000,0\" EPt=\"3000,5000,0\" Size=\"80\" PI=\"-1\" SI=\"7\" HT=\"0\" HP=\"3000,5000,0\"/></Tree>", out dir);
        Assert.Equal(new[] { "0,0,6600 3000,0,6600 100", "3000,0,6600 3000,2000,6600 50", "3000,2000,6600 3000,2000,6400 25", "-1000,4000,6600 2000,4000,6600 80" }, Pipes(m));
        var sprinkler = new FilteredElementCollector(m.Doc).OfCategory(BuiltInCategory.OST_Sprinklers).WhereElementIsNotElementType().Cast<FamilyInstance>().Single();
        Assert.Equal("3000,2000,6400", ModelFile.Point(((LocationPoint)sprinkler.Location).Point));
        Assert.Equal(2, new FilteredElementCollector(m.Doc).OfCategory(BuiltInCategory.OST_PipeFitting).WhereElementIsNotElementType().Count());
        Assert.Equal("0", SharedParameterTool.GetMarkFromProjectInfo(m.Doc));   // made without the sprinkler licence: not to be saved
        Assert.Contains("错误的管道树号:1", File.ReadAllText(Path.Combine(dir, "喷淋翻模报告.log")));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void SprinklerImportBuildsAPipeShorterThanTwoFeet()
    {
        string dir;
        var m = Import("<Tree><P Index=\"0\" SPt=\"1000,1000,0\" EPt=\"1500,1000,0\" Size=\"100\" PI=\"-1\" SI=\"\" HT=\"0\" HP=\"1500,1000,0\"/></Tree>", out dir);
        Assert.Equal(new[] { "0,0,6600 500,0,6600 100" }, Pipes(m));   // 500 mm long
        Directory.Delete(dir, true);
    }

    [Fact]
    public void SystemColoursGoToNewMaterialsOfTheChosenSystemsAndToViewFilters()
    {
        var m = TestModel.Of(Types.Replace("Name=湿式消防系统", "Name=湿式消防系统\tMaterial=51\tClassification=FireProtectWet")
            + "50\tFillPatternElement\tName=实体填充\tSolid=True\n51\tMaterial\tName=管道\tColor=128,128,128\n52\tMaterial\tName=风管\tColor=128,128,128\n"
            + "53\tMechanicalSystemType\tName=送风\tMaterial=52\tClassification=SupplyAir\n54\tMechanicalSystemType\tName=回风\tMaterial=52\tClassification=ReturnAir\n"
            + "60\tDuct\tLevel=1\tCurve=L(0,0,2500;4000,0,2500)\t@RBS_SYSTEM_NAME_PARAM:S=送风 1\n61\tDuct\tLevel=1\tCurve=L(0,2000,2500;4000,2000,2500)\t@RBS_SYSTEM_NAME_PARAM:S=回风 1\n");
        var command = new SystemManagerRevise.Command
        {
            Document = m.Doc,
            NewMaterialNameColor = new Dictionary<string, Color>(),
            pipedatas = new List<SystemManagerRevise.PipeDate> { new SystemManagerRevise.PipeDate { Name = "湿式消防系统", CutScheme = "实体", Red = 255, CutGreen = 200, BackgroudcutBlue = 100 } },
            mechdatas = new List<SystemManagerRevise.MechData> { new SystemManagerRevise.MechData { Name = "送风", CutScheme = "无", Blue = 255 }, new SystemManagerRevise.MechData { Name = "回风", CutScheme = "无", Green = 255 } },
            getPipeSeleClassification = new List<int> { (int)MEPSystemClassification.FireProtectWet },
            getDuctSeleClassification = new List<int> { (int)MEPSystemClassification.SupplyAir },   // not the return air
        };
        command.creat();
        command.CreatMechParameterFilter(m.Doc);
        command.CreatPipeParameterFilter(m.Doc);
        System.Func<int, Material> materialOf = id => (Material)m.Doc.GetElement(((MEPSystemType)m.Doc.GetElement(new ElementId(id))).GetMaterialId());
        Material pipe = materialOf(32), supply = materialOf(53);
        Assert.Equal(("管道_已更改", 255, 50), (pipe.Name, (int)pipe.Color.Red, pipe.CutForegroundPatternId.IntegerValue));
        Assert.Equal((200, 100), ((int)pipe.SurfaceForegroundPatternColor.Green, (int)pipe.SurfaceBackgroundPatternColor.Blue));
        Assert.Equal(("风管_已更改", 255), (supply.Name, (int)supply.Color.Blue));
        Assert.Equal("风管", materialOf(54).Name);
        Assert.Equal(128, materialOf(54).Color.Blue);
        Assert.Equal(new[] { "送风模型_0_0_255", "回风模型_0_255_0", "湿式消防系统模型_255_0_0" },
            new FilteredElementCollector(m.Doc).OfClass(typeof(ParameterFilterElement)).Select(f => f.Name));
        var supplyFilter = new FilteredElementCollector(m.Doc).OfClass(typeof(ParameterFilterElement)).Cast<ParameterFilterElement>().First().GetElementFilter();
        Assert.Equal(new[] { 60 }, new[] { 60, 61 }.Where(id => supplyFilter.PassesFilter(m.Doc, new ElementId(id))));   // only the ducts of its own system
    }
}
