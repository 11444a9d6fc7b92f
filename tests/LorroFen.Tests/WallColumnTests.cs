using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GenerateColumn;
using Xunit;

public class WallColumnTests
{
    // a room of four walls with a wall across its middle (T at both ends) and a free-standing wall crossing that one
    const string Walls = "1\tLevel\tName=标高 1\tElevation=0\n3\tViewPlan\tName=标高 1\tLevel=1\n5\tWallType\tName=砌块墙 200\tWidth=200\n"
        + "11\tWall\tType=5\tLevel=1\tCurve=L(0,0,0;6000,0,0)\t@WALL_USER_HEIGHT_PARAM:L=3000\n12\tWall\tType=5\tLevel=1\tCurve=L(6000,4000,0;6000,0,0)\t@WALL_USER_HEIGHT_PARAM:L=3000\n"
        + "13\tWall\tType=5\tLevel=1\tCurve=L(6000,4000,0;0,4000,0)\t@WALL_USER_HEIGHT_PARAM:L=3000\n14\tWall\tType=5\tLevel=1\tCurve=L(0,4000,0;0,0,0)\t@WALL_USER_HEIGHT_PARAM:L=3000\n"
        + "15\tWall\tType=5\tLevel=1\tCurve=L(3000,0,0;3000,4000,0)\t@WALL_USER_HEIGHT_PARAM:L=3000\n16\tWall\tType=5\tLevel=1\tCurve=L(1500,2000,0;4500,2000,0)\t@WALL_USER_HEIGHT_PARAM:L=3000\n";

    /// <summary>Ticks every level and wall type and the given cases of the dialog, then confirms it.</summary>
    static void Confirm(Form form, params string[] cases)
    {
        var dialog = (Form1)form;
        foreach (CheckBox box in TestModel.Controls<CheckBox>(form)) box.Checked = box.Parent == dialog.panel1 || box.Parent == dialog.panel2 || cases.Contains(box.Text);
        TestModel.Press(form, "确定");
    }

