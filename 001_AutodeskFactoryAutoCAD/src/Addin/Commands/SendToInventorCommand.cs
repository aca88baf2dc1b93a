/*
 * Implements the FACT_OpenInInventor command, which hands the current factory layout to Inventor.
 * The ribbon state decides whether the command can run. Once run, it checks the Inventor install
 * and prepares the file through the file and data management systems. Under a document lock it may
 * explode the layout, then converts asset chains and saves. After the lock is released it closes
 * transportation and starts a background task that resolves the data file path and asks
 * ApplicationContainer to open it.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.DataManagement;
using Autodesk.Factory.DwgUtils;
using Autodesk.Factory.FileManagementSystem.Common;
using Autodesk.Factory.Interop.Installation;
using System;
using factoryDoc = Autodesk.Factory.AutoCAD.Runtime.Objects.FactoryDocument;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.AutoCAD.Runtime;
using System.Threading.Tasks;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using System.Windows;
using AA = Autodesk.Factory.AutoCAD.Addin.Properties.Resources;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    internal sealed class SendToInventorCommand : FactoryAddinCommand, IUICommand
    {
        const string INVENTOR_DOCUMENT_EXT = ".iam";
        const string COMMAND_STRING = "FACT_OpenInInventor";

        public SendToInventorCommand()
        : base(AddinCommandFlags.AutoCreateFactoryDocument) { CommandString = COMMAND_STRING; }

        [CommandMethod("FACT", "FACT_OpenInInventor", CommandFlags.Modal | CommandFlags.Session | CommandFlags.NoPaperSpace | CommandFlags.NoBlockEditor)]
        public override void ACADEntryPoint()
        {
            Execute();
        }

        /// <summary>
        /// Every one of the three ribbon conditions must hold: no in-place xref edit, model space
        /// active, Inventor installed.
        /// </summary>
        protected override bool OnCanExecute()
        {
            if (FactoryAddin.RibbonViewModel.NotInPlaceEditXRef && 
                FactoryAddin.RibbonViewModel.InModelSpace &&
                FactoryAddin.RibbonViewModel.IsInventorInstalled)
                return true;

            return false;
        }

        protected override void OnExecute(factoryDoc factoryDoc)
        {
            // Installation is checked again here, and a failure stops the command before any file
            // is touched.
            if (!new ProductInstallation("Inventor").IsInstalled)
            {
                ErrorReporter.ReportError(AA.SyncInventor, AA.Confirm_Inventor_Installed);
                return;
            }

            var doc = factoryDoc.NativeDocument;

            FactoryFileManagementSystem.PreWorkflowAction(new FileManageActionExecuteSettings
                                                           {
                                                               Interactable = true,
                                                               DelayExecute = false,
                                                           });

            // A false result ends the command before the drawing is locked, changed or saved.
            if (!DataManagementSystem.MakeFileReadyBeforeOpenInCadXCommand(doc.Name, FactoryFileManagementSystem.INV_FILE_EXT))
                return;

            try
            {
                using (new WaitCursor())
                {
                    // The command runs in session context, so the document is locked explicitly
                    // before its database changes; the lock is released before Inventor is
                    // contacted.
                    using (var docLock = doc.LockDocument("SendToInventorCommand"))
                    {
                        // The layout is exploded only when the database reports it is needed and
                        // the user answers Yes; any other answer continues without exploding.
                        if (doc.Database.NeedsExploding() &&
                            FactoryCore.DialogService.ShowMessageBox(this, AA.ExplodeLayout, AA.SyncInventor, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.None) == MessageBoxResult.Yes)
                        {
                            doc.Database.BatchExplode();
                        }
                        ConvertAssetChainCommand.ConvertAssetChains(doc.Database);
                        // If saving is not assured the command stops, and Inventor is never asked
                        // to open the layout.
                        if (!DocumentUtil.AssureSaveDocument(doc, AA.SyncInventor))
                            return;
                    }
                }
                new CloseTransportationCommand().ACADEntryPoint();
                // The open runs on a separate task, so the command returns without waiting for
                // Inventor.
                Task myTask = new Task(() => {
                    var dwgpath = FactoryFileManagementSystem.GetDataFilePath(doc.Name);
                    ApplicationContainer.Instance.OpenLayout(dwgpath);
                });
                myTask.Start();
            }
            catch (System.Exception ex)
            {
                ErrorReporter.ReportError(AA.SyncInventor, AA.SendToInventorFailed + Environment.NewLine + Environment.NewLine + ex.Message);
            }
        }
    }
}
