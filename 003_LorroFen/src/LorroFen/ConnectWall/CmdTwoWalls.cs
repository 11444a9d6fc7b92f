/*
 * Revit command that asks the user to pick two walls and checks whether they may be connected,
 * returning Succeeded if they can and Cancelled if not. JudgeCondition tests, in order, straight
 * location lines, direction, type width, start height, user height, base offset, flip state and
 * finally position, and it stops at the first test that fails. No transaction is opened and no
 * element is changed.
 */
using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using LorroFen.ConnectWall.SelectionFilter;

namespace LorroFen.ConnectWall
{
	[Transaction(TransactionMode.Manual)]
	public class CmdTwoWalls : IExternalCommand
	{
		// Fields
		private Document doc;

		private Autodesk.Revit.ApplicationServices.Application app;

		// Methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
		{
			UIApplication application = commandData.Application;
			doc = application.ActiveUIDocument.Document;
			app = application.Application;
			UIDocument activeUIDocument = application.ActiveUIDocument;
			// The first pick becomes conWall and the second, prompted as the wall to connect,
			// becomes targetWall; a cancelled pick raises an exception out of Execute.
			Autodesk.Revit.DB.Element element = doc.GetElement(activeUIDocument.Selection.PickObject(ObjectType.Element, new WallSelectionFilter(), "请选择墙体"));
			Autodesk.Revit.DB.Reference reference = activeUIDocument.Selection.PickObject(ObjectType.Element, new WallSelectionFilter(), "请选择连接墙体");
			Autodesk.Revit.DB.Wall wall = doc.GetElement(reference) as Wall;
			Autodesk.Revit.DB.Wall wall2 = element as Wall;
			bool flag = !JudgeCondition(wall, wall2);
			Autodesk.Revit.UI.Result result;
			if (flag)
			{
				result = Autodesk.Revit.UI.Result.Cancelled;
			}
			else
			{
				result = Autodesk.Revit.UI.Result.Succeeded;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool JudgeCondition(Wall targetWall, Wall conWall)
		{
			Line line = ((LocationCurve)targetWall.Location).Curve as Line;
			Line line2 = ((LocationCurve)conWall.Location).Curve as Line;
			// An arc or other non-line curve gives null from the as-cast, so a message box is
			// shown and the check fails.
			if (line == null || line2 == null)
			{
				System.Windows.Forms.MessageBox.Show("所选墙线不是直线");
				return false;
			}
			// Compares |X| of the target direction with |Y| of the other direction at 6 decimals;
			// for lines along (1,0,0) and (0,1,0) both values are 1, so the test passes.
			bool flag = Math.Abs(Math.Round(line.Direction.X, 6)) != Math.Abs(Math.Round(line2.Direction.Y, 6));
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				bool flag2 = Math.Abs(Math.Round(conWall.WallType.Width, 6)) != Math.Abs(Math.Round(targetWall.WallType.Width, 6));
				if (flag2)
				{
					result = false;
				}
				else
				{
					bool flag3 = Math.Abs(Math.Round(((LocationCurve)conWall.Location).Curve.GetEndPoint(0).Z, 6)) != Math.Abs(Math.Round(((LocationCurve)targetWall.Location).Curve.GetEndPoint(0).Z, 6));
					if (flag3)
					{
						result = false;
					}
					else
					{
						bool flag4 = Math.Abs(Math.Round(conWall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble(), 6)) != Math.Abs(Math.Round(targetWall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble(), 6));
						if (flag4)
						{
							result = false;
						}
						else
						{
							// Base offset is compared as its formatted display string rather than
							// as a raw number; after it, walls pass only if both are flipped or
							// neither is.
							bool flag5 = conWall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsValueString() != targetWall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsValueString();
							if (flag5)
							{
								result = false;
							}
							else if ((targetWall.Flipped && !conWall.Flipped) || (!targetWall.Flipped && conWall.Flipped))
							{
								result = false;
							}
							else
							{
								// A target wall whose start lies within 0.001 of the origin in X
								// and Y passes without the position test.
								bool flag6 = Math.Abs(Math.Round(((LocationCurve)targetWall.Location).Curve.GetEndPoint(0).X, 6)) < 0.001 && Math.Abs(Math.Round(((LocationCurve)targetWall.Location).Curve.GetEndPoint(0).Y, 6)) < 0.001;
								if (flag6)
								{
									result = true;
								}
								else
								{
									bool flag7 = JudgeConnectOfCurve(((LocationCurve)targetWall.Location).Curve, ((LocationCurve)conWall.Location).Curve) == null;
									if (flag7)
									{
										result = false;
									}
									else
									{
										result = true;
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public XYZ JudgeConnectOfCurve(Curve curve1, Curve curve2)
		{
			XYZ xyz = null;
			// The result is non-null when an end X of curve2 times an end X of curve1 is zero or
			// positive; for example curve1 starting at X=2 and curve2 ending at X=5 gives 10,
			// which passes. JudgeCondition only checks null against non-null.
			bool flag = curve2.GetEndPoint(0).X * curve1.GetEndPoint(0).X >= 0.0 || curve2.GetEndPoint(1).X * curve1.GetEndPoint(0).X >= 0.0;
			bool flag2 = curve2.GetEndPoint(1).X * curve1.GetEndPoint(1).X >= 0.0 || curve2.GetEndPoint(0).X * curve1.GetEndPoint(1).X >= 0.0;
			if (flag || flag2)
			{
				xyz = new XYZ(0.0, 0.0, 0.0);
			}
			return xyz;
		}
	}
}
