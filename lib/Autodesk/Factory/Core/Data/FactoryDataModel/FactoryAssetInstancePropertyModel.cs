using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;

namespace Autodesk.Factory.Core.Data.FactoryDataModel
{
    public enum PropertyDataType { Text, Integer, Real, Boolean }

    /// <summary>A named property of an asset instance; its result is kept in the invariant culture.</summary>
    public partial class Property
    {
        public string InvariantName { get; set; }
        /// <summary>The property's value as entered (an expression, for evaluated properties).</summary>
        public string Value { get; set; }
        public string ExpressionResult { get; set; }
        public PropertyDataType DataType { get; set; }
        public string Category { get; set; }
        /// <summary>Whether the property is shown in the drawing (in the asset's annotation).</summary>
        public bool DisplayInCAD { get; set; }

        /// <summary>A stored (invariant) value as the user's culture writes it; text and values that do not parse stay as they are.</summary>
        public static string ConvertToCurrentCultureRepresentation(string value, PropertyDataType dataType)
        {
            switch (dataType)
            {
                case PropertyDataType.Integer:
                case PropertyDataType.Real:
                    return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number.ToString(CultureInfo.CurrentCulture) : value;
                case PropertyDataType.Boolean:
                    return bool.TryParse(value, out var flag) ? flag.ToString(CultureInfo.CurrentCulture) : value;
                default:
                    return value;
            }
        }
    }

    public class PropertyGroup
    {
        public string InvariantName { get; set; }

        /// <summary>The group's name: its invariant name.</summary>
        [XmlIgnore]
        public string Name { get => InvariantName; set => InvariantName = value; }

        public List<Property> Properties { get; set; } = new List<Property>();

        public void AddProperty(Property property) => Properties.Add(property);
    }

    /// <summary>
    /// The properties of an asset instance: the results of its descriptor and asset tag (and their extended forms), and its
    /// property groups, among them the user's custom properties.
    /// </summary>
    public partial class FactoryAssetInstancePropertyModel
    {
        const string CustomGroupName = "Custom";

        public string DescriptorResult { get; set; }
        public string DescriptorExtResult { get; set; }
        public string AssetTagResult { get; set; }
        public string AssetTagExtResult { get; set; }
        public List<PropertyGroup> InstancePropertyGroups { get; set; } = new List<PropertyGroup>();

        public static FactoryAssetInstancePropertyModel Create() => new FactoryAssetInstancePropertyModel();

        /// <summary>The custom properties group; made when asked for and missing, else null when missing.</summary>
        public PropertyGroup CustomPropertiesGroup(bool create)
        {
            var group = InstancePropertyGroups.FirstOrDefault(g => g.Name == CustomGroupName);
            if (group == null && create) InstancePropertyGroups.Add(group = new PropertyGroup { Name = CustomGroupName });
            return group;
        }
    }
}
