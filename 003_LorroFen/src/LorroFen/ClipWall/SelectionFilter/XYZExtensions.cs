using Autodesk.Revit.DB;

namespace LorroFen.ClipWall.SelectionFilter
{
    public static class XYZExtensions
    {
        /// <summary>
        /// 两向量同向平行
        /// </summary>
        public static bool IsParallel(this XYZ vector, XYZ other) => vector.Normalize().IsAlmostEqualTo(other.Normalize());
    }
}
