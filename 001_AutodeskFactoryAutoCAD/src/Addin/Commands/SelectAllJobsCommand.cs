/*
 * Adds every root job to the running analysis and reanalyzes, marking each eligible browser node
 * bold and checked. It acts only when optimization is already active in model space and outside
 * in-place xref editing.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Core.Solvers;
using Autodesk.Factory.AutoCAD.Runtime.Objects;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// Select All Jobs Command
    /// </summary>
    internal sealed class SelectAllJobsCommand : FactoryAddinCommand
    {
        #region Public Const Vars
        public const string COMMAND_STRING = "FACT_SelectAllJobs";
        #endregion Public Const Vars

        /// <summary>
        /// Constructor
        /// </summary>
        public SelectAllJobsCommand()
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
            // Without an active optimization the command does nothing.
            if (!database.IsOptimizationActive) 
                return;

            // Bolds the browser nodes first, so their display matches the full job set added next.
            BaseAnalyzeCommand.SetNodeFontWeight(factoryDoc, true);

            var transportationAnalyzer = database.AnalysisEngine;
            // Adds jobs through the engine itself rather than by building a list as
            // BaseAnalyzeCommand does.
            transportationAnalyzer.AddAllRootJobs();
            transportationAnalyzer.ResetInitialValue = true;
            transportationAnalyzer.Analyze(); // Default to lower bounds on the first run.
            transportationAnalyzer.ResetInitialValue = false;
        }
    }
}
