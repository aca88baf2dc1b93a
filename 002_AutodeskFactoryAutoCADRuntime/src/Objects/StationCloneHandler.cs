/*
 * Turns copies of station geometry made by an AutoCAD deep clone into new stations, or into plain
 * entities when only part of a station was copied. The handler subscribes to the database's
 * BeginDeepCloneTranslation in its constructor but acts only between Activate and Deactivate. It
 * requires every pair in the id map to be cloned. It then groups the cloned resource geometry by
 * source ResourceInstance, strips the resource identifier from every copy, and rebuilds a station
 * only for groups that hold all of the source's geometries. Afterwards the document manager is
 * told that the database needs a refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Factory.Models;
using Autodesk.Factory.Linq;
using Autodesk.Factory.Core.Misc;

using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Core.DwgResources;

using AcadAppServices = Autodesk.AutoCAD.ApplicationServices;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using AcadDbIntServices = Autodesk.AutoCAD.DatabaseServices;

using AcadDatabase = Autodesk.AutoCAD.DatabaseServices.Database;
using AcadDocument = Autodesk.AutoCAD.ApplicationServices.Document;
using AcadId = Autodesk.AutoCAD.DatabaseServices.ObjectId;
using AcadEntity = Autodesk.AutoCAD.DatabaseServices.Entity;

using AcadGeometry = Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;

using FactoryModels = Autodesk.Factory.Models;
using Station = Autodesk.Factory.Models.ResourceInstance;

namespace Autodesk.Factory.AutoCAD.Runtime.Objects
{
    internal sealed class StationCloneHandler : IDisposable
    {
        #region Fields

        /// <summary>
        /// Set by Activate and cleared by Deactivate; while it is false, clone events pass through
        /// unchanged.
        /// </summary>
        bool isActive = false;

        AcadDatabase m_db;

        #endregion         

        #region Constructor and Dispose

        internal StationCloneHandler(AcadDatabase database)
        {
            m_db = database;

            database.BeginDeepCloneTranslation += new AcadDbIntServices.IdMappingEventHandler(BeginDeepCloneTranslation);
        }

        public void Dispose()
        {
            if (m_db != null)
            {
                // Removing a freshly built delegate works because delegates compare equal when
                // their target and method match.
                m_db.BeginDeepCloneTranslation -= new AcadDbIntServices.IdMappingEventHandler(BeginDeepCloneTranslation);

                m_db = null;
            }
        }

        #endregion        

        internal void Activate()
        {
            isActive = true;
        }

        internal void Deactivate()
        {
            isActive = false;
        }

        #region BeginDeepCloneTranslation

        private void BeginDeepCloneTranslation(object sender, AcadDbIntServices.IdMappingEventArgs e)
        {
            if (!isActive)
                return;

            var database = (AcadDatabase)sender;

            List<AcadDbIntServices.ObjectId> copiedObjectIds = new List<AcadDbIntServices.ObjectId>();
            // A single uncloned pair in the mapping ends the handler, so no identifiers are
            // stripped and no station is created.
            if (!HaveCopiedObjects(e.IdMapping, out copiedObjectIds))
                return;

            using (var transaction = database.TransactionManager.StartTransaction()) //remove the station identifier of the entity
            {
                //get all entity ids that have station identifier
                var entityIds = copiedObjectIds.Where(id => id.IsResourceGeometry());

                // Groups copied geometry ids by the source instance they still reference; copies
                // whose ResourceInstance lookup returns null are skipped.
                var instanceToIds = new Dictionary<ResourceInstance, IEnumerable<AcadId>>();
                foreach (var entityId in entityIds)
                {
                    Station resInstance = entityId.ResourceInstance();
                    if (resInstance == null)
                        continue;

                    if (!instanceToIds.ContainsKey(resInstance))
                    {
                        var id = new List<AcadId>();
                        id.Add(entityId);
                        instanceToIds.Add(resInstance, id);
                    }
                    else
                    {
                        var ids = instanceToIds[resInstance].ToList();
                        ids.Add(entityId);
                        instanceToIds[resInstance] = ids;
                    }
                }
                
                //only when all the source objects have been copied, will we create a new station
                var needCopyInstances = new Dictionary<ResourceInstance, IEnumerable<AcadId>>();

                foreach (var pairInstIds in instanceToIds)
                {
                    // Example: the source has three geometries and two were copied, so CountEqual
                    // fails and no station is made. Both copies still lose their identifier below
                    // and stay plain entities.
                    if (pairInstIds.Key.GetAllGeometries(database).CountEqual(pairInstIds.Value))
                       needCopyInstances.Add(pairInstIds.Key, pairInstIds.Value);
                    
                    foreach(var entityId in pairInstIds.Value)
                    { 
                        entityId.RemoveResourceIdentifier();
                    }
                }

                // When Lisp has started in the document, identifiers are still removed but no
                // station is created.
                if (!AcadApp.DocumentManager.GetDocument(database).GetLispStarted())
                {
                    var modelsContainer = database.ResourceService().FactoryModel.ModelsContainer;
                    CreateStations(needCopyInstances, database, modelsContainer);                                        
                }   

                transaction.Commit(); 
            }

            // The refresh request runs only after the transaction has committed.
            FactoryApplication.DocumentManager.OnDocumentNeedsRefresh(database);
        }

        private static bool HaveCopiedObjects(AcadDbIntServices.IdMapping idMapping, out List<AcadDbIntServices.ObjectId> copiedObjectIds)
        {
            copiedObjectIds = new List<AcadDbIntServices.ObjectId>();

            foreach (AcadDbIntServices.IdPair idPair in idMapping)  //operate the object one by one
            {
                // Returns false at the first uncloned pair; copiedObjectIds then holds only the
                // pairs seen before it.
                if (!idPair.IsCloned)
                    return false;

                copiedObjectIds.Add(idPair.Value);
            }

            return true;
        }

        private void CreateStations(Dictionary<FactoryModels.ResourceInstance, IEnumerable<AcadId>> needCopiedInstances, AcadDatabase database, FactoryModels.ModelsContainer modelsContainer)
        {
            foreach (var instance in needCopiedInstances.Keys)
            {
                // The new name comes from the root resource's children through
                // SetCopiedResourceName, and it is computed before any geometry is read.
                var stationName = modelsContainer.ResourceRootId.Use(r => r.Children).SetCopiedResourceName(instance);

                AcadId basePointId = AcadId.Null;
                List<AcadId> selectEntityIds = new List<AcadId>();
                using (var transaction = database.TransactionManager.StartOpenCloseTransaction())
                {
                    foreach (var entityId in needCopiedInstances[instance])
                    {
                        // An entity that opens as a BasePoint becomes the base point, and if
                        // several do, the last one wins. basePointId stays Null when none does.
                        // Every other entity is collected for the new station.
                        if (transaction.GetObject(entityId, AcadDbIntServices.OpenMode.ForRead) is BasePoint)
                            basePointId = entityId;
                        else
                            selectEntityIds.Add(entityId);
                    }

                    transaction.Commit();
                }

                CreateCopiedResourceInstance(database, modelsContainer, instance, selectEntityIds, stationName, basePointId);
            }
        }

        private Station CreateCopiedResourceInstance(AcadDatabase database, FactoryModels.ModelsContainer modelsContainer, Station sourceInstance, IEnumerable<AcadId> selectEntityIds, string stationName, AcadId basePointId)
        {
            using (var transaction = database.TransactionManager.StartTransaction())
            {
                //create the copied instance
                var copiedInstance = new Station(modelsContainer, sourceInstance, stationName);

                // Handles are stored with the base point first, then selectEntityIds in order; a
                // base point plus two entities gives three handles.
                List<long> entityHandles = new List<long>();
                // Set base point as station.
                basePointId.SetResource(copiedInstance, true);
                DwgResourceIdentifier.AddBasePointIdentifier(basePointId, false);
                entityHandles.Add(basePointId.Handle.Value);

                bool isBasePoint = true;  //the base point of station should be the primary point
                foreach (var entityId in selectEntityIds)
                {
                    // Only the first entity in selectEntityIds is passed true; every later entity
                    // gets false.
                    entityId.SetResource(copiedInstance, isBasePoint);
                    isBasePoint = false;

                    entityHandles.Add(entityId.Handle.Value);
                }

                // Assigned after all entities are linked, and committed together with those links.
                copiedInstance.Representation2DData.EntityHandles = entityHandles;

                transaction.Commit();

                return copiedInstance;
            }
        }

        #endregion

    }
}
