#region Acesso Classes

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

using ObjectId = Autodesk.AutoCAD.DatabaseServices.ObjectId;
using TypedValue = Autodesk.AutoCAD.DatabaseServices.TypedValue;

using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.DwgUtils;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.Models;
#endregion

namespace Autodesk.Factory.AutoCAD.Runtime.Requests
{
    /// <summary>
    /// Class to create resource and the station for each resource
    /// </summary>
    public sealed class CreateResourceRequest
    {
        private readonly Action<FactoryDocument> ClearPropertyPalette;
        private readonly string StationFormat;
        private readonly string StationCreateFailed;
        private readonly string StationCreateFailedDetailLockedLayer;
        private readonly string SelectConnectorPrompt;

        private FactoryDocument FactoryDocument;

        public CreateResourceRequest(Action<FactoryDocument> clearPropertyPalette, string stationFormat,
            string stationCreateFailed, string stationCreateFailedDetailLockedLayer, string selectConnectorPrompt)
        {
            if (clearPropertyPalette == null) throw new ArgumentNullException("clearPropertyPalette");
            ClearPropertyPalette = clearPropertyPalette;

            if (string.IsNullOrEmpty(stationFormat)) throw new ArgumentNullException("stationFormat");
            StationFormat = stationFormat;

            if (string.IsNullOrEmpty(stationCreateFailed)) throw new ArgumentNullException("stationCreateFailed");
            StationCreateFailed = stationCreateFailed;

            if (string.IsNullOrEmpty(stationCreateFailedDetailLockedLayer)) throw new ArgumentNullException("stationCreateFailedDetailLockedLayer");
            StationCreateFailedDetailLockedLayer = stationCreateFailedDetailLockedLayer;

            if (string.IsNullOrEmpty(selectConnectorPrompt)) throw new ArgumentNullException("selectConnectorPrompt");
            SelectConnectorPrompt = selectConnectorPrompt;
        }

        #region public entry point

        /// <summary>
        /// Create the Resources and Stations
        /// </summary>
        /// <param name="factoryDoc">The document which create Resource Request</param>
        public void Execute(FactoryDocument factoryDoc)
        {
            // Step 1.
            if(factoryDoc == null) throw new ArgumentNullException("factoryDoc");
            FactoryDocument = factoryDoc;

            // Step 2.
            SelectedEntities = GetSelectedEntities(FactoryDocument);

            // Step 3.
            HasStations = factoryDoc.HasStations();
        }

        #endregion

        #region public properties

        /// <summary>
        /// Get the selected entities in the document
        /// </summary>
        public SelectionSet SelectedEntities { get; private set; }

        /// <summary>
        /// Indicates if the document has station(s)
        /// </summary>
        public bool HasStations { get; private set; }

        #endregion

        #region private helper methods

        private static SelectionSet GetSelectedEntities(FactoryDocument factDoc)
        {
            SelectionSet selectionSet = null;
            var selResult = factDoc.NativeDocument.Editor.SelectImplied();

            if (selResult == null)
                return null;

            if (factDoc.Selection.IsStarted)
                factDoc.Selection.IsStarted = false;

            if (selResult.Status == PromptStatus.OK)
                selectionSet = selResult.Value;

            return selectionSet;
        }

        /// <summary>
        /// Creates the resource (the resource instance and its representation and marks the drawing dirty)
        /// </summary>
        /// <param name="selectEntityIds">The ids of the selected entities</param>
        /// <param name="index">the next station number</param>
        /// <returns></returns>
        public ResourceInstance CreateResourceInstance(IEnumerable<ObjectId> selectEntityIds, ref int index)
        {
            var resourceService = FactoryDocument.ResourceService;
            var db = FactoryDocument.NativeDocument.Database;

            // Step 9.
            using (var trans = db.TransactionManager.StartTransaction())
            {
                var cont = resourceService.FactoryModel.ContainerId;
                // GetUniqueDisplayName advances index past names already used by the root's
                // children, so the caller's counter stays in step with the names handed out.
                var displayName = cont['r'].ResourceRootId['r'].Children
                    .GetUniqueDisplayName(StationFormat, ref index);

                var args = new DwgResourceEntityArgs(
                    db,
                    selectEntityIds,
                    null
                );

                var resInstance = resourceService.CreateResourceInstance(args, displayName);
                trans.Commit();
                return resInstance;
            }
        }

