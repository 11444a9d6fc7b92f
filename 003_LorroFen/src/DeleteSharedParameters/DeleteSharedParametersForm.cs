/*
 * Modal picker that moves shared-parameter definitions from a tree on the left into a to-delete
 * list on the right. On Load it lists, sorted by name, only those binding definitions whose name
 * matches a SharedParameterElement in the document, each with its bound categories as child nodes.
 * _nodeDefinitionDic links each top-level node to its definition. _selectDefinitions stays
 * index-aligned with the list box items, and the command reads it after an OK result. Adding a
 * definition moves its node out of the tree, and typing in the search box rebuilds the tree from
 * the full map, leaving out definitions already chosen.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DeleteSharedParameters
{
	public class DeleteSharedParametersForm : System.Windows.Forms.Form
	{
		internal Document _doc;
		private int _selectedIndex;
		/// <summary>
		/// Only top-level nodes are keys. Category child nodes have no entry, so the add handlers
		/// skip them.
		/// </summary>
		internal Dictionary<TreeNode, Definition> _nodeDefinitionDic = new Dictionary<TreeNode, Definition>();
		/// <summary>
		/// Kept in the same order as selectedBox.Items, which lets RemoveButton_Click drop entries
		/// by a shared index.
		/// </summary>
		internal List<Definition> _selectDefinitions = new List<Definition>();
		internal Dictionary<Definition, CategorySet> _definitionBds;
		/// <summary>
		/// Matching is by name only, so any binding whose name equals a shared parameter's name is
		/// listed.
		/// </summary>
		private List<string> _sharedParameters = new List<string>();
		private IContainer components = null;
		private System.Windows.Forms.TextBox searchBox;
		private ListBox selectedBox;
		private SelectTreeView.MultiSelectTreeView parasTreeView;
		private Button AddButton;
		private Button RemoveButton;
		private Button selectAllButton;
		private Button removeAllButton;
		private Button deleteButton;
		private Button cancelButton;
		private Label label1;
		private Label label3;
		private Label label2;
		private GroupBox groupBox1;

		public DeleteSharedParametersForm(Document doc, Dictionary<Definition, CategorySet> bds)
		{
			this.InitializeComponent();
			this._doc = doc;
			this._definitionBds = bds;
		}

		private void Form_Load(object sender, EventArgs e)
		{
			this._sharedParameters = (from p in new FilteredElementCollector(this._doc).OfClass(typeof(SharedParameterElement)).Cast<SharedParameterElement>()
									  select p.Name).ToList<string>();
			List<Definition> list = this._definitionBds.Keys.OrderBy((Definition d) => d.Name).ToList<Definition>();
			foreach (Definition current in list)
			{
				bool flag = this._sharedParameters.Contains(current.Name);
				if (flag)
				{
					TreeNode treeNode = new TreeNode(current.Name);
					this._nodeDefinitionDic.Add(treeNode, current);
					this.parasTreeView.Nodes.Add(treeNode);
					// Child category nodes are sorted by category name here. The search rebuild
					// keeps the set's own order instead.
					List<Category> list2 = this._definitionBds[current].OfType<Category>().OrderBy((Category c) => c.Name).ToList<Category>();
					foreach (Category current2 in list2)
					{
						treeNode.Nodes.Add(current2.Name);
					}
				}
			}
		}

		private void AddButton_Click(object sender, EventArgs e)
		{
			foreach (TreeNode treeNode in this.parasTreeView.SelectedNodes)
			{
				Definition definition;
				// Category child nodes and nodes already moved away have no map entry and are
				// ignored.
				if (!this._nodeDefinitionDic.TryGetValue(treeNode, out definition))
				{
					continue;
				}
				// The Contains check keeps a definition from being queued twice.
				bool flag = this._selectDefinitions.Contains(definition);
				if (!flag)
				{
					this.selectedBox.Items.Add(definition.Name);
					this._selectDefinitions.Add(definition);
					this._nodeDefinitionDic.Remove(treeNode);
					this.parasTreeView.Nodes.Remove(treeNode);
				}
			}
		}

		/// <summary>
		/// Removes the entry at the same index from both the list box and _selectDefinitions. The
		/// definition reappears in the tree only when the search text next changes and the tree is
		/// rebuilt.
		/// </summary>
		private void RemoveButton_Click(object sender, EventArgs e)
		{
			int index = this.selectedBox.SelectedIndex;
			bool flag = index >= 0 && index < this._selectDefinitions.Count;
			if (flag)
			{
				this._selectDefinitions.RemoveAt(index);
				this.selectedBox.Items.RemoveAt(index);
			}
		}

		/// <summary>
		/// Only sets the check mark on each top-level node. The to-delete list and
		/// _selectDefinitions are not touched.
		/// </summary>
		private void selectAllButton_Click(object sender, EventArgs e)
		{
			foreach (TreeNode treeNode in this.parasTreeView.Nodes)
			{
				treeNode.Checked = true;
			}
		}

		private void removeAllButton_Click(object sender, EventArgs e)
		{
			// Both collections are cleared together to keep them aligned. The tree is not refilled
			// until the search text changes.
			this.selectedBox.Items.Clear();
			this._selectDefinitions.Clear();
		}

		private void deleteButton_Click(object sender, EventArgs e)
		{
			// With nothing queued, the dialog closes as Cancel. Otherwise, setting DialogResult to
			// OK on a modal form closes it.
			bool flag = this.selectedBox.Items.Count > 0;
			if (!flag)
			{
				base.DialogResult = DialogResult.Cancel;
				base.Close();
			}
			else
			{
				DialogResult = DialogResult.OK;
			}
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Rebuilds the tree from the whole definition map, keeping names that are shared
		/// parameters, are not yet queued, and contain the search text ignoring case. For example,
		/// "wid" matches "Width". Empty text keeps every unqueued entry, in map order rather than
		/// sorted.
		/// </summary>
		private void searchBox_TextChanged(object sender, EventArgs e)
		{
			List<Definition> list = new List<Definition>();
			foreach (Definition current in this._definitionBds.Keys)
			{
				bool flag = this._sharedParameters.Contains(current.Name) && !this._selectDefinitions.Contains(current) && current.Name.ToLower().Contains(this.searchBox.Text.ToLower());
				if (flag)
				{
					list.Add(current);
				}
			}
			// The map is cleared along with the tree so that no stale node keys survive the
			// rebuild.
			this._nodeDefinitionDic.Clear();
			this.parasTreeView.Nodes.Clear();
			foreach (Definition current2 in list)
			{
				TreeNode treeNode = new TreeNode(current2.Name);
				this._nodeDefinitionDic.Add(treeNode, current2);
				this.parasTreeView.Nodes.Add(treeNode);
				foreach (Category category in this._definitionBds[current2])
				{
					treeNode.Nodes.Add(category.Name);
				}
			}
		}

		private void selectedBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			bool flag = this.selectedBox.SelectedIndex >= 0;
			if (flag)
			{
				this._selectedIndex = this.selectedBox.SelectedIndex;
			}
		}

		/// <summary>
		/// Double-clicking does the same move as the &gt;&gt; button, for all currently selected
		/// nodes.
		/// </summary>
		private void parasTreeView_DoubleClick(object sender, EventArgs e)
		{
			IEnumerator enumerator = this.parasTreeView.SelectedNodes.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					TreeNode treeNode = (TreeNode)enumerator.Current;
					Definition definition;
					if (!this._nodeDefinitionDic.TryGetValue(treeNode, out definition))
					{
						continue;
					}
					bool flag = this._selectDefinitions.Contains(definition);
					if (!flag)
					{
						this.selectedBox.Items.Add(definition.Name);
						this._selectDefinitions.Add(definition);
						this._nodeDefinitionDic.Remove(treeNode);
						this.parasTreeView.Nodes.Remove(treeNode);
					}
				}
			}
			finally
			{
				IDisposable disposable;
				IDisposable disposable2 = disposable = (enumerator as IDisposable);
				if (disposable != null)
				{
					disposable2.Dispose();
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			bool flag = disposing && this.components != null;
			if (flag)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out the search box and tree on the left, the move buttons in the middle, and the
		/// to-delete list on the right, with Delete and Cancel in the bottom group box. It also
		/// wires Load and the event handlers.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(DeleteSharedParametersForm));
			this.searchBox = new System.Windows.Forms.TextBox();
			this.selectedBox = new ListBox();
			this.parasTreeView = new SelectTreeView.MultiSelectTreeView();
			this.AddButton = new Button();
			this.RemoveButton = new Button();
			this.selectAllButton = new Button();
			this.removeAllButton = new Button();
			this.deleteButton = new Button();
			this.cancelButton = new Button();
			this.label1 = new Label();
			this.label3 = new Label();
			this.label2 = new Label();
			this.groupBox1 = new GroupBox();
			this.groupBox1.SuspendLayout();
			base.SuspendLayout();
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 15);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(41, 12);
			this.label1.TabIndex = 0;
			this.label1.Text = "搜索：";
			this.searchBox.Location = new System.Drawing.Point(59, 12);
			this.searchBox.Name = "searchBox";
			this.searchBox.Size = new System.Drawing.Size(201, 21);
			this.searchBox.TabIndex = 1;
			this.searchBox.TextChanged += new EventHandler(this.searchBox_TextChanged);
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 45);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(77, 12);
			this.label2.TabIndex = 2;
			this.label2.Text = "项目共享参数";
			this.parasTreeView.Location = new System.Drawing.Point(12, 65);
			this.parasTreeView.Name = "parasTreeView";
			this.parasTreeView.Size = new System.Drawing.Size(248, 330);
			this.parasTreeView.TabIndex = 3;
			this.parasTreeView.DoubleClick += new EventHandler(this.parasTreeView_DoubleClick);
			this.AddButton.Location = new System.Drawing.Point(270, 120);
			this.AddButton.Name = "AddButton";
			this.AddButton.Size = new System.Drawing.Size(60, 25);
			this.AddButton.TabIndex = 4;
			this.AddButton.Text = ">>";
			this.AddButton.UseVisualStyleBackColor = true;
			this.AddButton.Click += new EventHandler(this.AddButton_Click);
			this.RemoveButton.Location = new System.Drawing.Point(270, 160);
			this.RemoveButton.Name = "RemoveButton";
			this.RemoveButton.Size = new System.Drawing.Size(60, 25);
			this.RemoveButton.TabIndex = 5;
			this.RemoveButton.Text = "<<";
			this.RemoveButton.UseVisualStyleBackColor = true;
			this.RemoveButton.Click += new EventHandler(this.RemoveButton_Click);
			this.selectAllButton.Location = new System.Drawing.Point(270, 220);
			this.selectAllButton.Name = "selectAllButton";
			this.selectAllButton.Size = new System.Drawing.Size(60, 25);
			this.selectAllButton.TabIndex = 6;
			this.selectAllButton.Text = "全选";
			this.selectAllButton.UseVisualStyleBackColor = true;
			this.selectAllButton.Click += new EventHandler(this.selectAllButton_Click);
			this.removeAllButton.Location = new System.Drawing.Point(270, 260);
			this.removeAllButton.Name = "removeAllButton";
			this.removeAllButton.Size = new System.Drawing.Size(60, 25);
			this.removeAllButton.TabIndex = 7;
			this.removeAllButton.Text = "全部移除";
			this.removeAllButton.UseVisualStyleBackColor = true;
			this.removeAllButton.Click += new EventHandler(this.removeAllButton_Click);
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(340, 45);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(65, 12);
			this.label3.TabIndex = 8;
			this.label3.Text = "待删除参数";
			this.selectedBox.FormattingEnabled = true;
			this.selectedBox.ItemHeight = 12;
			this.selectedBox.Location = new System.Drawing.Point(340, 65);
			this.selectedBox.Name = "selectedBox";
			this.selectedBox.Size = new System.Drawing.Size(248, 328);
			this.selectedBox.TabIndex = 9;
			this.selectedBox.SelectedIndexChanged += new EventHandler(this.selectedBox_SelectedIndexChanged);
			this.groupBox1.Controls.Add(this.deleteButton);
			this.groupBox1.Controls.Add(this.cancelButton);
			this.groupBox1.Location = new System.Drawing.Point(12, 401);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(576, 50);
			this.groupBox1.TabIndex = 10;
			this.groupBox1.TabStop = false;
			this.deleteButton.Location = new System.Drawing.Point(400, 16);
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.Size = new System.Drawing.Size(75, 25);
			this.deleteButton.TabIndex = 0;
			this.deleteButton.Text = "删除";
			this.deleteButton.UseVisualStyleBackColor = true;
			this.deleteButton.Click += new EventHandler(this.deleteButton_Click);
			this.cancelButton.Location = new System.Drawing.Point(490, 16);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 25);
			this.cancelButton.TabIndex = 1;
			this.cancelButton.Text = "取消";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(600, 463);
			base.Controls.Add(this.groupBox1);
			base.Controls.Add(this.selectedBox);
			base.Controls.Add(this.label3);
			base.Controls.Add(this.removeAllButton);
			base.Controls.Add(this.selectAllButton);
			base.Controls.Add(this.RemoveButton);
			base.Controls.Add(this.AddButton);
			base.Controls.Add(this.parasTreeView);
			base.Controls.Add(this.label2);
			base.Controls.Add(this.searchBox);
			base.Controls.Add(this.label1);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "DeleteSharedParametersForm";
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "删除共享参数";
			base.Load += new EventHandler(this.Form_Load);
			this.groupBox1.ResumeLayout(false);
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
