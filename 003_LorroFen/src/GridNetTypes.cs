using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <summary>
/// 轴网的一跨：重复次数和跨度（矩形轴网为毫米，弧形轴网的射线为角度）
/// </summary>
public class StandardSpan
{
    public int repeat;
    public double span;

    /// <summary>
    /// 对话框里的跨度文字，如 "6000*3 4500"：跨度*个数，个数为 1 时可省；写错时抛出 FormatException
    /// </summary>
    public static List<StandardSpan> Parse(string text)
    {
        List<StandardSpan> spans = new List<StandardSpan>();
        foreach (string item in text.Split(new[] { ' ', ',', '，' }, System.StringSplitOptions.RemoveEmptyEntries))
        {
            string[] parts = item.Split('*');
            StandardSpan span = new StandardSpan { span = double.Parse(parts[0]), repeat = parts.Length > 1 ? int.Parse(parts[1]) : 1 };
            if (parts.Length > 2 || span.span <= 0 || span.repeat < 1)
            {
                throw new System.FormatException(item);
            }
            spans.Add(span);
        }
        return spans;
    }

    public static string Format(List<StandardSpan> spans)
    {
        return string.Join(" ", spans.ConvertAll(s => s.repeat == 1 ? s.span.ToString() : s.span + "*" + s.repeat));
    }
}

/// <summary>
/// 一根轴线：到第一根轴线的距离（英尺；弧形轴网为角度或毫米）和它伸到的那一侧
/// </summary>
public class OneAxis
{
    public double distToFirst;
    public SpanType type;
}

/// <summary>
/// 轴线只画在上（左）侧、下（右）侧，还是贯通
/// </summary>
public enum SpanType
{
    XSpanFull,
    XSpanUp,
    XSpanDown,
    YSpanFull,
    YSpanLeft,
    YSpanRight
}

/// <summary>
/// 矩形轴网的插入点是哪个角
/// </summary>
public enum InsertPosition
{
    LowLeft,
    LowRight,
    UpRight,
    UpLeft
}

/// <summary>
/// 弧形轴网的插入点：圆心，或起始/终止射线与内、外弧的交点
/// </summary>
public enum InsertPositionArc
{
    CenterPoint,
    StartSideClosePoint,
    StartSideFarPoint,
    EndSideClosePoint,
    EndSideFarPoint
}

/// <summary>
/// 轴号规则：数字、A1B1、AABA、自定义（前缀+轴号+后缀）
/// </summary>
public enum AxisNameRule
{
    Number,
    A1B1,
    AABA,
    Custom
}

/// <summary>
/// 角度的正方向
/// </summary>
public enum PositiveAngle
{
    ClockWise,
    CounterClock
}

/// <summary>
/// 轴线是直线还是圆弧
/// </summary>
public enum GridShape
{
    Line,
    Arc
}

/// <summary>
/// 沿轴线（或线）生成构件时取哪一段
/// </summary>
public enum CurveDriveInsertMode
{
    ByNone,
    ByMidPoint,
    ByCurrentSegment,
    ByDividedSegments,
    ByExtireCurve,
    ByExtireNet,
    ByDividedNet
}

/// <summary>
/// 按到第一根轴线的距离排序
/// </summary>
public class GridComparer : IComparer<OneAxis>
{
    public int Compare(OneAxis x, OneAxis y)
    {
        return x.distToFirst.CompareTo(y.distToFirst);
    }
}

/// <summary>
/// 轴线上的一点：交到的轴线、交点、沿轴线到起点的距离；按距离排序
/// </summary>
public class PointOnGrid : System.IComparable<PointOnGrid>
{
    public Grid grid;
    public XYZ pt;
    public double distanceToStart;

    public int CompareTo(PointOnGrid other)
    {
        return distanceToStart.CompareTo(other.distanceToStart);
    }
}

/// <summary>
/// 线上的一点：交到的线、交点、沿线到起点的距离；按距离排序
/// </summary>
public class PointOnCurve : System.IComparable<PointOnCurve>
{
    public Curve grid;
    public XYZ pt;
    public double distanceToStart;

    public int CompareTo(PointOnCurve other)
    {
        return distanceToStart.CompareTo(other.distanceToStart);
    }
}

/// <summary>
/// 两根轴线的交点
/// </summary>
public class GridNetPoint
{
    public XYZ pt;
    public Grid GridX;
    public Grid GridY;
}
