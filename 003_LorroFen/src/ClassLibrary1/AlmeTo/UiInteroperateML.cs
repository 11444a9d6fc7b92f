/*
 * Holds Win32 imports for synthesizing key events and activating a window, two long time fields
 * and a private UiInteroperateMLData property.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ClassLibrary1.AlmeTo
{
    class UiInteroperateML
    {
        private long longTime;

        private long timeNow;

        [DllImport("user32.dll", EntryPoint = "keybd_event", SetLastError = true)]
        public static extern void keybd_event(Keys bVk, byte bScan, uint dwFlags, uint dwExtraInfo); 


        /// <summary>
        /// Makes the given window active and returns the handle of the window that was active
        /// before.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr SetActiveWindow(IntPtr hwnd);

        private UiInteroperateMLData UiInteroperateMLData { get; set; }
    }
}
