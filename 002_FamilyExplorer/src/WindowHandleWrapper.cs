/*
 * Presents a raw window handle as an IWin32Window so it can serve as the owner of WinForms forms.
 */
using System;
using System.Windows.Forms;

sealed class WindowHandleWrapper : IWin32Window
{
    private IntPtr handle_;

    public WindowHandleWrapper(IntPtr handle)
    {
        handle_ = handle;
    }

    public IntPtr Handle
    {
        get { return handle_; }
    }
}
