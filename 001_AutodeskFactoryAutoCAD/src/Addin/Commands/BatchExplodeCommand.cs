/*
 * Registers FACT_BatchExplode, available in model space outside in-place xref editing, which asks
 * whether the active drawing's database needs exploding and reports each outcome through the core
 * dialog service. When exploding is needed, the user confirms with a Yes/No box before
 * BatchExplode runs on the database, and a completion notice follows; otherwise a single
 * not-needed message is shown.
 */
using System.Windows;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;

using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.DwgUtils;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    internal sealed class BatchExplodeCommand : AddinCommand, IUICommand
    {
        private const string COMMAND_STRING = "FACT_BatchExplode";

        public BatchExplodeCommand()
        {
            CommandString = COMMAND_STRING;
        }

        [CommandMethod("FACT", "FACT_BatchExplode", CommandFlags.NoBlockEditor | CommandFlags.NoPaperSpace)]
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

        protected override void OnExecute(Document activeDoc)
        {
            if (activeDoc.Database.NeedsExploding())
            {
                // Answering No, or closing the box with any other result, leaves the database
                // untouched and shows no further message.
                if (FactoryCore.DialogService.ShowMessageBox(null, Resources.BatchExplodeDesired, Resources.BatchExplode, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    activeDoc.Database.BatchExplode();
                    FactoryCore.DialogService.ShowMessageBox(null, Resources.BatchExplodeComplete, Resources.BatchExplode, MessageBoxButton.OK);
                }
            }
            else
            {
                FactoryCore.DialogService.ShowMessageBox(null, Resources.BatchExplodeNotNeeded, Resources.BatchExplode, MessageBoxButton.OK);
            }
        }
    }
}
