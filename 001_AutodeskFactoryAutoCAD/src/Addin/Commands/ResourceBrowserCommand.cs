/*
 * Registers the FACT_FactoryBrowser command in AutoCAD's FACT command group and, when it runs,
 * toggles the resource-browser palette set for the active document. ACADEntryPoint passes control
 * to the inherited Execute, and OnExecute receives the AutoCAD document, toggles the palette, then
 * activates the matching factory document if the palette is visible afterwards.
 */
#region References

using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using DB = Autodesk.AutoCAD.DatabaseServices;

#endregion

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    using AutoCAD = Autodesk.AutoCAD;

    internal sealed class ResourceBrowserCommand : ToggleCommand, IUICommand
    {
        public const string COMMAND_STRING = "FACT_FactoryBrowser";

        #region Constructors

        public ResourceBrowserCommand()
            : base("ResourceBrowserCommand", false)
        {
            this.CommandString = ResourceBrowserCommand.COMMAND_STRING;
        }

        public ResourceBrowserCommand(bool close)
            : base("ResourceBrowserCommand", close)
        {
            this.CommandString = ResourceBrowserCommand.COMMAND_STRING;
        }

        #endregion Constructors

        /// <summary>
        /// NoUndoMarker keeps this palette toggle from adding an undo marker to the drawing.
        /// </summary>
        [AutoCAD.Runtime.CommandMethod("FACT", COMMAND_STRING, AutoCAD.Runtime.CommandFlags.NoUndoMarker)]
        public override void ACADEntryPoint()
        {
            base.Execute();
        }

        #region Protected Methods

        protected override void OnExecute(AutoCAD.ApplicationServices.Document doc)
        {
            FactoryPaletteSet factoryPaletteSet = PaletteContainer.GetPaletteSet(PaletteContainer.WhichPalette.ResourceBrowser);
            // Visibility is read after the toggle, so only a palette left visible by it leads to
            // activation.
            factoryPaletteSet.ToggleVisibility(doc);

            // When Asset Browser build a new document, Factory Browser may already visible.
            // The visible behavior can't trigger shown.
            // So Factory document need to active it-self.
            if (factoryPaletteSet.PaletteSet.Visible == true)
            {
                var factDoc = FactoryDocument.Find(doc);
                // A null result from Find skips activation instead of failing on the call.
                if (factDoc != null)
                {
                    factDoc.Activate();
                }
            }
        }

        #endregion Protected Methods
    }
}
