/*
 * Revit command that lets the user pick walls. For each wall it finds structural framing that
 * intersects the wall's solid and lies within the wall's X extent, then mirrors those beams about
 * a plane through the wall. All walls are handled in one transaction whose failures go to
 * DeleteWarningMsg. Solids come from geometry in the active view, and GetSolid runs once for the
 * intersection filter and again for each beam in IsBeamOnWall.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace SplitBeam
{
    [Transaction(TransactionMode.Manual)]
    internal class StruWallSplitBeam : IExternalCommand
	{
		// Methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
		{
        UIApplication application = commandData.Application;
        Document doc = application.ActiveUIDocument.Document;
        Autodesk.Revit.UI.Selection.Selection selection = application.ActiveUIDocument.Selection;
        try
        {
            // Any exception, including a cancelled pick, reaches the catch, and its message goes
            // back to Revit with Failed.
            IList<Reference> list = selection.PickObjects(ObjectType.Element, new wallFilter(), "请拾取剪梁自定义族");
            if (list.Count<Reference>() == 0)
            {
                return Autodesk.Revit.UI.Result.Cancelled;
            }
            // Failures posted while this transaction runs are passed to DeleteWarningMsg before
            // Revit handles them.
            Transaction transaction = new Transaction(doc, "梁");
            FailureHandlingOptions failureHandlingOptions = transaction.GetFailureHandlingOptions();
            failureHandlingOptions.SetFailuresPreprocessor(new DeleteWarningMsg());
            transaction.SetFailureHandlingOptions(failureHandlingOptions);
            transaction.Start();
            IEnumerator<Reference> enumerator = list.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Reference current = enumerator.Current;
                List<FamilyInstance> cutBeams = new List<FamilyInstance>();
                Wall wall = doc.GetElement(current) as Wall;
                // A wall with no matching beams gives 0, and the loop moves on to the next wall.
                Autodesk.Revit.UI.Result result = (this.WallCutBeam(doc, wall, ref cutBeams) == 0) ? Autodesk.Revit.UI.Result.Failed : Autodesk.Revit.UI.Result.Succeeded;
            }
            transaction.Commit();
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        catch (Exception exception)
        {
            message = exception.Message;
            return Autodesk.Revit.UI.Result.Failed;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int WallCutBeam(Document doc, Wall wall, ref List<FamilyInstance> cutBeams)
    {
        Solid solid1 = this.GetSolid(wall);
        // Candidates are elements whose geometry intersects the wall's united solid, narrowed next
        // to the Structural Framing category.
        FilteredElementCollector filteredElementCollector = new FilteredElementCollector(doc).WherePasses(new ElementIntersectsSolidFilter(solid1));
        List<ElementId> source = new List<ElementId>();
        IEnumerable<Autodesk.Revit.DB.Element> beams = filteredElementCollector.ToElementIds()
            .Select(eleID => doc.GetElement(eleID))
            .Where(ele => ele.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming);
        foreach (Autodesk.Revit.DB.Element element in beams)
        {
            // Skips the wall itself and keeps beams whose bounding box falls inside the wall's X
            // range.
            if (element.Id.IntegerValue != wall.Id.IntegerValue && this.IsBeamOnWall(wall, element))
            {
                source.Add(element.Id);
            }
        }
        if (source.Count<ElementId>() == 0)
        {
            return 0;
        }
        // The plane's normal is the wall orientation and it passes through the wall's start point,
        // so for a straight wall it runs along the location line. The false argument mirrors the
        // beams themselves rather than making copies, and the method returns the count of ids
        // reported.
        List<ElementId> list4 = ElementTransformUtils.MirrorElements(doc, source, Plane.CreateByNormalAndOrigin(wall.Orientation, ((LocationCurve) wall.Location).Curve.GetEndPoint(0)), false).ToList<ElementId>();
        if (list4.Count<ElementId>() == 0)
        {
            return 0;
        }
        return list4.Count<ElementId>();
    }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Solid GetSolid(Wall wall)
		{
			// Unions every positive-area solid from the wall's geometry in the active view,
			// starting from the first one. It returns null when none qualify, and an
			// AccessViolationException during union leaves the partial result.
			Solid solid = null;
			List<Wall> list = new List<Wall>();
			list.Add(wall);
			List<Solid> list2 = new List<Solid>();
			using (List<Wall>.Enumerator enumerator2 = list.GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					Options options=new Options();
					options.View=wall.Document.ActiveView;
					GeometryElement geometryElement = enumerator2.Current.get_Geometry(options);
					using (IEnumerator<GeometryObject> enumerator3 = geometryElement.GetEnumerator())
					{
						while (enumerator3.MoveNext())
						{
							// Only top-level solids are taken; solids nested in geometry instances
							// are not examined here.
							GeometryObject current2 = enumerator3.Current as Solid;
							if (current2 != null)
							{
								Solid solid2 = current2 as Solid;
								if (solid2.SurfaceArea > 0.0)
								{
									list2.Add(solid2);
								}
							}
						}
					}
				}
			}
			if (list2.Count > 0)
			{
				solid = list2[0];
			}
			try
			{
				using (List<Solid>.Enumerator enumerator4 = list2.GetEnumerator())
				{
					while (enumerator4.MoveNext())
					{
						Solid solid3 = enumerator4.Current;
						solid = BooleanOperationsUtils.ExecuteBooleanOperation(solid, solid3, BooleanOperationsType.Union);
					}
				}
			}
			catch (AccessViolationException)
			{
			}
			return solid;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Solid GetBeamSolid(Autodesk.Revit.DB.Element ele)
		{
			// Unlike GetSolid, also reads GeometryInstance symbol geometry, which is in the
			// symbol's own coordinates. Top-level solids need both faces and edges, while nested
			// ones need only faces.
			Options options = new Options();
			options.View = ele.Document.ActiveView;
			GeometryElement geometryElement=ele.get_Geometry(options);
			Solid resultant = null;
			List<Solid> list = new List<Solid>();
			using (IEnumerator<GeometryObject> enumerator = geometryElement.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					GeometryObject current = enumerator.Current;
					if (current is Solid)
					{
						Solid solid = (Solid)current;
						if (solid.Faces.Size != 0 && solid.Edges.Size != 0)
						{
							list.Add(solid);
						}
					}
					else if (current is GeometryInstance)
					{
						GeometryInstance geometryInstance = (GeometryInstance)current;
						GeometryElement geometryElement2 = geometryInstance.GetSymbolGeometry();
						using (IEnumerator<GeometryObject> enumerator2 = geometryElement2.GetEnumerator())
						{
							while (enumerator2.MoveNext())
							{
								GeometryObject current2 = enumerator2.Current;
								if (current2 is Solid)
								{
									Solid solid2 = (Solid)current2;
									if (solid2.Faces.Size != 0)
									{
										list.Add(solid2);
									}
								}
							}
						}
					}
				}
			}
			if (list.Count > 0)
			{
				resultant = list[0];
			}
			try
			{
				using (List<Solid>.Enumerator enumerator3 = list.GetEnumerator())
				{
					while (enumerator3.MoveNext())
					{
						Solid solid3 = enumerator3.Current;
						resultant = BooleanOperationsUtils.ExecuteBooleanOperation(resultant, solid3, BooleanOperationsType.Union);
					}
				}
			}
			catch (AccessViolationException)
			{
			}
			return resultant;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double GetSolidMax(Solid solid)
		{
			// Largest origin X among planar faces whose normal is exactly (1,0,0); it returns 0
			// when no such face exists.
			double num = 0.0;
			foreach (Face face in solid.Faces)
			{
				PlanarFace planarFace = face as PlanarFace;
				if (planarFace != null && num < planarFace.Origin.X && planarFace.FaceNormal.Y == planarFace.FaceNormal.Z && planarFace.FaceNormal.X == 1.0)
				{
					num = planarFace.Origin.X;
				}
			}
			return num;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double GetSolidMin(Solid solid)
		{
			// Same search for normals of exactly (-1,0,0), taking the smallest X; the starting
			// value of 1E+09 comes back when no such face exists.
			double num = 1E+09;
			foreach (Face face in solid.Faces)
			{
				PlanarFace planarFace = face as PlanarFace;
				if (planarFace != null && num > planarFace.Origin.X && planarFace.FaceNormal.Y == planarFace.FaceNormal.Z && planarFace.FaceNormal.X == -1.0)
				{
					num = planarFace.Origin.X;
				}
			}
			return num;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsBeamOnWall(Autodesk.Revit.DB.Element wall, Autodesk.Revit.DB.Element beam)
		{
			Solid wallSolid = GetSolid((Wall)wall);
			double solidMax = GetSolidMax(wallSolid);
			double solidMin = GetSolidMin(wallSolid);
			// (x − max)(x − min) ≤ 0 holds only when x lies between min and max inclusive; with
			// min 0, max 10 and x 4 it is −6 × 4 = −24. Both bounding-box X ends must pass.
			bool flag = (beam.get_BoundingBox(wall.Document.ActiveView).Min.X - solidMax) * (beam.get_BoundingBox(wall.Document.ActiveView).Min.X - solidMin) <= 0.0;
			bool flag2 = (beam.get_BoundingBox(wall.Document.ActiveView).Max.X - solidMax) * (beam.get_BoundingBox(wall.Document.ActiveView).Max.X - solidMin) <= 0.0;
			return flag && flag2;
		}
    }
}
