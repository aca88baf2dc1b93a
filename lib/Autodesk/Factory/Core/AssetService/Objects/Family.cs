using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Factory.Utils;

namespace Autodesk.Factory.Core.AssetService.Objects
{
    /// <summary>A form of an asset family, known by its id (the id ends the names of its blocks).</summary>
    public partial class Variant
    {
        public string VariantName { get; set; }
        public Guid ID { get; set; }
    }

    /// <summary>An asset family of the library: its drawing file (holding the blocks of its variants) and its variants.</summary>
    public partial class Family
    {
        public Guid Id { get; set; }
        public string DisplayName { get; set; }
        public string DwgFilePath { get; set; }
        /// <summary>The family's 3D view file (shown in the preview).</summary>
        public string DwfFilePath { get; set; }
        /// <summary>The family's component file: its 3D model, or an asset chain's style.</summary>
        public string ComponentFilePath { get; set; }
        /// <summary>Whether the family is an asset chain (segments laid along a path) rather than a single block.</summary>
        public bool IsAssetChain { get; set; }
        public List<Variant> Variants { get; set; } = new List<Variant>();

        public bool HasVariants => Variants.Count > 1;

        /// <summary>
        /// Readies the family's properties for evaluation on its instances. An instance keeps its evaluated results in its
        /// own property model, and the family holds no expressions of its own here: there is nothing to prepare.
        /// </summary>
        public void InitPropertiesEvaluator()
        {
        }
    }

    /// <summary>Reads a family from the folder of one asset (the family's .xml file in it).</summary>
    public static class FamilySerializer
    {
        /// <summary>The family the folder's .xml file holds, its files taken from the folder; null when the folder holds none.</summary>
        public static Family CreateFromDirectory(string assetFolder)
        {
            var file = Directory.Exists(assetFolder) ? Directory.GetFiles(assetFolder, "*.xml").OrderBy(f => f, StringComparer.OrdinalIgnoreCase).FirstOrDefault() : null;
            return file == null ? null : Read(file, assetFolder);
        }

        internal static Family Read(string file, string folder)
        {
            var family = SerializableUtil.DeserializeFromString<Family>(File.ReadAllText(file));
            family.DwgFilePath = Path.Combine(folder, family.DwgFilePath ?? "");
            family.DwfFilePath = Path.Combine(folder, family.DwfFilePath ?? "");
            family.ComponentFilePath = Path.Combine(folder, family.ComponentFilePath ?? "");
            return family;
        }
    }

    /// <summary>The asset being placed or replaced: its family, the active variant, and whether it lands on a surface not parallel to the drawing.</summary>
    public class AssetInstanceContext
    {
        public Family AssetFamily { get; set; }
        public string ActiveAssetVariant { get; set; }
        public bool HasNonParallelLandingSurface { get; set; }
    }
}
