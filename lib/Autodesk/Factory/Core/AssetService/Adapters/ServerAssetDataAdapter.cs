using System.IO;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Main;

namespace Autodesk.Factory.Core.AssetService.Adapters
{
    /// <summary>How a data source reaches its library: the folder that holds its families, and its categories' folders.</summary>
    public abstract class AssetDataAdapter
    {
        /// <summary>The folder holding the library's families, one "id.xml" file each.</summary>
        public abstract string LibraryFolder { get; }

        /// <summary>The local folder of a category of the library.</summary>
        public abstract string GetCategoryLocalPath(string categoryPath);

        /// <summary>The file a published family is written to: "id.xml" in the library folder.</summary>
        public virtual string GetFamilyFilePath(Family family, string familyFolder) => Path.Combine(LibraryFolder, family.Id + ".xml");
    }

    /// <summary>
    /// The publishing service's adapter. The service is a local folder, that of the online asset library (the asset data
    /// service's); a category of the service is a folder under it.
    /// </summary>
    public class ServerAssetDataAdapter : AssetDataAdapter
    {
        public override string LibraryFolder => FactoryCore.AssetDataService.LibraryFolder;

        public override string GetCategoryLocalPath(string categoryPath) => Path.Combine(LibraryFolder, categoryPath ?? string.Empty);
    }
}
