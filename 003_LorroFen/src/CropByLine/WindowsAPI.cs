using System;
using System.Runtime.InteropServices;

namespace CropByLine
{
    public class WindowsAPI
    {
        [DllImport("user32", EntryPoint = "GetWindowThreadProcessId")]
        public static extern int GetWindowThreadProcessId(IntPtr hwnd, IntPtr lpdwProcessId);
    }
}
