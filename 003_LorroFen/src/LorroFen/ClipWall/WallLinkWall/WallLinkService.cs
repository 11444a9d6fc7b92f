using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using LorroFen.ConnectWall.ConnectWallTool;

namespace LorroFen.ClipWall.WallLinkWall
{
    /// <summary>
    /// 剪断墙的关联
    /// </summary>
    public static class WallLinkService
    {
        /// <summary>
        /// 临时关联：各段墙两端均允许连接
        /// </summary>
        public static void SetLinkWall(List<Wall> wallList) => new LinkState(wallList).ALLAllow();

        /// <summary>
        /// 永久关联：由保存方法记下各段墙的连接信息
        /// </summary>
        public static void SaveLinkWall(List<Wall> wallList, Action<List<Wall>> saveLinkInfo) => saveLinkInfo(wallList);

        /// <summary>
        /// 墙上的门窗及常规模型实例
        /// </summary>
        public static IEnumerable<ElementId> GetHostEI(Document doc, Wall wall) => InstanceInWall.Find(wall).Select(e => e.Id);
    }
}
