using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Addin;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.Core.AssetBrowser.Properties;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.Core.Settings;
using Autodesk.Factory.DwgUtils;
using Autodesk.Factory.FactoryHost;
using System;
using System.Globalization;
using System.Windows.Media.Media3D;
using System.Collections.Generic;
using Autodesk.AutoCAD.EditorInput;
using System.Windows;

namespace Autodesk.Factory.AutoCAD.Runtime.Entities
{
    /// <summary>
    /// Places one library asset into a drawing: a plain asset as one or more block references, an
    /// asset chain by handing off to the chaining command.
    /// </summary>
    internal sealed class AssetInstance
    {
        #region Private Members

        /// <summary>
        ///     List to store the position point of the asset instance
        /// </summary>
        private Point3d m_insertionPoint;

        /// <summary>
        ///     Block definition Id for the asset
        /// </summary>

        private ObjectId m_blockDefinitionId;
        /// <summary>
        /// Stays null when the object was built without a path; InsertAssetBlocks creates it then.
        /// </summary>
        private AssetInstanceImplementation m_assetInstanceImplementation;

        #endregion

        #region Public Methods
        /// <summary>
        ///     Gets or sets the asset path
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        ///     Gets or sets if AssetInstance is inserted as a block
        /// </summary>
        public bool IsInsertAsBlock { get; set; }

        /// <summary>
        ///     Gets or sets the insertion point of the Asset Instance
        /// </summary>
        public Point3d InsertionPoint
        {
            get { return m_insertionPoint; }
            set
            {
                // Assigning an equal point leaves the stored value untouched, so the comparison
                // uses the default Point3d tolerance rather than exact equality.
                if (value.IsEqualTo(m_insertionPoint))
                    return;
                m_insertionPoint = value;
            }
        }

        /// <summary>
        ///     Gets or sets the rotation angle of the Asset Instance
        /// </summary>
        public double RotationAngle { get; set; }

        /// <summary>
        ///     Gets the block id  collection of the Asset Instances
        /// </summary>
        public ICollection<ObjectId> BlockIdCollection { get { return m_objectIdCollection; } }

        /// <summary>
        /// Holds only the block references placed by this object, and InsertAssetBlocks uses its
        /// count to decide whether a cancel keeps or discards the work.
        /// </summary>
        private readonly List<ObjectId> m_objectIdCollection = new List<ObjectId>();
        /// <summary>
        ///     Gets the Block Definition Id for the asset block
        /// </summary>
        public ObjectId BlockDefinitionId { get { return m_blockDefinitionId; } }

        /// <summary>
        ///     Gets the FactoryDocument for the asset block
        /// </summary>
        public Document FactoryDocument { get; private set; }
        
        /// <summary>
        ///     Gets the Asset Instance context information.
        /// </summary>
        public AssetInstanceContext AssetContext { get; set; }

