using System.Windows.Controls;
using Autodesk.Factory.AutoCAD.ViewModels;

namespace Autodesk.Factory.Core.Wpf.Controls
{
    /// <summary>The property palette's view of the selected material-flow objects (stations, operations, products).</summary>
    internal class StationPropertyControl : UserControl
    {
        public PropertyDataViewModel ViewModel
        {
            get { return DataContext as PropertyDataViewModel; }
            set { DataContext = value; }
        }
    }
}
