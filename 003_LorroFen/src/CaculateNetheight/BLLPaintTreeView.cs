/*
 * Fills a WinForms TreeView with a fixed category tree whose nodes carry Revit element filters in
 * their Tag. The constructor stores the view and builds the tree at once. CatFilter maps each
 * display name to an ElementCategoryFilter, a LogicalOrFilter or null. It also adds a "机电" entry
 * that ORs every filter collected for the service names. PaintTreeview then attaches these filters
 * to the nodes, so code reading the tree gets either one filter or the whole dictionary from a
 * node's Tag.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CaculateNetheight
{
    /// <summary>
    /// 处理treeview的通用方法
    /// </summary>
    class BLLPaintTreeView
    {
        public TreeView TreeView { get; set; }
        /// <summary>
        /// The tree is added to the passed view during construction, so building a second instance
        /// on the same view adds a second root.
        /// </summary>
        public BLLPaintTreeView(TreeView treeview)
        {
            this.TreeView = treeview;
            this.PaintTreeview(treeview);
        }
        #region 绘制树状图

        /// <summary>
        /// 绘制树状图
        /// </summary>
        /// <param name="treeview"></param>
        private void PaintTreeview(TreeView treeview)
        {
            // These names are both dictionary keys and node texts. CatFilter pairs the structure
            // names by position with the wall, floor and shaft-opening filters and treats the
            // service names one by one, so renaming or reordering them changes which filter a node
            // carries.
            var catStrNames = new List<string> { "墙", "楼板", "梯井" };
            var catMepNames = new List<string> { "机械设备", "家具", "常规模型" };

            var catStrs = CatFilter(catStrNames, catMepNames);

            TreeNode qiangtree = new TreeNode(); qiangtree.Name = "qiang"; qiangtree.Text = "墙"; qiangtree.Tag = catStrs["墙"];
            TreeNode weipengTreen = new TreeNode(); weipengTreen.Name = "weipengzhuang"; weipengTreen.Text = "未碰撞构件"; weipengTreen.Tag = catStrs;
            catStrNames.ForEach(p =>
            {
                var strNode = new TreeNode(); strNode.Name = p; strNode.Text = p; strNode.Tag = catStrs[p];
                if (p == "墙")
                    strNode.Nodes.Add(qiangtree);
                strNode.ExpandAll();
                weipengTreen.Nodes.Add(strNode);
            });
            // Its Tag holds the whole name-to-filter dictionary, not a single filter. The same is
            // true for the "未碰撞构件" node above and the root below.
            TreeNode jijaotree = new TreeNode(); jijaotree.Name = "jijiao"; jijaotree.Text = "机电"; jijaotree.Tag = catStrs;
            catMepNames.ForEach(p =>
            {
                // CatFilter stores null for "常规模型", so that node's Tag is null.
                var mepNode = new TreeNode(); mepNode.Name = p; mepNode.Text = p; mepNode.Tag = catStrs[p];
                jijaotree.Nodes.Add(mepNode);
            });

            // The resulting tree has root "碰撞与范围过滤" with children "未碰撞构件" and "机电". The "未碰撞构件"
            // node holds one child per structure name ("墙" with a child "墙" of its own), and the "机电"
            // node one child per service name.
            TreeNode zongheenewtree = new TreeNode("碰撞与范围过滤"); zongheenewtree.Name = "pengzhuang"; zongheenewtree.Text = "碰撞与范围过滤"; zongheenewtree.Tag = catStrs;
            zongheenewtree.Nodes.Add(weipengTreen);
            zongheenewtree.Nodes.Add(jijaotree);
            zongheenewtree.ExpandAll();
            treeview.Nodes.Add(zongheenewtree);
        }
        #endregion

        #region 构建不同类型的构建elementfilter

        /// <summary>
        /// 构建不同类型的构建elementfilter
        /// </summary>
        /// <param name="CatStrNames"></param>
        /// <param name="CatMepNames"></param>
        /// <returns></returns>
        private Dictionary<string, ElementFilter> CatFilter(List<string> CatStrNames, List<string> CatMepNames)
        {
            // Returns one entry per name in both lists, plus "机电". Dictionary.Add throws if a name
            // repeats or equals "机电".
            Dictionary<string, ElementFilter> keyValuePairs = new Dictionary<string, ElementFilter>();
            ElementCategoryFilter qiangfilter = new ElementCategoryFilter(BuiltInCategory.OST_Walls);
            ElementCategoryFilter loufilter = new ElementCategoryFilter(BuiltInCategory.OST_Floors);
            ElementCategoryFilter tijingfilter = new ElementCategoryFilter(BuiltInCategory.OST_ShaftOpening);
            List<ElementFilter> cfilter = new List<ElementFilter> { qiangfilter, loufilter, tijingfilter };
            // A name's position in CatStrNames picks its filter, so the three names get walls,
            // floors and shaft openings in that order.
            CatStrNames.ForEach(p =>
            {
                int i = CatStrNames.IndexOf(p);
                keyValuePairs.Add(p, cfilter[i]);
            });
            ElementCategoryFilter jixfilter = new ElementCategoryFilter(BuiltInCategory.OST_MechanicalEquipment);
            ElementCategoryFilter jiafilter = new ElementCategoryFilter(BuiltInCategory.OST_Furniture);
            ElementCategoryFilter glxtfilter = new ElementCategoryFilter(BuiltInCategory.OST_PipeCurves);
            ElementCategoryFilter glfittingfilter = new ElementCategoryFilter(BuiltInCategory.OST_PipeFitting);
            ElementCategoryFilter tfaccessoryfilter = new ElementCategoryFilter(BuiltInCategory.OST_PipeAccessory);
            ElementCategoryFilter gtxtfilter = new ElementCategoryFilter(BuiltInCategory.OST_DuctCurves);
            ElementCategoryFilter gtfittingfilter = new ElementCategoryFilter(BuiltInCategory.OST_DuctFitting);
            ElementCategoryFilter gtaccessoryfilter = new ElementCategoryFilter(BuiltInCategory.OST_DuctAccessory);
            ElementCategoryFilter qgxtfilter = new ElementCategoryFilter(BuiltInCategory.OST_CableTray);
            ElementCategoryFilter qgfittingfilter = new ElementCategoryFilter(BuiltInCategory.OST_CableTrayFitting);
            ElementCategoryFilter dlqgxtfilter = new ElementCategoryFilter(BuiltInCategory.OST_Conduit);
            ElementCategoryFilter dlqgfittingfilter = new ElementCategoryFilter(BuiltInCategory.OST_ConduitFitting);
            ElementCategoryFilter mefsfilter = new ElementCategoryFilter(BuiltInCategory.OST_MechanicalFixtures);
            ElementCategoryFilter pmefsfilter = new ElementCategoryFilter(BuiltInCategory.OST_PlumbingFixtures);
            // The index arithmetic below depends on each filter's position in this list; for
            // example, jefilter[7] is the cable tray filter and jefilter[13] the pipe filter.
            List<ElementFilter> jefilter = new List<ElementFilter>() { jixfilter, jiafilter, pmefsfilter, mefsfilter, dlqgfittingfilter, dlqgxtfilter, qgfittingfilter, qgxtfilter, gtaccessoryfilter, gtfittingfilter, gtxtfilter, glfittingfilter, tfaccessoryfilter, glxtfilter };
            List<ElementFilter> filters = new List<ElementFilter>();
            CatMepNames.ForEach(p =>
            {
                int i = CatMepNames.IndexOf(p);
                // The first service name always gets mechanical equipment OR plumbing fixtures OR
                // mechanical fixtures, whatever its text, and those three filters also go into the
                // combined list.
                if (i == 0)
                {
                    filters.Add(jefilter[0]);
                    filters.Add(jefilter[2]);
                    filters.Add(jefilter[3]);
                    keyValuePairs.Add(p, new LogicalOrFilter(new List<ElementFilter> { jefilter[0], jefilter[2], jefilter[3] }));
                    return;
                }
                if (p == "家具")
                {
                    filters.Add(jefilter[1]);
                    keyValuePairs.Add(p, jefilter[1]);
                    return;
                }
                if (p == "常规模型")
                {
                    // No filter is stored for this name, and nothing is added to the combined
                    // list.
                    keyValuePairs.Add(p, null);
                    return;
                }
                if (p == "电气设备" || p == "照明设备")
                {
                    filters.Add(jefilter[i]);
                    keyValuePairs.Add(p, jefilter[i]);
                    return;
                }
                // For names past the special cases, furniture is added to the combined list again.
                // For positions 3 to 8, the name gets jefilter[i + 4] (position 3 gets cable
                // trays), which is also ORed into the first name's entry.
                string k1 = CatMepNames[0];
                {
                    filters.Add(jefilter[1]);
                }
                if (i < 9 && i > 2)
                {
                    filters.Add(jefilter[i + 4]);
                    keyValuePairs.Add(CatMepNames[i], jefilter[i + 4]);
                    keyValuePairs[k1] = new LogicalOrFilter(keyValuePairs[k1], jefilter[i + 4]);
                }
                else if (i >= 9 && i <= 11)
                {
                    if (i == 9)
                    {
                        filters = filters.Where(s => s != jefilter[11]).ToList();
                        filters.Add(jefilter[12]);
                    }
                    if (i == 10)
                    {
                        filters = filters.Where(s => s != jefilter[12]).ToList();
                        filters.Add(jefilter[13]);
                    }
                    if (i == 11)
                    {
                        filters = filters.Where(s => s != jefilter[10] && s != jefilter[13]).ToList();
                        filters.Add(jefilter[11]);
                        filters.Add(jefilter[1]);
                        filters.Add(jefilter[6]);
                        filters.Add(jefilter[8]);
                    }
                    keyValuePairs.Add(CatMepNames[i], jefilter[i + 4]);
                }
                else
                {
                    keyValuePairs.Add(CatMepNames[i], jefilter[i + 4]);
                }

            });
            // The combined filter is built by OR-ing the collected filters from left to right.
            // With the three names from PaintTreeview it becomes ((mechanical equipment OR
            // plumbing fixtures) OR mechanical fixtures) OR furniture. The INVALID-category filter
            // remains only when nothing was collected.
            ElementFilter mepfilter = new ElementCategoryFilter(BuiltInCategory.INVALID);
            bool bflag = false;
            foreach (var v in filters)
            {
                if (bflag)
                {
                    mepfilter = new LogicalOrFilter(mepfilter, v);
                    continue;
                }
                bflag = true;
                mepfilter = v;
            }
            keyValuePairs.Add("机电", mepfilter);
            return keyValuePairs;
        }
        #endregion
    }
}
