using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Settings;
using Autodesk.Factory.Utils;

namespace Autodesk.Factory.DwgUtils
{
    /// <summary>Asset references placed in a drawing, the block an asset's variant is named, the drawing an asset came in, its connectors.</summary>
    public static partial class AssetUtils
    {
        /// <summary>Appends the reference to the drawing's current space, with the attributes its block defines.</summary>
        public static ObjectId AddBlockReference(Database database, BlockReference reference, Transaction transaction)
        {
            var space = (BlockTableRecord)transaction.GetObject(database.CurrentSpaceId, OpenMode.ForWrite);
            var id = space.AppendEntity(reference);
            transaction.AddNewlyCreatedDBObject(reference, true);
            UpdateDescriptorAttributeReferences(transaction, reference);
            return id;
        }

        /// <summary>
        /// The name of the block of the asset's active variant in the family's drawing: the drawing's name, then '_' and the
        /// variant's id (the first variant's when none is active); the drawing's name alone for a family without variants.
        /// </summary>
        public static string ComposeForBlockName(AssetInstanceContext context)
        {
            var family = context.AssetFamily;
            var name = Path.GetFileNameWithoutExtension(family.DwgFilePath);
            var variant = family.Variants.FirstOrDefault(v => v.VariantName == context.ActiveAssetVariant) ?? family.Variants.FirstOrDefault();
            return variant == null ? name : name + "_" + variant.ID;
        }

        /// <summary>Whether the asset's drawing was made by the mechanical design program: none of its blocks carries asset data.</summary>
        public static bool IsInventorDWG(string dwgFilePath)
        {
            using (var database = new Database(false, true))
            {
                database.ReadDwgFile(dwgFilePath, FileOpenMode.OpenForReadAndAllShare, false, null);
                return !DwgAssetIdentifier.ContainAnyAssetBlock(database);
            }
        }

        /// <summary>
        /// Whether the family's 2D drawing is one its author picked: the family was made in the mechanical design program
        /// (its component file is a part or assembly of that program), yet its drawing holds asset blocks of its own.
        /// </summary>
        public static bool IsUserSelected2D(Family family) =>
            new[] { ".ipt", ".iam" }.Contains(Path.GetExtension(family.ComponentFilePath ?? ""), StringComparer.OrdinalIgnoreCase)
            && !IsInventorDWG(family.DwgFilePath);

        /// <summary>The connectors' transforms kept on an asset block (as XML text): each the 16 values of its matrix.</summary>
        public static double[][] DeserializeConnectorsTransformation(string serialized) => SerializableUtil.DeserializeFromString<double[][]>(serialized);

        /// <summary>The annotation text height of the settings (millimetres in a metric drawing, inches else) in the drawing's units.</summary>
        public static double GetAnnotationTextHeightInDatabaseInsunits(this Database database)
        {
            var settings = AnnotationSettings.CurrentSettings;
            return settings.AnnotationFontHeightValue *
                UnitsConverter.GetConversionFactor(settings.IsMetric ? UnitsValue.Millimeters : UnitsValue.Inches, database.GetInsunits());
        }
    }
}
