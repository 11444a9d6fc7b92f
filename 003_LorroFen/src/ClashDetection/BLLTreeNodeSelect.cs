/*
 * Propagates a check state through a WinForms tree after a mouse click. The constructor takes the
 * clicked tree's selected node and, through SetTreeNodeCheckBoxState, clears checks below it and
 * along its following siblings.
 */
using System.Windows.Forms;

namespace ClashDetection
{
    internal class BLLTreeNodeSelect
    {
        public BLLTreeNodeSelect(object sender, MouseEventArgs e)
        {
            TreeView treeView = (TreeView)sender;
            // SelectedNode must not be null here, because the recursive method reads its child
            // nodes at once.
            TreeNode selectNode = treeView.SelectedNode;
            bool isSetParentNodeState = false;
            bool isSelect = false;
            SetTreeNodeCheckBoxState(selectNode, isSetParentNodeState, isSelect);

        }

        public static void SetTreeNodeCheckBoxState(TreeNode node, bool isSetParentState,bool state)
        {
            bool hasChildNode = node.Nodes.Count > 0;
            bool setParentCheckedState = false;
            bool setNextBrotherCheckedState = false;
            bool paarentnodeIsNull = node.Parent == null;
            bool isBrotherNodeNull = node.NextNode == null;
            if (hasChildNode)
            {
                foreach (TreeNode cNode in node.Nodes)
                {
                    // Children are set to state and recursed into without touching their parent,
                    // so a whole subtree takes the same check state.
                    cNode.Checked = state;
                    SetTreeNodeCheckBoxState(cNode,false, state);
                }
                setParentCheckedState = true;
                setNextBrotherCheckedState = true;
            }
            if (!paarentnodeIsNull)
            {
                // The two tests reduce to one rule: setParentCheckedState ends true exactly when
                // the parent is unchecked, whatever it was before. The parent is changed only when
                // the caller asked for it.
                if (setParentCheckedState && node.Parent.Checked == true) setParentCheckedState = false;
                if (!setParentCheckedState && node.Parent.Checked == false) setParentCheckedState = true;
                if (setParentCheckedState && isSetParentState) node.Parent.Checked = state;
            }
            if (!isBrotherNodeNull)
            {
                // The same reduction holds for the next sibling, so the cascade continues only
                // while that sibling is unchecked. For a top-level node, every root node is first
                // set to state. The next sibling is then set and handled recursively with parent
                // updates enabled, so the change walks down the remaining sibling chain.
                if (setNextBrotherCheckedState && node.NextNode.Checked == true) setNextBrotherCheckedState = false;
                if (!setNextBrotherCheckedState && node.NextNode.Checked == false) setNextBrotherCheckedState = true;
                if (setNextBrotherCheckedState )
                {
                    if (node.Parent == null)
                    {
                        foreach (TreeNode treenode in node.TreeView.Nodes)
                        {
                            treenode.Checked = state;
                        }

                    }
                    node.NextNode.Checked = state; SetTreeNodeCheckBoxState(node.NextNode, true, state);
                }
            }
        }
    }
}
