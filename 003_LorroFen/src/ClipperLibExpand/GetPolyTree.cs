/*
 * Walks a Clipper PolyTree node and appends to pygsList one group per visited node, each group
 * holding that node's contour followed by its direct children's contours.
 */
using System.Collections.Generic;
using ClipperLib;

namespace ClipperLibExpand
{
    public class GetPolyTree
    {
        public static void GetLoopsFromPolyTree(PolyNode pyNode, List<List<List<IntPoint>>> pygsList)
        {
            var pls = new List<List<IntPoint>>();

            if (pyNode.ChildCount == 0)
            {
                pls.Add(pyNode.Contour);
            }
            else
            {
                pls.Add(pyNode.Contour);
                List<PolyNode> childList = pyNode.Childs;

                foreach (PolyNode cn in childList)
                {
                    // A child with its own children is recursed into first, so that child's group
                    // is added before the parent's group, and the child's contour is still added
                    // to the parent's group.
                    if (cn.ChildCount > 0)
                    {
                        // 如果子节点还有子节点 那么递归遍历  继续搜索
                        GetLoopsFromPolyTree(cn, pygsList);
                    }
                    pls.Add(cn.Contour);
                }
            }
            if (pls.Count == 0)
            {
                return;
            }
            // 匹配包含关系
            pls = StdlibHelper.RePaiXuPosion(pls);
            pygsList.Add(pls);
        }
    }
}
