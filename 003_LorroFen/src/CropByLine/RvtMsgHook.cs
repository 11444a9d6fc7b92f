/*
 * Installs a mouse hook on the thread that owns the current process's main window. On each
 * left-button press seen there, it searches that window's child windows for a button with the
 * caption passed to FindWindowEx and sends it a click message. StartHook installs the hook once
 * and StopHook removes it, and MouseHookProc can only work after StartHook has set CurrentProcess.
 * The found button handle is kept in the static finishBt, shared by all instances, and SetOk does
 * nothing until a button has been found.
 */
using System;
using System.Runtime.InteropServices;

namespace CropByLine
{
    public class RvtMsgHook
    {
        internal delegate bool EnumWindowProc(IntPtr hWnd, IntPtr parameter);

        [DllImport("user32", EntryPoint = "EnumChildWindows")]
        internal static extern bool EnumChildWindows(IntPtr window, EnumWindowProc callback, IntPtr lparam);

        private const int WM_CLICK = 0xF5;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_MBUTTONDOWN = 0x207;
        private const int WM_MBUTTONUP = 0x208;
        private const int WM_RBUTTONDOWN = 0x204;
        private const int WM_RBUTTONUP = 0x205;
        // 这个委托必须和SetWindowsHookEx的第二个参数的类型一样，
        private delegate int HookProc(int nCode, Int32 wParam, IntPtr lParam);

        /// <summary>
        /// Keeps the delegate passed to SetWindowsHookEx referenced by this object, so it is not
        /// garbage-collected while the native hook still calls it.
        /// </summary>
        private HookProc MouseHookProcedure;

        // Revit 主窗口句柄
        private IntPtr revitHandle;

        // 用于记录当前鼠标消息处理函数（SetWindowsHookExde）的返回值
        private int hMouseHook;
        private System.Diagnostics.Process CurrentProcess = null;
        /// <summary>
        /// Never reset here, so once a button is found, later clicks reuse the same handle.
        /// </summary>
        private static IntPtr finishBt = new IntPtr();

        [DllImport("user32.dll")]
        private static extern int CallNextHookEx(int idHook, int nCode, Int32 wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        internal static extern IntPtr FindWindow(string ClassName, string WindowNamw);

        [DllImport("user32.dll")]
        internal static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, int lParam);

        // 在windows钩子系统中设置回调函数
        [DllImport("user32.dll")]
        private static extern int SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hInstance, int threadId);

        /// <summary>Unhook</summary>
        [DllImport("user32.dll")]
        public static extern bool UnhookWindowsHookEx(int hHook);

        // 在当前线程中取得指定模块的句柄
        [DllImport("kernel32.dll")]
        public static extern IntPtr GetModuleHandle(string name);

        // 搜索一个子窗口，窗口的类名和窗口名与给定的字符串相同。这个函数是FindWindow的子窗口搜索函数。在搜索时，从指定的子窗口开始，不区分大小写
        [DllImport("user32.dll")]
        internal static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        /// <summary>
        /// 构造函数，用以完成必要的初始操作
        /// </summary>
        public RvtMsgHook()
        {
            MouseHookProcedure = new HookProc(MouseHookProc);
        }

        /// <summary>
        /// 钩子程序处理方法
        /// </summary>
        /// <param name="nCode"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        private int MouseHookProc(int nCode, Int32 wParam, IntPtr lParam)
        {
            // Every message is passed on unchanged, and only a left-button press triggers the
            // search and the click.
            if ( wParam == WM_LBUTTONDOWN
                || wParam == WM_LBUTTONDOWN
                || wParam == WM_LBUTTONUP
                || wParam == WM_MBUTTONDOWN
                || wParam == WM_MBUTTONUP
                || wParam == WM_CLICK )
            {
                if (wParam == WM_LBUTTONDOWN)
                {
                    // Each press re-reads the main window handle and walks its children again
                    // before clicking.
                    revitHandle = CurrentProcess.MainWindowHandle;
                    EnumChildWindows(revitHandle, FindChildClassHwnd, IntPtr.Zero);
                    SetOk();
                }

            }
            // Passing the message on with CallNextHookEx keeps other hooks and the window's own
            // handling working.
            return CallNextHookEx(hMouseHook, nCode, wParam, lParam);
        }

        private void SetOk()
        {
            if (finishBt != IntPtr.Zero)
            {
                SendMessage(finishBt, WM_CLICK, IntPtr.Zero, 0);
            }
        }

        /// <summary>
        /// Callback for EnumChildWindows. For each enumerated window it looks among that window's
        /// direct children for a window of class button with the given caption, and if none is
        /// found it enumerates that window's children in turn. It always returns true, so
        /// enumeration never stops early, and a later match overwrites finishBt.
        /// </summary>
        internal static bool FindChildClassHwnd(IntPtr hwndParent, IntPtr lParam)
        {

            EnumWindowProc enumChildWindowsCallback = new EnumWindowProc(FindChildClassHwnd);
            IntPtr findWindowHwnd = FindWindowEx(hwndParent, IntPtr.Zero, "button", "完成");
            if (findWindowHwnd == IntPtr.Zero)
            {
                EnumChildWindows(hwndParent, enumChildWindowsCallback, IntPtr.Zero);
            }
            else
            {
                finishBt = findWindowHwnd;
            }
            return true;
        }

        /// <summary>
        /// 装置钩子程序
        /// </summary>
        public void StartHook()
        {
            // The zero check stops a second StartHook call from installing another hook over the
            // first.
            if (hMouseHook == 0)
            {
                // 设置线程钩子
                CurrentProcess = System.Diagnostics.Process.GetCurrentProcess();
                int revitThreadId = WindowsAPI.GetWindowThreadProcessId(CurrentProcess.MainWindowHandle, IntPtr.Zero);
                // Hook type 7 is the Win32 mouse hook (WH_MOUSE). A zero module handle together
                // with a thread id limits the hook to that one thread of this process.
                hMouseHook = SetWindowsHookEx(7, MouseHookProcedure, (IntPtr)IntPtr.Zero, revitThreadId);
            }
        }

        /// <summary>
        /// 注销鼠标钩子
        /// </summary>
        public void StopHook()
        {
            bool retMouse = true;
            if (hMouseHook != 0)
            {
                // 取消钩子

                retMouse = UnhookWindowsHookEx(hMouseHook);
                // Resetting the handle to zero lets StartHook install the hook again later.
                hMouseHook = 0;

            }
        }

    }
}
