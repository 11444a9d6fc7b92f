/*
 * Snapshot of one wall's join settings. The constructor records whether joining is allowed at end
 * 0 and at end 1, and the getters list the other walls currently joined at either end.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace LorroFen.ClipWall.WallLinkWall
{
    public class LinkInformation
    {
        public bool LeftState { get; }
        public bool RightState { get; }
        public Wall MyWall { get; }
        Document mydoc;
        public LinkInformation(Wall wall)
        {
            this.MyWall = wall;
            this.mydoc = wall.Document;
            // These flags are captured once here; later changes to the wall are not reflected in
            // them.
            LeftState = WallUtils.IsWallJoinAllowedAtEnd(MyWall, 0);
            RightState = WallUtils.IsWallJoinAllowedAtEnd(MyWall, 1);
        }
        public List<Wall> GetLeftLinkWalls() => GetLinkWalls(0);
        public List<Wall> GetRightLinkWalls() => GetLinkWalls(1);
        public List<Wall> GetSideLinkWalls()
        {
            List<Wall> wallList = new List<Wall>();
            wallList.AddRange(GetLinkWalls(0));
            wallList.AddRange(GetLinkWalls(1));
            return wallList;
        }
        //i为0时为左侧墙体，i为1时为右侧墙体
        List<Wall> GetLinkWalls(int i)
        {
            List<Wall> wallList = (MyWall.Location as LocationCurve).get_ElementsAtJoin(i)
                .Cast<Element>()
                .Where(e => e is Wall && e.Id != MyWall.Id)
                .Cast<Wall>().ToList();
            return wallList;
        }            
    }
}
