using System;
using System.IO;
using System.Linq;
using Autodesk.Factory.Core.AssetService.Managers;

namespace Autodesk.Factory.Core.AssetService.Objects
{
    /// <summary>A category of a data source's library: a folder, holding the folders of its families and of its subcategories.</summary>
    public class Category
    {
        public Category(AssetDataSource dataSource, string folder)
        {
            DataSource = dataSource;
            Folder = folder;
        }

        public AssetDataSource DataSource { get; }

        public string Folder { get; }

        /// <summary>
        /// The library's family of that name (case ignored) whose files lie in this category or below, and the category
        /// holding it (its family folder's parent); null (and no category) when there is none.
        /// </summary>
        public Family GetFamilyByName(string name, out Category category)
        {
            category = null;
            string libraryFolder = DataSource.DataAdapter.LibraryFolder;
            if (string.IsNullOrEmpty(libraryFolder) || !Directory.Exists(libraryFolder))
                return null;

            string root = Path.GetFullPath(Folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            Family family = Directory.GetFiles(libraryFolder, "*.xml")
                .Select(file => FamilySerializer.Read(file, libraryFolder))
                .FirstOrDefault(f => string.Equals(f.DisplayName, name, StringComparison.OrdinalIgnoreCase)
                    && Path.GetFullPath(f.DwgFilePath).StartsWith(root, StringComparison.OrdinalIgnoreCase));
            if (family != null)
                category = new Category(DataSource, Path.GetDirectoryName(Path.GetDirectoryName(Path.GetFullPath(family.DwgFilePath))));
            return family;
        }
    }
}
