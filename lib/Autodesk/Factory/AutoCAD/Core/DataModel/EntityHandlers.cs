using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.Core.Data.AssetService.Objects;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.Core.DataModel;
using Autodesk.Factory.Utils;

namespace Autodesk.Factory.AutoCAD.Core.DataModel
{
    /// <summary>The layers of a drawing as the factory data model keeps them: name and colour.</summary>
    public class LayerHandler : IEntityHandler
    {
        public FactoryLayerModel GetLayerModel(LayerTableRecord layer)
        {
            var color = layer.Color;
            return new FactoryLayerModel
            {
                LayerName = layer.Name,
                LayerColor = new FactoryLayerColor { Red = color.Red, Green = color.Green, Blue = color.Blue },
            };
        }

        /// <summary>Gives the layer (open for write) the model's colour; a model without a colour leaves it as it is.</summary>
        public void UpdateLayer(LayerTableRecord layer, FactoryLayerModel layerModel)
        {
            var color = layerModel.LayerColor;
            if (color != null)
                layer.Color = Color.FromRgb(color.Red, color.Green, color.Blue);
        }
    }

    /// <summary>The asset instances (asset block references) of a drawing as the factory data model keeps them.</summary>
    public class AssetInstanceHandler : IEntityHandler
    {
        /// <summary>The instance's model, its properties read from its asset data; null when the reference is no asset instance.</summary>
        public FactoryAssetInstanceModel GetAssetInstanceModel(Transaction transaction, BlockReference reference)
        {
            if (!DwgAssetIdentifier.IsAssetInstance(reference))
                return null;

            DwgAssetIdentifier.GetAssetInstanceInfo(reference.ObjectId, transaction, out var assetId, out _, out _, out _, out var assignedId,
                out var instanceProperties, out var parameterValues, out _, out _);
            var position = reference.Position;
            var model = new FactoryAssetInstanceModel
            {
                NativeObject = reference.ObjectId,
                EntityId = assignedId,
                LayerName = reference.Layer,
                Visible = reference.Visible,
                Position = string.Join(",", new[] { position.X, position.Y, position.Z }.Select(v => v.ToString("R", CultureInfo.InvariantCulture))),
            };
            model.Recipe.AssetID = assetId;
            if (!string.IsNullOrEmpty(instanceProperties))
                model.InstanceProperties = SerializableUtil.DeserializeFromString<FactoryAssetInstancePropertyModel>(instanceProperties);
            // The key parameter values are kept as the XML of their list.
            if (!string.IsNullOrEmpty(parameterValues))
                model.KeyParameterList = SerializableUtil.DeserializeFromString<List<AssetKeyParameter>>(parameterValues);
            return model;
        }
    }

    /// <summary>The layouts placed in a layout (external references to their drawings).</summary>
    public class SublayoutInstanceHandler : IEntityHandler
    {
    }

    /// <summary>The point clouds attached to a layout.</summary>
    public class PointCloudHandler : IEntityHandler
    {
    }

    /// <summary>The drawings laid under a layout.</summary>
    public class DWGUnderlayHandler : IEntityHandler
    {
    }

    /// <summary>The floor of a layout.</summary>
    public class FloorHandler : IEntityHandler
    {
    }
}
