using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Factory.Core.Main;

namespace Autodesk.Factory.Core.AssetService.Objects
{
    public partial class Family
    {
        /// <summary>The family's variant of the name; null when it has none.</summary>
        public Variant GetVariantWithName(string variantName) => Variants.FirstOrDefault(v => v.VariantName == variantName);
    }

    /// <summary>Lookups in the families loaded from the library (<see cref="AssetDataService.AssetDataSources"/>).</summary>
    public static class AssetDataSourcesExtensions
    {
        /// <summary>Loads the library's families of the source type again into the asset data service these sources are of.</summary>
        public static void LoadDataSources(this IReadOnlyDictionary<Guid, Family> sources, DataSourceType dataSourceType) =>
            FactoryCore.AssetDataService.LoadDataSources(dataSourceType, false, false);

        /// <summary>The loaded family of the name; null when none is loaded.</summary>
        public static Family GetFamilyByName(this IReadOnlyDictionary<Guid, Family> sources, string familyName) =>
            sources.Values.FirstOrDefault(f => f.Name == familyName);
    }
}
