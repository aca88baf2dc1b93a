using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Autodesk.Factory.Core.Images
{
    /// <summary>The product's command icons.</summary>
    public enum IconResource
    {
        LayoutBrowser
    }

    /// <summary>The sizes an icon comes in, in pixels.</summary>
    public enum IconSize
    {
        Size16 = 16
    }

    public static class ImageUtil
    {
        /// <summary>The icon in the size asked for, in its form for a dark or a light theme (resources of this assembly).</summary>
        public static ImageSource GetIconImageSource(IconResource icon, IconSize size, bool isDark)
        {
            string name = string.Format("{0}_{1}_{2}.png", icon, (int)size, isDark ? "dark" : "light");
            return new BitmapImage(new Uri("pack://application:,,,/Autodesk.Factory.Lib;component/Images/" + name));
        }
    }
}
