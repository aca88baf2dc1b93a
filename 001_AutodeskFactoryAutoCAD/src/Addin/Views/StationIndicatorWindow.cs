using System.Windows;
using Autodesk.Factory.AutoCAD.Runtime.Objects;

namespace Autodesk.Factory.AutoCAD.Addin.Views
{
    /// <summary>The window of a document's transportation analysis that shows a station's indicators.</summary>
    internal sealed class StationIndicatorWindow : Window
    {
        public StationIndicatorWindow(FactoryDocument factoryDocument)
        {
            FactoryDocument = factoryDocument;
            WindowStyle = WindowStyle.ToolWindow;
            ShowInTaskbar = false;
            SizeToContent = SizeToContent.WidthAndHeight;
        }

        public FactoryDocument FactoryDocument { get; }
    }
}
