using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Main;

namespace Autodesk.Factory.Core.AssetService.Objects
{
    /// <summary>Where families are loaded from: none, the user's local folders, or the authoring library.</summary>
    public enum DataSourceType { None, Local, Authoring }

    /// <summary>The kinds of asset the browsers show (FilterV: only assets with a 2D view; DesignAssist: design-assist assets).</summary>
    [Flags]
    public enum AssetDataFilter
    {
        None = 0,
        FilterMechanical = 1,
        FilterElectrical = 2,
        FilterHVAC = 4,
        FilterPlumbing = 8,
        FilterTransportation = 16,
        FilterMiscellaneous = 32,
        FilterV = 64,
        DesignAssist = 128,
    }

    /// <summary>
    /// The asset library the product finds families in. The online library stands here as a local folder: a family is the
    /// file named by its id with extension .xml (its serialized form), its drawing file path taken from that folder; the
    /// connector classes are the .xml files of its Connectors folder.
    /// </summary>
    public class AssetDataService
    {
        public string LibraryFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Factory", "AssetLibrary");

        /// <summary>The kinds of asset the browsers show.</summary>
        public static AssetDataFilter AssetFilter { get; set; }

        /// <summary>The families loaded from the library, by id (filled by LoadDataSources).</summary>
        public IReadOnlyDictionary<Guid, Family> AssetDataSources { get; private set; } = new Dictionary<Guid, Family>();

        /// <summary>The type of the sources loaded last.</summary>
        public DataSourceType DataSourceType { get; private set; }

        /// <summary>The family with the id; null when the library has none.</summary>
        public Family SearchResult(Guid familyId)
        {
            var file = familyId == Guid.Empty ? null : Path.Combine(LibraryFolder, familyId + ".xml");
            if (file == null || !File.Exists(file)) return null;
            return FamilySerializer.Read(file, LibraryFolder);
        }

        /// <summary>The family with the id when the library holds it and its files may be written (not read-only); else null.</summary>
        public Family SearchEditableResultInLibrary(Guid familyId)
        {
            var family = SearchResult(familyId);
            return family != null && File.Exists(family.DwgFilePath) && !new FileInfo(family.DwgFilePath).IsReadOnly ? family : null;
        }

        /// <summary>The file of the connector class in the library (whether or not it is there).</summary>
        public static string GetConnectorClassFilePath(string connectorClass) =>
            Path.Combine(FactoryCore.AssetDataService.LibraryFolder, "Connectors", connectorClass + ".xml");

        /// <summary>
        /// Loads the families of the library (afresh, dropping those loaded before, with clearCache); with notifyBrowsers the
        /// browsers are told before and after, so that they keep their state across the reload.
        /// </summary>
        public void LoadDataSources(DataSourceType dataSourceType, bool clearCache, bool notifyBrowsers)
        {
            if (notifyBrowsers) FactoryCore.Messenger.NotifyColleagues("DataSourceBeforeUpdate");
            var families = clearCache ? new Dictionary<Guid, Family>() : new Dictionary<Guid, Family>(AssetDataSources.ToDictionary(p => p.Key, p => p.Value));
            if (Directory.Exists(LibraryFolder))
                foreach (var family in Directory.GetFiles(LibraryFolder, "*.xml").Select(file => FamilySerializer.Read(file, LibraryFolder)))
                    families[family.Id] = family;
            AssetDataSources = families;
            DataSourceType = dataSourceType;
            if (notifyBrowsers) FactoryCore.Messenger.NotifyColleagues("DataSourceUpdated");
        }

        /// <summary>Loads the library again from scratch (None: the sources of the type loaded last) and tells the browsers.</summary>
        public void Refresh(DataSourceType dataSourceType) =>
            LoadDataSources(dataSourceType == DataSourceType.None ? DataSourceType : dataSourceType, true, true);
    }
}
