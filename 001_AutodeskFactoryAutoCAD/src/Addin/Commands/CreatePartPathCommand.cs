/*
 * Builds a product routing: it gets a product from the resource browser unless `Part` is already
 * set, then runs a `CreatePartPathRequest` inside one transaction that prompts for stations, path
 * points and existing paths. Clicking a browser node stands in for typed input. The node-selected
 * handlers store the clicked product or station and send an Enter keystroke so the pending prompt
 * returns. The static `Part` is shared by the handler and the selection loop and is cleared when a
 * routing run completes. If the resource browser is hidden, the command shows it and re-queues
 * itself instead of prompting.
 */
using System;
using System.Collections.Generic;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Requests;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using Autodesk.Factory.AutoCAD.DatabaseServices;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.ViewModels;
using Autodesk.Factory.Core.Events;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Models;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    internal sealed class CreatePartPathCommand : PartPathSelectCommand, IUICommand
    {
        public const string COMMAND_STRING = "FACT_CreateRouting";
        /// <summary>
        /// Static, so a product survives across command instances. It is set by
        /// `BrowserEvents_OnSelectProductNode`, and `SelectPart` is skipped when it is already
        /// non-null.
        /// </summary>
        public static ProductInstance Part { get; set; }

        /// <summary>
        /// These args are handed to each `CreatePartPathRequest`. `Station` is written by
        /// `BrowserEvents_StationNodeSelected` when a station node is clicked, so the request can
        /// read the browser choice.
        /// </summary>
        private CreatePartPathRequestArgs CreatePartPathRequestArgs = new CreatePartPathRequestArgs {
            CreatePartPath_Job = Resources.CreatePartPath_Job,
            DefaultOperationName = Resources.DefaultOperationName
        };

        public CreatePartPathCommand()
            : base ("CreatePartPathCommand", AddinCommandFlags.AutoCreateFactoryDocument)
        {
            this.CommandString = COMMAND_STRING;
        }

        /// <summary>
        /// Autocad execution point for this command - do not remove
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("FACT", COMMAND_STRING, Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public override void ACADEntryPoint()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            // Missing stations or products gives a failure message. When both exist but the ribbon
            // reports in-place xref editing or a layout other than model space, the command
            // silently does nothing.
            if (doc.HasStations() && doc.HasProducts())
            {
                if (FactoryAddin.RibbonViewModel.NotInPlaceEditXRef && FactoryAddin.RibbonViewModel.InModelSpace)
                {
                    this.Execute();
                }
            }
            else
            {
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Resources.RoutingCreateFailed);
            }
        }

        protected override bool OnCanExecute()
        {
            // Mirrors the checks in `ACADEntryPoint`, but reads the station and product flags from
            // the ribbon view model instead of the document.
            return (FactoryAddin.RibbonViewModel.HasStations &&
                    FactoryAddin.RibbonViewModel.HasProducts &&
                    FactoryAddin.RibbonViewModel.NotInPlaceEditXRef &&
                    FactoryAddin.RibbonViewModel.InModelSpace);
        }

        /// <summary>
        /// Switches the browser to Resources so stations can be clicked, runs the request with its
        /// prompt and pick callbacks, then switches to Processes. The station handler is subscribed
        /// only for the request's lifetime. The finally removes it even when the request throws, so
        /// later browser clicks no longer send Enter.
        /// </summary>
        private void SelectPaths(FactoryDocument factoryDoc, ConnectionLineManager connectionManager)
        {
            //Open Manufacturing in Resource Browser
            //Manufacturing has important BrowserNodes that we can select from
            PaletteContainer.GetPaletteSet<ResourceBrowserPalette>().ActivateTab(
                ResourceBrowserPalette.ResourceBrowserTab.Resources, false);

            //because we can't override the enter key while Create Part Path is
            //waiting for user input, we route when the station tree view node is selected
            //then send an enter key to imitate it being pressed elsewhere
            FactoryCore.ResourceBrowserEvents.NodeSelected += BrowserEvents_StationNodeSelected;
            try
            {
                new CreatePartPathRequest(
                    CreatePartPathRequestArgs,
                    Part,
                    previousOperation => previousOperation == null ? Resources.SelectStation : Resources.SelectNextStation,
                    SelectResourceWithTooltip,
                    PickPathPoint,
                    PickExistingPath).Execute(factoryDoc);

                // because everything got cleared
                if (factoryDoc.Database.IsOptimizationActive)
                {
                    BaseAnalyzeCommand.SetNodeFontWeight(factoryDoc, isFontBold: true);
                }

                PaletteContainer.GetPaletteSet<ResourceBrowserPalette>().
                    ActivateTab(ResourceBrowserPalette.ResourceBrowserTab.Processes, false);
            }
            finally
            {
                FactoryCore.ResourceBrowserEvents.NodeSelected -= BrowserEvents_StationNodeSelected;
            }
        }

        /// <summary>
        /// Ignores nodes that are not `FactoryNodeViewModel`s carrying a `ResourceInstance`. For a
        /// station it records the choice in the shared args and sends "\n" to the active document,
        /// ending the waiting prompt as if Enter had been pressed.
        /// </summary>
        private void BrowserEvents_StationNodeSelected(object sender, BrowserEventArgs e)
        {
            FactoryNodeViewModel viewModel = e.BrowserNodeViewModel as FactoryNodeViewModel;
            if (viewModel == null)
                return;

            ResourceInstance resourceInstance = viewModel.DataObject as ResourceInstance;
            if (resourceInstance == null)
                return;

            CreatePartPathRequestArgs.Station = resourceInstance;
            //this will complete in Callback, selecting the station
            Application.DocumentManager.MdiActiveDocument.
                SendStringToExecute("\n", true, false, false);
        }
        /// <summary>
        /// The order matters. The part is ensured first, the paths are selected inside the
        /// transaction, and the transaction is committed before transient connection graphics are
        /// removed and bold browser fonts are restored. Cancelling product selection returns before
        /// any transaction is opened.
        /// </summary>
        private void CreatePartPath(FactoryDocument factoryDoc)
        {
            if (Part == null)
            {
                if (!SelectPart(factoryDoc))
                    return;
            }
            using (Transaction transaction = factoryDoc.NativeDocument.Database.TransactionManager.StartTransaction())
            {
                ConnectionLineManager connectionLineManager = new ConnectionLineManager(factoryDoc);

                SelectPaths(factoryDoc, connectionLineManager);

                transaction.Commit();

                connectionLineManager.ClearTransients();

                if (factoryDoc.Database.IsOptimizationActive)
                {
                    BaseAnalyzeCommand.SetNodeFontWeight(factoryDoc, isFontBold: true);
                }
            }
            // Cleared so the next invocation prompts for a product again; this is skipped if
            // `SelectPaths` throws.
            Part = null;
        }
        /// <summary>
        /// A hidden or missing palette set is shown on the Products tab, and the command string
        /// plus newline is queued to restart the command. This run then ends, so the restarted run
        /// finds the browser visible and goes straight to `CreatePartPath`.
        /// </summary>
        protected override void OnExecute(FactoryDocument factoryDoc)
        {
            ResourceBrowserPalette resourceBrowser = PaletteContainer.GetPaletteSet<ResourceBrowserPalette>();
            if (resourceBrowser == null)
                return;

            if (resourceBrowser.PaletteSet == null ||
                !resourceBrowser.PaletteSet.Visible)
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                resourceBrowser.ActivateTab(ResourceBrowserPalette.ResourceBrowserTab.Products, forceShow: true);

                string command = COMMAND_STRING + "\n";
                doc.SendStringToExecute(command, echoCommand: true, wrapUpInactiveDoc: false, activate: false);
            }
            else
            {
                resourceBrowser.ActivateTab(ResourceBrowserPalette.ResourceBrowserTab.Products, forceShow: true);
                CreatePartPath(factoryDoc);
            }
        }

        /// <summary>
        /// The `GetSelection` prompt keeps the command waiting while the user clicks a product in
        /// the browser. The product handler sets `Part` and sends Enter, which ends the prompt. The
        /// loop re-prompts until `Part` is set, and Cancel returns false.
        /// </summary>
        private bool SelectPart(FactoryDocument factoryDoc)
        {
            if (Part != null)
                return true;

            FactoryCore.ResourceBrowserEvents.NodeSelected += BrowserEvents_OnSelectProductNode;
            try
            {
                SelectionFilter filter = new SelectionFilter(
                                        new TypedValue[] {
                                                            new TypedValue((int)DxfCode.Start,
                                                                           "Browser")
                    });
                PromptSelectionOptions options = new PromptSelectionOptions
                {
                    MessageForAdding = Resources.SelectProductFromBrowser
                };

                Document doc = factoryDoc.NativeDocument;
                do
                {
                    PromptSelectionResult res = doc.Editor.GetSelection(options, filter);

                    if (res.Status == PromptStatus.Cancel)
                        return false;
                }
                while (Part == null);

                return true;
            }
            finally
            {
                FactoryCore.ResourceBrowserEvents.NodeSelected -= BrowserEvents_OnSelectProductNode;
            }
        }
        /// <summary>
        /// This handler does the same job as the station handler but for `ProductInstance` nodes.
        /// It stores the product in `Part` so the `SelectPart` loop can exit.
        /// </summary>
        private void BrowserEvents_OnSelectProductNode(object sender, BrowserEventArgs e)
        {
            FactoryNodeViewModel viewModel = e.BrowserNodeViewModel as FactoryNodeViewModel;
            if (viewModel == null)
                return;

            ProductInstance productInstance = viewModel.DataObject as ProductInstance;
            if (productInstance == null)
                return;

            Part = productInstance;
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute("\n",
                true, false, false);
        }

        /// <summary>
        /// Drags a `PolylineInsertPointJig` on the given polyline. The drag status is not examined;
        /// the result is whatever point the jig recorded, or null if none.
        /// </summary>
        private Point3d? PickPathPoint(FactoryDocument factoryDoc, ObjectId<Polyline> explicitPathId)
        {
            Point3d? result = null;

            Editor editor = factoryDoc.NativeDocument.Editor;
            PolylineInsertPointJig jig = new PolylineInsertPointJig(explicitPathId);
            editor.Drag(jig);

            if (jig.PickedPoint.HasValue)
            {
                result = jig.PickedPoint;
            }

            return result;
        }

        /// <summary>
        /// Keeps the candidate paths visible for the whole prompt and accepts only polylines. It
        /// loops until the picked polyline is the explicit path of some `pickFrom` operation's next
        /// connection. Any non-OK status, such as Cancel, ends the loop and returns a default id,
        /// with `promptResult` left holding that status for the caller.
        /// </summary>
        private ObjectId<Polyline> PickExistingPath(Editor editor, IList<ObjectId<Operation>> pickFrom, out PromptEntityResult promptResult)
        {
            using (new ShowPickingPathController(editor, pickFrom))
            {
                PromptEntityOptions entityPromptOpts = new PromptEntityOptions(Environment.NewLine + Resources.CreatePartPath_PickExistingPath);
                entityPromptOpts.SetRejectMessage(Environment.NewLine + Resources.CreatePartPath_PickExistingPath_Reject);
                entityPromptOpts.AddAllowedClass(typeof(Polyline), true);
                promptResult = editor.GetEntity(entityPromptOpts);

                while (promptResult.Status == PromptStatus.OK)
                {
                    ObjectId<Polyline> selectedObjectId = new ObjectId<Polyline>(promptResult.ObjectId);
                    foreach (ObjectId<Operation> operationId in pickFrom)
                    {
                        ObjectId<Polyline> nextOp = operationId.Use((Operation op) => op.NextOperation.ExplicitPath);
                        if (!nextOp.IsNull && nextOp == selectedObjectId)
                        {
                            return selectedObjectId;
                        }
                    }

                    // A polyline that belongs to none of the candidate connections gets an error
                    // message and a fresh prompt rather than ending the command.
                    editor.WriteMessage(Environment.NewLine + Resources.CreatePartPath_PickExistingPath_Err);

                    promptResult = editor.GetEntity(entityPromptOpts);
                }
            }

            return default(ObjectId<Polyline>);
        }

    }
}
