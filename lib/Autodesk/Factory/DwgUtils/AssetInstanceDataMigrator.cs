using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.Utils;

namespace Autodesk.Factory.DwgUtils
{
    /// <summary>
    /// Brings the asset data of instances made before instance properties were kept up to date: an instance without a
    /// property model gets one, its tag results taken from the tag texts the instance kept.
    /// </summary>
    public static class AssetInstanceDataMigrator
    {
        const int TagText = 2, TagExtText = 3, InstanceProperties = 5;

        public static void EnsureAssetInstanceSchemaIsUpToDate(ObjectId id)
        {
            if (!id.IsAssetInstance()) return;
            using (var tr = id.Database.TransactionManager.StartTransaction())
            {
                var record = DwgAssetIdentifier.GetAssetDataXrecord(tr.GetObject(id, OpenMode.ForRead), false);
                var values = record.Data.AsArray();
                if (values.Length > InstanceProperties && !string.IsNullOrEmpty(values[InstanceProperties].Value as string)) return;
                var model = FactoryAssetInstancePropertyModel.Create();
                model.AssetTagResult = values.Length > TagText ? values[TagText].Value as string : null;
                model.AssetTagExtResult = values.Length > TagExtText ? values[TagExtText].Value as string : null;
                var updated = new TypedValue[System.Math.Max(values.Length, InstanceProperties + 1)];
                for (int i = 0; i < updated.Length; i++) updated[i] = i < values.Length ? values[i] : new TypedValue(1, string.Empty);
                updated[InstanceProperties] = new TypedValue(1, SerializableUtil.SerializeToString(model));
                record.UpgradeOpen();
                record.Data = new ResultBuffer(updated);
                tr.Commit();
            }
        }
    }
}
