/*
 * Groups one category name with its distinct type names and one element id, which defaults to
 * InvalidElementId.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ClashDetection
{
    class CateType
    {
        public string categoryName = "";
        public IList<string> typeColletionNames;
        public ElementId currentElem = ElementId.InvalidElementId;
    }
}
