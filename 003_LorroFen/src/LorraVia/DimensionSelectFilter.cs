/*
 * Pick filter that accepts dimensions, text notes and elements whose category name equals a fixed
 * group label. Any reference on them passes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace LorraVia
{
	internal class DimensionSelectFilter: ISelectionFilter
	{
		public bool AllowElement(Element elem)
		{
			return elem is Dimension || elem is TextNote || elem.Category.Name== "组 (Group)";
		}

		public bool AllowReference(Reference reference, XYZ position)
		{
			return true;
		}
	}
}
