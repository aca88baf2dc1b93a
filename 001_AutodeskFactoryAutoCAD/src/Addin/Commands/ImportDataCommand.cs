/*
 * Imports stations, products and operations into an empty factory model from an XML file that is
 * validated against an XSD schema, or from an Excel workbook that is first exported to a temporary
 * XML file. OnExecute checks that the model is empty, asks for a file and picks a loader by
 * extension. It runs the whole load inside one database transaction, which it commits once the
 * loader returns, then zooms and regenerates. Loading is a single forward pass in which each
 * Station, Product or Operation element is handed to a reader method that consumes the shared
 * XmlReader up to that element's end tag and creates the model object. The Stations and Products
 * tables let later operations refer to earlier stations and products, so those must come first in
 * the file, while the state that chains operations together lives in locals of LoadModelFromXml
 * and is passed by ref.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;

using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.Core.Utilities;
using Autodesk.Factory.Core.Wpf.Dialogs;
using Autodesk.Factory.Linq;
using Autodesk.Factory.Models;
using Exception = System.Exception;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    // Be mindful of the command execution flow, when anything related to AutoCAD Document (such as setting Active Document
    // or sending command text to be executed).
    // Always use the callback from the CommandHandlerBase or FactoryAddinCommand, so the command can be executed on the right thread.
    internal sealed class ImportDataCommand : FactoryAddinCommand, IUICommand
    {
        /// <summary>
        /// Name registered with AutoCAD through the CommandMethod attribute below, and also
        /// assigned to CommandString in the constructor, so both use the same text.
        /// </summary>
        public const string COMMAND_STRING = "FACT_ImportData";
        /// <summary>
        /// Assigned at the start of each OnExecute; every helper below reaches the drawing,
        /// database, services and preferences through it, so they only work during a run.
        /// </summary>
        private FactoryDocument FactoryDocument;
        /// <summary>
        /// Backing field for XsdSchemaLocation; null until the property is first read, then holds
        /// the combined path for the life of this command instance.
        /// </summary>
        private string m_xsdSchemaLocation;
        private string XsdSchemaLocation
        {
            get
            {
                if (m_xsdSchemaLocation == null)
                {
                    // Joins the suite's common folder with the relative path in XsdSchemaName,
                    // giving a path that ends in Support\Factory.xsd under that folder.
                    m_xsdSchemaLocation = Path.Combine(FactoryCoreSettings.FactorySuiteCommonPath, XsdSchemaName);
                }

                return m_xsdSchemaLocation;
            }
        }

        /// <summary>
        /// The flags are passed to the base command; the constructor itself only records the
        /// command name.
        /// </summary>
        public ImportDataCommand()
            : base(AddinCommandFlags.AutoCreateFactoryDocument | AddinCommandFlags.HideOptimizationIndicators)
        {
            this.CommandString = COMMAND_STRING;
        }

        /// <summary>
        /// Registered in the FACT group; NoPaperSpace and NoBlockEditor make AutoCAD refuse the
        /// command in paper space and in the block editor, alongside the runtime check in
        /// OnCanExecute.
        /// </summary>
        [CommandMethod("FACT", COMMAND_STRING, null, CommandFlags.NoPaperSpace | CommandFlags.NoBlockEditor)]
        public override void ACADEntryPoint()
        {
            // Goes through the base class Execute rather than doing work here, in line with the
            // threading note on the class.
            this.Execute();
        }

        /// <summary>
        /// Verify command can execute
        /// </summary>
        protected override bool OnCanExecute()
        {
            // allow "FACT_ImportData" in modelspace (do not allow "FACT_ImportData" in XRefs or paperspace)
            return FactoryAddin.RibbonViewModel.NotInPlaceEditXRef && FactoryAddin.RibbonViewModel.InModelSpace;
        }

        /// <summary>
        /// This is the common run method called by the IUICommand interface object.
        /// </summary>
        protected override void OnExecute(FactoryDocument factoryDoc)
        {
            // Stored first because IsCurrentDocumentEmpty and every reader method read the
            // document through this field.
            FactoryDocument = factoryDoc;
            // Cleared so that identifiers and path names from an earlier run neither resolve
            // references nor count as duplicates in this one.
            Stations.Clear();
            Products.Clear();
            // The import only fills an empty model; any existing resource, product or operation
            // stops it before a file is even requested.
            if (!IsCurrentDocumentEmpty())
            {
                ErrorReporter.ReportError(
                    Resources.Import_Error_Caption,
                    Resources.Import_NonEmptyDocument_Error
                    );
                return;
            }

            // Null when the user cancels the dialog or the command-line prompt, in which case the
            // command ends silently.
            string filename = GetImportFileName();
            if (string.IsNullOrEmpty(filename))
            {
                return;
            }

            // The type comes from the extension alone; the file contents are not inspected here.
            ImportFileType fileType = GetFileType(filename);
            if (ImportFileType.Unknown == fileType)
            {
                ErrorReporter.ReportError(
                    Resources.Import_Error_Caption,
                    Resources.Import_UnsupportedFileType_Error
                    );
                return;
            }

            var document = FactoryDocument.NativeDocument;
            // One transaction covers the whole load; CreateBoundingBox opens nested transactions
            // inside it.
            using (var transaction = document.Database.TransactionManager.StartTransaction())
            {
                switch (fileType)
                {
                    case ImportFileType.Xml:
                        LoadModelFromXml(filename);
                        break;
                    case ImportFileType.Excel:
                        // Checked only for Excel input. Returning here leaves the using block
                        // without Commit, so the transaction is disposed uncommitted, before
                        // anything has been read.
                        if (!ExcelHelper.ExcelInstalled)
                        {
                            ErrorReporter.ReportError(
                                Resources.Import_Error_Caption,
                                Resources.Report_ExcelMissing_Error
                                );
                            return;
                        }

                        LoadModelFromXls(filename);
                        break;
                }

                // Reached whenever a loader returns normally, including after a reported error
                // that stopped reading part way, so objects created before that error are kept.
                transaction.Commit();

                // Zoom extents and regen are queued only when something was actually imported.
                // SendStringToExecute runs them after this command finishes, with the document
                // activated and the command text not echoed.
                if (!IsCurrentDocumentEmpty())
                {
                    document.SendStringToExecute("._zoom _e ", true, false, false);
                    document.SendStringToExecute("._regen ", true, false, false);
                }
            }
        }

        private bool IsCurrentDocumentEmpty()
        {
            // The model counts as empty only when the resource root has no children and there are
            // no product roots and no operation roots.
            var modelsContainer = this.FactoryDocument.ResourceService.FactoryModel.ModelsContainer;
            return modelsContainer.ResourceRootId.Use(r => r.Children).IsEmpty<ObjectId<Resource>>()
                && modelsContainer.ProductRoots.IsEmpty()
                && modelsContainer.OperationRoots.IsEmpty();
        }

        private string GetImportFileName()
        {
            // FILEDIA set to 1 means dialogs are wanted; any other value uses the command-line
            // file prompt. AutoCAD returns this system variable as a short, hence the cast.
            if ((short)Application.GetSystemVariable("FILEDIA") == 1)
            {
                using (var dialog = new System.Windows.Forms.OpenFileDialog())
                {
                    dialog.Title = Resources.Import_FileDialog_Caption;
                    dialog.Filter = Resources.Import_FileFilter;
                    dialog.FilterIndex = 1;
                    dialog.FileName = string.Empty; // not working without this
                    // Wrapping AutoCAD's main window handle makes it the owner, so the dialog
                    // stays modal over the application.
                    if (dialog.ShowDialog(new WindowWrapper(Application.MainWindow.Handle)) == System.Windows.Forms.DialogResult.OK)
                    {
                        return dialog.FileName;
                    }
                }
            }
            else
            {
                // The leading newline starts the prompt on a fresh command line, and
                // PreferCommandLine keeps input on the command line rather than a dialog.
                PromptOpenFileOptions fileOptions = new PromptOpenFileOptions("\n" + Resources.Import_FileName_Prompt)
                {
                    PreferCommandLine = true,
                    DialogCaption = Resources.Import_FileDialog_Caption,
                    Filter = Resources.Import_FileFilter,
                    FilterIndex = 1
                };

                Editor editor = FactoryDocument.NativeDocument.Editor;
                PromptFileNameResult result = editor.GetFileNameForOpen(fileOptions);
                // Re-prompts until the entered path names an existing file; cancel or any other
                // non-OK status ends the loop and falls through to return null.
                while (result.Status == PromptStatus.OK)
                {
                    // Trimmed so that stray spaces typed at the command line do not make
                    // File.Exists fail.
                    string filename = result.StringResult.Trim();
                    if (File.Exists(filename))
                    {
                        return filename;
                    }

                    editor.WriteLineMessage(Resources.Import_FileNameInvalid);

                    result = editor.GetFileNameForOpen(fileOptions);
                }
            }

            // Reached on dialog cancel, a non-OK dialog result or a non-OK prompt status.
            return null;
        }

        private enum ImportFileType
        {
            Unknown,
            Xml,
            Excel,
        }

        /// <summary>
        /// Relative path combined with FactoryCoreSettings.FactorySuiteCommonPath in
        /// XsdSchemaLocation.
        /// </summary>
        private static string XsdSchemaName = "Support\\Factory.xsd";

        private static ImportFileType GetFileType(string fileName)
        {
            // Compared upper-cased, so "Plant.XlSx" gives ".XLSX" and maps to Excel; a name with
            // no extension gives an empty string and maps to Unknown.
            var extension = Path.GetExtension(fileName).ToUpperInvariant();
            switch (extension)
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
        /// Lookup tables filled while reading, used when resolving the Station and Part of each
        /// operation. They live on the command instance and are cleared at the start of each run.
        /// </summary>
        private readonly IDictionary<string, ResourceInstance> Stations = new Dictionary<string, ResourceInstance>();
        /// <summary>
        /// Keyed by each product's PathName, not by its Identifier, so an operation's Part text
        /// must equal that path name; stations are keyed by Identifier instead.
        /// </summary>
        private readonly IDictionary<string, ProductInstance> Products = new Dictionary<string, ProductInstance>();

        private void LoadModelFromXml(string fileName)
        {
            // Last product created, used as the starting point when resolving the next product's
            // Parent.
            ProductInstance prevProduct = null;
            // Current chain head and the last non-root operation in that chain; a root operation
            // resets prevOperation to null.
            OperationInstance rootOperation = null;
            OperationInstance prevOperation = null;
            // These carry the transport values read on the last non-root operation, so the
            // connection created when the next operation arrives is given them.
            double dPrevSpeed = 0;
            double dPrevCostRate = 0;
            double dPrevLoadTime = 0;
            double dPrevUnloadTime = 0;
            string prevTransportationType = string.Empty;
            bool bPrevBidirectional = true;
            bool bPrevContinuous = true;

            // Loading the schema can fail because the file is missing or invalid; the bare catch
            // reports either case with the path and stops the import before the data file is
            // opened.
            var schemas = new XmlSchemaSet();
            try
            {
                // A null target namespace makes the schema set take the namespace declared in the
                // XSD itself.
                schemas.Add(null, XsdSchemaLocation);
            }
            catch
            {
                var errorMessage = string.Format(CultureInfo.CurrentCulture, Resources.Import_InvalidSchema_Error, this.XsdSchemaLocation);
                ErrorReporter.ReportError(Resources.Import_Error_Caption, errorMessage);
                return;
            }

            // No ValidationEventHandler is attached, so a schema violation is thrown as
            // XmlSchemaValidationException while reading and lands in the catch below.
            var readerSettings = new XmlReaderSettings()
            {
                ValidationType = ValidationType.Schema,
                Schemas = schemas
            };

            using (XmlReader reader = XmlReader.Create(fileName, readerSettings))
            {
                try
                {
                    // Each reader method advances this same reader past its element's closing tag,
                    // so when it returns the loop continues with the element that follows;
                    // elements with other names are simply read through.
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case (XmlNodeType.Element):
                                switch (reader.LocalName)
                                {
                                    case ("Station"):
                                        ReadResourceInstance(reader);
                                        break;
                                    case ("Product"):
                                        ReadProductInstance(reader, ref prevProduct);
                                        break;
                                    case ("Operation"):
                                        ReadOperationInstance(
                                            reader,
                                            ref rootOperation,
                                            ref prevOperation,
                                            ref dPrevSpeed,
                                            ref dPrevCostRate,
                                            ref dPrevLoadTime,
                                            ref dPrevUnloadTime,
                                            ref prevTransportationType,
                                            ref bPrevBidirectional,
                                            ref bPrevContinuous
                                            );
                                        break;
                                }
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Schema, XML and bad value errors stop reading and are reported. Anything created before
                    // the error is kept, because the outer transaction is committed anyway.
                    if (ex is XmlSchemaValidationException || ex is XmlException || ex is FormatException || ex is OverflowException)
                    {
                        // The exception message is passed along as extra detail for the report.
                        ErrorReporter.ReportError(
                            Resources.Import_Error_Caption,
                            Resources.Import_InvalidXml_Error,
                            ex.Message);
                    }
                    else
                    {
                        // Other exceptions leave OnExecute without reaching Commit, so the using
                        // block disposes the outer transaction uncommitted.
                        throw;
                    }
                }
            }
        }

        private void LoadModelFromXls(string fileName)
        {
            // A fresh temporary path with an xml extension that receives the exported workbook.
            string temporaryXmlFileName = FileUtil.GetTemporaryFilePath("xml");
            using (var helper = new ExcelHelper(fileName))
            {
                try
                {
                    helper.OpenWorkbook();
                    // Exports the workbook through the XML map named Factory_Map; the resulting
                    // file is then read exactly like a directly chosen XML file.
                    helper.SaveasXml(temporaryXmlFileName, "Factory_Map");
                }
                catch (Exception ex)
                {
                    // Only argument errors are reported, naming just the workbook file; any other
                    // failure propagates to the caller.
                    if (ex is ArgumentException || ex is ArgumentNullException)
                    {
                        var errorMessage = string.Format(
                            CultureInfo.CurrentCulture, 
                            Resources.Import_Spreadsheet_Error, 
                            Path.GetFileName(fileName)
                            );
                        ErrorReporter.ReportError(Resources.Import_Error_Caption, errorMessage);
                        // Returns before the temporary file is parsed, so nothing is imported from
                        // this workbook.
                        return;
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            try
            {
                // Schema validation and error reporting happen inside LoadModelFromXml just as for
                // a directly chosen XML file.
                this.LoadModelFromXml(temporaryXmlFileName);
            }
            finally
            {
                // Runs even if parsing throws, so the temporary export does not remain on disk
                // after a failed import.
                if (File.Exists(temporaryXmlFileName))
                {
                    File.Delete(temporaryXmlFileName);
                }
            }
        }

        /// <summary>
        /// Reads the children of one Station element, remembering the last opened child name in
        /// strValue and storing the following text in the matching local. At the closing Station
        /// tag it checks name, identifier and uniqueness, optionally draws a bounding rectangle,
        /// creates the resource instance and registers it in Stations.
        /// </summary>
        private void ReadResourceInstance(XmlReader reader)
        {
            string strValue = "";
            string strName = "";
            string strIdentifier = "";
            double setupCostRate = 0.0d;
            double processingCostRate = 0.0d;
            double idleCostRate = 0.0d;
            double energyConsumptionRate = 0.0d;
            double uptime = 0.0d;
            double length = 0.0d;
            double width = 0.0d;
            double height = 0.0d;
            // Stays null unless a BasePoint parses; null means no position is handed to the
            // resource arguments and no bounding box is drawn.
            Point3d? position = new Point3d?();

            while (reader.Read())
            {
                XmlNodeType nodeType = reader.NodeType;

                // To improve code reading experience, we use the following pattern:
                // <element1>
                //  <anotherElement>
                //  </anotherElement>
                // </element1>
                // Each switch represents a nesting element (inside of the element1)
                switch (nodeType)
                {
                    case XmlNodeType.Element:
                        strValue = reader.LocalName;
                        break;
                    case XmlNodeType.Text:
                        // Trimmed before any comparison or parsing, so surrounding whitespace in
                        // the file does not matter.
                        string strNodeValue = reader.Value.Trim();
                        try
                        {
                            switch (strValue)
                            {
                                case "Name":
                                    strName = strNodeValue;
                                    break;
                                case "Identifier":
                                    strIdentifier = strNodeValue;
                                    break;
                                case "SetupCostRate":
                                    // XmlConvert parses in XML format independent of the current
                                    // culture, so "12.5" is read the same on every machine.
                                    setupCostRate = XmlConvert.ToDouble(strNodeValue);
                                    break;
                                case "ProcessingCostRate":
                                    processingCostRate = XmlConvert.ToDouble(strNodeValue);
                                    break;
                                case "IdleCostRate":
                                    idleCostRate = XmlConvert.ToDouble(strNodeValue);
                                    break;
                                case "EnergyConsumptionRate":
                                    energyConsumptionRate = XmlConvert.ToDouble(strNodeValue);
                                    break;
                                case "PercentUptime":
                                    uptime = XmlConvert.ToDouble(strNodeValue);
                                    break;
                                // Parentheses at either end are stripped and the rest is split on
                                // commas, so "(10,20,0)" gives (10,20,0) and "10,20" gives
                                // (10,20,0) with Z defaulting to 0.
                                case "BasePoint":
                                    if (!string.IsNullOrEmpty(strNodeValue))
                                    {
                                        Point3d basePoint;
                                        if (StringToPoint3d(strNodeValue, out basePoint))
                                        {
                                            position = basePoint;
                                        }
                                    }

                                    break;
                                // Split on 'x' or 'X', so "2000x1500" sets length 2000, width 1500
                                // and height 0. Because the outputs are reset to 0 first,
                                // "2000xabc" throws after setting length 2000 and width 0, and no
                                // bounding box is drawn.
                                case "Size":
                                    if (!string.IsNullOrEmpty(strNodeValue))
                                    {
                                        StringToLengthWidthHeight(strNodeValue, out length, out width, out height);
                                    }

                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Format and overflow errors from any field are caught so that reading
                            // continues to the closing tag, but only bad BasePoint and Size text
                            // is reported; a numeric field that fails keeps its earlier value.
                            if (ex is FormatException || ex is OverflowException)
                            {
                                if (strValue == "BasePoint" || strValue == "Size")
                                {
                                    var errorMessage = string.Format(CultureInfo.CurrentCulture, Resources.Import_StationInvalidData_Error, strName, strNodeValue, strValue);
                                    ErrorReporter.ReportError(Resources.Import_Error_Caption, errorMessage);
                                }
                            }
                            else
                            {
                                // Other exception types are not handled here and reach the catch
                                // in LoadModelFromXml.
                                throw;
                            }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        // Only the closing Station tag finishes the station; closing tags of its
                        // children fall through to break.
                        if (reader.LocalName == "Station")
                        {
                            // Returning here skips this station only: the reader already sits on
                            // </Station>, so the outer loop resumes with the next element.
                            if (string.IsNullOrEmpty(strName))
                            {
                                ErrorReporter.ReportError(Resources.Import_Error_Caption, Resources.Import_StationNoName_Error);
                                return;
                            }

                            if (string.IsNullOrEmpty(strIdentifier))
                            {
                                var errorMessage = string.Format(CultureInfo.CurrentCulture, Resources.Import_StationNoId_Error, strName);
                                ErrorReporter.ReportError(Resources.Import_Error_Caption, errorMessage);
                                return;
                            }

                            // A repeated identifier skips the later station; the first one keeps
                            // the key.
                            if (Stations.ContainsKey(strIdentifier))
                            {
                                var errorMessage = string.Format(CultureInfo.CurrentCulture, Resources.Import_StationInvalidId_Error, strIdentifier);
                                ErrorReporter.ReportError(Resources.Import_Error_Caption, errorMessage);
                                return;
                            }

                            var boundingEntityIds = new List<ObjectId>();
                            var database = this.FactoryDocument.NativeDocument.Database;
                            // Needs a base point and non-zero length and width. With BasePoint
                            // (100,50) and Size 20x10 the rectangle spans X 90 to 110 and Y 45 to
                            // 55.
                            if (position != null && length != 0 && width != 0)
                            {
                                var boundingEntityId = CreateBoundingBox(
                                    database,
                                    position.Value,
                                    length,
                                    width
                                    );
                                boundingEntityIds.Add(boundingEntityId);
                            }
                            // The list is empty when no box was drawn, and the position may be
                            // null.
                            var resourceEntityArgs = new DwgResourceEntityArgs(
                                database,
                                boundingEntityIds,
                                position
                                );

                            var resourceInstance = this.FactoryDocument.ResourceService.CreateResourceInstance(resourceEntityArgs, strName);
                            resourceInstance.Identifier = strIdentifier;
                            resourceInstance.SetupCostRate = setupCostRate;
                            resourceInstance.ProcessingCostRate = processingCostRate;
                            resourceInstance.IdleCostRate = idleCostRate;
                            resourceInstance.EnergyConsumptionRate = energyConsumptionRate;
                            resourceInstance.PercentUptime = uptime;
                            // Registered under its identifier, which is the text an operation's
                            // Station element must contain.
                            Stations.Add(strIdentifier, resourceInstance);

                            return;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Parent lookup only walks up the ancestors of the previously created product, so products
        /// must be listed depth first. With A, B (parent A), C (parent B), D (parent A), D's search
        /// goes C, B, A and finds A; a later E with parent B would search D, A, then null, and be
        /// reported.
        /// </summary>
        private void ReadProductInstance(XmlReader reader, ref ProductInstance prevProduct)
        {
            string strValue = "";
            string strName = "";
            string strParent = "";
            string strIdentifier = "";

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        strValue = reader.LocalName;
                        break;
                    case XmlNodeType.Text:
                        switch (strValue)
                        {
                            case "Name":
                                strName = reader.Value.Trim();
                                break;
                            case "Parent":
                                strParent = reader.Value.Trim();
                                break;
                            case "Identifier":
                                strIdentifier = reader.Value.Trim();
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.LocalName == "Product")
                        {
                            if (string.IsNullOrEmpty(strName))
                            {
                                ErrorReporter.ReportError(Resources.Import_Error_Caption, Resources.Import_ProductNoName_Error);
                                return;
                            }

                            ProductInstance parentInstance = null;
                            // Parent resolution is skipped when no Parent is given or no product
                            // exists yet; in both cases the product is created at top level.
                            if (strParent.Length != 0 && prevProduct != null)
                            {
                                parentInstance = prevProduct;
                                // Compares display names while climbing, so the nearest ancestor
                                // with that name becomes the parent.
                                while (parentInstance != null && parentInstance.DisplayName != strParent)
                                {
                                    parentInstance = parentInstance.ParentInstance;
                                }

                                if (parentInstance == null)
                                {
                                    var errorMessage = string.Format(CultureInfo.CurrentCulture, Resources.Import_ProductInvalidParent_Error, strName);
                                    ErrorReporter.ReportError(Resources.Import_Error_Caption, errorMessage);
                                    return;
                                }

                                // Sibling names must be unique under one parent. Top-level
                                // products (no Parent) are checked the same way below.
                                if (parentInstance.ChildInstances.FirstOrDefault(child => child.DisplayName == strName) != null)
                                {
                                    var errorMessage = string.Format(CultureInfo.CurrentCulture, Resources.Import_ProductInvalidName_Error, strName);
                                    ErrorReporter.ReportError(Resources.Import_Error_Caption, errorMessage);
                                    return;
                                }
                            }

                            // Checks every registered product that has no parent for the same
                            // display name, so two top-level products cannot share a name.
                            if (parentInstance == null && Products.Values.FirstOrDefault(p => p.ParentInstance == null && p.DisplayName == strName) != null)
                            {
                                var errorMessage = string.Format(CultureInfo.CurrentCulture, Resources.Import_ProductInvalidName_Error, strName);
                                ErrorReporter.ReportError(Resources.Import_Error_Caption, errorMessage);
                                return;
                            }

                            var productInstance = new ProductInstance(
                                this.FactoryDocument.ResourceService.FactoryModel.ModelsContainer,
                                strName,
                                true,
                                parentInstance
                                );
                            // The identifier is stored on the product but is not used as a lookup
                            // key here.
                            productInstance.Identifier = strIdentifier;
                            // Updated only after a successful creation, so a rejected product
                            // never becomes the anchor for the next Parent lookup.
                            prevProduct = productInstance;
                            // Keyed by the new product's path name; this is the text an
                            // operation's Part element must match.
                            Products.Add(productInstance.PathName, productInstance);

                            return;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Reads one Operation element and places it in the current chain. An operation with IsRoot
        /// true, which is also the default when the element is absent, starts a new chain. The
        /// first non-root operation after it is made through rootOperation.CreateRootOperation, and
        /// each later one through prevOperation.ConnectTo. The transport values read on an
        /// operation go to the connection leaving it: with R (root), then A (Speed 2), then B
        /// (Speed 5), then C, the A to B link gets 2 and B to C gets 5.
        /// </summary>
        private void ReadOperationInstance(
            XmlReader reader, 
            ref OperationInstance rootOperation, 
            ref OperationInstance prevOperation, 
            ref double dPrevSpeed, 
            ref double dPrevCostRate, 
            ref double dPrevLoadTime, 
            ref double dPrevUnloadTime, 
            ref string prevTransportationType, 
            ref bool bPrevBidirectional, 
            ref bool bPrevContinuous
            )
        {
            string strValue = string.Empty;
            string strName = string.Empty;
            string strStation = string.Empty;
            string strPart = string.Empty;
            string strOperationType = string.Empty;
            string strTransportationType = string.Empty;
            bool bIsRoot = true;
            bool bBidirectional = true;
            bool bContinuous = false;
            double dProcessingTime = 0;
            double dSetupTime = 0;
            double dDesiredRatePerMin = 0;
            double dDesiredRatePerDay = 0;
            double dSpeed = 0;
            double dCostRate = 0;
            double dLoadTime = 0;
            double dUnloadTime = 0;
            int nQuantity = 0;
            int nBatchSize = 0;

            while (reader.Read())
            {
                XmlNodeType type = reader.NodeType;
                switch (type)
                {
                    case XmlNodeType.Element:
                        strValue = reader.LocalName;
                        break;
                    case XmlNodeType.Text:
                        string strNodeValue = reader.Value.Trim();
                        switch (strValue)
                        {
                            case "Name":
                                strName = strNodeValue;
                                break;
                            case "IsRoot":
                                // XmlConvert accepts "true", "false", "1" and "0". Parse errors
                                // here are not caught in this method, so they reach
                                // LoadModelFromXml, which reports them and stops the whole import.
                                bIsRoot = XmlConvert.ToBoolean(strNodeValue);
                                break;
                            case "Part":
                                strPart = strNodeValue;
                                break;
                            case "Quantity":
                                nQuantity = XmlConvert.ToInt32(strNodeValue);
                                break;
                            case "BatchSize":
                                nBatchSize = XmlConvert.ToInt32(strNodeValue);
                                break;
                            case "DesiredProductionRateUnitPerMin":
                                dDesiredRatePerMin = XmlConvert.ToDouble(strNodeValue);
                                break;
                            case "DesiredProductionRateUnitPerDay":
                                dDesiredRatePerDay = XmlConvert.ToDouble(strNodeValue);
                                break;
                            case "Station":
                                strStation = strNodeValue;
                                break;
                            case "OperationType":
                                strOperationType = strNodeValue;
                                break;
                            case "ProcessingTime":
                                dProcessingTime = XmlConvert.ToDouble(strNodeValue);
                                break;
                            case "SetupTime":
                                dSetupTime = XmlConvert.ToDouble(strNodeValue);
                                break;
                            case "TransportationType":
                                strTransportationType = strNodeValue;
                                break;
                            case "Speed":
                                dSpeed = XmlConvert.ToDouble(strNodeValue);
                                break;
                            case "CostRate":
                                dCostRate = XmlConvert.ToDouble(strNodeValue);
                                break;
                            case "LoadTime":
                                dLoadTime = XmlConvert.ToDouble(strNodeValue);
                                break;
                            case "UnloadTime":
                                dUnloadTime = XmlConvert.ToDouble(strNodeValue);
                                break;
                            case "IsBidirectional":
                                bBidirectional = XmlConvert.ToBoolean(strNodeValue);
                                break;
                            case "IsContinuous":
                                bContinuous = XmlConvert.ToBoolean(strNodeValue);
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.LocalName == "Operation")
                        {
                            if (string.IsNullOrEmpty(strName))
                            {
                                ErrorReporter.ReportError(Resources.Import_Error_Caption, Resources.Import_OperationNoName_Error);
                                return;
                            }

                            // References are checked before anything is created; a rejected
                            // operation leaves the chain state untouched, so the next operation
                            // links to the last accepted one.
                            if (strStation.Length != 0 && !Stations.ContainsKey(strStation))
                            {
                                var errorMessage = string.Format(CultureInfo.CurrentCulture, Resources.Import_OperationInvalidStation_Error, strName);
                                ErrorReporter.ReportError(Resources.Import_Error_Caption, errorMessage);
                                return;
                            }

                            if (strPart.Length != 0 && !Products.ContainsKey(strPart))
                            {
                                var errorMessage = string.Format(CultureInfo.CurrentCulture, Resources.Import_OperationInvalidProduct_Error, strName);
                                ErrorReporter.ReportError(Resources.Import_Error_Caption, errorMessage);
                                return;
                            }

                            // Missing types fall back to the document's current transportation and
                            // operation preferences.
                            if (string.IsNullOrEmpty(strTransportationType))
                            {
                                strTransportationType = this.FactoryDocument.OperationPreferences.CurrentTransportation.Name;
                            }

                            if (string.IsNullOrEmpty(strOperationType))
                            {
                                strOperationType = this.FactoryDocument.OperationPreferences.CurrentOperation.Name;
                            }

                            var modelsContainer = this.FactoryDocument.ResourceService.FactoryModel.ModelsContainer;
                            OperationInstance operation = null;

                            if (bIsRoot)
                            {
                                operation = new OperationInstance(modelsContainer, strName);
                                rootOperation = operation;
                                prevOperation = null;
                            }
                            else
                            {
                                // A non-root operation before any root leaves operation null; it
                                // is reported and skipped below. Input must start each chain with
                                // an IsRoot operation.
                                if (rootOperation != null)
                                {
                                    if (prevOperation == null)
                                    {
                                        // The first non-root operation of a chain gets no
                                        // connection, so the transport values saved from it are
                                        // first used by the following operation.
                                        operation = rootOperation.CreateRootOperation(strName);
                                    }
                                    else
                                    {
                                        var connection = prevOperation.ConnectTo(strName, false);
                                        operation = connection.EndOperationInstance;
                                        connection.Speed = dPrevSpeed;
                                        connection.CostRate = dPrevCostRate;
                                        connection.LoadTime = dPrevLoadTime;
                                        connection.UnloadTime = dPrevUnloadTime;
                                        // When this returns true, a message naming the
                                        // transportation type is reported and the connection still
                                        // takes the name.
                                        if (this.FactoryDocument.OperationPreferences.AssureTransportationExistance(prevTransportationType))
                                        {
                                            var errorMessage = string.Format(CultureInfo.CurrentCulture, Resources.Import_NewTransportationType_Msg, prevTransportationType);
                                            ErrorReporter.ReportError(Resources.Import_Error_Caption, errorMessage);
                                        }
                                        connection.TransportationTypeName = prevTransportationType;
                                        connection.IsBidirectional = bPrevBidirectional;
                                        connection.IsContinuous = bPrevContinuous;
                                    }

                                    // Saved for the connection that the next non-root operation in
                                    // this chain will receive.
                                    dPrevSpeed = dSpeed;
                                    dPrevCostRate = dCostRate;
                                    dPrevLoadTime = dLoadTime;
                                    dPrevUnloadTime = dUnloadTime;
                                    prevTransportationType = strTransportationType;
                                    bPrevBidirectional = bBidirectional;
                                    bPrevContinuous = bContinuous;
                                    prevOperation = operation;
                                }
                            }

                            if (operation == null)
                            {
                                // Reached only for a non-root operation before any root; the
                                // operation's name is passed as detail.
                                ErrorReporter.ReportError(Resources.Import_Error_Caption, Resources.Import_OperationInvalidData_Error, strName);
                                return;
                            }

                            if (strStation.Length != 0)
                            {
                                // The indexer cannot miss, because the same key was checked at the
                                // start of this block.
                                operation.PrimaryResourceInstance = Stations[strStation];
                            }

                            if (strPart.Length != 0)
                            {
                                var productInstance = Products[strPart];
                                // The same product and quantity are added both as input and as
                                // output part.
                                operation.AddInputPart(productInstance, nQuantity);
                                operation.AddOutputPart(productInstance, nQuantity);
                            }

                            // Applied on every operation, so a missing BatchSize writes 0.
                            operation.ObjectId.UseForWrite(r => r.InputProduct.BatchSize = nBatchSize);
                            operation.ProcessingTime = dProcessingTime;
                            operation.SetupTime = dSetupTime;
                            operation.DesiredProductionRateUnitPerMin = dDesiredRatePerMin;
                            operation.DesiredProductionRateUnitPerDay = dDesiredRatePerDay;
                            // Same reporting pattern as for transportation types: a true result is
                            // reported, and the name is assigned either way.
                            if (this.FactoryDocument.OperationPreferences.AssureOperationExistance(strOperationType))
                            {
                                var errorMessage = string.Format(CultureInfo.CurrentCulture, Resources.Import_NewOperationType_Msg, strOperationType);
                                ErrorReporter.ReportError(Resources.Import_Error_Caption, errorMessage);
                            }
                            operation.OperationTypeName = strOperationType;

                            return;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Resets all outputs to 0, strips parentheses only at the ends and splits on the
        /// delimiters; two or three parts are required. "(1.5,2,3)" gives 1.5, 2, 3, while
        /// "1,2,3,4" throws FormatException. It either returns true or throws, never returns false.
        /// </summary>
        private static bool StringToDoubles(string strIn, char[] delimiters, out double x, out double y, out double z)
        {
            x = y = z = 0;

            strIn = strIn.Trim('(', ')');
            string[] splitString = strIn.Split(delimiters);
            int count = splitString.Length;
            if (count < 2 || count > 3)
            {
                throw new FormatException();
            }

            x = XmlConvert.ToDouble(splitString[0]);
            y = XmlConvert.ToDouble(splitString[1]);
            z = count > 2 ? XmlConvert.ToDouble(splitString[2]) : 0;
            return true;
        }

        /// <summary>
        /// The point is built from whatever StringToDoubles produced, and the result is passed on
        /// unchanged.
        /// </summary>
        private static bool StringToPoint3d(string strPoint, out Point3d point)
        {
            double x, y, z;
            bool retCode = StringToDoubles(strPoint, new char[] { ',' }, out x, out y, out z);
            point = new Point3d(x, y, z);
            return retCode;
        }

        /// <summary>
        /// Accepts lower- or upper-case x between the dimensions, with height optional.
        /// </summary>
        private static bool StringToLengthWidthHeight(string strIn, out double length, out double width, out double height)
        {
            return StringToDoubles(strIn, new char[] { 'x', 'X' }, out length, out width, out height);
        }

        /// <summary>
        /// Draws a closed rectangle in model space, centred on basePoint with length along X and
        /// width along Y; the base point's Z is not used. Each vertex is inserted at index 0, so
        /// the final vertex order is pt3, pt2, pt1, pt0. The transaction here is nested in the one
        /// opened in OnExecute, so its entity is kept only if that outer transaction commits.
        /// </summary>
        private static ObjectId CreateBoundingBox(Database database, Point3d basePoint, double length, double width)
        {
            Point2d pt0 = new Point2d(basePoint.X - length / 2, basePoint.Y + width / 2);
            Point2d pt1 = new Point2d(basePoint.X + length / 2, basePoint.Y + width / 2);
            Point2d pt2 = new Point2d(basePoint.X + length / 2, basePoint.Y - width / 2);
            Point2d pt3 = new Point2d(basePoint.X - length / 2, basePoint.Y - width / 2);
            using (Polyline boundingEntity = new Polyline(4))
            {
                boundingEntity.AddVertexAt(0, pt0, 0.0, 0.0, 0.0);
                boundingEntity.AddVertexAt(0, pt1, 0.0, 0.0, 0.0);
                boundingEntity.AddVertexAt(0, pt2, 0.0, 0.0, 0.0);
                boundingEntity.AddVertexAt(0, pt3, 0.0, 0.0, 0.0);
                boundingEntity.Closed = true;

                using (Transaction transaction = database.TransactionManager.StartTransaction())
                {
                    ObjectId blockModelSpaceId = SymbolUtilityServices.GetBlockModelSpaceId(database);
                    BlockTableRecord modelSpace = (BlockTableRecord)transaction.GetObject(blockModelSpaceId, OpenMode.ForWrite);
                    modelSpace.AppendEntity(boundingEntity);
                    transaction.AddNewlyCreatedDBObject(boundingEntity, true);
                    transaction.Commit();

                    // Read while the entity is still inside both using blocks, after it has been
                    // added to the database.
                    return boundingEntity.ObjectId;
                }
            }
        }
    }
}
