using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Autodesk.Factory.AutoCAD.AddinUtils.API.Windows
{
    /// <summary>The base of the optimization indicator windows: a window owned by the drawing window it shows indicators for.</summary>
    public class OptimizationIndicatorsWindowBase : Window
    {
        /// <summary>Hands keyboard focus back to the owner window, so input goes to the drawing.</summary>
        protected void SetFocusToParent()
        {
            IntPtr owner = new WindowInteropHelper(this).Owner;
            if (owner != IntPtr.Zero)
            {
                SetFocus(owner);
            }
        }

        [DllImport("user32.dll")]
        private static extern IntPtr SetFocus(IntPtr hWnd);
    }
}
