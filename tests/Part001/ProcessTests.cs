/*
 * Exercises asset chaining, station editing and deletion, transportation re-analysis and
 * process-model export, each inside a fresh AutoCAD drawing that is discarded once the test ends.
 * Helpers build the fixtures: InNewDrawing opens a drawing with its FactoryDocument,
 * WithChainFamily points the asset library at a temporary folder holding a chain family and its
 * segment family, Line and Station add geometry, and Picked turns object handles into the text a
 * selection prompt reads. Command answers are queued on CommandLine before Run, and what a command
 * prints is caught by Output and checked against resource strings. Private members that commands
 * normally reach through their UI are called by reflection.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Addin;
using Autodesk.Factory.AutoCAD.Addin.API;
using Autodesk.Factory.AutoCAD.Addin.Commands;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Core.Solvers;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.AssetChaining;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Models;
using Autodesk.Factory.Utils;
using CadHost;
using Xunit;
using static Drawing;

namespace Tests.Part001
{
    /// <summary>Asset chains, stations and the process model, begun behind the licence check.</summary>
    public class ProcessTests
    {
        static void InNewDrawing(Action<Document, FactoryDocument> work)
        {
            // The drawing is closed and discarded in the finally block, even when the work throws,
            // so drawings from failed tests don't pile up in the document manager.
            var doc = Application.DocumentManager.Add(null);
            try { work(doc, FactoryDocument.Add(doc)); }
            finally { doc.CloseAndDiscard(); }
        }

        /// <summary>
        /// Builds a two-vertex polyline from the origin along the x axis. For example, Line(db,
        /// 1000) ends at (1000, 0), which is long enough for the style's 50 minimum, while Line(db,
        /// 10) is too short for it.
        /// </summary>
        static ObjectId Line(Database db, double length)
        {
            // Vertices are added at indices 0 and 1 with zero bulge and zero start and end widths,
            // so the polyline starts as a straight line with no width of its own.
            var polyline = new Polyline();
            polyline.AddVertexAt(0, Point2d.Origin, 0, 0, 0);
            polyline.AddVertexAt(1, new Point2d(length, 0), 0, 0, 0);
            return Append(db, polyline);
        }

        /// <summary>What the drawing keeps of whether asset chains were built in it.</summary>
        static string HasAssetChain(Database db) => (string)typeof(Autodesk.Factory.Common.Dwg.Extensions.DatabaseExtensions).Assembly
            .GetType("Autodesk.Factory.DwgUtils.DrawingData").GetMethod("Read").Invoke(null, new object[] { db, "FACT_DRAWING", "HasAssetChain" });

        /// <summary>
        /// Formats each handle in hexadecimal and joins them with spaces, which is the form the
        /// queued selection answer takes. A handle of 42 and one of 43, for example, give "2A 2B".
        /// </summary>
        static string Picked(params ObjectId[] ids) => string.Join(" ", ids.Select(id => id.Handle.Value.ToString("X")));

        /// <summary>
        /// Overwrites the chain's style file with a single style for the given unit type. Its only
        /// straight segment is 254 wide, and its Length parameter runs from 50 to 5000. Writing the
        /// opposite unit type is how a test makes the style fail to load.
        /// </summary>
        static void WriteStyle(Family chain, UnitType unitType) => SerializableUtil.Save(new System.Collections.Generic.List<ChainingStyle> {
            new ChainingStyle { UnitType = unitType, ChainSegments = { new StraightSegment { Width = 254, SegmentParameters = { new SegmentParameter { Name = "Length", InternalMinValue = 50, InternalMaxValue = 5000 } } } } } },
            chain.ComponentFilePath, SerializableUtil.XmlSettings.PrettyXml);

        /// <summary>An asset chain family of the library (a folder of its own, the user's put back afterwards): straight segments
        /// 254 cm wide and 50 cm long at least, of a segment family with the variants Narrow and Wide.</summary>
        static void WithChainFamily(string name, Action<Family> work)
        {
            // The user's library folder is remembered here so it can be restored in the finally
            // block. The folder is only swapped in memory; nothing in it is touched.
            var service = FactoryCore.AssetDataService;
            var userFolder = service.LibraryFolder;
            // A GUID-named temporary folder keeps these families apart from anything already in
            // the library and from other runs.
            service.LibraryFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            try
            {
                // The segment family gets two variants, Narrow and Wide, each with its own ID.
                // Tests look these IDs up by name to check which variant a route records.
                var segment = new Family { Id = Guid.NewGuid(), DisplayName = name + " segment",
                    Variants = new[] { "Narrow", "Wide" }.Select(v => new Variant { VariantName = v, ID = Guid.NewGuid() }).ToList() };
                // The chain family refers to the segment family only by its Id, through
                // AssetChainStraightSegmentFamilyId, so the segment file must be in the same
                // folder.
                var chain = new Family { Id = Guid.NewGuid(), DisplayName = name, IsAssetChain = true, ComponentFilePath = name + ".style", AssetChainStraightSegmentFamilyId = segment.Id };
                // Each family is written as "<Id>.xml" in the library folder, and the service
                // finds it there.
                foreach (var family in new[] { segment, chain })
                    File.WriteAllText(Path.Combine(service.LibraryFolder, family.Id + ".xml"), SerializableUtil.SerializeToString(family));
                // From here on the instance the service returns is used, not the one serialised.
                // Later reads of AssetChainStraightSegmentFamily therefore go through the service.
                chain = service.SearchResult(chain.Id);
                WriteStyle(chain, AssetConfiguration.UnitType);
                work(chain);
            }
            finally
            {
                // The temporary folder is deleted recursively while LibraryFolder still points at
                // it, and only then is the user's folder put back. Reversing these two steps would
                // delete the user's folder.
                Directory.Delete(service.LibraryFolder, true);
                service.LibraryFolder = userFolder;
            }
        }

        [Fact]
        public void AssetChainingLaysTheFamilysChainOnThePolylinesPickedThatFitItsStyleAndConvertingTakesTheRouteAway()
        {
            // Three candidates are picked: a 1000-long line that fits the style, a 10-long stub
            // below its 50 minimum, and a DBPoint that isn't a polyline at all. The expected
            // outcome is that only the first is converted.
            WithChainFamily("Conveyor", family => InNewDrawing((doc, factoryDoc) =>
            {
                var db = doc.Database;
                ObjectId line = Line(db, 1000), stub = Line(db, 10), point = Append(db, new DBPoint());
                // The Wide variant set in the asset context is the one the route must record, as
                // checked below.
                doc.SetValue<object>("FACT_AssetContext", new AssetVariantContext(family, "Wide"));
                CommandLine.Enqueue("Polyline", Picked(line, stub, point), "");
                var output = Output(() => Run(new AssetChainingCommand(), factoryDoc));
                Assert.Contains(Resources.AssetChainingSelectionInvalid, output);
                // The format arguments 1 and 2 match the two polylines picked, only one of which
                // is converted.
                Assert.Contains(string.Format(Resources.AssetChainingPolylineConvertToAssetChain, 1, 2), output);
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    var chain = (Polyline)tr.GetObject(line, OpenMode.ForRead);
                    var route = AutoCADAssetChainUtils.GetRouteIntelligence(chain);
                    // The style width of 254 shows up as a constant width of 100.0 on the
                    // converted polyline. The route also keeps the chain family's name and Id.
                    Assert.Equal((100.0, "Conveyor", family.Id), (chain.ConstantWidth, route.Name, route.AssetChainFamilyId));
                    Assert.Equal(family.AssetChainStraightSegmentFamily.GetVariantWithName("Wide").ID, route.AssetVariants.Single().VariantId);
                    // The route's tooltip gives the 100 inch width in feet or centimetres.
                    var tooltip = (string)typeof(Autodesk.Factory.AutoCAD.Runtime.Utilities.ResourceUtilities).GetMethod("GetTooltipStringForRoute",
                        BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { line });
                    // The tooltip text holds "[254" under SI units and "[8.33333" otherwise, which
                    // is 100/12 rounded to five places.
                    Assert.Contains("[" + (AssetConfiguration.UnitType == UnitType.SI ? 254 : Math.Round(100.0 / 12, 5)), tooltip);
                }
                Assert.False(stub.HasRouteIntelligence());
                // The drawing's FACT_DRAWING data is read back as a string, so the flag is
                // compared with "True" rather than with a bool.
                Assert.Equal("True", HasAssetChain(db));

                // FACT_ConvertChain takes the asset chains of the selection (its progress window is WPF) and converts them.
                doc.Editor.SetImpliedSelection(new[] { line, stub });
                // GetSelectedAssetChains is private and static, so it is reached by reflection. It
                // is given the implied selection set just before, which is line and stub.
                var chains = (Collection<ObjectId>)typeof(ConvertAssetChainCommand).GetMethod("GetSelectedAssetChains", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { doc.Editor.SelectImplied() });
                // The stub never got route intelligence, so only the converted line comes back.
                Assert.Equal(new[] { line }, chains);
                // After conversion the polyline loses its route intelligence, which is the sign
                // that the route was taken away.
                Assert.True(AutoCADAssetChainUtils.ConvertAssetChains(db, chains, out _));
                Assert.False(line.HasRouteIntelligence());
            }));
        }

        [Fact]
        public void AssetChainingBuildsNothingWithoutAChainFamilyPickedAStyleForTheUnitsOrAStartPoint()
        {
            // Each refusal runs the same command instance, and each time the context is one the
            // command won't accept.
            WithChainFamily("Conveyor", family => InNewDrawing((doc, factoryDoc) =>
            {
                var command = new AssetChainingCommand();
                // With no FACT_AssetContext set yet, the command prints the error about invoking
                // from the asset browser.
                Assert.Contains(Resources.AssetChainingErrorInvokingFromAssetBrowser, Output(() => Run(command, factoryDoc)));
                // A plain family that is not an asset chain gets the same error.
                doc.SetValue<object>("FACT_AssetContext", new Family { DisplayName = "Press" });
                Assert.Contains(Resources.AssetChainingErrorInvokingFromAssetBrowser, Output(() => Run(command, factoryDoc)));
                // The same error appears when that non-chain family is wrapped in an
                // AssetVariantContext with no variant.
                doc.SetValue<object>("FACT_AssetContext", new AssetVariantContext(new Family { DisplayName = "Press" }, null));
                Assert.Contains(Resources.AssetChainingErrorInvokingFromAssetBrowser, Output(() => Run(command, factoryDoc)));

                doc.SetValue<object>("FACT_AssetContext", family);
                // A single null answer cancels the first prompt, so nothing is built and the
                // drawing's flag stays "False".
                CommandLine.Enqueue(new string[] { null });
                Run(command, factoryDoc);
                Assert.Equal("False", HasAssetChain(doc.Database));
                // The style is rewritten for the unit type the configuration does not use, so
                // loading a style for the configured units fails. The message names the configured
                // unit type.
                WriteStyle(family, AssetConfiguration.UnitType == UnitType.SI ? UnitType.USCS : UnitType.SI);
                Assert.Contains(string.Format(Resources.AssetChainingFailedLoadingChainStyle, AssetConfiguration.UnitType), Output(() => Run(command, factoryDoc)));
            }));
        }

        [Fact]
        public void AssetChainingPromptForFamilyAsksAgainForAFamilyNotAChainAndAVariantItLacksAndStopsWhenCancelled()
        {
            WithChainFamily("Belt", family => InNewDrawing((doc, factoryDoc) =>
            {
                var line = Line(doc.Database, 1000);
                // The answers are walked in order. An empty family name is invalid input, and
                // "Belt segment" exists but is not a chain. "Belt" is then accepted. At the
                // variant prompt, "?" lists the available variants and the default, "Huge" is not
                // a variant of Belt, and "Narrow" is taken. Last comes the polyline selection,
                // ended by an empty answer.
                CommandLine.Enqueue("", "Belt segment", "Belt", "?", "Huge", "Narrow", "Polyline", Picked(line), "");
                var output = Output(() => Run(new AssetChainingPromptForFamilyCommand(), factoryDoc));
                Assert.Contains(Resources.AssetChainingInvalidInput, output);
                Assert.Contains(string.Format(Resources.AssetChainingFamilyNotFound, "Belt segment"), output);
                Assert.Contains(Resources.AssetChainingAvailableVariant + Environment.NewLine + Resources.AssetChainingDefaultVariant, output);
                Assert.Contains(string.Format(Resources.AssetChainingVariantNotFound, "Huge", "Belt"), output);
                // The route on the line records the Narrow variant's ID, so the answers rejected
                // earlier left no trace.
                using (var tr = doc.Database.TransactionManager.StartTransaction())
                    Assert.Equal(family.AssetChainStraightSegmentFamily.GetVariantWithName("Narrow").ID,
                        AutoCADAssetChainUtils.GetRouteIntelligence((Polyline)tr.GetObject(line, OpenMode.ForRead)).AssetVariants.Single().VariantId);

                var other = Line(doc.Database, 1000);
                // A null answer at the variant prompt cancels the command, so the second line gets
                // no route.
                CommandLine.Enqueue("Belt", null);
                Run(new AssetChainingPromptForFamilyCommand(), factoryDoc);
                Assert.False(other.HasRouteIntelligence());
            }));
        }

        /// <summary>
        /// A station is made from a single DBPoint at (x, y), and the same point is given as its
        /// insertion point. The resource service then adds a base point of its own, which later
        /// tests tell apart from this geometry.
        /// </summary>
        static ResourceInstance Station(FactoryDocument factoryDoc, string name, double x, double y) =>
            factoryDoc.ResourceService.CreateResourceInstance(new DwgResourceEntityArgs(factoryDoc.NativeDatabase,
                new[] { Append(factoryDoc.NativeDatabase, new DBPoint(new Point3d(x, y, 0))) }, new Point3d(x, y, 0)), name);

        /// <summary>Nothing in part 001 builds the station's association (Association.BuildAssociation has no caller); built, moving
        /// the station's base point while a transportation analysis runs analyses it again with the station where it was put.</summary>
        [Fact]
        public void AStationsAssociationAnalysesTheRunningTransportationAgainWhenItsBasePointIsMoved()
        {
            InNewDrawing((doc, factoryDoc) =>
            {
                var container = factoryDoc.ResourceService.FactoryModel.ModelsContainer;
                ResourceInstance a = Station(factoryDoc, "A", 0, 0), b = Station(factoryDoc, "B", 3, 4);
                var job = new OperationInstance(container, "J");
                // An input quantity of 2 scales the distance-based intensity. With A at the origin
                // and B at (3, 4), the distance is 5 and the intensity is 10.
                job.ObjectId.UseForWrite(op => op.InputProduct.Quantity = 2);
                var first = job.CreateRootOperation("JA");
                first.PrimaryResourceInstance = a;
                first.ConnectTo("JB", false).EndOperationInstance.PrimaryResourceInstance = b;
                var engine = factoryDoc.Database.AnalysisEngine;
                engine.IntensityType = IntensityType.Distance;
                engine.AddJob(job.ObjectId);
                // Optimization is started and a first analysis is run before any move, so the
                // engine has an intensity for B to compare against.
                factoryDoc.Database.StartOptimization();
                engine.Analyze();
                // Each move opens B's base point for write and commits at once, so any association
                // reacts inside that transaction.
                Action<double, double> move = (x, y) =>
                {
                    using (var tr = doc.Database.TransactionManager.StartTransaction())
                    {
                        ((DBPoint)tr.GetObject(b.BasePointId.Id, OpenMode.ForWrite)).Position = new Point3d(x, y, 0);
                        tr.Commit();
                    }
                };
                move(6, 8);
                // Without an association, moving B to (6, 8) triggers no new analysis, so the
                // intensity stays at 2 × 5 = 10 and not 2 × 10.
                Assert.Equal(10, engine.ResourceToIntensity[b.ObjectId]);
                Association.BuildAssociation(factoryDoc, b, engine);
                try
                {
                    move(0, 8);
                    // Once the association is built, moving B to (0, 8) re-analyses the job with B
                    // at its new place, giving 2 × 8 = 16.
                    Assert.Equal(16, engine.ResourceToIntensity[b.ObjectId]);
                }
                finally { Association.ResetAssociation(doc); }
            });
        }

        /// <summary>FACT_EditStation takes the station from the resource browser's selection (its nodes, FactoryNodeViewModel, can't
        /// load: WPF); the picks it keeps and the connection point it takes run here.</summary>
        [Fact]
        public void EditStationKeepsNoPickOfAnotherStationNorItsBasePointAndTakesTheCentreOfTheEntitiesOnEnter()
        {
            InNewDrawing((doc, factoryDoc) =>
            {
                // Stations are placed at (0, 0) and (9, 9). own is A's DBPoint, chosen by
                // excluding A's base point, and free is a point that belongs to no station.
                ResourceInstance a = Station(factoryDoc, "A", 0, 0), b = Station(factoryDoc, "B", 9, 9);
                var own = a.Representation2DData.ObjectIds.First(id => id != a.BasePointId.Id);
                var free = Append(doc.Database, new DBPoint(new Point3d(4, 2, 0)));
                var command = new EditResourceCommand();
                // The command normally gets its station and document from the browser selection.
                // Here its private ResourceInstance and FactoryDocument properties are set by
                // reflection instead.
                foreach (var property in new[] { ("ResourceInstance", (object)a), ("FactoryDocument", factoryDoc) })
                    typeof(EditResourceCommand).GetProperty(property.Item1, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(command, property.Item2);
                // The private editor_SelectionAdded handler is hooked to the editor's
                // SelectionAdded event by hand, so it filters picks during GetSelection.
                doc.Editor.SelectionAdded += (SelectionAddedEventHandler)Delegate.CreateDelegate(typeof(SelectionAddedEventHandler), command, "editor_SelectionAdded");
                CommandLine.Enqueue(Picked(own, a.BasePointId.Id, b.BasePointId.Id, b.Representation2DData.ObjectIds.First(), free), "");
                // Of the five picks, A's base point, B's base point and B's geometry are dropped.
                // Only A's own entity and the free point remain.
                Assert.Equal(new[] { own, free }, doc.Editor.GetSelection(new PromptSelectionOptions()).Value.GetObjectIds());

                var select = typeof(EditResourceCommand).GetMethod("SelectConnectionPoint", BindingFlags.NonPublic | BindingFlags.Instance);
                Func<ObjectId[], (object, object)> connectionPoint = ids =>
                {
                    // The second element of args receives the method's out parameter, the chosen
                    // point, and the return value is the prompt status.
                    var args = new object[] { ids.ToList(), null };
                    return (select.Invoke(command, args), args[1]);
                };
                // Four answers feed the four calls below, one each: Enter, Enter, "1,1" and a
                // cancel.
                CommandLine.Enqueue("", "", "1,1", null);
                // When Enter is pressed with entities given, the result is their centre. Here
                // (0,0) and (4,2) give (2,1), reported with status None.
                Assert.Equal((PromptStatus.None, (object)new Point3d(2, 1, 0)), connectionPoint(new[] { own, free }));
                // When Enter is pressed with no entities, there is no centre to take, so the point
                // stays null.
                Assert.Equal((PromptStatus.None, (object)null), connectionPoint(new ObjectId[0]));
                // A typed point is returned as is with status OK.
                Assert.Equal((PromptStatus.OK, (object)new Point3d(1, 1, 0)), connectionPoint(new ObjectId[0]));
                // A cancelled prompt returns no point, even though an entity was given.
                Assert.Equal((PromptStatus.Cancel, (object)null), connectionPoint(new[] { own }));
            });
        }

        /// <summary>FACT_DeleteStation and FACT_DeleteProduct refuse what a job uses (the palettes they first reach are made at the
        /// start, which stops under Mono); FACT_API's validator finds a station of the active drawing by its name.</summary>
        [Fact]
        public void AStationOrProductAJobUsesIsReferencedAndTheValidatorFindsAStationByItsExactName()
        {
            InNewDrawing((doc, factoryDoc) =>
            {
                var container = factoryDoc.ResourceService.FactoryModel.ModelsContainer;
                // A and B are used by the job's two operations, and C by nothing, which is why the
                // expected flags below are true, true and false.
                ResourceInstance a = Station(factoryDoc, "A", 0, 0), b = Station(factoryDoc, "B", 3, 4), c = Station(factoryDoc, "C", 3, 0);
                var product = new ProductInstance(container, "Frame", false, null);
                var job = new OperationInstance(container, "J");
                // The Bolt input part has Frame as its parent product. Frame is therefore
                // referenced through the job's part path even though no operation names it
                // directly.
                job.AddInputPart(new ProductInstance(container, "Bolt", false, product));
                var first = job.CreateRootOperation("JA");
                first.PrimaryResourceInstance = a;
                first.ConnectTo("JB", false).EndOperationInstance.PrimaryResourceInstance = b;
                var roots = container.RootOperationInstances;
                Assert.Equal(new[] { true, true, false }, new[] { a, b, c }.Select(s => ResourceDeleteCommand.IsResourceReferencedByOperation(s, roots)));
                // Both overloads are checked: one takes the product and the root instances, the
                // other takes the product's ObjectId and the operation roots. They agree here.
                Assert.True(DeleteProductPartCommand.IsProductReferencedByPartPath(product, roots));
                Assert.True(DeleteProductPartCommand.IsProductReferencedByPartPath(product.ObjectId, container.OperationRoots));
                // Plate is created in the same container but is not linked to any job, so neither
                // overload finds a reference to it.
                var other = new ProductInstance(container, "Plate", false, null);
                Assert.False(DeleteProductPartCommand.IsProductReferencedByPartPath(other, roots));
                Assert.False(DeleteProductPartCommand.IsProductReferencedByPartPath(other.ObjectId, container.OperationRoots));

                // The validator looks in the active drawing, so the new drawing must be the MDI
                // active document first.
                Assert.Equal(doc, Application.DocumentManager.MdiActiveDocument);
                // The match is exact: "B" is found, while "b" and the empty string are not.
                Assert.Equal(new[] { true, false, false }, new[] { "B", "b", "" }.Select(ResourceValidator.HasStation));
            });
        }

        /// <summary>FACT_DeleteStation's own steps (its palette is made at the start, which stops under Mono): erasing an unused station's
        /// base point takes the station out at once (part 002's erase handler), and its parent, still known, then removes nothing more.</summary>
        [Fact]
        public void DeletingAnUnusedStationErasesItsBasePointAndItOnceAndKeepsTheOthers()
        {
            InNewDrawing((doc, factoryDoc) =>
            {
                var container = factoryDoc.ResourceService.FactoryModel.ModelsContainer;
                // Stations S0, S3 and S6 are placed at x = 0, 3 and 6. Only S0 is given to a job,
                // which leaves S3 unused.
                var stations = new[] { 0, 3, 6 }.Select(x => Station(factoryDoc, "S" + x, x, 0)).ToList();
                new OperationInstance(container, "J").CreateRootOperation("JA").PrimaryResourceInstance = stations[0];
                var deletes = 0;
                // The handler counts container modifications whose code is Delete. The assertion
                // at the end expects exactly one.
                container.ResourceInstanceContainerModified += (s, e) => deletes += e.ChangeCode == ModifyCode.Delete ? 1 : 0;
                var unused = stations[1];
                Assert.False(ResourceDeleteCommand.IsResourceReferencedByOperation(unused, container.RootOperationInstances));
                var basePointId = ResourceService.GetBasePointId(unused.Representation2DData).Value;
                // The station's geometry is its one representation entity other than the base
                // point. It is used below to check that the geometry no longer leads to a station.
                var geometry = unused.Representation2DData.ObjectIds.Single(id => id != basePointId.Id);
                // The base point is erased and the station removed from its parent in one
                // transaction that is then committed. These are the same steps the delete command
                // takes.
                using (var tr = doc.Database.TransactionManager.StartTransaction())
                {
                    ((Autodesk.Factory.AutoCAD.Models.BasePoint)basePointId.GetObject(OpenMode.ForWrite)).Erase();
                    unused.ParentInstance.RemoveChild(unused);
                    tr.Commit();
                }
                Assert.True(basePointId.IsErased && unused.ObjectId.IsErased);
                Assert.Null(DwgResourceUtilities.GetResourceInstanceFromGeometryId(container, geometry));
                // Only S3 has gone, and S0 and S6 remain in their order as the root's children.
                Assert.Equal(new[] { stations[0], stations[2] }, container.RootResourceInstance.ChildInstances);
                Assert.Equal(1, deletes);
            });
        }

        /// <summary>FACT_CREATEPROCESSMODEL writes the active drawing's model, through the data-model handler, as the layout data file it
        /// starts the process-analysis program (stubs/ProcessAnalysis) with; with no program named it writes nothing.</summary>
        [Fact]
        public void CreateProcessModelWritesTheDrawingsModelForTheProgramNamedAndNothingWithoutOne()
        {
            // The data file has a fixed name in the temp folder. Any copy already there is read
            // into memory first so it can be restored afterwards.
            var dataFile = Path.Combine(Path.GetTempPath(), "Drawing.LayoutData");
            var saved = File.Exists(dataFile) ? File.ReadAllBytes(dataFile) : null;
            try
            {
                PlacingTests.WithDataModelHandler(() => InNewDrawing((doc, factoryDoc) =>
                {
                    using (var tr = doc.Database.TransactionManager.StartTransaction())
                    {
                        // A layer named "Machines" gives the written model a name that the checks
                        // below can look for in both the file and the program's output.
                        var layer = new LayerTableRecord { Name = "Machines" };
                        ((LayerTable)tr.GetObject(doc.Database.LayerTableId, OpenMode.ForWrite)).Add(layer);
                        tr.AddNewlyCreatedDBObject(layer, true);
                        tr.Commit();
                    }
                    // The file is deleted first so its absence below shows that nothing was
                    // written when no program is set.
                    File.Delete(dataFile);
                    ProgramsTests.WithProgram("ProcessAnalysis", null, () => Run(new CreateProcessAnalysisModelCommand(), factoryDoc));
                    Assert.False(File.Exists(dataFile));

                    // With the program path set, the command writes the model. The file is read
                    // back with XmlSerializer as LayoutData, and its factory layer list must
                    // include Machines.
                    ProgramsTests.WithProgram("ProcessAnalysis", ProgramsTests.BesideTests("ProcessAnalysis.exe"), () => Run(new CreateProcessAnalysisModelCommand(), factoryDoc));
                    using (var reader = new StreamReader(dataFile))
                        Assert.Contains("Machines", ((Autodesk.Factory.DataManagement.LayoutData)new System.Xml.Serialization.XmlSerializer(typeof(Autodesk.Factory.DataManagement.LayoutData))
                            .Deserialize(reader)).Model.LayoutDomain.FactoryLayerList.Select(l => l.LayerName));
                    // The program is started on the file with "--model" and redirected output.
                    // Finding Machines in that output shows it read the same model.
                    var analysis = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(ProgramsTests.BesideTests("ProcessAnalysis.exe"),
                        "--model \"" + dataFile + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
                    Assert.Contains("Machines", analysis.StandardOutput.ReadToEnd());
                }));
            }
            finally
            {
                // A file that existed before is written back byte for byte; one that didn't is
                // deleted.
                if (saved == null) File.Delete(dataFile); else File.WriteAllBytes(dataFile, saved);
            }
        }
    }
}
