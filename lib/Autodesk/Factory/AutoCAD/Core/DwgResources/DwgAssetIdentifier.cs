using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.Core.DwgResources
{
    /// <summary>
    /// Asset data kept on block definitions (an asset block) and on their references (an asset instance): an xrecord
    /// FACT_ASSET_DATA in the object's extension dictionary. An instance's values are, in order: asset (family) id, asset
    /// name, tag text, tag extension text, assigned id, instance properties, parameter values, base point, extended info.
    /// </summary>
    public static partial class DwgAssetIdentifier
    {
        public const string AssetDataKey = "FACT_ASSET_DATA";

        /// <summary>The object's asset data record, opened as the object is (for write when it is to be made if missing: the
        /// object is then opened for write); null when it has none and none is to be made.</summary>
        public static Xrecord GetAssetDataXrecord(DBObject dbObject, bool createIfMissing)
        {
            var tr = dbObject.Database.TransactionManager.TopTransaction;
            if (createIfMissing && !dbObject.IsWriteEnabled) dbObject.UpgradeOpen();
            var mode = dbObject.IsWriteEnabled ? OpenMode.ForWrite : OpenMode.ForRead;
            if (dbObject.ExtensionDictionary.IsNull)
            {
                if (!createIfMissing) return null;
                dbObject.CreateExtensionDictionary();
            }
            var dictionary = (DBDictionary)tr.GetObject(dbObject.ExtensionDictionary, createIfMissing ? OpenMode.ForWrite : OpenMode.ForRead);
            if (dictionary.Contains(AssetDataKey)) return (Xrecord)tr.GetObject(dictionary.GetAt(AssetDataKey), mode);
            if (!createIfMissing) return null;
            var record = new Xrecord();
            dictionary.SetAt(AssetDataKey, record);
            tr.AddNewlyCreatedDBObject(record, true);
            return record;
        }

        public static bool IsAssetBlockTableRecord(BlockTableRecord blockTableRecord) => GetAssetDataXrecord(blockTableRecord, false) != null;

        /// <summary>Whether any block definition of the drawing is an asset block.</summary>
        public static bool ContainAnyAssetBlock(Database database)
        {
            using (var tr = database.TransactionManager.StartTransaction())
                return ((BlockTable)tr.GetObject(database.BlockTableId, OpenMode.ForRead)).Cast<ObjectId>()
                    .Any(id => IsAssetBlockTableRecord((BlockTableRecord)tr.GetObject(id, OpenMode.ForRead)));
        }

        public static bool IsAssetInstance(DBObject dbObject) => dbObject is BlockReference && GetAssetDataXrecord(dbObject, false) != null;

        public static bool IsAssetInstance(this ObjectId id)
        {
            if (id.IsNull || id.IsErased) return false;
            using (var tr = id.Database.TransactionManager.StartTransaction())
                return IsAssetInstance(tr.GetObject(id, OpenMode.ForRead));
        }

        /// <summary>The asset (family) id of an asset instance, kept as text in its asset data; Guid.Empty for anything else.</summary>
        public static Guid GetAssetFamilyById(ObjectId id)
        {
            if (!IsAssetInstance(id)) return Guid.Empty;
            using (var tr = id.Database.TransactionManager.StartTransaction())
                return Guid.TryParse(GetAssetDataXrecord(tr.GetObject(id, OpenMode.ForRead), false).Data.AsArray().FirstOrDefault().Value as string, out var family) ? family : Guid.Empty;
        }

        public static void GetAssetInstanceInfo(ObjectId id, Transaction transaction, out string assetId, out string assetName,
            out string assetTagText, out string assetTagExtText, out string assetAssignedId, out string instanceProperties,
            out string parameterValues, out string basePoint, out string extendedInfo)
        {
            var record = GetAssetDataXrecord(transaction.GetObject(id, OpenMode.ForRead), false);
            var v = (record?.Data.AsArray().Select(t => t.Value as string) ?? Enumerable.Empty<string>()).Concat(Enumerable.Repeat<string>(null, 9)).ToArray();
            assetId = v[0]; assetName = v[1]; assetTagText = v[2]; assetTagExtText = v[3]; assetAssignedId = v[4];
            instanceProperties = v[5]; parameterValues = v[6]; basePoint = v[7]; extendedInfo = v[8];
        }
    }
}
