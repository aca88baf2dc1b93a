/*
 * Adds an AutoCAD command that writes the asset instances of the active drawing's factory layout
 * to an Excel file. OnExecute first makes sure Excel is installed, then stores the document in
 * ActiveDocument, and GenerateExcelReport reads that property. GenerateExcelReport checks that a
 * factory document exists, builds the layout model from the drawing database and warns if the
 * model has no asset instances. Otherwise it asks for an output path and passes the model and path
 * to ExportAssetPropertiesUtil.Export. The suggested file name is the drawing's name plus a fixed
 * postfix plus Excel's default extension.
 */
namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    using System.IO;
    using System.Linq;
    using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
    using AcDb = Autodesk.AutoCAD.DatabaseServices;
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
    using Autodesk.Factory.Core.Settings;
    using System.Windows;
    using Autodesk.AutoCAD.ApplicationServices;

    internal sealed class ExportPropertiesCommand : AddinCommand, IUICommand
    {
        public const string COMMAND_STRING = "FACT_AssetPropertyReport";
        /// <summary>
        /// Set by OnExecute just before GenerateExcelReport runs; GenerateExcelReport and the
        /// file-name helpers all read it, so it must be assigned first.
        /// </summary>
        private Document ActiveDocument { get; set; }

        public ExportPropertiesCommand()
        {
            this.CommandString = COMMAND_STRING;
        }

        /// <summary>
        /// The flags keep the command out of paper space and the block editor, and stop it from
        /// adding an undo marker.
        /// </summary>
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
            // The Excel check comes before anything else, so without Excel no warning dialog or
            // file prompt appears, only the error report.
            if (!ExcelHelper.ExcelInstalled)
            {
                ErrorReporter.ReportError(Resources.Report_Error_Caption, Resources.Report_ExcelMissing_Error);
                return;
            }
            ActiveDocument = activeDoc;
            this.GenerateExcelReport();
        }

        private void GenerateExcelReport()
        {
            // A drawing with no factory document gets the same empty-instances warning as a layout
            // with no instances, so the user sees one message for both cases.
            if (Autodesk.Factory.AutoCAD.Runtime.Objects.FactoryDocument.Find(ActiveDocument) == null)
            {
                FactoryCore.DialogService.ShowMessageBox(this,
                    Resource.ExportProperties_EmptyInstances_Warning, Resource.ExportProperties_Title,
                    MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.None);
                return;
            }

            // The layout-domain model is built from the drawing database; if it comes back null
            // the command ends without any message.
            FactoryModel factoryModel = Host.FactoryDataModelHandler.GetFactoryModelFromCADLayout(ActiveDocument.Database, DomainType.Layout);

            if (factoryModel != null)
            {
                FactoryLayoutModel layoutModel = factoryModel.LayoutDomain as FactoryLayoutModel;
                if (!layoutModel.AssetInstanceList.Any())
                {
                    FactoryCore.DialogService.ShowMessageBox(this,
                     Resource.ExportProperties_EmptyInstances_Warning, Resource.ExportProperties_Title,
                     MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.None);
                    return;
                }

                // A null or empty path ends the command without writing a file.
                string fullEntityName = GetOutputExcelLocation();
                if (string.IsNullOrEmpty(fullEntityName))
                {
                    return;
                }

                ExportAssetPropertiesUtil.Export(layoutModel, fullEntityName, true);
            }
        }

        private string GetOutputExcelLocation()
        {
            string fileName = GetDefaultExcelFileName(ActiveDocument);
            return ACADExportReportUtil.PromptForFilePath(Resources.SelectExcelFileFilter, fileName, Resources.CommandProperty_ExportPropertiesCommand_Name);
        }

        private string GetDefaultExcelFileName(Document doc)
        {
            string fileExt = string.Empty;
            // The helper is disposed as soon as the extension has been read; it is used for
            // nothing else.
            using (ExcelHelper excel = new ExcelHelper())
            {
                fileExt = excel.GetDefaultExcelFileExtension();
            }

            // For a drawing named "Plant.dwg", GetFileNameWithoutExtension gives "Plant", and the
            // postfix and Excel's extension are appended to that; any folder in doc.Name is
            // dropped too.
            return Path.GetFileNameWithoutExtension(doc.Name) + Resource.PropertyReport_FileNamePostfix + fileExt;
        }
    }
}
