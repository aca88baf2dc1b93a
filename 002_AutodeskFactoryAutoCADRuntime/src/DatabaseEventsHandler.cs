using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Core;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.DatabaseExtension;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Data;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.Core.Settings;
using Autodesk.Factory.DataManagement;
using Autodesk.Factory.DwgUtils;
using Autodesk.Factory.FactoryHost;
using Autodesk.Factory.FileManagementSystem.Common;
using Autodesk.Factory.Models;
using Exception=System.Exception;
using FactoryDataModel = Autodesk.Factory.Core.Data.FactoryDataModel;

namespace Autodesk.Factory.AutoCAD.Runtime
{
    /// <summary>
    /// The DatabaseEventsHandler class is used to coordinate and track the various operations performed
    /// on Document object when raising Database event.
    /// </summary>
    internal sealed class DatabaseEventsHandler : IDisposable
    {
        #region Data member
        /// <summary>
        /// Reference to the currently active object
        /// </summary>
        private readonly Database m_database;
        /// <summary>
        /// Erase work is queued in these lists while the outermost transaction is ending, and
        /// flushed once no transaction is active.
        /// </summary>
        private readonly TransactionMonitor m_transactionMonitor;
        private IList<ObjectId<Polyline>> m_polylinePathsToBeRemoved = new List<ObjectId<Polyline>>();
        private IList<ObjectId<Models.Operation>> m_operationsToBeConverted = new List<ObjectId<Models.Operation>>();
        private readonly IList<ResourceInstance> m_resourceInstanceToBeRemoved;
        /// <summary>
        /// Key of the document value that is true while an offset is in progress; ObjectAppended
        /// reads it.
        /// </summary>
        private const string InOffsetCommand = "FACT_InOffsetCommand";

