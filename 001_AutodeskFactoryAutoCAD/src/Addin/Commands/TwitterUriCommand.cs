/*
 * Opens the Twitter page through GettingStartedCommand, which maps eTwitterUri to a fixed address.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    internal sealed class TwitterUriCommand : GettingStartedCommand, IUICommand
    {
        public const string COMMAND_STRING = "FACT_OpenTwitter";

        public TwitterUriCommand()
            : base(UriType.eTwitterUri)
        {
            this.CommandString = COMMAND_STRING;
        }

        /// <summary>
        /// Registered by command name alone and with NoUndoMarker, so running it leaves no undo
        /// entry.
        /// </summary>
        [CommandMethod("FACT_OpenTwitter", CommandFlags.NoUndoMarker)]
        public override void ACADEntryPoint()
        {
            base.Execute();
        }
    }
}
