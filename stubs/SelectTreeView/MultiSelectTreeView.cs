// Stand-in for the SelectTreeView control library (not it): a TreeView in which Ctrl+click adds or removes a node from the
// selection, Shift+click selects the visible nodes from the last clicked one, and a plain click selects one node.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SelectTreeView
{
    public class MultiSelectTreeView : TreeView
    {
        readonly List<TreeNode> selected = new List<TreeNode>();
        TreeNode last;

        public MultiSelectTreeView() { HideSelection = false; }

        /// <summary>The picked nodes, in the order they were picked.</summary>
        public List<TreeNode> SelectedNodes => selected.Where(n => n.TreeView == this).ToList();

        public IEnumerable<TreeNode> GetSelectedNodes() => SelectedNodes;

        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseClick(e);
            if (e.Button == MouseButtons.Left) Pick(e.Node, ModifierKeys);
        }

        /// <summary>Picks a node as a click with these keys would.</summary>
        public void Pick(TreeNode node, Keys modifiers)
        {
            if ((modifiers & Keys.Control) != 0)
            {
                if (!selected.Remove(node)) selected.Add(node);
            }
            else if ((modifiers & Keys.Shift) != 0 && last != null && last.TreeView == this)
            {
                var visible = Visible(Nodes).ToList();
                int a = visible.IndexOf(last), b = visible.IndexOf(node);
                selected.Clear();
                selected.AddRange(visible.Skip(System.Math.Min(a, b)).Take(System.Math.Abs(a - b) + 1));
            }
            else
            {
                selected.Clear();
                selected.Add(node);
            }
            if ((modifiers & Keys.Shift) == 0) last = node;
            foreach (var n in All(Nodes))
            {
                n.BackColor = selected.Contains(n) ? SystemColors.Highlight : BackColor;
                n.ForeColor = selected.Contains(n) ? SystemColors.HighlightText : ForeColor;
            }
        }

        static IEnumerable<TreeNode> All(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(All(n.Nodes)));

        static IEnumerable<TreeNode> Visible(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(n.IsExpanded ? Visible(n.Nodes) : new TreeNode[0]));
    }
}
