using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Web.Storage.CaaS;

namespace Autodesk.Factory.Core.AssetService.Adapters
{
    /// <summary>
    /// The online library's adapter for the assets a user publishes to it (the publishing service: the online library's
    /// local folder). A family there is shared when it was published for every user of the application.
    /// </summary>
    public class CloudAssetDataAdapter : ServerAssetDataAdapter
    {
        /// <summary>Whether the family was published to every user (its .xml's publish options say App); false when it isn't in the library.</summary>
        public bool IsShared(ServerFamily family)
        {
            string file = Path.Combine(LibraryFolder, family.Id + ".xml");
            if (!File.Exists(file))
                return false;

            string availability = XDocument.Load(file).Root.Element("PublishOptions")?.Element("Availability")?.Value;
            return string.Equals(availability, CaasAvailabilityType.App.ToString(), StringComparison.Ordinal);
        }
    }

    /// <summary>
    /// A library of the user's own folders: a category is a local folder, an asset a folder in it named after the asset,
    /// holding its files and its family as Family.xml.
    /// </summary>
    public class LocalFileSystemAssetDataAdapter : AssetDataAdapter
    {
        /// <summary>No one folder holds the families: each lies in its asset's folder.</summary>
        public override string LibraryFolder => null;

        public override string GetCategoryLocalPath(string categoryPath) => categoryPath ?? string.Empty;

        public override string GetFamilyFilePath(Family family, string familyFolder) => Path.Combine(familyFolder, "Family.xml");
    }
}
