/*
 * Drives the factory add-in's model import and export, layout import and export, model write and
 * load, and property-report commands. Each command is called through its non-public OnExecute by
 * reflection on a fresh drawing that is discarded afterwards. File prompts are answered by queuing
 * names on CommandLine before a run, and whatever a run sends back to the command line (zoom,
 * regen) or leaves unread is then taken off the same queue in order. Output captures what a run
 * prints, so errors are matched by their resource texts. The registry value, environment switches,
 * data-model handler, asset library folder and temporary files are changed per test and put back
 * in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Addin;
using Autodesk.Factory.AutoCAD.Addin.Commands;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Core.Solvers;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.Core.ExportProperties;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Models;
using Autodesk.Factory.Utils;
using CadHost;
using Microsoft.Win32;
using Xunit;
using static Drawing;
using Host = Autodesk.Factory.FactoryHost.Host;

namespace Tests.Part001
{
    /// <summary>Data import and export, begun behind the licence check. The layout, model and property-report
    /// commands reach the drawing through the data-model handler (Host.FactoryDataModelHandler), set here as the add-in's start sets it.</summary>
    public class ImportExportTests
    {
        /// <summary>
        /// Looks up a non-public instance method by name and by the runtime types of the given
        /// arguments, so the overload is picked from what is passed. A null argument can't be
        /// passed, since its GetType call throws before the lookup. Exceptions from the method come
        /// back wrapped in TargetInvocationException.
        /// </summary>
        static object Call(object target, string method, params object[] args) => target.GetType().GetMethod(method,
            BindingFlags.NonPublic | BindingFlags.Instance, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(target, args);

        /// <summary>
        /// Builds a unique name under the temporary folder from a new Guid without creating
        /// anything. With an empty extension the name serves as a folder name, as at the library
        /// folder setup.
        /// </summary>
        static string TempFile(string extension) => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);

        /// <summary>
        /// Opens a new drawing, wraps it as a factory document for the work and closes it without
        /// saving even when an assertion throws, so a failing test leaves no drawing open.
        /// </summary>
        static void InNewDrawing(Action<FactoryDocument> work)
        {
            // A null template opens the drawing from the host's default template.
            var doc = Application.DocumentManager.Add(null);
            try { work(FactoryDocument.Add(doc)); }
            finally { doc.CloseAndDiscard(); }
        }

        /// <summary>A station drawn as a rectangle (length x width) around its base point.</summary>
        static ResourceInstance Station(FactoryDocument factoryDoc, string name, double x, double y = 0, double length = 2, double width = 1)
        {
            // The four corners run counter-clockwise around (x, y). For example, x = 10, y = 0,
            // length 3 and width 2 give (8.5,-1), (11.5,-1), (11.5,1) and (8.5,1), which the
            // export writes back as BasePoint 10,0,0 and Size 3x2x0.
            var outline = new Polyline { Closed = true };
            foreach (var (dx, dy) in new[] { (-1, -1), (1, -1), (1, 1), (-1, 1) })
                outline.AddVertexAt(outline.NumberOfVertices, new Point2d(x + dx * length / 2, y + dy * width / 2), 0, 0, 0);
            // The outline is appended to the drawing first, then made into a named resource
            // instance whose base point is the rectangle's centre.
            return factoryDoc.ResourceService.CreateResourceInstance(new DwgResourceEntityArgs(factoryDoc.NativeDatabase,
                new[] { Append(factoryDoc.NativeDatabase, outline) }, new Point3d(x, y, 0)), name);
        }

        /// <summary>Runs the work with the spreadsheet program installed (its stand-in) or not, the user's setting put back afterwards.</summary>
        static void WithSpreadsheetProgram(bool installed, Action work)
        {
            // The add-in finds the spreadsheet program through this per-user registry value, so
            // setting or deleting it decides which branch a command takes.
            const string programKey = @"Software\Factory\Spreadsheet";
            // The user's value is kept to be put back. A null here means there was none, and the
            // finally block then removes the whole key.
            var program = Registry.CurrentUser.OpenSubKey(programKey)?.GetValue("Program");
            var key = Registry.CurrentUser.CreateSubKey(programKey);
            try
            {
                // DeleteValue with false does not throw when the value is already absent.
                if (installed) key.SetValue("Program", typeof(Spreadsheet.Application).Assembly.Location); else key.DeleteValue("Program", false);
                work();
            }
            finally { if (program == null) Registry.CurrentUser.DeleteSubKeyTree(programKey); else key.SetValue("Program", program); }
        }

        /// <summary>
        /// One line per station: identifier, display name, setup cost rate and uptime. A station
        /// read from a file that gives only a name and an identifier shows as "S1 Saw 0 0".
        /// </summary>
        static string[] Stations(FactoryDocument factoryDoc) => factoryDoc.ResourceService.FactoryModel.ModelsContainer.RootResourceInstance.ChildInstances
            .Select(s => string.Join(" ", s.Identifier, s.DisplayName, s.SetupCostRate, s.PercentUptime)).ToArray();

        /// <summary>The drawing's model as FACT_ExportData writes it.</summary>
        static string Exported(FactoryDocument factoryDoc, string file)
        {
            // The queued name answers the command's file prompt, and a second export to the same
            // path overwrites the first.
            CommandLine.Enqueue(file);
            Call(new ExportDataCommand(), "OnExecute", factoryDoc);
            return File.ReadAllText(file);
        }

        /// <summary>Three stations (base points, sizes, rates, uptime), a product with a part, two jobs (parts, quantities, batch sizes,
        /// processing and setup times) and their links (speed, cost, load and unload times, transportation type, flags), exported and
        /// imported into an empty drawing: the same model comes back (the import's schema, lib/Support/Factory.xsd, is installed by the
        /// build), and the transportation analysis comes to the same figures on both drawings.</summary>
        [Fact]
        public void ExportDataWritesTheWholeModelThatImportDataBringsBackIntoAnEmptyDrawing()
        {
            // The first name takes the original export, the second the re-export after import, so
            // the two texts can be compared.
            var (file, again) = (TempFile(".xml"), TempFile(".xml"));
            try
            {
                string exported = null;
                OptimizationResult before = null;
                InNewDrawing(factoryDoc =>
                {
                    var container = factoryDoc.ResourceService.FactoryModel.ModelsContainer;
                    // Lengths run 4, 3, 2 (4 - i) with width 2, giving Saw 4x2 at the origin,
                    // Press 3x2 at (10,0) and Lathe 2x2 at (10,8), as the station rows check.
                    var stations = new[] { ("Saw", 0.0, 0.0), ("Press", 10.0, 0.0), ("Lathe", 10.0, 8.0) }.Select((s, i) => Station(factoryDoc, s.Item1, s.Item2, s.Item3, 4 - i, 2)).ToArray();
                    // i runs 1 to 3, so S2 gets setup rate 20, processing rate 40, idle rate 2,
                    // energy rate 10 and uptime 88.
                    foreach (var (station, i) in stations.Select((s, i) => (s, i + 1)))
                        (station.Identifier, station.SetupCostRate, station.ProcessingCostRate, station.IdleCostRate, station.EnergyConsumptionRate, station.PercentUptime) =
                            ("S" + i, 10 * i, 20 * i, i, 5 * i, 90 - i);
                    // Frame is top-level and has an empty Parent, which the row helper skips.
                    var frame = new ProductInstance(container, "Frame", false, null) { Identifier = "P1" };
                    // Bolt is a child of Frame, so it exports with Parent Frame and appears as
                    // part Frame/Bolt in the jobs.
                    var bolt = new ProductInstance(container, "Bolt", false, frame) { Identifier = "P2" };
                    // The document's current operation and transportation types are used, so the
                    // import finds the same type names in the new drawing.
                    var (operationType, transportationType) = (factoryDoc.OperationPreferences.CurrentOperation.Name, factoryDoc.OperationPreferences.CurrentTransportation.Name);
                    // J1 makes 4 bolts through Saw, Press and Lathe (station indices 0, 1, 2). J2
                    // makes 3 frames through Press and Lathe.
                    foreach (var (name, part, quantity, route) in new[] { ("J1", bolt, 4, new[] { 0, 1, 2 }), ("J2", frame, 3, new[] { 1, 2 }) })
                    {
                        // The job is the root operation row, exported with IsRoot true and the job
                        // quantity.
                        var job = new OperationInstance(container, name) { OperationTypeName = operationType };
                        job.AddInputPart(part, quantity);
                        // The batch size is set on the database object opened for write, not on
                        // the wrapper.
                        job.ObjectId.UseForWrite(op => op.InputProduct.BatchSize = 2);
                        // The first operation is named after the job plus "A" (J1A). Later ones
                        // take the job name plus the link index (J11, J12).
                        var op1 = job.CreateRootOperation(name + "A");
                        foreach (var (station, i) in route.Select((s, i) => (stations[s], i)))
                        {
                            // Each station after the first is reached by a link from the current
                            // operation. Its speed is 30 + i, so J1A's outgoing link has speed 31
                            // and J11's has 32. The last operation has no link and exports no
                            // speed, cost rate or continuity.
                            if (i > 0)
                            {
                                var link = op1.ConnectTo(name + i, false);
                                link.TransportationTypeName = transportationType;
                                op1.ObjectId.UseForWrite(op => (op.NextOperation.Speed, op.NextOperation.CostRate, op.NextOperation.LoadTime, op.NextOperation.UnloadTime,
                                    op.NextOperation.IsContinuous) = (30 + i, 60, 1, 2, true));
                                // Later settings go to the operation at the link's far end.
                                op1 = link.EndOperationInstance;
                            }
                            // Processing time is 3 + i along the route, so J1A, J11 and J12 get 3,
                            // 4 and 5.
                            op1.PrimaryResourceInstance = station;
                            op1.AddInputPart(part);
                            (op1.ProcessingTime, op1.SetupTime, op1.OperationTypeName) = (3 + i, 10, operationType);
                        }
                    }
                    // Export and analysis run on the first drawing before it is discarded. The
                    // figures are compared with those from the imported drawing.
                    exported = Exported(factoryDoc, file);
                    before = AnalysisTests.Analyze(new TransportationAnalyzeCommand(), factoryDoc).Analyze();
                });
                InNewDrawing(factoryDoc =>
                {
                    // The new drawing is empty, so the import is not refused as it would be on a
                    // drawing that already has a model.
                    CommandLine.Enqueue(file);
                    Call(new ImportDataCommand(), "OnExecute", factoryDoc);
                    // After a successful import the command sends zoom extents and then regen to
                    // the command line, read back here in that order.
                    Assert.Equal(new[] { "._zoom", "_e", "._regen" }, Enumerable.Range(0, 3).Select(i => CommandLine.Prompt("")));
                    // A re-export identical to the first shows the import rebuilt every exported
                    // value.
                    Assert.Equal(exported, Exported(factoryDoc, again));
                    var after = AnalysisTests.Analyze(new TransportationAnalyzeCommand(), factoryDoc).Analyze();
                    Assert.Equal(new[] { before.TravelDistance, before.PathTime, before.PathCost, before.ProductionCost }, new[] { after.TravelDistance, after.PathTime, after.PathCost, after.ProductionCost });
                    // Positive costs keep the equality from passing on two empty analyses.
                    Assert.True(after.PathCost > 0 && after.ProductionCost > 0);
                });
                // Reads back the first export's text to check its values one element at a time.
                var model = System.Xml.Linq.XDocument.Parse(exported).Root;
                // Each child of the named list becomes the listed child values joined by spaces.
                // Missing or empty values are skipped, so rows differ in length: a root job has no
                // station, and the last operation has no link values.
                string[] Values(string list, params string[] names) => model.Element(list).Elements().Select(element =>
                    string.Join(" ", names.Select(e => (string)element.Element(e)).Where(v => !string.IsNullOrEmpty(v)))).ToArray();
                // Base point and size come out as comma-separated and x-separated triples, with
                // the rates and uptime set above.
                Assert.Equal(new[] { "S1 Saw 0,0,0 4x2x0 10 20 1 5 89", "S2 Press 10,0,0 3x2x0 20 40 2 10 88", "S3 Lathe 10,8,0 2x2x0 30 60 3 15 87" }, Values("Stations",
                    "Identifier", "Name", "BasePoint", "Size", "SetupCostRate", "ProcessingCostRate", "IdleCostRate", "EnergyConsumptionRate", "PercentUptime"));
                Assert.Equal(new[] { "Frame P1", "Bolt P2 Frame" }, Values("Products", "Name", "Identifier", "Parent"));
                // The root job rows carry the quantity and a zero processing time. Operation rows
                // carry quantity 0, the station, the processing time and the outgoing link's
                // speed, cost rate and continuity.
                Assert.Equal(new[] { "J1 true Frame/Bolt 4 0", "J1A false Frame/Bolt 0 S1 3 31 60 true", "J11 false Frame/Bolt 0 S2 4 32 60 true",
                    "J12 false Frame/Bolt 0 S3 5", "J2 true Frame 3 0", "J2A false Frame 0 S2 3 31 60 true", "J21 false Frame 0 S3 4" },
                    Values("Jobs", "Name", "IsRoot", "Part", "Quantity", "Station", "ProcessingTime", "Speed", "CostRate", "IsContinuous"));
            }
            finally { File.Delete(file); File.Delete(again); }
        }

        /// <summary>
        /// Blank and repeated station identifiers block ExportData but are fixed by DumpData, which
        /// writes to a fixed temporary file name.
        /// </summary>
        [Fact]
        public void DataDumpFixesBlankAndRepeatedIdentifiersWhereExportDataCancelledByDefaultKeepsThemAndWritesNothing()
        {
            // The dump always goes to this fixed name, so a copy already there is kept as bytes to
            // be restored.
            var dump = Path.Combine(Path.GetTempPath(), "adskfactoryout.xml");
            var userDump = File.Exists(dump) ? File.ReadAllBytes(dump) : null;
            var file = TempFile(".xml");
            InNewDrawing(factoryDoc =>
            {
                try
                {
                    // Two stations share "S" and the third keeps no identifier, giving both the
                    // repeated and the blank case.
                    Station(factoryDoc, "Saw", 0).Identifier = "S";
                    Station(factoryDoc, "Press", 5).Identifier = "S";
                    Station(factoryDoc, "Lathe", 9);
                    CommandLine.Enqueue(file);
                    // The command reports the bad identifiers and writes no file.
                    Assert.Contains(Resources.Export_BlankOrNonUniqueIds, Output(() => Call(new ExportDataCommand(), "OnExecute", factoryDoc)));
                    Assert.False(File.Exists(file));
                    // The queued name is still unread, so the command stopped before its file
                    // prompt.
                    Assert.Equal(file, CommandLine.Prompt(""));
                    // The export changed no identifier. The blank one reads as null and is shown
                    // as "".
                    Assert.Equal(new[] { "S", "S", "" }, factoryDoc.ResourceService.FactoryModel.ModelsContainer.RootResourceInstance.ChildInstances.Select(s => s.Identifier ?? ""));

                    // The old dump is removed so the loads below can only read this run's file.
                    File.Delete(dump);
                    Call(new DumpDataCommand(), "OnExecute", factoryDoc);
                    var ids = factoryDoc.ResourceService.FactoryModel.ModelsContainer.RootResourceInstance.ChildInstances.Select(s => s.Identifier).ToArray();
                    Assert.Equal(3, ids.Distinct().Count());
                    // Only the first "S" gets a new identifier. The second keeps "S", and the
                    // blank one takes its station's name, "Lathe".
                    Assert.Equal(new[] { "S", "Lathe" }, ids.Skip(1));
                    // The dump lists the stations in the same order with the fixed identifiers.
                    Assert.Equal(ids, System.Xml.Linq.XDocument.Load(dump).Descendants("Station").Select(s => (string)s.Element("Identifier")));
                    // With unique identifiers ExportData now runs and writes the same text as the
                    // dump.
                    Assert.Equal(File.ReadAllText(dump), Exported(factoryDoc, file));
                }
                finally
                {
                    File.Delete(file);
                    // Puts back the user's dump, or removes the one this test made.
                    if (userDump == null) File.Delete(dump); else File.WriteAllBytes(dump, userDump);
                }
            });
        }

        /// <summary>A schema error stops the reading; what was read before it is kept (and zoomed to).</summary>
        [Fact]
        public void ImportDataRefusesADrawingWithAModelAFileOfAnotherTypeAWorkbookWithoutTheSpreadsheetProgramAndReportsAFileTheSchemaRefuses()
        {
            // Holds one file of an unsupported type, one workbook and one XML file, taken in that
            // order from the queue.
            var files = new[] { ".txt", ".xlsx", ".xml" }.Select(TempFile).ToArray();
            // The second station's PercentUptime is not a number, so the schema rejects the file
            // after Saw has been read.
            File.WriteAllText(files[2], "<FactoryModel><Stations><Station><Name>Saw</Name><Identifier>S1</Identifier></Station>" +
                "<Station><Name>Press</Name><Identifier>S2</Identifier><PercentUptime>most</PercentUptime></Station></Stations></FactoryModel>");
            // The .txt and .xlsx files are empty: their type is refused before their content is
            // read.
            foreach (var file in files.Take(2)) File.WriteAllText(file, "");
            try
            {
                InNewDrawing(factoryDoc => WithSpreadsheetProgram(false, () =>
                {
                    var import = new ImportDataCommand();
                    // All three names are queued at once, and each run of the same command takes
                    // the next one.
                    CommandLine.Enqueue(files);
                    Assert.Contains(Resources.Import_UnsupportedFileType_Error, Output(() => Call(import, "OnExecute", factoryDoc)));
                    Assert.Contains(Resources.Report_ExcelMissing_Error, Output(() => Call(import, "OnExecute", factoryDoc)));
                    Assert.Contains(Resources.Import_InvalidXml_Error, Output(() => Call(import, "OnExecute", factoryDoc)));
                    // Only the station read before the schema error stays, with its rates at zero.
                    Assert.Equal(new[] { "S1 Saw 0 0" }, Stations(factoryDoc));

                    // The same file is offered again, but the drawing now holds Saw.
                    CommandLine.Enqueue(files[2]);
                    Assert.Contains(Resources.Import_NonEmptyDocument_Error, Output(() => Call(import, "OnExecute", factoryDoc)));
                    // The zoom and regen come from the XML run. The unread file name after them
                    // shows that the non-empty drawing is refused before the file prompt.
                    Assert.Equal(new[] { "._zoom", "_e", "._regen", files[2] }, Enumerable.Range(0, 4).Select(i => CommandLine.Prompt("")));
                }));
            }
            finally { foreach (var file in files) File.Delete(file); }
        }

        /// <summary>One command imports into a new drawing each time, the station of the run before no longer known to it; an operation
        /// value that is no number, an operation before any job and a second top-level product of the same name are reported, and the
        /// station read before them is kept.</summary>
        [Fact]
        public void ImportDataRunsAgainOnANewDrawingAndReportsABadOperationValueAnOperationWithoutAJobAndARepeatedTopLevelProduct()
        {
            // One command object serves every case. Each case's drawing is new, so the command
            // must not keep the earlier drawing's station.
            var file = TempFile(".xml");
            var import = new ImportDataCommand();
            try
            {
                // Each case puts a valid station S1 first, then a non-numeric processing time, an
                // operation with no job before it, or a repeated top-level product name.
                foreach (var (data, error) in new[] {
                    ("<Jobs><Operation><Name>J1</Name><ProcessingTime>slow</ProcessingTime></Operation></Jobs>", Resources.Import_InvalidXml_Error),
                    ("<Jobs><Operation><Name>J1A</Name><IsRoot>false</IsRoot></Operation></Jobs>", Resources.Import_OperationInvalidData_Error),
                    ("<Products><Product><Name>Frame</Name></Product><Product><Name>Frame</Name></Product></Products>",
                        string.Format(Resources.Import_ProductInvalidName_Error, "Frame")) })
                {
                    // The file is rewritten for each case before its drawing is opened.
                    File.WriteAllText(file, "<FactoryModel><Stations><Station><Name>Saw</Name><Identifier>S1</Identifier></Station></Stations>" + data + "</FactoryModel>");
                    InNewDrawing(factoryDoc =>
                    {
                        CommandLine.Enqueue(file);
                        Assert.Contains(error, Output(() => Call(import, "OnExecute", factoryDoc)));
                        // The station read before the error is kept. The loop after this takes off
                        // whatever the run queued, so the next case's prompt reads its own file
                        // name.
                        Assert.Equal(new[] { "S1 Saw 0 0" }, Stations(factoryDoc));
                        while (CommandLine.HasQueued) CommandLine.Prompt("");
                    });
                }
            }
            finally { File.Delete(file); }
        }

        /// <summary>Runs the work as the add-in's start leaves it (its data-model handler), with the switch on and a family "Press" in
        /// an asset library of its own; the handler, the switch and the user's library folder put back afterwards.</summary>
        static void WithAddinAndFamily(string switchVariable, Action<Family> work)
        {
            // The handler and the switch's prior value, which may be null, are kept to be put
            // back.
            var (handler, userValue) = (Host.FactoryDataModelHandler, Environment.GetEnvironmentVariable(switchVariable));
            var service = FactoryCore.AssetDataService;
            var userFolder = service.LibraryFolder;
            // The library folder is pointed at a new empty folder, so only this family is found
            // there.
            service.LibraryFolder = Directory.CreateDirectory(TempFile("")).FullName;
            try
            {
                Host.FactoryDataModelHandler = new AutoCADFactoryDataModelUtility();
                // Only "1" switches the commands on, as the write and load test shows with "true".
                Environment.SetEnvironmentVariable(switchVariable, "1");
                // The family's drawing path is relative, a file name inside the library folder.
                var family = new Family { Id = Guid.NewGuid(), DisplayName = "Press", DwgFilePath = "Press.dwg" };
                // A new database with default contents and no document, used only to write the
                // family's drawing.
                var drawing = new Database(true, true);
                using (var tr = drawing.TransactionManager.StartTransaction())
                {
                    // The block "Press" holds one point at (2,1,0).
                    var block = new BlockTableRecord { Name = "Press" };
                    ((BlockTable)tr.GetObject(drawing.BlockTableId, OpenMode.ForWrite)).Add(block);
                    tr.AddNewlyCreatedDBObject(block, true);
                    block.AppendEntity(new DBPoint(new Point3d(2, 1, 0)));
                    tr.Commit();
                }
                drawing.SaveAs(Path.Combine(service.LibraryFolder, "Press.dwg"), DwgVersion.Current);
                // The family description is written beside its drawing as <id>.xml.
                File.WriteAllText(Path.Combine(service.LibraryFolder, family.Id + ".xml"), SerializableUtil.SerializeToString(family));
                work(family);
            }
            finally
            {
                // The temporary library is deleted before the folder setting is put back.
                Directory.Delete(service.LibraryFolder, true);
                (service.LibraryFolder, Host.FactoryDataModelHandler) = (userFolder, handler);
                Environment.SetEnvironmentVariable(switchVariable, userValue);
            }
        }

        /// <summary>Two instances of the family placed through the data-model handler, with a key parameter and a custom property each.</summary>
        static void PlaceAssets(Database db, Family family)
        {
            // Builds a data model holding two instances, which the handler then writes into the
            // drawing.
            var model = new FactoryModel();
            // Instance 1 sits at 1,2,0 and is visible. Instance 2 sits at 5,0,0 and is hidden.
            foreach (var (id, position, visible) in new[] { ("1", "1,2,0", true), ("2", "5,0,0", false) })
            {
                var instance = new FactoryAssetInstanceModel { EntityId = id, LayerName = "Machines", Position = position, Visible = visible };
                instance.Recipe.AssetID = family.Id.ToString();
                // Each key parameter value equals the entity id, so the two instances can be told
                // apart in Layout's text.
                instance.KeyParameterList.Add(new AssetKeyParameter { Name = "Width", Value = id });
                instance.InstanceProperties.CustomPropertiesGroup(true).AddProperty(new Property { InvariantName = "Colour", Value = "Red" });
                model.LayoutDomain.AssetInstanceList.Add(instance);
            }
            // The handler writes the model's asset instances into the given drawing.
            Host.FactoryDataModelHandler.UpdateFromDataModel(db, model);
        }

        /// <summary>
        /// Reads only the layout domain of the model the handler builds from the drawing.
        /// </summary>
        static FactoryLayoutModel LayoutModel(Database db) => Host.FactoryDataModelHandler.GetFactoryModelFromCADLayout(db, DomainType.Layout).LayoutDomain;

        /// <summary>The drawing's asset instances as the data-model handler reads them.</summary>
        static string Layout(Database db) => string.Join("; ", LayoutModel(db).AssetInstanceList.Select(i => string.Join(" ", i.EntityId, i.Recipe.AssetID,
            i.LayerName, i.Position, i.Visible, string.Join(",", i.KeyParameterList.Select(p => p.Name + "=" + p.Value)),
            string.Join(",", i.InstanceProperties.InstancePropertyGroups.SelectMany(g => g.Properties.Select(p => g.Name + "." + p.InvariantName + "=" + p.Value))))));

        /// <summary>
        /// The text Layout gives after PlaceAssets. Visibility prints as True or False from bool's
        /// ToString.
        /// </summary>
        static string Placed(Family family) => $"1 {family.Id} Machines 1,2,0 True Width=1 Custom.Colour=Red; 2 {family.Id} Machines 5,0,0 False Width=2 Custom.Colour=Red";

        /// <summary>FACT_ImportFactoryData as typed: its command-line file prompt (FILEDIA 0) answered with the names in turn.</summary>
        static void ImportFactoryData(FactoryDocument factoryDoc, params string[] files)
        {
            CommandLine.Enqueue(files);
            // This command's OnExecute takes the native document rather than the factory document.
            Call(new ImportFactoryDataCommand(), "OnExecute", factoryDoc.NativeDocument);
        }

        /// <summary>The workbook is made from the shipped template; the layout goes through the layout API both ways. The export runs
        /// twice on one command (as the host keeps it for the drawing); the import's prompt is first given a name that is no file.</summary>
        [Fact]
        public void ALayoutExportedToAWorkbookOrAnXmlFileIsImportedIntoANewDrawingWithTheSameAssetsAtTheSamePlaces()
        {
            // Runs the round trip once for a workbook and once for an XML file, with the layout
            // switch on and the spreadsheet program present.
            WithAddinAndFamily("FactoryEnableImportExportLayout", family => WithSpreadsheetProgram(true, () =>
            {
                foreach (var file in new[] { ".xlsx", ".xml" }.Select(TempFile))
                {
                    try
                    {
                        InNewDrawing(factoryDoc =>
                        {
                            PlaceAssets(factoryDoc.NativeDatabase, family);
                            var export = new ExportFactoryDataCommand();
                            // The same name is queued for both runs, so the second export
                            // overwrites the first on the same command object.
                            CommandLine.Enqueue(file, file);
                            Call(export, "OnExecute", factoryDoc);
                            Call(export, "OnExecute", factoryDoc);
                        });
                        InNewDrawing(factoryDoc =>
                        {
                            // The first name is a fresh temporary name with no file behind it. It
                            // is reported, and the prompt then takes the real file.
                            Assert.Contains(Resources.Import_FileNameInvalid, Output(() => ImportFactoryData(factoryDoc, TempFile(".xml"), file)));
                            // Both queued names were read.
                            Assert.False(CommandLine.HasQueued);
                            Assert.Equal(Placed(family), Layout(factoryDoc.NativeDatabase));
                        });
                    }
                    finally { File.Delete(file); }
                }
            }));
        }

        /// <summary>The layout's first asset is one the library has; the failure at the second rolls it back too (the error goes on to
        /// the command's own handler).</summary>
        [Fact]
        public void ImportFactoryDataReportsAnAssetTheLibraryDoesNotHaveAndPlacesNothing()
        {
            // The exported layout is shared between two library setups: the first family's folder
            // is gone when the second one's import runs.
            var file = TempFile(".xml");
            try
            {
                string asset = null;
                WithAddinAndFamily("FactoryEnableImportExportLayout", family => InNewDrawing(factoryDoc =>
                {
                    PlaceAssets(factoryDoc.NativeDatabase, family);
                    CommandLine.Enqueue(file);
                    Call(new ExportFactoryDataCommand(), "OnExecute", factoryDoc);
                    // The first family's id, which the second library won't have.
                    asset = family.Id.ToString();
                }));
                // A fresh library whose family has a new id.
                WithAddinAndFamily("FactoryEnableImportExportLayout", family => InNewDrawing(factoryDoc =>
                {
                    var layout = File.ReadAllText(file);
                    // Only the first occurrence of the old id is replaced, so the first instance
                    // resolves and the second still names the missing family.
                    var at = layout.IndexOf(asset);
                    File.WriteAllText(file, layout.Substring(0, at) + family.Id + layout.Substring(at + asset.Length));
                    Exception failure = null;
                    // The printed output names the missing asset, and the exception the call lets
                    // through is recorded.
                    Assert.Contains(asset, Output(() => failure = Record.Exception(() => ImportFactoryData(factoryDoc, file))));
                    // Invoke wraps the thrown exception in TargetInvocationException, so the
                    // InvalidOperationException is its inner exception.
                    Assert.IsType<InvalidOperationException>(failure?.InnerException);
                    // The first instance, which resolved, is rolled back too.
                    Assert.Equal("", Layout(factoryDoc.NativeDatabase));
                }));
            }
            finally { File.Delete(file); }
        }

        /// <summary>Both commands stay off unless FactoryEnableFDMWriteButton is "1"; the model's file in the temporary folder is put back.</summary>
        [Fact]
        public void WriteModelWritesTheDrawingsFactoryModelThatLoadModelBringsIntoANewDrawingWhenSwitchedOn()
        {
            // The model file's fixed name under a FactoryDataModels folder in the temporary
            // folder.
            var file = Path.Combine(Path.GetTempPath(), "FactoryDataModels", WriteFDMCommand.testXmlFileName);
            // Records the user's file bytes and whether the folder existed, so the finally block
            // can choose among restoring, deleting the file or deleting the folder.
            var (userFile, userFolder) = (File.Exists(file) ? File.ReadAllBytes(file) : null, Directory.Exists(Path.GetDirectoryName(file)));
            WithAddinAndFamily("FactoryEnableFDMWriteButton", family =>
            {
                try
                {
                    File.Delete(file);
                    InNewDrawing(factoryDoc =>
                    {
                        PlaceAssets(factoryDoc.NativeDatabase, family);
                        // "true" does not count as on, so nothing is written.
                        Environment.SetEnvironmentVariable("FactoryEnableFDMWriteButton", "true");
                        Call(new WriteFDMCommand(), "OnExecute", factoryDoc);
                        Assert.False(File.Exists(file));
                        Environment.SetEnvironmentVariable("FactoryEnableFDMWriteButton", "1");
                        Call(new WriteFDMCommand(), "OnExecute", factoryDoc);
                    });
                    InNewDrawing(factoryDoc =>
                    {
                        // With the switch not "1", loading places nothing.
                        Environment.SetEnvironmentVariable("FactoryEnableFDMWriteButton", "true");
                        Call(new LoadFDMCommand(), "OnExecute", factoryDoc);
                        Assert.Equal("", Layout(factoryDoc.NativeDatabase));
                        Environment.SetEnvironmentVariable("FactoryEnableFDMWriteButton", "1");
                        Call(new LoadFDMCommand(), "OnExecute", factoryDoc);
                        Assert.Equal(Placed(family), Layout(factoryDoc.NativeDatabase));
                        // After loading the command sends zoom extents but no regen.
                        Assert.Equal(new[] { "._zoom", "_e" }, Enumerable.Range(0, 2).Select(i => CommandLine.Prompt("")));
                    });
                }
                finally
                {
                    // Restores the user's file, removes only this run's file when the folder was
                    // there before, and otherwise removes the folder this run made.
                    if (userFile != null) File.WriteAllBytes(file, userFile);
                    else if (userFolder) File.Delete(file);
                    else Directory.Delete(Path.GetDirectoryName(file), true);
                }
            });
        }

        /// <summary>A workbook with no asset rows (the template itself) gives nothing to import and no message; a missing one is reported.</summary>
        [Fact]
        public void ImportFactoryDataReportsAMissingWorkbookAndPassesOverOneWithoutAssets()
        {
            InNewDrawing(factoryDoc => WithSpreadsheetProgram(true, () =>
            {
                var import = new ImportFactoryDataCommand();
                // A fresh temporary name, so no workbook exists there.
                var missing = TempFile(".xlsx");
                // The error text names only the file name, not its folder.
                Assert.Contains(string.Format(Resources.Import_Spreadsheet_Error, Path.GetFileName(missing)),
                    Output(() => Assert.False((bool)Call(import, "LoadAssetInstancesFromXls", missing))));
                // The shipped template has no asset rows. Loading it returns false and prints
                // nothing.
                Assert.Equal("", Output(() => Assert.False((bool)Call(import, "LoadAssetInstancesFromXls",
                    Path.Combine(FactoryCoreSettings.FactorySuiteAppDataPath, "FactoryDataModelTemplate.xlsx")))));
            }));
        }

        /// <summary>Both layout commands stay off unless FactoryEnableImportExportLayout is "1" (the user's value put back).</summary>
        [Fact]
        public void ExportFactoryDataRunsOnlyWhenSwitchedOnAndRefusesAFileOfAnotherTypeOrAWorkbookWithoutTheSpreadsheetProgram()
        {
            // Shows that the export switch needs the value "1" and refuses unsupported and
            // spreadsheet-dependent files.
            const string variable = "FactoryEnableImportExportLayout";
            // The user's switch value, which may be null, is put back at the end.
            var userValue = Environment.GetEnvironmentVariable(variable);
            var files = new[] { ".txt", ".xlsx" }.Select(TempFile).ToArray();
            InNewDrawing(factoryDoc => WithSpreadsheetProgram(false, () =>
            {
                try
                {
                    var export = new ExportFactoryDataCommand();
                    Environment.SetEnvironmentVariable(variable, "true");
                    CommandLine.Enqueue(files);
                    // With the switch at "true" the command does nothing and reads no name, so the
                    // .txt name is still first in the queue.
                    Call(export, "OnExecute", factoryDoc);
                    Environment.SetEnvironmentVariable(variable, "1");
                    // Now on, the command reads .txt and refuses its type.
                    Assert.Contains(Resources.Import_UnsupportedFileType_Error, Output(() => Call(export, "OnExecute", factoryDoc)));
                    // The .xlsx name is refused because no spreadsheet program is registered.
                    Assert.Contains(Resources.Report_ExcelMissing_Error, Output(() => Call(export, "OnExecute", factoryDoc)));
                    Assert.False(CommandLine.HasQueued);
                    // Neither refused run created a file.
                    Assert.False(files.Any(File.Exists));
                }
                finally { Environment.SetEnvironmentVariable(variable, userValue); }
            }));
        }

        /// <summary>FACT_AssetPropertyReport and FACT_ImportPropertyReport first need the spreadsheet program; past that they name
        /// WPF message boxes (GenerateExcelReport, ImportExcelReport). The report they write and read runs here, over the
        /// drawing's layout as the data-model handler reads it.</summary>
        [Fact]
        public void ThePropertyReportHasARowPerInstanceWithItsCustomPropertiesAndAValueChangedInItIsWrittenToTheInstance()
        {
            // Only the .xlsx name is set here; the file is written by the export below and deleted
            // in the finally block.
            var report = TempFile(".xlsx");
            WithAddinAndFamily("FactoryEnableImportExportLayout", family => InNewDrawing(factoryDoc =>
            {
                WithSpreadsheetProgram(false, () =>
                {
                    // Both property commands stop on the missing spreadsheet program before
                    // anything else.
                    Assert.Contains(Resources.Report_ExcelMissing_Error, Output(() => Call(new ExportPropertiesCommand(), "OnExecute", factoryDoc.NativeDocument)));
                    Assert.Contains(Resources.Report_ExcelMissing_Error, Output(() => Call(new ImportPropertiesCommand(), "OnExecute", factoryDoc.NativeDocument)));
                });
                WithSpreadsheetProgram(true, () =>
                {
                    try
                    {
                        var db = factoryDoc.NativeDatabase;
                        PlaceAssets(db, family);
                        // Writes the report from the layout the handler reads from the drawing.
                        ExportAssetPropertiesUtil.Export(LayoutModel(db), report, true);
                        var workbook = new Spreadsheet.Application().Workbooks.Open(report);
                        var sheet = workbook.Worksheets[1];
                        // Cells are 1-based. Row 1 holds the headers InstanceID and Custom.Colour,
                        // and rows 2 and 3 hold instances 1 and 2.
                        Assert.Equal(new object[] { "InstanceID", "Custom.Colour", "1", "Red", "2", "Red" },
                            new[] { (1, 1), (1, 2), (2, 1), (2, 2), (3, 1), (3, 2) }.Select(c => sheet.Cells[c.Item1, c.Item2].Value));
                        // Changes instance 2's colour only.
                        sheet.Cells[3, 2].Value = "Blue";
                        // Close(true) saves the change before the import reads the file.
                        workbook.Close(true);
                        ImportAssetPropertiesUtil.Import(LayoutModel(db), report);
                        // Only instance 2's colour changes. Instance 1 and the key parameters stay
                        // as placed.
                        Assert.Equal(Placed(family).Replace("Width=2 Custom.Colour=Red", "Width=2 Custom.Colour=Blue"), Layout(db));
                    }
                    finally { File.Delete(report); }
                });
            }));
        }
    }
}
