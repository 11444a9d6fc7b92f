using System;
using Autodesk.Revit.UI;

/// <summary>
/// 命令出错时告诉用户
/// </summary>
public class ErrorHandle
{
    public static void Show(string title, Exception ex)
    {
        TaskDialog.Show(title, ex.Message);
    }
}
