using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Addin;
using Autodesk.Factory.AutoCAD.Addin.Commands;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.Core.ExportProperties;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.FDSAPI.Currency;
using Autodesk.Factory.Models;
using Autodesk.Factory.PublicAPI;
using CadHost;
using Microsoft.Win32;
using Xunit;
using static Drawing;

namespace Tests.Part001
{
    /// <summary>Data import and export (part 001's step 7), begun behind the licence check. The layout and property-report
    /// commands reach the drawing through the data-model handler (Host.FactoryDataModelHandler), which can't load here (its
    /// CopyAssetInstances names WPF's Matrix3D): their steps on either side of it run here.</summary>
    public class ImportExportTests
    {
        static object Call(object target, string method, params object[] args) => target.GetType().GetMethod(method,
            BindingFlags.NonPublic | BindingFlags.Instance, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(target, args);

        static string Output(Action work)
        {
            var output = new StringWriter();
            var before = Console.Out;
            Console.SetOut(output);
            try { work(); }
            finally { Console.SetOut(before); }
            return output.ToString();
        }

        static string TempFile(string extension) => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);

        static void InNewDrawing(Action<FactoryDocument> work)
        {
            var doc = Application.DocumentManager.Add(null);
            try { work(FactoryDocument.Add(doc)); }
            finally { doc.CloseAndDiscard(); }
        }

        static ResourceInstance Station(FactoryDocument factoryDoc, string name, double x) =>
            factoryDoc.ResourceService.CreateResourceInstance(new DwgResourceEntityArgs(factoryDoc.NativeDatabase,
                new[] { Append(factoryDoc.NativeDatabase, new DBPoint(new Point3d(x, 0, 0))) }, new Point3d(x, 0, 0)), name);

        /// <summary>Runs the work with the spreadsheet program installed (its stand-in) or not, the user's setting put back afterwards.</summary>
        static void WithSpreadsheetProgram(bool installed, Action work)
        {
            const string programKey = @"Software\Factory\Spreadsheet";
            var program = Registry.CurrentUser.OpenSubKey(programKey)?.GetValue("Program");
            var key = Registry.CurrentUser.CreateSubKey(programKey);
            try
            {
                if (installed) key.SetValue("Program", typeof(Spreadsheet.Application).Assembly.Location); else key.DeleteValue("Program", false);
                work();
            }
            finally { if (program == null) Registry.CurrentUser.DeleteSubKeyTree(programKey); else key.SetValue("Program", program); }
        }

        static string[] Stations(FactoryDocument factoryDoc) => factoryDoc.ResourceService.FactoryModel.ModelsContainer.RootResourceInstance.ChildInstances
            .Select(s => string.Join(" ", s.Identifier, s.DisplayName, s.SetupCostRate, s.PercentUptime)).ToArray();

