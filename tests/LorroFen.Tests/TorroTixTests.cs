using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TorroTix;
using Xunit;

public class TorroTixTests
{
    const string Model = "1\tLevel\tName=标高 1\tElevation=0\n2\tLevel\tName=标高 2\tElevation=3000\n3\tViewPlan\tName=标高 1\tLevel=1\tActive=True\n"
        + "5\tCADLinkType\tName=结构.dwg\tPath=/tmp/结构.dwg\n6\tImportInstance\tType=5\tView=3\tLinked=True\n";
    const string Binding = "0\tBinding\tName=检查偏差\tType=Length\tKind=Instance\tCategories=OST_Walls\n";

    static T F<T>(object form, string name) => (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

    /// <summary>Runs the message loop, as the host does, until the form is closed (at most a second while it stays).</summary>
    static void Pump(Form form)
    {
        for (int i = 0; i < 50 && !form.IsDisposed; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
    }

    /// <summary>Answers the form under test with the action and closes every message box, keeping its text.</summary>
    static Dialogs Answer<TForm>(List<string> messages, Action<TForm> action) where TForm : Form =>
        new Dialogs(f => { if (f is TForm t) action(t); else { messages.Add(TestModel.MessageText(f) ?? f.GetType().Name + ":" + f.Text); f.Close(); } });

    static ModalLessEventWrap Wrap(TestModel m) => new ModalLessEventWrap { UIApplication = m.UIApp };

    [Fact]
    public void ModelCheckShowsItsFormAndOkPassesTheRefusedLicenceWithoutTheSearch()
    {
        var m = TestModel.Of(Model + Binding);
        var messages = new List<string>();
        FormCheckModel form = null;
        using (Answer<FormCheckModel>(messages, f =>
        {
            form = f;
            F<TextBox>(f, "textBox_upLevelValue").Text = "3000";
            TestModel.Press(f, "确定");
        }))
        {
            Assert.Equal(Result.Succeeded, m.Run(new CommandCheckModel()));
            for (int i = 0; form == null && i < 500; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
            Pump(form);
        }
        Assert.Equal(new[] { "未找到可用单机或网络授权" }, messages);   // the licence service's refusal; the check of earlier results is skipped
        Assert.Equal(DialogResult.OK, form.DialogResult);
        Assert.True(form.IsDisposed);
    }

    [Fact]
    public void ModelCheckStopsOutsideFloorPlansAndWithoutItsParameters()
    {
        var messages = new List<string>();
        string message = "";
        using (Answer<FormCheckModel>(messages, f => { }))
        {
            Assert.Equal(Result.Failed, TestModel.Of(Model).Run(new CommandCheckModel()));
            var m = TestModel.Of(Model + Binding + "7\tView3D\tName={三维}\tActive=True\n");
            Assert.Equal(Result.Failed, new CommandCheckModel().Execute(m.CommandData, ref message, new ElementSet()));
        }
        Assert.Equal(new[] { "缺乏设置检查模型功能的必要参数，请重新加载建模大师族库中参数文件 里的共享参数!" }, messages);
        Assert.Equal("检查模型均需在平面视图操作", message);
    }

    [Fact]
    public void ModelCheckKeepsItsFormOpenWhileTheUpperOffsetIsNotANumber()
    {
        var m = TestModel.Of(Model + Binding);
        var form = new FormCheckModel { ActiveDoc = m.Doc, UIDoc = m.UIApp.ActiveUIDocument };
        form.Show();
        TestModel.Press(form, "确定");
        Assert.False(form.IsDisposed);
        Assert.Equal(new[] { "标高 1", "标高 2" }, F<ComboBox>(form, "comboBox_DownLevel").Items.Cast<string>());
        form.Close();
    }

    [Fact]
    public void BeamFormKeepsItsSettingsAndStopsWithoutTheLevelFile()
    {
        var m = TestModel.Of(Model);
        StruParas.Instance.Levels = new FilteredElementCollector(m.Doc).OfClass(typeof(Level)).Cast<Level>().ToArray();
        var form = new FormBeam { ActiveDoc = m.Doc, ModalLessEventWrap = Wrap(m) };
        var messages = new List<string>();
        using (Answer<FormBeam>(messages, f => { }))
        {
            form.Show();
            F<Button>(form, "button_Add").PerformClick();
            F<TextBox>(form, "textBox_LLSize").Text = "600,400";
            F<Button>(form, "button_OK").PerformClick();
            Pump(form);
        }
        // "CAD图纸文件已丢失" stops it before the level file's check (Mono drops that box when a form's load failed earlier in the run)
        Assert.All(messages, t => Assert.Equal("CAD图纸文件已丢失，请重新加载！", t));
        Assert.Equal(400, StruParas.Instance.SizeLength);
        Assert.Equal(600, StruParas.Instance.SizeWidth);
        Assert.Equal("f标高 1", StruParas.Instance.LevelHeightCols.Single()[StruParas.TagTextKey]);
        Assert.Equal(2, F<SourceGrid.Grid>(form, "m_grid").RowsCount);
        form.Dispose();
    }

    [Fact]
    public void BeamFormAsksForNumbersAfterItsFieldsAreCleared()
    {
        var m = TestModel.Of(Model);
        var form = new FormBeam { ActiveDoc = m.Doc, ModalLessEventWrap = Wrap(m) };
        var messages = new List<string>();
        using (Answer<FormBeam>(messages, f => { }))
        {
            form.Show();
            Application.DoEvents();   // what an earlier test's form left in the queue would close the next box
            F<Button>(form, "button_ClearLayer").PerformClick();
            F<Button>(form, "button_OK").PerformClick();
            Pump(form);
        }
        Assert.Equal(new[] { "参数格式不正确，请输入数字。" }, messages);
        Assert.False(form.IsDisposed);
        form.Dispose();
    }

    [Fact]
    public void StructureFormNeedsAGridLayerThenStopsAtTheDrawingCheck()
    {
        var m = TestModel.Of(Model);
        var form = new FormStru { ActiveDoc = m.Doc, ModalLessEventWrap = Wrap(m) };
        var messages = new List<string>();
        using (Answer<FormStru>(messages, f => { }))
        {
            form.Show();
            F<TextBox>(form, "textBox_GridLayer").Text = "";
            TestModel.Press(form, "确定");
            Pump(form);
            Assert.Equal(new[] { "轴网图层设置不能为空" }, messages);
            F<TextBox>(form, "textBox_GridLayer").Text = "轴网";
            // the drawing helper's check finds no revitdllmanager.dll; the error log's folder D:\test is not there either, and the form comes back
            TestModel.Press(form, "确定");
            Assert.True(form.Visible);
        }
        Assert.Empty(new FilteredElementCollector(m.Doc).OfCategory(BuiltInCategory.OST_StructuralFraming).ToElements());
        form.Dispose();
    }

    [Fact]
    public void StructureFormDeletesTheOneRowOfASelectedCell()
    {
        var m = TestModel.Of(Model);
        var form = new FormStru { ActiveDoc = m.Doc, ModalLessEventWrap = Wrap(m) };
        using (new Dialogs(f => { if (!(f is FormStru)) TestModel.Press(f, "OK"); }))
        {
            form.Show();
            Application.DoEvents();   // what an earlier test's form left in the queue would close the next box
            var grid = F<SourceGrid.Grid>(form, "m_grid");
            grid.RowsCount = 3;
            grid.ClearSelection();
            ((DataGridView)grid).Rows[0].Cells[0].Selected = true;
            F<Button>(form, "button_del").PerformClick();
            Assert.Equal(2, grid.RowsCount);
        }
        form.Dispose();
    }

    /// <summary>Types a layer into the form's box, then starts the box's layer pick and cancels it (no pick is given: Esc).</summary>
    static void CancelledLayerPickKeepsTheTypedLayer<TForm>(TForm form, string box, string button, string typed) where TForm : Form
    {
        using (Answer<TForm>(new List<string>(), f => { }))
        {
            form.Show();
            F<TextBox>(form, box).Text = typed;
            F<Button>(form, button).PerformClick();
            Application.DoEvents();   // the hiding and showing around the pick, which would close the next test's box
            Assert.Equal(typed, F<TextBox>(form, box).Text);
            Assert.True(form.Visible);
        }
        form.Dispose();
    }

    [Fact]
    public void StructureFormKeepsTheTypedGridLayerWhenTheLayerPickIsCancelled()
    {
        var m = TestModel.Of(Model);
        CancelledLayerPickKeepsTheTypedLayer(new FormStru { ActiveDoc = m.Doc, ModalLessEventWrap = Wrap(m) }, "textBox_GridLayer", "button_GridLayer", "轴网");
    }

    [Fact]
    public void TextFormKeepsTheTypedLayerWhenTheLayerPickIsCancelled()
    {
        var m = TestModel.Of(Model);
        CancelledLayerPickKeepsTheTypedLayer(new FormText { ActiveDoc = m.Doc, ModalLessEventWrap = Wrap(m) }, "textBox_TextLayer", "button_SelLayer", "文字");
    }

    [Fact]
    public void TextFormSavesItsChoiceThenStopsAtTheDrawingCheck()
    {
        var m = TestModel.Of(Model);
        var form = new FormText { ActiveDoc = m.Doc, ModalLessEventWrap = Wrap(m) };
        var messages = new List<string>();
        File.Delete("TextConfig.xml");
        using (Answer<FormText>(messages, f => { }))
        {
            form.Show();
            Assert.Null(F<List<string>>(form, "m_HideLayers"));   // loading the layers stopped at the drawing helper's check
            F<TextBox>(form, "textBox_TextLayer").Text = "文字";
            F<Button>(form, "button_GenRevitModel").PerformClick();
            Pump(form);
        }
        Assert.Contains("<TextLayer>文字</TextLayer>", File.ReadAllText("TextConfig.xml"));
        Assert.True(F<Button>(form, "btn_Close").Enabled);
        Assert.Empty(new FilteredElementCollector(m.Doc).OfClass(typeof(TextNote)).ToElements());
        form.Dispose();
        File.Delete("TextConfig.xml");
    }

    [Fact]
    public void TextFormGeneratesNothingWithoutADrawingInTheView()
    {
        var m = TestModel.Of(Model.Substring(0, Model.IndexOf("5\tCADLinkType")));
        var form = new FormText { ActiveDoc = m.Doc, ModalLessEventWrap = Wrap(m) };
        using (Answer<FormText>(new List<string>(), f => { }))
        {
            form.Show();
            F<TextBox>(form, "textBox_TextLayer").Text = "文字";
            F<Button>(form, "button_GenRevitModel").PerformClick();
            Pump(form);
        }
        Assert.True(F<Button>(form, "btn_Close").Enabled);
        Assert.Empty(new FilteredElementCollector(m.Doc).OfClass(typeof(TextNote)).ToElements());
        form.Dispose();
    }

    [Fact]
    public void CableTrayFormNeedsALineLayerThenStopsAtTheDrawingCheck()
    {
        var m = TestModel.Of(Model);
        var form = new FormCableTraySystem { ActiveDoc = m.Doc, ModalLessEventWrap = Wrap(m) };
        var messages = new List<string>();
        using (Answer<FormCableTraySystem>(messages, f => { }))
        {
            form.Show();
            Assert.Equal(new[] { "标高 1", "标高 2" }, F<ComboBox>(form, "comboBox_Level").Items.Cast<string>());
            F<TextBox>(form, "textBox_CableLayer").Text = "";
            F<Button>(form, "button_GenRevitModel").PerformClick();
            F<TextBox>(form, "textBox_CableLayer").Text = "12";
            F<Button>(form, "button_GenRevitModel").PerformClick();
            Pump(form);
        }
        Assert.Equal("应包含CAD图层带有线的桥架。", messages[0]);
        Assert.Contains("revitdllmanager.dll", messages[1]);
        Assert.True(form.IsDisposed);
        Assert.Empty(new FilteredElementCollector(m.Doc).OfCategory(BuiltInCategory.OST_CableTray).ToElements());
    }

    [Fact]
    public void CableTrayFormAsksForNumbersWhenTheHeightIsEmpty()
    {
        var m = TestModel.Of(Model);
        var form = new FormCableTraySystem { ActiveDoc = m.Doc, ModalLessEventWrap = Wrap(m) };
        var messages = new List<string>();
        using (Answer<FormCableTraySystem>(messages, f => { }))
        {
            form.Show();
            Application.DoEvents();   // what an earlier test's form left in the queue would close the next box
            F<TextBox>(form, "textBox_CableTrayDefaultHeight").Text = "";
            F<Button>(form, "button_GenRevitModel").PerformClick();
            Pump(form);
        }
        Assert.Equal(new[] { "桥架高度、宽度应为整数，级联距离应为数字。" }, messages);
        Assert.False(form.IsDisposed);
        Assert.Empty(new FilteredElementCollector(m.Doc).OfCategory(BuiltInCategory.OST_CableTray).ToElements());
        form.Dispose();
    }
}