        /// <summary>
        /// True from the outermost transaction's end call until TransactionEnded sees zero active
        /// transactions, or until an abort. While it is true, erase handling queues its work
        /// instead of changing the model or the database.
        /// </summary>
        private bool TransactionShuttingDown { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Initialize a new instance of the DatabaseEventsHandler class with the given parameters. 
        /// </summary>
        /// <param name="database"> Reference to AutoCAD Database. </param>
        public DatabaseEventsHandler(Database database)
        {
            m_database = database;
            m_resourceInstanceToBeRemoved = new List<ResourceInstance>();
            // The monitor is created and owned here, and Dispose releases it.
            m_transactionMonitor = new TransactionMonitor(database);
            m_transactionMonitor.TransactionStarted += transactionMonitor_TransactionStarted;
            m_transactionMonitor.TransactionEnded += transactionMonitor_TransactionEnded;
            m_transactionMonitor.TransactionAborted += transactionMonitor_TransactionAborted;
            m_transactionMonitor.TransactionEndCalledOnOutermostTransaction += transactionMonitor_TransactionEndCalledOnOutermostTransaction;
        }
        #endregion

        #region Dispose Methods
        /// <summary>
        /// Handlers are unsubscribed before the monitor is disposed, so no transaction event
        /// reaches this instance afterwards.
        /// </summary>
        public void Dispose()
        {
            m_transactionMonitor.TransactionStarted -= transactionMonitor_TransactionStarted;
            m_transactionMonitor.TransactionEnded -= transactionMonitor_TransactionEnded;
            m_transactionMonitor.TransactionAborted -= transactionMonitor_TransactionAborted;
            m_transactionMonitor.TransactionEndCalledOnOutermostTransaction -= transactionMonitor_TransactionEndCalledOnOutermostTransaction;
            m_transactionMonitor.Dispose();
        }
        #endregion 

        #region Internal Methods

        /// <summary>
        /// Occurs before a drawing is saved.
        /// </summary>
        /// <remarks> This event is used to reset Inventor Project File path. </remarks>
        internal void BeginSave(object sender, DatabaseIOEventArgs e)
        {
            DwgInvUtils.ResetInventorProjectFile((Database) sender, e.FileName);
        }

        /// <summary>
        /// Occurs after a drawing has been saved.
        /// </summary>
        /// <remarks> This event is used to make changes to Resource Model that is to be saved in the .fopt file. </remarks>
        internal void SaveComplete(object sender, DatabaseIOEventArgs e)
        {
            var path = e.FileName;
            // Only .dwg files whose path the data management system can manage get a layout data
            // file. Other saves do nothing here.
            if (Path.GetExtension(path).Equals(".dwg", StringComparison.OrdinalIgnoreCase) && DataManagementSystem.CanManageData(path))
            {
                using (new WaitCursor())
                {
                    try
                    {
                        var db = (Database) sender;
                        // The layout is added to the recent list only after this save succeeds.
                        // Any failure is swallowed so the drawing save itself still completes.
                        DataManagementSystem.SaveFactoryModelForLayout(path, Host.FactoryDataModelHandler.GetFactoryModelFromCADLayout(db, FactoryDataModel.DomainType.AutoCAD), db.GetUnitType());
                        var dataFilePath = FactoryFileManagementSystem.GetDataFilePath(path);
                        RecentLayoutList.Instance.InsertLayout(dataFilePath);
                    }
                    catch (Exception) {}
                }
            }
            
        }

        /// <summary>
        /// Occurs when a system variable is set.
        /// </summary>
        /// <remarks>
        /// This event is used to catch the change in the INSUNITS
        /// system variable and hence change the Asset System's UnitType
        /// for it had been initially set to INSUNITS.
        /// </remarks>
        internal void SystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
        {
            var database = (Database) sender;
            // INSUNITS drives both the general and the length unit type. AUNITS drives only the
            // angular one. Nothing is updated when e.Changed is false.
            if (e.Changed && e.Name.Equals("INSUNITS", StringComparison.OrdinalIgnoreCase))
            {
                AssetConfiguration.UnitType = database.GetUnitType();
                AssetConfiguration.LengthUnitType = database.GetLengthUnitType();
            }
            else if (e.Changed && e.Name.Equals("AUNITS", StringComparison.OrdinalIgnoreCase))
            {
                AssetConfiguration.AngularityUnitType = database.GetAngularityUnitType();
            }
        }

        /// <summary>
        /// Occurs when the Erased property of a DBObject (or someone derived from that class) changes.
        /// </summary>
        /// <remarks>
        /// This event is used to capture any operation erase and update associated polyline path accordingly.
        /// </remarks>
        internal void ObjectErased(object sender, ObjectErasedEventArgs e)
        {
            // The event also fires when an object is unerased. Only a true erase is handled.
            if (e.DBObject.IsErased)
            {
                // This cheap class filter runs before the document lookup. Each Process method
                // below checks its own type again, so all three can safely see any object that
                // passes.
                if (e.DBObject.ObjectId.ObjectClass == RXObject.GetClass(typeof(BasePoint)) ||
                    e.DBObject.ObjectId.ObjectClass == RXObject.GetClass(typeof(Models.Operation)) ||
                    e.DBObject.ObjectId.ObjectClass == RXObject.GetClass(typeof(Polyline)) || DwgResourceIdentifier.IsResourceGeometry(e.DBObject))
                {
                    var doc = Application.DocumentManager.GetDocument(e.DBObject.Database);
                    if (doc != null)
                    {
                        var factoryDoc = FactoryDocument.Find(doc);
                        if (factoryDoc != null)
                        {
                            var modelsContainer = factoryDoc.ResourceService.FactoryModel.ModelsContainer;

                            ProcessResourceErasedEvent(sender, e, modelsContainer);
                            ProcessOperationErasedEvent(sender, e, modelsContainer);
                            ProcessExplicitPathErasedEvent(sender, e, modelsContainer);
                        }
                    }
                }
            }            
        }

        /// <summary>
        /// Occurs when an entity is appended to the object table.
        /// </summary>
        /// <remarks>
        /// This event is used to capture any entity append and remove its associated resource identifier if it is created using the offset utility.
        /// </remarks>
        internal void ObjectAppended(object sender, ObjectEventArgs e)
        {
            var doc = Application.DocumentManager.GetDocument(e.DBObject.Database);
            if (doc != null && doc.GetValue<bool>(InOffsetCommand))
            {
                if (e.DBObject.IsModifiedXData && DwgResourceIdentifier.IsResourceGeometry(e.DBObject))
                {
                    // remove xdata
                    DwgResourceIdentifier.RemoveResourceIdentifier(e.DBObject.ObjectId);
                }
            }
        }
        #endregion

        #region Database event handling methods for various objects
        /// <summary>
        /// Process resource erased event.
        /// </summary>
        /// <param name="e"> The <see cref="ObjectErasedEventArgs"/> that contains the event data. </param>
        /// <param name="modelsContainer"> The <see cref="ModelsContainer"/> to be updated. </param>
        private void ProcessResourceErasedEvent(object sender, ObjectErasedEventArgs e, ModelsContainer modelsContainer)
        {
            // Non-entities and geometry without a resource identifier are ignored.
            if (e.DBObject.IsErased && e.DBObject is Entity)
            {
                if (!DwgResourceIdentifier.IsResourceGeometry(e.DBObject))
                    return;

                var resourceInstance = DwgResourceUtilities.GetResourceInstanceFromGeometry(modelsContainer, e.DBObject);
                if (resourceInstance == null)
                {
                    return;
                }
                // Erasing the base point removes the whole resource instance. Erasing any other
                // geometry only drops that entity's handle from the 2D representation.
                if (e.DBObject.ObjectId.ObjectClass.DxfName == "FACTBASEPOINT")
                {
                    if (!TransactionShuttingDown)
                    {
                        // the resource instance is removed right away, so drop it from the
                        // list of resources pending removal.
                        if (m_resourceInstanceToBeRemoved.Contains(resourceInstance))
                        {
                            m_resourceInstanceToBeRemoved.Remove(resourceInstance);
                        }
                        modelsContainer.RootResourceInstance.RemoveChild(resourceInstance);
                    }
                    else
                    {
                        // During shutdown, removal waits for TransactionEnded. The Contains check
                        // keeps one entry per instance when several of its objects are erased.
                        if (!m_resourceInstanceToBeRemoved.Contains(resourceInstance))
                        {
                            m_resourceInstanceToBeRemoved.Add(resourceInstance);
                        }
                    }
                }
                else
                {
                    // The handles are edited on a copy and assigned back, so the property setter
                    // sees the change. A handle that is not listed leaves the data untouched.
                    var handles = resourceInstance.Representation2DData.EntityHandles.ToList();
                    if (handles.Contains(e.DBObject.ObjectId.Handle.Value))
                    {
                        handles.Remove(e.DBObject.ObjectId.Handle.Value);
                        resourceInstance.Representation2DData.EntityHandles = handles;
                    }
                }
            }
        }

        /// <summary>
        /// Handles explicit path removal when an operation is erased.
        /// </summary>
        /// <param name="e"> The <see cref="ObjectErasedEventArgs"/> that contains the event data. </param>
        private void ProcessOperationErasedEvent(object sender, ObjectErasedEventArgs e, ModelsContainer modelsContainer)
        {
            if (e.DBObject.IsErased)
            {
                if (e.DBObject.ObjectId.ObjectClass.DxfName == "FACTOPERATION")
                {
                    var operation = (Models.Operation)e.DBObject;
                    var nextOperation = operation.NextOperation;
                    // Only a polyline-mode connection owns an explicit path that may need erasing.
                    if (nextOperation.PathMode == ConnectionMode.Polyline)
                    {
                        var explicitPathId = nextOperation.ExplicitPath;
                        if (!explicitPathId.IsNull)
                        {
                            var operationReferences = OperationUtils.GetExplicitPathReferences(FactoryDocument.ResourceService.FactoryModel.ModelsContainer,
                                                                                               explicitPathId);
                            // operation references must be empty before deleting
                            if (!operationReferences.Any())
                            {
                                m_polylinePathsToBeRemoved.Add(explicitPathId);
                                if (!TransactionShuttingDown)
                                {
                                    // Outside shutdown the queue is flushed at once. Otherwise
                                    // TransactionEnded flushes it.
                                    RemoveExplicitPathPolyline();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes explicit polyline path that has no reference.
        /// </summary>
        private void RemoveExplicitPathPolyline()
        {
            if (!m_polylinePathsToBeRemoved.Any())
            {
                return;
            }
            // The queue is copied and cleared before erasing. Erasing raises further erase events
            // that may add to these lists, and this loop must not run over a list that changes
            // under it or erase the same path twice.
            var idsToRemove = new ObjectId<Polyline>[m_polylinePathsToBeRemoved.Count];
            m_polylinePathsToBeRemoved.CopyTo(idsToRemove, 0);
            m_polylinePathsToBeRemoved.Clear();
            foreach (var id in idsToRemove)
            {
                id.ForWrite(pl => pl.Erase(true));
            }
            // Analysis runs once per batch, not once per erased path.
            UpdateAnalysis();
        }

        /// <summary>
        /// Process explicit path erased event.
        /// </summary>
        private void ProcessExplicitPathErasedEvent(object sender, ObjectErasedEventArgs e, ModelsContainer modelsContainer)
        {
            if (e.DBObject.IsErased)
            {
                if (e.DBObject.ObjectId.ObjectClass == RXObject.GetClass(typeof(Polyline)))
                {
                    var poly2DId = new ObjectId<Polyline>(e.DBObject.ObjectId);
                    // Ordinary polylines are ignored. Only erasing an explicit path turns its
                    // referencing operations into direct connections.
                    if (ExplicitPathUtil.IsExplicitPath((Polyline)e.DBObject))
                    {
                        var operationReferences = OperationUtils.GetExplicitPathReferences(modelsContainer, poly2DId);
                        foreach (var operationReference in operationReferences)
                        {
                            m_operationsToBeConverted.Add(operationReference);
                        }
                        if (!TransactionShuttingDown)
                        {
                            ConvertToDirectPath();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts the explicit path to a direct connection path.
        /// </summary>
        private void ConvertToDirectPath()
        {
            if (!m_operationsToBeConverted.Any())
            {
                return;
            }
            // The queue is snapshot and cleared first for the same reason as in
            // RemoveExplicitPathPolyline.
            var ids = new ObjectId<Models.Operation>[m_operationsToBeConverted.Count];
            m_operationsToBeConverted.CopyTo(ids, 0);
            m_operationsToBeConverted.Clear();
            foreach (var operationId in ids)
            {
                OperationUtils.ConvertToDirectPath(FactoryDocument.ResourceService.FactoryModel.ModelsContainer, operationId, false);
            }
            UpdateAnalysis();
        }

        /// <summary>
        /// Analyzes the document to look for new path conflict.
        /// </summary>
        private void UpdateAnalysis()
        {
            // Conflict analysis runs only while optimization is active.
            if (FactoryDocument.Database.IsOptimizationActive)
            {
                FactoryDocument.Database.AnalysisEngine.Analyze();
            }
        }
        #endregion
        #region Transaction Events
        /// <summary>
        /// TransactionStarted event handler for TransactionMonitor
        /// </summary>
        internal void transactionMonitor_TransactionStarted(object sender, TransactionEventArgs e)
        {
            // do nothing
        }

        /// <summary>
        /// TransactionEnded event handler for TransactionMonitor
        /// </summary>
        internal void transactionMonitor_TransactionEnded(object sender, TransactionEventArgs e)
        {
            // Nested transaction ends are ignored. Queued work runs only when the outermost
            // transaction has finished and none is active.
            if (TransactionShuttingDown && m_database.TransactionManager.NumberOfActiveTransactions == 0)
            {
                TransactionShuttingDown = false;

                // remove resource instance from its parent resource instance's
                // child list and the models container list
                if (m_resourceInstanceToBeRemoved.Any())
                {
                    var modelsContainer = FactoryDocument.ResourceService.FactoryModel.ModelsContainer;
                    // Entries are taken from the front until the list is empty, so the list is
                    // never enumerated while it is modified.
                    while (m_resourceInstanceToBeRemoved.Count > 0)
                    {
                        var resourceInstance = m_resourceInstanceToBeRemoved[0];
                        m_resourceInstanceToBeRemoved.Remove(resourceInstance);
                        modelsContainer.RootResourceInstance.RemoveChild(resourceInstance);
                    }
                }

                // Flush order is resources, then unreferenced paths, then operations whose path
                // was erased.
                if (m_polylinePathsToBeRemoved.Any())
                {
                    RemoveExplicitPathPolyline();
                }

                if (m_operationsToBeConverted.Any())
                {
                    ConvertToDirectPath();
                }
            }
        }

        /// <summary>
        /// Looked up on each access from the database this handler was created for, not from the
        /// event sender.
        /// </summary>
        private FactoryDocument FactoryDocument
        {
            get
            {
                return FactoryDocument.Find(Application.DocumentManager.GetDocument(m_database));
            }
        }
        /// <summary>
        /// TransactionAborted event handler for TransactionMonitor
        /// </summary>
        internal void transactionMonitor_TransactionAborted(object sender, TransactionEventArgs e)
        {
            // An abort only clears the flag. Queued items are kept and go out with the next flush.
            if (TransactionShuttingDown)
            {
                TransactionShuttingDown = false;
            }
        }

        /// <summary>
        /// TransactionEndCalledOnOutermostTransaction event handler for TransactionMonitor
        /// </summary>
        internal void transactionMonitor_TransactionEndCalledOnOutermostTransaction(object sender, TransactionEventArgs e)
        {
            // Set when the outermost transaction starts ending. Erase events from then on are
            // deferred.
            TransactionShuttingDown = true;
        }
        #endregion
    }
}
