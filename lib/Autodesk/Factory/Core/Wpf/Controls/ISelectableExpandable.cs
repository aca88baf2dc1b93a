namespace Autodesk.Factory.Core.Wpf.Controls
{
    /// <summary>A tree item a view can select and expand.</summary>
    public interface ISelectableExpandable
    {
        bool IsSelected { get; set; }

        bool IsExpanded { get; set; }
    }
}
