using System;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.Core.DwgResources
{
    /// <summary>
    /// An object's asset data opened in a given transaction, taken away, or given the block's base point; an instance's
    /// active variant, which its block's name ends in ("name_variant").
    /// </summary>
    public static partial class DwgAssetIdentifier
    {
        const int BasePointIndex = 7;

        /// <summary>The asset data record of the object, opened in the transaction as asked; null when it has none and none is to be made.</summary>
        public static Xrecord GetAssetDataXrecord(ObjectId id, Transaction transaction, bool createIfMissing, OpenMode mode)
        {
            var dbObject = transaction.GetObject(id, createIfMissing ? OpenMode.ForWrite : mode);
            if (dbObject.ExtensionDictionary.IsNull)
            {
                if (!createIfMissing) return null;
                dbObject.CreateExtensionDictionary();
            }
            var dictionary = (DBDictionary)transaction.GetObject(dbObject.ExtensionDictionary, createIfMissing ? OpenMode.ForWrite : OpenMode.ForRead);
            if (dictionary.Contains(AssetDataKey)) return (Xrecord)transaction.GetObject(dictionary.GetAt(AssetDataKey), mode);
            if (!createIfMissing) return null;
            var record = new Xrecord();
            dictionary.SetAt(AssetDataKey, record);
            transaction.AddNewlyCreatedDBObject(record, true);
            return record;
        }

        /// <summary>Takes the object's asset data away: a block is no longer an asset block, a reference no longer an asset instance.</summary>
        public static void RemoveAssetData(ObjectId id)
        {
            using (var tr = id.Database.TransactionManager.StartTransaction())
            {
                var dbObject = tr.GetObject(id, OpenMode.ForRead);
                if (!dbObject.ExtensionDictionary.IsNull)
                {
                    var dictionary = (DBDictionary)tr.GetObject(dbObject.ExtensionDictionary, OpenMode.ForRead);
                    if (dictionary.Contains(AssetDataKey))
                    {
                        var record = tr.GetObject(dictionary.GetAt(AssetDataKey), OpenMode.ForWrite);
                        dictionary.UpgradeOpen();
                        dictionary.Remove(AssetDataKey);
                        record.Erase();
                    }
                }
                tr.Commit();
            }
        }

        /// <summary>Writes the block's base point (its origin) into its asset data where an instance keeps its own; the other values are kept.</summary>
        public static void SetAssetBasePointInfo(ObjectId blockDefinitionId, Transaction transaction)
        {
            var origin = ((BlockTableRecord)transaction.GetObject(blockDefinitionId, OpenMode.ForRead)).Origin;
            var record = GetAssetDataXrecord(blockDefinitionId, transaction, true, OpenMode.ForWrite);
            var values = record.Data.AsArray().ToList();
            while (values.Count <= BasePointIndex) values.Add(new TypedValue(1, string.Empty));
            var c = CultureInfo.InvariantCulture;
            values[BasePointIndex] = new TypedValue(1, string.Join(",", new[] { origin.X, origin.Y, origin.Z }.Select(v => v.ToString("R", c))));
            record.Data = new ResultBuffer(values.ToArray());
        }

        /// <summary>The variant the asset instance places, known by the id its block's name ends in; null when the name ends in none.</summary>
        public static Guid? GetAssetActiveVariantByReferenceId(ObjectId<BlockReference> id)
        {
            var name = id.Use(reference => reference.Name);
            var separator = name.LastIndexOf('_');
            return separator >= 0 && Guid.TryParse(name.Substring(separator + 1), out var variant) ? variant : (Guid?)null;
        }
    }
}
