/*
 * Keeps per-asset publish state and a shared context that publishes AutoCAD asset blocks to a
 * target data source. ACADPublishContext holds a collection of ACADAssetPublishData entries and
 * works out each asset's destination category, applying a per-asset override only for Library
 * targets. For each asset it checks directory access, builds publish options for Gallery and
 * Favorites targets, and then publishes a new asset or republishes an existing one, depending on
 * whether the block has an original family. Its progress and cancel delegates start as no-ops, so
 * invoking them does nothing until a client assigns its own. DeleteLogFile removes any log file
 * and clears the stored path.
 */
namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using Autodesk.AutoCAD.ApplicationServices.Core;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.Factory.AutoCAD.Addin.Properties;
    using Autodesk.Factory.AutoCAD.Addin.ViewModels;
    using Autodesk.Factory.AutoCAD.DatabaseServices;
    using Autodesk.Factory.AutoCAD.Models;
    using Autodesk.Factory.AutoCAD.Runtime;
    using Autodesk.Factory.AutoCAD.Runtime.Objects;
    using Autodesk.Factory.Core.AssetPublish.Objects;
    using Autodesk.Factory.Core.AssetService.Adapters;
    using Autodesk.Factory.Core.AssetService.Managers;
    using Autodesk.Factory.Core.AssetService.Objects;
    using Autodesk.Factory.Core.Main;
    using Autodesk.Factory.Web.Storage;
    using PublishProcessArg = Autodesk.Factory.Web.Storage.IO.PublishProcessArg;
    using Autodesk.Factory.Core.Data.FactoryDataModel;

    /// <summary>
    /// Per-asset record that pairs an asset block view model with its publish information, its
    /// progress id and its outcome flags.
    /// </summary>
    internal class ACADAssetPublishData
    {
        /// <summary>
        /// ProcessId starts at -1 and Succeeded at true, so an asset counts as succeeded until some
        /// later step sets the flag to false.
        /// </summary>
        public ACADAssetPublishData(AssetBlockViewModel assetBlockVM)
        {
            AssetBlockVM = assetBlockVM;
            ProcessId = -1;
            HadWarning = false;
            Succeeded = true;
        }

        public AssetBlockViewModel AssetBlockVM { get; set; }

        // Set for every target; its properties are read only to publish to Gallery Item or Favorite.
        public Autodesk.Factory.Core.AssetPublish.Objects.Acad3dAssetPublishInformation PublishInfo { get; set; }
        public string PublishInfoPath { get; set; }

        // For progress view/control
        public int ProcessId { get; set; }

        public bool HadWarning { get; set; }
        public bool Succeeded { get; set; }
    }

    /// <summary>
    /// Settings and callbacks shared by every asset in one publish run, together with the per-asset
    /// publish operation.
    /// </summary>
    internal class ACADPublishContext
    {
        public ACADPublishContext()
        {
            // The setter is private, so the collection instance stays fixed and callers fill it
            // with Add.
            this.Assets = new Collection<ACADAssetPublishData>();
            this.HasError = false;

            // initialize client-side UI-related delegates 
            this.UpdateProgressStepLabel = UpdateProgressStepLabelNoOp;
            this.StepForwardProgress = UpdateProgressNoOp;
            this.UpdateAssetsProgress = UpdateAssetsProgressNoOp;
            this.EnablePublishCancel = EnablePublishCancelNoOp;
        }

        public Collection<ACADAssetPublishData> Assets { get; private set; }

        public string TargetCategoryPath { get; set; }

        /// <summary>
        /// The override is used only when the target is a Library and the override has
        /// non-whitespace text. For example, a Gallery target with override "X" still returns
        /// TargetCategoryPath.
        /// </summary>
        public string GetTargetCategoryPath(string targetOverride)
        {
            string targetCategoryPath = this.TargetCategoryPath;
            if (PublishTargetType == Autodesk.Factory.Core.AssetPublish.Objects.PublishTargetType.Library && !string.IsNullOrWhiteSpace(targetOverride))
            {
                targetCategoryPath = targetOverride;
            }
            return targetCategoryPath;
        }
        /// <summary>
        /// Same rule as GetTargetCategoryPath, applied to the local path. An accepted override is
        /// returned exactly as given and is not mapped through the adapter.
        /// </summary>
        public string GetTargetCategoryLocalPath(string targetOverride)
        {
            string targetCategoryPath = this.TargetCategoryLocalPath;
            if (PublishTargetType == Autodesk.Factory.Core.AssetPublish.Objects.PublishTargetType.Library && !string.IsNullOrWhiteSpace(targetOverride))
            {
                targetCategoryPath = targetOverride;
            }
            return targetCategoryPath;
        }

        /// <summary>
        /// For a server adapter the category path is mapped to a local path. In every other case,
        /// including a null TargetDataSource, TargetCategoryPath is returned unchanged.
        /// </summary>
        public string TargetCategoryLocalPath
        {
            get
            {
                string path = this.TargetCategoryPath;
                ServerAssetDataAdapter sDataAdapter = null;
                if (this.TargetDataSource != null) { sDataAdapter = this.TargetDataSource.DataAdapter as ServerAssetDataAdapter; }
                if (sDataAdapter != null) { return sDataAdapter.GetCategoryLocalPath(this.TargetCategoryPath); }
                else { return path; }
            }
        }

        public bool Shared { get; set; }

        public PublishTargetType PublishTargetType { get; set; }

        public AssetDataSource TargetDataSource { get; set; }

        public AssetBuilderContext AssetBuilderContext { get; set; }

        public bool ReplaceBlocks { get; set; }

        public bool HasError { get; set; }

        public bool Has3dPublishWarning { get; set; }

        public string LogFile { get; set; }

        public CancellationToken CancelToken { get; set; }

        public UpdateProgressStepLabel UpdateProgressStepLabel { get; set; }

        public Action<Action> RunActionOnMainUIThread { get; set; } // client (WPF) can decide how to run an given action on UI Thread

        private void UpdateProgressStepLabelNoOp(string label)
        {
        }

        public Autodesk.Factory.Web.Storage.IO.StepForwardProgressDelegate StepForwardProgress { get; set; }

        private void UpdateProgressNoOp(double increaseRatio, object callbackData)
        {
        }

        public UpdateAssetsProgressDelegate UpdateAssetsProgress { get; set; }

        private void UpdateAssetsProgressNoOp()
        {
        }

        public EnablePublishCancelDelagate EnablePublishCancel { get; set; }

        private void EnablePublishCancelNoOp(bool flag)
        {
        }

        /// <summary>
        /// Returns false when the access check throws; otherwise returns the result of the data
        /// source's publish or republish call. TargetDataSource must be set, because it is
        /// dereferenced here without a null check.
        /// </summary>
        public bool PublishAsset(ACADAssetPublishData publishData)
        {

            string targetCatPath = GetTargetCategoryPath(publishData.AssetBlockVM.PublishDestinationOverride);

            // check out Target publish path, and return true/false
            string publishTargetCategoryPath = targetCatPath; // need a local path appropriate for the given datasource
            // The access check uses the adapter's local path, but a new asset is published to
            // targetCatPath, the unmapped category path.
            ServerAssetDataAdapter sAdapter = this.TargetDataSource.DataAdapter as ServerAssetDataAdapter;
            if (sAdapter != null) { publishTargetCategoryPath = sAdapter.GetCategoryLocalPath(targetCatPath); }
            // Any exception from the access check is swallowed and reported only as a false
            // return. HasError is not set here.
            try
            {
                this.TargetDataSource.CheckPublishDirectoryAccess(publishData.AssetBlockVM.OriginalFamily, publishData.AssetBlockVM.AssetName, publishTargetCategoryPath);
            }
            catch
            {
                return false;
            }

            PublishOptions publishOptions = null;
            // Options are built only for Gallery and Favorites. For a Library they stay null.
            if (PublishTargetType == Autodesk.Factory.Core.AssetPublish.Objects.PublishTargetType.Gallery || PublishTargetType == Autodesk.Factory.Core.AssetPublish.Objects.PublishTargetType.Favorites)
            {
                IList<Property> propertyList = new List<Property>();
                // The summary and project groups are fetched with false and are null-checked. The
                // custom group is fetched with true and is used below without a check.
                var summaryPropertyGroup = publishData.PublishInfo.InstanceProperties.SummaryPropertiesGroup(false);
                if (summaryPropertyGroup != null)
                {
                    foreach (Property p in summaryPropertyGroup.Properties)
                    {
                        // Each property is copied with new Property(p, true) before it is
                        // projected into a FamilyProperty.
                        propertyList.Add(new Property(p, true));
                    }
                }
                var projectPropertyGroup = publishData.PublishInfo.InstanceProperties.ProjectPropertiesGroup(false);
                if (projectPropertyGroup != null)
                {
                    foreach (Property p in projectPropertyGroup.Properties)
                    {
                        propertyList.Add(new Property(p, true));
                    }
                }

                // Select is lazy, so the FamilyProperty objects are built only when
                // IndexedProperties is enumerated. propertyList is not modified after this point,
                // so the result does not change.
                var indexedFamilyProperty = propertyList.Select(it=>new FamilyProperty(it.InvariantName, it.Value, it.ExpressionResult));

                var customPropertyGroup = publishData.PublishInfo.InstanceProperties.CustomPropertiesGroup(true);
                // Availability is App when Shared is true and Private otherwise. ProductVersions
                // holds only the current file format version.
                publishOptions = new PublishOptions
                {
                    Availability = Shared ? Autodesk.Factory.Web.Storage.CaaS.CaasAvailabilityType.App : Autodesk.Factory.Web.Storage.CaaS.CaasAvailabilityType.Private,
                    ProductVersions = new[] { FactoryCore.CurrentFileFormatVersion.ToPropertyString() },
                    ConnectorClassPath = string.Empty,
                    IndexedProperties = indexedFamilyProperty,
                    NonIndexedProperties =customPropertyGroup.Properties.Select(it => new FamilyProperty(it.InvariantName, it.Value, it.ExpressionResult))
                };
            }

            // A fresh default argument is created for every asset and passed to whichever publish
            // call follows.
            var publishProcessArg = new PublishProcessArg();

            if (publishData.AssetBlockVM.OriginalFamily == null) // Publish as New asset
            {
                // A new asset is published under its asset name into targetCatPath, which may be
                // the Library override.
                return this.TargetDataSource.PublishAsset(publishData.AssetBlockVM.AssetName
                                                         , publishData.PublishInfo.OutputAssetFullPath
                                                         , targetCatPath
                                                         , publishOptions
                                                         , publishProcessArg);
            }
            else // Publish as a changed version of an existing asset
            {
                // A republish takes neither a category path nor a name. For existing assets, the
                // target path is used only in the access check above.
                return this.TargetDataSource.RepublishAsset(publishData.AssetBlockVM.OriginalFamily
                                                           , publishData.PublishInfo.OutputAssetFullPath
                                                           , publishOptions
                                                           , publishProcessArg
                                                           , false);
            }
        }

        /// <summary>
        /// File.Delete does not throw when the file is absent. LogFile is reset to null, so a
        /// second call does nothing.
        /// </summary>
        public void DeleteLogFile()
        {
            if (!string.IsNullOrEmpty(this.LogFile))
            {
                File.Delete(this.LogFile);
            }
            this.LogFile = null;
        }
    }
}
