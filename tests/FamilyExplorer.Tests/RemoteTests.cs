using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using FamilyExplorer;
using Xunit;

/// <summary>The explorer's server jobs, against the family server stand-in on a free loopback port.</summary>
public class RemoteTests : IDisposable
{
    const string Family = "RevitStandIn 2018 family OST_Doors\n0\tFamilyParameter\tName=宽度\tType=Length\tInstance=0\n0\tFamilyType\tName=标准\t@宽度=900\n";
    readonly string data = TestServer.Data;
    readonly string library = Path.Combine(Path.GetTempPath(), "library-" + Guid.NewGuid().ToString("N"));
    readonly Document project;
    readonly FormMain form;

    public RemoteTests()
    {
        TestServer.Reset("管理员\t" + HashHelper.ComputeMd5Hash("admin") + "\tTrue\tTrue\tTrue\tTrue\tTrue\t1\t0\n",
            "平开门.rfa\tF:\\families\\门\\平开门.rfa\t门\t\t2018\n" +
            "实木门.rfa\tF:\\families\\门\\木门\\实木门.rfa\t门\t\t2018\n" +
            "平开窗.rfa\tF:\\families\\窗\\平开窗.rfa\t窗\t\t2018\n");
        string families = Path.Combine(data, "families");
        foreach (string dir in new[] { "门/木门", "窗/铝窗" })
            Directory.CreateDirectory(Path.Combine(families, dir));
        File.WriteAllText(Path.Combine(families, "门/平开门.rfa"), Family);
        using (var picture = new System.Drawing.Bitmap(8, 8))
            picture.Save(Path.Combine(families, "门/平开门.png"), System.Drawing.Imaging.ImageFormat.Png);
        File.WriteAllText(Path.Combine(families, "门/木门/实木门.rfa"), Family);
        File.WriteAllText(Path.Combine(families, "窗/平开窗.rfa"), Family);
        Directory.CreateDirectory(library);
        File.WriteAllText(Path.Combine(library, "椅子.rfa"), Family);
        File.WriteAllText(Path.Combine(library, "椅子.png"), "");
        form = ExplorerTests.Open(library, out project);
        // the administrator's rights, as a login gives them (the login itself: ChangingUserLogsInThroughTheLoginFormAndLogsOut)
        typeof(FormMain).GetField("_myUser", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form,
            new MyUser { UserName = "管理员", At_Brouse = true, At_Delete = true, At_DownLoad = true, At_Edit = true, At_Upload = true, Role = 0 });
    }

    public void Dispose()
    {
        form.Dispose();
        Directory.Delete(library, true);
    }

    object Call(string handler, params object[] args) => Private.Call(form, handler, args);

    static T Field<T>(object owner, string name) => Private.Field<T>(owner, name);

    T Field<T>(string name) => Private.Field<T>(form, name);

    string OnServer(string path) => Path.Combine(data, "families", path);

    string Index => File.ReadAllText(Path.Combine(data, "index.txt"));

    TreeNode Node(params string[] names)
    {
        var tree = Field<TreeView>("tvExploer");
        TreeNode node = tree.Nodes[1];
        foreach (string name in names)
        {
            if (node.Level > 0) Call("tvExploer_AfterExpand", tree, new TreeViewEventArgs(node));
            node = node.Nodes.Cast<TreeNode>().Single(n => n.Text == name);
        }
        return node;
    }

    /// <summary>Shows a folder's families, as a click on its node does, and selects the one named.</summary>
    ListView Select(TreeNode folder, string family)
    {
        var tree = Field<TreeView>("tvExploer");
        tree.SelectedNode = folder;
        Call("tvExploer_AfterSelect", tree, new TreeViewEventArgs(folder));
        var list = Field<ListView>("lvSearchResult");
        list.Items.Cast<ListViewItem>().Single(i => i.Text == family).Selected = true;
        return list;
    }

