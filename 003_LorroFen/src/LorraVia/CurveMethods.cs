/*
 * Averages a curve's two end points, which gives the chord midpoint for curved curves.
 */
using Autodesk.Revit.DB;

namespace LorraVia
{
	internal static class CurveMethods
	{
		public static XYZ GetMidPoint(this Curve curve)
		{
			return (curve.GetEndPoint(0) + curve.GetEndPoint(1)) / 2.0;
		}
	}
}
