using System.Collections.Generic;
using Autodesk.Factory.Core.Data.AssetService.Objects;

namespace Autodesk.Factory.Core.Data.FactoryDataModel
{
    /// <summary>
    /// The domain a factory model is taken from: the CAD program's, the active (current) drawing's, its layout or its process
    /// layout. A drawing's model holds its layout domain whichever is asked for.
    /// </summary>
    public enum DomainType { AutoCAD, Active, Current, Layout, ProcessLayout }

    /// <summary>A factory layout as data, apart from any drawing: its layout domain with the asset instances placed in it.</summary>
    public class FactoryModel
    {
        public FactoryLayoutModel LayoutDomain { get; set; } = new FactoryLayoutModel();

        public FactoryLayoutModel GetLayoutModel() => LayoutDomain;
    }

    public class FactoryLayoutModel
    {
        public List<FactoryAssetInstanceModel> AssetInstanceList { get; set; } = new List<FactoryAssetInstanceModel>();

        public List<FactoryLayerModel> FactoryLayerList { get; set; } = new List<FactoryLayerModel>();
    }

    /// <summary>A layer of a layout, with its colour.</summary>
    public class FactoryLayerModel
    {
        public string LayerName { get; set; }

        public FactoryLayerColor LayerColor { get; set; }
    }

    /// <summary>A layout placed in another layout (an external reference to its drawing).</summary>
    public class FactorySublayoutInstanceModel
    {
    }

    /// <summary>The floor of a layout.</summary>
    public class FactoryFloor
    {
    }

    /// <summary>An asset placed in a layout, with its instance properties.</summary>
    public partial class FactoryAssetInstanceModel
    {
        public FactoryAssetInstancePropertyModel InstanceProperties { get; set; } = FactoryAssetInstancePropertyModel.Create();

        /// <summary>What the instance is made from: its asset.</summary>
        public RecipeDefinition Recipe { get; set; } = new RecipeDefinition();
    }

    /// <summary>The asset an instance is made from, known by its id.</summary>
    public partial class RecipeDefinition
    {
        public string AssetID { get; set; }
    }
}
