using System;
using Autodesk.Revit.DB;

/// <summary>
/// 弧形轴网用到的方向计算
/// </summary>
public class VectorTool
{
    /// <summary>
    /// 方向 vec 在对话框里的起始角度（度，0~360，按 positive 方向量）；atanAngle 是 vec 斜率的反正切（弧度）
    /// </summary>
    public static double GetVectorStartAngleForForm(XYZ vec, PositiveAngle positive, double atanAngle)
    {
        // the arc tangent only tells the line, the vector tells which way along it
        double angle = atanAngle * 180 / Math.PI + (vec.X < 0 ? 180 : 0);
        if (positive == PositiveAngle.ClockWise)
        {
            angle = -angle;
        }
        return (angle % 360 + 360) % 360;
    }

    /// <summary>
    /// 边界射线（方向 vecLine）与圆弧交点 pt 处圆弧的单位切向，指向圆弧外（远离圆弧中点的一侧）
    /// </summary>
    public static XYZ CalculateArcTangetOutsideVector(XYZ vecLine, Arc arc, XYZ pt)
    {
        XYZ tangent = XYZ.BasisZ.CrossProduct(vecLine).Normalize();
        if ((arc.Evaluate(0.5, true) - pt).DotProduct(tangent) > 0)
        {
            tangent = -tangent;
        }
        return tangent;
    }
}
