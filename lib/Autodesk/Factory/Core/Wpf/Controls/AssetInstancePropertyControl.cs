using System.Windows.Controls;

namespace Autodesk.Factory.Core.Wpf.Controls
{
    /// <summary>The property palette's view of the selected asset instances.</summary>
    public class AssetInstancePropertyControl : UserControl
    {
        public InstancePropertyPaletteViewModel ViewModel
        {
            get { return DataContext as InstancePropertyPaletteViewModel; }
            set { DataContext = value; }
        }
    }
}
