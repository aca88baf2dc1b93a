using System;

namespace Autodesk.Factory.Core.Misc
{
    /// <summary>Calls on windows known by their handles.</summary>
    public static class HwndFunctions
    {
        /// <summary>Makes the window the one the user works in; false for no window.</summary>
        public static bool BringHwndtoForeground(IntPtr hwnd) => hwnd != IntPtr.Zero && CadHost.WindowSystem.SetForegroundWindow(hwnd);
    }
}
