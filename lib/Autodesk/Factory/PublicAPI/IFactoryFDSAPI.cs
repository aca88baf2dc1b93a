using Autodesk.Factory.Core.Data.FactoryDataModel;

namespace Autodesk.Factory.PublicAPI
{
    /// <summary>The product's API over a drawing's factory layout: the layout read as data, and a drawing brought up to such data.</summary>
    public interface IFactoryFDSAPI
    {
        /// <summary>The layout of the drawing (its database) with the asset instances placed in it.</summary>
        IFDSLayout GetLayoutModel(object cadDatabase);

        /// <summary>Brings the drawing (its document or database) up to the layout: its asset instances moved, changed or placed.</summary>
        void UpdateLayout(IFDSLayout layout, object cadDocument);
    }

    /// <summary>A factory layout as data: the asset instances placed in it.</summary>
    public interface IFDSLayout
    {
        IFDSAssetInstance[] AssetInstanceList { get; set; }
    }

    /// <summary>An asset placed in a layout: which asset, where, on which layer, its key parameters and its properties.</summary>
    public interface IFDSAssetInstance
    {
        string InstanceID { get; set; }
        string AssetID { get; set; }
        string AssetVersion { get; set; }
        string LayerName { get; set; }
        /// <summary>Its position in the drawing, as "x,y,z".</summary>
        string Position { get; set; }
        bool Visible { get; set; }
        IFDSAssetParameter[] ParameterList { get; set; }
        IFDSInstanceProperty[] InstancePropertyList { get; set; }
    }

    /// <summary>A key parameter of an asset instance with the instance's value of it.</summary>
    public interface IFDSAssetParameter
    {
        string Name { get; set; }
        string Value { get; set; }
    }

    /// <summary>A property of an asset instance; the user's own (editable) properties are the ones a layout update writes.</summary>
    public interface IFDSInstanceProperty
    {
        string Name { get; set; }
        string Value { get; set; }
        PropertyDataType DataType { get; set; }
        string Category { get; set; }
        bool EditableByUser { get; set; }
    }
}
