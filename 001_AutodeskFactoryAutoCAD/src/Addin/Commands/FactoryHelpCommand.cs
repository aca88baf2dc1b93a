/*
 * Registers the FACT_Help AutoCAD command, which opens the product help at the FACT_AUTOCAD_HELP
 * topic through FactoryHelp. The same constant names the command on the instance and in the
 * CommandMethod attribute.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.Core.Utilities;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// Displays AutoCAD Factory Simulation help files
    /// </summary>
    internal sealed class FactoryHelpCommand : AddinCommand, IUICommand
    {
        public const string COMMAND_STRING = "FACT_Help";

        public FactoryHelpCommand()
        {
            CommandString = COMMAND_STRING;
        }

        [CommandMethod(FactoryHelpCommand.COMMAND_STRING, CommandFlags.Session)]
        public override void ACADEntryPoint()
        { 
            Execute();
        }

        protected override void OnExecute(Document mdiActiveDocument)
        {
            // The topic id is passed to FactoryHelp, which resolves it; the document argument is
            // not used.
            FactoryHelp.ShowHelp("FACT_AUTOCAD_HELP");
        }
    }
}
