using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.AutoCAD.Addin.ViewModels;
using Autodesk.Factory.Core.AssetPublish.Objects;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Core.Utilities;
using Autodesk.Factory.Utils;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    /// <summary>
    /// Publishes the asset blocks of a publish context, one after the other: each is built in a folder of its own (its
    /// drawing, its 3D view file made by the host's console, and its family as Family.xml) and published from there
    /// into the context's library. An asset whose 3D view could not be made is published without it, with a warning.
    /// The browsers hear of the assets published, and the asset library is read again when any was.
    /// </summary>
    internal class ACADAssetPublisher
    {
        private readonly ACADPublishContext m_context;

        public ACADAssetPublisher(ACADPublishContext context)
        {
            m_context = context;
        }

        /// <summary>Publishes each asset of the context; throws OperationCanceledException when the context's token is cancelled between assets.</summary>
        public void PublishAssets()
        {
            double step = m_context.Assets.Count == 0 ? 0 : 1.0 / (3 * m_context.Assets.Count);
            foreach (ACADAssetPublishData data in m_context.Assets)
            {
                m_context.CancelToken.ThrowIfCancellationRequested();
                m_context.UpdateProgressStepLabel(data.AssetBlockVM.AssetName);
                try
                {
                    data.Succeeded = PublishAsset(data, step);
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception)
                {
                    data.Succeeded = false;
                }

                m_context.HasError |= !data.Succeeded;
                m_context.Has3dPublishWarning |= data.HadWarning;
                m_context.UpdateAssetsProgress();
            }

            PublishAssetViewModel.OnAssetPublished(m_context.Assets.ToList());
            if (m_context.Assets.Any(a => a.Succeeded))
                FactoryCore.AssetDataService.Refresh(DataSourceType.None);
        }

        private bool PublishAsset(ACADAssetPublishData data, double step)
        {
            AssetBlockViewModel block = data.AssetBlockVM;
            string folder = Path.Combine(Path.GetTempPath(), "FactoryPublish", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // The block of the asset's drawing ends with its variant's id: a new one, or the family's own when published again.
                Guid variantId = block.OriginalFamily?.GetActiveVariant()?.ID ?? Guid.NewGuid();
                string dwgPath = Path.Combine(folder, block.AssetName + ".dwg");
                Extents3d extents = new Extents3d();
                LengthUnit units = LengthUnit.Centimeter;
                bool supportsExtrusion = !ACADAssetPublishUtils.HasSolid(block.BlockDefId);
                if (!ACADAssetPublishUtils.CreateDwgAssetFromBlock(dwgPath, block.AssetName, variantId.ToString(), supportsExtrusion, block.BlockDefId, ref extents, ref units))
                    return false;
                m_context.StepForwardProgress(step, data);

                string dwfPath = Path.ChangeExtension(dwgPath, ".dwf");
                try
                {
                    data.HadWarning = ACADAssetPublishUtils.CreateAssetDwf(dwgPath, dwfPath) != 0 || !File.Exists(dwfPath);
                }
                catch (Win32Exception)
                {
                    // The host's console is not there to make the 3D view.
                    data.HadWarning = true;
                }
                m_context.StepForwardProgress(step, data);

                var family = new Family
                {
                    DisplayName = block.AssetName,
                    DwgFilePath = Path.GetFileName(dwgPath),
                    DwfFilePath = File.Exists(dwfPath) ? Path.GetFileName(dwfPath) : null,
                };
                family.Variants.Add(new Variant { VariantName = block.AssetName, ID = variantId });
                File.WriteAllText(Path.Combine(folder, "Family.xml"), SerializableUtil.SerializeToString(family));

                data.PublishInfo = new Acad3dAssetPublishInformation { OutputAssetFullPath = folder };
                ACADAssetData assetData = ACADAssetPublishUtils.GetAssetDataFromBlockId(block.BlockDefId);
                if (assetData != null)
                    data.PublishInfo.InstanceProperties = assetData.InstanceProperties;

                m_context.EnablePublishCancel(false);
                bool published = m_context.PublishAsset(data);
                m_context.EnablePublishCancel(true);
                m_context.StepForwardProgress(step, data);
                if (published)
                {
                    block.LastPublishDestination = m_context.GetTargetCategoryPath(block.PublishDestinationOverride);
                    block.Save();
                }
                return published;
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
