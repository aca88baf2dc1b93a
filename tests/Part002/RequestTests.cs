/*
 * Runs three factory requests against a new document each time: making a station from pre-selected
 * points, defining products, and building jobs by picking stations in turn. Each test adds a
 * document, wraps it with FactoryDocument.Add, and queues command-line replies with
 * CommandLine.Enqueue so the requests' prompts are answered without a user. It then runs the
 * request and checks names, counters and the model container. The finally block closes and
 * discards the document, so nothing drawn carries over to the next test.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Core.Objects;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Requests;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.DwgUtils;
using Autodesk.Factory.Models;
using CadHost;
using Xunit;
using static Drawing;
using Texts = Autodesk.Factory.AutoCAD.Addin.Properties.Resources;

namespace Tests.Part002
{
    /// <summary>The requests under FACT_CreateStation, FACT_DefineProduct and FACT_CreateRouting, with the names those commands hand them.</summary>
    public class RequestTests
    {
        [Fact]
        public void AStationIsMadeOfTheSelectedEntitiesWithItsPointAtTheirCentreOnEnterAndDroppedOnCancel()
        {
            var doc = Application.DocumentManager.Add(null);
            try
            {
                var factoryDoc = FactoryDocument.Add(doc);
                var a = Append(doc.Database, new DBPoint(new Point3d(2, 0, 0)));
                var b = Append(doc.Database, new DBPoint(new Point3d(4, 2, 0)));
                // The implied selection makes a and b the pre-picked entities, which Execute takes
                // up as request.SelectedEntities.
                doc.Editor.SetImpliedSelection(new[] { a, b });
                // cleared counts calls of the callback given to the constructor, and added counts
                // calls of the one given to SetConnectionPoint. The tuples asserted later check
                // how often each one ran.
                int cleared = 0, added = 0;
                var request = new CreateResourceRequest(d => cleared++, Texts.Station, Texts.StationCreateFailed, Texts.StationCreateFailedDetailLockedLayer, Texts.SelectConnector_Prompt);
                request.Execute(factoryDoc);
                var ids = new List<ObjectId>();
                // index goes in by ref. The second CreateResourceInstance call below reuses the
                // same local and yields "Station 2", so each call advances it.
                var index = factoryDoc.StationIndex;
                var station = request.CreateResourceInstance(ids, ref index);
                request.ProcessSelection(request.SelectedEntities, ids, station, request.HasStations);
                // The centre taken on Enter is a world point already: a user coordinate system leaves it where it is.
                doc.Editor.CurrentUserCoordinateSystem = Matrix3d.Displacement(new Vector3d(10, 0, 0));
                // An empty reply is Enter, which keeps the centre of the selection: points (2,0,0)
                // and (4,2,0) give (3,1,0).
                CommandLine.Enqueue("");
                request.SetConnectionPoint(station, ids, request.HasStations, index, () => added++);
                Assert.Equal("Station 1", station.DisplayName);
                Assert.Equal(new Point3d(3, 1, 0), station.BasePoint);
                // The base point entity is part of the representation, so it is filtered out. The
                // rest are ordered by handle so the comparison does not rest on the order the
                // representation lists them.
                Assert.Equal(new[] { a, b }, station.Representation2DData.ObjectIds.Where(id => id != station.BasePointId.Id).OrderBy(id => id.Handle.Value));
                // (2, 1, 0): the station counter moved past Station 1, the connection point
                // callback ran once, and the constructor's callback has not run.
                Assert.Equal((2, 1, 0), (factoryDoc.StationIndex, added, cleared));
                var root = factoryDoc.ResourceService.FactoryModel.ModelsContainer.RootResourceInstance;
                // The second station has no entities, and no reply is queued for its prompt.
                var second = request.CreateResourceInstance(new List<ObjectId>(), ref index);
                Assert.Equal("Station 2", second.DisplayName);
                // With nothing queued, the prompt ends without a point. The asserts below expect
                // the station to stay out of the root's children, cleared to rise to 1, and added
                // and StationIndex to stay unchanged.
                request.SetConnectionPoint(second, new List<ObjectId>(), true, index, () => added++);
                Assert.Equal(new[] { station }, root.ChildInstances);
                Assert.Equal((2, 1, 1), (factoryDoc.StationIndex, added, cleared));
            }
            finally { doc.CloseAndDiscard(); }
        }

        [Fact]
        public void ProductsDefinedTakeTheNextFreeNameAndRefreshTheProperties()
        {
            var doc = Application.DocumentManager.Add(null);
            try
            {
                var factoryDoc = FactoryDocument.Add(doc);
                var refreshed = new List<RefreshOptions>();
                // Collects the RefreshOptions of each refresh raised while the products are
                // defined.
                FactoryApplication.DocumentManager.FactoryDocumentNeedsRefresh += (s, e) => refreshed.Add(e.Options);
                // Each Execute defines one product root and names it with the next free number.
                new DefineProductPartRequest(new SelectedProductData(), Texts.DefaultProductName).Execute(factoryDoc);
                new DefineProductPartRequest(new SelectedProductData(), Texts.DefaultProductName).Execute(factoryDoc);
                var container = factoryDoc.ResourceService.FactoryModel.ModelsContainer;
                Assert.Equal(new[] { "Product 1", "Product 2" }, container.ProductRoots.Select(id => new ProductInstance(container, id).DisplayName));
                Assert.Equal(new[] { RefreshOptions.Properties, RefreshOptions.Properties }, refreshed.ToArray());
                // 3 is the next free number once "Product 1" and "Product 2" exist.
                Assert.Equal(3, factoryDoc.ProductIndex);
            }
            finally { doc.CloseAndDiscard(); }
        }

        [Fact]
        public void APartPathRunsAsAJobThroughTheStationsPickedInTurn()
        {
            var doc = Application.DocumentManager.Add(null);
            try
            {
                var factoryDoc = FactoryDocument.Add(doc);
                var service = factoryDoc.ResourceService;
                // Two stations, at x = 0 and x = 10. Each is made of one point with its base point
                // on that point and is named "S0" or "S10".
                var stations = new[] { 0, 10 }.Select(x => service.CreateResourceInstance(new Autodesk.Factory.AutoCAD.Core.DwgResources.DwgResourceEntityArgs(doc.Database,
                    new[] { Append(doc.Database, new DBPoint(new Point3d(x, 0, 0))) }, new Point3d(x, 0, 0)), "S" + x)).ToList();
                new DefineProductPartRequest(new SelectedProductData(), Texts.DefaultProductName).Execute(factoryDoc);
                var container = service.FactoryModel.ModelsContainer;
                var part = new ProductInstance(container, container.ProductRoots[0]);
                var args = new CreatePartPathRequestArgs { CreatePartPath_Job = Texts.CreatePartPath_Job, DefaultOperationName = Texts.DefaultOperationName };
                // A new request is built for every run. Its entity picker reads a pick from the
                // editor and maps the picked id back to the station that owns that geometry. The
                // other two delegates return null and default, so those steps produce nothing.
                void Request() =>
                    new CreatePartPathRequest(args, part, op => "Station", (Autodesk.AutoCAD.EditorInput.Editor ed, string prompt, bool keys, bool reuse, out Autodesk.AutoCAD.EditorInput.PromptEntityResult result) =>
                        {
                            result = ed.GetEntity(prompt);
                            return Autodesk.Factory.AutoCAD.Core.DwgResources.DwgResourceUtilities.GetResourceInstanceFromGeometryId(container, result.ObjectId);
                        }, (d, path) => null, (Autodesk.AutoCAD.EditorInput.Editor ed, IList<Autodesk.Factory.AutoCAD.DatabaseServices.ObjectId<Autodesk.Factory.AutoCAD.Models.Operation>> from, out Autodesk.AutoCAD.EditorInput.PromptEntityResult result) => { result = null; return default; })
                        .Execute(factoryDoc);
                // Each of the two runs should make one job with one operation per picked station.
                for (int run = 0; run < 2; run++)
                {
                    // For each station, queues the hex handle of its first entity other than the
                    // base point, in station order, as the reply to each pick.
                    CommandLine.Enqueue(stations.Select(st => st.Representation2DData.ObjectIds.First(id => id != st.BasePointId.Id).Handle.Value.ToString("X")).ToArray());
                    Request();
                }
                // A preset station with the first prompt cancelled makes no job.
                args.Station = stations[0];
                CommandLine.Enqueue(new string[] { null });
                Request();
                var jobs = container.OperationRoots.Select(id => new OperationInstance(id)).ToList();
                // Only the first two runs made jobs; the cancelled third run added none.
                Assert.Equal(new[] { "Job 1", "Job 2" }, jobs.Select(job => job.DisplayName));
                // Operation numbers run on across jobs: two per job gives 1 to 4.
                Assert.Equal(new[] { "Operation 1", "Operation 2", "Operation 3", "Operation 4" }, jobs.SelectMany(job => job.Operations).Select(op => op.DisplayName));
                // Each job's operations use S0 and then S10, the order they were picked in.
                Assert.All(jobs, job => Assert.Equal(stations, job.Operations.Select(op => op.PrimaryResourceInstance)));
                // The first operation of a job is linked to the operation that follows it.
                Assert.NotNull(jobs[0].Operations.First().NextOperation);
            }
            finally { doc.CloseAndDiscard(); }
        }
    }
}
