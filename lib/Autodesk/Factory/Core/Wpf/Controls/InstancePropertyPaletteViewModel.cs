using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;
using Resource = Autodesk.Factory.Core.Properties.Resource;

namespace Autodesk.Factory.Core.Wpf.Controls
{
    /// <summary>
    /// The property palette of the selected asset instances (all of one asset): their layer, then a category per property
    /// group; a property whose value differs between the instances shows empty.
    /// </summary>
    public class InstancePropertyPaletteViewModel : ObservableObject
    {
        readonly List<FactoryAssetInstanceModel> m_instances = new List<FactoryAssetInstanceModel>();

        /// <summary>An empty palette: no instance selected.</summary>
        public InstancePropertyPaletteViewModel(bool displayInCADSupported)
        {
            DisplayInCADSupported = displayInCADSupported;
        }

        public InstancePropertyPaletteViewModel(List<FactoryAssetInstanceModel> instances, bool displayInCADSupported)
            : this(displayInCADSupported)
        {
            m_instances.AddRange(instances);
            var layer = new ExpandablePropertyControlCategoryViewModel(Resource.Layer);
            layer.Properties.Add(new ExpandablePropertyControlPropertyViewModel(Resource.Layer, LayerName));
            PropertyCategories.Add(layer);
            foreach (var group in instances.First().InstanceProperties.InstancePropertyGroups)
            {
                var category = new ExpandablePropertyControlCategoryViewModel(group.Name);
                foreach (var property in group.Properties)
                {
                    var values = instances.Select(i => i.InstanceProperties.InstancePropertyGroups.FirstOrDefault(g => g.Name == group.Name)?
                        .Properties.FirstOrDefault(p => p.InvariantName == property.InvariantName)?.ExpressionResult).Distinct().ToList();
                    string value = values.Count == 1 ? Property.ConvertToCurrentCultureRepresentation(values[0], property.DataType) : string.Empty;
                    category.Properties.Add(new ExpandablePropertyControlPropertyViewModel(property.InvariantName, value));
                }
                PropertyCategories.Add(category);
            }
        }

        /// <summary>Whether the host can show the instances' data in the drawing.</summary>
        public bool DisplayInCADSupported { get; }

        public ObservableCollection<ExpandablePropertyControlCategoryViewModel> PropertyCategories { get; } = new ObservableCollection<ExpandablePropertyControlCategoryViewModel>();

        /// <summary>The layer the instances are on, as the drawing last told.</summary>
        public string LayerName { get; set; }

        /// <summary>Shows the layer the instances are now on.</summary>
        public void SetInstancesLayerModelOfPropertyPalette(string layerName)
        {
            var property = GetPropertyViewModel(Resource.Layer, Resource.Layer);
            if (property != null)
            {
                property.Value = layerName;
            }
        }

        /// <summary>The property of the category; null when there is none.</summary>
        public ExpandablePropertyControlPropertyViewModel GetPropertyViewModel(string categoryName, string propertyName)
        {
            return PropertyCategories.Where(c => c.CategoryName == categoryName).SelectMany(c => c.Properties).FirstOrDefault(p => p.Name == propertyName);
        }

        /// <summary>The theme changed: the view reads its button pictures again.</summary>
        public void UpdateButtonPictures()
        {
            OnPropertyChanged(string.Empty);
        }

        /// <summary>Lets go of the instances and their categories once the palette shows another selection.</summary>
        public void CleanUp()
        {
            m_instances.Clear();
            PropertyCategories.Clear();
        }
    }
}
