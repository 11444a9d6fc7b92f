/*
 * Extracts solid geometry from Revit elements. GetSolids gathers every qualifying solid at a
 * chosen detail level. GetSolid returns just the first positive-volume solid at fine detail and
 * prefers top-level solids over those inside instances. Both request references so that faces of
 * the returned solids carry references, and both exclude non-visible geometry.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.Creation;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;

namespace FaceGenElement
{
    static class ElementMethods
    {
		public static List<Solid> GetSolids(this Element ele, ViewDetailLevel detailLevel)
		{
			List<Solid> solids = new List<Solid>();
			Options opObj = new Options();
			opObj.ComputeReferences = true;
			opObj.DetailLevel = detailLevel;
			opObj.IncludeNonVisibleObjects = false;

			GeometryElement geomElem = ele.get_Geometry(opObj);
			foreach (GeometryObject geomObj in geomElem)
			{
				if (geomObj is Solid)
				{
					Solid solid = geomObj as Solid;
					// Solids with one face or fewer, or with no volume, are dropped.
					if (solid.Faces.Size > 1 && solid.Volume > 0.0)
						solids.Add(solid);
				}
				if (geomObj is GeometryInstance)
				{
					GeometryInstance geomInst = geomObj as GeometryInstance;
					// Passing the instance transform returns the symbol's solids already placed in
					// model coordinates.
					GeometryElement geomElem2 = geomInst.GetSymbolGeometry(geomInst.Transform);
					foreach (GeometryObject childGeomObj in geomElem2)
					{
						if (childGeomObj is Solid)
						{
							Solid solid = childGeomObj as Solid;
							if (solid.Faces.Size > 1 && solid.Volume > 0.0)
								solids.Add(solid);
						}
					}
				}
				// Only one level of nesting is searched, so solids deeper inside the nested
				// element are not collected.
				if (geomObj is GeometryElement)
				{
					GeometryElement geomElem2 = geomObj as GeometryElement;
					foreach (GeometryObject childGeomObj in geomElem2)
					{
						if (childGeomObj is Solid)
						{
							Solid solid = childGeomObj as Solid;
							if (solid.Faces.Size > 1 && solid.Volume > 0.0)
								solids.Add(solid);
						}
					}
				}
			}
			return solids;
		}

		public static Solid GetSolid(this Element ele)
		{
			Options opObj = new Options();
			opObj.ComputeReferences = true;
			opObj.DetailLevel = ViewDetailLevel.Fine;
			opObj.IncludeNonVisibleObjects = false;
			GeometryElement geomElem = ele.get_Geometry(opObj);
			foreach (GeometryObject geomObj in geomElem)
			{
				// The whole top-level list is checked before any instance is opened, so a
				// top-level solid wins even if an instance comes earlier; unlike GetSolids, the
				// face count is not checked here.
				if (geomObj is Solid && ((Solid)geomObj).Volume > 0.0)
				{
					return geomObj as Solid;
				}
			}

			foreach (GeometryObject geomObj in geomElem)
			{
				if (geomObj is GeometryInstance)
				{
					GeometryInstance geomInst = geomObj as GeometryInstance;
					GeometryElement geomElem2 = geomInst.GetSymbolGeometry(geomInst.Transform);
					foreach (GeometryObject childGeomObj in geomElem2)
					{
						if (childGeomObj is Solid)
						{
							Solid solid = childGeomObj as Solid;
							if (solid.Volume > 0.0)
								return solid;
						}
					}
				}
			}
			// Null is returned when no solid with positive volume is found at either level.
			return null;
		}
    }
}
