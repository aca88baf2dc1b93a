/*
 * Registers the FACT_AssetChainBuilder command, which is available only while model space is
 * active and no xref is being edited in place, and opens the asset chain builder dialog after
 * handing it the help callbacks it uses.
 */
using System.Windows;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;

using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.Core.AssetBrowser.AssetChaining.View;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    internal sealed class AssetChainBuilderCommand : AddinCommand, IUICommand
    {
        public const string COMMAND_STRING = @"FACT_AssetChainBuilder";

        public AssetChainBuilderCommand()
        {
            CommandString = COMMAND_STRING;
        }

        [CommandMethod("FACT", "FACT_AssetChainBuilder", CommandFlags.NoUndoMarker)]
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

        protected override void OnExecute(Document mdiActiveDocument)
        {
            // The dialog's help hooks are static, so they are assigned before each show; the help
            // lambda passes this command's string, so help opens on this command's topic.
            AssetChainBuilderDialog.GetHelpPathDelegate = FactoryHelp.GetHelpPath;
            AssetChainBuilderDialog.ShowHelpDelegate = () => FactoryHelp.ShowHelp(COMMAND_STRING);
            AssetChainBuilderDialog.ShowAssetChainBuilderDialog();
        }
    }
}
