using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.Core.PublicAPIImpl;
using Autodesk.Factory.Core.Utilities;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.Core.Wpf.Dialogs;
using Autodesk.Factory.FDSAPI.Currency;
using Autodesk.Factory.PublicAPI;
using Autodesk.Factory.Utils;

using ACadApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// Implements the Import command to import an existing factory layout. This reads an existing factory model (*.xml) or an 
    /// Excel layout document (*.xlsx|*.xls) file and imports the layout into the AutoCAD database
    /// </summary>
    internal sealed class ImportFactoryDataCommand : AddinCommand, IUICommand
    {
        #region Constructors

        /// <summary>
        /// The command string ties this instance to the registered command name below.
        /// </summary>
        public ImportFactoryDataCommand()
        {
            this.CommandString = ImportFactoryDataCommand.COMMAND_STRING;
        }

        #endregion

        #region Constants

        static string XsdSchemaName = @"Support\Factory.xsd";

        #endregion

        #region Nested Types

        /// <summary>
        /// An enum representing the different file types that can be imported. Used to determine what type of file to open. Unknown 
        /// is used when the file format is not recognized
        /// </summary>
        enum ImportFileType
        {
            Unknown = 0,
            Xml = 1,
            Excel = 2
        };

        #endregion

        #region ICommand Members

        /// <summary>
        /// Command string to be shown on command line
        /// </summary>
        private const string COMMAND_STRING = "FACT_ImportFactoryData";

        /// <summary>
        /// Entry point for FACT_InportFactoryData command from command line or script
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("FACT", COMMAND_STRING, null, Autodesk.AutoCAD.Runtime.CommandFlags.NoPaperSpace | Autodesk.AutoCAD.Runtime.CommandFlags.NoBlockEditor)]
        public override void ACADEntryPoint()
        {
            Execute();
        }

        protected override bool OnCanExecute()
        {
            // The command is available only in model space and only when no xref is being edited
            // in place. The CommandMethod flags block paper space and the block editor for script
            // use as well.
            if (FactoryAddin.RibbonViewModel.NotInPlaceEditXRef && FactoryAddin.RibbonViewModel.InModelSpace)
                return true;
            return false;
        }

        /// <summary>
        /// Executes the Import command
        /// </summary>
        /// <param name="doc">The current document in AutoCAD when the command was called</param>
        protected override void OnExecute(Document doc)
        {
            // The import is switched off unless the environment variable is exactly "1". The
            // comparison is case-sensitive, and unset, empty or any other value make the command
            // return silently.
            const string enableString = "1";
            string enableXsltTransformString = Environment.GetEnvironmentVariable("FactoryEnableImportExportLayout");
            if (enableXsltTransformString == null || string.Compare(enableXsltTransformString, enableString) != 0)
                return;
            // This is stored in a field because the file prompt and UpdateLayout both read the
            // document from here rather than taking a parameter.
            ACADDocument = doc;

            // Display an open file dialog box to get input file name to import. This will be an XML file or a spreadsheet file
            string fileName = GetImportFileName();
            if (string.IsNullOrEmpty(fileName))
                return;

            // Any failures will roll back all database changes done so far
            ImportFileType importType = GetFileType(fileName);
            if (importType == ImportFileType.Unknown)
            {
                ErrorReporter.ReportError(Resources.Import_Error_Caption, Resources.Import_UnsupportedFileType_Error);
                return;
            }
            // Every change made by UpdateLayout happens inside this transaction. It only becomes
            // permanent at Commit, so an exception that escapes the switch disposes the
            // transaction uncommitted and rolls the drawing back.
            using (Transaction trans = doc.Database.TransactionManager.StartTransaction())
            {
                switch (importType)
                {
                    case ImportFileType.Xml:
                        LoadModelFromXML(fileName);
                        break;

                    case ImportFileType.Excel:
                        // Make sure we have Excel on the machine
                        if (!ExcelHelper.ExcelInstalled)
                        {
                            ErrorReporter.ReportError(Resources.Import_Error_Caption, Resources.Report_ExcelMissing_Error);
                            // Returning here disposes the transaction without committing, which
                            // leaves the drawing unchanged.
                            return;
                        }
                        LoadModelFromXls(fileName);
                        break;

                    // GetFileType has already filtered out Unknown, so only Xml and Excel can
                    // reach this switch.
                    default: break; // Not possible since we have encountered an unknown file type earlier. Added for completeness. OK to put a break here
                }
                // A failure in UpdateLayout is reported inside the load methods and then rethrown,
                // so the commit is not reached and nothing written before the failure is kept.
                trans.Commit();
            }
        }

        /// <summary>
        /// Gets the file name to import
        /// </summary>
        /// <returns>Imput file name with path if user selected a valid file; null otherwise</returns>
        private string GetImportFileName()
        {
            // Display an open file dialog box to get input file name to import. This will be an XML file or a spreadsheet file
            // Check if user wants to use a dialog
            if ((short)ACadApp.GetSystemVariable("FILEDIA") == 1)
            {
                // Use a standard Win32 dialog
                using (OpenFileDialog openFileDialog = new OpenFileDialog())
                {
                    openFileDialog.Title = Resources.Import_FileDialog_Caption;
                    openFileDialog.Filter = Resources.Import_FileFilter;
                    openFileDialog.FilterIndex = 1;
                    openFileDialog.FileName = string.Empty;
                    // The owner handle makes the dialog modal to the AutoCAD main window instead
                    // of to no window at all.
                    if (openFileDialog.ShowDialog(new WindowWrapper(ACadApp.MainWindow.Handle)) == DialogResult.OK)
                    {
                        return openFileDialog.FileName;
                    }
                }
            }
            else
            {
                // Set up default options at top right corner of command prompt
                PromptOpenFileOptions promptOpenFileOptions = new PromptOpenFileOptions("\n" + Resources.Import_FileName_Prompt);
                // PreferCommandLine makes the prompt accept typed text. A typed name comes back
                // with an OK status, which is what the loop below tests for.
                promptOpenFileOptions.PreferCommandLine = true;
                promptOpenFileOptions.DialogCaption = Resources.Import_FileDialog_Caption;
                promptOpenFileOptions.Filter = Resources.Import_FileFilter;
                promptOpenFileOptions.FilterIndex = 1;
                Editor ed = ACADDocument.Editor;
                PromptFileNameResult fileNameResult = ed.GetFileNameForOpen(promptOpenFileOptions);

                // Start loop to validate input. Check the result of the promt: while a file name
                // is given, take it if the file exists, else warn and ask again.
                while (fileNameResult.Status == PromptStatus.OK)
                {
                    // Surrounding whitespace is trimmed so that a path typed with stray spaces
                    // still passes File.Exists.
                    string strFileName = fileNameResult.StringResult.Trim(); // Get file name keyed--remove white space characters

                    // Validate the result
                    if (File.Exists(strFileName))
                    {
                        // Exit from loop the file name is valid
                        return strFileName;
                    }
                    else
                    {
                        // Warn the user that file name is invalid
                        ed.WriteLineMessage(Resources.Import_FileNameInvalid);
                        // Get from the user again
                        fileNameResult = ed.GetFileNameForOpen(promptOpenFileOptions);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Determines the type of input file (if it is a valid file type that we can import)
        /// </summary>
        /// <param name="fileName">The input file name to check</param>
        /// <returns>The import file type</returns>
        private static ImportFileType GetFileType(string fileName)
        {
            // The extension check ignores case, so "Layout.XLSX" and "layout.xlsx" are treated the
            // same. A name without an extension gives an empty string and falls through to
            // Unknown.
            switch (System.IO.Path.GetExtension(fileName).ToUpperInvariant())
            {
                case ".XML":
                    return ImportFileType.Xml;

                case ".XLS":
                case ".XLSX":
                    return ImportFileType.Excel;

                default:
                    return ImportFileType.Unknown;
            }
        }

        /// <summary>
        /// The XML schema file location
        /// </summary>
        private string XsdSchemaLocation
        {
            get
            {
                // The schema path is computed once, on first use, from the shared Factory install
                // path, and then cached for the life of this command object.
                if (m_xsdSchemaLocation == null)
                {
                    // Use the settings for loading Factory schema
                    m_xsdSchemaLocation = System.IO.Path.Combine(FactoryCoreSettings.FactorySuiteCommonPath, XsdSchemaName);
                }
                return m_xsdSchemaLocation;
            }
        }

        #region XML Import Methods

        /// <summary>
        /// Loads the asset instances from an input XML file. These will have wrappers as defined in Factory.xsd
        /// </summary>
        /// <param name="fileName">The input XML file to parse</param>
        private void LoadAssetInstancesFromXml(string fileName)
        {
            m_LayoutWithAssetInstances = SerializableUtil.Load<ExcelLayoutModel>(fileName);
        }

        /// <summary>
        /// Loads key parameters from input file
        /// </summary>
        /// <param name="fileName">The input XML file to parse</param>
        private void LoadKeyParametersFromXml(string fileName)
        {
            m_keyparameters = SerializableUtil.Load<ExcelKeyParameterModel>(fileName);
        }

        /// <summary>
        /// Loads instance properties from input file
        /// </summary>
        /// <param name="fileName">The input XML file to parse</param>
        private void LoadInstancePropertiesFromXml(string fileName)
        {
            m_instanceProperties = SerializableUtil.Load<ExcelInstancePropertyModel>(fileName);
        }

        /// <summary>
        /// Loads a Factory layout from an input XML file
        /// </summary>
        /// <param name="fileName">The input XML file to parse</param>
        private void LoadModelFromXML(string fileName)
        {
            // The XML file is deserialized directly as a layout. A malformed file throws here,
            // outside the try below, so the exception escapes and the transaction is not
            // committed.
            FDSLayout layout = SerializableUtil.Load<FDSLayout>(fileName);
            // The layout keeps its source path so UpdateLayout knows which file it came from.
            layout.LayoutFilePath = fileName;

            // If the API instance does not implement IFactoryFDSAPI, the import silently does
            // nothing, and the empty transaction is still committed.
            IFactoryFDSAPI factoryApi = Factory.Core.PublicAPIImpl.API.Instance as IFactoryFDSAPI;
            if (factoryApi != null)
            {
                try
                {
                    // Errors from the update are shown to the user and then rethrown, so the
                    // caller does not commit any partial changes.
                    factoryApi.UpdateLayout(layout, ACADDocument);
                }
                catch (Exception e)
                {
                    ErrorReporter.ReportError("Import Layout command", e.Message);
                    throw;
                }
            }
        }

        #endregion

        private void LoadModelFromXls(string fileName)
        {
            // Load all models
            if (!LoadAssetInstancesFromXls(fileName))
                return;
            // These must run after the asset instances load because the layout built below joins
            // them to instances by InstanceID.
            LoadKeyParametersFromXls(fileName);
            LoadInstancePropertiesFromXls(fileName);
            // Create Factory layout model
            IFDSLayout layout = CreateInterfaceLayoutModelFromExcelFactoryModel(fileName);

            // Call the explode API
            IFactoryFDSAPI factoryApi = Factory.Core.PublicAPIImpl.API.Instance as IFactoryFDSAPI;
            if (factoryApi != null)
            {
                try
                {
                    // Same handling as the XML path: a failure is reported and rethrown, so the
                    // partial result is not committed by the caller.
                    factoryApi.UpdateLayout(layout, ACADDocument);
                }
                catch (Exception e)
                {
                    ErrorReporter.ReportError("Import Layout command", e.Message);
                    throw;
                }
            }
        }
      
        /// <summary>
        /// We convert the ExcelFactory layout to interface to work for with FDSLayout API
        /// </summary>
        private IFDSLayout CreateInterfaceLayoutModelFromExcelFactoryModel(string fileName)
        {
            // The file path is set before the null check so that even an empty layout identifies
            // its source.
            FDSLayout fdsLayout = new FDSLayout();
            fdsLayout.LayoutFilePath = fileName;
            // When the asset instance sheet was not loaded, an empty layout that still carries the
            // file path is returned rather than null.
            if (m_LayoutWithAssetInstances == null) return fdsLayout;

            List<IFDSAssetInstance> assetInstances = new List<IFDSAssetInstance>();

            foreach (ExcelAssetInstanceModel assetInstance in m_LayoutWithAssetInstances.AssetInstanceList)
            {
                FDSAssetInstance assetInst = new FDSAssetInstance
                {
                    InstanceID = assetInstance.InstanceID ?? Guid.NewGuid().ToString(),
                    Visible = assetInstance.Visible,
                    AssetID = assetInstance.AssetID,
                    AssetVersion = assetInstance.AssetVersion != null ? assetInstance.AssetVersion : "",
                    LayerName = assetInstance.LayerName,
                    Position = assetInstance.Position,
                };

                List<IFDSAssetParameter> parameterList = new List<IFDSAssetParameter>();
                if (m_keyparameters != null)
                {
                    // Matching uses ordinal string equality on InstanceID, so an ID that differs
                    // only in case or spacing from the instance row is not attached. Several rows
                    // with the same ID all become separate parameters, in sheet order.
                    foreach (ExcelAssetKeyParameter parameter in m_keyparameters.KeyParameterList.Where(k => k.InstanceID == assetInst.InstanceID))
                    {
                        FDSAssetParameter assetParameter = new FDSAssetParameter()
                        {
                            Name = parameter.Name,
                            Value = parameter.Value,
                        };
                        parameterList.Add(assetParameter);
                    }
                }

                List<IFDSInstanceProperty> propertyList = new List<IFDSInstanceProperty>();

                if (m_instanceProperties != null)
                {
                    // Properties are matched the same way as key parameters: by exact InstanceID,
                    // with every matching row kept, including duplicates.
                    foreach (ExcelProperty instanceProperty in m_instanceProperties.InstancePropertyList.Where(k => k.InstanceID == assetInst.InstanceID))
                    {
                        FDSAssetInstanceProperty assetInstanceProperty = new FDSAssetInstanceProperty
                        {
                            Name = instanceProperty.Name,
                            Value = instanceProperty.Value,
                            DataType = instanceProperty.DataType,
                            Category = instanceProperty.Category,
                            EditableByUser = instanceProperty.EditableByUser,
                        };
                        propertyList.Add(assetInstanceProperty);
                    }
                }
                // Each instance always gets non-null arrays, empty when the sheet has no matching
                // rows or when that model failed to load.
                assetInst.ParameterList = parameterList.ToArray();
                assetInst.InstancePropertyList = propertyList.ToArray();
                assetInstances.Add(assetInst);
            }
            fdsLayout.AssetInstanceList = assetInstances.ToArray();
            return fdsLayout;
        }


        #region XLS Import Methods

        /// <summary>
        /// Loads asset instances from an input Excel worksheet file
        /// </summary>
        /// <param name="fileName">The input Excel file</param>
        /// <returns>True if asset instances were loaded; false if there was an error opening the file</returns>
        private bool LoadAssetInstancesFromXls(string fileName)
        {
            // 1. First get the mapping (xml mapping as defined in the Excel model file)
            string mapFileName = FileUtil.GetTemporaryFilePath("xml");

            using (ExcelHelper excelObj = new ExcelHelper(fileName))
            {
                try
                {
                    excelObj.OpenWorkbook();
                    // Excel writes the data bound to the named XML map in the workbook out to a
                    // temporary file, which is then deserialized. The map name has to match the
                    // one defined in the layout template.
                    excelObj.SaveasXml(mapFileName, "ExcelLayoutModel_Map");
                }
                catch (Exception ex)
                {
                    // Bad arguments, such as an unreadable path or a missing map, are reported by
                    // file name only. The import then stops.
                    if (ex is ArgumentException || ex is ArgumentNullException)
                    {
                        string text = string.Format(CultureInfo.CurrentCulture, Resources.Import_Spreadsheet_Error, Path.GetFileName(fileName));
                        ErrorReporter.ReportError(Resources.Import_Error_Caption, text);
                        return false;
                    }
                    else if (ex is COMException)
                    {
                        // Avoid message box if there is no element present in sheet
                        string excelErrorMessageNoElement = "The XML map that you have selected does not contain any data. To save or export, at least one mapped element must contain data.";
                        // Excel reports an empty map as a COMException, and this check compares
                        // the full message text exactly. A different Excel language or wording
                        // will not match this string, so no return happens here.
                        if (ex.Message == excelErrorMessageNoElement)
                            return false;
                    }
                    else if (ex is InvalidOperationException)
                    {
                        // The message comes from the inner exception, which carries the underlying
                        // cause.
                        ErrorReporter.ReportError("Loading Instances Failed", ex.InnerException.Message);
                        return false;
                    }
                    else
                        throw;
                }
            }

            try
            {
                LoadAssetInstancesFromXml(mapFileName);
            }
            catch (Exception ex)
            {
                // Deserialization failures are sorted like the Excel step: argument problems are
                // reported by file name, and InvalidOperationException is reported by its inner
                // cause. Any other exception type propagates.
                if (ex is ArgumentException || ex is ArgumentNullException)
                {
                    string text = string.Format(CultureInfo.CurrentCulture, Resources.Import_Spreadsheet_Error, Path.GetFileName(fileName));
                    ErrorReporter.ReportError(Resources.Import_Error_Caption, text);
                    return false;
                }
                else if (ex is InvalidOperationException)
                {
                    ErrorReporter.ReportError(Resources.Import_Error_Caption, ex.InnerException.Message);
                    return false;
                }
                else
                    throw;
            }
            finally
            {
                // Clean up temporarily saved xml file
                if (File.Exists(mapFileName))
                    File.Delete(mapFileName);
            }
            return true;
        }

        /// <summary>
        /// Loads keyparameters from an input Excel worksheet file
        /// </summary>
        /// <param name="fileName">The input Excel file</param>
        private void LoadKeyParametersFromXls(string fileName)
        {
            // 1. First get the mapping (xml mapping as defined in the Excel model file)
            string mapFileName = FileUtil.GetTemporaryFilePath("xml");

            using (ExcelHelper excelObj = new ExcelHelper(fileName))
            {
                try
                {
                    excelObj.OpenWorkbook();
                    // Same two-step path as asset instances, but this uses the key parameter map.
                    // Each loader opens its own copy of the workbook, so one spreadsheet import
                    // starts Excel three times.
                    excelObj.SaveasXml(mapFileName, "ExcelKeyParameterModel_Map");
                }
                catch (Exception ex)
                {
                    if (ex is ArgumentException || ex is ArgumentNullException)
                    {
                        string text = string.Format(CultureInfo.CurrentCulture, Resources.Import_Spreadsheet_Error, Path.GetFileName(fileName));
                        ErrorReporter.ReportError(Resources.Import_Error_Caption, text);
                        return;
                    }
                    else if (ex is COMException)
                    {
                        // Avoid message box if there is no element present in sheet
                        string excelErrorMessageNoElement = "The XML map that you have selected does not contain any data. To save or export, at least one mapped element must contain data.";
                        if (ex.Message == excelErrorMessageNoElement)
                            return;
                    }
                    else if (ex is InvalidOperationException)
                    {
                        ErrorReporter.ReportError("Loading key parameters Failed", ex.InnerException.Message);
                        return;
                    }
                    else
                        throw;
                }
            }

            try
            {
                LoadKeyParametersFromXml(mapFileName);
            }
            catch (Exception ex)
            {
                if (ex is ArgumentException || ex is ArgumentNullException)
                {
                    string text = string.Format(CultureInfo.CurrentCulture, Resources.Import_Spreadsheet_Error, Path.GetFileName(fileName));
                    ErrorReporter.ReportError(Resources.Import_Error_Caption, text);
                    return;
                }
                else if (ex is InvalidOperationException)
                {
                    ErrorReporter.ReportError(Resources.Import_Error_Caption, ex.InnerException.Message);
                    return;
                }
                else
                    throw;
            }
            finally
            {
                // Clean up temporarily saved xml file
                if (File.Exists(mapFileName))
                    File.Delete(mapFileName);
            }
        }

        /// <summary>
        /// Load Instance Properties from an input Excel worksheet file
        /// </summary>
        /// <param name="fileName">The input Excel file</param>
        private void LoadInstancePropertiesFromXls(string fileName)
        {
            // 1. First get the mapping (xml mapping as defined in the Excel model file)
            string mapFileName = FileUtil.GetTemporaryFilePath("xml");

            using (ExcelHelper excelObj = new ExcelHelper(fileName))
            {
                try
                {
                    excelObj.OpenWorkbook();
                    // Same two-step path, using the instance property map. This loader has no
                    // InvalidOperationException branch around the Excel step, so that exception
                    // type is rethrown from here.
                    excelObj.SaveasXml(mapFileName, "ExcelInstancePropertyModel_Map");
                }
                catch (Exception ex)
                {
                    if (ex is ArgumentException || ex is ArgumentNullException)
                    {
                        string text = string.Format(CultureInfo.CurrentCulture, Resources.Import_Spreadsheet_Error, Path.GetFileName(fileName));
                        ErrorReporter.ReportError(Resources.Import_Error_Caption, text);
                        return;
                    }
                    else if (ex is COMException)
                    {
                        // Avoid message box if there is no element present in sheet
                        string excelErrorMessageNoElement = "The XML map that you have selected does not contain any data. To save or export, at least one mapped element must contain data.";
                        if (ex.Message == excelErrorMessageNoElement)
                            return;
                    }
                    else
                        throw;
                }
            }

            try
            {
                LoadInstancePropertiesFromXml(mapFileName);
            }
            catch (Exception ex)
            {
                if (ex is ArgumentException || ex is ArgumentNullException)
                {
                    string text = string.Format(CultureInfo.CurrentCulture, Resources.Import_Spreadsheet_Error, Path.GetFileName(fileName));
                    ErrorReporter.ReportError(Resources.Import_Error_Caption, text);
                    return;
                }
                else if (ex is InvalidOperationException)
                {
                    ErrorReporter.ReportError(Resources.Import_Error_Caption, ex.InnerException.Message);
                    return;
                }
                else
                    throw;
            }
            finally
            {
                // Clean up temporarily saved xml file
                if (File.Exists(mapFileName))
                    File.Delete(mapFileName);
            }
        }

        #endregion
        #endregion

        #region Private Fields

        private Document ACADDocument;
        private string m_xsdSchemaLocation;
        private ExcelLayoutModel m_LayoutWithAssetInstances;
        private ExcelKeyParameterModel m_keyparameters;
        private ExcelInstancePropertyModel m_instanceProperties;
        private FactoryLayoutModel m_importedFactoryLayoutModel = new FactoryLayoutModel();


        #endregion
    }
}
