/*
 * Holds a floor's geometry: its first solid, its upward face, all solid edges and the start point
 * of each edge. The constructor fills these in a fixed order, because GetFace and GetEdge read the
 * solid and GetPoint reads the edge list.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace LorroVel.ClipFloor
{
    /// <summary>
    /// 获取楼板的几何信息
    /// </summary>
    public class FloorGeometry
    {
        private Floor floor;// 当前楼板
        private Solid solid;// 当前楼板的几何实体
        private Face face;// 当前楼板的几何面
        private List<Edge> edgeList;// 当前楼板的几何实体所有的Edge
        private List<XYZ> pointList;// 当前楼板的几何实体所有的点

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="f">需要处理的楼板信息</param>
        public FloorGeometry(Floor f)
        {
            floor = f;
            GetSolid();
            GetFace();
            GetEdge();
            GetPoint();
        }
        /// <summary>
        /// 获取划分楼板的实体
        /// </summary>
        /// <returns>得到楼板的实体</returns>
        public Solid GetSolid()
        {
            // Uses default geometry Options and keeps the first Solid; a null floor leaves the
            // previous solid in place.
            solid = floor != null ? floor.get_Geometry(new Options())?.OfType<Solid>().FirstOrDefault() : solid;
            return solid;
        }
        /// <summary>
        /// 获取划分楼板的几何平面
        /// </summary>
        /// <returns>得到楼板的正上方平面</returns>
        public Face GetFace()
        {
            if (solid != null)
            {
                // Takes the first face whose normal at UV (0,0) matches +Z within 0.0001; if none
                // matches, the previous face is kept.
                var faceWithNormal = solid.Faces.Cast<Face>().FirstOrDefault(e => e.ComputeNormal(new UV()).IsAlmostEqualTo(XYZ.BasisZ, 0.0001));
                if (faceWithNormal != null)
                    face = faceWithNormal;
            }
            return face;
        }
        /// <summary>
        /// 得到楼板内所有的Edge
        /// </summary>
        /// <returns>一组Edge</returns>
        public List<Edge> GetEdge()
        {
            if (solid != null)
            {
                // Each call replaces the list with a fresh copy of the solid's edges.
                edgeList = new List<Edge>();
                solid.Edges.Cast<Edge>().ToList().ForEach(l => edgeList.Add(l));
            }
            return edgeList;
        }

        private void AddEdgeToList(EdgeArray e) => e.Cast<Edge>().ToList().ForEach(l => edgeList.Add(l));
        /// <summary>
        /// 得到楼板内所有的Edge的起点
        /// </summary>
        /// <returns>一组楼板起点</returns>
        public List<XYZ> GetPoint()
        {
            // Evaluate(0.0) gives each edge's start point; when no solid was found edgeList is
            // null and Select throws ArgumentNullException.
            return pointList = edgeList.Select(e => e.Evaluate(0.0)).ToList();
        }

        private void AddPolesToList(Edge e) => pointList.Add(e.Evaluate(0.0));
    }
}
