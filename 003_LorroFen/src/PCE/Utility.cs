using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace PCE
{
    /// <summary>
    /// 命令共用：Revit主窗口与错误记录
    /// </summary>
    public static class Utility
    {
        /// <summary>Revit主窗口，作对话框的父窗口</summary>
        public static IWin32Window WinHandle => new OTWindowHandle(Process.GetCurrentProcess().MainWindowHandle);

        /// <summary>
        /// 把异常追加到路径下的ErrorRecord.txt，bShow时并提示
        /// </summary>
        public static void WriteRecord(string path, Exception e, bool bShow)
        {
            File.AppendAllText(Path.Combine(path, "ErrorRecord.txt"), DateTime.Now + " " + e + Environment.NewLine);
            if (bShow)
                MessageBox.Show(e.Message);
        }
    }
}
