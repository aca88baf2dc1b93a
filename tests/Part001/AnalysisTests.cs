using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.Factory.AutoCAD.Addin;
using Autodesk.Factory.AutoCAD.Addin.Commands;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Core.Solvers;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Models;
using CadHost;
using Microsoft.Win32;
using Xunit;
using static Drawing;

namespace Tests.Part001
{
    /// <summary>Material-flow and utilisation analysis, begun behind the licence check, on two jobs: J1 (2 parts)
    /// from A (0,0) to B (3,4) to C (3,0), J2 (3 parts) from A to B; its 3 parts take 16 minutes each at A, up 50% of the day.</summary>
    public class AnalysisTests
    {
        static object Call(object target, Type type, string method, params object[] args) =>
            type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(target, args);

        static void Run(AddinCommand command, FactoryDocument factoryDoc) => Call(command, command.GetType(), "OnExecute", factoryDoc);

        static void WithLayout(Action<FactoryDocument, OperationInstance, OperationInstance> work)
        {
            var doc = Application.DocumentManager.Add(null);
            try
            {
                var factoryDoc = FactoryDocument.Add(doc);
                var container = factoryDoc.ResourceService.FactoryModel.ModelsContainer;
                var stations = new[] { ("A", 0, 0), ("B", 3, 4), ("C", 3, 0) }.Select(s => factoryDoc.ResourceService.CreateResourceInstance(new DwgResourceEntityArgs(doc.Database,
                    new[] { Append(doc.Database, new DBPoint(new Point3d(s.Item2, s.Item3, 0))) }, new Point3d(s.Item2, s.Item3, 0)), s.Item1)).ToArray();
                stations[0].PercentUptime = 50;
                OperationInstance Job(string name, double parts, int count)
                {
                    var job = new OperationInstance(container, name);
                    job.ObjectId.UseForWrite(op => op.InputProduct.Quantity = parts);
                    var op1 = job.CreateRootOperation(name + "A");
                    op1.PrimaryResourceInstance = stations[0];
                    foreach (var station in stations.Skip(1).Take(count - 1))
                        (op1 = op1.ConnectTo(name + station.DisplayName, false).EndOperationInstance).PrimaryResourceInstance = station;
                    return job;
                }
                var j1 = Job("J1", 2, 3);
                var j2 = Job("J2", 3, 2);
                j2.Operations.First().ProcessingTime = 16;
                work(factoryDoc, j1, j2);
            }
            finally { doc.CloseAndDiscard(); }
        }

        /// <summary>The analysis as the command's OnExecute leads to it: it stops at the resource browser's palette set (WPF, made at the
        /// start, which stops under Mono), and its UpdateAnalysis shows the indicators (OptimizationContainer, WPF windows) when the
        /// analysis starts; so the analysis runs here as started already, all jobs taken as when no pick was asked for. Mono refuses
        /// UpdateAnalysis the first time only (it names OptimizationContainer, whose fields are WPF windows), so a refusal is tried again.</summary>
        internal static TransportationAnalysis Analyze(BaseAnalyzeCommand command, FactoryDocument factoryDoc)
        {
            factoryDoc.Database.StartOptimization();
            Call(command, typeof(BaseAnalyzeCommand), "AddAllJobs", factoryDoc);
            Action update = () => Call(command, typeof(BaseAnalyzeCommand), "UpdateAnalysis", factoryDoc);
            if (Record.Exception(update)?.InnerException is TypeLoadException) update();
            return factoryDoc.Database.AnalysisEngine;
        }

        [Fact]
        public void TransportationAnalysisGivesTheFlowsBetweenTheStationsAndShowsThemOnTheJobsLinks()
        {
            WithLayout((factoryDoc, j1, j2) =>
            {
                var engine = Analyze(new TransportationAnalyzeCommand(), factoryDoc);
                Assert.Equal(AnalysisTypes.Transportation, engine.AnalysisType);
                Assert.Equal(new[] { j1.ObjectId, j2.ObjectId }, engine.Jobs);
                var links = j1.Operations.Take(2).Select(op => op.ObjectId).ToArray();
                Assert.Equal(new[] { 5.0, 2.0 }, links.Select(link => engine.ConnectionIntensity(link, false)));
                Assert.Equal(0.4, engine.ConnectionIntensity(links[1], true));
                Assert.Equal(new[] { 5.0, 7.0, 2.0 }, factoryDoc.ResourceService.FactoryModel.ModelsContainer.RootResourceInstance.ChildInstances.Select(s => engine.ResourceToIntensity[s.ObjectId]));

                // The links of a job picked in the process browser are drawn with the flows analysed.
                factoryDoc.ConnectionController.RootOperation = j1.Operations.First();
                factoryDoc.ConnectionController.Show(true);
                try { Assert.Equal(new[] { 2.0, 5.0 }, TransientManager.CurrentTransientManager.Shown.Keys.OfType<IntensityTransient>().Select(t => t.Intensity).OrderBy(i => i)); }
                finally { factoryDoc.ConnectionController.Hide(); }
            });
        }

