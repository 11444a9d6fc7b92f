/*
 * Selection filter that accepts wall elements and, among linear references, only wall edges whose
 * line is parallel or antiparallel to the location line of the wall given at construction. The
 * stored document resolves each reference back to its element.
 */
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace LorroFen.ConnectWall.SelectionFilter
{
    public class EdgeInWallSelectionFilter : ISelectionFilter
	{
		// Methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		public EdgeInWallSelectionFilter(Document doc, Wall wall)
		{
			this.myDoc = doc;
			this.myWall = wall;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool AllowElement(Autodesk.Revit.DB.Element elem)
		{
			bool result;
			// Exact type match, so subclasses of Wall are rejected; the category test then also
			// requires the Walls category.
			if (elem.GetType().Equals(typeof(Wall)))
			{
				Wall wall = (Wall)elem;
				bool flag = wall != null && wall.Category.Id.IntegerValue == Category.GetCategory(elem.Document, BuiltInCategory.OST_Walls).Id.IntegerValue;
				result = flag;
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
			bool result;
			if (reference.ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_LINEAR)
			{
				Autodesk.Revit.DB.Element element = this.myDoc.GetElement(reference);
				bool flag = element is Wall;
				if (flag)
				{
					// The stored wall's location curve must be a Line; a curved wall makes this
					// cast throw.
					Line line = (Line)((LocationCurve)this.myWall.Location).Curve;
					GeometryObject geometryObject = element.GetGeometryObjectFromReference(reference);
					Edge edge = geometryObject as Edge;
					// An edge is converted to its curve; any other geometry object passes only if
					// it is itself a Line.
					Line edgeLine = (edge != null) ? edge.AsCurve() as Line : geometryObject as Line;
					if (edgeLine != null)
					{
						XYZ direction = line.Direction;
						XYZ direction2 = edgeLine.Direction;
						bool flag2 = direction.IsAlmostEqualTo(direction2) || direction.IsAlmostEqualTo(-direction2);
						if (flag2)
						{
							return true;
						}
					}
				}
			}
			result = false;
			return result;
		}

		// Fields
		private Document myDoc;

		private Wall myWall;
	}
}
