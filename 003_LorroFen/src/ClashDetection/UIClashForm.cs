using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace ClashDetection
{
    /// <summary>
    /// 碰撞检查窗体：链接模型、标高和构件类别树，由BLL类填写
    /// </summary>
    class UIClashForm : Form
    {
        public ComboBox CBdocNameLink;
        public ComboBox CBlevel;
        public TreeView treeView1;

        public UIClashForm(Document doc)
        {
            CBdocNameLink = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new System.Drawing.Point(12, 12), Size = new System.Drawing.Size(200, 21) };
            CBlevel = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new System.Drawing.Point(222, 12), Size = new System.Drawing.Size(150, 21) };
            treeView1 = new TreeView { CheckBoxes = true, Location = new System.Drawing.Point(12, 42), Size = new System.Drawing.Size(360, 300) };
            treeView1.MouseClick += (s, e) => new BLLTreeNodeSelect(s, e);
            Controls.AddRange(new Control[] { CBdocNameLink, CBlevel, treeView1 });
            ClientSize = new System.Drawing.Size(384, 354);
            Text = "碰撞检查";
            MyCommand.curDoc = new CurDoc(doc);
            new BLLPaintDocComBoBox { UIform = this, doc = doc }.PaintcomboBox();
            new BLLPaintLevelCombobox { UIform = this }.Paintcombobox();
            new BLLPaintTreeViews { doc = doc, treeview = treeView1 }.paintCatAndType();
        }
    }

    /// <summary>
    /// 碰撞检查的数据：当前文档，硬碰撞（构件到与之相碰的构件）和软碰撞的结果
    /// </summary>
    class MyCommand
    {
        public static CurDoc curDoc { get; set; }
        public static Dictionary<ElementId, ICollection<ElementId>> hardlist = new Dictionary<ElementId, ICollection<ElementId>>();
        public static List<ICollection<ElementId>> usefullinklist = new List<ICollection<ElementId>>();
    }

    /// <summary>
    /// 当前文档的链接模型和标高，按名称取id
    /// </summary>
    class CurDoc
    {
        public Dictionary<string, ElementId> RLInameIDDictionary = new Dictionary<string, ElementId>();
        public Dictionary<string, ElementId> LevelNameIDlst = new Dictionary<string, ElementId>();

        public CurDoc(Document doc)
        {
            foreach (Element link in new FilteredElementCollector(doc).OfClass(typeof(RevitLinkInstance)))
                RLInameIDDictionary[link.Name] = link.Id;
            foreach (Element level in new FilteredElementCollector(doc).OfClass(typeof(Level)))
                LevelNameIDlst[level.Name] = level.Id;
        }
    }
}