        [Fact]
        public void MachineUtilizationAnalysisGivesTheStationsShareOfTheirUptime()
        {
            WithLayout((factoryDoc, j1, j2) =>
            {
                var engine = Analyze(new MachineUtilizationAnalyzeCommand(), factoryDoc);
                Assert.Equal(AnalysisTypes.MachineUtilization, engine.AnalysisType);
                var stations = factoryDoc.ResourceService.FactoryModel.ModelsContainer.RootResourceInstance.ChildInstances.ToArray();
                // 3 parts of 16 minutes in half a day of 8 hours.
                Assert.Equal((20.0, 0.0), (engine.ResourceToUtilization[stations[0].ObjectId], engine.ResourceToUtilization[stations[1].ObjectId]));
            });
        }

        /// <summary>With an analysis running, each of these first sets the process browser's job nodes (BaseAnalyzeCommand.SetNodeFontWeight
        /// and FactoryDocumentExtensions.GetBrowserViewModel reach OperationNodeViewModel, whose ImageSource is WPF).</summary>
        [Fact]
        public void SelectAllClearAllAndIncludeInAnalysisLeaveTheJobsWithoutARunningAnalysis()
        {
            WithLayout((factoryDoc, j1, j2) =>
            {
                var engine = factoryDoc.Database.AnalysisEngine;
                engine.AddJob(j1.ObjectId);
                foreach (var command in new AddinCommand[] { new SelectAllJobsCommand(), new ClearAllJobsCommand(), new IncludeInAnalysisCommand() })
                {
                    Run(command, factoryDoc);
                    Assert.Equal(new[] { j1.ObjectId }, engine.Jobs);
                }
            });
        }

        /// <summary>The report of every job (an analysis of its own) written as XML and as a workbook; it needs the spreadsheet program
        /// installed (the user's registry naming it), asks for the file and writes nothing when cancelled. The workbook is the template the
        /// library's build installs (lib/Support/OptimizationReport.xlt) with the report imported through its XML map: the result on the
        /// first sheet, a row per station on the second, whose rate and energy headers the command gives their units.</summary>
        [Fact]
        public void AnalyzeReportWritesEveryStationsFlowsDistancesAndUseAsXmlAndAsAWorkbookOnlyWithTheSpreadsheetProgramInstalled()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            var book = Path.ChangeExtension(file, ".xlsx");
            const string programKey = @"Software\Factory\Spreadsheet";
            var program = Registry.CurrentUser.OpenSubKey(programKey)?.GetValue("Program");
            var key = Registry.CurrentUser.CreateSubKey(programKey);
            WithLayout((factoryDoc, j1, j2) =>
            {
                try
                {
                    key.DeleteValue("Program", false);
                    Assert.Contains(Resources.Report_ExcelMissing_Error, Output(() => Run(new OptimizationReportCommand(OptimizationReportFormat.XML), factoryDoc)));
                    key.SetValue("Program", typeof(Spreadsheet.Application).Assembly.Location);
                    CommandLine.Enqueue(new string[] { null });
                    Run(new OptimizationReportCommand(OptimizationReportFormat.XML), factoryDoc);
                    Assert.False(File.Exists(file));

                    CommandLine.Enqueue(file);
                    Run(new OptimizationReportCommand(OptimizationReportFormat.XML), factoryDoc);
                    var report = XDocument.Load(file).Root;
                    Assert.Equal(new[] { "33", "m" }, new[] { (string)report.Element("OptimizationResult").Element("TravelDistance"), (string)report.Element("OptimizationResult").Element("TravelDistance").Attribute("Units") });
                    Assert.Equal(new[] { "A 5 25 20 2", "B 7 33 0 2", "C 2 8 0 1" }, report.Element("Stations").Elements("Station").Select(s =>
                        string.Join(" ", new[] { "Name", "IntensityPartQuantity", "IntensityPartQuantityDistance", "Utilization", "NumberOfJobs" }.Select(column => (string)s.Element(column)))));
                    Assert.Empty(factoryDoc.Database.AnalysisEngine.Jobs);

                    var command = new OptimizationReportCommand();
                    CommandLine.Enqueue(book);
                    // It ends by opening the saved workbook through the operating system, which Mono refuses here; the command lets
                    // that through (its Execute writes it on the command line).
                    Assert.IsType<Win32Exception>(Record.Exception(() => Run(command, factoryDoc)).InnerException);
                    var workbook = new Spreadsheet.Application().Workbooks.Open(book);
                    var result = workbook.Worksheets[1];
                    Assert.Equal(new object[] { "TravelDistance", 33.0, "m" }, Enumerable.Range(1, 3).Select(column => result.Cells[6, column].Value));
                    var stations = workbook.Worksheets[2];
                    var rate = NumberFormatInfo.CurrentInfo.CurrencySymbol + "/hr";
                    Assert.Equal(new[] { "SetupCostRate(" + rate + ")", "ProcessingCostRate(" + rate + ")", "EnergyConsumptionRate(kW)", "EnergyConsumption(KWH)" },
                        new[] { 3, 4, 6, 7 }.Select(column => stations.Cells[1, column].Value));
                    Assert.Equal(new[] { "A 5 25 20 2", "B 7 33 0 2", "C 2 8 0 1" }, Enumerable.Range(2, 3).Select(row =>
                        string.Join(" ", new[] { 1, 9, 10, 8, 12 }.Select(column => stations.Cells[row, column].Value))));
                    workbook.Close(false);
                }
                finally
                {
                    if (program == null) Registry.CurrentUser.DeleteSubKeyTree(programKey); else key.SetValue("Program", program);
                    File.Delete(file);
                    File.Delete(book);
                }
            });
        }
    }
}
