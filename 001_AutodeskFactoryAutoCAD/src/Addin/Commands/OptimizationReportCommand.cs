/*
 * Builds a per-station optimization report for the active factory document and writes it either as
 * an Excel workbook or as XML. OnExecute checks that Excel is installed and asks the user for an
 * output path. CreateReportXML then runs a transportation analysis inside a database transaction,
 * fills one DataTable row per resource instance and serializes the report to an in-memory XML
 * stream. For Excel output, GenerateExcelOutput imports that XML into a workbook made from a
 * template, appends unit labels to some column headers, saves the workbook and opens it. Other
 * formats copy the stream to the file. The ExcelHelper is created lazily and released both after
 * Excel output and in Dispose, which the AutoCAD entry point calls after Execute.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.AutoCAD.Core;
using Autodesk.Factory.AutoCAD.Core.Solvers;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.Core.Utilities;
using Autodesk.Factory.Models;
using Autodesk.Factory.Utils.Misc;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.Linq;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// Provides the ACAD command and entry point for optimization report command
    internal sealed class OptimizationReportCommand : FactoryAddinCommand, IDisposable, IUICommand
    {
        /// <summary>
        /// Fixed at construction; it selects both the file dialog used by GetOutputFilePath and the
        /// output branch in OnExecute.
        /// </summary>
        private readonly OptimizationReportFormat m_reportFormat;
        public const string COMMAND_STRING = "FACT_AnalyzeReport";

        /// <summary>
        /// Relative path, resolved against FactoryCoreSettings.FactorySuiteCommonPath by
        /// ExcelTemplateLocation.
        /// </summary>
        private const string ExcelTemplateFileName = @"Support\OptimizationReport.xlt";
        /// <summary>
        /// Cache for ExcelTemplateLocation; stays null until that property is first read.
        /// </summary>
        private string m_excelTemplateLocation;

        /// <summary>
        /// Column names of the Stations table; AddUnit also joins some of them with XPathPrefix to
        /// locate columns in the workbook's XML map, so the two must stay in step.
        /// </summary>
        private const string nameColumn = "Name";
        private const string identifierColumn = "Identifier";
        private const string setupCostRateColumn = "SetupCostRate";
        private const string processingCostRateColumn = "ProcessingCostRate";
        private const string percentUptimeColumn = "PercentUpTime";
        private const string energyConsumptionRateColumn = "EnergyConsumptionRate";
        private const string energyConsumptionColumn = "EnergyConsumption";
        private const string utilizationColumn = "Utilization";
        private const string intensityPartQuantityColumn = "IntensityPartQuantity";
        private const string intensityPartQuantityDistanceColumn = "IntensityPartQuantityDistance";
        private const string intensityTravelCostColumn = "IntensityTravelCost";
        private const string numberofJobsColumn = "NumberOfJobs";

        /// <summary>
        /// Path to a station's child elements in the imported XML; a column name is appended to it
        /// to address one mapped column.
        /// </summary>
        private const string XPathPrefix = "/OptimizationReport/Stations/Station/";

        /// <summary>
        /// Created on demand by GetExcelHelper and disposed in GenerateExcelOutput and in Dispose.
        /// </summary>
        private ExcelHelper m_excelHelper;

         /// <summary>
         /// The parameterless form is the one used for the registered AutoCAD command and always
         /// selects Excel output.
         /// </summary>
         public OptimizationReportCommand()
        {
            m_reportFormat = OptimizationReportFormat.Excel;
            CommandString = COMMAND_STRING;
         }

         public OptimizationReportCommand(OptimizationReportFormat reportFormat)
        {
            m_reportFormat = reportFormat;
            CommandString = COMMAND_STRING;
         }

        /// <summary>
        /// Command Method for the COMMAND_STRING
        /// 
        /// This functionality is registered explicitly using the CommandMethod custom attribute
        /// </summary>
        /// 
        [CommandMethod("FACT", COMMAND_STRING, CommandFlags.NoUndoMarker)]
        public override void ACADEntryPoint()
        {
            // An AutoCAD runtime exception from reading FACT_ANALYSIS_REPORT_FORMAT is caught here
            // so the command still proceeds with the format chosen at construction.
            try
            {
                var reportFormat = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("FACT_ANALYSIS_REPORT_FORMAT");
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                // Ignore invalid values.
            }

            // Dispose runs even when Execute throws, so any Excel helper created during the run is
            // released.
            try
            {
                Execute();
            }
            finally
            {
                Dispose();
            }
        }
        
        /// <summary> Determines if this command can execute </summary>
        protected override bool OnCanExecute()
        {
            // All three ribbon conditions must hold: the document has jobs, no xref is being
            // edited in place, and model space is active.
            if(FactoryAddin.RibbonViewModel.HasJobs &&
                FactoryAddin.RibbonViewModel.NotInPlaceEditXRef &&
                FactoryAddin.RibbonViewModel.InModelSpace)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// IDisposable implementation.
        /// </summary>
        public void Dispose()
        {
            // Clearing the field makes a repeated Dispose a no-op and lets a later GetExcelHelper
            // create a fresh helper.
            if (this.m_excelHelper != null)
            {
                this.m_excelHelper.Dispose();
                this.m_excelHelper = null;
            }
        }

        /// <summary>
        /// Called by the base class to execute the command.
        /// </summary>
        /// <param name="factoryDoc">The Factory document instance.</param>
        protected override void OnExecute(FactoryDocument factoryDoc)
        {
            // Stored so FillRow, GetOutputFilePath and GenerateExcelOutput can read preferences
            // and the drawing name from it.
            this.FactoryDocument = factoryDoc;

            // Excel check
            if (!ExcelHelper.ExcelInstalled)
            {
                // Reached for both formats, since the check comes before the format is looked at,
                // so XML output also requires Excel.
                ErrorReporter.ReportError(Resources.Report_Error_Caption, Resources.Report_ExcelMissing_Error);
                return;
            }

            //Get output file path from user
            string outputFilePath = GetOutputFilePath();
            // A null or empty path means the dialog was canceled; no analysis runs and nothing is
            // written.
            if (string.IsNullOrEmpty(outputFilePath))
            {
                return; // Dialog was canceled
            }

            // The analysis and serialization run only after a path was chosen.
            MemoryStream xmlStream = this.CreateReportXML(this.FactoryDocument);
            if(xmlStream == null)
            {
                return;
            }

            switch (m_reportFormat)
            {
                case OptimizationReportFormat.Excel:
                    this.GenerateExcelOutput(xmlStream, outputFilePath);
                    break;

                default:
                    // Non-Excel formats hand the XML stream to CopyToFile for the chosen path,
                    // with no workbook step.
                    xmlStream.CopyToFile(outputFilePath);
                    break;
            }
        }


        #region Private members

        /// <summary>
        /// Set at the start of OnExecute; members that read it rely on that having happened.
        /// </summary>
        private FactoryDocument FactoryDocument
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the filepath of the excel template file
        /// </summary>
        private string ExcelTemplateLocation
        {
            get
            {
                // Computed once per command instance and then reused.
                if (m_excelTemplateLocation == null)
                {
                    m_excelTemplateLocation = Path.Combine(FactoryCoreSettings.FactorySuiteCommonPath, ExcelTemplateFileName);
                }
                return m_excelTemplateLocation;
            }
        }
        
        /// <summary>
        /// Constructs OptimizationReport.Stations table
        /// 
        /// This table will be serialized to generate output XML
        /// </summary>
        /// <param name="table">table to construct</param>
        private void ConstructTable(DataTable table)
        {
            // The order of these calls fixes the column order; numeric values are doubles and the
            // job count is Int32.
            table.AddColumn(nameColumn, typeof(string));
            table.AddColumn(identifierColumn, typeof(string));
            table.AddColumn(setupCostRateColumn, typeof(double));
            table.AddColumn(processingCostRateColumn, typeof(double));
            table.AddColumn(percentUptimeColumn, typeof(double));

            table.AddColumn(energyConsumptionRateColumn, typeof(double));
            table.AddColumn(energyConsumptionColumn, typeof(double));

            table.AddColumn(utilizationColumn, typeof(double));

            table.AddColumn(intensityPartQuantityColumn, typeof(double));
            table.AddColumn(intensityPartQuantityDistanceColumn, typeof(double));
            table.AddColumn(intensityTravelCostColumn, typeof(double));

            table.AddColumn(numberofJobsColumn, typeof (Int32));
        }

        /// <summary>
        /// Fills one table row
        /// </summary>
        /// <param name="row">row to Fill</param>
        /// <param name="station">resource instance</param>
        /// <param name="intensityPartQty">particular part intensity quantity</param>
        /// <param name="intensityPartQtyDistance">particular part intensity quantity distance</param>
        /// <param name="intensityTravelCost">particular part intesity cost</param>
        /// <param name="transportationAnalysis">transportation analysis object</param>
        private void FillRow(DataRow row, ResourceInstance station, double intensityPartQty, double intensityPartQtyDistance, double intensityTravelCost, TransportationAnalysis transportationAnalysis)
        {
            row[nameColumn] = station.DisplayName;
            row[identifierColumn] = station.Identifier;

            // Cost rates are converted from CostRate.InternalUnit to the unit chosen in resource
            // preferences, with HoursPerDay passed to the conversion.
            var setupCostRateUnit = this.FactoryDocument.ResourcePreferences.SetupCostRate.Unit;
            var hoursPerDay = this.FactoryDocument.ResourcePreferences.HoursPerDay;
            row[setupCostRateColumn] = PropertyUnitConverter.Convert(station.SetupCostRate, CostRate.InternalUnit, setupCostRateUnit, hoursPerDay);

            var processingCostRateUnit = this.FactoryDocument.ResourcePreferences.ProcessingCostRate.Unit;
            row[processingCostRateColumn] = PropertyUnitConverter.Convert(station.ProcessingCostRate, CostRate.InternalUnit, processingCostRateUnit, hoursPerDay);

            row[percentUptimeColumn] = station.PercentUptime;

            var energyConsumptionUnit = this.FactoryDocument.ResourcePreferences.EnergyConsumptionCostRate.Unit;
            // The energy rate conversion takes no hours-per-day argument, unlike the two cost
            // rates.
            row[energyConsumptionRateColumn] = PropertyUnitConverter.Convert(station.EnergyConsumptionRate, EnergyConsumptionRate.InternalUnit, energyConsumptionUnit);

            // The station's energy consumption from the analysis is divided by 60 before it is
            // stored.
            row[energyConsumptionColumn] = transportationAnalysis.ResourceToEnergyConsumption.SingleOrDefault(station.ObjectId) / 60;

            row[utilizationColumn] = transportationAnalysis.ResourceToUtilization.SingleOrDefault(station.ObjectId);

            row[intensityPartQuantityColumn] = intensityPartQty;

            // Distance and cost intensities are rounded with ReportResult.GetRoundValue, while the
            // quantity intensity is stored unchanged.
            var rndIntensityPartQtyDist = ReportResult.GetRoundValue(intensityPartQtyDistance);
            row[intensityPartQuantityDistanceColumn] = rndIntensityPartQtyDist;

            var rndIntensityCost = ReportResult.GetRoundValue(intensityTravelCost);
            row[intensityTravelCostColumn] = rndIntensityCost;

            // The job count comes from the analysis, looked up by the station's object id.
            row[numberofJobsColumn] = transportationAnalysis.NumberOfJobs(station.ObjectId);
        }

        /// <summary>
        /// Creates the output xml
        /// </summary>
        /// <returns>resultant xml as stream</returns>
        private MemoryStream CreateReportXML(FactoryDocument factoryDoc)
        {
            OptimizationReport report = new OptimizationReport();

            TransportationAnalysis tAnalysis = null;
            IDictionary<ObjectId<Resource>, double> resourceToIntensity;
            IDictionary<ObjectId<Resource>, double> resourceToIntensityDistance;
            IDictionary<ObjectId<Resource>, double> resourceToIntensityCost;
            // All three analysis passes and the dictionary copies happen inside this transaction,
            // which is committed afterwards.
            using (var trans = factoryDoc.NativeDocument.Database.TransactionManager.StartTransaction())
            {
                tAnalysis = new TransportationAnalysis(factoryDoc.Database, true);
                tAnalysis.Initialize();

                // First pass: an analysis in both directions with quantity intensity; its result
                // also builds the report's ReportResult.
                tAnalysis.AnalysisType = AnalysisTypes.DownstreamAndUpstream;
                tAnalysis.IntensityType = IntensityType.Quantity;
                report.Result = new ReportResult(factoryDoc, tAnalysis.Analyze());
                // Each intensity set is copied into its own dictionary before the next
                // CalculateStationIntensityData call, so that quantity, distance and cost values
                // stay separate.
                resourceToIntensity = new Dictionary<ObjectId<Resource>, double>(tAnalysis.ResourceToIntensity);

                tAnalysis.CalculateStationIntensityData(IntensityType.Distance);
                resourceToIntensityDistance = new Dictionary<ObjectId<Resource>, double>(tAnalysis.ResourceToIntensity);

                tAnalysis.CalculateStationIntensityData(IntensityType.Cost);
                resourceToIntensityCost = new Dictionary<ObjectId<Resource>, double>(tAnalysis.ResourceToIntensity);

                trans.Commit();
            }

            // Generate output values
            ConstructTable(report.Stations);

            // One row is added per instance in RootResourceInstance.ChildInstances, in that
            // collection's order.
            foreach (ResourceInstance station in factoryDoc.ResourceService.FactoryModel.ModelsContainer.RootResourceInstance.ChildInstances)
            {
                DataRow dataRow = report.Stations.NewRow();

                // Distance intensity is treated as meters and converted to the document's analysis
                // length unit; FillRow rounds the converted value.
                double partQtyDist = PropertyUnitConverter.Convert(resourceToIntensityDistance.SingleOrDefault(station.ObjectId), LengthUnit.Meter, factoryDoc.MeterPreferences.AnalysisLengthUnit);

                FillRow(dataRow, station, resourceToIntensity.SingleOrDefault(station.ObjectId), partQtyDist, resourceToIntensityCost.SingleOrDefault(station.ObjectId), tAnalysis);
                report.Stations.Rows.Add(dataRow);
            }

            // XmlWriter.Create leaves the stream open by default, so disposing the writer flushes
            // the XML but keeps the MemoryStream usable; its position is left at the end.
            MemoryStream outputStream = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // Tab indentation only affects the layout of the XML text.
            settings.IndentChars = "\t";
            using (XmlWriter writer = XmlWriter.Create(outputStream, settings))
            {
                // The serializer is built for the runtime type of the report object.
                XmlSerializer ser = new XmlSerializer(report.GetType());
                ser.Serialize(writer, report);
            }
            return outputStream;
        }

        private string GetStringFromStream(Stream xmlStream)
        {
            // Reads from the stream's current position to its end as UTF-8, so callers must rewind
            // the stream first.
            return new StreamReader(xmlStream, Encoding.UTF8).ReadToEnd();
        }

        private ExcelHelper GetExcelHelper()
        {
            // One helper is shared by GetExcelFileLocation and GenerateExcelOutput within a single
            // command run.
            if (this.m_excelHelper == null)
            {
                this.m_excelHelper = new ExcelHelper();
            }
            return this.m_excelHelper;
        }

        private void GenerateExcelOutput(MemoryStream xmlStream, string outputFilePath)
        {
            // A missing template is reported with its full path and nothing is written.
            if (!File.Exists(this.ExcelTemplateLocation))
            {
                string errorMessage = string.Format(CultureInfo.CurrentCulture, Resources.Report_TemplateMissing_Error, this.ExcelTemplateLocation);

                ErrorReporter.ReportError(Resources.Report_Error_Caption, errorMessage);
                return;
            }
            try
            {
                // Late-bound COM access, so member names below are resolved only at run time.
                dynamic excelApp = this.GetExcelHelper().ExcelApplication;

                //using existing template. its located in project\file system
                dynamic workBook = excelApp.Workbooks.Add(this.ExcelTemplateLocation);

                // read the XML payload
                xmlStream.Position = 0;
                // The stream was rewound just above because serialization left it at its end;
                // otherwise nothing would be read.
                var xmlData = this.GetStringFromStream(xmlStream);
                // Excel collections are 1-based, so this is the template's first XML map, which
                // XmlImportXml uses to place the station values into cells.
                dynamic xmlMap = workBook.XmlMaps.Item[1];
                //import xml data into the workbook.
                workBook.XmlImportXml(xmlData, out xmlMap);

                // The second worksheet is expected to hold the mapped station columns whose
                // headers AddUnit edits.
                dynamic workSheet = workBook.Worksheets.Item[2];
                // set unit conversion for configurable columns.
                string setupCostRateXpath = XPathPrefix + OptimizationReportCommand.setupCostRateColumn;
                // Headers of columns with configurable units get the display string of the unit
                // from preferences; energy consumption gets the fixed label "KWH".
                AddUnit(workSheet, setupCostRateXpath, this.FactoryDocument.ResourcePreferences.SetupCostRate.Unit.ToDisplayString());

                string processingCostRateXpath = XPathPrefix + OptimizationReportCommand.processingCostRateColumn;
                AddUnit(workSheet, processingCostRateXpath, this.FactoryDocument.ResourcePreferences.ProcessingCostRate.Unit.ToDisplayString());

                string energyConsumptionRateXpath = XPathPrefix + OptimizationReportCommand.energyConsumptionRateColumn;
                AddUnit(workSheet, energyConsumptionRateXpath, this.FactoryDocument.ResourcePreferences.EnergyConsumptionCostRate.Unit.ToDisplayString());

                string energyConsumptionXpath = XPathPrefix + OptimizationReportCommand.energyConsumptionColumn;
                AddUnit(workSheet, energyConsumptionXpath, "KWH");

                try
                {
                    // COM failures while saving are reported with Excel's message and the method
                    // returns before opening the file; other exceptions propagate after the
                    // finally blocks run.
                    workBook.SaveAs(outputFilePath);
                }
                catch (System.Runtime.InteropServices.COMException exc)
                {
                    var errorMessage = String.Format(CultureInfo.CurrentCulture, Resources.Report_Save_Error, exc.Message);
                    ErrorReporter.ReportError(Resources.Report_Error_Caption, errorMessage);
                    return;
                }
                finally
                {
                    // Close the workbook and quit Excel when done
                    workBook.Close(false);
                    // The workbook is closed without saving again and Excel is quit, whether or
                    // not the save succeeded.
                    excelApp.Quit();
                }
            }
            finally
            {
                // The helper is disposed even when import or saving throws.
                this.m_excelHelper.Dispose();
            }

            // Reached only after a successful save; it opens the saved file with its associated
            // program.
            Process.Start(outputFilePath);
        }

        private void AddUnit(dynamic workSheet, string xpath, string unit)
        {
            // XmlMapQuery gives the range mapped to the XPath, or null when that column is not
            // mapped, and in that case the header is left unchanged.
            dynamic headerNode = workSheet.XmlMapQuery(xpath);
            if (headerNode != null)
            {
                int column = headerNode.Column;
                object header = workSheet.Cells[1, column].Value;
                // The unit is appended to the header text in row 1, for example header "Rate" with
                // unit "kW" becomes "Rate(kW)".
                workSheet.Cells[1, column].Value = header + "(" + unit + ")";
            }
        }

        private string GetOutputFilePath()
        {
            // The Excel branch takes its file extension from the helper, the XML branch appends
            // ".xml", and any other format throws.
            switch (m_reportFormat)
            {
                case OptimizationReportFormat.Excel:
                    return this.GetExcelFileLocation();

                case OptimizationReportFormat.XML:
                    string defaultFileName = Path.GetFileNameWithoutExtension(this.FactoryDocument.NativeDocument.Name)
                        + Resources.Report_FileNamePostfix + ".xml";

                    return ACADExportReportUtil.PromptForFilePath(Resources.Export_FileFilter, defaultFileName,
                        Resources.Report_FileDialog_Caption);

                default:
                    throw new InvalidOperationException("Invalid report format: " + this.m_reportFormat);
            }
        }

        private string GetExcelFileLocation()
        {
            // Asking for the extension creates the Excel helper here, before any analysis runs;
            // for a drawing named Plant.dwg the default name is Plant plus Report_FileNamePostfix
            // plus that extension.
            string ext = this.GetExcelHelper().GetDefaultExcelFileExtension();
            string defaultFileName = Path.GetFileNameWithoutExtension(this.FactoryDocument.NativeDocument.Name)
                + Resources.Report_FileNamePostfix + ext;

            return ACADExportReportUtil.PromptForFilePath(Resources.SelectExcelFileFilter,
                defaultFileName, Resources.Report_FileDialog_Caption);
        }
        #endregion

    }
}
