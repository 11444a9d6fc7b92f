/*
 * Records and restores end-join permissions for a set of walls. Each wall becomes a
 * LinkInformation in list order. Recover re-applies the stored flags, while ALLAllow and
 * ALLDisAllow override them; all three call WallUtils and so need an open transaction. LastClipped
 * holds the snapshot most recently saved through SaveClippedLinkInfo.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace LorroFen.ClipWall.WallLinkWall
{
    public class LinkState
    {
        List<LinkInformation> wallInforList;

        /// <summary>
        /// 最近一次剪断所得各墙的连接状态
        /// </summary>
        public static LinkState LastClipped { get; private set; }
        /// <summary>
        /// 记下剪断所得各墙的连接状态
        /// </summary>
        public static void SaveClippedLinkInfo(List<Wall> wallList) => LastClipped = new LinkState(wallList);

        public LinkState(List<Wall> wallList)
        {
            wallInforList=new List<LinkInformation>();
            wallList.ForEach(e => wallInforList.Add(new LinkInformation(e)));
        }
        public LinkState(Wall wall):this(new List<Wall>(){wall }){}
        //恢复记录的连接状态
        public void Recover()
        {
            // Each end gets its recorded permission back, whatever was changed in between.
            foreach (LinkInformation e in wallInforList)
            {
                if (e.LeftState)
                    WallUtils.AllowWallJoinAtEnd(e.MyWall, 0);
                else
                    WallUtils.DisallowWallJoinAtEnd(e.MyWall, 0);
                if (e.RightState)
                    WallUtils.AllowWallJoinAtEnd(e.MyWall, 1);
                else
                    WallUtils.DisallowWallJoinAtEnd(e.MyWall, 1);
            }
        }
        //全部修改为允许连接
        public void ALLAllow()
        {
            foreach(LinkInformation e in wallInforList)
            {
                // Both ends of every recorded wall are opened for joining, ignoring the stored
                // flags.
                WallUtils.AllowWallJoinAtEnd(e.MyWall, 0);
                WallUtils.AllowWallJoinAtEnd(e.MyWall, 1);
            }
        }
        //全部修改为不允许连接
        public void ALLDisAllow()
        {
            foreach (LinkInformation e in wallInforList)
            {
                WallUtils.DisallowWallJoinAtEnd(e.MyWall, 0);
                WallUtils.DisallowWallJoinAtEnd(e.MyWall, 1);
            }
        }
        //获取墙体链表中特定链接状态，索引为墙体序号*2加端点号，偶数为左侧,奇数为右侧
        public bool GetLinkState(int index)
        {
            // Wall i's end e sits at index 2i+e. Index 3 gives wall 1 (3/2) and, because it is
            // odd, that wall's right end.
            if (index % 2 == 0)
                return wallInforList[index / 2].LeftState;
            else
                return wallInforList[index / 2].RightState;
        }
        public bool GetLinkState(Wall wall, int index)
        {
            for (int i = 0; i < wallInforList.Count; i++)
            {
                // Walls are matched by integer id, and the index argument is the end number, 0 or
                // 1.
                if (wallInforList[i].MyWall.Id.IntegerValue == wall.Id.IntegerValue)
                    return this.GetLinkState(i * 2 + index);
            }
            // A wall that is not in the snapshot reads as not allowed.
            return false;
        }
    }
}