        /// <summary>
        ///     Gets or sets the file path of the block where the asset will be inserted
        /// </summary>
        public string BlockName { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor for AssetInstance
        /// </summary>
        public AssetInstance(Document doc)
            : this(doc, null)
        {
        }

        /// <summary>
        ///     Initializes a new Instance of the <see cref="AssetInstance" /> class
        /// </summary>
        /// <param name = "path">Path to the asset</param>
        public AssetInstance(Document doc, string path)
        {
            FactoryDocument = doc;
            // With a null or empty path, Path, IsInsertAsBlock and the implementation object keep
            // their defaults.
            if (!string.IsNullOrEmpty(path))
            {
                Path = path;
                IsInsertAsBlock = true;
                m_blockDefinitionId = ObjectId.Null;
                m_assetInstanceImplementation = new AssetInstanceImplementation();
            }
        }


        /// <summary>
        /// Create an AssetInstance by Asset Chain or Asset
        /// </summary>
        /// <param name="factoryDoc">AutoCAD document</param>
        /// <param name="family">Asset Chain or Asset</param>
        /// <param name="activeVariantName"></param>
        /// <returns></returns>
        public static AssetInstance CreateAssetInstanceByFamily(Document factoryDoc, Family family, string activeVariantName)
        {
            if (family == null)
            {
                throw new InvalidOperationException("family should not be null");
            }
            
            //report error if the path file doesn't exist
            var path = family.IsAssetChain ? family.ComponentFilePath : family.DwgFilePath;
            // Asset chains are checked through their component file and plain assets through their
            // DWG. A missing file is reported here and gives null, so callers must check for null.
            if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
            {
                var messageString = string.Format(CultureInfo.CurrentCulture, BrowserResources.AssetMissingMessage_Message, path);
                ErrorReporter.ReportError(BrowserResources.AssetMissingMessage_Caption, messageString);
                return null;
            }
            // Chains whose referenced families are still downloading or not ready are refused.
            // Downloading gets its own message so the user knows to wait.
            if (family.IsAssetChain && !family.IsReadyToUse)
            {
                //if this AC is not ready to use, no need to create asset instance
                string msg = "";
                if (family.IsAnyReferencedFamilyInStatus(LiveState.Downloading))
                {
                    msg = BrowserResources.IDS_CLOUD_ASSETCHAIN_REFERENCED_FAMILY_DOWNLOADING_DETAIL;
                }
                else
                {
                    msg = BrowserResources.IDS_CLOUD_ASSETCHAIN_REFERENCED_FAMILY_NOT_READY_DETAIL;
                }
                ErrorReporter.ReportError(BrowserResources.AssetMissingMessage_Caption, msg);
                return null;
            }

            // A non-empty path reaches this point, so the constructor also sets up the
            // block-insert state.
            AssetInstance assetInstance = new AssetInstance(factoryDoc, path);

            assetInstance.AssetContext = new AssetInstanceContext();
            assetInstance.AssetContext.AssetFamily = family;
            assetInstance.AssetContext.ActiveAssetVariant = activeVariantName;
            assetInstance.AssetContext.HasNonParallelLandingSurface = false;


            // Focus goes back to the drawing window so that the jig or command that follows gets
            // the user's input.
            factoryDoc.Window.SetFocus();
            return assetInstance;
        }
        /// <summary>
        ///     Instances the asset as block. 
        ///     Draw Asset Block or Route of Asset Chain according to the family type.
        /// </summary>
        public void InstanceAsset()
        {
            // AssetContext must already be set, as CreateAssetInstanceByFamily does; otherwise
            // this throws.
            if (AssetContext.AssetFamily.IsAssetChain)
            {
                DrawRoute();
            }
            else
            {
                InsertAssetBlocks();
            }
        }

        /// <summary>
        /// Inserts a single reference with the given name and id, then stops without asking for
        /// more placements.
        /// </summary>
        public void InstanceAssetOnce(string instanceName, string instanceId)
        {
            InsertAssetBlocks(false, instanceName, instanceId);
        }

        /// <summary>
        ///     Gets the DWG Resource block id from the asset file
        /// </summary>
        public ObjectId GetAssetBlockId()
        {
            // The document is locked because the block definition may be created in the database
            // when this is called from outside a command context.
            using (FactoryDocument.LockDocument("FACT_GetAssetBlockId()"))
            {
                using (Transaction transaction = FactoryDocument.TransactionManager.StartTransaction())
                {
                    BlockName = AssetUtils.ComposeForBlockName(AssetContext);
                    GetAssetBlockIdFromDocument(FactoryDocument, transaction);

                    // the block is still null after create and insert, which imply errors occurred
                    if (m_blockDefinitionId.IsNull)
                    {
                        transaction.Abort();
                        return ObjectId.Null;
                    }

                    transaction.Commit();
                }
                return m_blockDefinitionId;
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        ///     Insert Asset Block Reference
        /// </summary>
        private void InsertAssetBlocks(bool isMultiInsert = true, string instanceName = null, string instanceId = null)
        {
            Document factoryDocument = FactoryDocument;

            // Built here too, because an instance made without a path has no implementation object
            // yet.
            if (m_assetInstanceImplementation == null)
            {
                m_assetInstanceImplementation = new AssetInstanceImplementation();
            }

            using (factoryDocument.LockDocument("FACT_InsertAssetBlocks"))
            {
                using (Transaction transaction = FactoryDocument.TransactionManager.StartTransaction())
                {
                    // The name must be composed before the definition lookup, which loads the
                    // block under this name.
                    BlockName = AssetUtils.ComposeForBlockName(AssetContext);
                    bool isCancelled = false;

                    // Keeps running the insertion jig until the user cancels, so one call can
                    // place several copies in a single transaction.
                    while (!isCancelled)
                    {
                        ObjectId blockId = InstanceAssetAsBlock(FactoryDocument, transaction, ref isCancelled, instanceName, instanceId);
                        if (blockId.IsNull)
                        {
                            // On cancel, placements already made are kept and committed.
                            // Cancelling before any placement aborts the whole transaction.
                            if (isCancelled)
                            {
                                // Insert at least one instance before esc. 
                                if (BlockIdCollection.Count == 0)
                                {
                                    transaction.Abort();
                                    return;
                                }
                            }
                            else
                            {
                                // A null id without a cancel means the insert failed, and the
                                // whole transaction is rolled back, including earlier placements
                                // from this call.
                                transaction.Abort();
                                return;
                            }
                        }
                        else
                        {
                            BlockIdCollection.Add(blockId);
                        }
                        // Shows each new reference right away while the transaction is still open
                        // and the next jig runs.
                        factoryDocument.TransactionManager.QueueForGraphicsFlush();

                        if (!isMultiInsert)
                        {
                            break;
                        }
                    }

                    transaction.Commit();
                }
            }
        }
        // Draw Route.
        private void DrawRoute()
        {
            // Asset chains are drawn by a separate command. It runs asynchronously once the
            // current command ends, so nothing is inserted here.
            FactoryDocument.SendCommandToExecute("_FACT_AssetChaining",SendCommandOptions.WithoutEcho);
        }

        /// <summary>
        ///     Insert the asset as the block
        /// </summary>
        /// <returns>Object Id of the inserted Block Reference</returns>
        private ObjectId InstanceAssetAsBlock(Document factoryDocument, Transaction transaction, ref bool isCancelled, string instanceName, string instanceId)
        {
            // Loads the definition only on the first call. Later loop passes reuse the cached id.
            GetAssetBlockIdFromDocument(factoryDocument, transaction);

            //Get Asset Properties for BoundingBox and Pivot information
            Rect3D boundingBoxRect = DwgAssetIdentifier.GetAssetBlockBoundingBoxRect(m_blockDefinitionId, transaction);
            // Bounding box and pivot are read from the definition before the jig, and then stored
            // on every reference it produces.
            Matrix3D pivotMatrix = DwgAssetIdentifier.GetAssetBlockPivotMatrix(m_blockDefinitionId, transaction);


            // The jig runs inside the caller's transaction, so an abort later also removes
            // references it created.
            ObjectId blockRefId = m_assetInstanceImplementation.JigToInsertAsset(factoryDocument.Database, FactoryDocument.Editor, m_blockDefinitionId, ref isCancelled, transaction);

            // Instance data, layer and property display are applied only to a placement that was
            // confirmed and not cancelled.
            if (!blockRefId.IsNull && !isCancelled)
            {
                DwgAssetIdentifier.SetAssetInstanceInfo(blockRefId, transaction, AssetContext.AssetFamily, boundingBoxRect, pivotMatrix, instanceName, instanceId, null, null, null, false);

                //if the layering is enabled, take the default assigned layer and assign it to the asset block reference.
                if (LayerSettings.CurrentSettings.EnableAutomaticLayering)
                {
                    // The layer is changed only when automatic layering is on and the family has a
                    // layer. It is created in the drawing if it does not exist yet.
                    if (AssetContext.AssetFamily.HasLayerProperty)
                    {
                        var block = (BlockReference)blockRefId.GetObject(OpenMode.ForWrite);
                        block.LayerId = LayerUtilities.GetOrCreateLayerByName(block.Database, AssetContext.AssetFamily.LayerProperty);
                    }
                }

                // Update the property display of the newly inserted asset block
                var dataModelUtility = (AutoCADFactoryDataModelUtility)FactoryHost.Host.FactoryDataModelHandler;
                dataModelUtility.UpdatePropertyDisplayInCAD(blockRefId);
            }
            return blockRefId;
        }

        /// <summary>
        ///     Gets the asset block Id from the document
        /// <param name = "factoryDocument">factoryDocument</param>
        /// <param name = "transaction">transaction</param>
        /// </summary>
        public void GetAssetBlockIdFromDocument(Document factoryDocument, Transaction transaction)
        {
            // Caches the definition id so each asset file is read at most once per AssetInstance.
            if (m_blockDefinitionId.IsNull)
            {
                try
                {
                    // load the asset and return the block id from the asset file
                    m_blockDefinitionId = AssetUtils.GetBlockDefFromFile(factoryDocument.Database, Path, BlockName, AssetContext, transaction);
                   
                    if (m_blockDefinitionId.IsNull)
                    {
                        // A null id is turned into an exception so that it follows the same
                        // report-and-throw path as a load failure.
                        throw new System.InvalidOperationException();
                    }
                }
                catch (System.Exception ex)
                {
                    var msg = string.Format(CultureInfo.CurrentCulture, Resources.AssetInstance_Error_Get_Asset_Block, Path, ex.Message);
                    ErrorReporter.ReportError(Resources.AssetInstance_Error_Caption, msg);
                    // The error is shown to the user and then rethrown, so callers must still
                    // handle the exception. Their transaction is not committed.
                    throw new InvalidOperationException(msg, ex);
                }
            }
        }
        #endregion

    }
}
