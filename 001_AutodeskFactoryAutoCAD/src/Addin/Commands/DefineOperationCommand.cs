/*
 * Extends the top-level operation chain selected in the Processes tab by appending one operation
 * per chosen station. It first walks the chain from its root to collect every operation and the
 * last one, drawing connection lines for the existing links. It then loops on station prompts,
 * where a browser click fills `m_station` and sends Enter so the empty prompt result is replaced
 * by the clicked station. Each station becomes a uniquely named operation linked after the
 * previous one and given the chain's input part. All edits share one transaction, committed after
 * transient lines are cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Requests;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.ViewModels;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.Core.Events;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Models;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    internal sealed class DefineOperationCommand : PartPathSelectCommand
    {
        /// <summary>
        /// Holds a station clicked in the browser until the loop consumes it; it is reset after
        /// each created operation.
        /// </summary>
        private ResourceInstance m_station;

        public const string COMMAND_STRING = "FACT_DefineOperation";

        public DefineOperationCommand()
            : base ("DefineOperationCommand", AddinCommandFlags.AutoCreateFactoryDocument)
        {
            this.CommandString = COMMAND_STRING;
        }

        /// <summary>
        /// Autocad execution point for this command - do not remove
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("FACT", COMMAND_STRING, Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public override void ACADEntryPoint()
        {
            this.Execute();
        }

        protected override bool OnCanExecute()
        {
            return (FactoryAddin.RibbonViewModel.HasJobs && 
                    FactoryAddin.RibbonViewModel.NotInPlaceEditXRef &&
                    FactoryAddin.RibbonViewModel.InModelSpace);
        }

        protected override void OnExecute(FactoryDocument activeDocument)
        {
            ICollection<BrowserNodeViewModel> selectedNodes = activeDocument.GetBrowserViewModelSelectedNodes(ResourceBrowserPalette.ResourceBrowserTab.Processes);

            // Exactly one selected node is required, and it must be an operation with no parent;
            // otherwise the command exits without prompting.
            if (selectedNodes.Count != 1)
                return;

            OperationInstance selectedNode = selectedNodes.ElementAt(0).DataObject as OperationInstance;
            if (selectedNode == null || selectedNode.ParentOperationInstance != null)
                return;

            FactoryCore.ResourceBrowserEvents.NodeSelected += BrowserEvents_StationNodeSelected;

            try
            {
                //Open Manufacturing in Resource Browser
                //Manufacturing has important BrowserNodes that we can select from
                PaletteContainer.GetPaletteSet<ResourceBrowserPalette>().ActivateTab(
                    ResourceBrowserPalette.ResourceBrowserTab.Resources, false);

                Document doc = activeDocument.NativeDocument;
                using (Transaction transaction = doc.Database.TransactionManager.StartTransaction())
                {
                    string messageForAdding = String.Empty;

                    IList<ObjectId<Operation>> allOperations = this.GetAllRelatedOperationsInPartPath(selectedNode);
                    OperationInstance lastOperation = this.GetLastOperationInPartPath(selectedNode);

                    ConnectionLineManager connectionLineManager = new ConnectionLineManager(activeDocument);
                    
                    //Connect all of the queues in the graph - the user does not define the queues
                    for (int i = 0; i < allOperations.Count - 1; i++)
                    {
                        ObjectId<Operation> operationId = allOperations[i];
                        connectionLineManager.ConnectOperations(operationId.Use((Operation op) => op.NextOperation), 0);
                    }


                    Editor editor = doc.Editor;
                    ModelsContainer model = activeDocument.ResourceService.FactoryModel.ModelsContainer;
                    // Every operation appended below gets this same part.
                    ProductInstance part = selectedNode.InputPart.Part;

                    ResourceInstance nextStation = null;
                    while (true)
                    {
                        // `nextStation` is still the previous iteration's station here, so only
                        // the first prompt asks for a station and later prompts ask for the next
                        // one, even when the chain already has operations.
                        messageForAdding = (nextStation == null) ? Resources.SelectStation : Resources.SelectNextStation;
                        nextStation = this.SelectResourceWithTooltip(editor, false, false, messageForAdding);
                        // An empty result, for example plain Enter, falls back to a
                        // browser-clicked station. With neither, the loop ends.
                        if (nextStation == null)
                        {
                            nextStation = m_station;
                            if (nextStation == null)
                            {
                                break;
                            }
                        }

                        //create new op, connect to previous, set station and part
                        int tmp = activeDocument.OperationIndex;

                        string operationName = PropertyNaming.GetUniqueDisplayName(model.OperationInstanceList, Resources.DefaultOperationName, ref tmp);

                        activeDocument.OperationIndex = tmp;

                        OperationInstance newOp = null;
                        // With an existing tail, the new operation is connected after it and its
                        // link line is drawn. When the chain has no operations, the new one
                        // becomes the root instead and no line is drawn.
                        if (lastOperation != null)
                        {
                            OperationConnection nextOp = lastOperation.ConnectTo(operationName, false);
                            newOp = nextOp.EndOperationInstance;
                            CreatePartPathUtility.AssignResourceAndPart(newOp, nextStation, part);
                            ObjectId<Operation> startOperation = nextOp.StartOperation;
                            connectionLineManager.ConnectOperations(startOperation.Use((r) => r.NextOperation), 0);
                        }
                        else
                        {
                            newOp = selectedNode.CreateRootOperation(operationName);
                            CreatePartPathUtility.AssignResourceAndPart(newOp, nextStation, part);
                        }

                        lastOperation = newOp;
                        // Clearing prevents a browser click from being reused as the station for
                        // the following operation.
                        m_station = null;
                    }

                    // Transient lines are removed before the commit, so they never outlive the
                    // transaction.
                    connectionLineManager.ClearTransients();


                    transaction.Commit();
                }

                PaletteContainer.GetPaletteSet<ResourceBrowserPalette>().
                    ActivateTab(ResourceBrowserPalette.ResourceBrowserTab.Processes, false);
            }
            finally
            {
                FactoryCore.ResourceBrowserEvents.NodeSelected -= BrowserEvents_StationNodeSelected;
            }
        }

        private void BrowserEvents_StationNodeSelected(object sender, BrowserEventArgs e)
        {
            FactoryNodeViewModel viewModel = e.BrowserNodeViewModel as FactoryNodeViewModel;
            if (viewModel == null)
                return;

            ResourceInstance resourceInstance = viewModel.DataObject as ResourceInstance;
            if (resourceInstance == null)
                return;

            m_station = resourceInstance;

            //this will complete in Callback, selecting the station
            Document doc = Application.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("\n", true, false, false);
        }

        /// <summary>
        /// Follows `NextOperation` links from the chain's root and stops at a missing link or one
        /// without an end operation. It returns null only when the root itself is null, and throws
        /// on a null argument.
        /// </summary>
        private OperationInstance GetLastOperationInPartPath(OperationInstance partPathRoot)
        {
            if (partPathRoot == null)
                throw new ArgumentNullException("partPathRoot");

            OperationInstance current = partPathRoot.RootOperationInstance;
            while (current != null)
            {
                OperationConnection nextOperation = current.NextOperation;

                if (nextOperation == null || nextOperation.EndOperationInstance == null)
                    break;

                current = nextOperation.EndOperationInstance;
            }

            return current;
        }

        /// <summary>
        /// Uses the same walk as `GetLastOperationInPartPath` but collects each operation's id in
        /// chain order, root first. It returns an empty list when the root is null.
        /// </summary>
        private IList<ObjectId<Operation>> GetAllRelatedOperationsInPartPath(OperationInstance partPathRoot)
        {
            if (partPathRoot == null)
                throw new ArgumentNullException("partPathRoot");

            List<ObjectId<Operation>> result = new List<ObjectId<Operation>>();

            for (OperationInstance current = partPathRoot.RootOperationInstance; current != null; )
            {
                result.Add(current.ObjectId);

                OperationConnection nextOperation = current.NextOperation;
                current = (nextOperation != null) ? nextOperation.EndOperationInstance : null;
            }

            return result;
        }
    }
}
