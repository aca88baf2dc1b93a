/*
 * Shows a modal asset properties dialog for the block selected in the asset builder context. The
 * entry point runs the command only when IsExecuteCommandsInsideAB returns true. OnExecute reads
 * the selected block ID and builds an AssetBlockViewModel from it inside a read transaction. It
 * then applies a BOM create-date correction to that view model and opens AssetPropertiesView
 * modally on it. If the context, the selection or the view model is missing, the command ends
 * without showing anything.
 */
using System.Windows;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.ViewModels;
using Autodesk.Factory.AutoCAD.Addin.Views;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    internal sealed class AssetPropertiesCommand : FactoryAddinCommand, IUICommand
    {
        public AssetPropertiesCommand() : base(AddinCommandFlags.AutoCreateFactoryDocument)
        {
            CommandString = COMMAND_STRING;
        }
        public const string COMMAND_STRING = "FACT_AssetProperties";

        /// <summary>
        /// Registered in the FACT group as a modal command. The guard stops it from running unless
        /// IsExecuteCommandsInsideAB reports true.
        /// </summary>
        [CommandMethod("FACT", COMMAND_STRING, CommandFlags.Modal)]
        public override void ACADEntryPoint()
        {
            if (IsExecuteCommandsInsideAB()) 
                Execute();
        }

        protected override void OnExecute(FactoryDocument doc)
        {
            // The command needs both the context and its selected block ID. Without either there
            // is no block to describe, so the command returns silently.
            if (doc.AssetBuilderContext is null || doc.AssetBuilderContext.SelectedBlockID == null)
                return;

            ObjectId blockTableRecordId = doc.AssetBuilderContext.SelectedBlockID;
            Database database = doc.NativeDatabase;
            AssetBlockViewModel blockVM = CreateBlockViewModel(database, blockTableRecordId);
            // A null view model means CreateBlockViewModel filtered the block out, so no dialog
            // opens.
            if (blockVM is null)
                return;

            // The date correction runs before the view is created, so the dialog is built from the
            // corrected BOM data.
            PostProcessBlockViewModel(blockVM);

            AcAp.ShowModalWindow(new AssetPropertiesView(blockVM));
        }

        /// <summary>
        /// Returns null unless the ID fails IsAssetBlockTableRecord and the record is a named,
        /// non-layout definition that is neither dependent nor from an external or overlay
        /// reference. The view model is built while the transaction is still open, because the
        /// record read through it is only usable until the transaction ends.
        /// </summary>
        private AssetBlockViewModel CreateBlockViewModel(Database db, ObjectId blockID)
        {
            AssetBlockViewModel blockVM = null;
            Transaction transaction = db.TransactionManager.StartTransaction();
            using (transaction)
            {
                BlockTable blockTable = transaction.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                if (!blockID.IsAssetBlockTableRecord())
                {
                    BlockTableRecord blockTableRecord = transaction.GetObject(blockID, OpenMode.ForRead) as BlockTableRecord;
                    // Anonymous blocks, layouts, xref-dependent definitions and definitions that
                    // come from xrefs or overlays all leave blockVM null.
                    if (!blockTableRecord.IsAnonymous && !blockTableRecord.IsLayout && !blockTableRecord.IsDependent &&
                        !blockTableRecord.IsFromExternalReference && !blockTableRecord.IsFromOverlayReference)
                    {
                        blockVM = new AssetBlockViewModel(blockTableRecord);
                        // IsAsset is set to true on every view model that passes the filter.
                        blockVM.IsAsset = true;
                    }
                }
            }
            return blockVM;
        }

        private static void PostProcessBlockViewModel(AssetBlockViewModel blockVM)
        {
            // Try fixing bom creation date if it is incorrect
            blockVM.BOMPropertiesViewModel.TryToFixCreateDate();
        }
    }
}
