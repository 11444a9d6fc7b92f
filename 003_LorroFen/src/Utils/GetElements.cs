/*
 * Collects every element of a given class from a document with FilteredElementCollector.
 */
namespace Utils
{
    using System;
    using System.Collections.Generic;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI.Selection;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.Attributes;
    using System.Windows.Media.Effects;

    class GetElements
    {
        /// <summary>
        /// 获取指定类型的所有实例，如果不存在则返回一个空列表
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static IList<Element> ByType(Document doc, System.Type type)
        {
            FilteredElementCollector collector =
                new FilteredElementCollector(doc);
            // OfClass filters the collector in place, so the discarded return value does not
            // matter.
            collector.OfClass(type);

            IList<Element> elems = collector.ToElements();
            if (elems.Count > 0)
            {
                return elems;
            }
            else
            {
                // When nothing matches, a new empty List is returned, so callers get an empty list
                // and never null.
                return new List<Element>();
            }
        }  
    }
}
