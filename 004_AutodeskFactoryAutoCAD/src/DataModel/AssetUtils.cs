using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Models;

namespace Autodesk.Factory.DwgUtils
{
    /// <summary>Asset blocks in a drawing: loaded from their family's file, their references' attributes, the station an asset is part of.</summary>
    public static partial class AssetUtils
    {
        /// <summary>
        /// The drawing's block of that name; when it has none, the block is copied in from the family's file. A block got
        /// either way without asset data becomes an asset block of the context's family.
        /// </summary>
        public static ObjectId GetBlockDefFromFile(Database database, string filePath, string blockName, AssetInstanceContext context, Transaction transaction)
        {
            var blocks = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForRead);
            var blockId = blocks.Has(blockName) ? blocks[blockName] : ObjectId.Null;
            if (blockId.IsNull)
            {
                using (var source = new Database(false, true))
                {
                    source.ReadDwgFile(filePath, FileOpenMode.OpenForReadAndAllShare, false, null);
                    ObjectId sourceId;
                    using (var tr = source.TransactionManager.StartTransaction())
                        sourceId = ((BlockTable)tr.GetObject(source.BlockTableId, OpenMode.ForRead))[blockName];
                    var mapping = new IdMapping();
                    source.WblockCloneObjects(new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection { sourceId }, database.BlockTableId, mapping, DuplicateRecordCloning.Ignore, false);
                    blockId = mapping[sourceId].Value;
                }
            }
            var block = (BlockTableRecord)transaction.GetObject(blockId, OpenMode.ForRead);
            if (!DwgAssetIdentifier.IsAssetBlockTableRecord(block))
            {
                block.UpgradeOpen();
                DwgAssetIdentifier.GetAssetDataXrecord(block, true).Data = new ResultBuffer(new TypedValue(1, context.AssetFamily.Id.ToString()));
            }
            return blockId;
        }

        /// <summary>
        /// Makes the reference's attributes those its block defines: each missing one is added with the definition's text,
        /// those the block no longer defines are erased, the others keep their text.
        /// </summary>
        public static void UpdateDescriptorAttributeReferences(Transaction transaction, BlockReference reference)
        {
            var definitions = ((BlockTableRecord)transaction.GetObject(reference.BlockTableRecord, OpenMode.ForRead)).Cast<ObjectId>()
                .Select(id => transaction.GetObject(id, OpenMode.ForRead)).OfType<AttributeDefinition>().ToList();
            var attributes = reference.AttributeCollection.Cast<ObjectId>().Select(id => (AttributeReference)transaction.GetObject(id, OpenMode.ForWrite)).ToList();
            foreach (var attribute in attributes.Where(a => !definitions.Any(d => SameTag(d.Tag, a.Tag))))
                attribute.Erase();
            foreach (var definition in definitions.Where(d => !attributes.Any(a => SameTag(d.Tag, a.Tag))))
            {
                var attribute = new AttributeReference();
                attribute.SetAttributeFromBlock(definition, Matrix3d.Identity);
                reference.AttributeCollection.AppendAttribute(attribute);
                transaction.AddNewlyCreatedDBObject(attribute, true);
            }
        }

        static bool SameTag(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        /// <summary>The entities of the station the asset is part of, to update it with; null when it is part of none.</summary>
        public static IEnumerable<ObjectId> UpdateAttachedResourceInfo(ObjectId<BlockReference> referenceId, BlockReference reference, ResourceInstance resourceInstance) =>
            resourceInstance?.Representation2DData.ObjectIds.ToList();
    }
}
