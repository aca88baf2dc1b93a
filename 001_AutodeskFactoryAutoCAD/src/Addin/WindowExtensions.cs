using System;

using Autodesk.AutoCAD.Windows;

namespace Autodesk.Factory.AutoCAD.Addin
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Sets the focus to the window
        /// </summary>
        /// <param name="window">The window to set as having focus</param>
        public static void SetFocus(this Window window)
        {
            if (window == null)
            {
                throw new ArgumentNullException("window");
            }
            // Passes the native handle directly to the Win32 focus call.
            NativeMethods.SetFocus(window.Handle);
        }
    }
}
