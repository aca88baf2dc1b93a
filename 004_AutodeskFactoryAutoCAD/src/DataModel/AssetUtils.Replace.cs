using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Data.AssetService.Objects;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Utils;

namespace Autodesk.Factory.DwgUtils
{
    /// <summary>References replaced by an asset of the library, their attributes, and their annotation attributes' text.</summary>
    public static partial class AssetUtils
    {
        /// <summary>The place of the parameter values among an instance's asset data values.</summary>
        const int ParameterValuesIndex = 6;

        /// <summary>
        /// Makes the asset instance place the family's block (its first variant's), where it stands: its asset data becomes
        /// the family's, under the name and entity id given, with the key parameter values given; its tag texts and its
        /// instance properties (custom properties among them) are kept. With restoreAttributes the attributes its new block
        /// defines and it lacks are added.
        /// </summary>
        public static void ReplaceAssetInstance(ObjectId assetId, Transaction transaction, string familyId, string familyName,
            string entityId, Dictionary<string, string> parameters, bool restoreAttributes)
        {
            DwgAssetIdentifier.GetAssetInstanceInfo(assetId, transaction, out _, out _, out var tagText, out var tagExtText, out _,
                out var instanceProperties, out _, out _, out _);
            var properties = string.IsNullOrEmpty(instanceProperties)
                ? FactoryAssetInstancePropertyModel.Create()
                : SerializableUtil.DeserializeFromString<FactoryAssetInstancePropertyModel>(instanceProperties);
            var reference = Replace(assetId, transaction, familyId, familyName, entityId, tagText, tagExtText, properties, parameters);
            if (restoreAttributes)
                AddAttributeReference(reference.Database, transaction, reference,
                    (BlockTableRecord)transaction.GetObject(reference.BlockTableRecord, OpenMode.ForRead), false);
        }

        /// <summary>
        /// Makes the plain block reference an asset instance of the family, placing its block (its first variant's) where it
        /// stands, under the name and entity id given, with the key parameter values given. With restoreAttributes its
        /// attributes become those its new block defines.
        /// </summary>
        public static void ReplaceBlockInstance(ObjectId blockRefId, Transaction transaction, string familyId, string familyName,
            string entityId, Dictionary<string, string> parameters, bool restoreAttributes)
        {
            var reference = Replace(blockRefId, transaction, familyId, familyName, entityId, null, null, FactoryAssetInstancePropertyModel.Create(), parameters);
            if (restoreAttributes)
                UpdateDescriptorAttributeReferences(transaction, reference);
        }

        static BlockReference Replace(ObjectId id, Transaction transaction, string familyId, string familyName, string entityId,
            string tagText, string tagExtText, FactoryAssetInstancePropertyModel properties, Dictionary<string, string> parameters)
        {
            Family family = FactoryCore.AssetDataService.SearchResult(Guid.Parse(familyId))
                ?? throw new InvalidOperationException("The library holds no asset " + familyId);
            var context = new AssetInstanceContext { AssetFamily = family };
            var reference = (BlockReference)transaction.GetObject(id, OpenMode.ForWrite);
            ObjectId blockId = GetBlockDefFromFile(reference.Database, family.DwgFilePath, ComposeForBlockName(context), context, transaction);
            reference.BlockTableRecord = blockId;

            DwgAssetIdentifier.SetAssetInstanceInfo(id, transaction, family,
                DwgAssetIdentifier.GetAssetBlockBoundingBoxRect(blockId, transaction), DwgAssetIdentifier.GetAssetBlockPivotMatrix(blockId, transaction),
                familyName, tagText, tagExtText, entityId, properties, false);
            // The key parameter values are kept as the XML of their list.
            var values = parameters.Select(p => new AssetKeyParameter { Name = p.Key, Value = p.Value }).ToList();
            Xrecord record = DwgAssetIdentifier.GetAssetDataXrecord(reference, false);
            TypedValue[] data = record.Data.AsArray();
            data[ParameterValuesIndex] = new TypedValue(1, SerializableUtil.SerializeToString(values));
            record.Data = new ResultBuffer(data);
            return reference;
        }

        /// <summary>
        /// Gives the reference (open for write) an attribute for each attribute its block defines and it lacks (known by tag);
        /// with refreshExisting those it has take the definition's text and place again.
        /// </summary>
        public static void AddAttributeReference(Database database, Transaction transaction, BlockReference reference, BlockTableRecord block, bool refreshExisting)
        {
            var attributes = reference.AttributeCollection.Cast<ObjectId>().Where(a => !a.IsErased)
                .Select(a => (AttributeReference)transaction.GetObject(a, OpenMode.ForWrite)).ToList();
            foreach (var definition in block.Cast<ObjectId>().Select(d => transaction.GetObject(d, OpenMode.ForRead)).OfType<AttributeDefinition>())
            {
                var attribute = attributes.FirstOrDefault(a => SameTag(a.Tag, definition.Tag));
                if (attribute != null)
                {
                    if (refreshExisting)
                        attribute.SetAttributeFromBlock(definition, reference.BlockTransform);
                    continue;
                }
                attribute = new AttributeReference();
                attribute.SetAttributeFromBlock(definition, reference.BlockTransform);
                reference.AttributeCollection.AppendAttribute(attribute);
                transaction.AddNewlyCreatedDBObject(attribute, true);
            }
        }

        /// <summary>
        /// The reference's attributes as custom properties of the category (each its tag and text); with skipAnnotations the
        /// annotation attributes (asset tag, owner label and their extended forms) are left out.
        /// </summary>
        public static IEnumerable<CustomProperty> GetCustomPropertiesFromBlockReference(ObjectId blockRefId, string category, bool skipAnnotations)
        {
            using (Transaction transaction = blockRefId.Database.TransactionManager.StartTransaction())
            {
                var reference = (BlockReference)transaction.GetObject(blockRefId, OpenMode.ForRead);
                var properties = reference.AttributeCollection.Cast<ObjectId>().Where(a => !a.IsErased)
                    .Select(a => (AttributeReference)transaction.GetObject(a, OpenMode.ForRead))
                    .Where(a => !skipAnnotations || AnnotationUtils.GetAnnotationAttributeType(a) == EAnnotationType.ANNOTATION_NONE)
                    .Select(a => new CustomProperty { Name = a.Tag, Value = a.TextString, DataType = PropertyDataType.Text, Category = category })
                    .ToList();
                transaction.Commit();
                return properties;
            }
        }

        /// <summary>
        /// Gives the reference's annotation attributes (asset tag, owner label and their extended forms) the text height; the
        /// asset tag and its extension take the texts given too (null keeps a text).
        /// </summary>
        public static void UpdateBlockAttribute(this BlockReference reference, double textHeight, string assetTagText = null, string assetTagExtText = null)
        {
            var transaction = reference.Database.TransactionManager.TopTransaction;
            AnnotationUtils.GetAnnotationAttributes(transaction, reference, OpenMode.ForWrite,
                out AttributeReference assetTag, out AttributeReference assetTagExt, out AttributeReference ownerLabel, out AttributeReference ownerLabelExt);
            foreach (var attribute in new[] { assetTag, assetTagExt, ownerLabel, ownerLabelExt }.Where(a => a != null))
                attribute.Height = textHeight;
            if (assetTag != null && assetTagText != null)
                assetTag.TextString = assetTagText;
            if (assetTagExt != null && assetTagExtText != null)
                assetTagExt.TextString = assetTagExtText;
        }
    }
}
