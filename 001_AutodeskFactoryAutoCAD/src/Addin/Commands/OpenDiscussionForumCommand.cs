/*
 * Registers the FACT_OpenDiscussionForum AutoCAD command. The class adds no execution logic of its
 * own: it hands the discussion forum URI type to GettingStartedCommand, which handles the rest.
 */
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// Opens the discussion forum
    /// </summary>
    internal sealed class OpenDiscussionForumCommand : GettingStartedCommand, IUICommand
    {
        public const string COMMAND_STRING = "FACT_OpenDiscussionForum";

        /// <summary>
        /// The URI type chosen here is the only thing that sets this command apart from the other
        /// GettingStartedCommand commands.
        /// </summary>
        public OpenDiscussionForumCommand() :base(UriType.eDiscussionForumUri)
        {
            CommandString = COMMAND_STRING;
        }

        [CommandMethod(OpenDiscussionForumCommand.COMMAND_STRING, CommandFlags.Session)]
        public override void ACADEntryPoint()
        {
            Execute();
        }
    }
}
