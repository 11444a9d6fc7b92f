/*
 * Wraps a raw window handle as an IWin32Window, so WinForms calls that take an owner window can
 * use a handle obtained elsewhere.
 */
using System;
using System.Security.Permissions;
using System.Windows.Forms;
using Autodesk.Revit.UI;

namespace TorroTix
{
    /// <summary>
    /// 获取互改窗口的handle，实现一个包含handle属性的wrapper类，
    /// 需要注意的是，WPF窗口需要使用WindowInteropHelper类来获取他的句柄
    /// </summary>
    public class OTWindowHandle : IWin32Window
    {
        private IntPtr _hwnd;

        public OTWindowHandle(IntPtr handle)
        {
            _hwnd = handle;
        }

        #region IWin32Window Members

        public IntPtr Handle
        {
            get { return _hwnd; }
        }

        #endregion
    }
}
