/*
 * Wraps two walls in a list so ConnectMultiWalls can merge them; it orders their end points along
 * the first wall passed.
 */
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace LorroFen.ConnectWall.ConnectWallTool
{
    public class ConnectTwoWall
    {
        //墙体链表
        List<Wall> wallList;
        /// <summary>
        /// 两根墙体连接方法，当前平台支持，直角链接和L形链接
        /// </summary>
        /// <param name="tWall">待连接墙体</param>
        /// <param name="cWall">被连接墙体</param>
        public ConnectTwoWall(Wall tWall, Wall cWall)
        {
            wallList = new List<Wall>();
            wallList.Add(tWall);
            wallList.Add(cWall);
        }
        public void ExecuteConnect()
            => new ConnectMultiWalls(wallList).ExecuteConnect();
    }
}
