using System.Windows.Controls;

namespace Autodesk.Factory.Core.Wpf.Controls
{
    /// <summary>A panel of a property palette showing a group of properties that expands and collapses.</summary>
    public class PropertyExpandableControlBase : UserControl
    {
    }
}
