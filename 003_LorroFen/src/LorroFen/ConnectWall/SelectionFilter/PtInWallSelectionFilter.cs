/*
 * Selection filter that accepts only Walls-category walls hosting at least one insert, and any
 * linear reference that lies on a wall. FindInserts is called with rectangular openings included
 * and with shadows, embedded walls and shared embedded inserts left out.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace LorroFen.ConnectWall.SelectionFilter
{
    public class PtInWallSelectionFilter : ISelectionFilter
	{
		// Methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PtInWallSelectionFilter(Document doc)
		{
			this.myDoc = doc;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool AllowElement(Autodesk.Revit.DB.Element elem)
		{
			bool result;
			if (elem.GetType().Equals(typeof(Wall)))
			{
				Wall wall = (Wall)elem;
				bool flag;
				if (wall != null)
				{
					// A count of 0 means nothing is inserted in the wall, so it is rejected.
					IEnumerable<ElementId> enumerable = wall.FindInserts(true, false, false, false);
					flag = (enumerable.Count<ElementId>() > 0);
				}
				else
				{
					flag = false;
				}
				result = (flag && wall.Category.Id.IntegerValue == Category.GetCategory(elem.Document, BuiltInCategory.OST_Walls).Id.IntegerValue);
			}
			else
			{
				result = false;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool AllowReference(Autodesk.Revit.DB.Reference reference, XYZ position)
		{
			if (reference.ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_LINEAR)
			{
				Autodesk.Revit.DB.Element element = this.myDoc.GetElement(reference);
				bool flag = element is Wall;
				if (flag)
				{
					return true;
				}
			}
			return false;
		}

		// Fields
		private Document myDoc;
	}
}