        /// <summary>
        /// Process the selection of Stations by then setting their connection point and default values
        /// </summary>
        /// <param name="selectionSet">The selection set of currently selected stations</param>
        /// <param name="selectEntityIds">The list of Selected Entities</param>
        /// <param name="currentResource">The currently selected resource</param>
        /// <param name="hasStations">Flag to dictate if this resource is a station.</param>
        public void ProcessSelection(SelectionSet selectionSet, List<ObjectId> selectEntityIds, ResourceInstance currentResource, bool hasStations)
        {           
            // An implied selection may contain geometry already owned by a resource; those ids are
            // dropped from the implied selection and the set is read again, so it may come back
            // null and fall through to the prompt.
            if (selectionSet != null)
            {
                RemoveExistingResourceGeometry(selectionSet, FactoryDocument);
                selectionSet = GetSelectedEntities(FactoryDocument);
            }

            // Select resource
            // Step 6
            if (selectionSet == null)
            {
                if (!SelectResource(FactoryDocument, currentResource, hasStations, out selectionSet))
                {
                    ClearPropertyPalette(FactoryDocument);
                    return;
                }
            }

            // Handle selected entities
            // Step 8.
            if (selectionSet != null)
            {
                // Ids are appended, not replaced, so the caller's list keeps any ids it already
                // held.
                var ids = selectionSet.GetObjectIds();

                if (ids != null)
                    selectEntityIds.AddRange(ids);

                // The locked-layer check runs after the ids are added, so on failure the list
                // still holds them and the error is only reported; the caller has to check the
                // layers itself or it will go on.
                if (selectEntityIds.IsAnyEntityOnLockedLayer())
                {
                    ErrorReporter.ReportError(StationCreateFailed, StationCreateFailedDetailLockedLayer);
                    return;
                }
            }
        }

        /// <summary>
        /// Prompt's the user to select a resource in the AutoCAD Editor
        /// </summary>
        /// <param name="facDoc">The Factory Document containing the resource</param>
        /// <param name="currentResource">The Resource to perform operations on</param>
        /// <param name="hasStations">Flag to determine if this resource has stations or not</param>
        /// <param name="selectionSet">Method's output parameter to place the selected resources</param>
        /// <returns></returns>
        private static bool SelectResource(FactoryDocument facDoc, ResourceInstance currentResource,bool hasStations, out SelectionSet selectionSet)
        {
            var document = facDoc.NativeDocument;

            var peo = new PromptSelectionOptions();
            var selHandler = new Editor_SelectionAddedHandler(facDoc);
            document.Editor.SelectionAdded += selHandler.SelectionAdded;
            var psr = document.Editor.GetSelection(peo);
            document.Editor.SelectionAdded -= selHandler.SelectionAdded;

            // Step 7.
            if (psr.Status == PromptStatus.Cancel)
            {
                var resourceService = facDoc.ResourceService;
                using (var trans = document.Database.TransactionManager.StartTransaction())
                {
                    resourceService.RemoveResourceInstance(currentResource);
                    trans.Commit();
                }
                // Selection is restarted only when the document already had stations, so the
                // station workflow stays active after a cancel.
                if (hasStations)
                    facDoc.Selection.IsStarted = true;
                selectionSet = null;
                return false;
            }

            selectionSet = psr.Value;
            return true;
        }

        /// <summary>
        /// Prompts the user to select a connection point to associate with the current resource
        /// </summary>
        /// <param name="facDoc">The Factory Document containing the resource</param>
        /// <param name="currentResource">The Resource to perform operations on</param>
        /// <param name="selectEntityIds">The list of entity Ids to use to calculate the default connection point</param>
        /// <param name="hasStations">Flag to determine if this resource has stations or not</param>
        /// <param name="selectConnectorPrompt">The message to display to the user when prompting them to pick a point</param>
        /// <param name="point3d">Method's output parameter for the picked connection point</param>
        /// <returns>Prompt Status</returns>
        public static PromptStatus SelectConnectionPoint(FactoryDocument facDoc, ResourceInstance currentResource,
            ICollection<ObjectId> selectEntityIds, bool hasStations, string selectConnectorPrompt, out Point3d? point3d)
        {
            var document = facDoc.NativeDocument;
            // AllowNone lets Enter return PromptStatus.None, which is read as "use the default
            // point" instead of an error.
            var ppo = new PromptPointOptions("\n" + selectConnectorPrompt)
            {
                AllowNone = true
            };

            var editor = document.Editor;
            var ppr = editor.GetPoint(ppo);

            // Step 10.
            if (ppr.Status == PromptStatus.Cancel)
            {
                var resourceService = facDoc.ResourceService;
                using (var trans = document.Database.TransactionManager.StartTransaction())
                {
                    resourceService.RemoveResourceInstance(currentResource);
                    trans.Commit();
                }
                if (hasStations)
                    facDoc.Selection.IsStarted = true;

                point3d = null;
                return PromptStatus.Cancel;
            }

            // User press enter when skip the selection
            Point3d pt;
            if (ppr.Status == PromptStatus.None)
            {
                // With no entities there are no extents to centre on, so None is returned with a
                // null point and no default is computed.
                if (selectEntityIds.Count == 0) // skip the whole process if multiple selection and the count is 0
                {
                    point3d = null;
                    return PromptStatus.None;
                }

                // The default point is already in world coordinates, so it is used as it is.
                pt = CalculateDefaultConnectionPoint(selectEntityIds);
            }
            else
            {
                // GetPoint returns UCS coordinates; the resource stores world coordinates.
                pt = editor.Ucs2Wcs(ppr.Value);
            }
            point3d = pt;
            return ppr.Status;
        }

