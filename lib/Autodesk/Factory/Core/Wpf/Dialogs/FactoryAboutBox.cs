using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Factory.Core.Wpf.Dialogs
{
    /// <summary>The product's about box: the host program and release it runs in, and the product's version.</summary>
    public class FactoryAboutBox : Window
    {
        /// <summary>The name of the host program, set by the add-in when it starts.</summary>
        public static string HostName { get; set; }

        /// <summary>The product release, set by the add-in when it starts.</summary>
        public static string ReleaseName { get; set; }

        FactoryAboutBox()
        {
            Title = HostName;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Content = new TextBlock
            {
                Margin = new Thickness(16),
                Text = string.Format("{0}\n{1}\n{2}", HostName, ReleaseName, typeof(FactoryAboutBox).Assembly.GetName().Version)
            };
        }

        /// <summary>Shows the about box and returns when it is closed.</summary>
        public static void ShowModal()
        {
            new FactoryAboutBox().ShowDialog();
        }
    }
}
