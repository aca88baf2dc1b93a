/*
 * Registers the FACT_Properties command, which toggles the resource-properties palette set for the
 * active AutoCAD document. ACADEntryPoint passes control to the inherited Execute and OnExecute
 * performs the toggle; unlike the browser command, no factory document is activated afterwards.
 */
#region References

using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using DB = Autodesk.AutoCAD.DatabaseServices;

#endregion References

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    using AutoCAD = Autodesk.AutoCAD;

    internal sealed class ResourcePropertyPaletteCommand : ToggleCommand, IUICommand
    {
        /// <summary>
        /// The command string is private here, so other code cannot reference it through this
        /// class.
        /// </summary>
        private const string COMMAND_STRING = "FACT_Properties";

        public ResourcePropertyPaletteCommand()
            : base("ResourcePropertyPaletteCommand", false)
        {
            this.CommandString = ResourcePropertyPaletteCommand.COMMAND_STRING;
        }

        public ResourcePropertyPaletteCommand(bool close)
            : base("ResourcePropertyPaletteCommand", close)
        {
            this.CommandString = ResourcePropertyPaletteCommand.COMMAND_STRING;
        }

        /// <summary>
        /// Adds the Redraw flag to the NoUndoMarker flag that the browser command uses alone.
        /// </summary>
        [AutoCAD.Runtime.CommandMethod("FACT",
            ResourcePropertyPaletteCommand.COMMAND_STRING,
            AutoCAD.Runtime.CommandFlags.NoUndoMarker | AutoCAD.Runtime.CommandFlags.Redraw)]
        public override void ACADEntryPoint()
        {
            base.Execute();
        }

        #region Protected Methods

        protected override void OnExecute(AutoCAD.ApplicationServices.Document doc)
        {
            PaletteContainer.GetPaletteSet(PaletteContainer.WhichPalette.ResourceProperties).ToggleVisibility(doc);
        }

        #endregion Protected Methods
    }
}
