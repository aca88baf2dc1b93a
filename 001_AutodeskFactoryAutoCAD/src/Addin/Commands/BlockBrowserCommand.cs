/*
 * Toggles the visibility of the block browser palette set for the given document. Both
 * constructors pass the command name and a close flag to ToggleCommand. The command is registered
 * with NoUndoMarker, so running it adds no undo step.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    internal sealed class BlockBrowserCommand : ToggleCommand, IUICommand
    {
        private const string COMMAND_STRING = "FACT_BlockBrowser";

        public BlockBrowserCommand()
            : base("BlockBrowserCommand", false)
        {
            CommandString = COMMAND_STRING;
        }

        public BlockBrowserCommand( bool close )
            :base("BlockBrowserCommand", close)
        {
            CommandString = COMMAND_STRING;
        }

        [CommandMethod("FACT", COMMAND_STRING, CommandFlags.NoUndoMarker)]
        public override void ACADEntryPoint()
        {
            Execute();
        }

        protected override void OnExecute( Document doc )
        {
            // The palette set is fetched from PaletteContainer on every run, not stored in this
            // command.
            PaletteContainer.GetPaletteSet( PaletteContainer.WhichPalette.BlockBrowser ).ToggleVisibility( doc );
        }
    }
}
