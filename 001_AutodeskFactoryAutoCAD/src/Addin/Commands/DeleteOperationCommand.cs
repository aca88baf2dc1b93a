/*
 * Deletes the operations selected on the Processes tab of the resource browser. OnExecute first
 * narrows the selection with IsParentInDeletionSet, dropping nodes whose direct parent is also
 * selected and nodes that hold no OperationInstance, and then clears the browser selection. Inside
 * one drawing transaction, a remaining operation without a parent is removed as a root of the
 * models container. An operation with a parent first has the part paths around it rebuilt through
 * RedefinePartPathRequest and is then detached from that parent. The Resource Properties palette
 * is refreshed at the end when it exists.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Requests;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.Core.Main;
using System.Collections.Generic;
using System.Linq;
using dso = Autodesk.Factory.Models;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    internal sealed class DeleteOperationCommand : FactoryAddinCommand
    {
        public const string COMMAND_STRING = "FACT_DeleteOperation";

        public DeleteOperationCommand()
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
            // Needs at least one job, model space and no in-place reference edit, all read from
            // the ribbon view model.
            if (FactoryAddin.RibbonViewModel.HasJobs && FactoryAddin.RibbonViewModel.NotInPlaceEditXRef && FactoryAddin.RibbonViewModel.InModelSpace)
            {
                return true;
            }
            return false;
        }

        protected override void OnExecute(FactoryDocument activeDocument)
        {
            //Activate the processes tab
            var processPalette = PaletteContainer.GetPaletteSet<ResourceBrowserPalette>();
            if (processPalette.CurrentActiveTab != ResourceBrowserPalette.ResourceBrowserTab.Processes)
                processPalette.ActivateTab(ResourceBrowserPalette.ResourceBrowserTab.Processes, true);

            var selectedOperationNodes = activeDocument.GetBrowserViewModelSelectedNodesCopy(ResourceBrowserPalette.ResourceBrowserTab.Processes);
            // An empty selection ends the command before the browser selection is cleared or a
            // transaction is started.
            if (selectedOperationNodes.Count == 0)
                return;

            var remainingNodes = new List<BrowserNodeViewModel>();
            // Example: with parent P and its child C both selected, C's direct parent is in the
            // set, so only P is kept. A grandchild G selected with P but without C is kept too,
            // because only the direct parent is checked.
            foreach (var node in selectedOperationNodes)
            {
                var operation = node.DataObject as dso.OperationInstance;
                if (operation != null && IsParentInDeletionSet(operation, selectedOperationNodes) == false)
                {
                    remainingNodes.Add(node);
                }
            }
            // The browser selection is cleared before any model change, so it ends up empty
            // however the deletions below turn out.
            activeDocument.ClearBrowserViewModelSelectedNodes(ResourceBrowserPalette.ResourceBrowserTab.Processes);

            var dwgDoc = activeDocument.NativeDocument;
            using (var transaction = dwgDoc.Database.TransactionManager.StartTransaction())
            {
                //remove selection from the drawing to fix work/the delete operation bug
                dwgDoc.Editor.SetImpliedSelection(new ObjectId[0]);

                foreach (var node in remainingNodes)
                {
                    // The cast holds because only nodes carrying an OperationInstance reached
                    // remainingNodes.
                    var operation = (dso.OperationInstance)node.DataObject;
                    var parentOperation = operation.ParentOperationInstance;
                    
                    // if not having a parent operation, it is a root operation in the connection graph
                    if (parentOperation == null)
                    {
                        activeDocument.Database.ResourceService.FactoryModel.ModelsContainer.RemoveRootOperation(operation);
                    }
                    else
                    {
                        // The list stays empty and is shared by both requests below, so neither
                        // request is given explicit connection points.
                        var connectionPoints = new List<Point3d>();

                        // work around previous operation and next operation are different
                        // fix disconnection problem after delete operation
                        if (operation.PreviousOperation != null)
                        {
                            // When a previous operation exists, the path from that operation's
                            // start instance is redefined in Network mode while this operation is
                            // still linked to it.
                            var redefineStart = new RedefinePartPathRequest(operation.PreviousOperation.StartOperationInstance, ConnectionMode.Network, connectionPoints);
                            redefineStart.Execute(activeDocument);
                        }
                        if (operation.NextOperation != null)
                        {
                            // When a next operation exists, the path starting at this operation is
                            // redefined as well. Both redefinitions run before
                            // RemoveChildOperation, while the neighbours are still reachable
                            // through the operation.
                            var redefineEnd = new RedefinePartPathRequest(operation, ConnectionMode.Network, connectionPoints);
                            redefineEnd.Execute(activeDocument);
                        }
                        parentOperation.RemoveChildOperation(operation);
                    }
                }
                // All root removals, path redefinitions and child removals are committed together
                // as one transaction.
                transaction.Commit();
            }
            //Refresh the resource properties palette after deleting operations
            var resourceViewport = PaletteContainer.GetPaletteSet(PaletteContainer.WhichPalette.ResourceProperties);
            // The refresh only happens when the properties palette set has been created.
            if (resourceViewport.PaletteSet != null)
                resourceViewport.Refresh(dwgDoc);
        }

        /// <summary>
        /// Checks only the direct parent, not further ancestors. Selected nodes that do not hold
        /// an OperationInstance are skipped.
        /// </summary>
        public static bool IsParentInDeletionSet(dso.OperationInstance operationToCheck, ICollection<BrowserNodeViewModel> selectedNodes)
        {
            // A root operation has no parent to look for, so it always returns false. The match
            // uses OperationInstance.Equals against each selected node's operation.
            var parent = operationToCheck.ParentOperationInstance;
            if (parent == null)
            {
                return false;
            }

            foreach (var node in selectedNodes)
            {
                var nodeOperation = node.DataObject as dso.OperationInstance;
                if (nodeOperation != null && nodeOperation.Equals(parent))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