        /// <summary>
        /// Centre of the combined bounding box of the entities; for example, extents
        /// (0,0,0)-(10,4,2) give (5,2,1).
        /// </summary>
        public static Point3d CalculateDefaultConnectionPoint(IEnumerable<ObjectId> selectEntityIds)
        {
            var extents = GeometryUtils.CalculateGeometryBox(selectEntityIds);
            var minPoint = extents.MinPoint;
            var maxPoint = extents.MaxPoint;
            return new Point3d((minPoint.X + maxPoint.X) / 2.0, 
                               (minPoint.Y + maxPoint.Y) / 2.0,
                               (minPoint.Z + maxPoint.Z) / 2.0);
        }

        public void SetConnectionPoint(ResourceInstance currentResource, ICollection<ObjectId> selectEntityIds,
            bool hasStations, int index, Action AddNode)
        {
            Point3d? point3d; // Change the current point to the WCS.
            var promptStatus = SelectConnectionPoint(FactoryDocument, currentResource, selectEntityIds, hasStations, SelectConnectorPrompt, out point3d);
            // A null point has two causes: Cancel, where the resource was already removed and the
            // palette is cleared, and None with no selected entities, where the node is added
            // without any connection point.
            if (point3d == null)
            {
                if (promptStatus == PromptStatus.None)
                    AddNode.Invoke();

                if (promptStatus == PromptStatus.Cancel)
                {
                    ClearPropertyPalette(FactoryDocument);
                    return;
                }
            }
            else
            {
                SetConnectionPointInternal(currentResource, selectEntityIds, point3d, AddNode);
            }

            // Reached on None and on a picked point, but never on Cancel; the caller's index,
            // already advanced by the unique-name search, is stored so the next station continues
            // numbering from it.
            FactoryDocument.StationIndex = index;
            FactoryDocument.Selection.IsStarted = true;
        }

        public void SetConnectionPointWithoutInteraction(ResourceInstance currentResource, ICollection<ObjectId> selectEntityIds,
            Point3d? connectionPt, int index, Action AddNode)
        {
            // Without a point given, the bounding-box centre is used, so there is always a point
            // to pass on.
            if (connectionPt == null)
            {
                connectionPt = CalculateDefaultConnectionPoint(selectEntityIds);
            }

            SetConnectionPointInternal(currentResource, selectEntityIds, connectionPt, AddNode);
            FactoryDocument.StationIndex = index;
        }

        private void SetConnectionPointInternal(ResourceInstance currentResource, ICollection<ObjectId> selectEntityIds,
            Point3d? connectionPt, Action AddNode)
        {
            // The node is added before the resource is updated and the palette is refreshed, so
            // the palette can show the new node.
            AddNode();
            // Let property palette display the right information
            FactoryApplication.DocumentManager.OnDocumentNeedsRefresh(FactoryDocument, RefreshOptions.Properties);

            var document = FactoryDocument.NativeDocument;
            // Step 11.
            using (var trans = document.Database.TransactionManager.StartTransaction())
            {
                var args = new DwgResourceEntityArgs(
                    document.Database,
                    selectEntityIds,
                    connectionPt
                    );
                FactoryDocument.ResourceService.UpdateResourceInstance(args, currentResource, currentResource.DisplayName);
                trans.Commit();
            }
        }

        private static void RemoveExistingResourceGeometry(SelectionSet selectionSet, FactoryDocument factDoc)
        {
            var ids = selectionSet.GetObjectIds();
            var filterList = new List<ObjectId>();
            // A transaction is opened because ResourceInstance lookups read database objects;
            // nothing is committed since nothing is changed.
            using (factDoc.NativeDatabase.TransactionManager.StartTransaction())
            {
                foreach (var id in ids)
                {
                    if (DatabaseExtensions.ResourceInstance(id) == null)
                    {
                        filterList.Add(id);
                    }
                }
                var ed = factDoc.NativeDocument.Editor;
                ed.SetImpliedSelection(filterList.ToArray());
                ed.UpdateScreen();
            }
        }

        /// <summary>
        /// While the user selects, removes entities that already belong to a resource's 2D
        /// representation, so they cannot be picked for a second resource.
        /// </summary>
        private class Editor_SelectionAddedHandler
        {
            private readonly FactoryDocument FactoryDocument;

            internal Editor_SelectionAddedHandler(FactoryDocument factoryDoc)
            {
                if (factoryDoc == null) throw new ArgumentNullException("factoryDoc");
                FactoryDocument = factoryDoc;
            }

            internal void SelectionAdded(object sender, SelectionAddedEventArgs e)
            {
                if(e.AddedObjects == null || e.AddedObjects.Count == 0)
                    return;

                using (FactoryDocument.NativeDatabase.TransactionManager.StartTransaction())
                {
                    // e.Remove(i) leaves AddedObjects in place, so indexes stay valid for the rest
                    // of the loop.
                    for (int i = 0; i < e.AddedObjects.Count; i++)
                    {
                        var selobjId = e.AddedObjects[i].ObjectId;

                        var resource = DatabaseExtensions.ResourceInstance(selobjId);
                        if (resource != null)
                        {
                            if(resource.Representation2DData.EntityHandles.Contains(selobjId.Handle.Value))
                                e.Remove(i);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
