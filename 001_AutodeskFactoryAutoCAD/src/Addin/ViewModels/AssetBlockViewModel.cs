using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.Core.AssetService.Objects;

namespace Autodesk.Factory.AutoCAD.Addin.ViewModels
{
    /// <summary>
    /// An asset block (a block definition published or to be published as an asset). The block chosen in the browsers
    /// is shown by highlighting its references in the drawing, one block at a time.
    /// </summary>
    internal class AssetBlockViewModel
    {
        /// <summary>The references highlighted for the block chosen last.</summary>
        private static readonly List<ObjectId> s_highlightedIds = new List<ObjectId>();

        /// <summary>The block definition, with the destination it was published to last as its asset data keeps it.</summary>
        public AssetBlockViewModel(BlockTableRecord blockDef)
        {
            BlockDefId = blockDef.ObjectId;
            var assetData = ACADAssetPublishUtils.GetAssetDataFromBlock(blockDef, true);
            LastPublishDestination = assetData?.LastPublishDestination;
            AssetName = string.IsNullOrEmpty(assetData?.Name) ? blockDef.Name : assetData.Name;
        }

        public ObjectId BlockDefId { get; private set; }

        /// <summary>Where the block was published to last; null or empty while it was never published.</summary>
        public string LastPublishDestination { get; set; }

        /// <summary>The name the asset is published under: its asset data's, else the block's.</summary>
        public string AssetName { get; set; }

        /// <summary>The library family the block is published again as; null to publish it as a new asset.</summary>
        public Family OriginalFamily { get; set; }

        /// <summary>The library category to publish to instead of the one chosen for all; null for that one.</summary>
        public string PublishDestinationOverride { get; set; }

        /// <summary>Highlights the references of the block definition, after removing the highlight of the one before.</summary>
        public static void HighlightBlock(ObjectId blockDefId)
        {
            RemoveHighlight();
            if (blockDefId.IsNull || blockDefId.IsErased)
                return;

            using (Transaction transaction = blockDefId.Database.TransactionManager.StartTransaction())
            {
                var blockDef = (BlockTableRecord)transaction.GetObject(blockDefId, OpenMode.ForRead);
                foreach (ObjectId referenceId in blockDef.GetBlockReferenceIds(true, false))
                {
                    ((Entity)transaction.GetObject(referenceId, OpenMode.ForRead)).Highlight();
                    s_highlightedIds.Add(referenceId);
                }
                transaction.Commit();
            }
        }

        /// <summary>Removes the highlight of the references highlighted last; those erased since are skipped.</summary>
        public static void RemoveHighlight()
        {
            foreach (ObjectId referenceId in s_highlightedIds)
            {
                if (referenceId.IsErased)
                    continue;

                using (Transaction transaction = referenceId.Database.TransactionManager.StartTransaction())
                {
                    ((Entity)transaction.GetObject(referenceId, OpenMode.ForRead)).Unhighlight();
                    transaction.Commit();
                }
            }
            s_highlightedIds.Clear();
        }
    }
}
