using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Factory.Core.AssetPublish.Objects;
using Autodesk.Factory.Core.AssetService.Adapters;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Utils;
using Autodesk.Factory.Web.Storage.IO;

namespace Autodesk.Factory.Core.AssetService.Managers
{
    /// <summary>
    /// A library that assets are published to, reached through its data adapter. An asset comes built in a folder of its
    /// own (its family's .xml file and the files it names); published, its family is the file the adapter names ("id.xml" at
    /// the top of the library folder, or a local folder's asset's Family.xml), and its drawing, 3D view and component files lie in the family's folder: a new one's named after the asset in
    /// its category's folder.
    /// </summary>
    public class AssetDataSource
    {
        public AssetDataSource(AssetDataAdapter dataAdapter)
        {
            DataAdapter = dataAdapter;
        }

        public AssetDataAdapter DataAdapter { get; }

        /// <summary>
        /// Throws when the asset can't be published: a new one needs its folder in the category (made when missing) to take
        /// files; a new version of a family needs the family's files not read-only.
        /// </summary>
        public void CheckPublishDirectoryAccess(Family originalFamily, string assetName, string categoryLocalPath)
        {
            if (originalFamily != null)
            {
                foreach (string file in new[] { originalFamily.DwgFilePath, originalFamily.DwfFilePath, originalFamily.ComponentFilePath })
                    if (File.Exists(file) && new FileInfo(file).IsReadOnly)
                        throw new UnauthorizedAccessException("The asset's file may not be written: " + file);
                return;
            }

            string folder = Path.Combine(categoryLocalPath, assetName);
            Directory.CreateDirectory(folder);
            string probe = Path.Combine(folder, Guid.NewGuid() + ".tmp");
            File.WriteAllText(probe, string.Empty);
            File.Delete(probe);
        }

        /// <summary>Publishes the asset built in the folder as a new family of the category, under the name; false when the folder holds no asset.</summary>
        public bool PublishAsset(string assetName, string assetFolder, string categoryPath, PublishOptions options, PublishProcessArg processArg)
        {
            Family family = FamilySerializer.CreateFromDirectory(assetFolder);
            if (family == null)
                return false;

            family.Id = Guid.NewGuid();
            family.DisplayName = assetName;
            Write(family, Path.Combine(DataAdapter.GetCategoryLocalPath(categoryPath), assetName), options);
            return true;
        }

        /// <summary>
        /// Publishes the asset built in the folder as the family's new version: the family keeps its id, its files are
        /// replaced in its folder, and it takes the asset's name unless keepOriginalName; false when the folder holds no asset.
        /// </summary>
        public bool RepublishAsset(Family originalFamily, string assetFolder, PublishOptions options, PublishProcessArg processArg, bool keepOriginalName)
        {
            Family family = FamilySerializer.CreateFromDirectory(assetFolder);
            if (family == null)
                return false;

            family.Id = originalFamily.Id;
            if (keepOriginalName)
                family.DisplayName = originalFamily.DisplayName;
            Write(family, Path.GetDirectoryName(originalFamily.DwgFilePath), options);
            return true;
        }

        /// <summary>The library's top category (its whole folder).</summary>
        public Category RootCategory => new Category(this, DataAdapter.GetCategoryLocalPath(string.Empty));

        /// <summary>
        /// Copies the family's files into its folder and writes its .xml (with the options it is published with) where the
        /// adapter keeps it (the library's "id.xml"); the files it names are relative to that .xml's folder.
        /// </summary>
        void Write(Family family, string familyFolder, PublishOptions options)
        {
            string familyFile = DataAdapter.GetFamilyFilePath(family, familyFolder);
            string libraryFolder = Path.GetDirectoryName(familyFile);
            Directory.CreateDirectory(familyFolder);
            Directory.CreateDirectory(libraryFolder);
            family.DwgFilePath = Copy(family.DwgFilePath, familyFolder, libraryFolder);
            family.DwfFilePath = Copy(family.DwfFilePath, familyFolder, libraryFolder);
            family.ComponentFilePath = Copy(family.ComponentFilePath, familyFolder, libraryFolder);

            XDocument document = XDocument.Parse(SerializableUtil.SerializeToString(family));
            if (options != null)
                document.Root.Add(new XElement("PublishOptions",
                    new XElement("Availability", options.Availability),
                    new XElement("ConnectorClassPath", options.ConnectorClassPath),
                    options.ProductVersions?.Select(version => new XElement("ProductVersion", version)),
                    Properties("IndexedProperty", options.IndexedProperties),
                    Properties("NonIndexedProperty", options.NonIndexedProperties)));
            document.Save(familyFile);
        }

        static IEnumerable<XElement> Properties(string name, IEnumerable<FamilyProperty> properties) =>
            properties?.Select(p => new XElement(name,
                new XElement("Name", p.Name), new XElement("Value", p.Value), new XElement("ExpressionResult", p.ExpressionResult)));

        /// <summary>The file copied into the family's folder, as the family's .xml names it (from the library folder); null when there is none.</summary>
        static string Copy(string file, string familyFolder, string libraryFolder)
        {
            if (!File.Exists(file))
                return null;

            string target = Path.GetFullPath(Path.Combine(familyFolder, Path.GetFileName(file)));
            if (!string.Equals(Path.GetFullPath(file), target, StringComparison.OrdinalIgnoreCase))
                File.Copy(file, target, true);
            var relative = new Uri(Path.GetFullPath(libraryFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar).MakeRelativeUri(new Uri(target));
            return Uri.UnescapeDataString(relative.ToString()).Replace('/', Path.DirectorySeparatorChar);
        }
    }
}
