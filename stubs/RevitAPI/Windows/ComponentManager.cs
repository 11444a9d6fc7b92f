// Stand-in for Revit's AdWindows (not Revit): the main window handle, which the stand-in host does not have.
using System;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        public static IntPtr ApplicationWindow => IntPtr.Zero;
    }
}
