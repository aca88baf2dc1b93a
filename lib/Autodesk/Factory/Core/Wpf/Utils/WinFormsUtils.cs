using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace Autodesk.Factory.Core.Wpf.Utils
{
    /// <summary>Puts the product's WPF views where the host takes WinForms controls (palettes, option tabs).</summary>
    public static class WinFormsUtils
    {
        /// <summary>A WinForms control filling its parent and holding the element.</summary>
        public static ElementHost CreateElementHost(this UIElement element)
        {
            return new ElementHost { Dock = DockStyle.Fill, Child = element };
        }
    }
}
