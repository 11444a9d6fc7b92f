/*
 * Lists the family instances hosted by a wall, so ConnectMultiWalls can record and rebuild them.
 * Find runs two collectors over the wall's document, one for generic models and one for doors and
 * windows. It keeps the instances whose host id equals the wall's, with generic models first in
 * the result.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace LorroFen.ConnectWall.ConnectWallTool
{
    class InstanceInWall
    {
        /// <summary>
        /// 查找墙体上所有关联构件
        /// </summary>
        /// <param name="wall">墙体</param>
        /// <returns>在墙体上的构件</returns>
        public static List<FamilyInstance> Find(Wall wall)
        {
            List<FamilyInstance> instanceList = new List<FamilyInstance>();
            //构建收集器，在族模型类别里过滤主体为当前墙体对象的构件，添加至列表
            FilteredElementCollector firstCollector =
                new FilteredElementCollector(wall.Document);
            // Host can be null for unhosted instances, so it is checked before its id is compared.
            instanceList.AddRange(firstCollector.OfCategory
                (Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel).WhereElementIsNotElementType()
                .OfType<FamilyInstance>().Where(e => e.Host != null && e.Host.Id == wall.Id));
            //构建收集器，在门窗类别里过滤主体为当前墙体对象的构件，添加至列表
            FilteredElementCollector secondCollector =
               new FilteredElementCollector(wall.Document);
            instanceList.AddRange(secondCollector.OfClass(typeof(FamilyInstance))
                .WherePasses(new ElementMulticategoryFilter(new List<BuiltInCategory>()
                    { BuiltInCategory.OST_Doors, BuiltInCategory.OST_Windows }))
                .Cast<FamilyInstance>().Where(e => e.Host != null && e.Host.Id == wall.Id));
            return instanceList;
        }
    }
}
