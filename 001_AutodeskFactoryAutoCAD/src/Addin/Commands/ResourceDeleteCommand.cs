/*
 * Deletes the stations selected on the browser's Resources tab as the FACT_DeleteStation command,
 * enabled only in model space outside in-place xref edit. The palette is first switched to the
 * Resources tab, then each selected resource is processed in one transaction: one that an
 * operation chain uses, or whose entities sit on a locked layer, stops the whole command with an
 * error; otherwise its base point is erased and it is removed from its parent. After commit the
 * selection is cleared and the browsers are asked to refresh. IsResourceReferencedByOperation
 * supplies the operation check by walking each root operation's NextOperation chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.Models;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Models;
using AddinResources = Autodesk.Factory.AutoCAD.Addin.Properties.Resources;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    using AutoCAD = Autodesk.AutoCAD;
    using DwgUtilities = Autodesk.Factory.DwgUtils;
    using DwgResources = Autodesk.Factory.AutoCAD.Core.DwgResources;

    internal sealed class ResourceDeleteCommand : FactoryAddinCommand
    {
        public const string COMMAND_STRING = "FACT_DeleteStation";

        public ResourceDeleteCommand()
        {
            this.CommandString = ResourceDeleteCommand.COMMAND_STRING;
        }

        [AutoCAD.Runtime.CommandMethod("FACT",
            ResourceDeleteCommand.COMMAND_STRING, AutoCAD.Runtime.CommandFlags.Modal)]
        public override void ACADEntryPoint()
        {
            this.Execute();
        }

        protected override bool OnCanExecute()
        {
            var ribbon = FactoryAddin.RibbonViewModel;
            if (ribbon.NotInPlaceEditXRef && ribbon.InModelSpace)
            {
                return true;
            }
            return false;
        }

        protected override void OnExecute(FactoryDocument factDoc)
        {
            var rBPalette = PaletteContainer.GetPaletteSet<ResourceBrowserPalette>();
        
            // Switches only when another tab is current, so an already active Resources tab is
            // left untouched before its selection is read.
            if (rBPalette.CurrentActiveTab != ResourceBrowserPalette.ResourceBrowserTab.Resources)
            {
                rBPalette.ActivateTab(ResourceBrowserPalette.ResourceBrowserTab.Resources, true);
            }

            var originalSelectedResources = factDoc.GetBrowserViewModelSelectedNodesCopy(
                ResourceBrowserPalette.ResourceBrowserTab.Resources);
            if (originalSelectedResources.Count == 0)
            {
                return;
            }

            using (var tr = factDoc.NativeDocument.Database.TransactionManager.StartTransaction())
            {
                foreach (var selectedResource in originalSelectedResources)
                {
                    var resource = selectedResource.DataObject as ResourceInstance;
                    // Resources with no parent are skipped, since the RemoveChild call below needs
                    // one.
                    if (resource == null || resource.ParentInstance == null)
                    { 
                        continue;
                    }

                    if (IsResourceReferencedByOperation(
                        resource,
                        factDoc.ResourceService.FactoryModel.ModelsContainer.RootOperationInstances))
                    {
                        ErrorReporter.ReportError(AddinResources.StationDeleteFailedTitle, AddinResources.StationDeleteFailedDetail);
                        // Returning inside the loop disposes the uncommitted transaction, so
                        // database changes already made for earlier selected resources, such as
                        // erased base points, are rolled back, and the selection clearing and
                        // browser refresh below do not run.
                        return;
                    }

                    // Check resource's entity IDs is in locked layer, error report and return
                    var entityIds = DwgResources.DwgResourceEntity.GetObjectIdsFromRepresentationData(resource.Representation2DData);
                    if (DwgUtilities.LayerUtilities.IsAnyEntityOnLockedLayer(entityIds))
                    {
                        ErrorReporter.ReportError(AddinResources.StationDeleteFailedTitle, AddinResources.StationDeleteFailedDetailLockedLayer);
                        return;
                    }

                    // Erase base point founded from the resource instance
                    var boundingBox = resource.Representation2DData;
                    if (boundingBox.EntityHandles.Any())
                    {
                        // A null id means no base point was found for these handles, and nothing
                        // is erased.
                        var basePointId = DwgResources.ResourceService.GetBasePointId(boundingBox);
                        if (basePointId != null)
                        {
                            ((Autodesk.Factory.AutoCAD.Models.BasePoint)basePointId.Value.GetObject(AutoCAD.DatabaseServices.OpenMode.ForWrite)).Erase();
                        }
                    }

                    resource.ParentInstance.RemoveChild(resource);

                    // Checked after each removal, so the flag is reset as soon as the last station
                    // is gone.
                    if (!factDoc.HasStations())
                    {
                        // no stations in the drawing
                        factDoc.Selection.IsStarted = false;
                    }
                }
                tr.Commit();
            }

            // Runs only after a successful commit; every early return above skips it.
            factDoc.ClearBrowserViewModelSelectedNodes(
                ResourceBrowserPalette.ResourceBrowserTab.Resources);

            FactoryApplication.DocumentManager.OnDocumentNeedsRefresh(factDoc, RefreshOptions.Browsers);
        }

        /// <summary>
        /// Returns true when resourceToCheck is the primary resource of any operation reachable
        /// from a root by following NextOperation links. Example: with root A linked to B and B
        /// linked to C, and the resource used by C, A and B fail the test, C matches and the result
        /// is true; a null resource or an empty root list gives false.
        /// </summary>
        public static bool IsResourceReferencedByOperation(ResourceInstance resourceToCheck, IEnumerable<OperationInstance> rootOperations)
        {
            if (resourceToCheck == null)
            {
                return false;
            }

            foreach (var Oper in rootOperations)
            {
                var operation = Oper.RootOperationInstance;
                // Roots without a RootOperationInstance are skipped.
                if (operation == null)
                {
                    continue;
                }

                if (operation.PrimaryResourceInstance.Equals(resourceToCheck))
                {
                    return true;
                }
                OperationConnection connection;
                // The walk along one chain stops when NextOperation is null, and the loop then
                // moves to the next root.
                while (null != (connection = operation.NextOperation))
                {
                    if (connection.EndOperationInstance.PrimaryResourceInstance.Equals(resourceToCheck))
                    {
                        return true;
                    }
                    operation = connection.EndOperationInstance;
                }
            }

            return false;
        }
    }
}
