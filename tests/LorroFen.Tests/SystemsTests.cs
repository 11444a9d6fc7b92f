using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Xunit;

public class SystemsTests
{
    static TestModel ModelWithSystems()
    {
        return TestModel.Of("1\tLevel\tName=标高 1\tElevation=0\n2\tFamily\tName=喷头\tCategory=OST_Sprinklers\n3\tFamilySymbol\tName=K80\tFamily=2\n"
            + "4\tFamilyInstance\tSymbol=3\tLevel=1\tPoint=1000,0,2800\n5\tFamilyInstance\tSymbol=3\tLevel=1\tPoint=4000,0,2800\n6\tPipe\tLevel=1\tCurve=L(1000,0,3000;4000,0,3000)\n"
            + "7\tFamily\tName=烟感\tCategory=OST_FireAlarmDevices\n8\tFamilySymbol\tName=点型\tFamily=7\n9\tFamilyInstance\tSymbol=8\tLevel=1\tPoint=0,0,2900\n");
    }

    static string Run(IExternalCommand command, TestModel m)
    {
        string message = "";
        Assert.Equal(Result.Succeeded, command.Execute(m.CommandData, ref message, new ElementSet()));
        return message;
    }

    [Fact]
    public void SystemWrappersReportTheElementsOfTheirSystem()
    {
        var m = ModelWithSystems();
        Assert.Equal("喷淋系统：喷头 2，管道 1", Run(new NorviRen.Plumbing.CreateSprinklingSystem(), m));
        Assert.Equal("给水系统：管道 1", Run(new NorviRen.Plumbing.CreateWaterSupplySystem(), m));
        Assert.Equal("排水系统：管道 1", Run(new NorviRen.Plumbing.DrainageSystem(), m));
        Assert.Equal("电消防系统：火警设备 1", Run(new NorviRen.Electrical.CreateFireControlSystem(), m));
        Assert.Equal("供电系统：模型中没有该系统的构件", Run(new NorviRen.Electrical.CreatePowerSupplySystem(), m));
    }

    [Fact]
    public void MeasuringReportsThePolylineThroughThePointsPickedUntilEsc()
    {
        var m = ModelWithSystems();
        foreach (var p in new[] { XYZ.Zero, new XYZ(TestModel.Mm(3000), 0, 0), new XYZ(TestModel.Mm(3000), TestModel.Mm(4000), 0) })
            HostPicks.Points.Enqueue(p);
        Assert.Equal("3 个点，折线总长 7000 mm", Run(new NorviRen.Architecture.MeasureMultiPointLen(), m));
        Assert.Equal(new[] { "多点测量: 3 个点，折线总长 7000 mm" }, m.TaskDialogs);

        HostPicks.Points.Enqueue(XYZ.Zero);   // one point makes no length
        string message = "";
        Assert.Equal(Result.Cancelled, new MiraDor.Architecture.MeasureMultiPointLen().Execute(m.CommandData, ref message, new ElementSet()));
        Assert.Single(m.TaskDialogs);
    }

    [Fact]
    public void GlobalWrappersStopAtTheDrawingLicenceCheck()
    {
        var m = ModelWithSystems();
        HostPicks.Points.Enqueue(XYZ.Zero);
        HostPicks.Points.Enqueue(XYZ.BasisX);
        using (new Dialogs())
            foreach (IExternalCommand command in new IExternalCommand[] { new CreateFireControlSystem(), new CreatePowerSupplySystem(), new CreateSprinklingSystem(),
                new CreateWaterSupplySystem(), new DrainageSystem(), new MeasureMultiPointLen() })
            {
                string message = "";
                Assert.Equal(Result.Failed, command.Execute(m.CommandData, ref message, new ElementSet()));
                Assert.Equal("", message);
            }
        Assert.Equal(6, m.TaskDialogs.FindAll(d => d.StartsWith("授权检查")).Count);
        Assert.Equal(2, HostPicks.Points.Count);
    }
}
