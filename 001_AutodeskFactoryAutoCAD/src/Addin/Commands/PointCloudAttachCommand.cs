/*
 * Gives an AddinCommand the command string POINTCLOUDATTACH; the class declares no entry point
 * method, and its execute override adds no work.
 */
namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    using Autodesk.AutoCAD.ApplicationServices;

    internal sealed class PointCloudAttachCommand : AddinCommand, IUICommand
    {
        private const string COMMAND_STRING = "POINTCLOUDATTACH"; //Not Localized

        public PointCloudAttachCommand()
        {
            this.CommandString = COMMAND_STRING;
        }

        override protected void OnExecute(Document activeDoc)
        {
        }
    }
}
