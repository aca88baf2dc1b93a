using System.Collections.ObjectModel;
using Autodesk.Factory.Core.Data.AssetService.Objects;

namespace Autodesk.Factory.Core.AssetPublish.ViewModels
{
    /// <summary>The project properties page of an asset being published.</summary>
    public class ProjectPropertiesViewModel
    {
    }

    /// <summary>The summary properties page of an asset being published.</summary>
    public class SummaryPropertiesViewModel
    {
        /// <summary>Whether the page's properties can't be edited.</summary>
        public bool IsReadOnly { get; set; }
    }

    /// <summary>The custom properties page of an asset being published: the properties the user gives the asset (none when new).</summary>
    public class CustomPropertiesViewModel
    {
        public ObservableCollection<CustomProperty> CustomProperties { get; } = new ObservableCollection<CustomProperty>();
    }
}
