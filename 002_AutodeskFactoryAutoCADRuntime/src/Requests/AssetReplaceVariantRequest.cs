/*
 * Switches an asset block reference to another variant of its family. Execute reads the
 * reference's stored asset info and derives the new block name from the variant's id. It then
 * loads that block definition from the family's DWG, repoints the reference to it, and rewrites
 * the asset info and the attached resource data. All of this happens in one transaction inside a
 * ResetWorkingDatabaseHelper scope for the reference's database. A locked layer is unlocked for
 * the edit and locked again afterwards. If the resource data changed, the resource instance is
 * updated and a station-edited message goes out after commit, and in all cases the document's
 * asset context value is cleared at the end.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Common.Dwg;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.DwgUtils;
using Autodesk.Factory.Models;
using Autodesk.Factory.Utils;
using ApplicationServices = Autodesk.AutoCAD.ApplicationServices.Core.Application;
namespace Autodesk.Factory.AutoCAD.Runtime.Requests
{
    public sealed class AssetReplaceVariantRequest
    {
        private readonly string OldVariantName;
        private readonly string NewVariantName;
        private readonly Family CurrentFamily;
        /// <summary>
        /// Set at the start of each Execute call, so it holds the reference of the latest call.
        /// </summary>
        private ObjectId<BlockReference> ReplacingReferenceId;

        /// <summary>
        /// All three arguments are required, and an empty name also throws ArgumentNullException.
        /// </summary>
        public AssetReplaceVariantRequest(string oldVariantName, string newVariantName, Family currentFamily)
        {
            if (string.IsNullOrEmpty(oldVariantName))
            {
                throw new ArgumentNullException("oldVariantName");
            }
            if (string.IsNullOrEmpty(newVariantName))
            {
                throw new ArgumentNullException("newVariantName");
            }
            if (currentFamily == null)
            {
                throw new ArgumentNullException("currentFamily");
            }
            OldVariantName = oldVariantName;
            NewVariantName = newVariantName;
            CurrentFamily = currentFamily;
        }

        public void Execute(ObjectId<BlockReference> referenceId)
        {
            // An invalid id throws before any transaction is started.
            if (!referenceId.IsValid)
            {
                throw new ArgumentNullException("referenceId");
            }
            ReplacingReferenceId = referenceId;
            Database db = ReplacingReferenceId.Database;
            Document doc = ApplicationServices.DocumentManager.GetDocument(db);
            using (new ResetWorkingDatabaseHelper(db))
            {
                using (Transaction transaction = db.TransactionManager.StartTransaction())
                {
                    bool hasChanged = false;
                    string assetId, assetName, assetTagText, assetTagExtText, assetAssignedId, instanceProperties, parameterValues, basePoint, extendedInfo;
                    // The stored asset name, tag text and serialized instance properties are
                    // carried over to the new variant below.
                    DwgAssetIdentifier.GetAssetInstanceInfo(ReplacingReferenceId, transaction, out assetId, out assetName,
                        out assetTagText, out assetTagExtText, out assetAssignedId, out instanceProperties, out parameterValues, out basePoint, out extendedInfo);
                    BlockReference assetReference = transaction.GetObject(ReplacingReferenceId, OpenMode.ForRead) as BlockReference;
                    string blockName = GetSpecifiedBlockName(assetReference.Name);
                    // An empty name means the family has no variant named NewVariantName; then
                    // nothing is edited, and the transaction still commits.
                    if (!string.IsNullOrEmpty(blockName))
                    {
                        bool isLockedLayerUnlocked = false;
                        // The layer is opened for write before the reference is upgraded, because
                        // AutoCAD refuses to open an entity for write on a locked layer.
                        LayerTableRecord layerTableRecord = (LayerTableRecord)transaction.GetObject(assetReference.LayerId, OpenMode.ForWrite);
                        if (layerTableRecord != null && layerTableRecord.IsLocked)
                        {
                            layerTableRecord.IsLocked = false;
                            isLockedLayerUnlocked = true;
                        }
                        assetReference.UpgradeOpen();
                        // The context names the new variant, so the definition loaded next is
                        // built for that variant.
                        AssetInstanceContext assetContext = new AssetInstanceContext
                        {
                            AssetFamily = CurrentFamily,
                            ActiveAssetVariant = NewVariantName,
                            HasNonParallelLandingSurface = false
                        };
                        var btrDefinitionId = AssetUtils.GetBlockDefFromFile(db, assetContext.AssetFamily.DwgFilePath, blockName, assetContext, transaction);
                        // Bounding box and pivot are taken from the new definition, not from the
                        // old reference, and are stored by SetAssetInstanceInfo below.
                        var bbox = DwgAssetIdentifier.GetAssetBlockBoundingBoxRect(btrDefinitionId, transaction);
                        var pivotMatrix = DwgAssetIdentifier.GetAssetBlockPivotMatrix(btrDefinitionId, transaction);
                        assetReference.BlockTableRecord = btrDefinitionId;
                        AssetUtils.UpdateDescriptorAttributeReferences(transaction, assetReference);
                        FactoryAssetInstancePropertyModel instanceProperty = FactoryAssetInstancePropertyModel.Create();
                        // A fresh property model is the fallback; stored properties, when present,
                        // replace it, so instance-level settings survive the swap.
                        if (!string.IsNullOrEmpty(instanceProperties))
                        {
                            instanceProperty = SerializableUtil.DeserializeFromString<FactoryAssetInstancePropertyModel>(instanceProperties);
                        }
                        DwgAssetIdentifier.SetAssetInstanceInfo(assetReference.Id, transaction,
                            CurrentFamily, bbox, pivotMatrix,
                            assetName, assetTagText, null, null, instanceProperty, false);
                        var resourceInstance = ReplacingReferenceId.ResourceInstance<BlockReference>();
                        var entityIds = AssetUtils.UpdateAttachedResourceInfo(ReplacingReferenceId, assetReference, resourceInstance);
                        // Only a non-null id set from UpdateAttachedResourceInfo counts as a
                        // change; it drives both the resource update and the notification after
                        // commit.
                        hasChanged = entityIds != null;
                        if (hasChanged)
                        {
                            var eventArgs = new DwgResourceEntityArgs(db, entityIds, resourceInstance.BasePoint);
                            db.ResourceService().UpdateResourceInstance(eventArgs, resourceInstance, resourceInstance.DisplayName);
                            doc.Editor.UpdateScreen();
                        }
                        // The layer is relocked only if this call unlocked it, so a layer that was
                        // unlocked before stays unlocked.
                        if (isLockedLayerUnlocked)
                        {
                            layerTableRecord.IsLocked = true;
                        }
                    }
                    transaction.Commit();
                    // The message goes out only after Commit, so listeners are notified once the
                    // edits are stored.
                    if (hasChanged)
                    {
                        FactoryCore.Messenger.NotifyColleagues("FactoryStationEdited");
                    }
                }
            }
            // Runs after the transaction and the working-database scope have ended, whether or not
            // anything changed.
            doc.ClearValue("FACT_AssetContext");
        }

        /// <summary>
        /// Replaces the text after the last underscore in the block name with the new variant's id,
        /// e.g. "Press_12" with id 30 becomes "Press_30". With no underscore the whole name is that
        /// last part and is replaced entirely. Only the suffix is replaced; earlier text in the
        /// name is kept as is. Returns empty when the family has no variant with the new
        /// name.
        /// </summary>
        private string GetSpecifiedBlockName(string oldName)
        {
            if (string.IsNullOrEmpty(oldName))
            {
                throw new ArgumentNullException("oldName");
            }
            // The match is exact and case-sensitive, and the first matching variant wins.
            var newVariant=CurrentFamily.Variants.FirstOrDefault(v => v.VariantName == NewVariantName);
            if (newVariant == null)
            {
                return string.Empty;
            }
            // Ordinal search, so only a literal underscore counts, whatever the current culture.
            int lastIndex = oldName.LastIndexOf("_", StringComparison.Ordinal);
            string lastStr = oldName.Substring(lastIndex + 1);
            string newStr = newVariant.ID.ToString();
            // lastIndex + 1 keeps the underscore in the prefix; with -1 the prefix is empty.
            return oldName.Substring(0, lastIndex + 1) + newStr;
        }

        /// <summary>
        /// Reads the asset tag and extended tag text from the reference's annotation attributes;
        /// each out value stays null when its attribute is missing. A multiline attribute yields
        /// its MText contents, and any other yields its plain text string.
        /// </summary>
        private void GetAssetTagText(Transaction transaction, BlockReference reference, out string assetTagText, out string assetTagExtText)
        {
            assetTagText = null;
            assetTagExtText = null;
            AttributeReference assetTagAttribute=null,assetTagExtAttribute=null, onwerLabelAttribute = null, onwerLabelExtAttribute = null;
            AnnotationUtils.GetAnnotationAttributes(transaction, reference, OpenMode.ForRead,
                out assetTagAttribute, out assetTagExtAttribute, out onwerLabelAttribute, out onwerLabelExtAttribute);
            if (assetTagAttribute != null)
            {
                assetTagText = assetTagAttribute.IsMTextAttribute ? assetTagAttribute.MTextAttribute.Contents : assetTagAttribute.TextString;
            }
            if (assetTagExtAttribute != null)
            {
                assetTagExtText = assetTagExtAttribute.IsMTextAttribute? assetTagExtAttribute.MTextAttribute.Contents : assetTagExtAttribute.TextString;
            }
        }
    }
}
