using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FamilyExplorer;
using RevitUtils;
using Xunit;

public class ExplorerTests : IDisposable
{
    readonly string library = Path.Combine(Path.GetTempPath(), "library-" + Guid.NewGuid().ToString("N"));
    readonly Document project;
    readonly FormMain form;

    public ExplorerTests()
    {
        Directory.CreateDirectory(library);
        foreach (string name in new[] { "椅子", "桌子" })
            File.WriteAllText(Path.Combine(library, name + ".rfa"), "RevitStandIn 2018 family OST_Furniture\n0\tFamilyParameter\tName=宽度\tType=Length\tInstance=0\n0\tFamilyType\tName=标准\t@宽度=600\n");

        form = Open(library, out project);
    }

    /// <summary>The explorer shown as its start command shows it, on a new project, with the library folder in the settings.</summary>
    internal static FormMain Open(string library, out Document project)
    {
        TestServer.WriteSettings(TestServer.Server.Url, library);
        var app = new Autodesk.Revit.ApplicationServices.Application();
        project = app.NewProjectDocument(UnitSystem.Metric);
        var uiApp = new UIApplication(app);
        uiApp.Activate(project);
        RevitTools.RevitUIApp = uiApp;
        TaskDialog.Answer = d => TaskDialogResult.Ok;
        string message = "";
        var form = new FormMain(new ExternalCommandData(uiApp), ref message, new ElementSet());
        form.Show();
        return form;
    }

    public void Dispose()
    {
        form.Dispose();
        Directory.Delete(library, true);
    }

    object Call(string handler, params object[] args) => Private.Call(form, handler, args);

    T Field<T>(string name) => Private.Field<T>(form, name);

    [Fact]
    public void ALocalFolderIsBrowsedAndItsFamilyLoadedIntoTheProject()
    {
        var tree = Field<TreeView>("tvExploer");
        var list = Field<ListView>("lvSearchResult");
        TreeNode folder = tree.Nodes[0].Nodes.Cast<TreeNode>().Single();
        Assert.Equal(library, folder.Tag);

        tree.SelectedNode = folder;
        Call("tvExploer_AfterSelect", tree, new TreeViewEventArgs(folder));
        Assert.Equal(new[] { "椅子", "桌子" }.OrderBy(t => t), list.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(t => t));

        Assert.NotEqual(IntPtr.Zero, list.Handle);   // a list view selects only once it has its window
        list.Items.Cast<ListViewItem>().Single(i => i.Text == "椅子").Selected = true;
        Assert.Single(list.SelectedItems);
        Call("btnLoadToProject_Click", form, EventArgs.Empty);

        var family = new FilteredElementCollector(project).OfClass(typeof(Family)).Cast<Family>().Single();
        Assert.Equal("椅子", family.Name);
        Assert.Equal("标准", FamilyTools.GetFamilySymbolsFromFamily(family).Single().Name);
    }

    TreeNode Browse()
    {
        var tree = Field<TreeView>("tvExploer");
        TreeNode folder = tree.Nodes[0].Nodes.Cast<TreeNode>().Single();
        tree.SelectedNode = folder;
        Call("tvExploer_AfterSelect", tree, new TreeViewEventArgs(folder));
        return folder;
    }

    [Fact]
    public void LocalSearchListsOnlyTheFamiliesWhoseNameHasTheKeyWord()
    {
        TreeNode folder = Browse();
        Call("RefreshTree", "椅", folder);
        Assert.Equal(new[] { "椅子" }, Field<ListView>("lvSearchResult").Items.Cast<ListViewItem>().Select(i => i.Text));
    }

    [Fact]
    public void RenamingALocalFamilyMovesItsFileAndAnEmptyNameIsRefused()
    {
        Browse();
        var list = Field<ListView>("lvSearchResult");
        int index = list.Items.Cast<ListViewItem>().Single(i => i.Text == "椅子").Index;
        File.WriteAllText(Path.Combine(library, "椅子.png"), "");

        var refused = new LabelEditEventArgs(index, "");
        Call("lvSearchResult_AfterLabelEdit", list, refused);
        Assert.True(refused.CancelEdit);
        Assert.True(File.Exists(Path.Combine(library, "椅子.rfa")));

        Call("lvSearchResult_AfterLabelEdit", list, new LabelEditEventArgs(index, "座椅"));
        Assert.True(File.Exists(Path.Combine(library, "座椅.rfa")));
        Assert.True(File.Exists(Path.Combine(library, "座椅.png")));
        Assert.False(File.Exists(Path.Combine(library, "椅子.rfa")));
    }

