using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Utils;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

namespace Autodesk.Factory.Core.AssetUpdate.ViewModels
{
    /// <summary>
    /// Updating a drawing's assets to their library families: the asset instances of its model space (and, with
    /// IncludeSublayouts, of the layouts referenced in it) whose block differs from the block of the same name in their
    /// family's drawing, by family. A block's version is the MD5 of the asset data it carries and its xdata (as the asset
    /// builder counts an asset's version); a family whose blocks carry no asset data counts as up to date. Updating
    /// redefines each such block in its drawing from the family's drawing.
    /// </summary>
    public class RefreshAssetsViewModel : ObservableObject
    {
        /// <summary>How the last update went.</summary>
        public enum StatusEnum { None, Success, Fail }

        readonly Database m_database;
        readonly List<List<object>> m_highlighted = new List<List<object>>();
        bool m_includeSublayouts;
        StatusEnum m_status;

        public RefreshAssetsViewModel(Database database)
        {
            m_database = database;
            Collect();
        }

        /// <summary>Whether the dialog is shown in the CAD program (its update then runs through DoUpdate).</summary>
        public bool IsAutoCAD { get; set; }

        /// <summary>Runs the update the host's way (it then calls OnExecute).</summary>
        public Action DoUpdate { get; set; }

        public Action DoHelp { get; set; }

        /// <summary>Highlights (true) or unhighlights the objects at the paths given: each the ids from the drawing down to an instance.</summary>
        public Action<bool, IEnumerable<List<object>>> DoHighlight { get; set; }

        /// <summary>The families with instances out of date.</summary>
        public ObservableCollection<RefreshAssetsFamilyViewModel> AssetFamilies { get; } = new ObservableCollection<RefreshAssetsFamilyViewModel>();

        /// <summary>Whether the instances of the layouts referenced in the drawing are updated too; setting it collects them again.</summary>
        public bool IncludeSublayouts
        {
            get { return m_includeSublayouts; }
            set { m_includeSublayouts = value; Collect(); OnPropertyChanged(nameof(IncludeSublayouts)); }
        }

        public StatusEnum Status
        {
            get { return m_status; }
            set { m_status = value; OnPropertyChanged(nameof(Status)); }
        }

        /// <summary>Whether no instance is out of date.</summary>
        public bool IsUpToDate() => AssetFamilies.Count == 0;

        /// <summary>Runs the update: through DoUpdate in the CAD program, else directly.</summary>
        public void Update()
        {
            if (IsAutoCAD && DoUpdate != null)
                DoUpdate();
            else
                OnExecute();
        }

        /// <summary>
        /// Redefines, in its drawing, the block of each instance not yet updated of the families to update, from the family's
        /// drawing; each instance is marked updated or not. Status is Success when every one was updated, else Fail.
        /// </summary>
        public void OnExecute()
        {
            bool success = true;
            foreach (RefreshAssetsFamilyViewModel family in AssetFamilies.Where(f => f.ToUpdate))
            {
                using (var familyDatabase = new Database(false, true))
                {
                    familyDatabase.ReadDwgFile(family.Family.DwgFilePath, FileOpenMode.OpenForReadAndAllShare, true, null);
                    foreach (var block in family.Instances.Where(i => !i.IsUpdateSuccessful).GroupBy(i => Tuple.Create(i.Database, i.BlockName)).ToList())
                    {
                        bool updated = Redefine(familyDatabase, block.Key.Item1, block.Key.Item2);
                        foreach (AssetInstance instance in block)
                            instance.Status = updated ? AssetInstance.StatusEnum.AssetUpdated : AssetInstance.StatusEnum.AssetNotUpdated;
                        success &= updated;
                    }
                }
            }
            Status = success ? StatusEnum.Success : StatusEnum.Fail;
        }

        /// <summary>Highlights the family's instances, after unhighlighting those highlighted before; null only unhighlights.</summary>
        public void Highlight(RefreshAssetsFamilyViewModel family)
        {
            if (m_highlighted.Count > 0)
                DoHighlight?.Invoke(false, m_highlighted);
            m_highlighted.Clear();
            if (family == null)
                return;
            m_highlighted.AddRange(family.Instances.Select(i => i.Path));
            DoHighlight?.Invoke(true, m_highlighted);
        }

        /// <summary>Copies the block from the family's drawing over the drawing's own; false when the family's drawing has no such block.</summary>
        static bool Redefine(Database familyDatabase, Database database, string blockName)
        {
            ObjectId sourceId;
            using (Transaction transaction = familyDatabase.TransactionManager.StartTransaction())
            {
                var blocks = (BlockTable)transaction.GetObject(familyDatabase.BlockTableId, OpenMode.ForRead);
                sourceId = blocks.Has(blockName) ? blocks[blockName] : ObjectId.Null;
                transaction.Commit();
            }
            if (sourceId.IsNull)
                return false;
            familyDatabase.WblockCloneObjects(new ObjectIdCollection(new[] { sourceId }), database.BlockTableId, new IdMapping(), DuplicateRecordCloning.Replace, false);
            return true;
        }

