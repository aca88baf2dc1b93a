using System.Windows;
using System.Windows.Forms.Integration;

namespace Autodesk.Factory.Core.Wpf.Utils.Base
{
    /// <summary>The hosting call of WinFormsUtils, for the views of the palettes built on this namespace.</summary>
    public static class ViewExtensions
    {
        public static ElementHost CreateElementHost(this UIElement element)
        {
            return WinFormsUtils.CreateElementHost(element);
        }
    }
}
