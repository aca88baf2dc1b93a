using System.Collections.Generic;

namespace Autodesk.Factory.Core.Data.FactoryDataModel
{
    /// <summary>The CAD domain a factory model is taken from.</summary>
    public enum DomainType { AutoCAD }

    /// <summary>A factory layout as data, apart from any drawing: its layout domain with the asset instances placed in it.</summary>
    public class FactoryModel
    {
        public FactoryLayoutModel LayoutDomain { get; set; } = new FactoryLayoutModel();
    }

    public class FactoryLayoutModel
    {
        public List<FactoryAssetInstanceModel> AssetInstanceList { get; set; } = new List<FactoryAssetInstanceModel>();
    }

    /// <summary>An asset placed in a layout, with its instance properties.</summary>
    public class FactoryAssetInstanceModel
    {
        public FactoryAssetInstancePropertyModel InstanceProperties { get; set; } = FactoryAssetInstancePropertyModel.Create();
    }
}
