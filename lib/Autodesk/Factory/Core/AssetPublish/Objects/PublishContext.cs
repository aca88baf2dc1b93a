using Autodesk.Factory.Core.AssetService.Managers;

namespace Autodesk.Factory.Core.AssetPublish.Objects
{
    /// <summary>Where a publish goes, as the user chose it: the kind of target, its data source, the category and whether the assets are shared.</summary>
    public class PublishContext
    {
        public PublishTargetType PublishTargetType { get; set; }

        public AssetDataSource TargetDataSource { get; set; }

        public string TargetCategoryPath { get; set; }

        public bool Shared { get; set; }
    }
}
