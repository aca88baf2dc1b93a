namespace Autodesk.Factory.Core.Data.FactoryDataModel
{
    public partial class FactoryAssetInstanceModel
    {
        /// <summary>The layer the instance is placed on.</summary>
        public string LayerName { get; set; }

        /// <summary>Whether the instance is shown in the drawing.</summary>
        public bool Visible { get; set; } = true;
    }
}
