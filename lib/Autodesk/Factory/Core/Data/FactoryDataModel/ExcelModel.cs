using System.Collections.Generic;

namespace Autodesk.Factory.Core.Data.FactoryDataModel
{
    /// <summary>
    /// A layout's asset instances in the form of the factory data workbook (FactoryDataModelTemplate.xlsx): the XML its map
    /// ExcelLayoutModel_Map imports and exports, a row per instance.
    /// </summary>
    public class ExcelLayoutModel
    {
        public List<ExcelAssetInstanceModel> AssetInstanceList { get; set; } = new List<ExcelAssetInstanceModel>();
    }

    public class ExcelAssetInstanceModel
    {
        public string InstanceID { get; set; }
        public string AssetID { get; set; }
        public string AssetVersion { get; set; }
        public string LayerName { get; set; }
        public string Position { get; set; }
        public bool Visible { get; set; } = true;
    }

    /// <summary>The instances' key parameters (map ExcelKeyParameterModel_Map), a row per parameter, each pointing to its instance by InstanceID.</summary>
    public class ExcelKeyParameterModel
    {
        public List<ExcelAssetKeyParameter> KeyParameterList { get; set; } = new List<ExcelAssetKeyParameter>();
    }

    public class ExcelAssetKeyParameter
    {
        public string InstanceID { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>The instances' properties (map ExcelInstancePropertyModel_Map), a row per property, each pointing to its instance by InstanceID.</summary>
    public class ExcelInstancePropertyModel
    {
        public List<ExcelProperty> InstancePropertyList { get; set; } = new List<ExcelProperty>();
    }

    public class ExcelProperty
    {
        public string InstanceID { get; set; }
        public string Name { get; set; }
        public PropertyDataType DataType { get; set; }
        public string Value { get; set; }
        public string Category { get; set; }
        public bool EditableByUser { get; set; }
    }
}
