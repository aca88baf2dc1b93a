/*
 * Turns AutoCAD document lifecycle events into factory-level events. The constructor subscribes to
 * creation, activation, deactivation and destruction on the AutoCAD document collection. A created
 * document is wrapped as a FactoryDocument only if it carries factory content. Later events look
 * that wrapper up with FactoryDocument.Find and re-raise them as factory events, after updating
 * unit settings, toggling transient graphics or disposing the wrapper. Refresh requests can start
 * from a database, a document or a FactoryDocument, and all reach FactoryDocumentNeedsRefresh.
 */
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.DwgUtils;
using Autodesk.Factory.Models.API;
using self = Autodesk.Factory.AutoCAD.FactoryDocumentManager;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.Factory.AutoCAD.Core;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.Factory.AutoCAD
{
    /// <summary>
    /// Managed generic factory document instances.
    /// The document manager is strutured to support other factory vendors.
    /// </summary>
    public sealed class FactoryDocumentManager
    {
        #region Events

        /// <summary>
        /// Each event starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event System.EventHandler<DocumentEventArgs> DocumentCreated = delegate { };

        public event System.EventHandler<FactoryDocumentEventArgs> FactoryDocumentCreated = delegate { };

        public event System.EventHandler<FactoryDocumentEventArgs> FactoryDocumentToBeDestroyed = delegate { };

        public event System.EventHandler<DocumentEventArgs> DocumentToBeDestroyed = delegate { };

        public event System.EventHandler<FactoryDocumentEventArgs> FactoryDocumentActivated = delegate { };

        public event System.EventHandler<FactoryDocumentEventArgs> FactoryDocumentToBeDeactivated = delegate { };

        public event System.EventHandler<FactoryDocumentEventArgs> FactoryDocumentNeedsRefresh = delegate { };

        #endregion

        /// <summary>
        /// Compared case-insensitively with the extension of the document name.
        /// </summary>
        private const string DFX_EXT = ".DXF";

        //
        //	Construct the document manager
        //
        internal FactoryDocumentManager()
        {
            DocumentCollection autoCADDocManager = Application.DocumentManager;

            autoCADDocManager.DocumentCreated += autoCADDocManager_DocumentCreated;
            autoCADDocManager.DocumentActivated += autoCADDocManager_DocumentActivated;
            autoCADDocManager.DocumentToBeDeactivated += autoCADDocManager_DocumentToBeDeactivated;
            autoCADDocManager.DocumentToBeDestroyed += autoCADDocManager_DocumentToBeDestroyed;
        }

        //
        //	Handle document creation event
        //
        private void documentCreated(Document doc)
        {
            if (NeedAddToFactoryDocument(doc))
            {
                FactoryDocument.Add(doc);
            }

            OnDocumentCreated(doc);
        }

        /// <summary>
        /// Checks run in order. Unnamed documents and DXF files are rejected before the database is
        /// inspected. Any one of a models container, a point cloud or an asset block qualifies.
        /// Example: "plant.dxf" is always rejected, while "plant.dwg" with a single asset block is
        /// accepted.
        /// </summary>
        private bool NeedAddToFactoryDocument(Document doc)
        {
            if (doc == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(doc.Name))
                return false;

            string strExt = Path.GetExtension(doc.Name);
            if (string.Compare(strExt, DFX_EXT, true) == 0)
                return false;

            if (FactoryDWGModel.HasModelsContainer(doc.Database))
            {
                return true;
            }

            if (PointCloudUtils.HasPointCloud(doc))
            {
                return true;
            }

            if (DwgAssetIdentifier.ContainAnyAssetBlock(doc.Database))
            {
                return true;
            }

            return false;
        }

        private void autoCADDocManager_DocumentCreated(object sender,
                                                             DocumentCollectionEventArgs e)
        {
            documentCreated(e.Document);
        }

        void OnDocumentCreated(Document doc)
        {
            DocumentCreated(this, new DocumentEventArgs(doc));
        }

        /// <summary>
        /// An already active document is activated immediately, with Browser, Properties and Ribbon
        /// refresh instead of All.
        /// </summary>
        internal void OnFactoryDocumentCreated(FactoryDocument factoryDoc)
        {
            FactoryDocumentCreated(this, new FactoryDocumentEventArgs(factoryDoc));

            if (factoryDoc.NativeDocument.IsActive)
            {
                factoryDocumentActivated(factoryDoc,
                                         RefreshOptions.Browser | RefreshOptions.Properties | RefreshOptions.Ribbon);
            }
        }

        /// <summary>
        /// The generic event goes first, then the factory event, then Dispose, so factory handlers
        /// still receive an undisposed FactoryDocument.
        /// </summary>
        void autoCADDocManager_DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            DocumentToBeDestroyed(this, new DocumentEventArgs(e.Document));

            FactoryDocument factoryDocument = FactoryDocument.Find(e.Document);
            if (factoryDocument != null)
            {
                FactoryDocumentToBeDestroyed(this, new FactoryDocumentEventArgs(factoryDocument));
                factoryDocument.Dispose();
            }
        }

        private void OnFactoryDocumentActivated(FactoryDocumentEventArgs e)
        {
            e.FactoryDocument.Activate();   // make sure transient graphics are redrawn, because they might have been forced to erase when document was de-activated
            FactoryDocumentActivated(this, e);
        }

        private void factoryDocumentActivated(FactoryDocument factoryDocument,
                                              RefreshOptions options = RefreshOptions.All)
        {
            OnFactoryDocumentActivated(new FactoryDocumentEventArgs(factoryDocument, options));
        }

        /// <summary>
        /// Unit settings in AssetConfiguration are updated for every activated document, factory or
        /// not, before factory activation is raised.
        /// </summary>
        private void autoCADDocManager_DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            if (e.Document != null)
            {
                AssetConfiguration.UnitType = DBUnitUtils.GetUnitType(e.Document.Database);
                UpdateUnitsType(e.Document.Database);
                FactoryDocument factoryDocument = FactoryDocument.Find(e.Document);
                if (factoryDocument != null)
                {
                    factoryDocumentActivated(factoryDocument);
                }
            }
        }

        private void autoCADDocManager_DocumentToBeDeactivated(object sender,
        DocumentCollectionEventArgs e)
        {
            FactoryDocument factoryDocument = FactoryDocument.Find(e.Document);
            if (factoryDocument != null)
            {
                factoryDocument.Deactivate(); // make sure transient graphics are erased
                FactoryDocumentToBeDeactivated(this, new FactoryDocumentEventArgs(factoryDocument));
            }
        }

        /// <summary>
        /// Resolves the Document and then the FactoryDocument; a document that is not tracked
        /// produces no event.
        /// </summary>
        internal void OnDocumentNeedsRefresh(Database database)
        {
            OnDocumentNeedsRefresh(Application.DocumentManager.GetDocument(database));
        }

        void OnDocumentNeedsRefresh(Document doc)
        {
            OnDocumentNeedsRefresh(FactoryDocument.Find(doc));
        }

        public void OnDocumentNeedsRefresh(FactoryDocument factoryDoc, RefreshOptions options = RefreshOptions.All)
        {
            if (factoryDoc != null)
                FactoryDocumentNeedsRefresh(this, new FactoryDocumentEventArgs(factoryDoc, options));
        }

        /// <summary>
        /// Treats the currently active document as newly created: it sets unit types and runs the
        /// same creation path as the AutoCAD event. Nothing happens when no document is active.
        /// </summary>
        public void DefaultDocumentCreated()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                AssetConfiguration.UnitType = DBUnitUtils.GetUnitType(doc.Database);
                UpdateUnitsType(doc.Database);
                documentCreated(doc);
            }
        }

        /// <summary>
        /// Sets only the length and angular unit types; callers set AssetConfiguration.UnitType
        /// separately, beforehand.
        /// </summary>
        public void UpdateUnitsType(Database db)
        {

            AssetConfiguration.LengthUnitType = DBUnitUtils.GetLengthUnitType(db);
            AssetConfiguration.AngularityUnitType = DBUnitUtils.GetAngularityUnitType(db);
        }
    }
}