    /// <summary>Picks the folder of that name in the folder dialog.</summary>
    static Action<Form> Choose(string folder) => dialog =>
    {
        if (!(dialog is DownUpForm)) return;
        TreeView folders = Field<TreeView>(dialog, "tvFolders");
        folders.SelectedNode = folders.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == folder);
    };

    [Fact]
    public void ChangingUserLogsInThroughTheLoginFormAndLogsOut()
    {
        Action<Form> fill = dialog =>
        {
            if (!(dialog is FormLogin)) return;
            Field<TextBox>(dialog, "txtUserName").Text = "管理员";
            Field<TextBox>(dialog, "txtPassword").Text = "admin";
        };
        using (new Answer("登录", fill))
            Call("btnChange_Click", form, EventArgs.Empty);
        Assert.Equal("族文件管理器:管理员", form.Text);
        Assert.True(Field<TreeView>("tvExploer").LabelEdit);

        Assert.Equal("注销", Field<Button>("btnChange").Text);

        Call("btnChange_Click", form, EventArgs.Empty);
        Assert.Equal("族文件管理器", form.Text);
        Assert.Equal("更换用户", Field<Button>("btnChange").Text);
    }

    [Fact]
    public void TheServerTreeShowsItsFoldersAndAFolderItsFamiliesWithThumbnails()
    {
        Assert.Equal(new[] { "窗", "门" }, Node().Nodes.Cast<TreeNode>().Select(n => n.Text));
        var list = Select(Node("门"), "平开门");
        Assert.Single(list.Items);
        Assert.Equal(@"F:\families\门\平开门.rfa", list.Items[0].Tag);
        Assert.True(Field<ImageList>("ilSmallIcon").Images.ContainsKey(@"Image:F:\families\门\平开门.rfa"));
        Assert.Equal(new[] { "木门" }, Node("门", "木门").Parent.Nodes.Cast<TreeNode>().Select(n => n.Text));
    }

    [Fact]
    public void AServerFolderIsCreatedRenamedAndDeleted()
    {
        var tree = Field<TreeView>("tvExploer");
        tree.SelectedNode = Node("门");
        using (new Answer("确 定", dialog => { if (dialog is RemoteDirDialog) Field<TextBox>(dialog, "tbKeyWords").Text = "钢门"; }))
            Call("miCreateDirectory_Click", form, EventArgs.Empty);
        Assert.True(Directory.Exists(OnServer("门/钢门")));

        TreeNode created = Node("门", "钢门");
        Call("tvExploer_AfterLabelEdit", tree, new NodeLabelEditEventArgs(created, "防火门"));
        Assert.True(Directory.Exists(OnServer("门/防火门")));
        Assert.False(Directory.Exists(OnServer("门/钢门")));
        Assert.Equal(@"F:\families\门\防火门", created.Tag);

        tree.SelectedNode = created;
        using (new Answer("Yes"))
            Call("miDeleteDirectory_Click", form, EventArgs.Empty);
        Assert.False(Directory.Exists(OnServer("门/防火门")));
        Assert.Null(created.TreeView);
    }

    [Fact]
    public void DraggingAServerFolderMovesItWithItsRecordsIntoTheOtherCategory()
    {
        var tree = Field<TreeView>("tvExploer");
        TreeNode dragged = Node("门", "木门"), target = Node("窗", "铝窗");
        target.EnsureVisible();
        System.Drawing.Point drop = tree.PointToScreen(new System.Drawing.Point(target.Bounds.X + 2, target.Bounds.Y + 2));
        Call("tvExploer_DragDrop", tree, new DragEventArgs(new DataObject(dragged), 0, drop.X, drop.Y, DragDropEffects.Move, DragDropEffects.Move));

        Assert.True(File.Exists(OnServer("窗/铝窗/木门/实木门.rfa")));
        Assert.False(Directory.Exists(OnServer("门/木门")));
        Assert.Contains("实木门.rfa\tF:\\families\\窗\\铝窗\\木门\\实木门.rfa\t窗\t", Index);
        Assert.Same(target, dragged.Parent);
    }

    [Fact]
    public void ALocalFamilyIsUploadedIntoAChosenServerFolderAndIndexed()
    {
        var tree = Field<TreeView>("tvExploer");
        TreeNode local = tree.Nodes[0].Nodes[0];
        tree.SelectedNode = local;
        Call("tvExploer_AfterSelect", tree, new TreeViewEventArgs(local));
        Field<ListView>("lvSearchResult").Items.Cast<ListViewItem>().Single(i => i.Text == "椅子").Selected = true;
        using (new Answer("确 定", Choose("门")))
            Call("miUpLoadFileFromLFA_Click", form, EventArgs.Empty);
        Assert.Equal(Family, File.ReadAllText(OnServer("门/椅子.rfa")));
        Assert.Contains("椅子.rfa\tF:\\families\\门\\椅子.rfa\t", Index);
    }

    [Fact]
    public void AFolderIsUploadedWithItsFamiliesAndPicturesUnderItsCategory()
    {
        foreach (string pattern in new[] { "*.rfa", "*.png" })
            Call("UploadDirectory", library, pattern, @"F:\families\窗\家具");
        Assert.True(File.Exists(OnServer("窗/家具/椅子.rfa")));
        Assert.True(File.Exists(OnServer("窗/家具/椅子.png")));
        Assert.Contains("椅子.rfa\tF:\\families\\窗\\家具\\椅子.rfa\t窗\t", Index);
    }

    [Fact]
    public void AServerFamilyIsDownloadedIntoAChosenLocalFolder()
    {
        Select(Node("门"), "平开门");
        using (new Answer("确 定", Choose(Path.GetFileName(library))))
            Call("miDownLoadFileFromRFA_Click", form, EventArgs.Empty);
        Assert.Equal(Family, File.ReadAllText(Path.Combine(library, "平开门.rfa")));
    }

    [Fact]
    public void DeletingAServerFamilyAsksFirstThenRemovesItsFileAndRecord()
    {
        Select(Node("门"), "平开门");
        using (new Answer("No"))
            Call("miDeleteFile_Click", form, EventArgs.Empty);
        Assert.True(File.Exists(OnServer("门/平开门.rfa")));
        using (new Answer("Yes"))
            Call("miDeleteFile_Click", form, EventArgs.Empty);
        Assert.False(File.Exists(OnServer("门/平开门.rfa")));
        Assert.DoesNotContain("平开门", Index);
    }

    [Fact]
    public void ServerSearchFindsFamiliesByNameWithinTheChosenCategories()
    {
        Field<CheckBox>("chCategory").Checked = false;
        Field<CheckBox>("chFileName").Checked = true;
        Field<TextBox>("tbKeyWord").Text = "平开";
        Call("btnSelectCateGory_Click", form, EventArgs.Empty);
        var categories = Field<CheckedListBox>("clbCategory");
        Assert.Equal(new[] { "窗", "门" }, categories.Items.Cast<string>());
        categories.SetItemChecked(1, true);
        Call("btnOk_Click", form, EventArgs.Empty);
        Call("btnSearch_Click", form, EventArgs.Empty);
        Assert.Equal(new[] { "平开门" }, Field<ListView>("lvSearchResult").Items.Cast<ListViewItem>().Select(i => i.Text));
    }

    [Fact]
    public void AServerFamilyIsLoadedIntoTheProject()
    {
        Select(Node("门"), "平开门");
        Call("btnLoadToProject_Click", form, EventArgs.Empty);
        var family = new FilteredElementCollector(project).OfClass(typeof(Family)).Cast<Family>().Single();
        Assert.Equal("平开门", family.Name);
    }

    [Fact]
    public void OpeningAServerFamilyNamedLikeOneSeenBeforeOpensItsOwnFile()
    {
        string other = Family.Replace("900", "1000");
        File.WriteAllText(OnServer("门/木门/平开门.rfa"), other);
        Select(Node("门"), "平开门");
        Call("btnLoadFamily_Click", form, EventArgs.Empty);   // its preview keeps a copy
        Select(Node("门", "木门"), "平开门");
        Call("btnOpenFamily_Click", form, EventArgs.Empty);
        Assert.Equal(other, File.ReadAllText(RevitUtils.RevitTools.RevitUIApp.ActiveUIDocument.Document.PathName));
    }
}

