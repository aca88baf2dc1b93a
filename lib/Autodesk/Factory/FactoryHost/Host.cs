using Autodesk.Factory.Core.Data.FactoryDataModel;

namespace Autodesk.Factory.FactoryHost
{
    /// <summary>Turns the layout of a CAD drawing into the factory data model; the CAD add-in provides it.</summary>
    public interface IFactoryDataModelUtility
    {
        FactoryModel GetFactoryModelFromCADLayout(object cadLayout, DomainType domain = DomainType.AutoCAD);

        FactoryAssetInstanceModel GetAssetInstanceModel(object assetReference);

        /// <summary>Brings the CAD drawing's layout up to the factory model.</summary>
        void UpdateFromDataModel(object cadLayout, FactoryModel model);

        /// <summary>Adds the property to the asset instance's group of that name (made when missing), in place of one of the same name.</summary>
        void AddAssetInstanceProperty(object assetReference, string groupName, Property property);

        /// <summary>Brings the asset data of the layout's instances to the form the factory data model reads.</summary>
        void EnsureLayoutDocumentFactoryDataModelSchemaIsUpToDate(object cadLayout);
    }

    /// <summary>What the CAD program hosting the product provides to it; the add-in sets these when it starts.</summary>
    public static partial class Host
    {
        public static IFactoryDataModelUtility FactoryDataModelHandler { get; set; }
    }
}
