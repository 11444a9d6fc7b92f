/*
 * Builds a two-level tree of categories and their distinct type names from the walls, family
 * instances and floors of a document. paintCatAndType runs three steps in order: it collects
 * elements, groups them into CateType entries with type names from BLLPaintGrid.GetTypeName, and
 * adds one top-level node per category with a child per type. doc and treeview must be set first,
 * and nodes are appended to whatever the tree already holds.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;

namespace ClashDetection
{
    class BLLPaintTreeViews
    {
        public Document doc { get; set; }
        public TreeView treeview { get; set; }

        public void paintCatAndType()
        {
            IList<Element> collection = getElemInModel(doc);
            catetypeShowInForm(getCategoryType(collection));
        }

        public static IList<Element> getElemInModel(Document doc)
        {
            IList<ElementFilter> list = new List<ElementFilter>();
            ElementClassFilter filter = new ElementClassFilter(typeof(Wall));
            list.Add(filter);
            filter = new ElementClassFilter(typeof(FamilyInstance));
            list.Add(filter);
            filter = new ElementClassFilter(typeof(Floor));
            list.Add(filter);
            LogicalOrFilter orfilter = new LogicalOrFilter(list);
            FilteredElementCollector felements = new FilteredElementCollector(doc);
            IList<Element> collection = felements.WherePasses(orfilter).ToElements();
            return collection;
        }

        /// <summary>
        /// Entries keep the first-seen order of categories, and each type name appears once per
        /// category. Example: two walls of type A and a floor of type S give two entries, the wall
        /// category with [A] and the floor category with [S].
        /// </summary>
        public IList<CateType> getCategoryType(IList<Element> collection)
        {
            IList<CateType> cateTypeLists = new List<CateType>();
            foreach (Element current in collection)
            {
                string typename = new BLLPaintGrid().GetTypeName(current);//获取类型
                bool flag = cateTypeLists.Count == 0;
                if (flag)
                {
                    CateType cateType = new CateType();
                    cateType.categoryName = current.Category.Name;//取类别
                    cateType.typeColletionNames = new List<string>();
                    // currentElem records the first element met in each category, and that id
                    // becomes part of the node label.
                    cateType.currentElem = current.Id;
                    cateType.typeColletionNames.Add(typename);
                    cateTypeLists.Add(cateType);
                }
                else
                {
                    bool flag2 = false;
                    bool flag3 = false;
                    int index = 0;
                    // Only the first entry with a matching category is searched, and index keeps
                    // its position for the add below.
                    foreach (CateType current2 in cateTypeLists)
                    {
                        bool flag4 = current2.categoryName.Equals(current.Category.Name);
                        if (flag4)
                        {
                            flag2 = true;
                            index = cateTypeLists.IndexOf(current2);
                            foreach (string name in current2.typeColletionNames)
                            {
                                bool flag5 = name.Equals(typename);
                                if (flag5)
                                {
                                    flag3 = true;
                                    break;
                                }
                            }
                            break;
                        }
                    }
                    if (flag2)
                    {
                        bool flag6 = !flag3;
                        if (flag6)
                        {
                            cateTypeLists[index].typeColletionNames.Add(typename);
                        }
                    }
                    else
                    {
                        CateType cateType2 = new CateType();
                        cateType2.categoryName = current.Category.Name;
                        cateType2.typeColletionNames = new List<string>();
                        cateType2.currentElem = current.Id;//去cId
                        cateType2.typeColletionNames.Add(typename);//取typename
                        cateTypeLists.Add(cateType2);
                    }
                }
            }
            return cateTypeLists;
        }

        public void catetypeShowInForm(IList<CateType> allCateTypes)
        {
            foreach (CateType current in allCateTypes)
            {
                TreeNode treeNode = new TreeNode();
                // The element id's string form is parsed back to an int. The label then reads like
                // 'Walls-12345' for a category whose first element has id 12345.
                int num = int.Parse(current.currentElem.ToString());
                string cateNameAndID = current.categoryName + "-" + num;
                treeNode.Text = cateNameAndID;
                // A category with no type names still gets a top-level node, just without
                // children.
                bool flag = current.typeColletionNames.Count != 0;
                if (flag)
                {
                    foreach (string name in current.typeColletionNames)
                    {
                        TreeNode typeNode = new TreeNode(name);
                        treeNode.Nodes.Add(typeNode);
                    }
                }
                this.treeview.Nodes.Add(treeNode);
            }
        }
    }
}
