using System;
using System.IO;
using System.Windows.Forms;
using FamilyExplorer.RemoteFamilyService;

namespace FamilyExplorer
{
	/// <summary>
	/// Chooses the folder to download to (under "本地库": the local library folders) or to upload to
	/// (under "远程库": the server's folders)
	/// </summary>
	public class DownUpForm : Form
	{
		const string Placeholder = "展开";
		readonly bool _remote;
		WebService _webService;
		TreeView tvFolders;
		Button btnOk;
		Button btnCancel;

		public DownUpForm(string title, TreeNode root)
		{
			InitializeComponent();
			this.Text = title;
			_remote = root.Text == "远程库";
			tvFolders.Nodes.Add(root);
			if (_remote)
			{
				_webService = new WebService();
				_webService.Url = SettingsStore.GetPrimarySetting();
				AddChildren(root, _webService.GetRootFamilyDirectory1());
			}
			else
			{
				foreach (DirectoryEntity dir in DirectoryService.GetAllDirectories())
					AddChildren(root, new[] { dir.Dir });
			}
			root.Expand();
		}

		/// <summary>
		/// The chosen folder
		/// </summary>
		public string SelectedPath { get; private set; }

		void tvFolders_AfterSelect(object sender, TreeViewEventArgs e)
		{
			SelectedPath = e.Node.Tag as string;
		}

		void AddChildren(TreeNode parent, string[] dirs)
		{
			foreach (string dir in dirs)
			{
				TreeNode node = parent.Nodes.Add(Path.GetFileName(dir.Replace('\\', Path.DirectorySeparatorChar).TrimEnd(Path.DirectorySeparatorChar)));
				node.Tag = dir;
				node.Nodes.Add(Placeholder);
			}
		}

		void tvFolders_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			if (e.Node.Nodes.Count != 1 || e.Node.Nodes[0].Text != Placeholder || e.Node.Tag == null) return;
			e.Node.Nodes.Clear();
			string dir = e.Node.Tag.ToString();
			AddChildren(e.Node, _remote ? _webService.GetRootFamilyDirectory2(dir) : Directory.GetDirectories(dir));
		}

		void InitializeComponent()
		{
			this.tvFolders = new TreeView();
			this.btnOk = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();
			this.tvFolders.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tvFolders.Location = new System.Drawing.Point(12, 12);
			this.tvFolders.Name = "tvFolders";
			this.tvFolders.Size = new System.Drawing.Size(300, 300);
			this.tvFolders.BeforeExpand += new TreeViewCancelEventHandler(this.tvFolders_BeforeExpand);
			this.tvFolders.AfterSelect += new TreeViewEventHandler(this.tvFolders_AfterSelect);
			this.btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnOk.Location = new System.Drawing.Point(156, 322);
			this.btnOk.Name = "btnOk";
			this.btnOk.Text = "确 定";
			this.btnOk.Click += new EventHandler(this.btnOk_Click);
			this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(237, 322);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Text = "取 消";
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(324, 357);
			this.Controls.Add(this.tvFolders);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}

		void btnOk_Click(object sender, EventArgs e)
		{
			if (SelectedPath == null)
			{
				MessageBox.Show("请选择目录");
				return;
			}
			DialogResult = DialogResult.OK;
		}
	}
}
