/*
 * Hides the document's optimization indicators to end an analysis view. It is enabled only in
 * model space outside in-place xref editing, and passes the HideOptimizationIndicators flag to its
 * base.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Objects;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// Close Transporting Command
    /// </summary>
    internal sealed class CloseTransportationCommand : FactoryAddinCommand
    {
        #region Public Const Vars
        public const string COMMAND_STRING = "FACT_AnalyzeClose";
        #endregion Public Const Vars

        /// <summary>
        /// Constructor
        /// </summary>
        public CloseTransportationCommand()
            : base(AddinCommandFlags.HideOptimizationIndicators)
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
            // Hides the indicators but leaves the engine's jobs and the optimization state as they
            // are.
            factoryDoc.GetOptimizationContainer().HideIndicators();
        }
    }
}
