/*
 * Registers FACT_InstanceSearch as a session-context command barred from the block editor and
 * paper space; while model space is active and no xref is edited in place, it shows the instance
 * search palette set for the current document.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;

using Autodesk.Factory.AutoCAD.Addin.Objects;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    internal sealed class AssetInstanceSearchCommand : AddinCommand, IUICommand
    {
        public const string COMMAND_STRING = @"FACT_InstanceSearch";

        public AssetInstanceSearchCommand()
        {
            CommandString = COMMAND_STRING;
        }

        [CommandMethod("FACT", "FACT_InstanceSearch", CommandFlags.NoBlockEditor | CommandFlags.NoUndoMarker | CommandFlags.Session | CommandFlags.NoPaperSpace)]
        public override void ACADEntryPoint()
        {
            Execute();
        }

        protected override bool OnCanExecute()
        {
            if (FactoryAddin.RibbonViewModel.NotInPlaceEditXRef && FactoryAddin.RibbonViewModel.InModelSpace)
            {
                return true;
            }

            return false;
        }

        protected override void OnExecute(Document doc)
        {
            // The palette set is fetched from PaletteContainer by its InstanceSearch key and shown
            // against the document that OnExecute receives.
            var activePalette = PaletteContainer.GetPaletteSet(PaletteContainer.WhichPalette.InstanceSearch);
            activePalette.Show(doc);
        }
    }
}