        /// <summary>The import's schema is installed in the product's common folder by the build (lib/Support/Factory.xsd).</summary>
        [Fact]
        public void ExportDataWritesTheStationsAndJobsThatImportDataBringsIntoAnEmptyDrawing()
        {
            var file = TempFile(".xml");
            try
            {
                string[] stations = null;
                InNewDrawing(factoryDoc =>
                {
                    var a = Station(factoryDoc, "Saw", 0);
                    var b = Station(factoryDoc, "Press", 5);
                    (a.Identifier, a.SetupCostRate, a.PercentUptime, b.Identifier) = ("S1", 2.5, 50, "S2");
                    var job = new OperationInstance(factoryDoc.ResourceService.FactoryModel.ModelsContainer, "Job");
                    var cut = job.CreateRootOperation("Cut");
                    cut.PrimaryResourceInstance = a;
                    cut.ConnectTo("Form", false).EndOperationInstance.PrimaryResourceInstance = b;
                    stations = Stations(factoryDoc);
                    CommandLine.Enqueue(file);
                    Call(new ExportDataCommand(), "OnExecute", factoryDoc);
                });
                InNewDrawing(factoryDoc =>
                {
                    CommandLine.Enqueue(file);
                    Call(new ImportDataCommand(), "OnExecute", factoryDoc);
                    Assert.Equal(stations, Stations(factoryDoc));
                    var job = factoryDoc.ResourceService.FactoryModel.ModelsContainer.OperationRoots.Select(id => new OperationInstance(id)).Single();
                    Assert.Equal(new[] { "Cut S1", "Form S2" }, job.Operations.Select(op => op.DisplayName + " " + op.PrimaryResourceInstance.Identifier));
                    Assert.Equal(new[] { "._zoom", "_e", "._regen" }, Enumerable.Range(0, 3).Select(i => CommandLine.Prompt("")));
                });
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void DataDumpFixesBlankAndRepeatedIdentifiersWhereExportDataCancelledByDefaultKeepsThemAndWritesNothing()
        {
            var dump = Path.Combine(Path.GetTempPath(), "adskfactoryout.xml");
            var userDump = File.Exists(dump) ? File.ReadAllBytes(dump) : null;
            var file = TempFile(".xml");
            InNewDrawing(factoryDoc =>
            {
                try
                {
                    Station(factoryDoc, "Saw", 0).Identifier = "S";
                    Station(factoryDoc, "Press", 5).Identifier = "S";
                    Station(factoryDoc, "Lathe", 9);
                    CommandLine.Enqueue(file);
                    Assert.Contains(Resources.Export_BlankOrNonUniqueIds, Output(() => Call(new ExportDataCommand(), "OnExecute", factoryDoc)));
                    Assert.False(File.Exists(file));
                    Assert.Equal(file, CommandLine.Prompt(""));
                    Assert.Equal(new[] { "S", "S", "" }, factoryDoc.ResourceService.FactoryModel.ModelsContainer.RootResourceInstance.ChildInstances.Select(s => s.Identifier ?? ""));

                    File.Delete(dump);
                    Call(new DumpDataCommand(), "OnExecute", factoryDoc);
                    var ids = factoryDoc.ResourceService.FactoryModel.ModelsContainer.RootResourceInstance.ChildInstances.Select(s => s.Identifier).ToArray();
                    Assert.Equal(3, ids.Distinct().Count());
                    Assert.Equal(new[] { "S", "Lathe" }, ids.Skip(1));
                    Assert.Equal(ids, System.Xml.Linq.XDocument.Load(dump).Descendants("Station").Select(s => (string)s.Element("Identifier")));
                }
                finally
                {
                    if (userDump == null) File.Delete(dump); else File.WriteAllBytes(dump, userDump);
                }
            });
        }

        /// <summary>A schema error stops the reading; what was read before it is kept (and zoomed to).</summary>
        [Fact]
        public void ImportDataRefusesADrawingWithAModelAFileOfAnotherTypeAWorkbookWithoutTheSpreadsheetProgramAndReportsAFileTheSchemaRefuses()
        {
            var files = new[] { ".txt", ".xlsx", ".xml" }.Select(TempFile).ToArray();
            File.WriteAllText(files[2], "<FactoryModel><Stations><Station><Name>Saw</Name><Identifier>S1</Identifier></Station>" +
                "<Station><Name>Press</Name><Identifier>S2</Identifier><PercentUptime>most</PercentUptime></Station></Stations></FactoryModel>");
            foreach (var file in files.Take(2)) File.WriteAllText(file, "");
            try
            {
                InNewDrawing(factoryDoc => WithSpreadsheetProgram(false, () =>
                {
                    var import = new ImportDataCommand();
                    CommandLine.Enqueue(files);
                    Assert.Contains(Resources.Import_UnsupportedFileType_Error, Output(() => Call(import, "OnExecute", factoryDoc)));
                    Assert.Contains(Resources.Report_ExcelMissing_Error, Output(() => Call(import, "OnExecute", factoryDoc)));
                    Assert.Contains(Resources.Import_InvalidXml_Error, Output(() => Call(import, "OnExecute", factoryDoc)));
                    Assert.Equal(new[] { "S1 Saw 0 0" }, Stations(factoryDoc));

                    CommandLine.Enqueue(files[2]);
                    Assert.Contains(Resources.Import_NonEmptyDocument_Error, Output(() => Call(import, "OnExecute", factoryDoc)));
                    Assert.Equal(new[] { "._zoom", "_e", "._regen", files[2] }, Enumerable.Range(0, 4).Select(i => CommandLine.Prompt("")));
                }));
            }
            finally { foreach (var file in files) File.Delete(file); }
        }

        /// <summary>FACT_ExportFactoryData reads the drawing's layout, and FACT_ImportFactoryData brings a layout into the drawing,
        /// through the data-model handler: the layout's way through the workbook's three XML maps (made from the shipped
        /// template, as the export makes it) runs here.</summary>
        [Fact]
        public void ALayoutExportedToAWorkbookIsImportedWithTheSameAssetsAtTheSamePlacesWithTheirKeyParametersAndProperties()
        {
            var workbook = TempFile(".xlsx");
            WithSpreadsheetProgram(true, () =>
            {
                try
                {
                    var layout = new FDSLayout { AssetInstanceList = new IFDSAssetInstance[] {
                        new FDSAssetInstance { InstanceID = "1", AssetID = "Press", AssetVersion = "2", LayerName = "Machines", Position = "(1,2,0)",
                            ParameterList = new IFDSAssetParameter[] { new FDSAssetParameter { Name = "Width", Value = "3" } },
                            InstancePropertyList = new IFDSInstanceProperty[] { new FDSAssetInstanceProperty { Name = "Colour", Value = "Red", EditableByUser = true } } },
                        new FDSAssetInstance { InstanceID = "2", AssetID = "Saw", AssetVersion = "1", LayerName = "0", Position = "(5,0,0)", Visible = false } } };
                    var export = new ExportFactoryDataCommand();
                    Call(export, "ConvertInterfaceModelToExcelModel", layout);
                    File.Copy(Path.Combine(FactoryCoreSettings.FactorySuiteAppDataPath, "FactoryDataModelTemplate.xlsx"), workbook);
                    foreach (var save in new[] { "SaveAssetInstancesToXls", "SaveKeyParametersToXls", "SaveInstancePropertiesToXls" })
                        Call(export, save, workbook);

                    var import = new ImportFactoryDataCommand();
                    Assert.True((bool)Call(import, "LoadAssetInstancesFromXls", workbook));
                    Call(import, "LoadKeyParametersFromXls", workbook);
                    Call(import, "LoadInstancePropertiesFromXls", workbook);
                    var imported = (IFDSLayout)Call(import, "CreateInterfaceLayoutModelFromExcelFactoryModel", workbook);
                    string Describe(IFDSLayout l) => string.Join("; ", l.AssetInstanceList.Select(i => string.Join(" ", i.InstanceID, i.AssetID, i.AssetVersion, i.LayerName, i.Position, i.Visible,
                        string.Join(",", i.ParameterList.Select(p => p.Name + "=" + p.Value)), string.Join(",", i.InstancePropertyList.Select(p => p.Name + "=" + p.Value + " " + p.EditableByUser)))));
                    Assert.Equal(Describe(layout), Describe(imported));
                    Assert.Equal(workbook, ((FDSLayout)imported).LayoutFilePath);
                }
                finally { File.Delete(workbook); }
            });
        }

        /// <summary>A workbook with no asset rows (the template itself) gives nothing to import and no message; a missing one is reported.</summary>
        [Fact]
        public void ImportFactoryDataReportsAMissingWorkbookAndPassesOverOneWithoutAssets()
        {
            InNewDrawing(factoryDoc => WithSpreadsheetProgram(true, () =>
            {
                var import = new ImportFactoryDataCommand();
                var missing = TempFile(".xlsx");
                Assert.Contains(string.Format(Resources.Import_Spreadsheet_Error, Path.GetFileName(missing)),
                    Output(() => Assert.False((bool)Call(import, "LoadAssetInstancesFromXls", missing))));
                Assert.Equal("", Output(() => Assert.False((bool)Call(import, "LoadAssetInstancesFromXls",
                    Path.Combine(FactoryCoreSettings.FactorySuiteAppDataPath, "FactoryDataModelTemplate.xlsx")))));
            }));
        }

        /// <summary>Both layout commands stay off unless FactoryEnableImportExportLayout is "1" (the user's value put back).</summary>
        [Fact]
        public void ExportFactoryDataRunsOnlyWhenSwitchedOnAndRefusesAFileOfAnotherTypeOrAWorkbookWithoutTheSpreadsheetProgram()
        {
            const string variable = "FactoryEnableImportExportLayout";
            var userValue = Environment.GetEnvironmentVariable(variable);
            var files = new[] { ".txt", ".xlsx" }.Select(TempFile).ToArray();
            InNewDrawing(factoryDoc => WithSpreadsheetProgram(false, () =>
            {
                try
                {
                    var export = new ExportFactoryDataCommand();
                    Environment.SetEnvironmentVariable(variable, "true");
                    CommandLine.Enqueue(files);
                    Call(export, "OnExecute", factoryDoc);
                    Environment.SetEnvironmentVariable(variable, "1");
                    Assert.Contains(Resources.Import_UnsupportedFileType_Error, Output(() => Call(export, "OnExecute", factoryDoc)));
                    Assert.Contains(Resources.Report_ExcelMissing_Error, Output(() => Call(export, "OnExecute", factoryDoc)));
                    Assert.False(CommandLine.HasQueued);
                    Assert.False(files.Any(File.Exists));
                }
                finally { Environment.SetEnvironmentVariable(variable, userValue); }
            }));
        }

        /// <summary>FACT_AssetPropertyReport and FACT_ImportPropertyReport first need the spreadsheet program; past that they name
        /// WPF message boxes (GenerateExcelReport, ImportExcelReport). The report they write and read runs here: read back
        /// unchanged, it writes nothing to the drawing (a changed value goes through the data-model handler).</summary>
        [Fact]
        public void ThePropertyReportHasARowPerInstanceWithItsCustomPropertiesAndReadBackUnchangedLeavesThemAndNeedsTheSpreadsheetProgram()
        {
            var report = TempFile(".xlsx");
            InNewDrawing(factoryDoc =>
            {
                WithSpreadsheetProgram(false, () =>
                {
                    Assert.Contains(Resources.Report_ExcelMissing_Error, Output(() => Call(new ExportPropertiesCommand(), "OnExecute", factoryDoc.NativeDocument)));
                    Assert.Contains(Resources.Report_ExcelMissing_Error, Output(() => Call(new ImportPropertiesCommand(), "OnExecute", factoryDoc.NativeDocument)));
                });
                WithSpreadsheetProgram(true, () =>
                {
                    try
                    {
                        var layout = new FactoryLayoutModel();
                        foreach (var (id, colour) in new[] { ("1", "Red"), ("2", "Blue") })
                        {
                            var instance = new FactoryAssetInstanceModel { EntityId = id };
                            instance.InstanceProperties.CustomPropertiesGroup(true).AddProperty(new Property { InvariantName = "Colour", Value = colour });
                            layout.AssetInstanceList.Add(instance);
                        }
                        ExportAssetPropertiesUtil.Export(layout, report, true);
                        var sheet = new Spreadsheet.Application().Workbooks.Open(report).Worksheets[1];
                        Assert.Equal(new object[] { "InstanceID", "Custom.Colour", "1", "Red", "2", "Blue" },
                            new[] { (1, 1), (1, 2), (2, 1), (2, 2), (3, 1), (3, 2) }.Select(c => sheet.Cells[c.Item1, c.Item2].Value));
                        ImportAssetPropertiesUtil.Import(layout, report);
                        Assert.Equal(new[] { "Red", "Blue" }, layout.AssetInstanceList.Select(i => i.InstanceProperties.CustomPropertiesGroup(false).Properties.Single().Value));
                    }
                    finally { File.Delete(report); }
                });
            });
        }
    }
}