    [Fact]
    public void RemovingALocalFolderForgetsItAndKeepsItOnDisk()
    {
        var tree = Field<TreeView>("tvExploer");
        tree.SelectedNode = Browse();
        Call("miRemoveLocalDirectory_Click", form, EventArgs.Empty);
        Assert.Empty(tree.Nodes[0].Nodes);
        Assert.Empty(DirectoryService.GetAllDirectories());
        Assert.True(Directory.Exists(library));
    }

    ListView Select(string name)
    {
        Browse();
        var list = Field<ListView>("lvSearchResult");
        Assert.NotEqual(IntPtr.Zero, list.Handle);
        list.Items.Cast<ListViewItem>().Single(i => i.Text == name).Selected = true;
        return list;
    }

    [Fact]
    public void PreviewShowsTheTypesAndOpeningMakesTheFamilyTheActiveDocument()
    {
        Select("椅子");
        Call("btnLoadFamily_Click", form, EventArgs.Empty);
        var grid = Field<DataGridView>("dtvParameters");
        Assert.Equal(new[] { "类别名称", "宽度" }, grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
        Assert.Equal("600", grid.Rows[0].Cells[1].Value);

        Call("btnOpenFamily_Click", form, EventArgs.Empty);
        Document active = RevitTools.RevitUIApp.ActiveUIDocument.Document;
        Assert.True(active.IsFamilyDocument);
        Assert.Equal(Path.Combine(library, "椅子.rfa"), active.PathName);
    }

    [Fact]
    public void PreviewingAnotherFamilyClosesTheDocumentOfTheFirst()
    {
        Select("椅子");
        Call("btnLoadFamily_Click", form, EventArgs.Empty);
        Document first = Field<Document>("_document");
        Select("桌子");
        Call("btnLoadFamily_Click", form, EventArgs.Empty);
        Assert.DoesNotContain(first, project.Application.Documents.Cast<Document>());
    }

    [Fact]
    public void DeletingALocalFamilyAsksFirstThenRemovesItsFile()
    {
        var list = Select("桌子");
        using (new Answer("No"))
            Call("miDeleteFile_Click", form, EventArgs.Empty);
        Assert.True(File.Exists(Path.Combine(library, "桌子.rfa")));
        using (new Answer("Yes"))
            Call("miDeleteFile_Click", form, EventArgs.Empty);
        Assert.False(File.Exists(Path.Combine(library, "桌子.rfa")));
        Assert.DoesNotContain("桌子", list.Items.Cast<ListViewItem>().Select(i => i.Text));
    }
}

/// <summary>The private handlers and fields of a form, as the tests reach them.</summary>
static class Private
{
    internal static object Call(object owner, string handler, params object[] args) =>
        owner.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, args.Select(a => a == null ? typeof(object) : a.GetType()).ToArray(), null).Invoke(owner, args);

    internal static T Field<T>(object owner, string name) => (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
}

/// <summary>Answers the dialogs that the code under test shows: fills them when asked, then presses the button of that text.</summary>
class Answer : IDisposable
{
    readonly System.Threading.Timer timer;

    public Answer(string button, Action<Form> fill = null)
    {
        timer = new System.Threading.Timer(_ =>
        {
            try
            {
                foreach (Form box in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.IsHandleCreated && f.Modal).ToList())
                    box.BeginInvoke((Action)(() =>
                    {
                        fill?.Invoke(box);
                        var b = Buttons(box).FirstOrDefault(c => c.Text.Replace("&", "") == button);
                        if (b != null) b.PerformClick();
                    }));
            }
            catch (Exception) { }   // the list changes while boxes open and close
        }, null, 200, 200);
    }

    static System.Collections.Generic.IEnumerable<Button> Buttons(Control parent) =>
        parent.Controls.OfType<Button>().Concat(parent.Controls.Cast<Control>().SelectMany(Buttons));

    public void Dispose() => timer.Dispose();
}
