using System;
using System.Globalization;
using System.Linq;
using Autodesk.Factory.Core.Data.FactoryDataModel;

namespace Autodesk.Factory.Core.AssetPublish.ViewModels
{
    /// <summary>The bill-of-materials properties page of an asset being published: the BOM group of its instance properties.</summary>
    public class BOMPropertiesViewModel
    {
        const string GroupName = "BOM";
        const string CreationDateName = "CreationDate";
        readonly FactoryAssetInstancePropertyModel m_properties;

        public BOMPropertiesViewModel(FactoryAssetInstancePropertyModel properties)
        {
            m_properties = properties;
        }

        /// <summary>Whether the page's properties can't be edited.</summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// A creation date the user's culture can't read but the invariant culture can (as the data keeps values) is written
        /// again as the user's culture writes dates; any other value is left as it is.
        /// </summary>
        public void TryToFixCreateDate()
        {
            Property creationDate = m_properties?.InstancePropertyGroups.FirstOrDefault(g => g.Name == GroupName)?
                .Properties.FirstOrDefault(p => p.InvariantName == CreationDateName);
            if (creationDate == null || DateTime.TryParse(creationDate.Value, CultureInfo.CurrentCulture, DateTimeStyles.None, out _))
                return;
            if (DateTime.TryParse(creationDate.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                creationDate.Value = creationDate.ExpressionResult = date.ToString("d", CultureInfo.CurrentCulture);
        }
    }
}
