/*
 * Registers the FACT_About AutoCAD command, which shows the product's about box as a modal dialog.
 * The command string is stored on the instance and also bound to the entry point through the
 * CommandMethod attribute.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.Core.Wpf.Dialogs;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// Displays the "about" dialog for AutoCAD Factory Simulation
    /// </summary>
    internal sealed class FactoryAboutCommand : AddinCommand
    {
        public const string COMMAND_STRING = "FACT_About";

        public FactoryAboutCommand()
        {
            CommandString = COMMAND_STRING;
        }

        /// <summary>
        /// CommandFlags.Session runs the command in the application context, so it can start even
        /// when no drawing is active.
        /// </summary>
        [CommandMethod(FactoryAboutCommand.COMMAND_STRING, CommandFlags.Session)]
        public override void ACADEntryPoint()
        {
            Execute();
        }

        protected override void OnExecute(Document mdiActiveDocument)
        {
            FactoryAboutBox.ShowModal();
        }
    }
}