/// <summary>
/// The family server stand-in for the whole run, on a free loopback port, and the add-in's settings pointed at
/// it before any test reads them: the explorer keeps the first service URL it reads for the life of the process.
/// Each test fills the server's data folder anew.
/// </summary>
static class TestServer
{
    internal static readonly FamilyServer.Server Server = Start();

    internal static string Data => Server.DataFolder;

    static FamilyServer.Server Start()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var server = new FamilyServer.Server(Path.Combine(Path.GetTempPath(), "familyexplorer-tests-server"));   // one folder, emptied by each test
        server.Start(port);
        WriteSettings(server.Url, "");
        return server;
    }

    /// <summary>The add-in's default settings file, pointed at this server and a local library folder.</summary>
    internal static void WriteSettings(string url, string library)
    {
        string addins = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Autodesk", "Revit", "Addins", "2018");
        Directory.CreateDirectory(addins);
        string config = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "002_FamilyExplorer", "FamilyExplorer.dll.config"));
        File.WriteAllText(Path.Combine(addins, "FamilyExplorer.dll.config"), config
            .Replace("key=\"LocalDirectories\" value=\"\"", "key=\"LocalDirectories\" value=\"" + library + "\"")
            .Replace("http://127.0.0.1:8088/", url));
    }

    /// <summary>An empty library with these users and index rows.</summary>
    internal static void Reset(string users, string index)
    {
        if (Directory.Exists(Data)) Directory.Delete(Data, true);
        Directory.CreateDirectory(Path.Combine(Data, "families"));
        File.WriteAllText(Path.Combine(Data, "users.txt"), users);
        File.WriteAllText(Path.Combine(Data, "index.txt"), index);
    }
}
