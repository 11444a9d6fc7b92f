/*
 * Runs a Revit-hosted window for finding family files in local folders and on a remote file
 * service, previewing them, moving them between the two, and loading them into the active project.
 * The tree's first root node is the local library and its second is the remote library. Each
 * node's Tag holds a folder path, and remote folders below the roots are fetched lazily through a
 * "展开" placeholder child. A list item's Tag is either a MyFamily for a local file or a string
 * remote path, and every action branches on which it is. FormMain_Load must run first: it sets the
 * service URLs, the download cache folder TEMP_PATH and the tree's contents, while _myUser's flags
 * gate menus, editing and drag-and-drop throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DatabaseLayer;
using FamilyExplorer.RemoteFamilyDBService;
using RevitUtils;


namespace FamilyExplorer
{
	public partial class FormMain : System.Windows.Forms.Form
	{
		System.Windows.Forms.SplitContainer scMain;
		System.Windows.Forms.StatusStrip ssStatus;
		System.Windows.Forms.TreeView tvExploer;
		System.Windows.Forms.SplitContainer scHorMain;
		System.Windows.Forms.ListView lvSearchResult;
		System.Windows.Forms.ContextMenuStrip cmDriver;
		System.Windows.Forms.ToolStripMenuItem miAddDirectory;
		System.Windows.Forms.FolderBrowserDialog fbdFolder;
		System.Windows.Forms.ContextMenuStrip cmLocalDir;
		System.Windows.Forms.ToolStripMenuItem miRemoveLocalDirectory;
		System.Windows.Forms.ImageList ilSmallIcon;
		System.Windows.Forms.SplitContainer scVer3;
		System.Windows.Forms.Integration.ElementHost ehPreview;
		System.Windows.Forms.ContextMenuStrip cmFamily;
		System.Windows.Forms.ToolStripMenuItem miLoadFamily;
		System.Windows.Forms.DataGridView dtvParameters;
		System.Windows.Forms.SplitContainer scVer2;
		System.Windows.Forms.Button btnLoadFamily;
		System.Windows.Forms.Button btnLoadToProject;
		System.Windows.Forms.SplitContainer scLeft;
		System.Windows.Forms.Button btnSearch;
		System.Windows.Forms.TextBox tbKeyWord;
		System.Windows.Forms.CheckBox chFileName;
		System.Windows.Forms.CheckBox chCategory;
		System.Windows.Forms.ContextMenuStrip cmRoot;
		System.Windows.Forms.ToolStripMenuItem miRefreshRoot;
		System.Windows.Forms.ToolStripMenuItem miDownLoadFileFromRFA;
		System.Windows.Forms.ToolStripMenuItem miUpLoadFileFromLFA;
		System.Windows.Forms.ToolStripProgressBar pbProgress;
		System.Windows.Forms.ToolStripMenuItem miDeleteFile;
		System.Windows.Forms.ToolStripMenuItem miCreateDirectory;
		System.Windows.Forms.Button btnSelectCateGory;
		System.Windows.Forms.SplitContainer scTv;
		System.Windows.Forms.Button btnUpLoadDir;
		System.Windows.Forms.Button btnCreateDir;
		System.Windows.Forms.Button btnUpLoadFile;
		System.Windows.Forms.Panel pnlSelectCategory;
		System.Windows.Forms.Button btnOk;
		System.Windows.Forms.CheckBox chbVisible;
		System.Windows.Forms.CheckedListBox clbCategory;
		System.Windows.Forms.Button btnAllOff;
		System.Windows.Forms.Button btnOpenFamily;
		System.Windows.Forms.Label lbKeyWords;
		System.Windows.Forms.SplitContainer scVer1;
		System.Windows.Forms.Button btnChange;
		System.Windows.Forms.ToolStripMenuItem miFindOnServer;
		System.Windows.Forms.PictureBox pbFamilyImage;
		System.Windows.Forms.ToolStripMenuItem miAdditionFile;
		System.Windows.Forms.Panel pnlPicture;
		/// <summary>
		/// Holds the image files of the hovered family; its items pair a display name (First) with
		/// a path (Second), and the page buttons step through it.
		/// </summary>
		System.Windows.Forms.ComboBox cbCounter;
		System.Windows.Forms.CheckBox chChangView;
		System.Windows.Forms.Label lbPage;
		System.Windows.Forms.Button btnNextPage;
		System.Windows.Forms.Button btnPreviousPage;
		System.Windows.Forms.ToolStripMenuItem miEditDirectoryName;
		System.Windows.Forms.ToolStripMenuItem miDeleteDirectory;
		System.Windows.Forms.ToolStripMenuItem miSearchLocal;
		System.Windows.Forms.ToolStripMenuItem miSearchForFile;
		System.Windows.Forms.ErrorProvider epMain;
		System.Windows.Forms.ToolStripMenuItem miFileExplorer;
		System.Windows.Forms.ToolStripMenuItem miReanmeFile;
		System.Windows.Forms.Label lbSelectedItem;

		System.ComponentModel.IContainer components = null;
		PreviewControl _previewForm = null;
		/// <summary>
		/// Remote file service used for folder listing, thumbnails, upload, download, rename and
		/// delete; its Url is replaced at load time when a primary setting is configured.
		/// </summary>
		RemoteFamilyService.WebService _webService = new FamilyExplorer.RemoteFamilyService.WebService();
		/// <summary>
		/// Remote search and record service; it keeps the per-file records that are inserted on
		/// upload, edited on rename or move, and removed on delete.
		/// </summary>
		FamilyService _dbService = new FamilyExplorer.RemoteFamilyDBService.FamilyService();
		/// <summary>
		/// Family document of the current preview; each new preview or open closes it first so only
		/// one preview document is held at a time.
		/// </summary>
		Document _document = null;
		ExternalCommandData _externalCommandData;
		ElementSet _elements;
		/// <summary>
		/// Thumbnail size requested from the server; 100 x 100 matches the ImageSize of ilSmallIcon
		/// set in InitializeComponent.
		/// </summary>
		int _picWidth = 100;
		int _picHeight = 100;
		/// <summary>
		/// Local folder where remote families are downloaded before opening, previewing or loading;
		/// it is emptied at every form load.
		/// </summary>
		string TEMP_PATH;
		/// <summary>
		/// Remote path each downloaded file came from, keyed by local path.
		/// </summary>
		Dictionary<string, string> _tempFileSources = new Dictionary<string, string>();
		/// <summary>
		/// Remote root path from GetRoot; uploads cut this prefix off a destination to work out the
		/// top folder they record.
		/// </summary>
		string _rootFolder;
		string _categoryValue;
		FamilySymbol _selectedSymbol;

		/// <summary>
		/// Starting permissions: browse and download only, and Role 1, so CheckPower is false and
		/// tree and list editing stay off until a login replaces this object.
		/// </summary>
		MyUser _myUser = new MyUser
		{
			At_Upload=false,
			At_DownLoad=true,
			At_Brouse=true,
			At_Delete=false,
			At_Edit=false,
			Role=1
		};

		/// <summary>
		/// Top-level remote folders, gathered once at load; they fill the category checklist.
		/// </summary>
		List<String> _rootFamilyFiles = new List<String>();
		/// <summary>
		/// Full paths of local .rfa files found by the last local search; selecting the local root
		/// node shows them again.
		/// </summary>
		List<String> _tmpFamilyFiles = new List<String>();
		/// <summary>
		/// Remote paths returned by the last server search.
		/// </summary>
		List<String> _tmpFamilyFiles2 = new List<String>();
		/// <summary>
		/// Set after the category panel's first VisibleChanged so the checklist is not filled
		/// twice.
		/// </summary>
		bool _isLoad=false;
		List<CheckBox> _checkBoxList = new List<CheckBox>();
		/// <summary>
		/// Categories written back to the "FamilyCategory" setting when the form closes; it is read
		/// from that setting the first time the category panel changes visibility.
		/// </summary>
		string[] _categrotyFilter = null;
		/// <summary>
		/// Categories checked in the category panel; passed to the server search by
		/// btnSearch_Click.
		/// </summary>
		List<string> _searchCategroys = new List<string>();
		/// <summary>
		/// List item whose picture panel is showing; MouseMove keeps the panel open only while the
		/// cursor stays on it.
		/// </summary>
		ListViewItem _lastItem=null;
		/// <summary>
		/// Tree node currently highlighted as a drop target, so DragOver can clear the highlight
		/// once the cursor leaves it.
		/// </summary>
		TreeNode _lastNode = null;
		
		/// <summary>
		/// Only builds the controls and keeps the command data; settings, services and tree
		/// contents are loaded later by FormMain_Load.
		/// </summary>
		public FormMain(ExternalCommandData commandData,ref string message,ElementSet elements)
		{
			InitializeComponent();
			_externalCommandData = commandData;
			_elements = elements;
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds every control, menu and split panel and wires their events. The tree gets exactly
		/// two root nodes in a fixed order, local then remote, which the rest of the class reaches
		/// through Nodes[0] and Nodes[1] and tests through FullPath prefixes. The "增加目录" button
		/// shares the miCreateDirectory_Click handler with the context menu item.
		/// </summary>
		void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("本地库");
			System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("远程库");
			this.cmDriver = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.miAddDirectory = new System.Windows.Forms.ToolStripMenuItem();
			this.cmRoot = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.miRefreshRoot = new System.Windows.Forms.ToolStripMenuItem();
			this.miCreateDirectory = new System.Windows.Forms.ToolStripMenuItem();
			this.miDeleteDirectory = new System.Windows.Forms.ToolStripMenuItem();
			this.miEditDirectoryName = new System.Windows.Forms.ToolStripMenuItem();
			this.miSearchForFile = new System.Windows.Forms.ToolStripMenuItem();
			this.scMain = new System.Windows.Forms.SplitContainer();
			this.scLeft = new System.Windows.Forms.SplitContainer();
			this.lbKeyWords = new System.Windows.Forms.Label();
			this.btnSelectCateGory = new System.Windows.Forms.Button();
			this.btnSearch = new System.Windows.Forms.Button();
			this.tbKeyWord = new System.Windows.Forms.TextBox();
			this.chFileName = new System.Windows.Forms.CheckBox();
			this.chCategory = new System.Windows.Forms.CheckBox();
			this.scTv = new System.Windows.Forms.SplitContainer();
			this.tvExploer = new System.Windows.Forms.TreeView();
			this.btnUpLoadDir = new System.Windows.Forms.Button();
			this.btnCreateDir = new System.Windows.Forms.Button();
			this.btnUpLoadFile = new System.Windows.Forms.Button();
			this.ssStatus = new System.Windows.Forms.StatusStrip();
			this.pbProgress = new System.Windows.Forms.ToolStripProgressBar();
			this.scHorMain = new System.Windows.Forms.SplitContainer();
			this.scVer2 = new System.Windows.Forms.SplitContainer();
			this.scVer1 = new System.Windows.Forms.SplitContainer();
			this.btnChange = new System.Windows.Forms.Button();
			this.lvSearchResult = new System.Windows.Forms.ListView();
			this.cmFamily = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.miLoadFamily = new System.Windows.Forms.ToolStripMenuItem();
			this.miDownLoadFileFromRFA = new System.Windows.Forms.ToolStripMenuItem();
			this.miUpLoadFileFromLFA = new System.Windows.Forms.ToolStripMenuItem();
			this.miDeleteFile = new System.Windows.Forms.ToolStripMenuItem();
			this.miFindOnServer = new System.Windows.Forms.ToolStripMenuItem();
			this.miAdditionFile = new System.Windows.Forms.ToolStripMenuItem();
			this.miFileExplorer = new System.Windows.Forms.ToolStripMenuItem();
			this.miReanmeFile = new System.Windows.Forms.ToolStripMenuItem();
			this.ilSmallIcon = new System.Windows.Forms.ImageList(this.components);
			this.lbSelectedItem = new System.Windows.Forms.Label();
			this.chChangView = new System.Windows.Forms.CheckBox();
			this.btnOpenFamily = new System.Windows.Forms.Button();
			this.btnLoadFamily = new System.Windows.Forms.Button();
			this.btnLoadToProject = new System.Windows.Forms.Button();
			this.scVer3 = new System.Windows.Forms.SplitContainer();
			this.ehPreview = new System.Windows.Forms.Integration.ElementHost();
			this.dtvParameters = new System.Windows.Forms.DataGridView();
			this.pbFamilyImage = new System.Windows.Forms.PictureBox();
			this.fbdFolder = new System.Windows.Forms.FolderBrowserDialog();
			this.cmLocalDir = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.miRemoveLocalDirectory = new System.Windows.Forms.ToolStripMenuItem();
			this.miSearchLocal = new System.Windows.Forms.ToolStripMenuItem();
			this.pnlSelectCategory = new System.Windows.Forms.Panel();
			this.btnAllOff = new System.Windows.Forms.Button();
			this.clbCategory = new System.Windows.Forms.CheckedListBox();
			this.chbVisible = new System.Windows.Forms.CheckBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.pnlPicture = new System.Windows.Forms.Panel();
			this.lbPage = new System.Windows.Forms.Label();
			this.btnNextPage = new System.Windows.Forms.Button();
			this.btnPreviousPage = new System.Windows.Forms.Button();
			this.cbCounter = new System.Windows.Forms.ComboBox();
			this.epMain = new System.Windows.Forms.ErrorProvider(this.components);
			this.cmDriver.SuspendLayout();
			this.cmRoot.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.scMain)).BeginInit();
			this.scMain.Panel1.SuspendLayout();
			this.scMain.Panel2.SuspendLayout();
			this.scMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.scLeft)).BeginInit();
			this.scLeft.Panel1.SuspendLayout();
			this.scLeft.Panel2.SuspendLayout();
			this.scLeft.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.scTv)).BeginInit();
			this.scTv.Panel1.SuspendLayout();
			this.scTv.Panel2.SuspendLayout();
			this.scTv.SuspendLayout();
			this.ssStatus.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.scHorMain)).BeginInit();
			this.scHorMain.Panel1.SuspendLayout();
			this.scHorMain.Panel2.SuspendLayout();
			this.scHorMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.scVer2)).BeginInit();
			this.scVer2.Panel1.SuspendLayout();
			this.scVer2.Panel2.SuspendLayout();
			this.scVer2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.scVer1)).BeginInit();
			this.scVer1.Panel1.SuspendLayout();
			this.scVer1.Panel2.SuspendLayout();
			this.scVer1.SuspendLayout();
			this.cmFamily.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.scVer3)).BeginInit();
			this.scVer3.Panel1.SuspendLayout();
			this.scVer3.Panel2.SuspendLayout();
			this.scVer3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dtvParameters)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbFamilyImage)).BeginInit();
			this.cmLocalDir.SuspendLayout();
			this.pnlSelectCategory.SuspendLayout();
			this.pnlPicture.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epMain)).BeginInit();
			this.SuspendLayout();
			// cmDriver
			this.cmDriver.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miAddDirectory});
			this.cmDriver.Name = "cmDriver";
			this.cmDriver.Size = new System.Drawing.Size(147, 26);
			// miAddDirectory
			this.miAddDirectory.Name = "miAddDirectory";
			this.miAddDirectory.Size = new System.Drawing.Size(146, 22);
			this.miAddDirectory.Text = "添加目录";
			this.miAddDirectory.Click += new System.EventHandler(this.miAddDirectory_Click);
			// cmRoot
			this.cmRoot.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miRefreshRoot,
            this.miCreateDirectory,
            this.miDeleteDirectory,
            this.miEditDirectoryName,
            this.miSearchForFile});
			this.cmRoot.Name = "cmRoot";
			this.cmRoot.Size = new System.Drawing.Size(147, 114);
			this.cmRoot.Opening += new System.ComponentModel.CancelEventHandler(this.cmRoot_Opening);
			// miRefreshRoot
			this.miRefreshRoot.Name = "miRefreshRoot";
			this.miRefreshRoot.Size = new System.Drawing.Size(146, 22);
			this.miRefreshRoot.Text = "刷新目录";
			this.miRefreshRoot.Click += new System.EventHandler(this.miRefreshRoot_Click);
			// miCreateDirectory
			this.miCreateDirectory.Name = "miCreateDirectory";
			this.miCreateDirectory.Size = new System.Drawing.Size(146, 22);
			this.miCreateDirectory.Text = "添加子目录";
			this.miCreateDirectory.Click += new System.EventHandler(this.miCreateDirectory_Click);
			// miDeleteDirectory
			this.miDeleteDirectory.Name = "miDeleteDirectory";
			this.miDeleteDirectory.Size = new System.Drawing.Size(146, 22);
			this.miDeleteDirectory.Text = "删除目录";
			this.miDeleteDirectory.Click += new System.EventHandler(this.miDeleteDirectory_Click);
			// miEditDirectoryName
			this.miEditDirectoryName.Name = "miEditDirectoryName";
			this.miEditDirectoryName.Size = new System.Drawing.Size(146, 22);
			this.miEditDirectoryName.Text = "重命名";
			this.miEditDirectoryName.Click += new System.EventHandler(this.miEditDirectoryName_Click);
			// miSearchForFile
			this.miSearchForFile.Name = "miSearchForFile";
			this.miSearchForFile.Size = new System.Drawing.Size(146, 22);
			this.miSearchForFile.Text = "开始搜索";
			this.miSearchForFile.Click += new System.EventHandler(this.miSearchForFile_Click);
			// scMain
			this.scMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.scMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.scMain.Location = new System.Drawing.Point(0, 0);
			this.scMain.Name = "scMain";
			// scMain.Panel1
			this.scMain.Panel1.Controls.Add(this.scLeft);
			this.scMain.Panel1.Controls.Add(this.ssStatus);
			// scMain.Panel2
			this.scMain.Panel2.Controls.Add(this.scHorMain);
			this.scMain.Size = new System.Drawing.Size(827, 440);
			this.scMain.SplitterDistance = 294;
			this.scMain.TabIndex = 0;
			// scLeft
			this.scLeft.Dock = System.Windows.Forms.DockStyle.Fill;
			this.scLeft.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.scLeft.Location = new System.Drawing.Point(0, 0);
			this.scLeft.Name = "scLeft";
			this.scLeft.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// scLeft.Panel1
			this.scLeft.Panel1.Controls.Add(this.lbKeyWords);
			this.scLeft.Panel1.Controls.Add(this.btnSelectCateGory);
			this.scLeft.Panel1.Controls.Add(this.btnSearch);
			this.scLeft.Panel1.Controls.Add(this.tbKeyWord);
			this.scLeft.Panel1.Controls.Add(this.chFileName);
			this.scLeft.Panel1.Controls.Add(this.chCategory);
			// scLeft.Panel2
			this.scLeft.Panel2.Controls.Add(this.scTv);
			this.scLeft.Size = new System.Drawing.Size(294, 440);
			this.scLeft.SplitterDistance = 82;
			this.scLeft.TabIndex = 3;
			// lbKeyWords
			this.lbKeyWords.AutoSize = true;
			this.lbKeyWords.Location = new System.Drawing.Point(12, 64);
			this.lbKeyWords.Name = "lbKeyWords";
			this.lbKeyWords.Size = new System.Drawing.Size(0, 12);
			this.lbKeyWords.TabIndex = 6;
			// btnSelectCateGory
			this.btnSelectCateGory.Location = new System.Drawing.Point(196, 8);
			this.btnSelectCateGory.Name = "btnSelectCateGory";
			this.btnSelectCateGory.Size = new System.Drawing.Size(85, 23);
			this.btnSelectCateGory.TabIndex = 5;
			this.btnSelectCateGory.Text = "选类别";
			this.btnSelectCateGory.UseVisualStyleBackColor = true;
			this.btnSelectCateGory.Click += new System.EventHandler(this.btnSelectCateGory_Click);
			// btnSearch
			this.btnSearch.Location = new System.Drawing.Point(227, 34);
			this.btnSearch.Name = "btnSearch";
			this.btnSearch.Size = new System.Drawing.Size(54, 23);
			this.btnSearch.TabIndex = 3;
			this.btnSearch.Text = "开始搜索";
			this.btnSearch.UseVisualStyleBackColor = true;
			this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
			// tbKeyWord
			this.tbKeyWord.Location = new System.Drawing.Point(12, 36);
			this.tbKeyWord.Name = "tbKeyWord";
			this.tbKeyWord.Size = new System.Drawing.Size(196, 21);
			this.tbKeyWord.TabIndex = 2;
			this.tbKeyWord.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbKeyWord_KeyDown);
			// chFileName
			this.chFileName.AutoSize = true;
			this.chFileName.Location = new System.Drawing.Point(91, 12);
			this.chFileName.Name = "chFileName";
			this.chFileName.Size = new System.Drawing.Size(72, 16);
			this.chFileName.TabIndex = 1;
			this.chFileName.Text = "全库";
			this.chFileName.UseVisualStyleBackColor = true;
			// chCategory
			this.chCategory.AutoSize = true;
			this.chCategory.Location = new System.Drawing.Point(13, 12);
			this.chCategory.Name = "chCategory";
			this.chCategory.Size = new System.Drawing.Size(72, 16);
			this.chCategory.TabIndex = 0;
			this.chCategory.Text = "按目录搜";
			this.chCategory.UseVisualStyleBackColor = true;
			// scTv
			this.scTv.Dock = System.Windows.Forms.DockStyle.Fill;
			this.scTv.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.scTv.Location = new System.Drawing.Point(0, 0);
			this.scTv.Name = "scTv";
			this.scTv.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// scTv.Panel1
			this.scTv.Panel1.Controls.Add(this.tvExploer);
			// scTv.Panel2
			this.scTv.Panel2.Controls.Add(this.btnUpLoadDir);
			this.scTv.Panel2.Controls.Add(this.btnCreateDir);
			this.scTv.Panel2.Controls.Add(this.btnUpLoadFile);
			this.scTv.Size = new System.Drawing.Size(294, 354);
			this.scTv.SplitterDistance = 300;
			this.scTv.TabIndex = 2;
			// tvExploer
			this.tvExploer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvExploer.LabelEdit = true;
			this.tvExploer.Location = new System.Drawing.Point(0, 0);
			this.tvExploer.Name = "tvExploer";
			treeNode1.ContextMenuStrip = this.cmDriver;
			treeNode1.Name = "nLocalDir";
			treeNode1.Text = "本地库";
			treeNode1.ToolTipText = "本地库";
			treeNode2.ContextMenuStrip = this.cmRoot;
			treeNode2.Name = "nRemoteDir";
			treeNode2.Text = "远程库";
			this.tvExploer.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2});
			this.tvExploer.ShowNodeToolTips = true;
			this.tvExploer.Size = new System.Drawing.Size(294, 300);
			this.tvExploer.TabIndex = 1;
			this.tvExploer.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tvExploer_BeforeLabelEdit);
			this.tvExploer.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tvExploer_AfterLabelEdit);
			this.tvExploer.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.tvExploer_AfterExpand);
			this.tvExploer.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.tvExploer_ItemDrag);
			this.tvExploer.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvExploer_AfterSelect);
			this.tvExploer.DragDrop += new System.Windows.Forms.DragEventHandler(this.tvExploer_DragDrop);
			this.tvExploer.DragEnter += new System.Windows.Forms.DragEventHandler(this.tvExploer_DragEnter);
			this.tvExploer.DragOver += new System.Windows.Forms.DragEventHandler(this.tvExploer_DragOver);
			this.tvExploer.MouseClick += new System.Windows.Forms.MouseEventHandler(this.tvExploer_MouseClick);
			this.tvExploer.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvExploer_MouseDown);
			this.tvExploer.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tvExploer_MouseUp);
			// btnUpLoadDir
			this.btnUpLoadDir.Enabled = false;
			this.btnUpLoadDir.Location = new System.Drawing.Point(156, 12);
			this.btnUpLoadDir.Name = "btnUpLoadDir";
			this.btnUpLoadDir.Size = new System.Drawing.Size(78, 23);
			this.btnUpLoadDir.TabIndex = 6;
			this.btnUpLoadDir.Text = "上传目录";
			this.btnUpLoadDir.UseVisualStyleBackColor = true;
			this.btnUpLoadDir.Click += new System.EventHandler(this.btnUpLoadDir_Click);
			// btnCreateDir
			this.btnCreateDir.Enabled = false;
			this.btnCreateDir.Location = new System.Drawing.Point(72, 12);
			this.btnCreateDir.Name = "btnCreateDir";
			this.btnCreateDir.Size = new System.Drawing.Size(78, 23);
			this.btnCreateDir.TabIndex = 5;
			this.btnCreateDir.Text = "增加目录";
			this.btnCreateDir.UseVisualStyleBackColor = true;
			this.btnCreateDir.Click += new System.EventHandler(this.miCreateDirectory_Click);
			// btnUpLoadFile
			this.btnUpLoadFile.Enabled = false;
			this.btnUpLoadFile.Location = new System.Drawing.Point(12, 12);
			this.btnUpLoadFile.Name = "btnUpLoadFile";
			this.btnUpLoadFile.Size = new System.Drawing.Size(54, 23);
			this.btnUpLoadFile.TabIndex = 4;
			this.btnUpLoadFile.Text = "上传族";
			this.btnUpLoadFile.UseVisualStyleBackColor = true;
			this.btnUpLoadFile.Click += new System.EventHandler(this.btnUpLoadFile_Click);
			// ssStatus
			this.ssStatus.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.pbProgress});
			this.ssStatus.Location = new System.Drawing.Point(0, 418);
			this.ssStatus.Name = "ssStatus";
			this.ssStatus.Size = new System.Drawing.Size(294, 22);
			this.ssStatus.TabIndex = 2;
			this.ssStatus.Text = "ssStatus";
			this.ssStatus.Visible = false;
			// pbProgress
			this.pbProgress.Name = "pbProgress";
			this.pbProgress.Size = new System.Drawing.Size(100, 16);
			this.pbProgress.Step = 1;
			this.pbProgress.Visible = false;
			// scHorMain
			this.scHorMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.scHorMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.scHorMain.Location = new System.Drawing.Point(0, 0);
			this.scHorMain.Name = "scHorMain";
			this.scHorMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// scHorMain.Panel1
			this.scHorMain.Panel1.Controls.Add(this.scVer2);
			// scHorMain.Panel2
			this.scHorMain.Panel2.Controls.Add(this.scVer3);
			this.scHorMain.Size = new System.Drawing.Size(529, 440);
			this.scHorMain.SplitterDistance = 268;
			this.scHorMain.TabIndex = 1;
			// scVer2
			this.scVer2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.scVer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.scVer2.Location = new System.Drawing.Point(0, 0);
			this.scVer2.Name = "scVer2";
			this.scVer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// scVer2.Panel1
			this.scVer2.Panel1.Controls.Add(this.scVer1);
			// scVer2.Panel2
			this.scVer2.Panel2.Controls.Add(this.lbSelectedItem);
			this.scVer2.Panel2.Controls.Add(this.chChangView);
			this.scVer2.Panel2.Controls.Add(this.btnOpenFamily);
			this.scVer2.Panel2.Controls.Add(this.btnLoadFamily);
			this.scVer2.Panel2.Controls.Add(this.btnLoadToProject);
			this.scVer2.Size = new System.Drawing.Size(529, 268);
			this.scVer2.SplitterDistance = 235;
			this.scVer2.TabIndex = 0;
			// scVer1
			this.scVer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.scVer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.scVer1.IsSplitterFixed = true;
			this.scVer1.Location = new System.Drawing.Point(0, 0);
			this.scVer1.Name = "scVer1";
			this.scVer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// scVer1.Panel1
			this.scVer1.Panel1.Controls.Add(this.btnChange);
			// scVer1.Panel2
			this.scVer1.Panel2.Controls.Add(this.lvSearchResult);
			this.scVer1.Size = new System.Drawing.Size(529, 235);
			this.scVer1.SplitterDistance = 36;
			this.scVer1.TabIndex = 1;
			// btnChange
			this.btnChange.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnChange.Location = new System.Drawing.Point(449, 7);
			this.btnChange.Name = "btnChange";
			this.btnChange.Size = new System.Drawing.Size(75, 23);
			this.btnChange.TabIndex = 0;
			this.btnChange.Text = "更换用户";
			this.btnChange.UseVisualStyleBackColor = true;
			this.btnChange.Click += new System.EventHandler(this.btnChange_Click);
			// lvSearchResult
			this.lvSearchResult.ContextMenuStrip = this.cmFamily;
			this.lvSearchResult.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvSearchResult.LargeImageList = this.ilSmallIcon;
			this.lvSearchResult.Location = new System.Drawing.Point(0, 0);
			this.lvSearchResult.Name = "lvSearchResult";
			this.lvSearchResult.Size = new System.Drawing.Size(529, 195);
			this.lvSearchResult.SmallImageList = this.ilSmallIcon;
			this.lvSearchResult.TabIndex = 0;
			this.lvSearchResult.UseCompatibleStateImageBehavior = false;
			this.lvSearchResult.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lvSearchResult_AfterLabelEdit);
			this.lvSearchResult.ItemMouseHover += new System.Windows.Forms.ListViewItemMouseHoverEventHandler(this.lvSearchResult_ItemMouseHover);
			this.lvSearchResult.SelectedIndexChanged += new System.EventHandler(this.lvSearchResult_SelectedIndexChanged);
			this.lvSearchResult.DoubleClick += new System.EventHandler(this.lvSearchResult_DoubleClick);
			this.lvSearchResult.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lvSearchResult_MouseMove);
			// cmFamily
			this.cmFamily.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miLoadFamily,
            this.miDownLoadFileFromRFA,
            this.miUpLoadFileFromLFA,
            this.miDeleteFile,
            this.miFindOnServer,
            this.miAdditionFile,
            this.miFileExplorer,
            this.miReanmeFile});
			this.cmFamily.Name = "cmFamily";
			this.cmFamily.Size = new System.Drawing.Size(159, 180);
			this.cmFamily.Opening += new System.ComponentModel.CancelEventHandler(this.cmFamily_Opening);
			// miLoadFamily
			this.miLoadFamily.Name = "miLoadFamily";
			this.miLoadFamily.Size = new System.Drawing.Size(158, 22);
			this.miLoadFamily.Text = "加载到项目";
			this.miLoadFamily.Click += new System.EventHandler(this.miLoadFamily_Click);
			// miDownLoadFileFromRFA
			this.miDownLoadFileFromRFA.Name = "miDownLoadFileFromRFA";
			this.miDownLoadFileFromRFA.Size = new System.Drawing.Size(158, 22);
			this.miDownLoadFileFromRFA.Text = "下载文件(到本地)";
			this.miDownLoadFileFromRFA.Click += new System.EventHandler(this.miDownLoadFileFromRFA_Click);
			// miUpLoadFileFromLFA
			this.miUpLoadFileFromLFA.Name = "miUpLoadFileFromLFA";
			this.miUpLoadFileFromLFA.Size = new System.Drawing.Size(158, 22);
			this.miUpLoadFileFromLFA.Text = "上传族";
			this.miUpLoadFileFromLFA.Click += new System.EventHandler(this.miUpLoadFileFromLFA_Click);
			// miDeleteFile
			this.miDeleteFile.Name = "miDeleteFile";
			this.miDeleteFile.Size = new System.Drawing.Size(158, 22);
			this.miDeleteFile.Text = "删除文件";
			this.miDeleteFile.Click += new System.EventHandler(this.miDeleteFile_Click);
			// miFindOnServer
			this.miFindOnServer.Name = "miFindOnServer";
			this.miFindOnServer.Size = new System.Drawing.Size(158, 22);
			this.miFindOnServer.Text = "服务器查找";
			this.miFindOnServer.Click += new System.EventHandler(this.miFindOnServer_Click);
			// miAdditionFile
			this.miAdditionFile.Name = "miAdditionFile";
			this.miAdditionFile.Size = new System.Drawing.Size(158, 22);
			this.miAdditionFile.Text = "增补族文件";
			this.miAdditionFile.Click += new System.EventHandler(this.miAdditionFile_Click);
			// miFileExplorer
			this.miFileExplorer.Name = "miFileExplorer";
			this.miFileExplorer.Size = new System.Drawing.Size(158, 22);
			this.miFileExplorer.Text = "打开文件目录";
			this.miFileExplorer.Click += new System.EventHandler(this.miFileExplorer_Click);
			// miReanmeFile
			this.miReanmeFile.Name = "miReanmeFile";
			this.miReanmeFile.Size = new System.Drawing.Size(158, 22);
			this.miReanmeFile.Text = "重命名";
			this.miReanmeFile.Click += new System.EventHandler(this.miReanmeFile_Click);
			// ilSmallIcon
			this.ilSmallIcon.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.ilSmallIcon.ImageSize = new System.Drawing.Size(100, 100);
			this.ilSmallIcon.TransparentColor = System.Drawing.Color.Transparent;
			// lbSelectedItem
			this.lbSelectedItem.AutoSize = true;
			this.lbSelectedItem.Location = new System.Drawing.Point(250, 8);
			this.lbSelectedItem.Name = "lbSelectedItem";
			this.lbSelectedItem.Size = new System.Drawing.Size(137, 12);
			this.lbSelectedItem.TabIndex = 4;
			this.lbSelectedItem.Text = "共计 0 项，已选中 0 项";
			// chChangView
			this.chChangView.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.chChangView.AutoSize = true;
			this.chChangView.Location = new System.Drawing.Point(457, 7);
			this.chChangView.Name = "chChangView";
			this.chChangView.Size = new System.Drawing.Size(60, 16);
			this.chChangView.TabIndex = 3;
			this.chChangView.Text = "显示图片";
			this.chChangView.UseVisualStyleBackColor = true;
			// btnOpenFamily
			this.btnOpenFamily.Location = new System.Drawing.Point(165, 3);
			this.btnOpenFamily.Name = "btnOpenFamily";
			this.btnOpenFamily.Size = new System.Drawing.Size(75, 23);
			this.btnOpenFamily.TabIndex = 2;
			this.btnOpenFamily.Text = "打开族文件";
			this.btnOpenFamily.UseVisualStyleBackColor = true;
			this.btnOpenFamily.Click += new System.EventHandler(this.btnOpenFamily_Click);
			// btnLoadFamily
			this.btnLoadFamily.Location = new System.Drawing.Point(84, 3);
			this.btnLoadFamily.Name = "btnLoadFamily";
			this.btnLoadFamily.Size = new System.Drawing.Size(75, 23);
			this.btnLoadFamily.TabIndex = 1;
			this.btnLoadFamily.Text = "载入族";
			this.btnLoadFamily.UseVisualStyleBackColor = true;
			this.btnLoadFamily.Click += new System.EventHandler(this.btnLoadFamily_Click);
			// btnLoadToProject
			this.btnLoadToProject.Location = new System.Drawing.Point(3, 3);
			this.btnLoadToProject.Name = "btnLoadToProject";
			this.btnLoadToProject.Size = new System.Drawing.Size(75, 23);
			this.btnLoadToProject.TabIndex = 0;
			this.btnLoadToProject.Text = "加载到项目";
			this.btnLoadToProject.UseVisualStyleBackColor = true;
			this.btnLoadToProject.Click += new System.EventHandler(this.btnLoadToProject_Click);
			// scVer3
			this.scVer3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.scVer3.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.scVer3.Location = new System.Drawing.Point(0, 0);
			this.scVer3.Name = "scVer3";
			// scVer3.Panel1
			this.scVer3.Panel1.Controls.Add(this.ehPreview);
			// scVer3.Panel2
			this.scVer3.Panel2.Controls.Add(this.dtvParameters);
			this.scVer3.Size = new System.Drawing.Size(529, 168);
			this.scVer3.SplitterDistance = 179;
			this.scVer3.TabIndex = 0;
			// ehPreview
			this.ehPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.ehPreview.Location = new System.Drawing.Point(0, 0);
			this.ehPreview.Name = "ehPreview";
			this.ehPreview.Size = new System.Drawing.Size(179, 168);
			this.ehPreview.TabIndex = 0;
			this.ehPreview.Text = "ehPreview";
			this.ehPreview.Child = null;
			// dtvParameters
			this.dtvParameters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.dtvParameters.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dtvParameters.Location = new System.Drawing.Point(6, 3);
			this.dtvParameters.Name = "dtvParameters";
			this.dtvParameters.RowHeadersWidth = 20;
			this.dtvParameters.RowTemplate.Height = 23;
			this.dtvParameters.Size = new System.Drawing.Size(337, 162);
			this.dtvParameters.TabIndex = 0;
			// pbFamilyImage
			this.pbFamilyImage.Dock = System.Windows.Forms.DockStyle.Top;
			this.pbFamilyImage.Location = new System.Drawing.Point(0, 0);
			this.pbFamilyImage.Name = "pbFamilyImage";
			this.pbFamilyImage.Size = new System.Drawing.Size(148, 150);
			this.pbFamilyImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pbFamilyImage.TabIndex = 2;
			this.pbFamilyImage.TabStop = false;
			// cmLocalDir
			this.cmLocalDir.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miRemoveLocalDirectory,
            this.miSearchLocal});
			this.cmLocalDir.Name = "cmLocalDir";
			this.cmLocalDir.Size = new System.Drawing.Size(123, 48);
			this.cmLocalDir.Opening += new System.ComponentModel.CancelEventHandler(this.cmLocalDir_Opening);
			// miRemoveLocalDirectory
			this.miRemoveLocalDirectory.Name = "miRemoveLocalDirectory";
			this.miRemoveLocalDirectory.Size = new System.Drawing.Size(122, 22);
			this.miRemoveLocalDirectory.Text = "移除目录";
			this.miRemoveLocalDirectory.Click += new System.EventHandler(this.miRemoveLocalDirectory_Click);
			// miSearchLocal
			this.miSearchLocal.Name = "miSearchLocal";
			this.miSearchLocal.Size = new System.Drawing.Size(122, 22);
			this.miSearchLocal.Text = "开始搜索";
			this.miSearchLocal.Click += new System.EventHandler(this.miSearchLocal_Click);
			// pnlSelectCategory
			this.pnlSelectCategory.AutoScroll = true;
			this.pnlSelectCategory.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.pnlSelectCategory.Controls.Add(this.btnAllOff);
			this.pnlSelectCategory.Controls.Add(this.clbCategory);
			this.pnlSelectCategory.Controls.Add(this.chbVisible);
			this.pnlSelectCategory.Controls.Add(this.btnOk);
			this.pnlSelectCategory.Location = new System.Drawing.Point(30, 60);
			this.pnlSelectCategory.Name = "pnlSelectCategory";
			this.pnlSelectCategory.Size = new System.Drawing.Size(265, 100);
			this.pnlSelectCategory.TabIndex = 2;
			this.pnlSelectCategory.Visible = false;
			this.pnlSelectCategory.VisibleChanged += new System.EventHandler(this.pnlSelectCategory_VisibleChanged);
			// btnAllOff
			this.btnAllOff.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnAllOff.Location = new System.Drawing.Point(4, 72);
			this.btnAllOff.Name = "btnAllOff";
			this.btnAllOff.Size = new System.Drawing.Size(61, 23);
			this.btnAllOff.TabIndex = 4;
			this.btnAllOff.Text = "全选择";
			this.btnAllOff.UseVisualStyleBackColor = true;
			this.btnAllOff.Click += new System.EventHandler(this.btnAllOff_Click);
			// clbCategory
			this.clbCategory.CheckOnClick = true;
			this.clbCategory.FormattingEnabled = true;
			this.clbCategory.Location = new System.Drawing.Point(4, 3);
			this.clbCategory.Name = "clbCategory";
			this.clbCategory.Size = new System.Drawing.Size(254, 68);
			this.clbCategory.TabIndex = 3;
			// chbVisible
			this.chbVisible.AutoSize = true;
			this.chbVisible.Checked = true;
			this.chbVisible.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chbVisible.Location = new System.Drawing.Point(83, 76);
			this.chbVisible.Name = "chbVisible";
			this.chbVisible.Size = new System.Drawing.Size(108, 16);
			this.chbVisible.TabIndex = 2;
			this.chbVisible.Text = "总是显示该列表";
			this.chbVisible.UseVisualStyleBackColor = true;
			// btnOk
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOk.Location = new System.Drawing.Point(197, 72);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(61, 23);
			this.btnOk.TabIndex = 0;
			this.btnOk.Text = "完 成";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// pnlPicture
			this.pnlPicture.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			this.pnlPicture.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlPicture.Controls.Add(this.lbPage);
			this.pnlPicture.Controls.Add(this.btnNextPage);
			this.pnlPicture.Controls.Add(this.btnPreviousPage);
			this.pnlPicture.Controls.Add(this.cbCounter);
			this.pnlPicture.Controls.Add(this.pbFamilyImage);
			this.pnlPicture.Location = new System.Drawing.Point(838, 179);
			this.pnlPicture.Name = "pnlPicture";
			this.pnlPicture.Size = new System.Drawing.Size(150, 178);
			this.pnlPicture.TabIndex = 4;
			this.pnlPicture.Visible = false;
			this.pnlPicture.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.pnlPicture_PreviewKeyDown);
			// lbPage
			this.lbPage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lbPage.AutoSize = true;
			this.lbPage.Location = new System.Drawing.Point(67, 158);
			this.lbPage.Name = "lbPage";
			this.lbPage.Size = new System.Drawing.Size(23, 12);
			this.lbPage.TabIndex = 5;
			this.lbPage.Text = "共计0";
			this.lbPage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// btnNextPage
			this.btnNextPage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnNextPage.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
			this.btnNextPage.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnNextPage.Location = new System.Drawing.Point(125, 154);
			this.btnNextPage.Name = "btnNextPage";
			this.btnNextPage.Size = new System.Drawing.Size(20, 20);
			this.btnNextPage.TabIndex = 4;
			this.btnNextPage.Text = ">";
			this.btnNextPage.UseVisualStyleBackColor = false;
			this.btnNextPage.Click += new System.EventHandler(this.btnNextPage_Click);
			// btnPreviousPage
			this.btnPreviousPage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnPreviousPage.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
			this.btnPreviousPage.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnPreviousPage.Location = new System.Drawing.Point(3, 154);
			this.btnPreviousPage.Name = "btnPreviousPage";
			this.btnPreviousPage.Size = new System.Drawing.Size(20, 20);
			this.btnPreviousPage.TabIndex = 4;
			this.btnPreviousPage.Text = "<";
			this.btnPreviousPage.UseVisualStyleBackColor = false;
			this.btnPreviousPage.Click += new System.EventHandler(this.btnPreviousPage_Click);
			// cbCounter
			this.cbCounter.FormattingEnabled = true;
			this.cbCounter.Location = new System.Drawing.Point(3, 108);
			this.cbCounter.Name = "cbCounter";
			this.cbCounter.Size = new System.Drawing.Size(144, 20);
			this.cbCounter.TabIndex = 3;
			this.cbCounter.Visible = false;
			// epMain
			this.epMain.ContainerControl = this;
			// FormMain
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(827, 440);
			this.Controls.Add(this.pnlPicture);
			this.Controls.Add(this.pnlSelectCategory);
			this.Controls.Add(this.scMain);
			this.Name = "FormMain";
			this.Text = "族管理器";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
			this.Load += new System.EventHandler(this.FormMain_Load);
			this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.FormMain_PreviewKeyDown);
			this.cmDriver.ResumeLayout(false);
			this.cmRoot.ResumeLayout(false);
			this.scMain.Panel1.ResumeLayout(false);
			this.scMain.Panel1.PerformLayout();
			this.scMain.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.scMain)).EndInit();
			this.scMain.ResumeLayout(false);
			this.scLeft.Panel1.ResumeLayout(false);
			this.scLeft.Panel1.PerformLayout();
			this.scLeft.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.scLeft)).EndInit();
			this.scLeft.ResumeLayout(false);
			this.scTv.Panel1.ResumeLayout(false);
			this.scTv.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.scTv)).EndInit();
			this.scTv.ResumeLayout(false);
			this.ssStatus.ResumeLayout(false);
			this.ssStatus.PerformLayout();
			this.scHorMain.Panel1.ResumeLayout(false);
			this.scHorMain.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.scHorMain)).EndInit();
			this.scHorMain.ResumeLayout(false);
			this.scVer2.Panel1.ResumeLayout(false);
			this.scVer2.Panel2.ResumeLayout(false);
			this.scVer2.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.scVer2)).EndInit();
			this.scVer2.ResumeLayout(false);
			this.scVer1.Panel1.ResumeLayout(false);
			this.scVer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.scVer1)).EndInit();
			this.scVer1.ResumeLayout(false);
			this.cmFamily.ResumeLayout(false);
			this.scVer3.Panel1.ResumeLayout(false);
			this.scVer3.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.scVer3)).EndInit();
			this.scVer3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dtvParameters)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbFamilyImage)).EndInit();
			this.cmLocalDir.ResumeLayout(false);
			this.pnlSelectCategory.ResumeLayout(false);
			this.pnlSelectCategory.PerformLayout();
			this.pnlPicture.ResumeLayout(false);
			this.pnlPicture.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.epMain)).EndInit();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Only Role 0 gives editing power (label editing, dragging, renaming and deleting
		/// folders); any other role, including the default 1, gives none.
		/// </summary>
		bool CheckPower(MyUser user)
		{
			bool Access = (user.Role == 0);
			return Access;
		}
		/// <summary>
		/// Reads settings, prepares the cache folder, restores the checkbox states, then fills the
		/// local branch from stored folders and the remote branch from the server.
		/// </summary>
		private void FormMain_Load(object sender, System.EventArgs e)
		{
			// A primary setting longer than one character counts as configured; otherwise both
			// services keep their built-in URLs and the remote branch below is not filled.
			if (SettingsStore.GetPrimarySetting().Length > 1)
			{
				_webService.Url = SettingsStore.GetPrimarySetting();
				_dbService.Url = SettingsStore.GetSecondarySetting();
			}
			// The local database is opened only when its file exists; a failure to open it is
			// ignored and DBM.DB is left as it was.
			string databaseName = SettingsStore.ReadSetting("DatabaseName");
			if (File.Exists(databaseName))
			{
				try
				{
					DBM.DB = new AccessHelper(databaseName);
				}
				catch (Exception)
				{
				}
			}
			TEMP_PATH = SettingsStore.ReadSetting("SafeBackupPath");
			// When the configured backup folder is missing, a "族文件备份" folder under the user's
			// documents is used and created.
			if (!Directory.Exists(TEMP_PATH))
			{
				TEMP_PATH = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\族文件备份";
				Directory.CreateDirectory(TEMP_PATH);
			}
			// Expects the format written by FormMain_FormClosing, e.g.
			// "bl_1_Value=True;bl_2_Value=False;bl_3_Value=True;treeViewWidth=0"; each of the
			// first three entries is split on '=' and its right side parsed, so "bl_1_Value=True"
			// gives true. Fewer than three entries makes the indexing throw.
			string strCheck = SettingsStore.ReadSetting("CheckBoxValue");
			string[] ary = strCheck.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			bool bl_1 = (Convert.ToBoolean((ary[0].Split('='))[1]));
			bool bl_2 = (Convert.ToBoolean((ary[1].Split('='))[1]));
			bool bl_3 = (Convert.ToBoolean((ary[2].Split('='))[1]));
			chCategory.Checked = bl_1;
			chFileName.Checked = bl_2;
			chChangView.Checked = bl_3;

			// Tree label editing, tree drag-and-drop and list renaming all follow the same
			// permission test.
			tvExploer.LabelEdit = CheckPower(_myUser);
			tvExploer.AllowDrop = CheckPower(_myUser);
			lvSearchResult.LabelEdit = CheckPower(_myUser);

			// The category button is enabled only while the "全库" (server search) box is checked,
			// and follows it as it changes.
			btnSelectCateGory.DataBindings.Add("Enabled", chFileName, "Checked", true, DataSourceUpdateMode.OnPropertyChanged);
			//删除临时文件
			string[] fileCollection = Directory.GetFiles(TEMP_PATH);
			for (int i = 0; i < fileCollection.Length; i++)
			{
				string _item = fileCollection[i];
				try
				{
					File.Delete(_item);
				}
				catch (Exception)
				{
					continue;
				}
			}
			try
			{
				// Stored local folders that no longer exist on disk are left out of the tree but
				// stay in the store.
				List<DirectoryEntity> allDir = DirectoryService.GetAllDirectories();
				foreach (var item in allDir)
				{
					//check the exist
					if (!Directory.Exists(item.Dir)) continue;
					// AddTreeNode walks the whole folder tree on disk, so a large folder adds many
					// nodes here.
					TreeNode tn1 = AddTreeNode(item.Dir, tvExploer.Nodes[0]);
					tn1.ContextMenuStrip = cmLocalDir;
				}
			}
			catch (Exception)
			{
				RevitTools.ShowMessageBox("错误：无法获取本地目录信息", "本地目录");
			}

			if (SettingsStore.GetPrimarySetting().Length > 1)
			{
				try
				{
					// Failures anywhere in this block are ignored, leaving the remote branch
					// partly or wholly empty.
					_rootFolder = _webService.GetRoot();
					_rootFamilyFiles.AddRange(_webService.GetRootFamilyDirectory1());
					tvExploer.Nodes[1].Tag = _rootFolder;
					tvExploer.Nodes[1].Nodes.Clear();
					string[] rootNods = _webService.GetRootFamilyDirectory1();
					foreach (var item in rootNods)
					{
						TreeNode tnTemp = AddTreeNodeFromRemote(item, tvExploer.Nodes[1]);
						tnTemp.ContextMenuStrip = cmRoot;
						// Selecting each folder that has subfolders raises AfterSelect, which adds
						// the "展开" placeholder child so the node shows an expand box; it also
						// lists that folder's files as a side effect.
						if (_webService.GetRootFamilyDirectory2(item).Length > 0)
						{
							tvExploer.SelectedNode = tnTemp;
						}

					}
					// Clears the temporary selection made in the loop above.
					tvExploer.SelectedNode = null;
				}
				catch (Exception)
				{
				}

			}
			// Detaches itself so the setup runs only once for this form.
			this.Load -= new System.EventHandler(FormMain_Load);
		}

		/// <summary>
		/// ImageKey is the family's file path, the same key used when icons are added to
		/// ilSmallIcon, so each item finds its own picture; families already loaded in the project
		/// are shown red.
		/// </summary>
		ListViewItem FamilyToListViewItem(MyFamily fm)
		{

			ListViewItem item = new ListViewItem();
			item.Text = fm.FamilyName;
			item.Tag = fm;
			item.ImageKey = fm.FamilyRfaFile;
			if (fm is LoadedFamily)
			{
				item.ForeColor = System.Drawing.Color.Red;
			}
			return item;
		}
		/// <summary>
		/// The remote path is kept in Tag, which is how other handlers tell remote items from local
		/// ones; the "Image:" prefix matches the keys under which thumbnails are added.
		/// </summary>
		ListViewItem RemoteFileToListViewItem(string fileName)
		{
			ListViewItem item = new ListViewItem();
			item.Text = Path.GetFileNameWithoutExtension(fileName);
			item.Tag = fileName;
			item.ImageKey = (@"Image:" + fileName);
			item.ForeColor = System.Drawing.Color.Green;
			return item;
		}
		/// <summary>
		/// The chosen folder is skipped when a top-level local node already has exactly the same
		/// path string; otherwise it is added to the tree and saved, and the node stays even if
		/// saving fails.
		/// </summary>
		void miAddDirectory_Click(object sender, System.EventArgs e)
		{
			if (fbdFolder.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
			string selPath = fbdFolder.SelectedPath;
			foreach (TreeNode item in tvExploer.Nodes[0].Nodes)
			{
				if (item.Tag.ToString() == selPath) return;
			}
			TreeNode tn = AddTreeNode(selPath, tvExploer.Nodes[0]);
			tn.ContextMenuStrip = this.cmLocalDir;
			try
			{
				DirectoryEntity dir = new DirectoryEntity();
				dir.Dir = selPath;
				dir.IsLocal = true;
				DirectoryService.AddDirectory(dir);
			}
			catch (Exception)
			{
				System.Windows.Forms.MessageBox.Show("错误：无法获取本地目录信息");
			}

		}

		/// <summary>
		/// Rebuilds the remote branch's first level from the server; deeper levels reload lazily
		/// through the placeholder child.
		/// </summary>
		void miRefreshRoot_Click(object sender, System.EventArgs e)
		{
			tvExploer.Nodes[1].Nodes.Clear();
			string[] rootNods = _webService.GetRootFamilyDirectory1();
			foreach (var item in rootNods)
			{
				TreeNode tnTemp = AddTreeNodeFromRemote(item, tvExploer.Nodes[1]);
				tnTemp.ContextMenuStrip = cmRoot;
				if (_webService.GetRootFamilyDirectory2(item).Length > 0)
				{
					tvExploer.SelectedNode = tnTemp;
				}
			}
			tvExploer.SelectedNode = null;
		}

		/// <summary>
		/// Adds a node for the folder and, recursively, for every subfolder on disk; the text is
		/// the name without any extension, so a folder "a.b" shows as "a", while Tag keeps the full
		/// path.
		/// </summary>
		TreeNode AddTreeNode(string changeDir, TreeNode parentNode)
		{
			TreeNode tempTn = new TreeNode(Path.GetFileNameWithoutExtension(changeDir));
			tempTn.Tag = changeDir;
			tempTn.ContextMenuStrip = cmLocalDir;
			parentNode.Nodes.Add(tempTn);
			//添加子节点
			string[] childDirs = Directory.GetDirectories(changeDir);
			foreach (var item in childDirs)
			{
				AddTreeNode(item, tempTn);
			}
			return tempTn;

		}

		/// <summary>
		/// Adds one remote node with no children; subfolders come later through the placeholder and
		/// AfterExpand.
		/// </summary>
		TreeNode AddTreeNodeFromRemote(string changeDir, TreeNode parentNode)
		{
			TreeNode tempTn = new TreeNode(Path.GetFileNameWithoutExtension(changeDir));
			tempTn.Tag = changeDir;

			parentNode.Nodes.Add(tempTn);
			return tempTn;

		}

		/// <summary>
		/// Refills the result list for the selected node, choosing the source by which root the
		/// node is under and its depth.
		/// </summary>
		void tvExploer_AfterSelect(object sender, TreeViewEventArgs e)
		{
			lvSearchResult.Items.Clear();

			int level = tvExploer.SelectedNode.Level;
			// Upload and folder buttons work only for remote nodes below the root and only when
			// the user may upload.
			bool bl = level > 0 && tvExploer.SelectedNode.FullPath.StartsWith("远程库") && _myUser.At_Upload;
			btnUpLoadFile.Enabled = bl;
			btnCreateDir.Enabled = btnUpLoadDir.Enabled = bl;

			// The local root shows the results of the last local search rather than any folder.
			if (e.Node.Text == "本地库")
			{
				this.ilSmallIcon.Images.Clear();
				foreach (var item in _tmpFamilyFiles)
				{
					MyFamily fm = FamilyTools.GetMyFamilyFromFile(item);
					ListViewItem item1 = FamilyToListViewItem(fm);
					lvSearchResult.Items.Add(item1);
					System.Drawing.Image image = FamilyTools.GetImage(item);
					if (image != null)
						this.ilSmallIcon.Images.Add(item, image);
				}
				lvSearchResult.LargeImageList = this.ilSmallIcon;
			}
			else if (e.Node.Level > 0 && e.Node.FullPath.StartsWith("本地库"))
			{
				// A local folder node lists the families FamilyTools finds in its Tag folder, with
				// icons keyed as GetImages returns them.
				List<MyFamily> localFamilies = FamilyTools.GetFamiliesFromFolder(e.Node.Tag.ToString());
				this.ilSmallIcon.Images.Clear();
				foreach (var item in localFamilies)
				{
					lvSearchResult.Items.Add(FamilyToListViewItem(item));
				}
				foreach (var item in FamilyTools.GetImages(e.Node.Tag.ToString()))
				{
					if (item.Value == null) continue;
					this.ilSmallIcon.Images.Add(item.Key, item.Value);
				}
				lvSearchResult.LargeImageList = this.ilSmallIcon;
			}
			else if (e.Node.Level == 0 && e.Node.FullPath.StartsWith("远程库"))
			{
				// A failure here, thumbnail included, ends the whole listing, so files after the
				// failing one are not shown.
				try
				{
					string[] fileNamees = _webService.GetRootFamilyFile1();
					foreach (var fileName in fileNamees)
					{
						// Only .rfa files are listed; other files on the server, such as images,
						// are skipped.
						if (Path.GetExtension(fileName) != ".rfa") continue;
						lvSearchResult.Items.Add(this.RemoteFileToListViewItem(fileName));
						byte[] buffer = _webService.GetThumbnail(fileName, _picWidth, _picHeight);
						Bitmap pic = null;
						using (MemoryStream stream = new MemoryStream(buffer))
						{
							pic = new Bitmap(stream);
						}
						if (pic == null) continue;
						this.ilSmallIcon.Images.Add(@"Image:" + fileName, pic);
					}

				}
				catch (Exception)
				{
				}
			}
			else if (e.Node.Level > 0 && e.Node.FullPath.StartsWith("远程库"))
			{
				string[] files;
				// When the folder listing fails, a message is shown and the list stays empty.
				try
				{
					files = _webService.GetRootFamilyFile2(e.Node.Tag.ToString());
				}
				catch
				{
					RevitUtils.RevitTools.ShowMessageBox("无服务器连接", "本地目录");
					return;
				}
				foreach (var item in files)
				{

					if (Path.GetExtension(item) != ".rfa") continue;
					lvSearchResult.Items.Add(this.RemoteFileToListViewItem(item));
					// Thumbnail failures here are caught per file, so the item stays listed
					// without an icon.
					try
					{

						byte[] buffer = _webService.GetThumbnail(item, _picWidth, _picHeight);
						Bitmap pic = null;
						using (MemoryStream stream = new MemoryStream(buffer))
						{
							pic = new Bitmap(stream);
						}
						if (pic == null) continue;
						this.ilSmallIcon.Images.Add(@"Image:" + item, pic);
					}
					catch (Exception)
					{
					}

				}
				// Adds the "展开" placeholder when the server folder has subfolders and the node has
				// no children yet, so it can be expanded and loaded on demand.
				string[] re = _webService.GetRootFamilyDirectory2(e.Node.Tag.ToString());
				if (re.Length > 0 && e.Node.Nodes.Count == 0)
					e.Node.Nodes.Add("展开");
			}
		}

		/// <summary>
		/// Replaces the placeholder with the real remote subfolders; a node whose only child is not
		/// "展开" has already been loaded and is left alone.
		/// </summary>
		void tvExploer_AfterExpand(object sender, TreeViewEventArgs e)
		{
			if (e.Node.Level <= 0 || !e.Node.FullPath.StartsWith("远程库")) return;
			if (e.Node.Nodes.Count != 1) return;
			TreeNode tnTemp = e.Node.Nodes[0];
			if (tnTemp.Text != "展开") return;
			e.Node.Nodes.Clear();
			string[] tempF = _webService.GetRootFamilyDirectory2(e.Node.Tag.ToString());
			foreach (var item2 in tempF)
			{
				TreeNode tn = AddTreeNodeFromRemote(item2, e.Node);
				tn.ContextMenuStrip = this.cmRoot;
				// Selecting each child that has subfolders makes AfterSelect add its placeholder,
				// one level ahead of the user; the selection is cleared afterwards.
				if (_webService.GetRootFamilyDirectory2(item2).Length > 0)
				{
					this.tvExploer.SelectedNode = tn;
				}

			}
			tvExploer.SelectedNode = null;
		}

		void tvExploer_MouseClick(object sender, MouseEventArgs e)
		{
		}

		/// <summary>
		/// A right click selects the node under the cursor so context menu handlers, which read
		/// SelectedNode, act on that node.
		/// </summary>
		void tvExploer_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			TreeView tv = sender as TreeView;
			System.Drawing.Point myPoint = tv.PointToClient(Cursor.Position);
			TreeViewHitTestInfo hi = tv.HitTest(myPoint.X, myPoint.Y);
			TreeNode tn = hi.Node;
			if (tn == null)
				return;
			if (MouseButtons.Right == e.Button)
			{
				tv.SelectedNode = tn;
			}
		}

		void tvExploer_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
		}

		/// <summary>
		/// Runs a local search, a server search or both, according to the two checkboxes, appending
		/// all hits to one cleared list.
		/// </summary>
		void btnSearch_Click(object sender, System.EventArgs e)
		{
			this.epMain.SetError(tbKeyWord, string.Empty);
			string searchWord = this.tbKeyWord.Text.Trim();
			// An empty keyword only marks the text box with an error and searches nothing.
			if (string.IsNullOrEmpty(searchWord))
			{
				this.epMain.SetError(tbKeyWord, "族名不能为空");
				return;
			}
			_tmpFamilyFiles.Clear();
			this.lvSearchResult.Items.Clear();
			this.ilSmallIcon.Images.Clear();
			// Searches each top-level local folder and all its subfolders for file names
			// containing the keyword.
			if (this.chCategory.Checked)
			{
				foreach (TreeNode item in tvExploer.Nodes[0].Nodes)
				{
					FindFile(searchWord, item.Tag.ToString(), _tmpFamilyFiles);
				}

				foreach (var item in _tmpFamilyFiles)
				{
					MyFamily fm = FamilyTools.GetMyFamilyFromFile(item);
					ListViewItem item1 = FamilyToListViewItem(fm);
					lvSearchResult.Items.Add(item1);
					System.Drawing.Image image = FamilyTools.GetImage(item);
					if (image == null) continue;
					this.ilSmallIcon.Images.Add(item, image);
				}
				lvSearchResult.LargeImageList = this.ilSmallIcon;

			}
			// The server search is filtered by the checked categories, the running Revit version
			// number and the "总是显示该列表" checkbox, and matches by file name.
			if (chFileName.Checked)
			{
				try
				{
					string key = @"FileName";
					int versionNum = int.Parse(RevitTools.RevitUIApp.Application.VersionNumber);
					SearchResult[] paths = _dbService.SearchData(this._searchCategroys.ToArray(), versionNum, chbVisible.Checked, key, tbKeyWord.Text);
					// An empty result shows "无记录" and returns; local hits listed above stay in the
					// list.
					if (paths.Length == 0)
					{
						System.Windows.Forms.MessageBox.Show("无记录");
						return;
					}
					List<SearchResult> wordlist = paths.ToList();
					_tmpFamilyFiles2.Clear();
					_tmpFamilyFiles2.AddRange(wordlist.Select(p => p.Path).ToList());

					foreach (var item in _tmpFamilyFiles2)
					{
						lvSearchResult.Items.Add(this.RemoteFileToListViewItem(item));
						byte[] buffer = _webService.GetThumbnail(item, _picWidth, _picHeight);
						Bitmap pic = null;
						using (MemoryStream stream = new MemoryStream(buffer))
						{
							pic = new Bitmap(stream);
						}
						if (pic == null) continue;
						this.ilSmallIcon.Images.Add(@"Image:" + item, pic);
					}

				}
				catch (Exception ex)
				{
					System.Windows.Forms.MessageBox.Show(@"错误:" + ex.Message);
				}
			}
		}

		/// <summary>
		/// Searches every child folder of the local root, or the node's own folder and its
		/// subfolders for any other node.
		/// </summary>
		void RefreshTree(string keyword, TreeNode parentNode)
		{
			_tmpFamilyFiles.Clear();
			this.lvSearchResult.Items.Clear();
			this.ilSmallIcon.Images.Clear();
			// The local root searches each top-level folder under it; a deeper node searches its
			// own folder and subfolders.
			if (parentNode.Level == 0)
				foreach (TreeNode item in parentNode.Nodes)
				{
					FindFile(keyword, item.Tag.ToString(), _tmpFamilyFiles);
				}
			if (parentNode.Level > 0)
			{
				FindFile(keyword, parentNode.Tag.ToString(), _tmpFamilyFiles);
			}
			foreach (var item in _tmpFamilyFiles)
			{
				MyFamily fm = FamilyTools.GetMyFamilyFromFile(item);
				ListViewItem item1 = FamilyToListViewItem(fm);
				lvSearchResult.Items.Add(item1);
				System.Drawing.Image image = FamilyTools.GetImage(item);
				if (image == null) continue;
				this.ilSmallIcon.Images.Add(item, image);
			}
			this.lvSearchResult.LargeImageList = this.ilSmallIcon;
		}

		/// <summary>
		/// Searches every local folder, starting at the local root node.
		/// </summary>
		void RefreshTree(string keyword)
		{
			this.RefreshTree(keyword, tvExploer.Nodes[0]);
		}
		/// <summary>
		/// Asks for a keyword, then searches the right-clicked local node; a cancelled prompt does
		/// nothing.
		/// </summary>
		void miSearchLocal_Click(object sender, System.EventArgs e)
		{
			string keyword = string.Empty;
			TreeNode tnSelect = tvExploer.SelectedNode;
			PromptDialog pd = new PromptDialog();
			if (pd.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
			keyword = pd.KeyWords;
			this.RefreshTree(keyword, tnSelect);

		}

		/// <summary>
		/// Server search within the given categories, always with the visibility flag set; hits are
		/// appended to the list, which is not cleared first.
		/// </summary>
		void FindFile(string key, string[] refurList)
		{
			try
			{
				string keyName = @"FileName";
				int versionNum = int.Parse(RevitTools.RevitUIApp.Application.VersionNumber);
				SearchResult[] paths = _dbService.SearchData(refurList, versionNum, true, keyName, key);
				if (paths.Length == 0)
				{
					System.Windows.Forms.MessageBox.Show("无记录");
					return;
				}
				//查询到符合要求的记录
				List<SearchResult> wordlist = paths.ToList();
				_tmpFamilyFiles2.Clear();
				_tmpFamilyFiles2.AddRange(wordlist.Select(p => p.Path).ToList());
				foreach (var item in _tmpFamilyFiles2)
				{
					lvSearchResult.Items.Add(this.RemoteFileToListViewItem(item));
					byte[] buffer = _webService.GetThumbnail(item, _picWidth, _picHeight);
					Bitmap pic = null;
					using (MemoryStream stream = new MemoryStream(buffer))
					{
						pic = new Bitmap(stream);
					}
					if (pic == null) continue;
					this.ilSmallIcon.Images.Add(@"Image:" + item, pic);
				}

			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(@"错误:" + ex.Message);
			}
		}

		void miSearchForFile_Click(object sender, System.EventArgs e)
		{
			string keyword = string.Empty;
			TreeNode tnSelect = tvExploer.SelectedNode;
			PromptDialog pd = new PromptDialog();
			if (pd.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
			keyword = pd.KeyWords;
			// The category is the second segment of the node's display path, e.g. "远程库\洁具\马桶"
			// gives "洁具"; this menu item is shown only for nodes below the root, so the segment
			// exists.
			string category = tnSelect.FullPath.Split('\\')[1];
			FindFile(keyword, new string[] { category });
		}
		/// <summary>
		/// Adds every .rfa file under the path, recursively, whose name without extension contains
		/// the key ignoring case; e.g. key "door" matches "Single-Door.rfa".
		/// </summary>
		void FindFile(string key, string path, List<string> paths)
		{
			string[] key2 = Directory.GetFiles(path, @"*.rfa");
			for (int i = 0; i < key2.Length; i++)
			{
				string item2 = key2[i];
				if (!Path.GetFileNameWithoutExtension(item2).ToLower().Contains(key.ToLower())) continue;
				paths.Add(item2);
			}
			string[] key3 = Directory.GetDirectories(path);
			foreach (var item2 in key3)
			{
				FindFile(key, item2, paths);

			}
		}
		/// <summary>
		/// Saves the category filter and the three checkbox states in the format FormMain_Load
		/// parses; treeViewWidth is always written as "0" and any failure is ignored.
		/// </summary>
		void FormMain_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			try
			{
				// The filter is written only when it was loaded or set this session; otherwise the
				// stored value is left alone.
				if(this._categrotyFilter!=null)
				{
					StringBuilder sb=new StringBuilder();
					foreach (var item in this._categrotyFilter)
					{
						sb.Append(item + ",");
					}
					SettingsStore.WriteSetting("FamilyCategory", sb.ToString().TrimEnd(','));
				}
				//記錄下最後操作的信息
				SettingsStore.WriteSetting(@"CheckBoxValue",
				                      string.Format(
					                      "bl_1_Value={0};bl_2_Value={1};bl_3_Value={2};treeViewWidth={3}",
					                      this.chCategory.Checked, chFileName.Checked, this.chChangView.Checked,
					                      "0"));
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Downloads each selected remote item into a chosen local folder as "&lt;item
		/// text&gt;.rfa", stepping the progress bar once per item.
		/// </summary>
		void miDownLoadFileFromRFA_Click(object sender, System.EventArgs e)
		{
			DownUpForm p = new DownUpForm("请选择下载目录", new TreeNode("本地库"));
			if (p.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
			pbProgress.Value = 0;
			pbProgress.Visible = true;
			string distPath = p.SelectedPath;
			this.pbProgress.Maximum = this.lvSearchResult.SelectedItems.Count;
			System.Collections.IEnumerator iem = this.lvSearchResult.SelectedItems.GetEnumerator();
			while(iem.MoveNext())
			{
				ListViewItem lvItem = iem.Current as ListViewItem;
				// The menu item is shown only when the first selected item has a string Tag, so
				// the Tag is taken as the remote path.
				object tag = lvItem.Tag;
				string itemName = lvItem.Text;
				string desFile = distPath + "\\" + itemName + ".rfa";
				DownLoadVersionDirectory(tag.ToString(), itemName, desFile);
				pbProgress.PerformStep();
			}
			pbProgress.Visible = false;
			
		}
		/// <summary>
		/// Uploads each selected local family into a chosen remote folder, skipping names that
		/// already exist there, and records each upload on the search service.
		/// </summary>
		void miUpLoadFileFromLFA_Click(object sender, System.EventArgs e)
		{
			DownUpForm p = new DownUpForm("请选择上传文件夹", new TreeNode("远程库"));
			bool isExistsSameName = false;
			if (p.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

			pbProgress.Value = 0;
			pbProgress.Visible = true;
			string srcPath = p.SelectedPath;

			this.pbProgress.Maximum = this.lvSearchResult.SelectedItems.Count;

			IEnumerator iem = this.lvSearchResult.SelectedItems.GetEnumerator();
			while (iem.MoveNext())
			{
				ListViewItem lvItem = iem.Current as ListViewItem;
				// The menu item is shown only for local items, so the Tag is taken to be a
				// MyFamily.
				MyFamily tag = lvItem.Tag as MyFamily;
				string srcPath2 = tag.FamilyRfaFile;
				string tempItemName = lvItem.Text;
				string desFile = srcPath + "\\" + tempItemName + ".rfa";
				if (this._webService.IsExistsFile(desFile))
				{
					if (!isExistsSameName && !this._myUser.At_Edit)
					{
						System.Windows.Forms.MessageBox.Show("无此权限");
					}
					continue;
				}
				UpLoadFile(srcPath2, desFile);
				//上传数据
				string tempPath = Path.GetDirectoryName(desFile);
				// Cuts the remote root off the destination folder and keeps its parent; e.g. root
				// "R" and file "R\A\B\x.rfa" give "A\B", then "A". A file directly in "R\A" gives
				// an empty string.
				string version = Path.GetDirectoryName(tempPath.Substring(_rootFolder.Length + 1));
				string desPath = string.Empty;
				_dbService.InsertData(Path.GetFileName(desFile), desFile, version, desPath, FamilyTools.GetVersion(srcPath2).ToString());
				pbProgress.PerformStep();
			}
			pbProgress.Visible = false;
		}
		/// <summary>
		/// Uploads one family into a remote folder unless a file of that name is already there,
		/// then records it with its category and the file's version.
		/// </summary>
		void UploadFamily(MyFamily family, string desAdress)
		{
			string srcFiles = family.FamilyRfaFile;
			string fileName = Path.GetFileNameWithoutExtension(srcFiles);
			string desFile = desAdress + "\\" + fileName + ".rfa";
			if (_webService.IsExistsFile(desFile)) return;
			UpLoadFile(srcFiles, desFile);
			string desDirectory = Path.GetDirectoryName(desFile);
			// The category is the third segment of the destination folder; e.g. "D:\Lib\洁具\马桶"
			// splits into "D:", "Lib", "洁具", "马桶" and gives "洁具".
			string category = desDirectory.Split('\\', Path.DirectorySeparatorChar)[2];
			string desPath = string.Empty;
			_dbService.InsertData(Path.GetFileName(desFile), desFile, category, desPath, FamilyTools.GetVersion(srcFiles).ToString());
		}
		/// <summary>
		/// Opens the single selected family for editing in Revit, downloading a remote one into
		/// TEMP_PATH first, then closes this window.
		/// </summary>
		void btnOpenFamily_Click(object sender, System.EventArgs e)
		{
			if (this.lvSearchResult.SelectedItems.Count != 1) return;
			if (lvSearchResult.SelectedItems[0].Tag is MyFamily)
			{
				MyFamily myFamily = this.lvSearchResult.SelectedItems[0].Tag as MyFamily;
				try
				{
					// The preview document is closed first; failures to close are ignored.
					if (this._document != null)
					{
						try
						{
							this._document.Close(false);
						}
						catch (Exception)
						{
						}

					}
					FamilyTools.OpenFamilyFile(myFamily.FamilyRfaFile);

				}
				catch (Exception ex)
				{
					// On failure the message is shown and the window stays open.
					System.Windows.Forms.MessageBox.Show(ex.Message);
					return;
				}
			}

			else if (lvSearchResult.SelectedItems[0].Tag is string)
			{
				try
				{
					string remoteFilePath = this.lvSearchResult.SelectedItems[0].Tag.ToString();
					string fileName = this.lvSearchResult.SelectedItems[0].Text;
					string localTempFileName = TEMP_PATH + @"\" + fileName + ".rfa";
					if (this._document != null)
					{
						try
						{
							this._document.Close(false);
						}
						catch (Exception)
						{
						}

					}
					// A cached copy in TEMP_PATH of the same remote file is reused, not downloaded again.
					if (!IsCachedCopyOf(localTempFileName, remoteFilePath)) DownLoadVersionDirectory(remoteFilePath, fileName);
					FamilyTools.OpenFamilyFile(localTempFileName);

				}
				catch (Exception ex)
				{
					System.Windows.Forms.MessageBox.Show(ex.Message);
					return;
				}
			}

			// Reached after a successful open, and also when the Tag is neither a family nor a
			// string.
			Close();
		}
		/// <summary>
		/// Rebuilds the parameter grid from the family's parameter table: one text column per title
		/// and one row per data entry, cells in title order.
		/// </summary>
		void LoadRFAFile(MyFamily fileName)
		{
			dtvParameters.Columns.Clear();
			dtvParameters.Rows.Clear();
			FamilyParametersTable paramerTab= FamilyTools.GetParameterTable(fileName.FamilyRfaFile, fileName.FamilyDocument);
			foreach (string item in paramerTab.Title)
			{
				DataGridViewColumn a = new DataGridViewColumn(new DataGridViewTextBoxCell());
				a.HeaderText = item;
				dtvParameters.Columns.Add(a);
			}
			for (int i = 0; i < paramerTab.DataCount; i++)
			{
				List<string> rowData = paramerTab[i];
				DataGridViewRow row=new DataGridViewRow();
				foreach (var rowVal in rowData)
				{
					DataGridViewTextBoxCell cell=new DataGridViewTextBoxCell();
					cell.Value = rowVal;
					row.Cells.Add(cell);
				}
				dtvParameters.Rows.Add(row);
			}
		}
		/// <summary>
		/// True only for 3D views.
		/// </summary>
		static bool IsView(Autodesk.Revit.DB.View v)
		{
			bool IsSec = (v.ViewType == ViewType.ThreeD);
			return IsSec;
		}
		/// <summary>
		/// True only for floor plans.
		/// </summary>
		static bool IsView2(Autodesk.Revit.DB.View v)
		{
			bool IsSec = (v.ViewType == ViewType.FloorPlan);
			return IsSec;
		}
		/// <summary>
		/// Loads one fixed family file into the active document inside its own transaction and
		/// reports success without checking LoadFamily's result.
		/// </summary>
		public Result Haha(ExternalCommandData commandData, ref string message, ElementSet elements)
		{

			using (Transaction t = new Transaction(commandData.Application.ActiveUIDocument.Document, "加載设备"))
			{
				t.Start();
				commandData.Application.ActiveUIDocument.Document.LoadFamily(@"E:\FamilyDB2\洁具\马桶\简朴\BF2-01.rfa");
				t.Commit();
			}
			return Result.Succeeded;
		}
		/// <summary>
		/// Uploads the chosen files into the selected remote folder; .rfa files go through
		/// UploadFamily, which also records them, while any other file is sent as is. A file that
		/// fails is skipped silently.
		/// </summary>
		void btnUpLoadFile_Click(object sender, System.EventArgs e)
		{
			if (tvExploer.SelectedNode == null) return;
			string remoteDir = tvExploer.SelectedNode.Tag.ToString();
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Filter = ("Dart Files (*.rfa)|*.rfa");
			ofd.InitialDirectory = remoteDir;
			ofd.Title = ("请选择你要上传的族文件");
			ofd.Multiselect = true;
			if (ofd.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
			string[] fileNames = ofd.FileNames;
			foreach (var item in fileNames)
			{
				try
				{
					if (Path.GetExtension(item) == ".rfa")
					{
						UploadFamily(new UnloadedFamily(item), remoteDir);
					}
					else
					{
						UpLoadFile(item, remoteDir + "\\" + Path.GetFileName(item));
					}
				}
				catch (Exception)
				{
					continue;
				}
			}
		}
		/// <summary>
		/// Recreates the chosen local folder under the selected remote folder, e.g. "C:\x\Doors"
		/// under "R\A" becomes "R\A\Doors", then copies it in one recursive pass per file type.
		/// </summary>
		void btnUpLoadDir_Click(object sender, System.EventArgs e)
		{
			if (tvExploer.SelectedNode == null) return;
			string remoteDir = tvExploer.SelectedNode.Tag.ToString();
			FolderBrowserDialog fbd = new FolderBrowserDialog();
			if (fbd.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
			string srcPath = fbd.SelectedPath;
			string desPath = remoteDir + "\\" + Path.GetFileName(srcPath);
			_webService.CreateDir(desPath);
			UploadDirectory(srcPath, @"*.rfa", desPath);
			UploadDirectory(srcPath, @"*.png", desPath);
			UploadDirectory(srcPath, @"*.bmp", desPath);
			UploadDirectory(srcPath, @"*.jpg", desPath);
			UploadDirectory(srcPath, @"*.jpeg", desPath);
		}
		/// <summary>
		/// Uploads the files matching the pattern in this folder, then creates each subfolder
		/// remotely and recurses; failures are swallowed per file and per subfolder.
		/// </summary>
		void UploadDirectory(string srcDir, string pattern, string desAddress)
		{
			string[] desFiles = Directory.GetFiles(srcDir, pattern);
			foreach (var item in desFiles)
			{
				try
				{
					if (Path.GetExtension(item) == ".rfa")
					{
						UploadFamily(new UnloadedFamily(item), desAddress);
					}
					else
					{
						UpLoadFile(item, desAddress + "\\" + Path.GetFileName(item));
					}
				}
				catch (Exception)
				{
				}
			}
			string[] desDirs = Directory.GetDirectories(srcDir);
			foreach (var item in desDirs)
			{
				try
				{
					string tempPath = desAddress + "\\" + Path.GetFileName(item);
					_webService.CreateDir(tempPath);
					UploadDirectory(item, pattern, tempPath);
				}
				catch (Exception)
				{
				}
			}
		}
		/// <summary>
		/// Attaches image files to the selected remote family, naming each "&lt;family
		/// name&gt;&lt;N&gt;&lt;extension&gt;" in the family's remote folder.
		/// </summary>
		void miAdditionFile_Click(object sender, System.EventArgs e)
		{
			if (this.lvSearchResult.SelectedItems.Count != 1)
				return;
			ListViewItem item = this.lvSearchResult.SelectedItems[0];
			string remoteFile = item.Tag.ToString();
			string remoteDir = Path.GetDirectoryName(remoteFile);
			string familyName = Path.GetFileNameWithoutExtension(remoteFile);
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Filter = ("图片文件 (*.png;*.bmp;*.jpg;*.jpeg)|*.png;*.bmp;*.jpg;*.jpeg");
			ofd.Title = ("请选择你要增补的图片文件");
			ofd.Multiselect = true;
			if (ofd.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
			string[] fileNames = ofd.FileNames;
			// If any chosen file does not start with the family name, the user is asked once;
			// answering No cancels the whole attachment.
			foreach (string fileName in fileNames)
			{
				if (Path.GetFileNameWithoutExtension(fileName).StartsWith(familyName)) continue;
				if (MessageBox.Show("所选文件名称与族文件名称不一致,是否继续?", "删除目录", MessageBoxButtons.YesNo, MessageBoxIcon.Information) != System.Windows.Forms.DialogResult.Yes) return;
				break;
			}
			// Numbering continues after the last existing image; when the lookup fails it starts
			// at 1. E.g. with BF1.png and BF2.png on the server, two new files become BF3 and BF4.
			int index = 0;
			try
			{
				index = GetLastImageIndex(remoteFile);
			}
			catch (Exception)
			{
			}
			foreach (string fileName in fileNames)
			{
				string desFile = string.Concat(remoteDir, "\\", familyName, ++index, Path.GetExtension(fileName));
				try
				{
					UpLoadFile(fileName, desFile);
				}
				catch (Exception)
				{
				}
			}
		}
		/// <summary>
		/// Drops only the extension and keeps the folder, e.g. "R\A\x.rfa" gives "R\A\x".
		/// </summary>
		string GetPathWithoutExtension(string fileName)
		{
			string directory = Path.GetDirectoryName(fileName);
			string name = Path.GetFileNameWithoutExtension(fileName);
			return directory + "\\" + name;
		}
		/// <summary>
		/// Returns the first i from 1 to 25 where image i exists and image i+1 does not, for the
		/// same extension, checking png, bmp, jpg and jpeg in turn; 0 when none match. E.g. x1.png
		/// and x2.png give 2, but x1.png with x2.jpg gives 1.
		/// </summary>
		int GetLastImageIndex(string remoteFile)
		{
			string basePath = GetPathWithoutExtension(remoteFile);
			int lastIndex = 0;
			for (int i = 1; i <= 25; i++)
			{
				if (_webService.IsExistsFile(basePath + i + ".png") && !_webService.IsExistsFile(basePath + (i + 1) + ".png"))
				{
					lastIndex = i;
					break;
				}
				if (_webService.IsExistsFile(basePath + i + ".bmp") && !_webService.IsExistsFile(basePath + (i + 1) + ".bmp"))
				{
					lastIndex = i;
					break;
				}
				if (_webService.IsExistsFile(basePath + i + ".jpg") && !_webService.IsExistsFile(basePath + (i + 1) + ".jpg"))
				{
					lastIndex = i;
					break;
				}
				if (_webService.IsExistsFile(basePath + i + ".jpeg") && !_webService.IsExistsFile(basePath + (i + 1) + ".jpeg"))
				{
					lastIndex = i;
					break;
				}
			}
			return lastIndex;
		}
		/// <summary>
		/// The three action buttons are enabled unless the user lacks download rights and any
		/// selected item is remote.
		/// </summary>
		void lvSearchResult_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			btnLoadToProject.Enabled = btnOpenFamily.Enabled = btnLoadFamily.Enabled = true;
			if (this._myUser.At_DownLoad == false)
			{
				foreach (ListViewItem item in this.lvSearchResult.SelectedItems)
				{
					if (!(item.Tag is MyFamily))
					{
						btnLoadToProject.Enabled = btnOpenFamily.Enabled = btnLoadFamily.Enabled = false;
						break;
					}
				}
			}
		}
		/// <summary>
		/// Previews the single selected family; a remote one is downloaded into TEMP_PATH unless a
		/// cached copy of the same remote file is there.
		/// </summary>
		void btnLoadFamily_Click(object sender, System.EventArgs e)
		{
			if (this.lvSearchResult.SelectedItems.Count != 1)
				return;

			MyFamily myFamily = this.lvSearchResult.SelectedItems[0].Tag as MyFamily;
			if (myFamily != null)
			{
				if (this._document != null)
				{
					try
					{
						// A previous preview is closed through RevitTools.DoTransaction on this
						// path but directly on the remote path below; close failures are ignored
						// on both.
						RevitTools.DoTransaction(Close_Document,true);
					}
					catch (Exception)
					{
					}

				}
				PreviewFamily(myFamily);
				// The previewed document is kept so the next preview or open can close it.
				this._document = myFamily.FamilyDocument;
				return;
			}

			string remoteFilePath = this.lvSearchResult.SelectedItems[0].Tag.ToString();
			string fileName = this.lvSearchResult.SelectedItems[0].Text;
			string localTempFileName = TEMP_PATH + @"\" + fileName + ".rfa";
			if (this._document != null)
			{
				try
				{
					this._document.Close(false);
				}
				catch (Exception)
				{
				}

			}

			try
			{
				if (!IsCachedCopyOf(localTempFileName, remoteFilePath))
				{
					DownLoadVersionDirectory(remoteFilePath, fileName);
				}
				MyFamily mff = FamilyTools.GetMyFamilyFromFile(localTempFileName);
				PreviewFamily(mff);
				this._document = mff.FamilyDocument;
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message);
			}
		}
		/// <summary>
		/// A double click previews only once the parameter grid has columns.
		/// </summary>
		void lvSearchResult_DoubleClick(object sender, System.EventArgs e)
		{
			if (dtvParameters.Columns.Count <= 0) return;
			btnLoadFamily_Click(sender, e);
		}
		/// <summary>
		/// Reads the whole file into memory and sends it with the destination's folder and file
		/// name as separate arguments.
		/// </summary>
		void UpLoadFile(string srcPath, string destPath)
		{
			using (FileStream fileStream = File.OpenRead(srcPath))
			{
				using (BinaryReader br = new BinaryReader(fileStream))
				{
					byte[] buffer = br.ReadBytes((int)fileStream.Length);
					fileStream.Flush();
					_webService.UploadFile(buffer, Path.GetDirectoryName(destPath), Path.GetFileName(destPath));
				}
			}
		}
		/// <summary>
		/// Downloads into the cache as TEMP_PATH\&lt;name&gt;.rfa, the same path the open, preview
		/// and load handlers check.
		/// </summary>
		void DownLoadVersionDirectory(string remoteFile, string fileName)
		{
			string localFileName = TEMP_PATH + @"\" + fileName + ".rfa";
			DownLoadVersionDirectory(remoteFile, fileName, localFileName);
		}
		/// <summary>
		/// True when the local file exists and was downloaded from this remote path, or when no
		/// source is recorded for it. Two remote families both named "X" share TEMP_PATH\X.rfa, so
		/// recording the source makes the second one download again instead of reusing the first.
		/// </summary>
		bool IsCachedCopyOf(string localFileName, string remoteFile)
		{
			string source;
			if (!File.Exists(localFileName)) return false;
			return !_tempFileSources.TryGetValue(localFileName, out source) || source == remoteFile;
		}
		/// <summary>
		/// Overwrites the local file and records its remote source; an empty download writes and
		/// records nothing, leaving any earlier file and source as they were.
		/// </summary>
		void DownLoadVersionDirectory(string remoteFile, string fileName, string localFileName)
		{
			byte[] buffer = _webService.DownloadFile(remoteFile);
			if (buffer.Length > 0)
			{
				using (FileStream fs = new FileStream(localFileName, FileMode.Create))
				{
					fs.Write(buffer, 0, buffer.Length);
					_tempFileSources[localFileName] = remoteFile;

				}

			}
			
		}

		/// <summary>
		/// After one confirmation, deletes each selected item: local ones from disk after closing
		/// their document, remote ones from the server and then from the search records. An item
		/// whose delete fails stays in the list without a message.
		/// </summary>
		void miDeleteFile_Click(object sender, System.EventArgs e)
		{
			if (MessageBox.Show("注意：\n删除后,不可恢复!你确远程库中定删除该文件！", "删除文件", MessageBoxButtons.YesNo, MessageBoxIcon.Information) != System.Windows.Forms.DialogResult.Yes) return;

			IEnumerator iem = this.lvSearchResult.SelectedItems.GetEnumerator();
			while (iem.MoveNext())
			{
				ListViewItem lvItem = iem.Current as ListViewItem;

				if (lvItem.Tag is MyFamily)
				{
					MyFamily temp = lvItem.Tag as MyFamily;
					temp.CloseDocument();
					try
					{
						System.IO.File.Delete(temp.FamilyRfaFile);
						lvSearchResult.Items.Remove(lvItem);

					}
					catch (Exception)
					{
					}
				}

				else if (lvItem.Tag is string)
				{
					string tag = lvItem.Tag.ToString();
					try
					{
						_webService.DeleteFile(tag);
						lvSearchResult.Items.Remove(lvItem);
						_dbService.DeleteData(tag);
					}
					catch (Exception)
					{
					}
				}

			}

		}
		/// <summary>
		/// Shows or hides each item by the first selected item's kind and the user's rights, and
		/// cancels the menu when nothing is selected.
		/// </summary>
		void cmFamily_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (lvSearchResult.SelectedItems.Count == 0)
			{
				e.Cancel = true;
				return;
			}
			object tag = lvSearchResult.SelectedItems[0].Tag;
			if (tag is string)
			{
				miDeleteFile.Visible = true;
				miUpLoadFileFromLFA.Visible = false;
				miDownLoadFileFromRFA.Visible = true;
				miFileExplorer.Visible = false;
			}
			else
			{
				miDeleteFile.Visible = false;
				miDownLoadFileFromRFA.Visible = false;
				miUpLoadFileFromLFA.Visible = true;
				miFileExplorer.Visible = true;
			}
			miDownLoadFileFromRFA.Visible = miDownLoadFileFromRFA.Visible && this._myUser.At_DownLoad;
			miUpLoadFileFromLFA.Visible = miUpLoadFileFromLFA.Visible && this._myUser.At_Upload;
			miDeleteFile.Visible = miDeleteFile.Visible && this._myUser.At_Delete;

			// Renaming is offered only for one local item and only with editing power.
			miReanmeFile.Visible = (lvSearchResult.SelectedItems.Count == 1 && CheckPower(_myUser) &&
			                        lvSearchResult.SelectedItems[0].Tag is MyFamily);
			miLoadFamily.Visible = true;

			miFindOnServer.Visible = (lvSearchResult.SelectedItems.Count == 1 &&
			                          (!(tag is string) || this._myUser.At_DownLoad));

			miAdditionFile.Visible = (lvSearchResult.SelectedItems.Count == 1 &&
			                          tag is string && this._myUser.At_Upload);

			// These three lines set the final visibility and replace the earlier assignments to
			// the same items.
			miDeleteFile.Visible = (tag is string && this._myUser.At_Delete);
			miDownLoadFileFromRFA.Visible = (tag is string && this._myUser.At_DownLoad);
			miUpLoadFileFromLFA.Visible = (!(tag is string) && this._myUser.At_Upload);

			// Without download rights, loading is hidden when any selected item is remote.
			if (_myUser.At_DownLoad) return;
			foreach (ListViewItem item in this.lvSearchResult.SelectedItems)
			{
				if (!(item.Tag is MyFamily))
				{
					miLoadFamily.Visible = false;
				}
			}
		}
		/// <summary>
		/// Loads the selected families into the project.
		/// </summary>
		void btnLoadToProject_Click(object sender, System.EventArgs e)
		{
			this.CloseTransaction();
		}
		/// <summary>
		/// Same action as the button.
		/// </summary>
		void miLoadFamily_Click(object sender, System.EventArgs e)
		{
			this.CloseTransaction();
		}
		/// <summary>
		/// Closes the family's own document first, then loads the file into the project; on failure
		/// it shows the message and returns false.
		/// </summary>
		bool CheckLoadFamily(RevitUtils.UnloadedFamily unloadedFam)
		{
			unloadedFam.CloseDocument();

			try
			{
				FamilyTools.ExcecuteLoadFamily(unloadedFam.FamilyRfaFile);
				return true;
			}
			catch (Exception exception)
			{
				RevitTools.ShowMessageBox(@"加载失败:" + exception.Message, "本地目录");
				return false;
			}
		}
		/// <summary>
		/// Loads every selected family into the project. Local unloaded families load directly and
		/// turn red; already loaded ones are skipped. Remote ones are downloaded unless cached,
		/// loaded if not yet in the project, and then get a local MyFamily Tag, so later actions
		/// treat them as local files.
		/// </summary>
		void CloseTransaction()
		{
			bool isChanged = false;
			foreach (ListViewItem item in this.lvSearchResult.SelectedItems)
			{
				if (item.Tag is UnloadedFamily)
				{
					UnloadedFamily unloadedFam;
					unloadedFam = item.Tag as UnloadedFamily;
					if (CheckLoadFamily(unloadedFam))
					{
						item.ForeColor = System.Drawing.Color.Red;
					}
					continue;
				}
				if (!(item.Tag is string)) continue;
				if(isChanged==false && !this._myUser.At_DownLoad)
				{
					isChanged = true;
				}

				string tag = item.Tag.ToString();

				string text = item.Text;

				string localTempFileName = TEMP_PATH + @"\" + text + ".rfa";

				if (this._document != null)
				{
					try
					{
						this._document.Close(false);
					}
					catch (Exception)
					{
					}
				}


				if (!IsCachedCopyOf(localTempFileName, tag))
				{
					this.DownLoadVersionDirectory(tag, text);
				}
				MyFamily tempMyFamily= FamilyTools.GetMyFamilyFromFile(localTempFileName);
				tempMyFamily.CloseDocument();
				// A cached copy that reads as already loaded is skipped.
				if (!(tempMyFamily is UnloadedFamily))
				{continue;}
				UnloadedFamily temValue = tempMyFamily as UnloadedFamily;
				if (CheckLoadFamily(temValue))
				{

					MyFamily fmTemp = FamilyTools.GetMyFamilyFromFile(temValue.FamilyRfaFile);
					item.Tag = fmTemp;
					item.ForeColor = System.Drawing.Color.Red;
				}
			}
		}

		/// <summary>
		/// Closes the preview document without saving; passed to RevitTools.DoTransaction.
		/// </summary>
		void Close_Document()
		{
			_document.Close(false);
		}

		/// <summary>
		/// Only remote folders below the category level can be renamed; the roots, category folders
		/// and all local nodes are refused.
		/// </summary>
		void tvExploer_BeforeLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			bool canEdit = e.Node.FullPath.StartsWith("远程库") && e.Node.Level > 1;
			if (!canEdit)
			{
				e.CancelEdit = true;
			}
		}
		/// <summary>
		/// Renames the remote folder: the new path keeps the parent part and swaps the last
		/// segment, e.g. "R\A\Old" with label "New" gives "R\A\New".
		/// </summary>
		void tvExploer_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			if (e.CancelEdit) return;
			//the new label
			string lable = e.Label;
			if (e.Node.Tag == null)
			{
				e.CancelEdit = true;
				e.Node.EndEdit(e.CancelEdit);
				return;
			}
			//get full path
			string treeViewPath = e.Node.Tag.ToString();
			if (!string.IsNullOrEmpty(lable))
			{
				try
				{
					// Records are edited first, then the new folder is created and the old one
					// renamed on the server; any failure cancels the label change.
					string newPath = treeViewPath.Substring(0, treeViewPath.LastIndexOf('\\') + 1) + lable;
					//modify the database inforumation
					_dbService.EditPathData(treeViewPath, newPath);
					//ccreate the new dirctory
					_webService.CreateDir(newPath);
					//rename the directory
					_webService.Rename(treeViewPath, newPath);
					e.Node.Tag = newPath;
					//udpate all the directory
					e.Node.Collapse();
					e.Node.Nodes.Clear();
					e.Node.Nodes.Add(new TreeNode() { Text = "展开" });
				}
				catch (Exception)
				{
					e.CancelEdit = true;
				}
			}
			else
			{
				// A null label (no change) or an empty one cancels the edit.
				e.CancelEdit = true;
			}
			e.Node.EndEdit(e.CancelEdit);
		}
		/// <summary>
		/// The remove item is shown only on the local root and its direct children; the click
		/// handler itself acts only on level 1.
		/// </summary>
		void cmLocalDir_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			miRemoveLocalDirectory.Visible = (tvExploer.SelectedNode.Level <= 1);
		}

		void tvExploer_DragEnter(object sender, DragEventArgs e)
		{
		}

		/// <summary>
		/// Moves a remote folder under the drop target on the server and in the tree. E.g. dragging
		/// "R\A\X" onto "R\B\Y" gives "R\B\Y\X"; the records change first and a false result stops
		/// the move before anything on the server changes.
		/// </summary>
		void tvExploer_DragDrop(object sender, DragEventArgs e)
		{
			if (!e.Data.GetDataPresent(typeof(TreeNode)))
				return;
			TreeNode drageNode = e.Data.GetData(typeof(TreeNode)) as TreeNode;
			TreeNode targetNode = tvExploer.GetNodeAt(tvExploer.PointToClient(new System.Drawing.Point(e.X, e.Y)));
			// Dropping onto nothing, onto the node itself or onto its own parent is ignored.
			if (targetNode == null || targetNode.Parent == drageNode ||
			    targetNode == drageNode)
				return;
			//对节点进行移动
			try
			{
				string sorcePath = drageNode.Tag.ToString();
				string desPath = targetNode.Tag.ToString();
				string sorceText = Path.GetFileName(sorcePath.Trim('\\'));
				sorceText = sorceText.Substring(sorceText.LastIndexOf('\\') + 1);
				string desPath2 = desPath.Trim('\\') + @"\" + sorceText;
				if (!_dbService.EditPathData(sorcePath, desPath2)) return;
				_webService.Rename(sorcePath, desPath2);
				// Categories are the second segment of each node's display path; when they differ,
				// the moved folder's records get the target's category.
				string sourceCategory = drageNode.FullPath.Split('\\')[1];
				string desCategory = targetNode.FullPath.Split('\\')[1];
				if (sourceCategory != desCategory)
				{
					_dbService.EditCateGoryData(desCategory, desPath2);
				}
				drageNode.Remove();
				targetNode.Expand();
				targetNode.Nodes.Add(drageNode);
				drageNode.Tag = desPath2;
			}
			catch (Exception)
			{
				System.Windows.Forms.MessageBox.Show("无法将文件移动,可能是文件目录未能被正确建立,或者你并不具权力做此动作");
			}
		}

		/// <summary>
		/// Highlights the node under the cursor as a drop target only for move drags onto remote
		/// nodes below the category level, and clears the previous highlight.
		/// </summary>
		void tvExploer_DragOver(object sender, DragEventArgs e)
		{
			if (e.AllowedEffect != DragDropEffects.Move) return;
			System.Drawing.Point targetPoint = tvExploer.PointToClient(new System.Drawing.Point(e.X, e.Y));
			TreeNode targetNode = tvExploer.GetNodeAt(targetPoint);
			if (_lastNode != targetNode && _lastNode != null)
			{
				_lastNode.BackColor = SystemColors.Window;
			}
			if (targetNode == null) return;
			string fullPath = targetNode.FullPath;
			if (!(fullPath.StartsWith("远程库") && targetNode.Level > 1))
			{
				e.Effect = DragDropEffects.None;
				return;
			}
			e.Effect = DragDropEffects.Move;
			_lastNode = targetNode;
			targetNode.BackColor = System.Drawing.Color.AliceBlue;
		}

		/// <summary>
		/// Only remote folders below the category level start a move drag; others start one with no
		/// allowed effect, which DragOver ignores.
		/// </summary>
		void tvExploer_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			TreeNode drageNode = e.Item as TreeNode;
			if (drageNode == null) return;
			string fullPath = drageNode.FullPath;
			if ((drageNode.Level <= 1) || (!fullPath.StartsWith("远程库")))
			{
				DoDragDrop(e.Item, DragDropEffects.None);
				return;
			}
			
			DoDragDrop(e.Item, DragDropEffects.Move);
		}

		/// <summary>
		/// Shows folder actions for the right-clicked node from its place in the tree and the
		/// user's rights.
		/// </summary>
		void cmRoot_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			bool powerForEdit = CheckPower(_myUser);
			TreeNode selNode = tvExploer.SelectedNode;
			miEditDirectoryName.Visible = selNode.Level > 1 && selNode.FullPath.StartsWith("远程库") && powerForEdit;
			miDeleteDirectory.Visible = selNode.Level > 1 && selNode.FullPath.StartsWith("远程库") && powerForEdit;
			miRefreshRoot.Visible = (selNode.FullPath == "远程库");
			miSearchForFile.Visible = (selNode.Level > 0);
			if (selNode.Level > 0 && selNode.FullPath.StartsWith("远程库"))
			{
				if (_myUser.At_Upload)
				{
					miCreateDirectory.Visible = true;
				}
				else
				{
					// Without upload rights, every editing action on remote folders is hidden.
					miCreateDirectory.Visible = false;
					miDeleteDirectory.Visible = false;
					miEditDirectoryName.Visible = false;
				}
			}
			else if (selNode.FullPath == "远程库")
			{
				miCreateDirectory.Visible = false;
			}
		}

		/// <summary>
		/// Renames a local family file and its companion images on disk; the name is the list
		/// label.
		/// </summary>
		void lvSearchResult_AfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
		{
			if (e.CancelEdit) return;

			ListViewItem lv = lvSearchResult.Items[e.Item];
			string oldFileName = lv.Text;
			string newFileName = e.Label;
			// A new name that is the old name plus a leading digit, e.g. "BF" to "BF2", is refused
			// because images named "BF2.png" already count as the old family's second image.
			if (!string.IsNullOrEmpty(newFileName) && newFileName.Length > oldFileName.Length)
			{
				if (char.IsDigit(newFileName.Substring(oldFileName.Length)[0]))
				{
					System.Windows.Forms.MessageBox.Show("重命名时,不能在原文件名称后直接添加数字");
					e.CancelEdit=true;
					return;
				}
			}
			//check
			if (string.IsNullOrEmpty(newFileName) || oldFileName == newFileName ||
			    (lv.Tag == null))
			{
				e.CancelEdit = true;
				return;
			}
			// For a remote item nothing is renamed and the edit is not cancelled.
			if (lv.Tag is string)
			{
				return;
			}
			if (lv.Tag is MyFamily)
			{
				var _lvTagFamily = lv.Tag as MyFamily;
				try
				{
					string parentPath = System.IO.Path.GetDirectoryName(_lvTagFamily.FamilyRfaFile).Trim('\\');
					string fileTemp = parentPath + @"\" + newFileName + @".rfa";
					// The .rfa file moves first, so the scan below no longer finds it under the
					// old name.
					System.IO.File.Move(_lvTagFamily.FamilyRfaFile, fileTemp);
					_lvTagFamily.FamilyRfaFile = fileTemp;
					DirectoryInfo local = new DirectoryInfo(parentPath);
					FileInfo[] fileExtend=local.GetFiles();
					// Renames files named exactly the old name with any extension, and files named
					// old name plus digits; e.g. "BF" to "WC" turns BF.png into WC.png and BF1.jpg
					// into WC1.jpg but leaves BFX.png. Matching ignores case and the kept suffix
					// comes from the lowercased name.
					foreach (FileInfo item5 in fileExtend)
					{
						string key=Path.GetFileNameWithoutExtension(item5.Name).ToLower();
						if(key==oldFileName.ToLower())
						{
							File.Move(item5.FullName,item5.DirectoryName+"\\"+newFileName+item5.Extension);
							continue;
						}else if (key.StartsWith(oldFileName.ToLower()))
						{
							if(key.Length> oldFileName.Length)
							{
								string sourceTemp=key.Substring(oldFileName.Length);
								if(!char.IsDigit(sourceTemp[0]))
								{
									continue;
								}else
								{
									string sourceDataTemp=newFileName+sourceTemp;
									File.Move(item5.FullName,item5.DirectoryName+"\\"+sourceDataTemp+item5.Extension);
								}
							}
						}
					}
				}
				catch (Exception)
				{
					e.CancelEdit = true;
				}
			}
		}

		/// <summary>
		/// Shows the category panel; its list is filled by the VisibleChanged handler.
		/// </summary>
		void btnSelectCateGory_Click(object sender, System.EventArgs e)
		{
			this.pnlSelectCategory.Visible = true;
		}

		/// <summary>
		/// Loads the saved category filter and fills the checklist with top-level remote folders,
		/// checking those in the filter. The flag is set before the visibility check, so only the
		/// first raise of the event does any of this.
		/// </summary>
		void pnlSelectCategory_VisibleChanged(object sender, System.EventArgs e)
		{
			//防止多次訪問
			if (_isLoad) return;
			_categoryValue = SettingsStore.ReadSetting("FamilyCategory");
			_categrotyFilter = _categoryValue.Split(',');
			_isLoad = true;
			if (!this.pnlSelectCategory.Visible) return;

			foreach (var item in _rootFamilyFiles)
			{
				bool check = false;
				string name = System.IO.Path.GetFileNameWithoutExtension(item);
				check = _categrotyFilter.Contains(name);
				this.clbCategory.Items.Add(name, check);
			}
		}

		/// <summary>
		/// Checks or unchecks every category, using the button's own text to know which state it is
		/// in.
		/// </summary>
		void btnAllOff_Click(object sender, System.EventArgs e)
		{
			if (btnAllOff.Text == "全选择")
			{
				for (int i = 0; i < this.clbCategory.Items.Count; i++) this.clbCategory.SetItemChecked(i, true);
				this.btnAllOff.Text = "全不选";
			}
			else
			{
				for (int i = 0; i < this.clbCategory.Items.Count; i++) this.clbCategory.SetItemChecked(i, false);
				this.btnAllOff.Text = "全选择";
			}
		}

		/// <summary>
		/// Keeps the checked categories for the next server search and for saving on close, and
		/// shows them joined, e.g. "A,B".
		/// </summary>
		void btnOk_Click(object sender, System.EventArgs e)
		{
			this._searchCategroys.Clear();
			for (int i = 0; i < this.clbCategory.Items.Count; i++)
			{
				if (this.clbCategory.GetItemChecked(i))
				{
					string item = this.clbCategory.GetItemText(this.clbCategory.Items[i]);
					this._searchCategroys.Add(item);

				}
			}
			StringBuilder sb = new StringBuilder();
			foreach (string item in this._searchCategroys)
			{
				sb.Append(item + @",");
			}
			this._categrotyFilter = this._searchCategroys.ToArray();
			this.lbKeyWords.Text = (sb.ToString().TrimEnd(' ')).TrimEnd(',');
			this.pnlSelectCategory.Visible = false;
		}

		/// <summary>
		/// Starts label editing on the selected item; the rename happens in
		/// lvSearchResult_AfterLabelEdit.
		/// </summary>
		void miReanmeFile_Click(object sender, System.EventArgs e)
		{
			ListViewItem item = lvSearchResult.SelectedItems[0];
			item.BeginEdit();
		}
		/// <summary>
		/// Opens Explorer on the folder of a single local family; remote items do nothing.
		/// </summary>
		void miFileExplorer_Click(object sender, System.EventArgs e)
		{
			if (this.lvSearchResult.SelectedItems.Count != 1) return;
			ListViewItem item = this.lvSearchResult.SelectedItems[0];

			MyFamily fm = item.Tag as MyFamily;
			if (fm == null) return;
			string path = Path.GetDirectoryName(fm.FamilyRfaFile);
			System.Diagnostics.Process.Start(@"explorer", "\"" + path + "\"");

		}

		/// <summary>
		/// Left and right arrows step through the family's images.
		/// </summary>
		void pnlPicture_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
		{
			if (e.KeyData == Keys.Left)
			{
				btnPreviousPage_Click(sender, e);
			}
			else if (e.KeyData == Keys.Right)
			{
				btnNextPage_Click(sender, e);
			}
		}

		/// <summary>
		/// Removes a top-level local folder from the tree and from the store; files on disk are not
		/// touched. The node is removed before the store call, so it is gone even when that call
		/// fails.
		/// </summary>
		void miRemoveLocalDirectory_Click(object sender, System.EventArgs e)
		{
			TreeNode nodeSel = tvExploer.SelectedNode;
			if (nodeSel == null || !nodeSel.FullPath.StartsWith("本地库") || nodeSel.Level != 1) return;
			nodeSel.Remove();
			try
			{
				DirectoryService.RemoveDirectory(nodeSel.Tag.ToString());
			}
			catch (Exception)
			{
				System.Windows.Forms.MessageBox.Show("错误：无法获取本地目录信息");
			}
		}

		/// <summary>
		/// Arrow keys page through images only while the picture panel is showing.
		/// </summary>
		void FormMain_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
		{
			if (pnlPicture.Visible == false) return;
			if (e.KeyCode == Keys.Left)
			{
				btnPreviousPage_Click(sender, e);
			}
			else if (e.KeyCode == Keys.Right)
			{
				btnNextPage_Click(sender, e);
			}
		}

		/// <summary>
		/// Creates a remote subfolder under the selected remote node from the name given in the
		/// dialog.
		/// </summary>
		void miCreateDirectory_Click(object sender, System.EventArgs e)
		{
			if (tvExploer.SelectedNode == null) return;
			if (tvExploer.SelectedNode.Level <= 0 || !tvExploer.SelectedNode.FullPath.StartsWith("远程库")) return;
			// Kept here: expanding below runs AfterExpand, which clears the selection.
			TreeNode parentNode = tvExploer.SelectedNode;
			string treeNodeTag = parentNode.Tag.ToString();
			
			RemoteDirDialog rd = new RemoteDirDialog(_webService,treeNodeTag);
			if (rd.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
			string path = rd.DirName;
			try
			{
				// Expanding before creating lets any placeholder load the existing subfolders
				// first, so the new folder is not listed twice.
				parentNode.Expand();
				_webService.CreateDir(path);
				var tempTn = parentNode.Nodes.Add(rd.NewDirName);
				tempTn.ContextMenuStrip = cmRoot;
				tempTn.Tag = path;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Starts renaming; the checks and the rename run in the label edit handlers.
		/// </summary>
		void miEditDirectoryName_Click(object sender, System.EventArgs e)
		{
			if (tvExploer.SelectedNode.Level <= 1 || !tvExploer.SelectedNode.FullPath.StartsWith("远程库")) return;
			tvExploer.SelectedNode.BeginEdit();
		}
		/// <summary>
		/// After confirmation, deletes the remote folder and everything in it on the server and
		/// drops its node; failures are ignored.
		/// </summary>
		void miDeleteDirectory_Click(object sender, System.EventArgs e)
		{
			TreeNode tn = tvExploer.SelectedNode;
			if (tn.Level <= 1 || !tn.FullPath.StartsWith("远程库")) return;
			if (MessageBox.Show("注意:\n删除后,不可恢复!你确远程库中定删除该目录及目录下所有文件！", "删除目录", MessageBoxButtons.YesNo, MessageBoxIcon.Information) != System.Windows.Forms.DialogResult.Yes) return;
			string path = tn.Tag.ToString();
			try
			{
				_webService.DeleteDir(path);
				TreeNode p = tn.Parent;
				tn.Remove();
				p.Collapse();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Toggles between logging in and logging out. A successful login takes the returned user
		/// and applies its rights; cancelling or logging out uses a new MyUser; any other dialog
		/// result keeps the current user.
		/// </summary>
		void btnChange_Click(object sender, System.EventArgs e)
		{
			if (btnChange.Text == @"更换用户")
			{
				FormLogin flg2 = new FormLogin();
				DialogResult dresult = flg2.ShowDialog();
				if (dresult == System.Windows.Forms.DialogResult.OK)
				{
					this._myUser = flg2.GetUser;
					this.tvExploer.AllowDrop = tvExploer.LabelEdit = lvSearchResult.LabelEdit = this.CheckPower(_myUser);
					this.Text = @"族文件管理器:" + _myUser.UserName;
					this.btnChange.Text = @"注销";
				}
				else if (dresult == DialogResult.Cancel)
				{
					this._myUser = new MyUser();
					this.tvExploer.AllowDrop = tvExploer.LabelEdit = lvSearchResult.LabelEdit = this.CheckPower(_myUser);
					this.Text = @"族文件管理器";
				}
			}
			else
			{
				this.btnChange.Text = @"更换用户";
				this._myUser = new MyUser();
				this.tvExploer.AllowDrop = tvExploer.LabelEdit = lvSearchResult.LabelEdit = this.CheckPower(_myUser);
				this.Text = @"族文件管理器";
			}
		}

		/// <summary>
		/// Hides the picture panel once the cursor leaves the hovered item.
		/// </summary>
		void lvSearchResult_MouseMove(object sender, MouseEventArgs e)
		{ 
			ListView lv = sender as ListView;
			System.Drawing.Point myPoint = lv.PointToClient(Cursor.Position);
			ListViewHitTestInfo hi = lv.HitTest(myPoint);
			ListViewItem li = hi.Item;
			if (li != null && li == _lastItem) return;
			pnlPicture.Visible = false;
		}

		/// <summary>
		/// Fills and places the picture panel for the hovered item when "显示图片" is checked. Both
		/// selection handlers are detached first so neither runs while the data source is swapped,
		/// then the one matching the item kind is attached.
		/// </summary>
		private void lvSearchResult_ItemMouseHover(object sender, ListViewItemMouseHoverEventArgs e)
		{
			cbCounter.SelectedIndexChanged -= cbCounter_SelectedIndexChanged;
			cbCounter.SelectedIndexChanged -= cbCounter_SelectedIndexChanged5;
			if (!chChangView.Checked) return;
			_lastItem = e.Item;
			System.Drawing.Point myPoint = this.PointToClient(Cursor.Position);
			System.Drawing.Point myPoint2 = this.CheckloactionTag(myPoint);
			pnlPicture.Location = myPoint2;
			// Remote images are listed from the server and fetched only when one is selected in
			// cbCounter.
			if (e.Item.Tag is string)
			{
				string remoteFile = e.Item.Tag.ToString();
				cbCounter.DisplayMember = @"First";
				cbCounter.ValueMember = @"Second";
				cbCounter.SelectedIndexChanged += cbCounter_SelectedIndexChanged;
				var temp = GetImageFromRemoteRfaFile(remoteFile);
				List<Pair<string, string>> varTmp = temp == null ? null : temp.Select(p => new Pair<string,string>(Path.GetFileName(p), p)).ToList();
				cbCounter.DataSource = varTmp;
				lbPage.Text = (varTmp == null || varTmp.Count <= 0) ? @"共计0" : @"共计" + varTmp.Count;
			}
			else
			{
				// Local images are the files next to the family sharing its name; the first is
				// shown at once.
				var fm = e.Item.Tag as MyFamily;
				var temp = GetImageFromLocalRfaFile(fm.FamilyRfaFile);
				cbCounter.DataSource = null;
				if(temp != null && temp.Count>0)
				{
					pbFamilyImage.ImageLocation = temp[0];
					cbCounter.DisplayMember = @"First";
					cbCounter.ValueMember = @"Second";
					cbCounter.DataSource = temp.Select(p=>new Pair<String,String>(Path.GetFileNameWithoutExtension(p),p)).ToList();
				}
				cbCounter.SelectedIndexChanged += cbCounter_SelectedIndexChanged5;
				if (temp != null && temp.Count > 0)
				{
					cbCounter.SelectedIndex = 0;
					cbCounter_SelectedIndexChanged5(null, null);
				}
				lbPage.Text = (temp == null || temp.Count <= 0) ? @"共计0" : @"共计" + temp.Count;
			}
		}

		/// <summary>
		/// Downloads the file from the remote service and shows it; nothing happens for an empty
		/// name or an empty download, and a decode failure is ignored.
		/// </summary>
		void ShowImageForLocal(string fileName)
		{
			byte[] buffer = null;
			if (!string.IsNullOrEmpty(fileName))
				buffer = _webService.DownloadFile(fileName);
			if (buffer != null && buffer.Length > 0)
			{
				MemoryStream stream = new MemoryStream(buffer);
				try
				{
					pnlPicture.Visible = chChangView.Checked;
					this.pbFamilyImage.Image = System.Drawing.Image.FromStream(stream);
				}
				catch (Exception)
				{
				}
				stream.Close();
			}
		}

		/// <summary>
		/// Handler for remote image lists: the selected value is a remote path.
		/// </summary>
		void cbCounter_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (cbCounter.SelectedItem == null) return;
			string fileName =cbCounter.SelectedValue.ToString();
			this.ShowImageForLocal(fileName);
		}

		/// <summary>
		/// Handler for local image lists: the selected value is a file path the picture box loads
		/// itself.
		/// </summary>
		void cbCounter_SelectedIndexChanged5(object sender ,EventArgs e)
		{
			if (cbCounter.SelectedItem == null)return;
			pnlPicture.Visible = chChangView.Checked;
			object val = cbCounter.SelectedValue;
			string temp = val.ToString();
			pbFamilyImage.ImageLocation = temp;
		}

		/// <summary>
		/// Collects png, bmp, jpg and jpeg files in the family's folder whose names start with its
		/// name, case-sensitive, and sorts them; e.g. for "BF.rfa" it finds BF1.png, BF.jpg and
		/// BFX.bmp alike.
		/// </summary>
		public List<string> GetImageFromLocalRfaFile(string fileName)
		{
			List<string> fileExtend = new List<string>();
			string sourceStrT = Path.GetFileNameWithoutExtension(fileName);
			string sourceStr0 = Path.GetDirectoryName(fileName);
			DirectoryInfo localFile = new DirectoryInfo(sourceStr0);
			fileExtend.AddRange(localFile.GetFiles(@"*.png").Where(p => p.Name.StartsWith(sourceStrT))
			                    .Select(p => p.FullName).ToList());
			fileExtend.AddRange(localFile.GetFiles(@"*.bmp").Where(p => p.Name.StartsWith(sourceStrT))
			                    .Select(p => p.FullName).ToList());
			fileExtend.AddRange(localFile.GetFiles(@"*.jpg").Where(p => p.Name.StartsWith(sourceStrT))
			                    .Select(p => p.FullName).ToList());
			fileExtend.AddRange(localFile.GetFiles(@"*.jpeg").Where(p => p.Name.StartsWith(sourceStrT))
			                    .Select(p => p.FullName).ToList());
			fileExtend.Sort((p, q) => { return p.CompareTo(q); });
			return fileExtend;
		}

		/// <summary>
		/// Returns the server's images for the family sorted, or null when the request fails.
		/// </summary>
		public List<string> GetImageFromRemoteRfaFile(string fileName)
		{
			List<string> fileExtend = null;
			try
			{
				 fileExtend = _webService.FindImage(fileName).ToList();
			}
			catch (Exception)
			{
			}
			
			if (fileExtend != null && fileExtend.Count > 0)
			{
				fileExtend.Sort((p, q) => { return p.CompareTo(q); });
			}
			
			return fileExtend;
		}

		/// <summary>
		/// Enter in the keyword box runs the search.
		/// </summary>
		private void tbKeyWord_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode != Keys.Return) return;
			btnSearch_Click(sender, e);
		}

		void btnPreviousPage_Click(object sender, EventArgs e)
		{
			NextPageAccess(false);
		}
		void btnNextPage_Click(object sender, EventArgs e)
		{
			NextPageAccess(true);
		}

		/// <summary>
		/// Moves one image forward or back and shows the 1-based position; e.g. with 3 images at
		/// index 0, next selects index 1 and shows "2/3". Moves past either end are ignored.
		/// </summary>
		void NextPageAccess(bool isNextPage)
		{
			int count = cbCounter.Items.Count;
			if (count <= 0) return;
			int index = cbCounter.SelectedIndex;
			if (isNextPage)
			{
				if (index + 1 >= count) return;
				cbCounter.SelectedIndex = index + 1;
				this.lbPage.Text = (index + 2) + @"/" + count;
			}
			else
			{
				if (index - 1 < 0) return;
				cbCounter.SelectedIndex = index - 1;
				this.lbPage.Text = index + @"/" + count;
			}
		}

		public Autodesk.Revit.DB.FamilySymbol SelectedSymbol
		{
			set { _selectedSymbol = value; }
			get { return _selectedSymbol; }
		}

		/// <summary>
		/// Keeps the 150-pixel-wide picture panel inside the form; e.g. in a form 827 wide a cursor
		/// at x 750 gives 677, while the y value is kept.
		/// </summary>
		System.Drawing.Point CheckloactionTag(System.Drawing.Point currentPoint)
		{
			System.Drawing.Point temp = new System.Drawing.Point();
			System.Drawing.Rectangle cliectRectangle = this.ClientRectangle;
			if (currentPoint.X + 150 <= cliectRectangle.Width)
			{
				temp.X = currentPoint.X;
			}
			else
			{
				temp.X = cliectRectangle.Width - 150;
			}
			temp.Y = currentPoint.Y;
			return temp;
		}
	}
}
