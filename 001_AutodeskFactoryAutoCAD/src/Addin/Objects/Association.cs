/*
 * Links a resource's base point entity to an action in the drawing's association network, so that
 * moving the base point feeds new positions into a transportation analysis. BuildAssociation
 * creates, in one transaction under a document lock, a custom action body, a read-only dependency
 * on the base point, a dependency body and the action that joins them. It records each action id
 * in a static list, and ResetAssociation later removes from a document's network only the actions
 * found in that list. When the network evaluates an action, ResourceAssocActionBody reads the base
 * point position and passes it to the analysis according to the current dragging state.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Core;
using Autodesk.Factory.AutoCAD.Core.Solvers;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Models;
using DwgResources = Autodesk.Factory.AutoCAD.Core.DwgResources;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    static class Association
    {
        /// <summary>
        /// Shared by every call and every drawing; ResetAssociation removes an id only when it
        /// finds that id in the network it is clearing, so ids from other drawings stay listed.
        /// </summary>
        private static List<ObjectId> addedActionIds = new List<ObjectId>();

        /// <summary>
        /// Build base point association for transportation analysis.
        /// </summary>
        /// <param name="factoryDoc"></param>
        /// <param name="resource"></param>
        /// <param name="analysisData"></param>
        public static void BuildAssociation(FactoryDocument factoryDoc, ResourceInstance resource,
            TransportationAnalysis analysisData)
        {
            if (factoryDoc == null)
            {
                throw new System.ArgumentNullException("factoryDoc");
            }

            if (resource == null)
            {
                throw new System.ArgumentNullException("resource");
            }
            // init
            var basePointHandle = resource.Representation2DData.BasePointHandle;
            // A zero handle means the resource has no base point entity, so the method returns
            // before taking any lock or starting a transaction.
            if (basePointHandle == 0)
            {
                return;
            }

            var currentDoc = factoryDoc.NativeDocument;
            var currentDwg = currentDoc.Database;
            // A second check through the resource service: if it yields no base point id, nothing
            // is built.
            if (DwgResources.ResourceService.GetBasePointId(resource.Representation2DData) == null)
            {
                return;
            }

            // The lock covers all of the steps below, so the objects added to the database and to
            // the network are committed together in one transaction.
            using (currentDoc.LockDocument("FACT_BuildAssociation"))
            {
                using (var trans = currentDwg.TransactionManager.StartTransaction())
                {
                    // Resolves the stored handle to an object id in this drawing, without creating
                    // an id if the handle is not found.
                    var basePointId = currentDwg.GetObjectId(false, new Handle(basePointHandle), 0);
                    var basePoint = trans.GetObject(basePointId, OpenMode.ForRead);
                    var type = RXObject.GetClass(typeof(AssocDependencyPE));
                    // Queries the base point's class for an AssocDependencyPE protocol extension;
                    // if it has none the cast yields null and the build goes on.
                    var assocDependency =
                        RXObject.Create(basePoint.QueryX(type), false) as AssocDependencyPE;
                    // An entity whose protocol extension refuses dependencies gets no association,
                    // and the transaction is left without a commit.
                    if (assocDependency != null && !assocDependency.AllowsDependencies(basePoint, false))
                    {
                        return;
                    }

                    // The manager is initialized before the network is fetched; the true argument
                    // has the network created under the named key when the drawing lacks one.
                    AssocManager.Initialize();
                    var assocNetworkId =
                        AssocNetwork.GetInstanceFromDatabase(currentDwg, true, "ACAD_ASSOCNETWORK");
                    var assocNetwork = (AssocNetwork) trans.GetObject(assocNetworkId, OpenMode.ForWrite);

                    // Create the action body.
                    var actionBody = new ResourceAssocActionBody(factoryDoc, analysisData);
                    // The body must have a database id before the action can point to it by id
                    // further down.
                    var actionBodyId = currentDwg.AddDBObject(actionBody);
                    trans.AddNewlyCreatedDBObject(actionBody, true);

                    using (var assocDep = new AssocDependency())
                    {
                        var depId = currentDwg.AddDBObject(assocDep);

                        // Attach the depBodyObjId to entity.
                        var compId = new CompoundObjectId();
                        // The compound id pairs the base point id with this database, so the
                        // dependency targets the base point entity itself.
                        compId.Set(basePointId, currentDwg);
                        assocDep.AttachToObject(compId);

                        // Set the dependency.
                        // Indicate that this dependency is a read dependency.
                        assocDep.IsReadDependency = true;

                        // Indicate that this dependency is not a write dependency.
                        assocDep.IsWriteDependency = false;
                        // Create the dependency body.
                        var depBody = new ResourceAssocDependencyBody();
                        var depBodyObjId = currentDwg.AddDBObject(depBody);
                        trans.AddNewlyCreatedDBObject(depBody, true);

                        // Create the action.
                        var action = new AssocAction();
                        var actionId = currentDwg.AddDBObject(action);
                        trans.AddNewlyCreatedDBObject(action, true);
                        // The id is recorded in the static list as soon as the action joins the
                        // network, so ResetAssociation can find it later.
                        assocNetwork.AddAction(actionId, false);
                        // Record all added action here, so can be cleared afterwards to avoid recompute issue
                        addedActionIds.Add(actionId);

                        action.ActionBody = actionBodyId;

                        // Set the action owner and add a dependency. They will be committed once the action is committed.
                        actionBody.AddDependency(depId, true);

                        // Set the dependency body.
                        assocDep.DependencyBody = depBodyObjId;
                    }

                    // If any step before this throws, the transaction is disposed without a commit
                    // and none of the new objects are kept.
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Clear all association
        /// Used when data is reloaded, e.g. after synchronization.
        /// </summary>
        /// <param name="document"></param>
        public static void ResetAssociation(Document document)
        {
            using (document.LockDocument("FACT_DestroyAllAssociation"))
            {
                var currentDwg = document.Database;
                using (var trans = currentDwg.TransactionManager.StartTransaction())
                {
                    AssocManager.Initialize();
                    // First clear read association to avoid 2.x correspond issue
                    var assocNetworkId =
                        AssocNetwork.GetInstanceFromDatabase(currentDwg, true, "ACAD_ASSOCNETWORK");
                    var assocNetwork = (AssocNetwork) trans.GetObject(assocNetworkId, OpenMode.ForWrite);
                    // Only actions listed in addedActionIds are removed; any other actions in the
                    // network are left untouched, and each removed id also leaves the list.
                    var aaids = assocNetwork.GetActions;
                    foreach (ObjectId aid in aaids)
                    {
                        if (addedActionIds.Contains(aid))
                        {
                            // Remove an action from an association network.
                            assocNetwork.RemoveAction(aid, true);
                            addedActionIds.Remove(aid);
                        }
                    }

                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Define the class. This class implements the AssocBodyAction
        /// </summary>
        private class ResourceAssocActionBody: AssocActionBody
        {
            /// <summary>
            /// Not set by the constructor; it is looked up from the base point on the first
            /// evaluation and reused afterwards.
            /// </summary>
            private ResourceInstance m_resourceInstance;
            private readonly FactoryDocument m_factoryDoc;
            private readonly FactoryDatabase m_factoryDatabase;
            private readonly TransportationAnalysis AnalysisData;

            internal ResourceAssocActionBody(FactoryDocument factoryDoc, TransportationAnalysis analysisData)
            {
                m_factoryDoc = factoryDoc;
                m_factoryDatabase = factoryDoc.Database;
                AnalysisData = analysisData;
            }

            /// <inheritdoc />
            public override void EvaluateOverride()
            {
                // While optimization is inactive, evaluation returns at once and sets no status at
                // all.
                if (!m_factoryDatabase.IsOptimizationActive)
                {
                    return;
                }

                // Index 0 is used as the only dependency, the one that BuildAssociation attached
                // to this body.
                ObjectIdCollection pDeps = GetDependencies(true, true);
                using (var trans = Database.TransactionManager.StartTransaction())
                {
                    // Find the dependent entity and base point entity.
                    var assocDep = (AssocDependency) trans.GetObject(pDeps[0], OpenMode.ForRead);
                    var baseId = assocDep.DependentOnObject;
                    // A null or erased base point ends evaluation with no analysis update and no
                    // status change.
                    if (baseId.IsNull || baseId.IsErased)
                    {
                        return;
                    }
                    Point3d position;
                    // The base point is opened through a transaction tied to this action, and its
                    // position is copied out before that transaction is disposed.
                    using (var assocTran = new AssocObjectTransaction(this))
                    {
                        var basePoint = (BasePoint) assocTran.GetDBObject(baseId, OpenMode.ForRead, false, false);
                        position = basePoint.Position;
                    }

                    if (m_resourceInstance == null)
                    {
                        m_resourceInstance = baseId.ResourceInstance();
                    }

                    // The analysis is told which base point moved, by handle value, before the
                    // dragging state is checked.
                    AnalysisData.OnBasePointMoved(baseId.Handle.Value);
                    var pState = currentEvaluationCallback().DraggingState();
                    // Does not work for out-of-range drag release check case.
                    if (pState == AssocDraggingState.FirstSampleAssocDraggingState ||
                        pState == AssocDraggingState.IntermediateSampleAssocDraggingState)
                    {
                        AnalysisData.UpdateTransportationDataWithNewPosition(m_resourceInstance, position, true);
                    }
                    else if (pState == AssocDraggingState.LastSampleAssocDraggingState)
                    {
                        // On the last sample the position is stored and the resource leaves the
                        // moved set; the full analysis and the editor regen run only when
                        // HasMovedResource reports that no moved resources are left.
                        AnalysisData.UpdateResourcePosition(m_resourceInstance, position);
                        AnalysisData.RemoveMovedResource(m_resourceInstance);
                        if (!AnalysisData.HasMovedResource)
                        {
                            AnalysisData.Analyze();
                            m_factoryDoc.NativeDocument.Editor.Regen();
                        }
                    }

                    trans.Commit();
                }
                // The action is marked as changed directly, both through SetStatus and through the
                // Status property, after the transaction is committed.
                SetStatus(AssocStatus.ChangedDirectlyAssocStatus, false, true);
                Status = AssocStatus.ChangedDirectlyAssocStatus;
            }
        }

        private class ResourceAssocDependencyBody : AssocDependencyBody
        {
            public override void EvaluateOverride()
            {
                // Every evaluation of the dependency body reports it as changed directly, with no
                // checks.
                SetStatus(AssocStatus.ChangedDirectlyAssocStatus, false);
            }
        }
    }
}
