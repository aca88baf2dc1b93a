using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Core;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Addin.Commands;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.ViewModels;
using Autodesk.Factory.Core.AssetBrowser.AssetChaining.View;
using Autodesk.Factory.Core.AssetPublish.Objects;
using Autodesk.Factory.Core.AssetService;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.AssetService.Utility;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.Core.Wpf.Dialogs;
using Autodesk.Factory.DwgUtils;
using Autodesk.Factory.Linq;

namespace Autodesk.Factory.AutoCAD.Addin.Utilities
{
    /// <summary>
    /// A class that helps with editing assets.
    /// </summary>
    public sealed class AssetEditUtil
    {
        #region Constant variables
        /// <summary>
        /// The user data key string of sustainable asset id.
        /// </summary>
        private const string assetIdUserDataKey = "FACT_editAssetId";
        /// <summary>
        /// The help command name.
        /// </summary>
        private const string helpCommandName = "FACT_AssetChainBuilder";
        #endregion

        #region Methods

        /// <summary>
        /// Determines whether the target asset is published from AutoCAD or not.
        /// </summary>
        /// <param name="family">The family.</param>
        /// <returns>If it is published from AutoCAD (2D) true, otherwise false.</returns>
        public static bool IsPublishedFromAutoCAD(Family family)
        {
            // Nested asset should not be an AC asset even it was published from AC in the past
            if ((family == null) || family.HasVariants)
            {
                // Assets with variants are treated as not AutoCAD-published, whatever their source
                // drawing.
                return false;
            }

            // Without its drawing on disk the asset cannot be opened in a container drawing.
            if (!File.Exists(family.DwgFilePath))
            {
                return false;
            }

            // A drawing produced by Inventor is edited in Inventor, not here.
            if (AssetUtils.IsInventorDWG(family.DwgFilePath))
            {
                return false;
            }

            if (AssetUtils.IsUserSelected2D(family))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the id of the sustainable asset to be edited.
        /// </summary>
        /// <param name="doc">The active AutoCAD document.</param>
        /// <returns>The asset id.</returns>
        public static Guid GetEditAssetId(Document doc)
        {
            // Returns the stored id, read back from the document's user data under the same key
            // SetEditAssetId writes.
            return doc.GetValue<Guid>(AssetEditUtil.assetIdUserDataKey);
        }

        /// <summary>
        /// Sets the sustainable asset id to be edited in the user data of the active AutoCAD Document.
        /// This function is used when creating a new asset container drawing in template to remember
        /// the asset id. When the asset container drawing is saved the user data will be saved in the
        /// drawing.
        /// </summary>
        /// <param name="doc">The active AutoCAD Document.</param>
        /// <param name="familyId">The asset id.</param>
        private static void SetEditAssetId(Document doc, Guid familyId)
        {
            doc.SetValue<Guid>(AssetEditUtil.assetIdUserDataKey, familyId);
        }



        /// <summary>
        /// Create a container drawing and insert the target asset before the edit process.
        /// </summary>
        /// <param name="sourceDB">The source database.</param>
        /// <param name="family">The family.</param>
        /// <param name="assetName">The asset name.</param>
        /// <param name="assetBlockName">The asset block name.</param>
        /// <param name="blockIds">The block ids.</param>
        /// <param name="acadUnits">The AutoCAD units.</param>
        /// <param name="createContainerDrawing">If a container drawing to be created, set it to true, otherwise false.</param>
        /// <returns>AutoCAD document for tweak operation.</returns>
        private static Document CreateContainerDrawig(Database sourceDB,
            Family family,
            string assetName,
            string assetBlockName,
            ObjectIdCollection blockIds,
            UnitsValue acadUnits,
            bool createContainerDrawing)
        {
            // Either a new empty drawing or the current one; in both cases its named blocks are
            // erased below before the asset is cloned in.
            Document containerDoc = null;
            if (createContainerDrawing)
            {
                containerDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.Add(null);
            }
            else
            {
                containerDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            }

            // The document must be locked because this runs from outside a command on a document
            // that may not be current.
            using (containerDoc.LockDocument())
            {
                Database targetDB = containerDoc.Database;

                using (Transaction transaction = targetDB.TransactionManager.StartTransaction())
                {
                    // The return value is not used; the units written to the drawing are the
                    // AutoCAD ones passed in.
                    ACADAssetPublishUtils.ConvertACADUnitsToInvUnits(acadUnits);
                    targetDB.Insunits = acadUnits;
                    // Measurement follows the units so imperial or metric defaults match the
                    // asset.
                    targetDB.Measurement = ACADAssetPublishUtils.MeasurementFromUnits(acadUnits);

                    var blockTable = (BlockTable)targetDB.TransactionManager.GetObject(
                        targetDB.BlockTableId, OpenMode.ForWrite);

                    // Named user blocks are erased so the cloned asset block does not collide with
                    // or sit beside leftovers; anonymous blocks and layouts are kept since the
                    // drawing needs them.
                    foreach (BlockTableRecord record in blockTable.AsEnumerable().Cast<BlockTableRecord>(OpenMode.ForWrite))
                    {
                        if (!record.IsAnonymous && !record.IsLayout)
                        {
                            record.Erase();
                        }
                    }

                    var idMap = new IdMapping();
                    // Replace makes the source definition win if a same-named record survived the
                    // erase.
                    sourceDB.WblockCloneObjects(blockIds, targetDB.BlockTableId, idMap, DuplicateRecordCloning.Replace, false);

                    // The clone keeps the source block name, so it is looked up by that name
                    // before being renamed.
                    BlockTableRecord assetBlock = (BlockTableRecord)transaction.GetObject(
                        blockTable[assetBlockName], OpenMode.ForWrite);

                    // Renamed to the asset name, which is later used to find the block for
                    // highlighting.
                    assetBlock.Name = assetName;

                    // Old publish data is cleared first so the block carries only the data built
                    // from the family.
                    ACADAssetPublishUtils.RemoveAssetDataFromBlock(assetBlock.ObjectId);
                    DwgAssetIdentifier.RemoveAssetData(assetBlock.ObjectId);

                    ACADAssetData acadAssetData = ACADAssetData.CreateFromFamily(family);
                    ACADAssetPublishUtils.SetAssetDataToBlock(assetBlock.ObjectId, acadAssetData);

                    var modelspace = (BlockTableRecord)transaction.GetObject(
                        blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                    // One reference at the origin so the edited geometry keeps the asset's own
                    // base point.
                    var blockReference = new BlockReference(Point3d.Origin, assetBlock.ObjectId);
                    modelspace.AppendEntity(blockReference);
                    transaction.AddNewlyCreatedDBObject(blockReference, true);

                    transaction.Commit();
                }
            }

            return containerDoc;
        }

        #endregion

        /// <summary>
        /// Edits an asset.
        /// </summary>
        /// <param name="assetFolder">The asset folder.</param>
        /// <param name="createNewDrawing">If a container drawing to be created, set it to true, otherwise false.</param>
        public static void EditAsset(string assetFolder, bool createNewDrawing = true)
        {
            // Asset chains open in their own builder dialog instead of a drawing.
            Family family = FamilySerializer.CreateFromDirectory(assetFolder);
            if (family.IsAssetChain)
            {
                AssetChainBuilderDialog.GetHelpPathDelegate = FactoryHelp.GetHelpPath;
                AssetChainBuilderDialog.ShowHelpDelegate = () => { FactoryHelp.ShowHelp(helpCommandName); };
                AssetChainBuilderDialog.ShowAssetChainBuilderDialog(family);
            }
            else
            {
                EditAsset(assetFolder, createNewDrawing, family);
            }
        }

        private static void EditAsset(string assetFolder, bool createNewDrawing, Family family)
        {
            // Non-AutoCAD assets go to Inventor only after the user answers Yes.
            if (!IsPublishedFromAutoCAD(family))
            {
                MessageBoxResult userResult = FactoryCore.DialogService.ShowMessageBox(
                             null,
                             AutoCAD.Addin.Properties.Resources.EditAsset_Prompt_Text,
                             AutoCAD.Addin.Properties.Resources.EditAsset_Prompt_Title,
                             MessageBoxButton.YesNo,
                             MessageBoxImage.Question);

                if (userResult == MessageBoxResult.No)
                {
                    return;
                }

                using (new WaitCursor())
                {
                    // tweak Inventor asset in Inventor
                    ApplicationContainer.Instance.TrytoEditAssetInInventor(assetFolder);
                }
            }
            else
            {
                // copy asset dwg to new dwg and set user variable of this dwg doc with asset id
                string assetDwg = family.DwgFilePath;
                // get asset file name as asset name
                string assetName = Path.GetFileNameWithoutExtension(assetDwg).Trim();
                // create container doc from external dwg
                Document containerDoc = null;
                // A side database with no document: the asset drawing is read without opening it
                // in the editor.
                using (Database sourceDB = new Database(false, true))
                {
                    // Read-and-share mode leaves the asset file open to other readers.
                    sourceDB.ReadDwgFile(assetDwg, FileOpenMode.OpenForReadAndAllShare, true, null);

                    string assetBlockName = null;
                    UnitsValue acadUnits = UnitsValue.Undefined;
                    var blockIds = new ObjectIdCollection();
                    using (Transaction transaction = sourceDB.TransactionManager.StartTransaction())
                    {
                        var blockTable = (BlockTable)sourceDB.TransactionManager.GetObject(
                            sourceDB.BlockTableId, OpenMode.ForRead);

                        // Only the first named block is taken as the asset block.
                        foreach (BlockTableRecord record in blockTable.AsEnumerable().Cast<BlockTableRecord>())
                        {
                            if (!record.IsAnonymous && !record.IsLayout)
                            {
                                assetBlockName = record.Name;
                                // Block units win; undefined block units fall back to the
                                // drawing's INSUNITS.
                                acadUnits = (record.Units == UnitsValue.Undefined) ? sourceDB.Insunits : record.Units;
                                blockIds.Add(record.ObjectId);
                                break;
                            }
                        }
                    }

                    // A drawing with no named block has nothing to edit, so nothing is opened.
                    if (blockIds.Count == 0)
                    {
                        return;
                    }

                    containerDoc = CreateContainerDrawig(sourceDB, family, assetName, assetBlockName,
                        blockIds, acadUnits, createNewDrawing);
                }

                // zoom window to entire drawing
                ((Autodesk.AutoCAD.Interop.AcadApplication)Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication).ZoomExtents();

                // refresh
                containerDoc.Editor.UpdateScreen();

                // Stores the asset id in the document so a later save can tie this drawing back to
                // the asset.
                SetEditAssetId(containerDoc, family.Id);

                using (Transaction transaction = containerDoc.Database.TransactionManager.StartTransaction())
                {
                    var blockTable = (BlockTable)transaction.GetObject(containerDoc.Database.BlockTableId, OpenMode.ForRead);
                    // Found by assetName because the block was renamed to it in
                    // CreateContainerDrawig.
                    var id = ((BlockTableRecord)transaction.GetObject(blockTable[assetName], OpenMode.ForRead)).ObjectId;
                    AssetBlockViewModel.HighlightBlock(id);
                }

                AssetBuilderUtil.DoEnterAssetEditorCommand();
            }
        }
    }
}