    /// <summary>Shows the dialog as the command does, then runs what Execute runs behind the licence check with the given generators; gives the columns (family, point).</summary>
    static List<string> Generate(TestModel m, Action<Form1> answer, Action<WallColumnGenerator, Form1> generate)
    {
        var cmd = new WallColumnGenerator();
        typeof(WallColumnGenerator).GetField("doc", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, m.Doc);
        Form1 form = null;
        using (new Dialogs(f => answer(form = (Form1)f)))
            cmd.makeWallInfoShow();
        Assert.True(form.tagSure);
        cmd.getColumnFamilySymbols();
        m.Make(d =>
        {
            if (form.radioButton3.Checked) cmd.modifyWallInfoList();
            cmd.getUserSetting();
            cmd.getWallsIds();
            generate(cmd, form);
            cmd.flipColumn(cmd.columnFlipedList);
            cmd.connectColumnWall((IList<FamilyInstance>)typeof(WallColumnGenerator).GetField("connectColumns", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cmd));
            return 0;
        });
        return new FilteredElementCollector(m.Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
            .Select(c => c.Symbol.FamilyName + " " + ModelFile.Point(((LocationPoint)c.Location).Point)).OrderBy(s => s).ToList();
    }

    [Fact]
    public void TheDialogComesBeforeTheLicenceCheckThatStopsTheCommand()
    {
        var m = TestModel.Of(Walls);
        var shown = new List<string>();
        using (new Dialogs(f => { shown.Add(f.Text); if (f is Form1) Confirm(f, "墙体相交处（L、T、十字）"); else f.Close(); }))
            Assert.Equal(Result.Failed, m.Run(new WallColumnGenerator()));
        Assert.Equal("生成构造柱", shown.First());
        Assert.Empty(new FilteredElementCollector(m.Doc).OfClass(typeof(FamilyInstance)));
    }

    [Fact]
    public void ColumnsStandAtTheJunctionsAndFreeEndsOfTheTickedWalls()
    {
        var m = TestModel.Of(Walls);
        var columns = Generate(m, f => Confirm(f, "墙体相交处（L、T、十字）", "墙体端部"), (cmd, f) =>
        {
            cmd.generateForShiShapeIntersectWall();
            cmd.generateForTShapeIntersectWall();
            cmd.generateForLShapeIntersectWall();
            cmd.generateForLonelyWall();
        });
        // one column a corner, however its walls run; free ends only at the free-standing wall, half a column (100) inside it
        Assert.Equal(new[] { "构造柱-L字型 0,0,0", "构造柱-L字型 0,4000,0", "构造柱-L字型 6000,0,0", "构造柱-L字型 6000,4000,0", "构造柱-T字型 3000,0,0", "构造柱-T字型 3000,4000,0",
            "构造柱-十字型 3000,2000,0", "构造柱-单侧 1600,2000,0", "构造柱-单侧 4400,2000,0" }, columns);
        var column = new FilteredElementCollector(m.Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().First(c => c.Symbol.FamilyName == "构造柱-单侧");
        Assert.Equal(new[] { 3000.0, 200, 60 }, new[] { column.LookupParameter("构造柱高度"), column.LookupParameter("构造柱长度"), column.Symbol.LookupParameter("马牙槎进深") }.Select(p => System.Math.Round(p.AsDouble() * 304.8, 6)));
        Assert.True(JoinGeometryUtils.AreElementsJoined(m.Doc, column, m.Doc.GetElement(new ElementId(16))));
    }

    [Fact]
    public void ColumnsOfARoomTurnedOffTheAxesAreFlippedAsInTheUprightRoom()
    {
        // the room with wall 11 run backwards (its T column is flipped), upright and turned 30° about the origin, where the
        // cross products of the walls' directions are ±1 only up to rounding: each L and T column is flipped as its upright twin
        var flips = new[] { 0, 30.0 }.Select(degrees =>
        {
            var turn = Transform.CreateRotation(XYZ.BasisZ, degrees * System.Math.PI / 180);
            var m = TestModel.Of(System.Text.RegularExpressions.Regex.Replace(Walls.Replace("L(0,0,0;6000,0,0)", "L(6000,0,0;0,0,0)"), @"(\d+),(\d+),0", p => ModelFile.Point(turn.OfPoint(new XYZ(double.Parse(p.Groups[1].Value), double.Parse(p.Groups[2].Value), 0) / 304.8))));
            Generate(m, f => Confirm(f, "墙体相交处（L、T、十字）"), (cmd, f) => { cmd.generateForTShapeIntersectWall(); cmd.generateForLShapeIntersectWall(); });
            return new FilteredElementCollector(m.Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().OrderBy(c => c.Id.IntegerValue)
                .Select(c => c.Symbol.FamilyName + " " + c.Host.Id + " " + c.FacingFlipped + " " + c.HandFlipped).ToList();
        }).ToList();
        Assert.Equal(6, flips[0].Count);
        Assert.Equal(flips[0], flips[1]);
    }

    [Fact]
    public void ALongWallOfATickedLevelGetsAColumnInTheMiddleOfEachLongGap()
    {
        var m = TestModel.Of("1\tLevel\tName=标高 1\tElevation=0\n2\tLevel\tName=标高 2\tElevation=3000\n3\tViewPlan\tName=标高 1\tLevel=1\n5\tWallType\tName=砌块墙 200\tWidth=200\n"
            + "11\tWall\tType=5\tLevel=2\tCurve=L(0,0,3000;8000,0,3000)\n12\tWall\tType=5\tLevel=1\tCurve=L(0,0,0;8000,0,0)\n13\tWall\tType=5\tLevel=1\tCurve=L(2000,-1000,0;2000,1000,0)\n");
        var columns = Generate(m, f =>
        {
            Assert.Equal(new[] { "标高 1", "标高 2" }, f.panel1.Controls.OfType<CheckBox>().Select(c => c.Text));   // the levels in the order of their height
            f.panel1.Controls.OfType<CheckBox>().First().Checked = true;
            f.panel2.Controls.OfType<CheckBox>().Single().Checked = true;
            f.textBox1.Text = "5";
            TestModel.Press(f, "确定");
        }, (cmd, f) => cmd.generateForLongWalls(System.Convert.ToDouble(f.textBox1.Text)));
        // the 6 m from the crossing wall to the end is longer than 5 m; the 2 m before it and the wall on 标高 2 get none
        Assert.Equal(new[] { "构造柱-一字型 5000,0,0" }, columns);
    }
}
