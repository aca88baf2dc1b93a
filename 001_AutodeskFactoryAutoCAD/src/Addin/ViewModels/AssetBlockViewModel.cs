using System.Collections.Generic;
using System.Globalization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.Core.AssetPublish.Objects;
using Autodesk.Factory.Core.AssetPublish.ViewModels;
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

        /// <summary>The block's asset data; new (as the asset builder makes it) for a block without any.</summary>
        private readonly ACADAssetData m_assetData;

        /// <summary>Whether the block had asset data when it was read (or saved last).</summary>
        private bool m_wasAsset;

        /// <summary>The block definition, with the destination it was published to last as its asset data keeps it.</summary>
        public AssetBlockViewModel(BlockTableRecord blockDef)
        {
            BlockDefId = blockDef.ObjectId;
            BlockName = blockDef.Name;
            var assetData = ACADAssetPublishUtils.GetAssetDataFromBlock(blockDef, true);
            LastPublishDestination = assetData?.LastPublishDestination;
            AssetName = string.IsNullOrEmpty(assetData?.Name) ? blockDef.Name : assetData.Name;
            IsAsset = m_wasAsset = assetData != null;
            IsPublish = true;
            m_assetData = assetData ?? new ACADAssetData
            {
                Name = blockDef.Name,
                EnableExtrusion = true,
                ExtrusionHeight = 1.0,
                Unit = ACADAssetPublishUtils.ConvertACADUnitsToInvUnits(blockDef.Units == UnitsValue.Undefined ? blockDef.Database.Insunits : blockDef.Units)
            };
            ExtrusionHeight = m_assetData.ExtrusionHeight.ToString(CultureInfo.CurrentCulture);
            SummaryPropertiesViewModel = new SummaryPropertiesViewModel();
            BOMPropertiesViewModel = new BOMPropertiesViewModel(m_assetData.InstanceProperties);
        }

        public ObjectId BlockDefId { get; private set; }

        /// <summary>The block definition's name.</summary>
        public string BlockName { get; private set; }

        /// <summary>Whether the block is to be published (chosen in the publish dialog).</summary>
        public bool IsPublish { get; set; }

        /// <summary>Whether the asset data shown differs from the block's: its asset flag, name or extrusion height.</summary>
        public bool IsModified =>
            IsAsset != m_wasAsset || AssetName != (string.IsNullOrEmpty(m_assetData.Name) ? BlockName : m_assetData.Name)
            || ExtrusionHeight != m_assetData.ExtrusionHeight.ToString(CultureInfo.CurrentCulture);

        /// <summary>Where the block was published to last; null or empty while it was never published.</summary>
        public string LastPublishDestination { get; set; }

        /// <summary>The name the asset is published under: its asset data's, else the block's.</summary>
        public string AssetName { get; set; }

        /// <summary>The library family the block is published again as; null to publish it as a new asset.</summary>
        public Family OriginalFamily { get; set; }

        /// <summary>The library category to publish to instead of the one chosen for all; null for that one.</summary>
        public string PublishDestinationOverride { get; set; }

        /// <summary>Whether the block is an asset block (it keeps asset data); at first, whether it has asset data.</summary>
        public bool IsAsset { get; set; }

        /// <summary>The height the block's 2D is extruded to for its 3D, as the user's culture writes it.</summary>
        public string ExtrusionHeight { get; set; }

        public SummaryPropertiesViewModel SummaryPropertiesViewModel { get; private set; }

        public BOMPropertiesViewModel BOMPropertiesViewModel { get; private set; }

        /// <summary>
        /// Writes the asset data of an asset block to it: its name, extrusion height (kept when the text is no number) and
        /// the destination it was published to last. A block that is no asset is left as it is.
        /// </summary>
        public void Save()
        {
            if (!IsAsset)
                return;

            m_assetData.Name = AssetName;
            if (double.TryParse(ExtrusionHeight, NumberStyles.Float, CultureInfo.CurrentCulture, out double height))
                m_assetData.ExtrusionHeight = height;
            m_assetData.LastPublishDestination = LastPublishDestination;
            ACADAssetPublishUtils.SetAssetDataToBlock(BlockDefId, m_assetData);
            m_wasAsset = true;
        }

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
