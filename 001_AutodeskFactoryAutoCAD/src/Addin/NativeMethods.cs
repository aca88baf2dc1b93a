using System;
using System.Runtime.InteropServices;

namespace Autodesk.Factory.AutoCAD.Addin
{
    /// <summary>
    /// Native Win32 functions.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Returns the handle of the window that had focus before, or zero on failure.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetFocus")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        /// <summary>
        /// Whether visual styles are on for the application.
        /// </summary>
        [DllImport("uxtheme.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsAppThemed();
    }
}
