/*
 * Plain data holder for one column type: shape, index, width and depth, material, section vertex
 * text, several names, the symbol ElementId, and a point list.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB.Structure;

namespace MiraDor.Structural
{
    public class ColumnType
    {
        public string shape;
        public int index;

        public double width;
        public double depth;
        public string material;
        public string  sectionVertex;

        public string name;
        public Autodesk.Revit.DB.ElementId symbol;
        public string typeName;
        public string colName;
        public List<Autodesk.Revit.DB.XYZ> pointList;//坐标点集合，依次表示组成复杂几何图形的每个坐标点
    }
}
