/*
 * Replaces a set of walls with one wall that spans them all. ExecuteConnect orders every
 * location-line end point along the first wall and copies the first wall in place. It clears the
 * copy's hosted openings and instances, gives the copy the spanning line, and rebuilds the source
 * walls' distinct openings and their doors, windows and generic models on it. It then deletes the
 * source walls. It edits the document, so a transaction must be open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace LorroFen.ConnectWall.ConnectWallTool
{
    public class ConnectMultiWalls
    {
        //Revit文件对象
        Document myDoc;
        //墙体链表
        List<Wall> wallList;
        //中心线上端点链表；
        List<XYZ> lcPtList;
        public ConnectMultiWalls(List<Wall> walls)
        {
            //初始化数据；
            if (wallList == null) wallList = new List<Wall>();
            if (lcPtList == null) lcPtList = new List<XYZ>();
            foreach (Wall e in walls)
            {
                myDoc = e.Document;
                wallList.Add(e);
                Curve temp = (e.Location as LocationCurve).Curve;
                lcPtList.Add(temp.GetEndPoint(0));
                lcPtList.Add(temp.GetEndPoint(1));
            }
        }
        public void ExecuteConnect()
        {
            if (lcPtList.Count < 2) return;
            //沿墙体方向排序中心线端点，首尾两点为连接后墙体中心线端点；
            XYZ wallDir = (lcPtList[1] - lcPtList[0]).Normalize();
            // Points are ordered by their projection on the first wall's direction. For collinear
            // walls with ends at x=0,5 and 5,12, the line runs from 0 to 12.
            lcPtList = lcPtList.OrderBy(e => e.DotProduct(wallDir)).ToList();
            Line connectLine = Line.CreateBound(lcPtList.First(), lcPtList.Last());

            #region 保存原有墙体门窗信息
            //文档内全部洞口
            List<Opening> allOpenList = new FilteredElementCollector(myDoc)
                .OfClass(typeof(Opening)).Cast<Opening>().ToList();
            //填充洞口列表
            List<Opening> openList = new List<Opening>();
            //墙上门窗列表
            List<FamilyInstance> instanceList = new List<FamilyInstance>();
            // Openings and instances are gathered from every source wall before anything is
            // deleted. The next statement then keeps only the first of any openings whose two
            // boundary corners both lie within 0.0001 ft of each other.
            foreach (Wall wall in wallList)
            {
                openList.AddRange(allOpenList.Where(e => e.Host != null && e.Host.Id.IntegerValue == wall.Id.IntegerValue));
                instanceList.AddRange(InstanceInWall.Find(wall));
            }
            //过滤重复洞口对象列表
            openList = openList.Where((x, i) => openList.FindIndex(e =>
                e.BoundaryRect[0].DistanceTo(x.BoundaryRect[0]) < 0.0001 &&
                e.BoundaryRect[1].DistanceTo(x.BoundaryRect[1]) < 0.0001) == i).ToList();
            #endregion

            //创建新的墙体，墙体对象为第一个墙体的副本；
            Wall newWall = ElementTransformUtils.CopyElement(myDoc, wallList[0].Id, XYZ.Zero)
                .Select(id => myDoc.GetElement(id)).OfType<Wall>().FirstOrDefault();
            // Copying with a zero offset leaves the new wall on top of the first wall and starting
            // from its properties. If the copy yields no wall, nothing else is changed.
            if (newWall == null) return;
            //删除副本墙体上随之复制的洞口和门窗
            List<Opening> copyOpenList = new FilteredElementCollector(myDoc)
                .OfClass(typeof(Opening)).Cast<Opening>()
                .Where(e => e.Host != null && e.Host.Id.IntegerValue == newWall.Id.IntegerValue).ToList();
            // The copy's own openings and hosted instances are removed first, so only the rebuilt
            // ones remain after the line is replaced.
            copyOpenList.ForEach(e => DeleteElement(e));
            InstanceInWall.Find(newWall).ForEach(e => DeleteElement(e));
            //新墙体中心线设为连接线
            (newWall.Location as LocationCurve).Curve = connectLine;
            //重新布置墙体上洞口
            openList.ForEach(e => myDoc.Create.NewOpening(newWall, e.BoundaryRect[0], e.BoundaryRect[1]));
            //重新布置墙体上门窗
            foreach (FamilyInstance instance in instanceList)
            {
                // Each instance is recreated at its old point, with the same symbol and level,
                // hosted by the new wall.
                XYZ location = (instance.Location as LocationPoint).Point;
                FamilySymbol symbol = instance.Symbol;
                Level level = myDoc.GetElement(instance.LevelId) as Level;
                myDoc.Create.NewFamilyInstance(location, symbol, newWall, level,
                    Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
            }
            //删除原有墙体图元；
            wallList.ForEach(e => DeleteElement(e));
        }
        private void DeleteElement(FamilyInstance e) => myDoc.Delete(e.Id);
        private void DeleteElement(Opening e) => myDoc.Delete(e.Id);
        private void DeleteElement(Wall e) => myDoc.Delete(e.Id);
    }
}
