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
}
