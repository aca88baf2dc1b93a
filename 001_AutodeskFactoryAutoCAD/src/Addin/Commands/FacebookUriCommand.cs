/*
 * Opens the Facebook page through GettingStartedCommand, which maps eFacebookUri to a fixed
 * address.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    internal sealed class FacebookUriCommand : GettingStartedCommand, IUICommand
    {
        public const string COMMAND_STRING = "FACT_OpenFacebook";

        public FacebookUriCommand()
            : base(UriType.eFacebookUri)
        {
            this.CommandString = COMMAND_STRING;
        }

        /// <summary>
        /// Registered by command name alone and with NoUndoMarker, so running it adds no undo
        /// entry.
        /// </summary>
        [CommandMethod("FACT_OpenFacebook", CommandFlags.NoUndoMarker)]
        public override void ACADEntryPoint()
        {
            base.Execute();
        }
    }
}
