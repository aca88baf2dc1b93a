/*
 * Registers the FACT_SendFeedback AutoCAD command, which passes control to SendFeedback.Execute to
 * send a feedback message. The command runs in session context, and the active document is not
 * used.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Factory.Utils.Misc;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// Sends e-mail feedback message.
    /// </summary>
    internal sealed class SendFeedbackCommand : AddinCommand
    {
        public const string COMMAND_STRING = "FACT_SendFeedback";
        public SendFeedbackCommand()
        {
            CommandString = COMMAND_STRING;
        }

        /// <summary>
        /// CommandFlags.Session lets the command run without the active drawing being locked.
        /// </summary>
        [CommandMethod(COMMAND_STRING, CommandFlags.Session)]
        public override void ACADEntryPoint()
        {
            Execute();
        }

        protected override void OnExecute(Document mdiActiveDocument)
        {
            SendFeedback.Execute();
        }
    }
}
