/*
 * Gathers wall, family-instance and floor elements from a Revit document and turns a checked tree
 * of category and type nodes into selection records. GetElemInModel feeds getAllCategoryType,
 * which groups elements into one CateType entry per category name. getSelectedCatetype reads the
 * tree's checked nodes into CateTypeName pairs. selectCateType merges those pairs with existing
 * CateType entries and edits the tree to match. The treeView property must be set before the
 * tree-reading methods run, and selectCateType assumes the tree's top-level nodes are in the same
 * order as its result list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;

namespace ClashDetection
{
    class BLLGetElements
    {
        public TreeView treeView { get; set; }

        /// <summary>
        /// An element passes the OR filter if it is a Wall, a FamilyInstance or a Floor, and the
        /// collector scans the whole document rather than one view.
        /// </summary>
        public static IList<Element> GetElemInModel(Document doc)
        { 
            IList<ElementFilter> list = new List<ElementFilter>();
            ElementClassFilter filter = new ElementClassFilter(typeof(Wall));
            list.Add(filter);
            filter = new ElementClassFilter(typeof(FamilyInstance));
            list.Add(filter);
            filter = new ElementClassFilter(typeof(Floor));//12-13 add,加入楼板过滤
            list.Add(filter);
            LogicalOrFilter orfilter = new LogicalOrFilter(list);
            FilteredElementCollector felements = new FilteredElementCollector(doc);
            IList<Element> collection = felements.WherePasses(orfilter).ToElements();
            return collection;
        }

        /// <summary>
        /// 获取被选择的类型
        /// </summary>
        /// <returns></returns>
        public IList<CateTypeName> getSelectedCatetype()
        {
            IList<CateTypeName> selectedTypeNameList = new List<CateTypeName>();
            // Only two tree levels are read: top-level nodes are categories and their direct
            // children are types. A checked child under an unchecked parent is skipped.
            for (int i = 0; i < this.treeView.Nodes.Count; i++)
            {
                if (this.treeView.Nodes[i].Checked == true)
                {
                    //递归treeview的子节点，找出被选择的类型
                    string strName = this.treeView.Nodes[i].Text;
                    for (int j = 0; j < this.treeView.Nodes[i].Nodes.Count; j++)
                    {
                        if (this.treeView.Nodes[i].Nodes[j].Checked == true)
                        {
                            // Example: a checked parent 'Walls' with checked children 'A' and 'B'
                            // yields two pairs, (Walls, A) and (Walls, B).
                            CateTypeName cateTypeName=new CateTypeName();
                            cateTypeName.category = strName;
                            cateTypeName.type = this.treeView.Nodes[i].Nodes[j].Text;
                            selectedTypeNameList.Add(cateTypeName);
                        }
                    }
                }
            }
            return selectedTypeNameList;
        }

        /// <summary>
        /// Groups elements by Category.Name and keeps one CateType per distinct category, in
        /// first-seen order. An element whose Category is null throws at the Name lookup.
        /// </summary>
        public IList<CateType> getAllCategoryType(IList<Element> collection)
        {
            IList<CateType> cateTypeLists = new List<CateType>();
            foreach (Element current in collection)
            {
                // The type name is always the empty string here. Each category's list therefore
                // holds a single empty entry, and the add branch below finds that entry already
                // present.
                string typename = "";
                bool flag = cateTypeLists.Count == 0;
                if (flag)
                {
                    // The entry made for the first element leaves currentElem at InvalidElementId.
                    // Only categories created later, in the else branch, record an element id.
                    CateType cateType = new CateType();
                    cateType.categoryName = current.Category.Name;
                    cateType.typeColletionNames = new List<string>();
                    cateType.typeColletionNames.Add(typename);
                    cateTypeLists.Add(cateType);
                }
                else
                {
                    bool boorcategoryHaveSet = false;
                    bool boortypenameHaveSet = false;
                    // The search stops at the first entry with a matching category, so index
                    // always points at that entry.
                    foreach (CateType current2 in cateTypeLists)
                    {
                        bool flag4 = current2.categoryName.Equals(current.Category.Name);
                        if (flag4)
                        {
                            boorcategoryHaveSet = true;
                            int index = cateTypeLists.IndexOf(current2);
                            foreach (string name in current2.typeColletionNames)
                            {
                                bool flag5 = name.Equals(typename);
                                if (flag5)
                                {
                                    boortypenameHaveSet = true;
                                    break;
                                }
                            }
                            if (!boortypenameHaveSet)//如果这个ele对应的category的type沒有包括在列表里，i.e. 右边的列表里沒有出现這個type类型，那麼就将它的type加入列表里
                            {
                                cateTypeLists[index].typeColletionNames.Add(typename);
                                boortypenameHaveSet = true;
                            }
                            break;
                        }
                    }
                    bool flag6 = !boorcategoryHaveSet;
                    if (flag6)
                    {
                        CateType cateType2 = new CateType();
                        cateType2.categoryName = current.Category.Name;
                        cateType2.typeColletionNames = new List<string>();
                        //加入构件id
                        cateType2.currentElem = current.Id;
                        cateType2.typeColletionNames.Add(typename);
                        cateTypeLists.Add(cateType2);
                        boorcategoryHaveSet = true;
                    }
                }
            }
            return cateTypeLists;
        }

        //判断是否之前在基础数据中有被选定的碰撞类型
        public IList<CateType> selectCateType(IList<CateType> iexistCateTypes, IList<CateTypeName> selectedCatetype)
        {
            // For each selected pair the method walks the existing entries. While the result list
            // is empty, each existing entry's category is copied with an empty type name. Once the
            // list is non-empty, only one existing entry is examined per pair, because of the
            // break at the end of the else branch.
            IList<CateType> cateTypeLists = new List<CateType>();
            List<int> removelist = new List<int>();
            foreach (CateTypeName CTN in selectedCatetype)
            {
                foreach (CateType current in iexistCateTypes)
                {
                    int Count = 0;
                    string typename = "";
                    bool flag = cateTypeLists.Count == 0;
                    if (flag)
                    {
                        CateType cateType = new CateType();
                        cateType.categoryName = current.categoryName;
                        cateType.typeColletionNames = new List<string>();
                        cateType.typeColletionNames.Add(typename);
                        cateTypeLists.Add(cateType);
                    }
                    else
                    {
                        bool boorcategoryHaveSet = false;
                        bool boortypenameHaveSet = false;
                        foreach (CateType current2 in cateTypeLists)
                        {
                            // A match needs both the result entry and the current existing entry
                            // to carry the pair's category. The first such result entry is used.
                            if (current2.categoryName.Equals(CTN.category) && current.categoryName.Equals(CTN.category))
                            {
                                boorcategoryHaveSet = true;
                                int index = cateTypeLists.IndexOf(current2);
                                for (int i = 0; i < current2.typeColletionNames.Count; i++)
                                {
                                    if (current2.typeColletionNames[i].Equals(CTN.type))
                                    {
                                        boortypenameHaveSet = true;
                                        break;
                                    }
                                    Count++;
                                }
                                if (!boortypenameHaveSet)//如果这个ele对应的category的type沒有包括在列表里，i.e. 右边的列表里沒有出现這個type类型，那麼就将它的type加入列表里
                                {
                                    // When the selected type is absent, the first child node under
                                    // the tree node at the same index is removed, along with the
                                    // first stored type name, and then the selected type is
                                    // appended. The tree's top-level order must match the result
                                    // list for this to reach the right node.
                                    this.treeView.Nodes[index].Nodes.RemoveAt(0);
                                    current2.typeColletionNames.RemoveAt(0);
                                    cateTypeLists[index].typeColletionNames.Add(CTN.type);
                                    boortypenameHaveSet = true;
                                }
                                break;
                            }
                            Count++;
                        }
                        // A category match always ends with boortypenameHaveSet true, so this
                        // branch runs only when no result entry matched. It appends a copy of the
                        // current existing entry with its element id and first type name, so that
                        // entry's type list must not be empty.
                        bool flag6 = !boorcategoryHaveSet || !boortypenameHaveSet;
                        if (flag6)
                        {
                            CateType cateType2 = new CateType();
                            cateType2.categoryName = current.categoryName;
                            cateType2.typeColletionNames = new List<string>();
                            //加入构件id
                            cateType2.currentElem = current.currentElem;
                            cateType2.typeColletionNames.Add(current.typeColletionNames[0]);
                            cateTypeLists.Add(cateType2);
                            boorcategoryHaveSet = true;
                        }
                        // This break leaves the loop over existing entries after a single pass, so
                        // later existing entries are never compared with this pair.
                        break;
                    }
                }
            }
            return cateTypeLists;
        }

        /// <summary>
        /// A category and type text pair, read from one checked child node and its parent.
        /// </summary>
        public struct CateTypeName
        {
            public string category;

            public string type;
        }
    }
}
