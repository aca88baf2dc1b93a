/*
 * Carries the state of a variant swap for one asset block reference, from the block context menu
 * that fills it to the replacement command, through document user data.
 */
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.Core.AssetService.Objects;
using BlockReference = Autodesk.AutoCAD.DatabaseServices.BlockReference;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    internal class AssetVariantsReplacementContext
    {
        public Family AssetFamily { get; set; }
        public ObjectId<BlockReference> OriginalAssetId { get; set; }
        public string NewVariantName { get; set; }
        public string ReplacingVariantName { get; set; }
    }
}
