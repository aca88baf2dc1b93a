using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.Core.AssetService.Objects;

namespace Autodesk.Factory.AutoCAD.Runtime.Objects
{
    public class AssetBuilderContext
    {
        public delegate void ReadAssociate3DModelInfoDelegate(FactoryDocument factoryDoc, bool bResetContext);
        /// <summary>
        /// delegate to read Associate3DModel information dynamically
        /// </summary>
        public ReadAssociate3DModelInfoDelegate ReadAssociate3DModelInformation;
        /// <summary>
        /// Navisworks File Extension string
        /// </summary>
        private const string NWDEXT = ".nwd";

        public AssetBuilderContext()
        {
            // The constructor runs Reset so Imported3DBlockIDs is never null and the transforms
            // start as identity on a fresh context.
            Reset();
        }

        /// <summary>
        /// InEditMode indicates the new or edit mode of the asset
        /// </summary>
        public bool InEditMode { get; set; }
        /// <summary>
        /// Version of the asset being edited
        /// </summary>
        public string CurrentAssetVersion { get; set; }
        /// <summary>
        /// CurrentSavedVersion from SavePublishedBlock
        /// </summary>
        public string CurrentSavedVersion { get; set; }
        /// <summary>
        /// user pressed X to exit the location dialog to return to previous step
        /// </summary>
        public bool ExitAssetEditorCancelled { get; set; }
        /// <summary>
        /// cache original family and blocks before edit
        /// </summary>
        public Family OriginalFamily { get; set; }
        /// <summary>
        /// should we close the document at the end of the command ?
        /// </summary>
        public bool NeedCloseDocument { get; set; }
        /// <summary>
        /// flag indicates current document is under assetbuilder environment or normal editor environment.
        /// </summary>
        public bool IsUnderAssetBuilderEnvironment { get; set; }
        /// <summary>
        /// Enter Block Editor with Asset Builder
        /// </summary>
        public bool EnterBlockEditorThroughAssetBuilder { get; set; }
        /// <summary>
        /// Associate3D model path needs to be used outside of IMPORTMODEL.
        /// </summary>
        public string Associated3DModelPath { get; set; }
        /// <summary>
        /// Extrude3D block
        /// </summary>
        public double Extrude3DHeight { get; set; }
        public string Extrude3DUnit { get; set; }
        public bool EnableExtrusion { get; set; }
        public bool KeepOriginal3D { get; set; }
        /// <summary>
        /// Store current import3Dmodel path
        /// </summary>
        public string CurrentImport3DModelPath { get; set; }
        /// <summary>
        /// Store 3DImport block's transform
        /// </summary>
        public Matrix3d Import3DModelOriginalTransform { get; set; }
        /// <summary>
        /// Pivot transform of the associated 3D model
        /// </summary>
        public Matrix3d Associated3DModelPivotTransform { get; set; }
        /// <summary>
        /// Translated DWG path for the associated 3D model
        /// </summary>
        public string TranslatedDWGPathForAssociate3D { get; set; }
        public string SelectedBlockName { get; set; }
        public ObjectId SelectedBlockID { get; set; }
        public ObjectId SelectedBlockDictionaryID { get; set; }
        public Extents3d SelectedBlockExtents { get; set; }
        /// <summary>
        /// Store the resulting blockref of 3Dimport
        /// </summary>
        public ObjectId Import3DModelID { get; set; }
        /// <summary>
        /// Temporary stash of 3DImport blocks
        /// </summary>
        public List<ObjectId> Imported3DBlockIDs { get; set; }
        /// <summary>
        /// True if NWC file was successfully generated for the currently open DWG.
        /// </summary>
        public bool IsNWCSuccessfullyGeneratedForAsset { get; set; }
        /// <summary>
        /// Store the annoscale for 2D placeholder
        /// </summary>
        public AnnotationScale AnnoScale { get; set; }

        /// <summary>
        /// This method resets the context to enable next usage of the same object
        /// IMPORTANT : If you add a new member, remember to update Reset()
        /// </summary>
        public void Reset()
        {
            //ResetImportModelTransformContext
            Associated3DModelPivotTransform = Matrix3d.Identity;
            
            //ResetIMPORTMODELContext
            if (Imported3DBlockIDs == null)
            {
                Imported3DBlockIDs = new List<ObjectId>();
            }
            else
            {
                // Clearing keeps the same list instance, so any code already holding a reference
                // to it also sees it empty.
                Imported3DBlockIDs.Clear();
            }
            CurrentImport3DModelPath = string.Empty;
            Import3DModelOriginalTransform = Matrix3d.Identity;

            //ResetAssociate3DModelContext
            Associated3DModelPath = string.Empty;
            // Paths reset to empty rather than null, so IsAssociatedWithNWSModel returns false
            // right after Reset.
            TranslatedDWGPathForAssociate3D = string.Empty;

            //Reset Others
            IsNWCSuccessfullyGeneratedForAsset = false;
            EnterBlockEditorThroughAssetBuilder = false;
            Import3DModelID = ObjectId.Null;
            // Edit mode, versions, selected block, extrusion settings, OriginalFamily and
            // AnnoScale are not touched here and carry over to the next use.
            IsUnderAssetBuilderEnvironment = false;
        }

        public void AddUndoEventHandler(FactoryDocument factoryDoc)
        {
            // Each call adds another subscription, so calling this twice runs the re-read twice
            // per undo or redo until RemoveUndoEventHandler is called as many times.
            factoryDoc.UndoRedoComplete += FactoryDocument_UndoRedoComplete;
        }

        public void RemoveUndoEventHandler(FactoryDocument factoryDoc)
        {
            factoryDoc.UndoRedoComplete -= FactoryDocument_UndoRedoComplete;
        }

        private void FactoryDocument_UndoRedoComplete(object sender, EventArgs e)
        {
            var factorDoc = sender as FactoryDocument;
            // Nothing happens if no reader delegate has been assigned or the sender is not a
            // FactoryDocument.
            if (factorDoc != null && ReadAssociate3DModelInformation != null)
            {
                // Passes true for bResetContext, so the re-read after undo or redo starts from a
                // reset context.
                ReadAssociate3DModelInformation(factorDoc, true);
            }
        }

        /// <summary>
        /// 1. the field has to be valid path
        /// 2. the file must exist
        /// 3. the path has to have the .nwd extention
        /// </summary>
        public bool IsAssociatedWithNWSModel()
        {
            // Only Associated3DModelPath is checked, not TranslatedDWGPathForAssociate3D.
            return IsValidNWSModel(Associated3DModelPath);
        }

        /// <summary>
        /// 1. the field has to be valid path
        /// 2. the file must exist
        /// 3. the path has to have the .nwd extention
        /// </summary>
        public static bool IsValidNWSModel(string modelPath)
        {
            if (string.IsNullOrEmpty(modelPath))
            {
                return false;
            }
            //check existence
            if (!System.IO.File.Exists(modelPath))
            {
                return false;
            }
            // check extension
            if (!modelPath.EndsWith(NWDEXT, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return true;
        }
    }
}
