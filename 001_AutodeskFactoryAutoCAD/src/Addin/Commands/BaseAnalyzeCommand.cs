/*
 * Runs a Factory analysis of one fixed type over a set of root operations, called jobs here.
 * OnExecute switches the document's analysis engine to that type and brings up the Processes
 * browser and the property palette. It then fills m_selectedJobs, either with every operation root
 * or, when a per-document flag is set, with the browser nodes the user clicks while a selection
 * prompt is open. UpdateAnalysis hands that list to the engine, starts optimization and its
 * indicators if they are not already active, regenerates the drawing and analyzes. The static
 * helpers keep each browser node's bold font and include-in-analysis check in step with job
 * membership, and other commands reuse them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Core.Solvers;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.ViewModels;
using Autodesk.Factory.Core.Events;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Core.Utilities;
using Autodesk.Factory.Models;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// Base class for Analyze commands.
    /// </summary>
    internal abstract class BaseAnalyzeCommand : FactoryAddinCommand
    {
        #region Private Vars
        /// <summary>
        /// Fixed by the derived command's constructor; OnExecute and UpdateAnalysis write it into
        /// the engine on every run.
        /// </summary>
        private AnalysisTypes m_analysisType;
        #endregion Private Vars

        #region Protected Vars
        /// <summary>
        /// Job list shared by OnExecute, the NodeSelected handler and UpdateAnalysis; it is cleared
        /// at the start of each execution and becomes the engine's whole job set.
        /// </summary>
        protected readonly List<ObjectId<Operation>> m_selectedJobs = new List<ObjectId<Operation>>();
        #endregion Protected Vars

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="commandName">Command name</param>
        /// <param name="analysisType">Analysis type</param>
        public BaseAnalyzeCommand(string commandName, AnalysisTypes analysisType)
        {
            m_analysisType = analysisType;
        }

        /// <summary>
        /// The order matters: the list is cleared, then filled by AddAllJobs or SelectJobs, and
        /// only then passed to UpdateAnalysis.
        /// </summary>
        protected override void OnExecute(FactoryDocument factoryDoc)
        {
            var factoryDb = factoryDoc.Database;

            // Set analysis type.
            if (factoryDb.AnalysisEngine.AnalysisType != m_analysisType)
            {
                // The engine type is written only when it differs, so the indicators are hidden
                // only when switching, for example from Transportation to MachineUtilization.
                factoryDb.AnalysisEngine.AnalysisType = m_analysisType;

                // If analysis type changes hide machine/transportation indicators.
                var optContainer = factoryDoc.GetOptimizationContainer();
                optContainer.HideIndicators();
            }

            // Set tab focus to Resource Browser and Activate the Processes tab.
            var resourceBrowser = PaletteContainer.GetPaletteSet<ResourceBrowserPalette>();
            resourceBrowser.ActivateTab(ResourceBrowserPalette.ResourceBrowserTab.Processes, true);

            // Show the browser.
            var resourcePropertyPalette = PaletteContainer.GetPaletteSet<ResourcePropertyPalette>();
            resourcePropertyPalette.Show(factoryDoc.NativeDocument);

            var nativeDoc = factoryDoc.NativeDocument;
            // A per-document flag that picks interactive selection over taking all jobs; it is
            // cleared right away so it affects this run only.
            var restoreStatusBarContext = nativeDoc.GetValue<bool>("FACT_Analyze_Context");
            nativeDoc.ClearValue("FACT_Analyze_Context");
            // Without this, jobs from a previous run would stay in the list and be analyzed again.
            m_selectedJobs.Clear();

            // Only add all jobs if there is no additional flag set for existing initialized context (using current job context to establish current state).
            if (!restoreStatusBarContext)
            {
                // All eligible nodes are marked bold and checked to match the full job list added
                // next.
                SetNodeFontWeight(factoryDoc, true);
                AddAllJobs(factoryDoc);
            }
            else
            {
                // Prompt user to select jobs.
                // If user escapes then disable the Analyze buttons.
                SelectJobs(factoryDoc);
            }

            // Update Analysis.
            UpdateAnalysis(factoryDoc);
        }

        /// <summary>
        /// Unbolds every node, then subscribes to NodeSelected so each browser click toggles a job
        /// while GetSelection waits. The engine's jobs are cleared before the prompt starts.
        /// </summary>
        private void SelectJobs(FactoryDocument factoryDoc)
        {
            // Select the Browser tree.
            factoryDoc.Selection.IsStarted = false;
            SetNodeFontWeight(factoryDoc, false);

            var resourceBrowser = PaletteContainer.GetPaletteSet<ResourceBrowserPalette>();
            resourceBrowser.ActivateTab(ResourceBrowserPalette.ResourceBrowserTab.Processes, false);

            FactoryCore.ResourceBrowserEvents.NodeSelected += BrowserEvents_OnSelectNode;
            try
            {
                // Pick mode ignores global filters for some reason, setup custom filter
                var filter = new SelectionFilter(new[] { new TypedValue((int)DxfCode.Start, "Browser") });

                var options = new PromptSelectionOptions();
                options.MessageForAdding = Resources.Optimization_SelectJobs_Prompt;
                // Explicitly set focus to activating document.
                factoryDoc.NativeDocument.Window.SetFocus();

                factoryDoc.Database.AnalysisEngine.ClearJobs();

                // Ignore error handling for selection and operation related for Analyze.
                var result = factoryDoc.NativeDocument.Editor.GetSelection(options, filter);
                // Empties the implied selection so anything picked during the prompt does not stay
                // selected after it.
                factoryDoc.NativeDocument.Editor.SetImpliedSelection(new ObjectId[] {});

                // On cancel the nodes are unbolded, but m_selectedJobs keeps whatever was toggled,
                // and OnExecute still goes on to UpdateAnalysis.
                if (result.Status == PromptStatus.Cancel)
                {
                    SetNodeFontWeight(factoryDoc, false);
                    return;
                }
                // An error status with nothing toggled falls back to all jobs, the same as the
                // non-interactive path; an error after some toggles keeps the user's picks.
                if (result.Status == PromptStatus.Error)
                {
                    if (m_selectedJobs.Count == 0)
                    {
                        SetNodeFontWeight(factoryDoc, true);
                        AddAllJobs(factoryDoc);
                    }
                }
            }
            finally
            {
               // Runs in finally so the handler is detached even if the prompt throws; otherwise
               // later browser clicks would keep changing m_selectedJobs.
               FactoryCore.ResourceBrowserEvents.NodeSelected -= BrowserEvents_OnSelectNode;
            }
        }

        /// <summary>
        /// Adds all the job without the user's selection.
        /// </summary>
        private void AddAllJobs(FactoryDocument factoryDoc)
        {
            var modelsContainer = factoryDoc.ResourceService.FactoryModel.ModelsContainer;
            // Appends to the list rather than replacing it, so it relies on OnExecute having
            // cleared m_selectedJobs first.
            m_selectedJobs.AddRange(modelsContainer.OperationRoots);
        }

        /// <summary>
        /// Replaces the engine's jobs with m_selectedJobs. Optimization is started only once; at
        /// that point the indicators matching the type are shown, and any type other than
        /// Transportation or MachineUtilization throws. When optimization is already active, the
        /// type is not checked.
        /// </summary>
        protected virtual void UpdateAnalysis(FactoryDocument factoryDoc)
        {
            var factoryDb = factoryDoc.Database;
            var analysisEngine = factoryDb.AnalysisEngine;
            analysisEngine.AnalysisType = m_analysisType;
            analysisEngine.ClearJobs();
            analysisEngine.AddJobs(m_selectedJobs);

            // Transportation analysis occurs in model and layout space
            // In order to get accurate results the document has to be fully regenerated (not just autocad generate)
            if (!factoryDb.IsOptimizationActive)
            {
                factoryDb.StartOptimization();

                // Show analysis indicators.
                if (m_analysisType == AnalysisTypes.Transportation)
                    factoryDoc.GetOptimizationContainer().ShowIndicators();
                else if (m_analysisType == AnalysisTypes.MachineUtilization)
                    factoryDoc.GetOptimizationContainer().ShowMachineIndicators();
                else
                    throw new InvalidOperationException();
            }

            factoryDoc.NativeDocument.Editor.Regen();
            factoryDoc.NativeDocument.Editor.UpdateScreen();
            // ResetInitialValue is true only for this Analyze call, then set back so later
            // analyses do not reset.
            analysisEngine.ResetInitialValue = true;
            analysisEngine.Analyze(); // Default to lower bounds on the first run.
            analysisEngine.ResetInitialValue = false;
        }

        /// <summary>
        /// For each root node of the Processes tab that is a valid job node, sets its bold font and
        /// its include-in-analysis check to the same flag. Nodes that are already at that weight
        /// are skipped, so their check is left as it is.
        /// </summary>
        internal static void SetNodeFontWeight(FactoryDocument factoryDoc, bool isFontBold)
        {
            var processBrowser = factoryDoc.GetBrowserViewModel(ResourceBrowserPalette.ResourceBrowserTab.Processes);
            foreach (var node in processBrowser.RootNodes)
            {
                var vm = node as OperationNodeViewModel;
                if (vm != null && IsValidJobNode(vm) && vm.IsFontWeightBold != isFontBold)
                {
                    vm.IsFontWeightBold = isFontBold;
                    vm.SetIncludeInAnalysisChecked(isFontBold);
                }
            }
        }

        /// <summary>
        /// Returns the first root node whose DataObject equals the instance, or null if there is
        /// none or it is not an operation node.
        /// </summary>
        internal static OperationNodeViewModel GetNodeViewModel(FactoryDocument factoryDoc, OperationInstance operationInstance)
        {
            var processBrowser = factoryDoc.GetBrowserViewModel(ResourceBrowserPalette.ResourceBrowserTab.Processes);
            var nodeViewModel = processBrowser.RootNodes.FirstOrDefault(n => n.DataObject.Equals(operationInstance));
            return nodeViewModel as OperationNodeViewModel;
        }

        /// <summary>
        /// A node is a valid job when it wraps an OperationInstance that has a desired production
        /// rate in the preferred unit and is one of the operation roots. With a PerDay preference
        /// it needs a per-day value; with any other unit it needs a per-minute value. For example,
        /// PerDay preferred and only a per-minute value set gives false.
        /// </summary>
        private static bool IsValidJobNode(FactoryNodeViewModel nodeViewModel)
        {
            var operationInstance = nodeViewModel.DataObject as OperationInstance;
            if (operationInstance == null)
                return false;

            var valid = true;
            if (nodeViewModel.FactoryDocument.OperationPreferences.DesiredProductionRate.Unit == CostRateUnit.PerDay)
            {
                if (!operationInstance.DesiredProductionRateUnitPerDay.HasValue)
                    valid = false;
            }
            if (nodeViewModel.FactoryDocument.OperationPreferences.DesiredProductionRate.Unit != CostRateUnit.PerDay)
            {
                if (!operationInstance.DesiredProductionRateUnitPerMin.HasValue)
                    valid = false;
            }

            if (!valid)
                return false;

            var modelsContainer = nodeViewModel.FactoryDocument.ResourceService.FactoryModel.ModelsContainer;
            return modelsContainer.OperationRoots.Contains(operationInstance.ObjectId);
        }

        /// <summary>
        /// Toggles the clicked valid node's membership in m_selectedJobs and keeps its bold font
        /// and check in step. Non-operation and invalid nodes are ignored, and focus is returned to
        /// the drawing window after the click.
        /// </summary>
        private void BrowserEvents_OnSelectNode(object sender, BrowserEventArgs e)
        {
            var nodeViewModel = e.BrowserNodeViewModel as OperationNodeViewModel;
            if (nodeViewModel == null)
                return;

            nodeViewModel.FactoryDocument.NativeDocument.Window.SetFocus();

            if (IsValidJobNode(nodeViewModel))
            {
                var operationInstance = nodeViewModel.DataObject as OperationInstance;

                if (m_selectedJobs.Contains(operationInstance.ObjectId))
                {
                    // Remove node.
                    nodeViewModel.IsFontWeightBold = false;
                    m_selectedJobs.Remove(operationInstance.ObjectId);
                    nodeViewModel.SetIncludeInAnalysisChecked(false);
                }
                else
                {
                    // Add node.
                    nodeViewModel.IsFontWeightBold = true;
                    m_selectedJobs.Add(operationInstance.ObjectId);
                    nodeViewModel.SetIncludeInAnalysisChecked(true);
                }
            }
        }
    }
}
