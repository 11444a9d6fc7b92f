/*
 * Installs a Windows hook that, on each callback, looks for a child button captioned 确定 inside the
 * Revit main window and presses it by message. The constructor finds that window by class name and
 * prepares the callback delegate; StartHook registers the hook once, and StopHook removes it. The
 * button handle is found through EnumChildWindows with FindChildClassHwnd. It is kept in a static
 * field and reused until it no longer names a window.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace LorroFen.ConnectWall.ConnectWallTool
{
    public class RvtMsgHook
    {
        // EnumChildWindows回调，用于查找确定按钮
        internal delegate bool EnumWindowProc(IntPtr hWnd, IntPtr parameter);
        //钩子回调
        private delegate int HookProc(int nCode, int wParam, IntPtr lParam);
        [DllImport("user32", EntryPoint = "EnumChildWindows")]
        internal static extern bool EnumChildWindows
            (IntPtr window,
            EnumWindowProc callback,
            IntPtr lparam
            );
        /// <summary>  
        /// 传递消息
        /// </summary>  
        [DllImport("user32.dll")]
        private static extern int CallNextHookEx(int idHook, int nCode, int wParam, IntPtr lParam);
        [DllImport("user32.dll")]
        internal static extern IntPtr FindWindow(string ClassName, string WindowNamw);
        [DllImport("user32.dll")]
        internal static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, int lParam);
        [DllImport("user32.dll")]
        internal static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);
        [DllImport("user32.dll")]
        private static extern bool IsWindow(IntPtr hWnd);
        /// <summary>  
        /// 安装钩子  
        /// </summary>  
        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        private static extern int SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hInstance, int threadId);
        /// <summary>  
        /// 卸掉钩子  
        /// </summary>  
        [DllImport("user32.dll")]
        public static extern bool UnhookWindowsHookEx(int hHook);
        /// <summary>  
        /// 获取模块句柄  
        /// </summary>  
        [DllImport("kernel32.dll")]
        public static extern IntPtr GetModuleHandle(string name);
        //自定义句柄方法
        private HookProc MouseHookProcedure;
        //确定按钮句柄
        static IntPtr finishBt;
        //模拟消息CODE值
        private const int WM_CLICK = 0x00F5;
        private const int WM_LBUTTONDOWN = 0x0201; //鼠标左键按下消息  
        private const int WM_LBUTTONUP = 0x0202; //鼠标左键抬起
        private const int WM_MBUTTONDOWN = 0x0207; //鼠标中键按下
        private const int WM_MBUTTONUP = 0x0208;  //鼠标中键抬起
        private const int WM_RBUTTONDOWN = 0x0204; //鼠标右键按下
        private const int WM_RBUTTONUP = 0x0205; //鼠标右键抬起
        //Revit句柄
        private IntPtr revitHandle;
        //句柄值
        int hMouseHook;
        //当前进程
        System.Diagnostics.Process CurrentProcess;

        /// <summary>  
        /// usr32 鼠标挂接 方法  
        /// </summary>  
        private int MouseHookProc(int nCode, int wParam, IntPtr lParam)
        {
            // The button is searched for only until it is found. After that the stored handle is
            // reused on every call while it still names a window.
            if (finishBt != IntPtr.Zero && !IsWindow(finishBt))
                finishBt = IntPtr.Zero;
            if (finishBt == IntPtr.Zero)
            {
                // EnumChildWindows visits every descendant of the Revit window, and
                // FindChildClassHwnd searches each one's direct children for a Button captioned
                // 确定. Returning false stops the walk at the first match.
                EnumWindowProc cbf = new EnumWindowProc(FindChildClassHwnd);
                EnumChildWindows(revitHandle, cbf, IntPtr.Zero);
            }
            if (finishBt != IntPtr.Zero)
            {
                // The click is sent only when the process's main window title differs from the one
                // string checked here.
                if (CurrentProcess.MainWindowTitle != "Autodesk Revit 2016")
                    SetOk();
            }
            //传递至下一个钩子
            return CallNextHookEx(hMouseHook, nCode, wParam, lParam);
        }
        /// <summary>  
        /// 模拟点击  
        /// </summary>  
        private void SetOk()
        {
            // WM_CLICK is sent straight to the stored button handle, without moving the mouse.
            if (finishBt != IntPtr.Zero)
                SendMessage(finishBt, WM_CLICK, IntPtr.Zero, 0);
        }
        /// <summary>  
        /// 通过按钮类名和按钮文本获取句柄  
        /// </summary>  
        internal static bool FindChildClassHwnd(IntPtr hwndParent, IntPtr lParam)
        {
            var h = FindWindowEx(hwndParent, IntPtr.Zero, "Button", "确定");
            if (h != IntPtr.Zero)
            {
                finishBt = h;
                // Storing the handle in the static finishBt shares it across every RvtMsgHook
                // instance.
                return false;
            }
            return true;
        }
        /// <summary>  
        /// 构造函数  
        /// 创建成功后，即可调用 StartHook() 挂接 usr32 鼠标事件  
        /// </summary>  
        public RvtMsgHook()
        {
            // 创建钩子委托
            MouseHookProcedure = new HookProc(MouseHookProc);
            // revitHandle stays zero if no top-level window of class Revit exists at construction.
            revitHandle = FindWindow("Revit", null);
            CurrentProcess = System.Diagnostics.Process.GetCurrentProcess();
        }
        /// <summary>  
        /// 挂接 usr32 鼠标事件 开始获取鼠标行为  
        /// </summary>  
        public void StartHook()
        {
            // The delegate handed to SetWindowsHookEx is the MouseHookProcedure field. Keeping it
            // in a field leaves it reachable for the garbage collector while the native hook still
            // calls it.
            if (hMouseHook == 0)
            {
                // A thread id of 0 asks for the hook on all threads of the desktop rather than
                // only this one, with user32's module handle as hInstance.
                hMouseHook = SetWindowsHookEx(
                    6,
                    MouseHookProcedure,
                    GetModuleHandle("user32"),
                    0);
            }
        }
        /// <summary>  
        /// 解除 usr32 鼠标挂接, 停止 获取鼠标行为  
        /// </summary>  
        public void StopHook()
        {
            if (hMouseHook != 0)
            {
                bool ret = UnhookWindowsHookEx(hMouseHook);
                // The stored handle is cleared only after a successful unhook. A failed StopHook
                // can therefore be retried, and StartHook will not reinstall while the handle is
                // set.
                if (ret)
                    hMouseHook = 0;
            }
        }
    }
}
