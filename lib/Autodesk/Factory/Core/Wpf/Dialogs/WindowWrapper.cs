using System;
using System.Windows.Forms;

namespace Autodesk.Factory.Core.Wpf.Dialogs
{
    /// <summary>A window known by its handle (the host's main window), as the owner of a WinForms dialog.</summary>
    public class WindowWrapper : IWin32Window
    {
        public WindowWrapper(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }
    }
}
