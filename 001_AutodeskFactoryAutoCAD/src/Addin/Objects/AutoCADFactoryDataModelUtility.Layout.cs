using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.DwgUtils;
using Autodesk.Factory.Utils;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    public partial class AutoCADFactoryDataModelUtility
    {
        /// <summary>The place of the key parameter values among an instance's asset data values.</summary>
        const int ParameterValuesIndex = 6;

        /// <summary>
        /// Brings the drawing's asset instances up to the layout's: an instance of the model space with the model's id is
        /// moved, put on its layer, shown or hidden, given its key parameters, and its properties set (each in place of the
        /// one of that name in its group); an id the drawing doesn't have is placed as a new instance of its asset from the
        /// library. An asset the library doesn't have stops the update.
        /// </summary>
        void UpdateAssetInstances(Transaction transaction, Database database, FactoryLayoutModel layout)
        {
            var modelSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForRead);
            var instances = new Dictionary<string, ObjectId>();
            foreach (ObjectId id in modelSpace)
            {
                if (!(transaction.GetObject(id, OpenMode.ForRead) is BlockReference reference) || !DwgAssetIdentifier.IsAssetInstance(reference))
                    continue;
                DwgAssetIdentifier.GetAssetInstanceInfo(id, transaction, out _, out _, out _, out _, out string assignedId, out _, out _, out _, out _);
                if (!string.IsNullOrEmpty(assignedId) && !instances.ContainsKey(assignedId))
                    instances.Add(assignedId, id);
            }

            foreach (FactoryAssetInstanceModel instanceModel in layout.AssetInstanceList)
            {
                ObjectId id;
                if (string.IsNullOrEmpty(instanceModel.EntityId) || !instances.TryGetValue(instanceModel.EntityId, out id))
                    id = PlaceAssetInstance(transaction, database, instanceModel);
                UpdateAssetInstance(transaction, database, id, instanceModel);
            }
        }

        /// <summary>A new reference of the block of the instance's asset (loaded from the asset's drawing), with the asset's data and the instance's id.</summary>
        static ObjectId PlaceAssetInstance(Transaction transaction, Database database, FactoryAssetInstanceModel instanceModel)
        {
            Family family = Guid.TryParse(instanceModel.Recipe.AssetID, out Guid familyId) ? FactoryCore.AssetDataService.SearchResult(familyId) : null;
            if (family == null)
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "The asset {0} is not in the asset library.", instanceModel.Recipe.AssetID));
            var context = new AssetInstanceContext { AssetFamily = family };
            ObjectId blockId = AssetUtils.GetBlockDefFromFile(database, family.DwgFilePath, AssetUtils.ComposeForBlockName(context), context, transaction);
            ObjectId id = AssetUtils.AddBlockReference(database, new BlockReference(Point3d.Origin, blockId), transaction);

            Point3d origin = ((BlockTableRecord)transaction.GetObject(blockId, OpenMode.ForRead)).Origin;
            var c = CultureInfo.InvariantCulture;
            var values = new[]
            {
                family.Id.ToString(), family.DisplayName, string.Empty, string.Empty, instanceModel.EntityId ?? Guid.NewGuid().ToString(),
                SerializableUtil.SerializeToString(FactoryAssetInstancePropertyModel.Create()), string.Empty,
                string.Join(",", new[] { origin.X, origin.Y, origin.Z }.Select(v => v.ToString("R", c))), string.Empty,
            };
            DwgAssetIdentifier.GetAssetDataXrecord(transaction.GetObject(id, OpenMode.ForWrite), true).Data =
                new ResultBuffer(values.Select(v => new TypedValue(1, v)).ToArray());
            return id;
        }

        /// <summary>Gives the instance the model's position, layer, visibility, key parameters and properties.</summary>
        static void UpdateAssetInstance(Transaction transaction, Database database, ObjectId id, FactoryAssetInstanceModel instanceModel)
        {
            var reference = (BlockReference)transaction.GetObject(id, OpenMode.ForWrite);
            if (!string.IsNullOrEmpty(instanceModel.Position))
            {
                double[] coordinates = instanceModel.Position.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                reference.Position = new Point3d(coordinates[0], coordinates[1], coordinates.Length > 2 ? coordinates[2] : 0);
            }
            if (!string.IsNullOrEmpty(instanceModel.LayerName))
                reference.LayerId = LayerUtilities.GetOrCreateLayerByName(database, instanceModel.LayerName);
            reference.Visible = instanceModel.Visible;

            Xrecord record = DwgAssetIdentifier.GetAssetDataXrecord(reference, true);
            TypedValue[] values = record.Data.AsArray();
            var properties = string.IsNullOrEmpty(values[InstancePropertiesIndex].Value as string)
                ? FactoryAssetInstancePropertyModel.Create()
                : SerializableUtil.DeserializeFromString<FactoryAssetInstancePropertyModel>((string)values[InstancePropertiesIndex].Value);
            foreach (PropertyGroup groupModel in instanceModel.InstanceProperties.InstancePropertyGroups)
            {
                PropertyGroup group = properties.InstancePropertyGroups.FirstOrDefault(g => g.Name == groupModel.Name);
                if (group == null)
                    properties.InstancePropertyGroups.Add(group = new PropertyGroup { Name = groupModel.Name });
                foreach (Property property in groupModel.Properties)
                {
                    group.Properties.RemoveAll(p => p.InvariantName == property.InvariantName);
                    group.AddProperty(property);
                }
            }
            values[InstancePropertiesIndex] = new TypedValue(1, SerializableUtil.SerializeToString(properties));
            values[ParameterValuesIndex] = new TypedValue(1, SerializableUtil.SerializeToString(instanceModel.KeyParameterList));
            record.Data = new ResultBuffer(values);
        }
    }
}
