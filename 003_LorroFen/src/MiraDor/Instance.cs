using System.Linq;
using Autodesk.Revit.DB;

namespace MiraDor
{
    /// <summary>
    /// 按楼层出图：图纸以楼层命名，平面视图放在图纸中央
    /// </summary>
    public static class Instance
    {
        /// <summary>
        /// 图纸中央，毫米（A1 图幅 841 x 594）
        /// </summary>
        static readonly XYZ SheetCentre = new XYZ(420.5 / 304.8, 297 / 304.8, 0);

        /// <summary>
        /// 在当前事务中给图纸命名并放入平面
        /// </summary>
        public static void TitleLayout(Document doc, ViewSheet viewSheet, Level level, View plan)
        {
            viewSheet.Name = level.Name + " 平面图";
            Viewport.Create(doc, viewSheet.Id, plan.Id, SheetCentre);
        }

        /// <summary>
        /// 平面还不在任何图纸上时，为它新建一张图纸
        /// </summary>
        public static void createSheet(Document doc, Level level, View plan)
        {
            if (new FilteredElementCollector(doc).OfClass(typeof(Viewport)).Cast<Viewport>().Any(p => p.ViewId == plan.Id))
                return;
            using (Transaction t = new Transaction(doc, "创建图纸"))
            {
                t.Start();
                TitleLayout(doc, ViewSheet.Create(doc, ElementId.InvalidElementId), level, plan);
                t.Commit();
            }
        }
    }
}
