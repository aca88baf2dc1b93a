/*
 * Toggles one selected root operation in or out of the running analysis, then regenerates and
 * reanalyzes. The command works only when optimization is active and exactly one Processes node is
 * selected. The engine's job list decides whether the operation is added or removed, and the
 * browser node's bold font is switched to match.
 */
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Core.Solvers;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.ViewModels;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.Models;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// Include in Analysis Command
    /// </summary>
    internal sealed class IncludeInAnalysisCommand : FactoryAddinCommand
    {
        #region Public Const Vars
        public const string COMMAND_STRING = "FACT_IncludeInAnalysis";
        #endregion Public Const Vars

        /// <summary>
        /// Constructor
        /// </summary>
        public IncludeInAnalysisCommand()
        {
            CommandString = COMMAND_STRING;
        }

        [CommandMethod(COMMAND_STRING, CommandFlags.NoUndoMarker)]
        public override void ACADEntryPoint()
        {
            base.Execute();
        }

        protected override bool OnCanExecute()
        {
            return FactoryAddin.RibbonViewModel.NotInPlaceEditXRef && FactoryAddin.RibbonViewModel.InModelSpace;
        }

        protected override void OnExecute(FactoryDocument factoryDoc)
        {
            var database = factoryDoc.Database; 
            // Nothing is toggled unless an analysis is already running.
            if (!database.IsOptimizationActive) 
                return;

            // Any selection other than a single node, such as zero or two nodes, ends the command
            // without change.
            var selectedProcessNodes = factoryDoc.GetBrowserViewModelSelectedNodes(ResourceBrowserPalette.ResourceBrowserTab.Processes);

            // Logic to handle just 1 node.
            if (selectedProcessNodes.Count != 1)
                return;
            var operationInstance = selectedProcessNodes.ElementAt(0).DataObject as OperationInstance;
            // Child operations are rejected; only root instances, whose parent is null, can be
            // jobs.
            if (operationInstance == null ||
                operationInstance.ParentOperationInstance != null) // Only root operations.
                return;

            var transportationAnalyzer = database.AnalysisEngine;
            var nodeViewModel = BaseAnalyzeCommand.GetNodeViewModel(factoryDoc, operationInstance);
            var operationId = operationInstance.ObjectId;
            // Membership is read from the engine's own Jobs rather than from the browser, so the
            // bold font follows the engine state.
            if (transportationAnalyzer.Jobs.Contains(operationId))
            {
                transportationAnalyzer.RemoveJob(operationId);
                nodeViewModel.IsFontWeightBold = false;
            }
            else
            {
                transportationAnalyzer.AddJob(operationId);
                nodeViewModel.IsFontWeightBold = true;
            }

            // Regenerates before analyzing, matching the order in the analyze commands, so the
            // analysis sees the refreshed drawing.
            factoryDoc.NativeDocument.Editor.Regen();
            factoryDoc.NativeDocument.Editor.UpdateScreen();
            transportationAnalyzer.ResetInitialValue = true;
            transportationAnalyzer.Analyze(); // Default to lower bounds on the first run.
            transportationAnalyzer.ResetInitialValue = false;
        }
    }
}
