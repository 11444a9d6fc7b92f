/*
 * Gives the arc length from an arc's start to a point near it, measured the long way round when
 * the point is angularly nearer the end.
 */
using Autodesk.Revit.DB;

public class GeoTools
{
    /// <summary>
    /// 默认圆弧起点对应拾取处总是短弧，因此如果假定起点到圆弧的点大于半个圆弧，则认为拾取的是长弧（>180˚）
    /// </summary>
    /// <param name="arc"></param>
    /// <param name="point"></param>
    /// <returns></returns>
    public static double GetDistanceToMoreThanHalfArcStart(Arc arc, XYZ point)
    {
        double dist = 0;

        XYZ center = arc.Center;
        double radius = arc.Radius;

        XYZ PointSt = VerTools.GetCurveEndPoint(arc, 0);
        XYZ PointEd = VerTools.GetCurveEndPoint(arc, 1);

        XYZ vecSt = PointSt - center;
        XYZ vecEd = PointEd - center;
        XYZ vecPoint = point - center;

        double anlgeToSt1 = vecSt.AngleTo(vecPoint);
        double anlgeToEd1 = vecEd.AngleTo(vecPoint);
        double anlgeToSt2 = vecSt.AngleTo(vecEd);

        // AngleTo stays within 0..π, so nearness is judged by angle. With ends a quarter turn
        // apart, radius 2, and the point 3π/4 from start and π/4 from end, the result is
        // (2·Constant.Pi() − π/2 − π/4)·2.
        if (anlgeToSt1 < anlgeToEd1)
        {
            dist = anlgeToSt1 * radius;
        }
        else
        {
            dist = (2 * Constant.Pi() - anlgeToSt2 - anlgeToEd1) * radius;
        }

        return dist;
    }
}
