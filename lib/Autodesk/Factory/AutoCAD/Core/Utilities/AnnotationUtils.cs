using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.Core.Utilities
{
    /// <summary>The annotation attributes of an asset reference, known by their tags: asset tag, owner label and their extended forms.</summary>
    public static partial class AnnotationUtils
    {
        public const string AssetTagTag = "ASSET_TAG", AssetTagExtTag = "ASSET_TAG_EXT", OwnerLabelTag = "OWNER_LABEL", OwnerLabelExtTag = "OWNER_LABEL_EXT";

        /// <summary>The reference's annotation attributes, opened as asked; null for each it does not have.</summary>
        public static void GetAnnotationAttributes(Transaction transaction, BlockReference reference, OpenMode mode,
            out AttributeReference assetTag, out AttributeReference assetTagExt, out AttributeReference ownerLabel, out AttributeReference ownerLabelExt)
        {
            var attributes = reference.AttributeCollection.Cast<ObjectId>().Select(id => transaction.GetObject(id, mode)).OfType<AttributeReference>().ToList();
            AttributeReference Find(string tag) => attributes.FirstOrDefault(a => string.Equals(a.Tag, tag, System.StringComparison.OrdinalIgnoreCase));
            assetTag = Find(AssetTagTag);
            assetTagExt = Find(AssetTagExtTag);
            ownerLabel = Find(OwnerLabelTag);
            ownerLabelExt = Find(OwnerLabelExtTag);
        }
    }
}
