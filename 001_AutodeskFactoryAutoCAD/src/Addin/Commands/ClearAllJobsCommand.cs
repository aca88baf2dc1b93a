/*
 * Empties the analysis engine's job list and reanalyzes, unbolding every eligible browser node. It
 * acts only when optimization is already active in model space and outside in-place xref editing.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Core.Solvers;
using Autodesk.Factory.AutoCAD.Runtime.Objects;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// Clear All Jobs Command
    /// </summary>
    internal sealed class ClearAllJobsCommand : FactoryAddinCommand
    {
        #region Public Const Vars
        public const string COMMAND_STRING = "FACT_ClearAllJobs";
        #endregion Public Const Vars

        /// <summary>
        /// Constructor
        /// </summary>
        public ClearAllJobsCommand()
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
            // With no optimization running there are no jobs or indicators to clear, so the
            // command does nothing.
            if (!database.IsOptimizationActive) 
                return;

            BaseAnalyzeCommand.SetNodeFontWeight(factoryDoc, false);

            var transportationAnalyzer = database.AnalysisEngine;
            transportationAnalyzer.ClearJobs();
            // The reset flag is set only around this Analyze call, as the analyze commands also
            // do.
            transportationAnalyzer.ResetInitialValue = true;
            transportationAnalyzer.Analyze(); // Default to lower bounds on the first run.
            transportationAnalyzer.ResetInitialValue = false;
        }
    }
}
