/*
 * Returns every element of the given class in a document as a list, keeping element types and
 * instances alike, since nothing narrows the collector beyond the class filter.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace Utils
{
    class GetElements
    {
        /// <summary>
        /// 根据父类型获取文档中的所有元素 所有元素包括所有的类型元素和实例元素
        /// 其中实例元素如果某些操作不可行返回的话需要进行筛选
        /// </summary>
        public static IList<Element> ByType(Document doc, Type type)
        {
            FilteredElementCollector fec= new FilteredElementCollector(doc);
            fec.OfClass(type);
            IList<Element> eles = fec.ToElements();
            return eles;
        }     
    }
}
