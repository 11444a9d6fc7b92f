/*
 * Builds a Revit dialog that gathers what is needed to bind shared parameters: which parameter
 * definitions, which document categories, which built-in parameter group, and whether the binding
 * is type or instance. On load it fills three lookup dictionaries: one from the document's
 * bindable categories, one from the BuiltInParameterGroup labels and one from the current shared
 * parameter file. The user then moves names from the two trees into the two list boxes. Only names
 * pass through the UI. On confirm they are turned back into Definition and Category objects
 * through those dictionaries and written to the public fields, which are meant to be read once
 * DialogResult is OK. Loading another file replaces the group list and the tree, but only adds to
 * the definition dictionary.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using System.Windows.Forms;

namespace AddSharedParameters
{
    /// <summary>
    /// The form works on names only: tree nodes and list box items are strings, and the
    /// dictionaries below turn them back into Revit objects, so two items with the same text cannot
    /// be told apart.
    /// </summary>
    public class AddSharedParametersForm : System.Windows.Forms.Form
    {
        #region 变量区
        /// <summary>
        /// Document whose categories fill the category tree and whose application supplies, and can
        /// switch, the shared parameter file.
        /// </summary>
        private UIDocument _uiDoc;
        //添加共享参数到元素,添加整体分组、参数选择和类型选择所需的字典
        private Dictionary<string, Definition> _definitionDic;
        /// <summary>
        /// Keyed by Category.Name; the category list box stores these names and sureButton_Click
        /// looks them up here.
        /// </summary>
        private Dictionary<string, Category> _categoryDic;
        /// <summary>
        /// Maps each label shown in selectComboBox to its group value; the extra first entry maps
        /// its label to BuiltInParameterGroup.INVALID.
        /// </summary>
        private Dictionary<string, BuiltInParameterGroup> _groupDic;

        /// <summary>
        /// Output fields, filled by sureButton_Click just before DialogResult is set to OK; until
        /// then they hold the empty collections from the constructor and default values.
        /// </summary>
        public List<Definition> _definitions;
        public CategorySet _categorys;
        public BuiltInParameterGroup _group;
        public bool _isType;


        /// <summary>
        /// Groups of the most recently opened shared parameter file;
        /// parasGroupComboBox_SelectedIndexChanged filters this list by the chosen group name.
        /// </summary>
        private List<DefinitionGroup> _groups;     //共享参数文件中的参数组
        #endregion
        #region 窗体控件
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Button openButton;
        private System.Windows.Forms.ComboBox parasGroupComboBox;
        private ListBox selectedParasBox;
        private SelectTreeView.MultiSelectTreeView parasTreeView;
        private Button addButton1;
        private Button removeButton1;
        private Button selectAllButton1;
        private Button removeAllButton1;
        private SelectTreeView.MultiSelectTreeView categoryTreeView;
        private System.Windows.Forms.TextBox searchBox;
        private Button addButton2;
        private Button removeButton2;
        private Button selectAllButton2;
        private Button removeAllButton2;
        private ListBox selectedCategoryBox;
        private System.Windows.Forms.ComboBox selectComboBox;
        private RadioButton typeButton;
        private RadioButton insButton;
        private Button sureButton;
        private Button cancelButton;
        private Label label1;
        private Label label2;
        private Label label3;  
        private Label label5;
        private GroupBox categoryGroup;
        private GroupBox parasGroup;
          
        private Label label7;
        #endregion
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="uiDoc"></param>
        public AddSharedParametersForm(UIDocument uiDoc)
        {
            // Controls must exist before anything else touches them; the output collections are
            // created here rather than in Load, so they are not null even if the form is closed
            // before Load or without confirming.
            InitializeComponent();

            this._uiDoc = uiDoc;

            this._definitions = new List<Definition>();
            this._categorys = new CategorySet();
        }
        

        #region 窗体初始化
        /// <summary>
        /// "添加参数"对话框界面初始化：类别树、参数分组、共享参数组与参数类型的默认选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddSharedParametersForm_Load(object sender, EventArgs e)
        {
            //1、初始化添加参数到的类别TreeView
            List<Category> categories = this._uiDoc.Document.Settings.Categories.Cast<Category>()
                .Where(c => c.AllowsBoundParameters)
                .ToList();
            // Filled through AddCategory, which uses Dictionary.Add, so two bindable categories
            // with the same name would throw here and abort the load.
            this._categoryDic = new Dictionary<string, Category>();

            categories.ForEach(this.AddCategory);
            foreach (string n in this._categoryDic.Keys)
            {
                // The tree is flat: every category is a top-level node with no children, which is
                // why the leaf checks in the category add handlers accept all of them.
                this.categoryTreeView.Nodes.Add(n);
            }



            //2、初始化添加参数的分组形式字典
            this._groupDic = new Dictionary<string, BuiltInParameterGroup>();
            // Added before the enum labels so it becomes the first combo item and the default
            // picked at index 0; its value INVALID is what _group receives unless another label is
            // chosen.
            this._groupDic.Add("组 TYPE", BuiltInParameterGroup.INVALID);

            foreach (BuiltInParameterGroup g in Enum.GetValues(typeof(BuiltInParameterGroup)))
            {
                // Several enum values can share one label; only the first value met for a label is
                // kept, and later ones are dropped by the ContainsKey check.
                string label = LabelUtils.GetLabelFor(g);
                if (!this._groupDic.ContainsKey(label))
                {
                    this._groupDic.Add(label, g);
                }
            }
            foreach (string label in this._groupDic.Keys)
            {
                this.selectComboBox.Items.Add(label);
            }
            if (this.selectComboBox.Items.Count > 0)
            {
                // The combo is a DropDownList, so this initial selection is what keeps
                // SelectedItem non-null for the lookup in sureButton_Click.
                this.selectComboBox.SelectedIndex = 0;
            }



            //3、读取当前共享参数文件，初始化参数组组合框与参数字典
            this._definitionDic = new Dictionary<string, Definition>();
            List<DefinitionGroup> groups = new List<DefinitionGroup>();
            // Reads whatever file the Revit application is currently set to; a null result leaves
            // groups empty, so both the group combo and the parameter tree stay empty.
            DefinitionFile defFile = this._uiDoc.Application.Application.OpenSharedParameterFile();
            if (defFile != null)
            {
                groups = defFile.Groups.Cast<DefinitionGroup>().ToList();
            }

            List<string> groupNames = groups.Select(g => g.Name).ToList();
            foreach (string name in groupNames)
            {
                this.parasGroupComboBox.Items.Add(name);
            }

            foreach (DefinitionGroup group in groups)
            {
                List<Definition> definitions = group.Definitions.Cast<Definition>().ToList();
                foreach (Definition definition in definitions)
                {
                    // The first definition with a given name wins; later groups holding the same
                    // name are skipped instead of making Add throw.
                    if (!this._definitionDic.ContainsKey(definition.Name))
                    {
                        this._definitionDic.Add(definition.Name, definition);
                    }
                }
            }

            // Must be assigned before the SelectedIndex change below, because that change raises
            // parasGroupComboBox_SelectedIndexChanged, which filters _groups and would fail on
            // null.
            this._groups = groups;

            if (this.parasGroupComboBox.Items.Count > 0)
            {
                // Selecting the first group fills the parameter tree through the
                // SelectedIndexChanged handler; with no groups the tree stays empty.
                this.parasGroupComboBox.SelectedIndex = 0;
            }



            //4、参数类型默认提供实例
            this.insButton.Checked = true;
        }

        /// <summary>
        /// “载入文件”消息响应，对话框"参数选择"树的组织
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void openButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog d = new OpenFileDialog();
            d.Title = "打开共享参数文件";
            d.Filter = "文本文件|*.txt";
            if (d.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            Autodesk.Revit.ApplicationServices.Application app = this._uiDoc.Application.Application;
            // This changes the Revit application's shared parameter file setting, not just this
            // form, and it stays changed even when the file then fails to open and the method
            // returns below.
            app.SharedParametersFilename = d.FileName;
            DefinitionFile defFile = app.OpenSharedParameterFile();
            // On this early return the combo, tree and dictionaries still hold the previous file's
            // contents.
            if (defFile == null)
            {
                return;
            }

            List<DefinitionGroup> groups = defFile.Groups.Cast<DefinitionGroup>().ToList();
            List<string> groupNames = groups.Select(g => g.Name).ToList();
            // Items are replaced but no group is selected, so the tree built below shows every
            // group of the new file until the user picks one from the combo.
            this.parasGroupComboBox.Items.Clear();
            foreach (string name in groupNames)
            {
                this.parasGroupComboBox.Items.Add(name);
            }

            this.parasTreeView.Nodes.Clear();
            // Scoped to this click, so names loaded from earlier files do not stop this file's
            // definitions from replacing them.
            HashSet<string> loadedNames = new HashSet<string>();
            foreach (DefinitionGroup group in groups)
            {
                TreeNode groupNode = new TreeNode(group.Name);
                List<Definition> definitions = group.Definitions.Cast<Definition>().ToList();

                foreach (Definition definition in definitions)
                {
                    groupNode.Nodes.Add(definition.Name, definition.Name);
                    // _definitionDic is only added to, never cleared. A name in this file replaces
                    // the definition of an earlier file; within the file, its first group wins.
                    if (loadedNames.Add(definition.Name))
                    {
                        this._definitionDic[definition.Name] = definition;
                    }
                }

                this.parasTreeView.Nodes.Add(groupNode);
                groupNode.ExpandAll();
            }

            // Later combo selections filter this new list.
            this._groups = groups;

        }

        //添加共享参数时参数组合框响应的消息
        private void parasGroupComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem is null after the combo is cleared or when nothing is chosen; returning
            // early keeps IsSelectedGroup from dereferencing null.
            if (this.parasGroupComboBox.SelectedItem == null)
            {
                return;
            }
            this.parasTreeView.Nodes.Clear();

            // Matches by exact name, so if two groups share a name, both are shown.
            List<DefinitionGroup> groups = _groups.Where(this.IsSelectedGroup).ToList();
            InitializeGroup(groups);
        }
        /// <summary>
        /// Builds one expanded top-level node per group, with one leaf per definition; each leaf's
        /// key and text are both the definition name, which is all later steps use.
        /// </summary>
        private void InitializeGroup(List<DefinitionGroup> groups)
        {
            foreach (DefinitionGroup group in groups)
            {
                TreeNode groupNode = new TreeNode(group.Name);
                List<Definition> definitions = group.Definitions.Cast<Definition>().ToList();

                foreach (Definition definition in definitions)
                {
                    groupNode.Nodes.Add(definition.Name, definition.Name);
                }

                this.parasTreeView.Nodes.Add(groupNode);
                groupNode.ExpandAll();
            }
        }
        #endregion

        #region 参数的添加与响应
        /// <summary>
        /// 参数的向右移动（“添加”按钮响应的消息）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void addButton1_Click(object sender, EventArgs e)
        {
            // Group nodes have children and are filtered out here, so only definition names reach
            // the list; there is no duplicate check, and repeats are removed later in
            // sureButton_Click.
            List<TreeNode> selectedNodes = this.parasTreeView.GetSelectedNodes().Where(n => n.Nodes.Count == 0).ToList();
            if (selectedNodes.Count == 0)
            {
                return;
            }

            selectedNodes.ForEach(this.AddParameterNode);
        }

        /// <summary>
        /// 参数的向左移动（“移除”按钮响应的消息）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void removeButton1_Click(object sender, EventArgs e)
        {
            // Copied to a list first because removing items changes SelectedItems while it would
            // be enumerated; Remove drops the first item with equal text, so one copy of a
            // repeated name goes per selection.
            List<string> selectedParas = this.selectedParasBox.SelectedItems.Cast<string>().ToList();
            foreach (string s in selectedParas)
            {
                this.selectedParasBox.Items.Remove(s);
            }
        }

        /// <summary>
        /// 所有参数的向右移动（“全选”按钮响应的消息）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectAllButton1_Click(object sender, EventArgs e)
        {
            List<TreeNode> selectNodes = new List<TreeNode>();
            selectNodes.Clear();
            // Walks only one level below the top nodes, which in this tree are the group nodes, so
            // it adds every definition of the groups currently shown, including names already in
            // the list.
            foreach (TreeNode n in this.parasTreeView.Nodes)
            {
                selectNodes.AddRange(n.Nodes.Cast<TreeNode>().ToList());
            }

            selectNodes.ForEach(this.AddAllParameterNode);
        }

        /// <summary>
        /// 所有参数的向左移动（“全反选”按钮响应的消息）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void removeAllButton1_Click(object sender, EventArgs e)
        {
            this.selectedParasBox.Items.Clear();
        }

        #endregion

        #region 相关类别的添加与响应
        /// <summary>
        /// "添加参数"对话框中参数添加到哪一个类别的添加（"添加"按钮响应的消息）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void addButton2_Click(object sender, EventArgs e)
        {
            // Skips names already listed, so the category list box holds no duplicates, unlike the
            // parameter list.
            foreach (TreeNode node in this.categoryTreeView.GetSelectedNodes())
            {
                if ((node.Nodes.Count == 0) && (!this.selectedCategoryBox.Items.Contains(node.Text)))
                {
                    this.selectedCategoryBox.Items.Add(node.Text);
                }
            }
        }

        /// <summary>
        /// "添加参数"对话框中参数添加到哪一个类别的去除（"移除"按钮响应的消息）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void removeButton2_Click(object sender, EventArgs e)
        {
            // Copied first for the same reason as in removeButton1_Click: removal changes the
            // selected-items collection.
            List<string> selectCategorys = this.selectedCategoryBox.SelectedItems.Cast<string>().ToList();      
            foreach (string s in selectCategorys)
            {
                this.selectedCategoryBox.Items.Remove(s);
            }
        }

        /// <summary>
        /// "添加参数"对话框中参数添加到哪一个类别的添加（"全选"按钮响应的消息）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectAllButton2_Click(object sender, EventArgs e)
        {
            // Iterates the nodes currently in the tree, so after a search only the filtered
            // categories are added.
            foreach (TreeNode node in this.categoryTreeView.Nodes)
            {
                if ((node.Nodes.Count == 0) && (!this.selectedCategoryBox.Items.Contains(node.Text)))
                {
                    this.selectedCategoryBox.Items.Add(node.Text);
                }
            }
        }

        /// <summary>
        /// "添加参数"对话框中参数添加到哪一个类别的去除（"全反选"按钮响应的消息）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void removeAllButton2_Click(object sender, EventArgs e)
        {
            this.selectedCategoryBox.Items.Clear();
        }
        #endregion

        #region "确认"按钮与"取消"按钮响应的消息

        /// <summary>
        /// "确定"按钮响应的消息
        /// </summary>
        /// <remarks>
        /// 将"添加参数"对话框界面中所有选项输出到变量上：_definitions为共享参数添加到元素的参数列表，_categorys为共享参数添加到元素的类别列表，_group为参数分组，_isType为共享参数添加到元素的参数形式（类型或实例）
        ///  </remarks>   
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sureButton_Click(object sender, EventArgs e)
        {
            //_definitions共享参数变量，由选中参数的字典集合组成
            List<string> parasNames = this.selectedParasBox.Items.Cast<string>().ToList();
            // Names without an entry in _definitionDic are skipped without any message.
            foreach (string s in parasNames)
            {
                if (this._definitionDic.ContainsKey(s))
                {
                    this._definitions.Add(this._definitionDic[s]);
                }
            }
            // Keeps the first definition of each name. For names [A, B, A] the indexes are 0, 1
            // and 2, and FindIndex for A gives 0, so the A at index 2 fails the test and the
            // result is [A, B]. The predicate reads _definitions while Where enumerates it; the
            // field is reassigned only after ToList finishes.
            this._definitions = this._definitions.Where((x, i) => this.IsFirstDefinitionWithName(x, i)).ToList();

            //_categorys为用户选中的"类别"集合
            List<string> categoryNames = this.selectedCategoryBox.Items.Cast<string>().ToList();
            foreach (string s1 in categoryNames)
            {
                if (this._categoryDic.ContainsKey(s1))
                {
                    Category c = this._categoryDic[s1];
                    // CategorySet is a set, and the list box already prevents repeated names.
                    this._categorys.Insert(c);
                }
            }

            //_group共享参数添加到元素上，分组的设置
            this._group = this._groupDic[this.selectComboBox.SelectedItem.ToString()];
            
            //_isType共享参数添加到元素上时，是添加为类型参数还是实例参数            
            if (this.insButton.Checked)
            {
                this._isType = false;
            }
            else
            {
                this._isType = true;
            }

            // Setting DialogResult to OK before Close tells the opener that the output fields were
            // filled.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// "取消"按钮响应的消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            // There is no Close call; for a form shown with ShowDialog, setting DialogResult alone
            // ends the dialog, and the output fields keep their initial values.
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        #endregion

        #region "搜索参数或类别"消息响应

        /// <summary>
        /// “搜索参数或类别”中文本修改时消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void searchBox_TextChanged(object sender, EventArgs e)
        {
            List<string> categoryNames = new List<string>();
            // string.Contains is ordinal and case-sensitive; an empty box matches every category.
            string text = this.searchBox.Text;
            foreach (string n in this._categoryDic.Keys)
            {
                if (n.Contains(text))
                {
                    categoryNames.Add(n);
                }
            }

            // Rebuilding the tree drops its node selection but leaves the chosen-categories list
            // untouched.
            this.categoryTreeView.Nodes.Clear();
            categoryNames.ForEach(this.AddCategoryNode);
        }

        #endregion

        #region 参数文件树显示
        /// <summary>
        /// 双击参数树节点时将参数添加到“参数选择”框中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void parasTreeView_DoubleClick(object sender, EventArgs e)
        {
            // Same rule as addButton1_Click: only leaf nodes, with no duplicate check.
            List<TreeNode> selectedNodes = this.parasTreeView.GetSelectedNodes().Where(n => n.Nodes.Count == 0).ToList();
            if (selectedNodes.Count == 0)
            {
                return;
            }

            selectedNodes.ForEach(this.AddDoubleClickedParameterNode);
        }
        #endregion

        #region 类别树的显示
        /// <summary>
        /// 类别树与"选择的类别"交互
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks>当双击某“类别”时，“选择的类别"框里就会出现这个相应的类别。</remarks>
        private void categoryTreeView_DoubleClick(object sender, EventArgs e)
        {
            // Same rule as addButton2_Click, so double-clicking an already listed category adds
            // nothing.
            foreach (TreeNode node in this.categoryTreeView.GetSelectedNodes())
            {
                if ((node.Nodes.Count == 0) && (!this.selectedCategoryBox.Items.Contains(node.Text)))
                {
                    this.selectedCategoryBox.Items.Add(node.Text);
                }
            }
        }

        #endregion
        #region 非系统实现
        /// <summary>
        ///  重写Dispose方法释放对象
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Owned components are released only on explicit disposal; the base form then disposes
            // its controls.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

      
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddSharedParametersForm));
            this.openButton = new System.Windows.Forms.Button();
            this.parasGroupComboBox = new System.Windows.Forms.ComboBox();
            this.selectedParasBox = new System.Windows.Forms.ListBox();
            this.addButton1 = new System.Windows.Forms.Button();
            this.removeButton1 = new System.Windows.Forms.Button();
            this.selectAllButton1 = new System.Windows.Forms.Button();
            this.removeAllButton1 = new System.Windows.Forms.Button();
            this.searchBox = new System.Windows.Forms.TextBox();
            this.addButton2 = new System.Windows.Forms.Button();
            this.removeButton2 = new System.Windows.Forms.Button();
            this.selectAllButton2 = new System.Windows.Forms.Button();
            this.removeAllButton2 = new System.Windows.Forms.Button();
            this.selectedCategoryBox = new System.Windows.Forms.ListBox();
            this.selectComboBox = new System.Windows.Forms.ComboBox();
            this.typeButton = new System.Windows.Forms.RadioButton();
            this.insButton = new System.Windows.Forms.RadioButton();
            this.sureButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.categoryGroup = new System.Windows.Forms.GroupBox();
            this.parasGroup = new System.Windows.Forms.GroupBox();
            this.label7 = new System.Windows.Forms.Label();
            this.categoryTreeView = new SelectTreeView.MultiSelectTreeView();
            this.parasTreeView = new SelectTreeView.MultiSelectTreeView();
            this.categoryGroup.SuspendLayout();
            this.parasGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // openButton
            // 
            this.openButton.Location = new System.Drawing.Point(15, 9);
            this.openButton.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.openButton.Name = "openButton";
            this.openButton.Size = new System.Drawing.Size(72, 25);
            this.openButton.TabIndex = 0;
            this.openButton.Text = "载入本地参数";
            this.openButton.Click += new System.EventHandler(this.openButton_Click);
            // 
            // parasGroupComboBox
            // 
            this.parasGroupComboBox.Enabled = true;
            this.parasGroupComboBox.FormattingEnabled = true;
            this.parasGroupComboBox.Location = new System.Drawing.Point(88, 11);
            this.parasGroupComboBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.parasGroupComboBox.Name = "parasGroupComboBox";
            this.parasGroupComboBox.Size = new System.Drawing.Size(210, 20);
            this.parasGroupComboBox.TabIndex = 2;
            this.parasGroupComboBox.SelectedIndexChanged += new System.EventHandler(this.parasGroupComboBox_SelectedIndexChanged);
            // 
            // selectedParasBox
            // 
            this.selectedParasBox.FormattingEnabled = true;
            this.selectedParasBox.HorizontalScrollbar = true;
            this.selectedParasBox.ItemHeight = 12;
            this.selectedParasBox.Location = new System.Drawing.Point(369, 51);
            this.selectedParasBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.selectedParasBox.Name = "selectedParasBox";
            this.selectedParasBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.selectedParasBox.Size = new System.Drawing.Size(189, 328);
            this.selectedParasBox.TabIndex = 5;
            // 
            // addButton1
            // 
            this.addButton1.Location = new System.Drawing.Point(281, 98);
            this.addButton1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.addButton1.Name = "addButton1";
            this.addButton1.Size = new System.Drawing.Size(72, 25);
            this.addButton1.TabIndex = 7;
            this.addButton1.Text = "添加>>";
            this.addButton1.Click += new System.EventHandler(this.addButton1_Click);
            // 
            // removeButton1
            // 
            this.removeButton1.Location = new System.Drawing.Point(281, 177);
            this.removeButton1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.removeButton1.Name = "removeButton1";
            this.removeButton1.Size = new System.Drawing.Size(72, 25);
            this.removeButton1.TabIndex = 8;
            this.removeButton1.Text = "<<移除";
            this.removeButton1.Click += new System.EventHandler(this.removeButton1_Click);
            // 
            // selectAllButton1
            // 
            this.selectAllButton1.Location = new System.Drawing.Point(281, 138);
            this.selectAllButton1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.selectAllButton1.Name = "selectAllButton1";
            this.selectAllButton1.Size = new System.Drawing.Size(72, 25);
            this.selectAllButton1.TabIndex = 9;
            this.selectAllButton1.Text = "全选>>";
            this.selectAllButton1.Click += new System.EventHandler(this.selectAllButton1_Click);
            // 
            // removeAllButton1
            // 
            this.removeAllButton1.Location = new System.Drawing.Point(281, 217);
            this.removeAllButton1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.removeAllButton1.Name = "removeAllButton1";
            this.removeAllButton1.Size = new System.Drawing.Size(72, 25);
            this.removeAllButton1.TabIndex = 10;
            this.removeAllButton1.Text = "<<全移除";
            this.removeAllButton1.Click += new System.EventHandler(this.removeAllButton1_Click);
            // 
            // searchBox
            // 
            this.searchBox.Location = new System.Drawing.Point(15, 374);
            this.searchBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.searchBox.Name = "searchBox";
            this.searchBox.Size = new System.Drawing.Size(153, 21);
            this.searchBox.TabIndex = 11;
            this.searchBox.Text = "搜索（按回车启动搜索)";
            this.searchBox.TextChanged += new System.EventHandler(this.searchBox_TextChanged);
            // 
            // addButton2
            // 
            this.addButton2.Location = new System.Drawing.Point(282, 58);
            this.addButton2.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.addButton2.Name = "addButton2";
            this.addButton2.Size = new System.Drawing.Size(72, 25);
            this.addButton2.TabIndex = 12;
            this.addButton2.Text = "添加>>";
            this.addButton2.Click += new System.EventHandler(this.addButton2_Click);
            // 
            // removeButton2
            // 
            this.removeButton2.Location = new System.Drawing.Point(282, 138);
            this.removeButton2.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.removeButton2.Name = "removeButton2";
            this.removeButton2.Size = new System.Drawing.Size(72, 25);
            this.removeButton2.TabIndex = 13;
            this.removeButton2.Text = "<<移除";
            this.removeButton2.Click += new System.EventHandler(this.removeButton2_Click);
            // 
            // selectAllButton2
            // 
            this.selectAllButton2.Location = new System.Drawing.Point(282, 98);
            this.selectAllButton2.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.selectAllButton2.Name = "selectAllButton2";
            this.selectAllButton2.Size = new System.Drawing.Size(72, 25);
            this.selectAllButton2.TabIndex = 14;
            this.selectAllButton2.Text = "全选>>";
            this.selectAllButton2.Click += new System.EventHandler(this.selectAllButton2_Click);
            // 
            // removeAllButton2
            // 
            this.removeAllButton2.Location = new System.Drawing.Point(282, 177);
            this.removeAllButton2.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.removeAllButton2.Name = "removeAllButton2";
            this.removeAllButton2.Size = new System.Drawing.Size(72, 25);
            this.removeAllButton2.TabIndex = 15;
            this.removeAllButton2.Text = "<<全移除";
            this.removeAllButton2.Click += new System.EventHandler(this.removeAllButton2_Click);
            // 
            // selectedCategoryBox
            // 
            this.selectedCategoryBox.FormattingEnabled = true;
            this.selectedCategoryBox.ItemHeight = 12;
            this.selectedCategoryBox.Location = new System.Drawing.Point(367, 58);
            this.selectedCategoryBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.selectedCategoryBox.Name = "selectedCategoryBox";
            this.selectedCategoryBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.selectedCategoryBox.Size = new System.Drawing.Size(191, 340);
            this.selectedCategoryBox.TabIndex = 17;
            // 
            // selectComboBox
            // 
            this.selectComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.selectComboBox.FormattingEnabled = true;
            this.selectComboBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.selectComboBox.Location = new System.Drawing.Point(288, 415);
            this.selectComboBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.selectComboBox.Name = "selectComboBox";
            this.selectComboBox.Size = new System.Drawing.Size(270, 20);
            this.selectComboBox.TabIndex = 22;
            this.selectComboBox.Text = "组 TYPE";
            // 
            // typeButton
            // 
            this.typeButton.AutoSize = true;
            this.typeButton.Location = new System.Drawing.Point(188, 418);
            this.typeButton.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.typeButton.Name = "typeButton";
            this.typeButton.Size = new System.Drawing.Size(71, 16);
            this.typeButton.TabIndex = 23;
            this.typeButton.Text = "类型参数";
            this.typeButton.UseVisualStyleBackColor = true;
            // 
            // insButton
            // 
            this.insButton.AutoSize = true;
            this.insButton.Location = new System.Drawing.Point(107, 420);
            this.insButton.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.insButton.Name = "insButton";
            this.insButton.Size = new System.Drawing.Size(71, 16);
            this.insButton.TabIndex = 24;
            this.insButton.Text = "实例参数";
            this.insButton.UseVisualStyleBackColor = true;
            // 
            // sureButton
            // 
            this.sureButton.Location = new System.Drawing.Point(353, 470);
            this.sureButton.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.sureButton.Name = "sureButton";
            this.sureButton.Size = new System.Drawing.Size(96, 28);
            this.sureButton.TabIndex = 25;
            this.sureButton.Text = "确认";
            this.sureButton.Click += new System.EventHandler(this.sureButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(457, 470);
            this.cancelButton.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(96, 28);
            this.cancelButton.TabIndex = 26;
            this.cancelButton.Text = "取消";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(76, 14);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(11, 12);
            this.label1.TabIndex = 27;
            this.label1.Text = "：";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 420);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(97, 12);
            this.label2.TabIndex = 28;
            this.label2.Text = "该参数应用于：";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(267, 420);
            this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(35, 12);
            this.label3.TabIndex = 29;
            this.label3.Text = "分组：";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(7, 38);
            this.label5.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(35, 12);
            this.label5.TabIndex = 32;
            this.label5.Text = "字段：";
            // 
            // categoryGroup
            // 
            this.categoryGroup.Controls.Add(this.categoryTreeView);
            this.categoryGroup.Controls.Add(this.searchBox);
            this.categoryGroup.Controls.Add(this.addButton2);
            this.categoryGroup.Controls.Add(this.removeButton2);
            this.categoryGroup.Controls.Add(this.selectAllButton2);
            this.categoryGroup.Controls.Add(this.removeAllButton2);
            this.categoryGroup.Controls.Add(this.selectedCategoryBox);
            this.categoryGroup.Location = new System.Drawing.Point(9, 54);
            this.categoryGroup.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.categoryGroup.Name = "categoryGroup";
            this.categoryGroup.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.categoryGroup.Size = new System.Drawing.Size(569, 418);
            this.categoryGroup.TabIndex = 33;
            this.categoryGroup.TabStop = false;
            this.categoryGroup.Text = "添加到类别";
            // 
            // parasGroup
            // 
            this.parasGroup.Controls.Add(this.parasTreeView);
            this.parasGroup.Controls.Add(this.label7);
            this.parasGroup.Controls.Add(this.selectedParasBox);
            this.parasGroup.Controls.Add(this.addButton1);
            this.parasGroup.Controls.Add(this.removeButton1);
            this.parasGroup.Controls.Add(this.selectAllButton1);
            this.parasGroup.Controls.Add(this.removeAllButton1);
            this.parasGroup.Location = new System.Drawing.Point(9, 4);
            this.parasGroup.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.parasGroup.Name = "parasGroup";
            this.parasGroup.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.parasGroup.Size = new System.Drawing.Size(569, 418);
            this.parasGroup.TabIndex = 34;
            this.parasGroup.TabStop = false;
            this.parasGroup.Text = "添加参数";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(281, 20);
            this.label7.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(119, 12);
            this.label7.TabIndex = 11;
            this.label7.Text = "已选择参数或类别：";
            // 
            // categoryTreeView
            // 
            this.categoryTreeView.CheckBoxes = true;
            this.categoryTreeView.HideSelection = false;
            this.categoryTreeView.ImageIndex = 2;
            this.categoryTreeView.ImageList = onShapeImageList.CategoryImage;
            this.categoryTreeView.Location = new System.Drawing.Point(15, 33);
            this.categoryTreeView.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.categoryTreeView.Name = "categoryTreeView";
            this.categoryTreeView.SelectedImageIndex = 0;
            this.categoryTreeView.Size = new System.Drawing.Size(153, 337);
            this.categoryTreeView.TabIndex = 10;
            this.categoryTreeView.DoubleClick += new System.EventHandler(this.categoryTreeView_DoubleClick);
            // 
            // parasTreeView
            // 
            this.parasTreeView.ImageIndex = 0;
            this.parasTreeView.ImageList = onShapeImageList.ParameterImage;
            this.parasTreeView.Location = new System.Drawing.Point(11, 18);
            this.parasTreeView.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.parasTreeView.Name = "parasTreeView";
            this.parasTreeView.SelectedImageIndex = 0;
            this.parasTreeView.Size = new System.Drawing.Size(258, 389);
            this.parasTreeView.TabIndex = 12;
            this.parasTreeView.DoubleClick += new System.EventHandler(this.parasTreeView_DoubleClick);
            // 
            // AddSharedParametersForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(589, 511);
            this.Controls.Add(this.parasGroup);
            this.Controls.Add(this.categoryGroup);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.sureButton);
            this.Controls.Add(this.insButton);
            this.Controls.Add(this.typeButton);
            this.Controls.Add(this.selectComboBox);
            this.Controls.Add(this.parasGroupComboBox);
            this.Controls.Add(this.openButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Name = "AddSharedParametersForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "示例公司-添加公共参数";
            this.Load += new System.EventHandler(this.AddSharedParametersForm_Load);
            this.categoryGroup.ResumeLayout(false);
            this.categoryGroup.PerformLayout();
            this.parasGroup.ResumeLayout(false);
            this.parasGroup.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #endregion

        #region 辅助方法
        /// <summary>
        /// 将当前文档中允许绑定参数的类别添加到类别字典
        /// </summary>
        /// <param name="c"></param>
        private void AddCategory(Category c)
        {
            // Dictionary.Add throws ArgumentException if a category name repeats.
            _categoryDic.Add(c.Name, c);
        }

        /// <summary> 
        /// 判断参数组是否为参数组组合框中选中的组
        /// </summary>
        /// <param name="g"></param>
        private bool IsSelectedGroup(DefinitionGroup g)
        {
            // Called only after the caller has checked that SelectedItem is not null.
            return g.Name == this.parasGroupComboBox.SelectedItem.ToString();
        }


        private void AddParameterNode(TreeNode n)
        {
            // Adds by display text only; that text is the definition name that sureButton_Click
            // looks up.
            this.selectedParasBox.Items.Add(n.Text);
        }

        private void AddAllParameterNode(TreeNode n)
        {
            // Same behaviour as AddParameterNode; used by the select-all path.
            this.selectedParasBox.Items.Add(n.Text);
        }
        /// <summary>
        /// 判断参数是否为列表中同名参数的第一个，用于剔除重复参数
        /// </summary>
        /// <param name="x"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        private bool IsFirstDefinitionWithName(Definition x, int i)
        {
            // A linear scan per item, so deduplicating n definitions costs about n² comparisons;
            // names compare with ==, so case matters.
            return this._definitions.FindIndex(z => z.Name == x.Name) == i;
        }
       

        private void AddCategoryNode(string n)
        {
            // A plain top-level node, matching the flat layout built in the Load handler.
            this.categoryTreeView.Nodes.Add(n);
        }

        private void AddDoubleClickedParameterNode(TreeNode n)
        {
            // Same behaviour as AddParameterNode; used by the double-click path.
            this.selectedParasBox.Items.Add(n.Text);
        }
        #endregion
    }
}
