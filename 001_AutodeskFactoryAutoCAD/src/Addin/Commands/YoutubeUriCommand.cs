/*
 * Opens the YouTube channel through GettingStartedCommand, which maps eYouTubeUri to a fixed
 * address.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    internal sealed class YoutubeUriCommand : GettingStartedCommand, IUICommand
    {
        public const string COMMAND_STRING = "FACT_Openyoutube";

        public YoutubeUriCommand()
            : base(UriType.eYouTubeUri)
        {
            this.CommandString = COMMAND_STRING;
        }

        /// <summary>
        /// Registered by command name alone and with NoUndoMarker, so running it leaves no undo
        /// entry.
        /// </summary>
        [CommandMethod("FACT_Openyoutube", CommandFlags.NoUndoMarker)]
        public override void ACADEntryPoint()
        {
            base.Execute();
        }
    }
}
