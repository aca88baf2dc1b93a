/*
 * Adds an AutoCAD command that reads an Excel file chosen by the user and applies it to the asset
 * instances of the active drawing's factory layout. It passes the same gates as the export
 * command: Excel must be installed, a factory document must exist and the layout must contain
 * asset instances. It then asks for an existing file and confirms the import in a Yes/No dialog
 * that names the file. Only then does it call ImportAssetPropertiesUtil.Import under a wait
 * cursor.
 */
namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    using System.IO;
    using System.Linq;
    using System.Windows;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.Factory.AutoCAD.Addin.Objects;
    using Autodesk.Factory.AutoCAD.Addin.Properties;
    using Autodesk.Factory.AutoCAD.Addin.Utilities;
    using Autodesk.Factory.Core.Data.FactoryDataModel;
    using Autodesk.Factory.Core.ExportProperties;
    using Autodesk.Factory.Core.Main;
    using Autodesk.Factory.Core.Misc;
    using Autodesk.Factory.Core.Properties;
    using Autodesk.Factory.Core.Utilities;
    using Autodesk.Factory.FactoryHost;

    internal sealed class ImportPropertiesCommand : AddinCommand, IUICommand
    {
        public const string COMMAND_STRING = "FACT_ImportPropertyReport";
        /// <summary>
        /// Assigned in OnExecute before ImportExcelReport runs; ImportExcelReport reads the drawing
        /// database and its factory document through it.
        /// </summary>
        private Document ActiveDocument { get; set; }

        public ImportPropertiesCommand()
        {
            this.CommandString = COMMAND_STRING;
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod(GROUP_NAME, COMMAND_STRING, Autodesk.AutoCAD.Runtime.CommandFlags.NoPaperSpace | Autodesk.AutoCAD.Runtime.CommandFlags.NoUndoMarker | Autodesk.AutoCAD.Runtime.CommandFlags.NoBlockEditor)]
        public override void ACADEntryPoint()
        {
            this.Execute();
        }

        override protected bool OnCanExecute()
        {
            // Both ribbon flags must hold, so the command is disabled outside model space and
            // while NotInPlaceEditXRef is false.
            if (FactoryAddin.RibbonViewModel.NotInPlaceEditXRef && FactoryAddin.RibbonViewModel.InModelSpace)
            {
                return true;
            }
            return false;
        }

        override protected void OnExecute(Document activeDoc)
        {
            if (!ExcelHelper.ExcelInstalled)
            {
                ErrorReporter.ReportError(Resources.Report_Error_Caption, Resources.Report_ExcelMissing_Error);
                return;
            }
            ActiveDocument = activeDoc;
            this.ImportExcelReport();
        }

        private void ImportExcelReport()
        {
            // A missing factory document shows the empty-instances warning under the import title
            // and stops before any file prompt.
            if (Autodesk.Factory.AutoCAD.Runtime.Objects.FactoryDocument.Find(ActiveDocument) == null)
            {
                FactoryCore.DialogService.ShowMessageBox(this,
                    Resource.ExportProperties_EmptyInstances_Warning, Resource.ImportProperties_Title,
                    MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.None);
                return;
            }

            FactoryModel factoryModel = Host.FactoryDataModelHandler.GetFactoryModelFromCADLayout(ActiveDocument.Database, DomainType.Layout);

            if (factoryModel != null)
            {
                FactoryLayoutModel layoutModel = factoryModel.LayoutDomain as FactoryLayoutModel;
                // With no asset instances there is nothing to update, so the user is not asked for
                // a file.
                if (!layoutModel.AssetInstanceList.Any())
                {
                    FactoryCore.DialogService.ShowMessageBox(this,
                     Resource.ExportProperties_EmptyInstances_Warning, Resource.ImportProperties_Title,
                     MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.None);
                    return;
                }

                string fullEntityName = GetInputExcelLocation();
                // A null or empty path ends the command with no changes.
                if (string.IsNullOrEmpty(fullEntityName))
                {
                    return;
                }

                // Only the file name, without its folder, is put into the confirmation message;
                // for "C:\Reports\Plant.xlsx" the message shows "Plant.xlsx".
                string excelFileName = Path.GetFileName(fullEntityName);
                string message = string.Format(Resource.ImportProperties_Info_Message, excelFileName);

                // Any answer other than Yes ends the command without importing.
                if(FactoryCore.DialogService.ShowMessageBox(this,
                        message, Resource.ImportProperties_Title,
                        MessageBoxButton.YesNo, MessageBoxImage.None, MessageBoxResult.None) == MessageBoxResult.Yes)
                {
                    // The wait cursor lasts only for the import call and is restored when the
                    // using block ends.
                    using (new WaitCursor())
                    {
                        ImportAssetPropertiesUtil.Import(layoutModel, fullEntityName);
                    }
                }
            }
        }

        private string GetInputExcelLocation()
        {
            // Unlike the export prompt, no default file name is offered; the user must pick an
            // existing file.
            return ACADExportReportUtil.PromptForOpenFile(Resources.SelectExcelFileFilter, Resources.CommandProperty_ImportPropertiesCommand_Name);
        }
    }
}
