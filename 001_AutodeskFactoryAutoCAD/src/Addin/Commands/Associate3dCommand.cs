/*
 * Lets the user associate a 3D file with the block selected in the asset builder and set its
 * extrusion options. The command reads the selected block definition in an open-close transaction
 * and builds an Associate3dViewModel from it. In edit mode it fills the DWF path from the asset
 * data service, then prefills any existing association and shows the dialog. On OK, a changed path
 * is stored, any earlier import is removed, the association is saved and the static FileAssociated
 * event is raised. After every accepted dialog, the extrusion settings are copied to the context
 * and saved.
 */
using System;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.Addin.ViewModels;
using Autodesk.Factory.AutoCAD.Addin.Views;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.AutoCAD.Runtime.Objects;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// This command is used to associate file to an asset in asset builder 
    /// </summary>
    internal sealed class Associate3dCommand : FactoryAddinCommand, IUICommand
    {
        public Associate3dCommand() : base(AddinCommandFlags.AutoCreateFactoryDocument)
        {
            CommandString = COMMAND_STRING;
        }

        public const string COMMAND_STRING = "FACT_Associate3D";

        [CommandMethod("FACT", COMMAND_STRING, CommandFlags.Modal)]
        public override void ACADEntryPoint()
        {
            if (IsExecuteCommandsInsideAB())
                Execute();
        }

        protected override void OnExecute(FactoryDocument doc)
        {
            // The context and its selected block ID are both required; without either, the command
            // ends before any transaction starts.
            if (doc.AssetBuilderContext is null || doc.AssetBuilderContext.SelectedBlockID == null)
                return;

            BlockTableRecord blockTableRecord = null;
            Associate3dViewModel associateViewModel = null;
            Database database = doc.Database.NativeDatabase;
            ObjectId blockTableRecordId = doc.AssetBuilderContext.SelectedBlockID;
            // An open-close transaction is enough here because the record is only read; Commit
            // ends it without changes.
            using (Transaction transaction = database.TransactionManager.StartOpenCloseTransaction())
            {
                blockTableRecord = transaction.GetObject(blockTableRecordId, OpenMode.ForRead) as BlockTableRecord;
                // The view model is built from the record while the transaction is still open.
                if (blockTableRecord != null)
                    associateViewModel = new Associate3dViewModel(blockTableRecord, doc.AssetBuilderContext.InEditMode);
                transaction.Commit();
            }

            // A missing record, or an object that is not a block definition, ends the command.
            // Past this point associateViewModel is non-null, because it is set only when the
            // record is.
            if (blockTableRecord == null)
                return;


            // In edit mode, the DWF path comes from the asset data service entry that matches the
            // ID of the asset being edited.
            if (doc.AssetBuilderContext.InEditMode)
            {
                Guid editAssetId = AssetEditUtil.GetEditAssetId(doc.NativeDocument);
                var selectedAsset = FactoryCore.AssetDataService.SearchResult(editAssetId);
                associateViewModel.DWFFilePath = selectedAsset.DwfFilePath;
            }

            var dialog = new Associate3dDialog(associateViewModel);
            // The existing association prefills the dialog before it is shown, so the path can be
            // compared with the stored one after the dialog closes.
            if (!string.IsNullOrEmpty(doc.AssetBuilderContext.Associated3DModelPath))
                associateViewModel.Associated3dPath = doc.AssetBuilderContext.Associated3DModelPath;

            // A false dialog result ends the command, and none of the context values change.
            if (!AcAp.ShowModalWindow(dialog).Value)
                return;

            // string.Compare with ignoreCase set to true treats C:\A.dwg and c:\a.dwg as equal. So
            // a change in letter case alone triggers no reimport, no save and no event.
            if (string.Compare(associateViewModel.Associated3dPath, doc.AssetBuilderContext.Associated3DModelPath, true) != 0)
            {
                doc.AssetBuilderContext.Associated3DModelPath = associateViewModel.Associated3dPath;

                //New 3d file must be reimported.
                if (!string.IsNullOrEmpty(doc.AssetBuilderContext.CurrentImport3DModelPath) &&
                    doc.AssetBuilderContext.Import3DModelID.IsValid)
                {
                    // The earlier import is removed only when both its path and a valid object ID
                    // exist. The ID is then set to null so it no longer refers to the removed
                    // model.
                    AssetBuilderUtil.RemoveImport3dModel(doc);
                    doc.AssetBuilderContext.Import3DModelID = ObjectId.Null;
                }

                AssetBuilderUtil.SaveAssociate3DInformation(doc);

                // Handlers receive the block definition ID and the new path. The event fires only
                // when the path actually changed.
                if (FileAssociated != null)
                {
                    FileAssociated(this, new FileAssociatedEventArgs( doc.AssetBuilderContext.SelectedBlockID, doc.AssetBuilderContext.Associated3DModelPath));
                }
            }

            // The extrusion options are stored after every accepted dialog, even when the
            // associated path is unchanged.
            doc.AssetBuilderContext.EnableExtrusion = associateViewModel.IsExtrude3d;
            doc.AssetBuilderContext.Extrude3DHeight = Convert.ToDouble(associateViewModel.ExtrusionHeight);
            doc.AssetBuilderContext.Extrude3DUnit = associateViewModel.Unit;
            doc.AssetBuilderContext.KeepOriginal3D = associateViewModel.IsKeepOriginal3D;
            AssetBuilderUtil.SaveExtrude3DHeightInformation(doc);
        }
        /// <summary>
        /// The event is static, so handlers are shared by all instances of the command.
        /// </summary>
        public static event EventHandler<FileAssociatedEventArgs> FileAssociated;
    }
    /// <summary>
    /// Carries the block definition ID and the newly associated 3D model path to FileAssociated
    /// handlers.
    /// </summary>
    internal class FileAssociatedEventArgs : EventArgs
    {
        public ObjectId BlockDefID { get; set; }
        public string Associated3DModelPath { get; set; }
        internal FileAssociatedEventArgs( ObjectId blockDefId, string modelPath)
        {
            BlockDefID = blockDefId;
            Associated3DModelPath = modelPath;
        }
    }
}
