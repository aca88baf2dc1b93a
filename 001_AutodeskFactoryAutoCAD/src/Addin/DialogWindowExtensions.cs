using System.Windows;

namespace Autodesk.Factory.AutoCAD.Addin
{
    public static class DialogWindowExtensions
    {
        /// <summary>
        /// Shows the window as a dialog owned by the host's main window; returns when it closes.
        /// </summary>
        public static bool? ShowDialogWithinMainWindow(this Window window)
        {
            return Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(window);
        }
    }
}
