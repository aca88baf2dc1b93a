/*
 * Opens the idea station page through GettingStartedCommand, which maps eIdeaStationUri to a fixed
 * address.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    internal sealed class IdeaStationUriCommand : GettingStartedCommand, IUICommand
    {
        public const string COMMAND_STRING = "FACT_OpenIdeaStation";

        public IdeaStationUriCommand()
            : base(UriType.eIdeaStationUri)
        {
            this.CommandString = COMMAND_STRING;
        }

        /// <summary>
        /// Registered by command name alone and with NoUndoMarker, so it leaves no undo entry.
        /// </summary>
        [CommandMethod("FACT_OpenIdeaStation", CommandFlags.NoUndoMarker)]
        public override void ACADEntryPoint()
        {
            base.Execute();
        }
    }
}
