/*
 * Looks up one element type in a Revit document by its type name and family name. A
 * FilteredElementCollector is narrowed by class, and by category when one is given, and the names
 * are then matched in memory. Each method returns the first match, or null when nothing matches.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

public class FindElement
{
	public static Element FindFamilyType(Document rvtDoc, Type targetType, string targetFamilyName, string targetTypeName, BuiltInCategory? targetCategory)
	{
		FilteredElementCollector elements = (new FilteredElementCollector(rvtDoc)).OfClass(targetType);
		// OfCategory is applied only when a category is supplied; without it, every element of
		// targetType is scanned by the name filter.
		if (targetCategory.HasValue)
		{
            BuiltInCategory value = targetCategory.Value;
			elements.OfCategory(value);
		}
		IEnumerable<Element> enumerable = elements.Where((Element element) =>
		{
			// The type name is checked first, so the family-name parameter is read only for
			// elements whose name already matches; both comparisons are case-sensitive.
			if (!element.Name.Equals(targetTypeName))
			{
				return false;
			}
			return element.get_Parameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM).AsString().Equals(targetFamilyName);
		});
		IList<Element> list = enumerable.ToList<Element>();
		return (list.Count > 0) ? list[0] : null;
	}

    //Door查找
    public static Element FindFamilyType_Door_v1(Document doc, string doorFamilyName, string doorTypeName)
    {
        FilteredElementCollector filteredElementCollector = new FilteredElementCollector(doc);
        filteredElementCollector.OfClass(typeof(FamilySymbol));
        // This is the same search as FindFamilyType with typeof(FamilySymbol) and OST_Doors, with
        // the class and category fixed here.
        filteredElementCollector.OfCategory(BuiltInCategory.OST_Doors);
        IEnumerable<Element> enumerable = filteredElementCollector.Where(delegate (Element element)
        {
            if (!element.Name.Equals(doorTypeName))
            {
                return false;
            }
            return element.get_Parameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM).AsString().Equals(doorFamilyName);
        });
        Element result = null;
        IList<Element> list = enumerable.ToList<Element>();
        if (list.Count > 0)
        {
            result = list[0];
        }
        return result;
    }
}
