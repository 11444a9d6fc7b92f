/*
 * Selection filter that accepts elements whose exact runtime type is Wall and whose category is
 * Walls, and rejects every reference, so only whole walls can be picked.
 */
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace LorroFen.ConnectWall.SelectionFilter
{
    public class WallSelectionFilter : ISelectionFilter
	{
		// Methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool AllowElement(Autodesk.Revit.DB.Element elem)
		{
			if (elem.GetType().Equals(typeof(Wall)))
			{
				Wall wall = (Wall)elem;
				bool flag = wall != null && wall.Category.Id.IntegerValue == Category.GetCategory(elem.Document, BuiltInCategory.OST_Walls).Id.IntegerValue;
				if (flag)
				{
					return true;
				}
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool AllowReference(Autodesk.Revit.DB.Reference reference, XYZ position)
		{
			return false;
		}
	}
}
