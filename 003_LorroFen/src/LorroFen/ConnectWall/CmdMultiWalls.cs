/*
 * Revit command that lets the user pick several walls, sorts them into candidate sets and, after a
 * confirmation dialog, passes each set to ConnectMultiWalls inside one transaction. Walls are
 * grouped first by the rounded absolute X of their orientation and then by wall type. Sets of two
 * or three walls are taken whole. Larger sets are narrowed by chaining walls whose location-curve
 * end points coincide. End points come from GetWallPoint, and coincidence is tested with
 * IsAlmostEqualTo in IsContain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using LorroFen.ConnectWall.ConnectWallTool;
using LorroFen.ConnectWall.SelectionFilter;

namespace LorroFen.ConnectWall
{
    [Transaction(TransactionMode.Manual)]
    public class CmdMultiWalls : IExternalCommand
	{
		// Fields
		private Document doc;

		private Autodesk.Revit.ApplicationServices.Application app;

		// Methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Autodesk.Revit.UI.Result Execute(
			Autodesk.Revit.UI.ExternalCommandData commandData, 
			ref string message, 
			Autodesk.Revit.DB.ElementSet elements
		)
		{
			UIApplication application = commandData.Application;
			Autodesk.Revit.UI.Result result;
			// Kept in a field because the selection callback below resolves each picked reference
			// through it.
			this.doc = application.ActiveUIDocument.Document;
			this.app = application.Application;
			UIDocument activeUIDocument = application.ActiveUIDocument;
			List<Wall> tarWallList = new List<Wall>();
			// Turns each picked reference into a wall; WallSelectionFilter accepts only elements
			// whose exact type is Wall.
			Action<Reference> action=delegate(Reference e)
			{
				tarWallList.Add(this.doc.GetElement(e) as Wall);
			};
			try
			{
				// PickObjects throws when the user cancels, and the catch below turns that, like
				// any other exception in this block, into Cancelled.
				activeUIDocument.Selection.PickObjects(
					ObjectType.Element, 
					new WallSelectionFilter(), 
					"请选择墙"
				).ToList().ForEach(action);
				List<List<Wall>> list = this.GetRequireWalls(tarWallList);
				// Nothing qualified, for example when every picked wall differs in orientation
				// axis or type, so no dialog is shown.
				if (list.Count == 0)
				{
					return Autodesk.Revit.UI.Result.Failed;
				}
				ChooseForm chooseForm = new ChooseForm();
				// Any answer other than Yes, including closing the dialog, skips the transaction
				// but still returns Succeeded.
				DialogResult dialogResult = chooseForm.ShowDialog();
				if (dialogResult == DialogResult.Yes)
				{
					// Every group is connected inside this single transaction, so one Commit
					// applies all of them together.
					using (Transaction transaction = new Transaction(this.doc, "相连两面墙"))
					{
						if (transaction.Start() != TransactionStatus.Started)
						{
							return Autodesk.Revit.UI.Result.Failed;
						}
						using (List<List<Wall>>.Enumerator enumerator = list.GetEnumerator())
						{
							while (enumerator.MoveNext())
							{
								List<Wall> current = enumerator.Current;
								new ConnectMultiWalls(current).ExecuteConnect();
							}
						}
						transaction.Commit();
					}
				}
				result = Autodesk.Revit.UI.Result.Succeeded;
			}
			catch (Exception)
			{
				result = Autodesk.Revit.UI.Result.Cancelled;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<List<Wall>> GetRequireWalls(List<Wall> searchWalls)
		{
			List<List<Wall>> result = new List<List<Wall>>();
			foreach (List<Wall> theList in this.GetWallOnLine(searchWalls))
			{
				// Groups of one never reach here, because both grouping steps drop them. Groups of
				// 2 or 3 walls are kept whole, and groups of 4 or more are narrowed by
				// GetJointWall.
				if ((theList.Count >= 2) && (theList.Count < 4))
				{
					result.Add(theList);
				}
				else if (theList.Count > 3)
				{
					this.GetJointWall(theList).ForEach(e => result.Add(e));
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<List<Wall>> GetSameTypeWalls(List<Wall> searchWalls)
		{
			List<List<Wall>> result = new List<List<Wall>>();
			// Keeps only wall types that occur more than once; for walls of types A, A, B the
			// result is one list holding the two A walls.
			List<IGrouping<ElementId, Wall>> groups = searchWalls.GroupBy(e => e.WallType.Id).ToList();
			foreach (IGrouping<ElementId, Wall> current in groups)
			{
				bool flag = current.Count() > 1;
				if (flag)
				{
					result.Add(current.ToList<Wall>());
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<List<Wall>> GetWallOnLine(List<Wall> searchWalls)
		{
			List<List<Wall>> result = new List<List<Wall>>();
			// Key is |X| of the orientation rounded to 4 places, so opposite-facing walls share a
			// group: (1,0,0) and (-1,0,0) both give key 1. Only keys held by at least two walls go
			// on to type grouping.
			List<IGrouping<double, Wall>> groups = searchWalls.GroupBy(e => Math.Abs(Math.Round(e.Orientation.X, 4))).ToList();
			foreach (IGrouping<double, Wall> current in groups)
			{
				bool flag = current.Count() > 1;
				if (flag)
				{
					result.AddRange(this.GetSameTypeWalls(current.ToList<Wall>()));
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<List<Wall>> GetJointWall(List<Wall> searchWalls)
		{
			List<List<Wall>> list = new List<List<Wall>>();
			// A set of 2 to 4 walls with a repeated end point is returned whole; GetRequireWalls
			// only passes sets of 4 or more, so from there this means exactly 4.
			bool flag = (this.IsHaveJointWall(searchWalls)) && (searchWalls.Count > 1) && (searchWalls.Count < 5);
			if (flag)
			{
				List<Wall> theList = searchWalls.ToList<Wall>();
				list.Add(theList);
			}
			else
			{
				List<Wall> list2 = new List<Wall>();
				// For more than 4 walls, a chain is grown from each wall in turn until one reaches
				// 4 walls. If none does, the chain from the last wall tried is still added. A set
				// with no repeated end point gives an empty list.
				if (this.IsHaveJointWall(searchWalls) && searchWalls.Count > 4)
				{
					foreach (Wall wall in searchWalls)
					{
						list2 = this.FindJointList(searchWalls, wall);
						if (list2 != null && list2.Count >= 4)
						{
							break;
						}
					}
					if (list2 != null)
					{
						list.Add(list2.ToList<Wall>());
					}
				}
			}
			return list;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsHaveJointWall(List<Wall> searchWalls)
		{
			// Gathers both end points of every wall; the set counts as joined when Distinct finds
			// fewer points than were gathered.
			List<XYZ> ptList = new List<XYZ>();
			searchWalls.ForEach(delegate(Wall e)
			{
				ptList.Add(this.GetWallPoint(e, 0));
			});
			searchWalls.ForEach(delegate(Wall e)
			{
				ptList.Add(this.GetWallPoint(e, 1));
			});
			return ptList.Count > ptList.Distinct<XYZ>().Count<XYZ>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<Wall> FindJointList(List<Wall> searchWalls, Wall tarWall)
		{
			List<Wall> result;
			try
			{
				// Walks a chain: from the current wall it takes the first touching wall not yet in
				// the chain and continues from it. It stops when no new neighbour is found, so the
				// result always starts with tarWall. An exception gives null.
				List<Wall> list = new List<Wall>();
				list.Add(tarWall);
				Wall wall = tarWall;
				bool flag = true;
				while (flag)
				{
					List<Wall> jointWalls = this.FindJointWall(searchWalls, wall);
					Wall nextWall = (jointWalls == null) ? null : jointWalls.FirstOrDefault(e => !list.Contains(e));
					flag = nextWall != null;
					if (flag)
					{
						list.Add(nextWall);
						wall = nextWall;
					}
				}
				result = list;
			}
			catch (Exception)
			{
				result = null;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<Wall> FindJointWall(List<Wall> searchWalls, Wall tarWall)
		{
			List<Wall> result;
			try
			{
				// Excludes tarWall by Id, then keeps each wall with either end point matching
				// either end of tarWall; a wall that ends where tarWall starts is included. An
				// exception gives null.
				List<Wall> source = (from e in searchWalls
				where e.Id != tarWall.Id
				select e).ToList<Wall>();
				List<XYZ> ptList = new List<XYZ>();
				ptList.Add(this.GetWallPoint(tarWall, 0));
				ptList.Add(this.GetWallPoint(tarWall, 1));
				List<Wall> list = new List<Wall>();
				bool flag = source.Count > 0;
				if (flag)
				{
					foreach (Wall current in source)
					{
						if (this.IsContain(ptList, this.GetWallPoint(current, 0)) || this.IsContain(ptList, this.GetWallPoint(current, 1)))
						{
							list.Add(current);
						}
					}
				}
				result = list;
			}
			catch (Exception)
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Returns end i of the wall's location curve. A null wall or curve gives the origin.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public XYZ GetWallPoint(Wall wall, int i)
		{
			if (wall != null)
            {
				// The cast requires wall.Location to be a LocationCurve; GetEndPoint(0) is the
				// start of the curve and GetEndPoint(1) its end.
				if (((LocationCurve)wall.Location).Curve != null)
				{
					XYZ endPoint = ((LocationCurve)wall.Location).Curve.GetEndPoint(i);
					bool flag = endPoint != null;
					if (flag)
					{
						return endPoint;
					}
					bool flag2 = endPoint.X > 0.0 && endPoint.Y > 0.0 && endPoint.Z > 0.0;
					if (flag2)
					{
						return endPoint;
					}
					bool flag3 = endPoint.X < 0.0 && endPoint.Y < 0.0 && endPoint.Z > 0.0;
					if (flag3)
					{
						return endPoint;
					}
					bool flag4 = endPoint.X > 0.0 && endPoint.Y > 0.0 && endPoint.Z < 0.0;
					if (flag4)
					{
						return endPoint;
					}
				}
			}
			return new XYZ(0.0, 0.0, 0.0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<XYZ> RemoveRepeat(List<XYZ> xyzList)
		{
			// Keeps the first occurrence of each point and preserves input order, using
			// List.Contains for the comparison.
			List<XYZ> result = new List<XYZ>();
			using (List<XYZ>.Enumerator enumerator = xyzList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					XYZ current = enumerator.Current;
					bool flag = !result.Contains(current);
					if (flag)
					{
						result.Add(current);
					}
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsContain(List<XYZ> list, XYZ item)
		{
			// Linear scan using IsAlmostEqualTo, so points closer than Revit's default tolerance
			// count as the same end point.
			using (List<XYZ>.Enumerator enumerator = list.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					XYZ current = enumerator.Current;
					bool flag = current.IsAlmostEqualTo(item);
					if (flag)
					{
						return true;
					}
				}
			}
			return false;
		}
    }
}
