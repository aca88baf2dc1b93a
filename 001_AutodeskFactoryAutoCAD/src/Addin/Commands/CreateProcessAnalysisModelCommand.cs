/*
 * Registers FACT_CREATEPROCESSMODEL, barred from the block editor and paper space and built with
 * the AutoCreateFactoryDocument flag, which launches process analysis through PAUtil.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.Misc;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    internal sealed class CreateProcessAnalysisModelCommand : FactoryAddinCommand, IUICommand
    {
        public const string COMMAND_STRING = @"FACT_CREATEPROCESSMODEL";

        public CreateProcessAnalysisModelCommand() : base(AddinCommandFlags.AutoCreateFactoryDocument)
        {
            CommandString = COMMAND_STRING;
        }

        [CommandMethod("FACT", "FACT_CREATEPROCESSMODEL", CommandFlags.NoBlockEditor | CommandFlags.NoPaperSpace)]
        public override void ACADEntryPoint()
        {
            Execute();
        }

        protected override bool OnCanExecute()
        {
            // Unlike the other commands here, this one's availability does not depend on model
            // space or on in-place xref editing.
            return true;
        }

        protected override void OnExecute(FactoryDocument mdiActiveDocument)
        {
            PAUtil.LaunchPA();
        }
    }
}
