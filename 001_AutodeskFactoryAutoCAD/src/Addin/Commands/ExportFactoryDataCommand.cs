/*
 * Exports the active drawing's factory layout to an XML or Excel file, but only when the
 * FactoryEnableImportExportLayout environment variable is "1". The AutoCAD command calls Execute,
 * which leads to OnExecute. OnExecute gets a target path from a save dialog or the command line,
 * picks the format from the file extension, and dispatches to a writer. The XML writer serializes
 * the layout model returned by the public API straight to the file. The Excel writer first
 * flattens that model into three list-backed models held in fields, linked by InstanceID, then
 * imports each one into the workbook through a named XML map.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.Core.PublicAPIImpl;
using Autodesk.Factory.Core.Utilities;
using Autodesk.Factory.Core.Wpf.Dialogs;
using Autodesk.Factory.FDSAPI.Currency;
using Autodesk.Factory.PublicAPI;
using Autodesk.Factory.Utils;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Core = Autodesk.Factory.Core.Main;
using Host = Autodesk.Factory.FactoryHost.Host;


namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    internal sealed class ExportFactoryDataCommand : FactoryAddinCommand, IUICommand
    {
        #region ACAD - Specific

        /// <summary>
        /// Asset instance rows for the workbook. ConvertInterfaceModelToExcelModel refills this
        /// list and SaveAssetInstancesToXls serializes it.
        /// </summary>
        private ExcelLayoutModel m_LayoutWithAssetInstances;
        /// <summary>
        /// Key parameter rows, one per parameter per instance. They are tied to their asset row by
        /// InstanceID and written by SaveKeyParametersToXls.
        /// </summary>
        private ExcelKeyParameterModel m_keyparameters;
        /// <summary>
        /// Instance property rows, tied to their asset row by InstanceID and written by
        /// SaveInstancePropertiesToXls.
        /// </summary>
        private ExcelInstancePropertyModel m_instanceProperties;
        /// <summary>
        /// Constant representing the command name for this command.
        /// </summary>
        private const string COMMAND_STRING = "FACT_ExportFactoryData";

        /// <summary>
        /// Creates the three list holders once, so the conversion methods can Clear and Add on
        /// every run without null checks.
        /// </summary>
        public ExportFactoryDataCommand() : base(AddinCommandFlags.AlwaysExecute)
        {
            m_LayoutWithAssetInstances = new ExcelLayoutModel();
            m_LayoutWithAssetInstances.AssetInstanceList = new List<ExcelAssetInstanceModel>();

            m_keyparameters = new ExcelKeyParameterModel();
            m_keyparameters.KeyParameterList = new List<ExcelAssetKeyParameter>();

            m_instanceProperties = new ExcelInstancePropertyModel();
            m_instanceProperties.InstancePropertyList = new List<ExcelProperty>();

            CommandString = COMMAND_STRING;
        }

        /// <summary>
        /// Registered in the "FACT" group; the flags keep the command from running in paper space
        /// or in the block editor.
        /// </summary>
        [CommandMethod("FACT", COMMAND_STRING, null, CommandFlags.NoPaperSpace | CommandFlags.NoBlockEditor)]
        public override void ACADEntryPoint()
        {
            Execute();
        }

        protected override void OnExecute(FactoryDocument factoryDoc)
        {
            // The export is gated on this variable. If it is unset or holds anything that does not
            // compare equal to "1" (for example "0" or "true"), the command returns silently with
            // no message.
            String importExportLayout = "1";
            string value = System.Environment.GetEnvironmentVariable("FactoryEnableImportExportLayout");

            if (value == null || String.Compare(value, importExportLayout) != 0 )
            {
                return;
            }

            // The export reads from the MDI active document, not from the factoryDoc argument.
            var doc = AcAp.DocumentManager.MdiActiveDocument;

            // A null or empty name means the user cancelled or gave no usable path, so nothing is
            // written.
            string exportFileName = GetExportFileName(doc.Database);
            if (String.IsNullOrEmpty(exportFileName))
                return;

            // For example, "plant.XLSX" selects Excel, while "plant.csv" is Unknown and reports an
            // error.
            FileType fileType = GetFileType(exportFileName);
            if (fileType == FileType.Unknown)
            {
                ErrorReporter.ReportError(Resources.Import_Error_Caption, Resources.Import_UnsupportedFileType_Error);
                return;
            }
            switch (fileType)
            {
                case FileType.Excel:
                    // This check runs before any template is copied, so no file is created on a
                    // machine without Excel.
                    if (ExcelHelper.ExcelInstalled == false)
                    {
                        ErrorReporter.ReportError(Resources.Import_Error_Caption, Resources.Report_ExcelMissing_Error);
                        return;
                    }

                    SaveInterfaceModelToXLS(doc, exportFileName);
                    break;
                case FileType.Xml:
                    SaveInterfaceModelToXML(doc, exportFileName);
                   break;

            }
        }


        #endregion
        private enum FileType
        {
            Unknown,
            Xml,
            Excel
        }

        #region Storage Utils

        /// <summary>
        /// The extension is upper-cased with the invariant culture, so ".xlsx", ".Xls" and ".XLS"
        /// all map to Excel. A name with no extension gives "" and falls to Unknown.
        /// </summary>
        static private FileType GetFileType(String fileName)
        {
            switch (Path.GetExtension(fileName).ToUpperInvariant())
            {
                case ".XLS":
                case ".XLSX":
                    return FileType.Excel;

                case ".XML":
                    return FileType.Xml;

                default:
                    return FileType.Unknown;
            }
        }
        private void SaveInterfaceModelToXML(Document doc, string exportFileName)
        {
            // The old file is removed first, so the XML output replaces it entirely. The Excel
            // path instead writes into an existing workbook.
            if (File.Exists(exportFileName))
                File.Delete(exportFileName);

            var nativeDatabase = doc.Database;

            var apiObject = Factory.Core.PublicAPIImpl.API.Instance as IFactoryFDSAPI;
            if (apiObject == null)
                return;


            // The API result is cast with "as", so anything that is not an FDSLayout reaches Save
            // as null.
            SerializableUtil.Save(apiObject.GetLayoutModel(nativeDatabase) as FDSLayout, exportFileName, SerializableUtil.XmlSettings.PrettyXml);

        }

        /// <summary>
        /// Writes into the chosen workbook if it exists; otherwise a copy of
        /// FactoryDataModelTemplate.xlsx from FactorySuiteAppDataPath becomes the target.
        /// </summary>
        private void SaveInterfaceModelToXLS( Document doc, string exportFileName)
        {

            var nativeDatabase = doc.Database;

            var apiObject = Factory.Core.PublicAPIImpl.API.Instance as IFactoryFDSAPI;
            if (apiObject == null)
                return;

            IFDSLayout fdsLayout = apiObject.GetLayoutModel(nativeDatabase);

            // Fills the three fields; the three Save calls below read only those fields, so this
            // step must run first.
            this.ConvertInterfaceModelToExcelModel(fdsLayout);

            // Prepare Excel File (Create a new one if not existing)
            if (! File.Exists(exportFileName))
            {
                string factoryDataModelTemplate = "FactoryDataModelTemplate.xlsx";
                File.Copy(Path.Combine(Autodesk.Factory.Core.Main.FactoryCoreSettings.FactorySuiteAppDataPath, factoryDataModelTemplate), exportFileName);
            }

            // Each call opens, imports into and closes the workbook on its own. The file is
            // therefore opened three times, in the order asset instances, key parameters,
            // properties.
            this.SaveAssetInstancesToXls(exportFileName);
            this.SaveKeyParametersToXls(exportFileName);
            this.SaveInstancePropertiesToXls(exportFileName);
        }

        /// <summary>
        /// Clearing first keeps rows from an earlier run of the same command object from piling up.
        /// For example, two instances, one with 3 parameters and 1 property and one with 0
        /// parameters and 2 properties, give 2 asset rows, 3 key parameter rows and 3 property
        /// rows.
        /// </summary>
        private void ConvertInterfaceModelToExcelModel(IFDSLayout fdsLayout)
        {
            m_LayoutWithAssetInstances.AssetInstanceList.Clear();
            m_keyparameters.KeyParameterList.Clear();
            m_instanceProperties.InstancePropertyList.Clear();

            foreach (IFDSAssetInstance fdsAssetInst in fdsLayout.AssetInstanceList)
            {
                RecipeDefinition recipe = new RecipeDefinition();
                recipe.AssetID = fdsAssetInst.AssetID;
                recipe.Version = fdsAssetInst.AssetVersion;

                var layer = new FactoryLayerModel();
                layer.LayerName = fdsAssetInst.LayerName;

                ExcelAssetInstanceModel assetInstance = new ExcelAssetInstanceModel()
                {
                    InstanceID = fdsAssetInst.InstanceID,
                    Visible = fdsAssetInst.Visible,
                    AssetID = fdsAssetInst.AssetID,
                    AssetVersion = fdsAssetInst.AssetVersion,
                    LayerName = fdsAssetInst.LayerName,
                    Position = fdsAssetInst.Position
                };
                // Only an empty string is replaced here; a null InstanceID is kept as it is. The
                // key parameter and property rows below take their InstanceID from assetInstance.
                if (assetInstance.InstanceID == "")
                {
                    // A new GUID is made on each run, so the same unnamed instance exported twice
                    // gets different IDs in the two workbooks.
                    assetInstance.InstanceID = Guid.NewGuid().ToString();
                }

                m_LayoutWithAssetInstances.AssetInstanceList.Add(assetInstance);

                foreach (IFDSAssetParameter assetParm in fdsAssetInst.ParameterList)
                {
                    ExcelAssetKeyParameter keyParm = new ExcelAssetKeyParameter()
                    {
                        InstanceID = assetInstance.InstanceID,
                        Name = assetParm.Name,
                        Value = assetParm.Value
                    };
                    m_keyparameters.KeyParameterList.Add(keyParm);
                }

                foreach (IFDSInstanceProperty instanceProp in fdsAssetInst.InstancePropertyList)
                {
                    ExcelProperty prop = new ExcelProperty()
                    {
                        InstanceID = assetInstance.InstanceID,
                        Name = instanceProp.Name,
                        DataType = instanceProp.DataType,
                        Value = instanceProp.Value,
                        Category = instanceProp.Category,
                        EditableByUser = instanceProp.EditableByUser
                    };
                    m_instanceProperties.InstancePropertyList.Add(prop);
                }
            }
            
        }

        /// <summary>
        /// Builds rows from the host's factory data model instead of the public API. The file name
        /// comes from factoryDoc.NativeDatabase, while the layout is read from
        /// NativeDocument.Database.
        /// </summary>
        private void SaveModelToXls(FactoryDocument factoryDoc)
        {
            var exportFileName = GetExportFileName(factoryDoc.NativeDatabase);
            Database db = factoryDoc.NativeDocument.Database;
            var factoryModelFromCADLayout = Host.FactoryDataModelHandler.GetFactoryModelFromCADLayout(db, DomainType.Current);
            FactoryLayoutModel layoutModel = factoryModelFromCADLayout.LayoutDomain as FactoryLayoutModel;
            this.SplitFactoryModelToExcelModel(layoutModel);
            // Save ExcelModel to Target Excel Sheet
            this.SaveAssetInstancesToXls(exportFileName);
            this.SaveKeyParametersToXls(exportFileName);
            this.SaveInstancePropertiesToXls(exportFileName);
        }

        /// <summary>
        /// Appends rows to the three lists without clearing them. Each row takes its InstanceID
        /// from the instance's EntityId, and property rows come only from the property group named
        /// "Custom".
        /// </summary>
        private void SplitFactoryModelToExcelModel(FactoryLayoutModel layoutModel)
        {
            foreach (FactoryAssetInstanceModel assetInstance in layoutModel.AssetInstanceList)
            {
                ExcelAssetInstanceModel excelAssetInst = new ExcelAssetInstanceModel()
                {
                    InstanceID = assetInstance.EntityId,
                    AssetID = assetInstance.Recipe.AssetID,
                    AssetVersion = assetInstance.Recipe.Version,
                    Position = assetInstance.Position,
                };
                m_LayoutWithAssetInstances.AssetInstanceList.Add(excelAssetInst);
                foreach (AssetKeyParameter keyParm in assetInstance.KeyParameterList)
                {
                    ExcelAssetKeyParameter keyParmAdd = new ExcelAssetKeyParameter()
                    {
                        InstanceID = assetInstance.EntityId,
                        Name = keyParm.Name,
                        Value = keyParm.Value
                    };
                    m_keyparameters.KeyParameterList.Add(keyParmAdd);
                }

                // If several groups carry the invariant name "Custom", only the first is read; if
                // none does, the instance adds no property rows.
                var customProp = assetInstance.InstanceProperties.InstancePropertyGroups.FirstOrDefault(g => g.InvariantName == "Custom");
                if (customProp != null)
                {
                    foreach (Property prop in customProp.Properties)
                    {
                        ExcelProperty propAdd = new ExcelProperty()
                        {
                            InstanceID = assetInstance.EntityId,
                            DataType = prop.DataType,
                            Category = prop.Category,
                            Value = prop.Value
                        };
                        m_instanceProperties.InstancePropertyList.Add(propAdd);
                    }
                }
            }
        }

        /// <summary>
        /// Serializes the asset instance model to a temporary XML file, then imports it into the
        /// workbook through the "ExcelLayoutModel_Map" map.
        /// </summary>
        private void SaveAssetInstancesToXls(String exportFileName)
        {
            String XMLfilename = FileUtil.GetTemporaryFilePath("xml");
            SerializableUtil.Save(m_LayoutWithAssetInstances, XMLfilename, SerializableUtil.XmlSettings.PrettyXml);

            using (ExcelHelper excelHelper = new ExcelHelper(exportFileName))
            {
                try
                {
                    excelHelper.OpenWorkbook();
                    excelHelper.ImportXmlWithXmlMap(XMLfilename, "ExcelLayoutModel_Map");
                    excelHelper.CloseWorkbook();
                }
                catch (System.Exception e)
                {
                    // Argument exceptions are reported with the workbook's file name and then
                    // swallowed, so the remaining sheet writes still run. Any other exception
                    // propagates out of the command.
                    if (e is ArgumentException || e is ArgumentNullException)
                    {
                        var exceptionMessage = string.Format(CultureInfo.CurrentCulture, Resources.Import_Spreadsheet_Error,
                                                       Path.GetFileName(exportFileName));
                        ErrorReporter.ReportError(Resources.Import_Error_Caption, exceptionMessage);
                    }
                    else
                        throw;
                }
            }
        }

        /// <summary>
        /// Same temporary-file and XML-map pattern as SaveAssetInstancesToXls, using the key
        /// parameter model and "ExcelKeyParameterModel_Map".
        /// </summary>
        private void SaveKeyParametersToXls(String exportFileName)
        {
            String XMLfilename = FileUtil.GetTemporaryFilePath("xml");
            SerializableUtil.Save(m_keyparameters, XMLfilename, SerializableUtil.XmlSettings.PrettyXml);

            using (ExcelHelper excelHelper = new ExcelHelper(exportFileName))
            {
                try
                {
                    excelHelper.OpenWorkbook();
                    excelHelper.ImportXmlWithXmlMap(XMLfilename, "ExcelKeyParameterModel_Map");
                    excelHelper.CloseWorkbook();
                }
                catch (System.Exception e)
                {
                    // Only argument exceptions are reported and swallowed here; anything else
                    // stops the export.
                    if (e is ArgumentException || e is ArgumentNullException)
                    {
                        var exceptionMessage = string.Format(CultureInfo.CurrentCulture, Resources.Import_Spreadsheet_Error,
                                                       Path.GetFileName(exportFileName));
                        ErrorReporter.ReportError(Resources.Import_Error_Caption, exceptionMessage);
                    }
                    else
                        throw;
                }
            }
        }

        /// <summary>
        /// Same pattern again, for the instance property model and
        /// "ExcelInstancePropertyModel_Map".
        /// </summary>
        private void SaveInstancePropertiesToXls(String exportFileName)
        {
            String XMLfilename = FileUtil.GetTemporaryFilePath("xml");
            SerializableUtil.Save(m_instanceProperties, XMLfilename, SerializableUtil.XmlSettings.PrettyXml);
            using (ExcelHelper excelHelper = new ExcelHelper(exportFileName))
            {
                try
                {
                    excelHelper.OpenWorkbook();
                    excelHelper.ImportXmlWithXmlMap(XMLfilename, "ExcelInstancePropertyModel_Map");
                    excelHelper.CloseWorkbook();
                }
                catch (System.Exception e)
                {
                    // Argument exceptions end in a reported error; other exceptions are rethrown
                    // to the caller.
                    if (e is ArgumentException || e is ArgumentNullException)
                    {
                        var exceptionMessage = string.Format(CultureInfo.CurrentCulture, Resources.Import_Spreadsheet_Error,
                                                       Path.GetFileName(exportFileName));
                        ErrorReporter.ReportError(Resources.Import_Error_Caption, exceptionMessage);
                    }
                    else
                        throw;
                }
            }
        }

        /// <summary>
        /// When the FILEDIA system variable is 1, the name comes from a Windows save dialog.
        /// Otherwise it comes from a command-line prompt. Both routes return null when the user
        /// cancels.
        /// </summary>
        private String GetExportFileName( Database db)
        {
            Document doc = AcAp.DocumentManager.GetDocument(db);
            // Use the file dialog or the command line depending on the FILEDIA system variable
            if ((short)AcAp.GetSystemVariable("FILEDIA") == 1)
            {
                using (SaveFileDialog dlg = new SaveFileDialog())
                {
                    dlg.Title = Resources.Export_FileDialog_Caption;
                    dlg.Filter = Resources.Import_FileFilter;
                    dlg.FilterIndex = 1;
                    // The dialog suggests the drawing's name without its extension; for a drawing
                    // named "line1.dwg", the suggestion is "line1".
                    dlg.FileName = Path.GetFileNameWithoutExtension(doc.Name);
                    dlg.DefaultExt = "xlsx";

                    // Wrapping AutoCAD's main window handle makes the dialog modal to the
                    // application window.
                    if (dlg.ShowDialog(new WindowWrapper(AcAp.MainWindow.Handle)) == DialogResult.OK)
                        return dlg.FileName;

                    return null;
                }
            }

            // db.Filename holds the drawing's full file path, not a folder; the folder is taken
            // from it below.
            string dbDirectory = db.Filename;

            // The leading newline starts the prompt on a fresh command-line row. The suggested
            // name swaps the drawing's extension for ".xml", so "line1.dwg" becomes "line1.xml".
            PromptSaveFileOptions opts = new PromptSaveFileOptions("\n" + Resources.Export_FileName_Prompt)
            {
                PreferCommandLine = true,
                DialogCaption = Resources.Export_FileDialog_Caption,
                Filter = Resources.Export_FileFilter,
                InitialFileName = Path.ChangeExtension(Path.GetFileName(doc.Name), ".xml"),
            };

            // The drawing's folder is offered as the starting directory only when the drawing has
            // been saved.
            if (doc.IsSaved())
                opts.InitialDirectory = Path.GetDirectoryName(dbDirectory);

            Editor ed = doc.Editor;
            PromptFileNameResult saveResult = ed.GetFileNameForSave(opts);

            // Keeps prompting while the user answers with OK. Blank input re-prompts silently; any
            // status other than OK ends the loop and returns null.
            while (saveResult.Status == PromptStatus.OK)
            {
                string exportFilename = saveResult.StringResult.Trim();
                if (!string.IsNullOrEmpty(exportFilename))
                {
                    string directory = Path.GetDirectoryName(exportFilename);
                    // A bare name such as "out.xml" has no directory part and is returned as
                    // typed. For "D:\missing\out.xml" where that folder does not exist, two
                    // messages are printed and the user is asked again.
                    if (string.IsNullOrEmpty(directory) || Directory.Exists(directory))
                        return exportFilename;

                    string directoryMessage = string.Format(CultureInfo.CurrentCulture, Resources.Export_FilePathInvalid, directory);
                    ed.WriteLineMessage(directoryMessage);
                    ed.WriteLineMessage(Resources.Export_VerifyFilePath);
                }
                saveResult = ed.GetFileNameForSave(opts);
            }

            return null;
        }

        #endregion
    }
}
