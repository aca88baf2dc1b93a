using System.Globalization;
using System.Linq;
using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.Utils;

namespace Autodesk.Factory.AutoCAD.Core.DwgResources
{
    /// <summary>
    /// An asset block's box and pivot, and an instance's asset data: the instance keeps its block's pivot origin as its base
    /// point and, as extended info, the box (x,y,z,size x,y,z), the pivot matrix (its 16 values) and whether it lands on a
    /// surface not parallel to the drawing, separated by ';'.
    /// </summary>
    public static partial class DwgAssetIdentifier
    {
        /// <summary>The box around the block definition's entities; empty for a block without any.</summary>
        public static Rect3D GetAssetBlockBoundingBoxRect(ObjectId blockDefinitionId, Transaction transaction)
        {
            var ids = ((BlockTableRecord)transaction.GetObject(blockDefinitionId, OpenMode.ForRead)).Cast<ObjectId>().ToList();
            if (ids.Count == 0) return Rect3D.Empty;
            var box = GeometryUtils.CalculateGeometryBox(ids);
            var min = box.MinPoint;
            var size = box.MaxPoint - min;
            return new Rect3D(min.X, min.Y, min.Z, size.X, size.Y, size.Z);
        }

        /// <summary>The pivot an asset turns and is placed about: its block's base point.</summary>
        public static Matrix3D GetAssetBlockPivotMatrix(ObjectId blockDefinitionId, Transaction transaction)
        {
            var origin = ((BlockTableRecord)transaction.GetObject(blockDefinitionId, OpenMode.ForRead)).Origin;
            var pivot = Matrix3D.Identity;
            pivot.Translate(new Vector3D(origin.X, origin.Y, origin.Z));
            return pivot;
        }

        /// <summary>Writes the instance's asset data (the parameter values it had are kept).</summary>
        public static void SetAssetInstanceInfo(ObjectId id, Transaction transaction, Family family, Rect3D boundingBox, Matrix3D pivot,
            string assetName, string assetTagText, string assetTagExtText, string assetAssignedId,
            FactoryAssetInstancePropertyModel instanceProperties, bool hasNonParallelLandingSurface)
        {
            GetAssetInstanceInfo(id, transaction, out _, out _, out _, out _, out _, out _, out var parameterValues, out _, out _);
            var c = CultureInfo.InvariantCulture;
            var box = boundingBox.IsEmpty ? "" : string.Join(",", new[] { boundingBox.X, boundingBox.Y, boundingBox.Z, boundingBox.SizeX, boundingBox.SizeY, boundingBox.SizeZ }.Select(v => v.ToString("R", c)));
            var matrix = string.Join(",", new[] { pivot.M11, pivot.M12, pivot.M13, pivot.M14, pivot.M21, pivot.M22, pivot.M23, pivot.M24,
                pivot.M31, pivot.M32, pivot.M33, pivot.M34, pivot.OffsetX, pivot.OffsetY, pivot.OffsetZ, pivot.M44 }.Select(v => v.ToString("R", c)));
            var values = new[]
            {
                family.Id.ToString(), assetName, assetTagText, assetTagExtText, assetAssignedId,
                instanceProperties == null ? null : SerializableUtil.SerializeToString(instanceProperties), parameterValues,
                string.Join(",", new[] { pivot.OffsetX, pivot.OffsetY, pivot.OffsetZ }.Select(v => v.ToString("R", c))),
                string.Join(";", box, matrix, hasNonParallelLandingSurface.ToString(c)),
            };
            var reference = transaction.GetObject(id, OpenMode.ForWrite);
            GetAssetDataXrecord(reference, true).Data = new ResultBuffer(values.Select(v => new TypedValue(1, v ?? string.Empty)).ToArray());
        }
    }
}
