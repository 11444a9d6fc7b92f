using System;
using Autodesk.Revit.DB;

namespace FixedDimension
{
	/// <summary>
	/// 方向在视图平面中的象限角：与视图 X 轴的夹角（弧度，0 到 2π）以及是否竖直
	/// </summary>
	public class Quartile
	{
		public bool IsVertical;
		public double RightAngle;

		/// <summary>
		/// 把方向投到视图平面（X、Y 各乘以给定的倍数）后求其角度
		/// </summary>
		public static Quartile GetRightAngleXYZ(XYZ direction, Transform viewTransform, int scaleX, int scaleY)
		{
			XYZ v = viewTransform.Inverse.OfVector(direction);
			double x = v.X * scaleX, y = v.Y * scaleY;
			double angle = Math.Atan2(y, x);
			if (angle < 0)
				angle += 2 * Math.PI;
			return new Quartile { IsVertical = Math.Abs(x) < 1e-9 * Math.Max(1, Math.Abs(y)), RightAngle = angle };
		}

		/// <summary>
		/// 点在视图平面中的坐标（视图坐标系，Z 为 0）
		/// </summary>
		public static XYZ ProjectVecterByPoint(XYZ point, Transform viewTransform)
		{
			XYZ p = viewTransform.Inverse.OfPoint(point);
			return new XYZ(p.X, p.Y, 0);
		}

		/// <summary>
		/// 从起点沿方向走一个单位后的点在视图平面中的坐标
		/// </summary>
		public static XYZ ProjectVecterByStartPoint(XYZ startPoint, XYZ direction, Transform viewTransform)
		{
			return ProjectVecterByPoint(startPoint + direction, viewTransform);
		}
	}

	internal static class RoundOff
	{
		/// <summary>
		/// 四舍五入到给定的小数位数
		/// </summary>
		public static double GetRoundOffValue(this double value, int digits)
		{
			return Math.Round(value, digits, MidpointRounding.AwayFromZero);
		}
	}
}
