/*
 * Registers the machine-utilization analysis command, reusing the shared analyze flow with the
 * MachineUtilization type. It is enabled only when jobs exist, in model space, outside in-place
 * xref editing.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Core.Solvers;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// Machine Utilization Analyze Command
    /// </summary>
    internal sealed class MachineUtilizationAnalyzeCommand : BaseAnalyzeCommand, IUICommand
    {
        #region Public Const Vars
        public const string COMMAND_STRING = "FACT_MachineUtilizationAnalyze";
        #endregion Public Const Vars

        /// <summary>
        /// Constructor
        /// </summary>
        public MachineUtilizationAnalyzeCommand()
            : base("MachineUtilizationAnalyzeCommand", AnalysisTypes.MachineUtilization)
        {
            CommandString = COMMAND_STRING;
        }

        /// <summary>
        /// Registered under the "FACT" group with no undo marker.
        /// </summary>
        [CommandMethod("FACT", COMMAND_STRING, CommandFlags.NoUndoMarker)]
        public override void ACADEntryPoint()
        {
            base.Execute();
        }

        protected override bool OnCanExecute()
        {
            // All three ribbon conditions must hold; with no jobs the command stays disabled.
            return FactoryAddin.RibbonViewModel.HasJobs &&
                   FactoryAddin.RibbonViewModel.NotInPlaceEditXRef && 
                   FactoryAddin.RibbonViewModel.InModelSpace;
        }
    }
}
