/*
 * Plain classes for the API's layout data, shaped for XmlSerializer. Each interface-typed array is
 * marked XmlIgnore, and a twin array of the concrete class is written in its place under the
 * interface array's element name. Reading the twin casts every element, so the interface arrays
 * may hold only these classes when written, or the cast fails. Setting the twin stores the
 * concrete array as the interface array.
 */
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.PublicAPI;

namespace Autodesk.Factory.FDSAPI.Currency
{
    /// <summary>A factory layout as the API hands it over, kept as an XML file; the file it was read from is not kept in it.</summary>
    public class FDSLayout : IFDSLayout
    {
        /// <summary>
        /// XmlSerializer cannot write members typed as interfaces, so this array goes through
        /// AssetInstances instead.
        /// </summary>
        [XmlIgnore]
        public IFDSAssetInstance[] AssetInstanceList { get; set; } = new IFDSAssetInstance[0];

        /// <summary>The asset instances as the XML file holds them.</summary>
        [XmlArray(nameof(AssetInstanceList))]
        public FDSAssetInstance[] AssetInstances
        {
            get => AssetInstanceList.Cast<FDSAssetInstance>().ToArray();
            // When the XML is read, the deserialized array is assigned here and replaces the empty
            // default.
            set => AssetInstanceList = value;
        }

        [XmlIgnore]
        public string LayoutFilePath { get; set; }
    }

    public class FDSAssetInstance : IFDSAssetInstance
    {
        public string InstanceID { get; set; }
        public string AssetID { get; set; }
        public string AssetVersion { get; set; }
        public string LayerName { get; set; }
        public string Position { get; set; }
        /// <summary>
        /// Defaults to true, so an instance whose XML has no Visible element reads back as visible.
        /// </summary>
        public bool Visible { get; set; } = true;

        [XmlIgnore]
        public IFDSAssetParameter[] ParameterList { get; set; } = new IFDSAssetParameter[0];

        [XmlIgnore]
        public IFDSInstanceProperty[] InstancePropertyList { get; set; } = new IFDSInstanceProperty[0];

        /// <summary>
        /// Parameters and InstanceProperties follow the same pattern as AssetInstances, so the XML
        /// element names match the interface property names.
        /// </summary>
        [XmlArray(nameof(ParameterList))]
        public FDSAssetParameter[] Parameters
        {
            get => ParameterList.Cast<FDSAssetParameter>().ToArray();
            set => ParameterList = value;
        }

        [XmlArray(nameof(InstancePropertyList))]
        public FDSAssetInstanceProperty[] InstanceProperties
        {
            get => InstancePropertyList.Cast<FDSAssetInstanceProperty>().ToArray();
            set => InstancePropertyList = value;
        }
    }

    public class FDSAssetParameter : IFDSAssetParameter
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class FDSAssetInstanceProperty : IFDSInstanceProperty
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public PropertyDataType DataType { get; set; }
        public string Category { get; set; }
        public bool EditableByUser { get; set; }
    }
}
