using System;
using System.IO;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Utils;

namespace Autodesk.Factory.Core.AssetService.Services
{
    /// <summary>
    /// The asset library the product finds families in. The online library stands here as a local folder: a family is the
    /// file named by its id with extension .xml (its serialized form), its drawing file path taken from that folder.
    /// </summary>
    public class AssetDataService
    {
        public string LibraryFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Factory", "AssetLibrary");

        /// <summary>The family with the id; null when the library has none.</summary>
        public Family SearchResult(string familyId)
        {
            var file = string.IsNullOrEmpty(familyId) ? null : Path.Combine(LibraryFolder, familyId + ".xml");
            if (file == null || !File.Exists(file)) return null;
            var family = SerializableUtil.DeserializeFromString<Family>(File.ReadAllText(file));
            family.DwgFilePath = Path.Combine(LibraryFolder, family.DwgFilePath ?? "");
            return family;
        }
    }
}
