using System.Linq;
using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.Common.Dwg;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.DwgUtils;
using Autodesk.Factory.FactoryHost;
using Autodesk.Factory.Utils;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    public partial class AutoCADFactoryDataModelUtility
    {
        /// <summary>The place of the instance properties among an instance's asset data values.</summary>
        const int InstancePropertiesIndex = 5;

        /// <summary>Adds the property to the instance's group (made when missing), in place of one of the same name; anything that is no asset instance is left alone.</summary>
        public void AddAssetInstanceProperty(object assetReference, string groupName, Property property)
        {
            ObjectId id = GetObjectId(assetReference);
            if (!id.IsAssetInstance())
                return;
            AssetInstanceDataMigrator.EnsureAssetInstanceSchemaIsUpToDate(id);
            using (Transaction transaction = id.Database.TransactionManager.StartTransaction())
            {
                Xrecord record = DwgAssetIdentifier.GetAssetDataXrecord(transaction.GetObject(id, OpenMode.ForWrite), false);
                TypedValue[] values = record.Data.AsArray();
                var model = SerializableUtil.DeserializeFromString<FactoryAssetInstancePropertyModel>((string)values[InstancePropertiesIndex].Value);
                PropertyGroup group = model.InstancePropertyGroups.FirstOrDefault(g => g.Name == groupName);
                if (group == null)
                    model.InstancePropertyGroups.Add(group = new PropertyGroup { Name = groupName });
                group.Properties.RemoveAll(p => p.InvariantName == property.InvariantName);
                group.AddProperty(property);
                values[InstancePropertiesIndex] = new TypedValue(1, SerializableUtil.SerializeToString(model));
                record.Data = new ResultBuffer(values);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Copies the entities of the source drawing's model space (its asset instances with their blocks) into the target
        /// drawing's model space, each moved by the transform; the transform's move is in centimetres, turned into the
        /// target's units.
        /// </summary>
        public void CopyAssetInstances(object sourceLayout, object targetLayout, Matrix3D transform)
        {
            var source = (Database)sourceLayout;
            var target = (Database)targetLayout;
            double factor = DatabaseUtilities.GetUnitsConversionFactor(target);
            var matrix = new Matrix3d(new[]
            {
                transform.M11, transform.M21, transform.M31, transform.OffsetX / factor,
                transform.M12, transform.M22, transform.M32, transform.OffsetY / factor,
                transform.M13, transform.M23, transform.M33, transform.OffsetZ / factor,
                transform.M14, transform.M24, transform.M34, transform.M44,
            });

            var sourceIds = new ObjectIdCollection();
            using (Transaction transaction = source.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(source), OpenMode.ForRead))
                    sourceIds.Add(id);
                transaction.Commit();
            }
            if (sourceIds.Count == 0)
                return;

            var mapping = new IdMapping();
            source.WblockCloneObjects(sourceIds, SymbolUtilityServices.GetBlockModelSpaceId(target), mapping, DuplicateRecordCloning.Ignore, false);
            using (Transaction transaction = target.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in sourceIds)
                    ((Entity)transaction.GetObject(mapping[id].Value, OpenMode.ForWrite)).TransformBy(matrix);
                transaction.Commit();
            }
        }

        /// <summary>Brings the asset data of each asset instance of the drawing's model space up to date.</summary>
        public void EnsureLayoutDocumentFactoryDataModelSchemaIsUpToDate(object cadLayout)
        {
            var database = (Database)cadLayout;
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForRead))
                    AssetInstanceDataMigrator.EnsureAssetInstanceSchemaIsUpToDate(id);
                transaction.Commit();
            }
        }
    }

    /// <summary>
    /// The data-model handler's copying of asset instances, which takes WPF's 3D matrix: kept out of the handler's
    /// interface, so that the handler's class loads where WPF doesn't run.
    /// </summary>
    public static class FactoryDataModelHandlerExtensions
    {
        public static void CopyAssetInstances(this IFactoryDataModelUtility handler, object sourceLayout, object targetLayout, Matrix3D transform) =>
            ((AutoCADFactoryDataModelUtility)handler).CopyAssetInstances(sourceLayout, targetLayout, transform);
    }
}
