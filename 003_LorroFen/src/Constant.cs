using System;

/// <summary>
/// 常量
/// </summary>
public class Constant
{
    public static double Pi()
    {
        return Math.PI;
    }

    /// <summary>
    /// 米换算为英尺
    /// </summary>
    public static double MToFeet(double m)
    {
        return m * 1000 / 304.8;
    }
}
