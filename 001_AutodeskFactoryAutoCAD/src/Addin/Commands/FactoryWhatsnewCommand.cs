/*
 * Registers the FACT_Whatsnew AutoCAD command, which shows the what's new help pages through
 * FactoryHelp. The command string constant is used both on the instance and in the CommandMethod
 * attribute.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// Displays AutoCAD Factory Simulation what's new help files
    /// </summary>
    internal sealed class FactoryWhatsnewCommand : AddinCommand, IUICommand
    {
        public const string COMMAND_STRING = "FACT_Whatsnew";

        public FactoryWhatsnewCommand()
        {
            CommandString = COMMAND_STRING;
        }

        [CommandMethod(FactoryWhatsnewCommand.COMMAND_STRING, CommandFlags.Session)]
        public override void ACADEntryPoint()
        { 
            Execute();
        }

        protected override void OnExecute(Document mdiActiveDocument)
        {
            // The active document plays no part here; the page is shown the same way for any
            // drawing.
            FactoryHelp.ShowWhatsNew();
        }
    }
}
