namespace Autodesk.Factory.AutoCAD.Addin.Utilities
{
    /// <summary>
    /// One command's name, internal command, help topic and ribbon buttons, as stored in
    /// FactoryCommandDataCollection.
    /// </summary>
    public class FactoryCommandData
    {
        /// <summary>
        /// The command name
        /// </summary>
        public string CommandName { get; set; }

        /// <summary>
        /// the API command name to execute
        /// </summary>
        public string CommandInternalName { get; set; }

        /// <summary>
        /// the help topic of the command
        /// </summary>
        public string HelpTopic { get; set; }

        /// <summary>
        /// the button Ids which will load this command, the main workflow, mostly one is good
        /// </summary>
        public string[] RibbonButtonIds { get; set; }

    }
}
