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
    }

    /// <summary>What the CAD program hosting the product provides to it; the add-in sets these when it starts.</summary>
    public static partial class Host
    {
        public static IFactoryDataModelUtility FactoryDataModelHandler { get; set; }
    }
}