        /// <summary>Finds the instances out of date, by family: the drawing's, then (with IncludeSublayouts) those of the layouts it references.</summary>
        void Collect()
        {
            AssetFamilies.Clear();
            var versions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Collect(m_database, new List<object>(), versions);
            if (!IncludeSublayouts)
                return;

            using (Transaction transaction = m_database.TransactionManager.StartTransaction())
            {
                var modelSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(m_database), OpenMode.ForRead);
                foreach (ObjectId id in modelSpace)
                {
                    var reference = transaction.GetObject(id, OpenMode.ForRead) as BlockReference;
                    var block = reference == null ? null : (BlockTableRecord)transaction.GetObject(reference.BlockTableRecord, OpenMode.ForRead);
                    Database sublayout = block != null && block.IsFromExternalReference ? block.GetXrefDatabase(false) : null;
                    if (sublayout != null)
                        Collect(sublayout, new List<object> { id }, versions);
                }
                transaction.Commit();
            }
        }

        void Collect(Database database, List<object> pathToLayout, Dictionary<string, string> versions)
        {
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                var modelSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForRead);
                foreach (ObjectId id in modelSpace)
                {
                    var reference = transaction.GetObject(id, OpenMode.ForRead) as BlockReference;
                    if (reference == null || !DwgAssetIdentifier.IsAssetInstance(reference))
                        continue;
                    Family family = FactoryCore.AssetDataService.SearchResult(DwgAssetIdentifier.GetAssetFamilyById(id));
                    if (family == null || !File.Exists(family.DwgFilePath))
                        continue;

                    var block = (BlockTableRecord)transaction.GetObject(reference.BlockTableRecord, OpenMode.ForRead);
                    string libraryVersion = LibraryVersion(family.DwgFilePath, block.Name, versions);
                    if (libraryVersion == null || libraryVersion == Version(block))
                        continue;

                    RefreshAssetsFamilyViewModel familyViewModel = AssetFamilies.FirstOrDefault(f => f.Family.Id == family.Id);
                    if (familyViewModel == null)
                        AssetFamilies.Add(familyViewModel = new RefreshAssetsFamilyViewModel(family));
                    FactoryAssetInstanceModel model = FactoryHost.Host.FactoryDataModelHandler.GetAssetInstanceModel(id);
                    familyViewModel.Instances.Add(new AssetInstance(model, new List<object>(pathToLayout) { id }, database, block.Name));
                }
                transaction.Commit();
            }
        }

        /// <summary>The version of the block of that name in the family's drawing (read once); null when it has none or carries no asset data.</summary>
        static string LibraryVersion(string dwgFilePath, string blockName, Dictionary<string, string> versions)
        {
            string key = dwgFilePath + "|" + blockName;
            if (versions.TryGetValue(key, out string version))
                return version;

            using (var familyDatabase = new Database(false, true))
            {
                familyDatabase.ReadDwgFile(dwgFilePath, FileOpenMode.OpenForReadAndAllShare, true, null);
                using (Transaction transaction = familyDatabase.TransactionManager.StartTransaction())
                {
                    var blocks = (BlockTable)transaction.GetObject(familyDatabase.BlockTableId, OpenMode.ForRead);
                    var block = blocks.Has(blockName) ? (BlockTableRecord)transaction.GetObject(blocks[blockName], OpenMode.ForRead) : null;
                    version = block != null && DwgAssetIdentifier.IsAssetBlockTableRecord(block) ? Version(block) : null;
                    transaction.Commit();
                }
            }
            return versions[key] = version;
        }

        /// <summary>The MD5 of the block's asset data and xdata.</summary>
        static string Version(BlockTableRecord block)
        {
            ResultBuffer assetData = DwgAssetIdentifier.GetAssetDataXrecord(block, false)?.Data;
            string text = assetData == null ? string.Empty : string.Join("\n", assetData.AsArray().Select(v => Convert.ToString(v.Value, System.Globalization.CultureInfo.InvariantCulture)));
            return MD5Util.CalcMD5(text + block.XData?.ToString());
        }
    }

    /// <summary>A family whose instances are out of date, and whether they are to be updated.</summary>
    public class RefreshAssetsFamilyViewModel : ObservableObject
    {
        bool m_toUpdate = true;

        public RefreshAssetsFamilyViewModel(Family family)
        {
            Family = family;
        }

        public Family Family { get; }

        public string Name => Family.DisplayName ?? Family.Id.ToString();

        public bool ToUpdate
        {
            get { return m_toUpdate; }
            set { m_toUpdate = value; OnPropertyChanged(nameof(ToUpdate)); }
        }

        public ObservableCollection<AssetInstance> Instances { get; } = new ObservableCollection<AssetInstance>();
    }

    /// <summary>An asset instance out of date: its model, the ids from the drawing down to it, and how its update went.</summary>
    public class AssetInstance : ObservableObject
    {
        public enum StatusEnum { OutOfDate, AssetUpdated, AssetNotUpdated }

        StatusEnum m_status;

        public AssetInstance(FactoryAssetInstanceModel instanceModel, List<object> path, Database database, string blockName)
        {
            InstanceModel = instanceModel;
            Path = path;
            Database = database;
            BlockName = blockName;
        }

        public FactoryAssetInstanceModel InstanceModel { get; }

        /// <summary>The ids from the drawing down to the instance: a layout's reference first for an instance of a referenced layout.</summary>
        public List<object> Path { get; }

        /// <summary>The drawing the instance is in, and the name of the block it places.</summary>
        public Database Database { get; }
        public string BlockName { get; }

        /// <summary>Whether the instance is in the drawing itself rather than in a layout referenced in it.</summary>
        public bool IsInTopLayout => Path.Count == 1;

        public StatusEnum Status
        {
            get { return m_status; }
            set { m_status = value; OnPropertyChanged(nameof(Status)); OnPropertyChanged(nameof(IsUpdateSuccessful)); }
        }

        public bool IsUpdateSuccessful => Status == StatusEnum.AssetUpdated;
    }
}
