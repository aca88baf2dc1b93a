using System.Collections.Generic;

namespace Autodesk.Factory.Core.AssetService.Objects
{
    /// <summary>A form of an asset family, numbered within it (the number ends the names of its blocks).</summary>
    public class Variant
    {
        public string VariantName { get; set; }
        public int ID { get; set; }
    }

    /// <summary>An asset family of the library: its drawing file (holding the blocks of its variants) and its variants.</summary>
    public class Family
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string DwgFilePath { get; set; }
        public List<Variant> Variants { get; set; } = new List<Variant>();

        /// <summary>
        /// Readies the family's properties for evaluation on its instances. An instance keeps its evaluated results in its
        /// own property model, and the family holds no expressions of its own here: there is nothing to prepare.
        /// </summary>
        public void InitPropertiesEvaluator()
        {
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
