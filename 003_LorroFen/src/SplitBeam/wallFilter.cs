/*
 * Selection filter for the pick in StruWallSplitBeam that accepts walls, plus elements whose type
 * element is a Wall, and rejects every reference.
 */
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace SplitBeam
{
    class wallFilter : ISelectionFilter
	{
		// Methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool AllowElement(Autodesk.Revit.DB.Element elem)
		{
			bool flag;
			if (elem is Wall)
			{
				// A Wall with a valid type id passes at once; the check below, for a Wall without
				// one, depends on that named parameter being present.
				if (elem.GetTypeId() != new ElementId(-1))
				{
					flag = true;
				}
				else
				{
					Parameter parameter = elem.LookupParameter("类型");
					BuiltInCategory category = (BuiltInCategory) elem.Category.Id.IntegerValue;
					flag = (elem.Category.Id.IntegerValue == elem.Document.GetElement(parameter.AsElementId()).Category.Id.IntegerValue) || (category == BuiltInCategory.OST_Walls);
				}
			}
			else if (elem.GetTypeId() != new ElementId(-1))
			{
				// A non-wall element passes only when its type element is itself a Wall instance.
				flag = elem.Document.GetElement(elem.GetTypeId()) is Wall;
			}
			else if ((elem.Name != "墙体") && (elem.Name != "Wall"))
			{
				flag = false;
			}
			else
			{
				Parameter parameter2 = elem.LookupParameter("类型");
				BuiltInCategory category2 = (BuiltInCategory) elem.Category.Id.IntegerValue;
				flag = (elem.Category.Id.IntegerValue == elem.Document.GetElement(parameter2.AsElementId()).Category.Id.IntegerValue) || (category2 == BuiltInCategory.OST_Walls);
			}
			return flag;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool AllowReference(Autodesk.Revit.DB.Reference reference, XYZ position)
		{
			return false;
		}
	}
}
