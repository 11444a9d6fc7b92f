/*
 * Finds the endpoint of an element's geometry nearest a picked point and returns the Reference at
 * it; a static helper measures a point's distance to a line. GetClosestRefFromElement resets two
 * parallel lists and walks the geometry through GetGeoElement, which passes curves, nested
 * instances and solids to helpers that append to both lists; it then scans the points. Entry i of
 * refs belongs to entry i of points, so each helper must add to both in the same order. The
 * helpers assume those lists exist, so they work only after GetClosestRefFromElement creates them.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.Creation;

public class GeometryPointTools
{
    /// <summary>
    /// Replaced on each GetClosestRefFromElement call, so nothing from an earlier element is kept.
    /// </summary>
    List<Reference> refs = null;
    List<XYZ> points = null;

    /// <summary>
    /// Used as a stack whose top is the last entry; empty is represented by null, not by an empty
    /// list.
    /// </summary>
    public List<Transform> mTransformations;

    private void PushTransformation(Transform transform)
    {
        if (null == mTransformations)
        {
            mTransformations = new List<Transform>();
        }

        mTransformations.Add(transform);
    }

    private void PopTransformation()
    {
        if (null == mTransformations)
        {
            return;
        }

        // Popping the last remaining entry restores null to keep that convention.
        if (1 == mTransformations.Count)
        {
            mTransformations = null;
            return;
        }
        // The top is dropped by copying all other entries into a new list.
        List<Transform> list = null;
        list = new List<Transform>();
        for (int i = 0; i < mTransformations.Count - 1; i++)
        {
            list.Add(mTransformations[i]);
        }

        mTransformations = list;
    }

    /// <summary>
    /// 返回拾取点到直线最近的距离
    /// </summary>
    /// <param name="appCreate"></param>
    /// <param name="pt"></param>
    /// <param name="startPt"></param>
    /// <param name="endPt"></param>
    /// <returns></returns>
    public static double GetClosestDistToLine(Autodesk.Revit.Creation.Application appCreate, XYZ pt, XYZ startPt, XYZ endPt)
    {
        Line bound = VerTools.CreateLineBound(appCreate, startPt, endPt);

        // An exception from projection leaves 0, the same value returned for a point lying on the
        // line.
        double dist = 0;
        try
        {
            IntersectionResult result = bound.Project(pt);

            dist = result.Distance;
        }
        catch (Exception)
        {

        }
       
        return dist;
    }

    /// <summary>
    /// 结合UIDocument.Selection.PickOnbject()的结果(Reference)做为输入参数，获取单一构件上Reference最近的端点信息
    /// 输出Reference是被拾取对象的某一端点处的Reference；轴网是端点之外的几何线
    /// </summary>
    /// <param name="elem">Element</param>
    /// <param name="ptPicked">XYZ</param>
    /// <param name="ptResult">out XYZ</param>
    /// <returns>Reference</returns>
    public Reference GetClosestRefFromElement(Element elem, XYZ ptPicked, out XYZ ptResult)
    {
        refs = new List<Reference>();
        points = new List<XYZ>();

        //找出所有几何体
        Options ops = new Options();
        // Without computed references, the collected endpoints would have no references to return.
        ops.ComputeReferences = true;

        GeometryElement elemgeo = elem.get_Geometry(ops);
        GetGeoElement(elemgeo);

        int iref = -1;
        // Starting at 1000 makes this a cutoff: points 1000 or more away are never chosen, and the
        // strict comparison keeps the first of equal distances. Points at 3 and then 1 give index
        // 1.
        double dis = 1000f;
        for (int i = 0; i < points.Count; i++)
        {
            if (ptPicked.DistanceTo(points[i]) < dis)
            {
                iref = i;
                dis = ptPicked.DistanceTo(points[i]);
            }
        }

        //最近端点处的Reference
        ptResult = iref >= 0 ? points[iref] : null;
        // With nothing under the cutoff, both the reference and ptResult are null.
        if (iref >= 0)
        {
            return refs[iref];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// 获取构件的集合体
    /// </summary>
    /// <param name="elem"></param>
    /// <returns></returns>
    public int GetGeoElement(GeometryElement elem)
    {
        // Only curves, solids and nested instances add endpoints; GetGeoMesh and GetGeoPoline add
        // none.
        foreach (GeometryObject geoObject in VerTools.GetGeometryElement(elem))
        {
            if (geoObject is Curve)
            {
                Curve curve = geoObject as Curve;
                GetGeoCurve(curve);
            }
            else if (geoObject is GeometryInstance)
            {
                GeometryInstance geoInstance = geoObject as GeometryInstance;
                GetGeoInstance(geoInstance);
            }
            else if (geoObject is Mesh)
            {
                Mesh mesh = geoObject as Mesh;
                GetGeoMesh(mesh);
            }
            else if (geoObject is Solid)
            {
                Solid solid = geoObject as Solid;
                GetGeoSolid(solid);
            }
            else if (geoObject is PolyLine)
            {
                PolyLine pline = geoObject as PolyLine;
                GetGeoPoline(pline);
            }
        }
        return 1;
    }

    /// <summary>
    /// 获取单根CurveElement的几何线
    /// </summary>
    /// <param name="curve"></param>
    /// <returns></returns>
    public int GetGeoCurve(Curve curve)
    {
        //start point
        Reference startRef = VerTools.GetEndPointReference(curve, 0);
        // Point and reference are added only together, when the reference exists, which keeps the
        // lists aligned.
        if (startRef != null)
        {
            refs.Add(startRef);
            XYZ pt = VerTools.GetCurveEndPoint(curve, 0);
            points.Add(pt);
        }

        //end point
        Reference endRef = VerTools.GetEndPointReference(curve, 1);
        if (endRef != null)
        {
            refs.Add(endRef);
            XYZ pt = VerTools.GetCurveEndPoint(curve, 1);
            points.Add(pt);
        }
        return 1;
    }

    /// <summary>
    /// 聚集体实例
    /// </summary>
    /// <param name="geomInstance"></param>
    /// <returns></returns>
    public int GetGeoInstance(GeometryInstance geomInstance)
    {
        // Instance geometry is already in model coordinates, so nested endpoints compare directly
        // with the pick.
        GeometryElement elem = geomInstance.GetInstanceGeometry();
        if (geomInstance != null)
        {
            GetGeoElement(elem);
        }

        return 1;
    }

    /// <summary>
    /// 获取几何网格
    /// </summary>
    /// <param name="geoMesh"></param>
    /// <returns></returns>
    public int GetGeoMesh(Mesh geoMesh)
    {
        return 1;
    }

    /// <summary>
    /// 获取几何立体
    /// </summary>
    /// <param name="solid"></param>
    /// <returns></returns>
    public int GetGeoSolid(Solid solid)
    {
        if (solid != null && solid.Faces.Size > 0)
        {
            GetGeoEdges(solid);
        }
        return 1;
    }

    /// <summary>
    /// 几何多段线
    /// </summary>
    /// <param name="pline"></param>
    /// <returns></returns>
    public int GetGeoPoline(PolyLine pline)
    {
        return 1;
    }

    /// <summary>
    /// 获取几何体的所有Edge
    /// </summary>
    /// <param name="solid"></param>
    /// <returns></returns>
    public int GetGeoEdges(Solid solid)
    {
        EdgeArray eArray = solid.Edges;

        // Local to this solid, so duplicates of points from other curves or solids are not
        // removed.
        List<XYZ> ptList = new List<XYZ>();

        //get Edge clear of duplication
        foreach (Edge e in eArray)
        {
            if (ptList.Count == 0)
            {
                XYZ pt = VerTools.GetCurveEndPoint(e.AsCurve(), 0);
                ptList.Add(pt);
                refs.Add(VerTools.GetEndPointReference(e, 0));

                pt = VerTools.GetCurveEndPoint(e.AsCurve(), 1);
                ptList.Add(pt);
                refs.Add(VerTools.GetEndPointReference(e, 1));
            }
            else
            {
                int count = ptList.Count;

                bool preExist = false;
                bool postExist = false;

                XYZ pt = VerTools.GetCurveEndPoint(e.AsCurve(), 0);
                XYZ pt2 = VerTools.GetCurveEndPoint(e.AsCurve(), 1);

                // A point within 0.01 of one already collected counts as the same point; a box's
                // 12 edges yield 8 corners.
                for (int j = 0; j < count; j++)
                {
                    if (pt.DistanceTo(ptList[j]) < 0.01)
                    {
                        preExist = true;
                    }

                    if (pt2.DistanceTo(ptList[j]) < 0.01)
                    {
                        postExist = true;
                    }
                }

                // References go to refs at once and points go to points after the loop, both in
                // ptList order, so the indices still match.
                if (!preExist)
                {
                    ptList.Add(pt);
                    refs.Add(VerTools.GetEndPointReference(e, 0));
                }

                if (!postExist)
                {
                    ptList.Add(pt2);
                    refs.Add(VerTools.GetEndPointReference(e, 1));
                }

            }
        }

        foreach (XYZ pt in ptList)
        {
            points.Add(pt);
        }

        return 1;
    }
}
