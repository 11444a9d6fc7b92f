using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

namespace RenroNor
{
    /// <summary>
    /// 梁底净空计算：房间的高度取到其上方最低的梁底
    /// </summary>
    class myFunctions
    {
        //逐个房间取上方梁的最低梁底，房间高度（顶部偏移）改为梁底到房间底的净空；返回修改的房间数
        public int computeClearHeightAtCeilingIn2ndWay(Document doc)
        {
            int count = 0;
            foreach (Room room in new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_Rooms).OfType<Room>())
            {
                BoundingBoxXYZ box = room.get_BoundingBox(null);
                if (box == null || room.Area <= 0) continue;
                Outline above = new Outline(box.Min, new XYZ(box.Max.X, box.Max.Y, box.Min.Z + 1000));
                var bottoms = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_StructuralFraming).WhereElementIsNotElementType()
                    .WherePasses(new BoundingBoxIntersectsFilter(above)).Select(b => b.get_BoundingBox(null).Min.Z).Where(z => z > box.Min.Z).ToList();
                if (bottoms.Count == 0) continue;
                room.get_Parameter(BuiltInParameter.ROOM_UPPER_OFFSET).Set(bottoms.Min() - box.Min.Z);
                count++;
            }
            return count;
        }

        //各打开的视图缩放到全部构件
        public void setWindows(Document doc)
        {
            foreach (UIView view in new UIDocument(doc).GetOpenUIViews())
            {
                view.ZoomToFit();
            }
        }
    }
}
