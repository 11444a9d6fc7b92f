/*
 * Plain data holder for one door type: sort index, width, height, label, symbol ElementId, type
 * name and type string.
 */
using Autodesk.Revit.DB;

namespace MiraDor.Structural
{
    public class DoorType
    {
        public int index;//在排序中的序列号
        public double width;
        public double height;
        public string label;
        public ElementId symbol; //族的标识
        public string typeName; //族类型名称
        public string type;//在electrial io文件中号码
    }
}
