/*
 * Wraps a raw window handle as an IWin32Window so WinForms can use it as a dialog owner. The
 * global usings let every file refer to it as OTWindowHandle or WindowHandle.
 */
global using OTWindowHandle = ClashDetection.OTWindowHandle;
global using WindowHandle = ClashDetection.OTWindowHandle;
using System;
using System.Windows.Forms;

namespace ClashDetection
{
    public class OTWindowHandle : IWin32Window
    {
        private IntPtr _hwnd;
        public OTWindowHandle(IntPtr handle)
        {
            _hwnd = handle;
        }
        public IntPtr Handle
        {
            get
            {
                return _hwnd;
            }
        }
    }
}
