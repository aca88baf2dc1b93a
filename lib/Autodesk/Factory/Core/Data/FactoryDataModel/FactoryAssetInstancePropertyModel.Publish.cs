using System.Linq;

namespace Autodesk.Factory.Core.Data.FactoryDataModel
{
    public partial class Property
    {
        public Property()
        {
        }

        /// <summary>A copy of the property: its name, type, category and display; its value and result too with copyValue.</summary>
        public Property(Property property, bool copyValue)
        {
            InvariantName = property.InvariantName;
            DataType = property.DataType;
            Category = property.Category;
            DisplayInCAD = property.DisplayInCAD;
            if (copyValue)
            {
                Value = property.Value;
                ExpressionResult = property.ExpressionResult;
            }
        }
    }

    /// <summary>The summary and project property groups an asset is published with.</summary>
    public partial class FactoryAssetInstancePropertyModel
    {
        const string SummaryGroupName = "Summary";
        const string ProjectGroupName = "Project";

        /// <summary>The summary properties group; made when asked for and missing, else null when missing.</summary>
        public PropertyGroup SummaryPropertiesGroup(bool create) => PropertiesGroup(SummaryGroupName, create);

        /// <summary>The project properties group; made when asked for and missing, else null when missing.</summary>
        public PropertyGroup ProjectPropertiesGroup(bool create) => PropertiesGroup(ProjectGroupName, create);

        PropertyGroup PropertiesGroup(string name, bool create)
        {
            var group = InstancePropertyGroups.FirstOrDefault(g => g.Name == name);
            if (group == null && create) InstancePropertyGroups.Add(group = new PropertyGroup { Name = name });
            return group;
        }
    }
}
