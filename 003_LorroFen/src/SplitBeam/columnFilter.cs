/*
 * Selection filter that accepts elements in the Structural Framing category or carrying one of the
 * fixed names tested below, and rejects every reference.
 */
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace SplitBeam
{
    public class columnFilter : ISelectionFilter
    {
		// Methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool AllowElement(Autodesk.Revit.DB.Element elem)
		{
			if (elem.Name == "混凝土梁")
			{
				return true;
			}
			if (elem.Category.Id.IntegerValue == new ElementId(BuiltInCategory.OST_StructuralFraming).IntegerValue)
			{
				return true;
			}
			return (elem.Name == "结构框架") || (elem.Name == "Structural Framing");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool AllowReference(Autodesk.Revit.DB.Reference reference, XYZ position)
		{
			return false;
		}
	}
}
