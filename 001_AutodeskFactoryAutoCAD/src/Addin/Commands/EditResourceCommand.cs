/*
 * Redefines the drawing entities and the connection point of the single resource instance selected
 * on the Resources tab. OnExecute stores that instance and the document in properties, which
 * editor_SelectionAdded and SelectConnectionPoint read later. It then pauses the document's
 * selection mode and prompts first for entities and then for a connection point, restoring
 * selection mode on each return after the pause. With both answers, it redefines the part paths of
 * operations that start or end at the resource and updates the resource instance from the new
 * entities and point. Finally it commits and broadcasts "FactoryStationEdited" through the
 * messenger.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Requests;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    internal sealed class EditResourceCommand : FactoryAddinCommand
    {
        public const string COMMAND_STRING = "FACT_EditStation";

        public EditResourceCommand() : base(AddinCommandFlags.HideOptimizationIndicators)
        {
            this.CommandString = COMMAND_STRING;
        }

        [CommandMethod("FACT", COMMAND_STRING, CommandFlags.Modal)]
        public override void ACADEntryPoint()
        {
            base.Execute();
        }

        protected override bool OnCanExecute()
        {
            if (FactoryAddin.RibbonViewModel.NotInPlaceEditXRef && FactoryAddin.RibbonViewModel.InModelSpace)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Both are set in OnExecute before the prompts. The SelectionAdded handler compares
        /// against ResourceInstance, and SelectConnectionPoint takes its editor from
        /// FactoryDocument.
        /// </summary>
        private ResourceInstance ResourceInstance { get; set; }
        private FactoryDocument FactoryDocument { get; set; }

        protected override void OnExecute(FactoryDocument factoryDoc)
        {
            //Set Resources Viewport
            var viewModelCollection = factoryDoc.GetBrowserViewModelSelectedNodes(ResourceBrowserPalette.ResourceBrowserTab.Resources);
            // Exactly one selected node is required; zero or several end the command silently, as
            // does a node whose data object is not a ResourceInstance.
            if (viewModelCollection.Count != 1)
            {
                return;
            }
            var resourceInstance = viewModelCollection.ElementAt(0).DataObject as ResourceInstance;
            if (resourceInstance == null)
            {
                return;
            }

            this.ResourceInstance = resourceInstance;
            this.FactoryDocument = factoryDoc;

            var selectionStarted = factoryDoc.Selection.IsStarted;
            if (selectionStarted)
            {
                // Selection mode is switched off for the prompts and switched back on later only
                // if it was on at entry.
                factoryDoc.Selection.IsStarted = false;
            }

            var dwgDoc = factoryDoc.NativeDocument;
            var editor = dwgDoc.Editor;
            var options = new PromptSelectionOptions();

            editor.SetImpliedSelection(new ObjectId[0]);

            // The handler is attached only for the duration of the GetSelection prompt, so it
            // filters objects while they are being picked.
            editor.SelectionAdded += editor_SelectionAdded;
            var result = editor.GetSelection(options);
            editor.SelectionAdded -= editor_SelectionAdded;

            if (result.Status == PromptStatus.Cancel)
            {
                if (selectionStarted)
                {
                    factoryDoc.Selection.IsStarted = true;
                }
                return;
            }

            var selectEntityIds = new List<ObjectId>();

            var selectionSet = result.Value;
            // An Error status with no selection set keeps the instance's current entities. These
            // are read from its 2D representation data, with the base point entity left out.
            if (result.Status == PromptStatus.Error && selectionSet == null)
            {
                var representation2DData = resourceInstance.Representation2DData;
                selectEntityIds = DwgResourceEntity.GetObjectIdsFromRepresentationData(representation2DData).ToList();
                var basePointObjectId = ResourceService.GetBasePointId(representation2DData);
                if (basePointObjectId.HasValue)
                {
                    selectEntityIds.Remove(basePointObjectId.Value);
                }
            }

            // Otherwise the picked ids are used. If neither source gives ids, the list stays
            // empty, and SelectConnectionPoint then needs an explicitly picked point.
            if (selectEntityIds.Count == 0 && selectionSet != null)
            {
                var objectIdArray = selectionSet.GetObjectIds();
                if (objectIdArray != null)
                    selectEntityIds.AddRange(objectIdArray);
            }
            Point3d? point3d;

            // A cancelled point prompt, or Enter with no entities and so no point, ends the
            // command without changes.
            if (SelectConnectionPoint(selectEntityIds, out point3d) == PromptStatus.Cancel || !point3d.HasValue)
            {
                if (selectionStarted)
                {
                    factoryDoc.Selection.IsStarted = true;
                }
                return;
            }

            using (var transaction = dwgDoc.Database.TransactionManager.StartTransaction())
            {
                //Update Operations
                foreach (var rootOperationInstance in factoryDoc.ResourceService.FactoryModel.ModelsContainer.RootOperationInstances)
                {
                    // Each chain is walked from the root's NextOperation, stepping through
                    // EndOperationInstance.NextOperation until null.
                    var operation = rootOperationInstance.RootOperationInstance.NextOperation;
                    while (operation != null)
                    {
                        // Only operations whose start or end instance has this resource as primary
                        // resource get their path redefined. The redefinition starts from the
                        // start instance, with no explicit connection points.
                        if (operation.StartOperationInstance.PrimaryResource == resourceInstance.ObjectId || operation.EndOperationInstance.PrimaryResource == resourceInstance.ObjectId)
                        {
                            IList<Point3d> connectionPoints = new List<Point3d>();
                            var redefineStart = new RedefinePartPathRequest(operation.StartOperationInstance, ConnectionMode.Network, connectionPoints);
                            redefineStart.Execute(factoryDoc);
                        }
                        operation = operation.EndOperationInstance.NextOperation;
                    }
                }

                //Update Station
                var args = new DwgResourceEntityArgs(dwgDoc.Database, selectEntityIds, point3d);
                // The instance keeps its display name; its entities and its connection point, now
                // in WCS, come from args.
                factoryDoc.ResourceService.UpdateResourceInstance(args, resourceInstance, resourceInstance.DisplayName);
                editor.UpdateScreen();

                // restore 'selection mode' if it was started when we got to this function
                if (selectionStarted)
                {
                    factoryDoc.Selection.IsStarted = true;
                }
                transaction.Commit();

                // Sent after Commit, while still inside the using block.
                FactoryCore.Messenger.NotifyColleagues("FactoryStationEdited");
            }
        }

        /// <summary>
        /// Runs while GetSelection is active. Picked entities belonging to another resource
        /// instance are removed from the pick, as is the base point entity of this instance;
        /// entities with no resource instance stay in. A transaction is opened for the lookups and
        /// is never committed.
        /// </summary>
        void editor_SelectionAdded(object sender, SelectionAddedEventArgs e)
        {
            if (e.AddedObjects == null || e.AddedObjects.Count == 0)
            {
                return;
            }

            using (FactoryDocument.NativeDatabase.TransactionManager.StartTransaction())
            {
                for (int i = 0; i < e.AddedObjects.Count; i++)
                {
                    var added = e.AddedObjects[i];

                    var entityId = added.ObjectId;
                    var resourceInstance = entityId.ResourceInstance();
                    if (resourceInstance != null)
                    {
                        if (!resourceInstance.Equals(this.ResourceInstance))
                        {
                            e.Remove(i);
                        }
                        else if (entityId.Handle.Value == resourceInstance.Representation2DData.BasePointHandle)
                        {
                            e.Remove(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prompts for a point and allows Enter. Cancel gives a null point and Cancel; Enter with
        /// no entities gives null and None. Enter with entities uses the centre of their bounding
        /// box. Any point found is converted from UCS to WCS and returned together with the prompt
        /// status.
        /// </summary>
        private PromptStatus SelectConnectionPoint(List<ObjectId> selectEntityIds, out Point3d? point3d)
        {
			var options = new PromptPointOptions(Properties.Resources.SelectConnectorPoint_Prompt) { AllowNone = true };
            var editor = FactoryDocument.NativeDocument.Editor;
            var result = editor.GetPoint(options);

            if (result.Status == PromptStatus.Cancel)
            {
                point3d = null;
                return PromptStatus.Cancel;
            }

            Point3d point;
            if (result.Status == PromptStatus.None)
            {
                if (selectEntityIds.Count == 0)
                {
                    point3d = null;
                    return PromptStatus.None;
                }

                // if no point selected use to the center point of the left most and right most points of the entities
                var extBox = selectEntityIds.CalculateGeometryBox();
                var minPoint = extBox.MinPoint;
                var maxPoint = extBox.MaxPoint;
                // Example: extents from (0,0,0) to (10,4,2) give (5,2,1), the midpoint on all
                // three axes.
                point = new Point3d((minPoint.X + maxPoint.X) / 2,
                                    (minPoint.Y + maxPoint.Y) / 2,
                                    (minPoint.Z + maxPoint.Z) / 2);
            }
            else
            {
                point = result.Value;
            }

            //The value returned by GetPoint is based on the current UCS of the document. 
            //Convert it to the WCS for storage in the resource instance.
            point3d = editor.Ucs2Wcs(point);
            return result.Status;
        }
    }
}
