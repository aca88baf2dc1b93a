/*
 * Tests the factory data model on a FactoryDatabase built over a new Database. It covers finding a
 * station from its geometry and removing it, inserting a linked operation between two others,
 * connection intensity after analysis, and explicit paths between stations. The helpers Line and
 * Station make one point per station, each in its own committed transaction, with the base point
 * one unit above it.
 */
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Core;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.Models;
using Xunit;

public class DataModelTests
{
    /// <summary>
    /// Appends one DBPoint at (x,0,0) in a transaction of its own, commits it, and returns the new
    /// id.
    /// </summary>
    static ObjectId Line(Database db, double x)
    {
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var line = new DBPoint(new Point3d(x, 0, 0));
            var id = ((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(line);
            tr.AddNewlyCreatedDBObject(line, true);
            tr.Commit();
            return id;
        }
    }

    /// <summary>
    /// A station made of one point at (x,0,0), with its base point at (x,1,0) and the name "S" + x.
    /// </summary>
    static ResourceInstance Station(FactoryDatabase fdb, double x) =>
        fdb.ResourceService.CreateResourceInstance(new DwgResourceEntityArgs(fdb.NativeDatabase, new[] { Line(fdb.NativeDatabase, x) }, new Point3d(x, 1, 0)), "S" + x);

    [Fact]
    public void AStationIsFoundFromItsGeometryAndRemovingItUnmarksThem()
    {
        var fdb = new FactoryDatabase(new Database(true, true));
        var station = Station(fdb, 5);
        var container = fdb.ResourceService.FactoryModel.ModelsContainer;
        // The last representation id is used, and the base point is checked separately below.
        var entity = station.Representation2DData.ObjectIds.Last();
        Assert.Equal(station, DwgResourceUtilities.GetResourceInstanceFromGeometryId(container, entity));
        Assert.Equal(new Point3d(5, 1, 0), station.BasePoint);
        var basePoint = station.BasePointId;
        Assert.Equal(station, DwgResourceUtilities.GetResourceInstanceFromGeometryId(container, basePoint.Id));
        fdb.ResourceService.RemoveResourceInstance(station);
        // Removing the station is expected to unmark its geometry, erase its base point and detach
        // it from the root.
        Assert.False(entity.IsResourceGeometry());
        Assert.True(basePoint.IsErased);
        Assert.Empty(container.RootResourceInstance.ChildInstances);
    }

    [Fact]
    public void LinkingFromALinkedOperationPutsTheNewOneBetween()
    {
        var fdb = new FactoryDatabase(new Database(true, true));
        var container = fdb.ResourceService.FactoryModel.ModelsContainer;
        var job = new OperationInstance(container, "Job");
        var first = job.CreateRootOperation("A");
        // C is linked from A first.
        first.ConnectTo("C", false);
        // Linking B from A, which already links to C, puts B between A and C.
        var added = first.ConnectTo("B", false).EndOperationInstance;
        // The list follows link order, Job A B C, even though C was made before B.
        Assert.Equal(new[] { "Job", "A", "B", "C" }, container.OperationInstanceList.Select(o => o.DisplayName));
        // The last operation is C, and its incoming link starts at B.
        Assert.Equal(added, job.Operations.Last().PreviousOperation.StartOperationInstance);
        Assert.Null(first.PreviousOperation);
    }

    [Fact]
    public void IntensityIsThePartsOfAllAnalysedJobsBetweenTwoStations()
    {
        var fdb = new FactoryDatabase(new Database(true, true));
        var container = fdb.ResourceService.FactoryModel.ModelsContainer;
        ResourceInstance a = Station(fdb, 0), b = Station(fdb, 10), c = Station(fdb, 20);
        // Builds a job with the given part quantity and one chained operation per station, each
        // using that station in order.
        OperationInstance Job(double parts, params ResourceInstance[] stations)
        {
            var job = new OperationInstance(container, "J" + parts);
            job.ObjectId.UseForWrite(op => op.InputProduct.Quantity = parts);
            var op1 = job.CreateRootOperation("1");
            op1.PrimaryResourceInstance = stations[0];
            foreach (var s in stations.Skip(1))
                (op1 = op1.ConnectTo("n", false).EndOperationInstance).PrimaryResourceInstance = s;
            return job;
        }
        // Job "J3" runs a then b with 3 parts, and "J2" runs a, b, c with 2 parts.
        var abJob = Job(3, a, b);
        Job(2, a, b, c);
        fdb.AnalysisEngine.AddJobs(container.OperationRoots);
        fdb.AnalysisEngine.Analyze();
        var ab = abJob.Operations.First().ObjectId;
        // Both jobs use the a-to-b link, so its intensity is 3 + 2 = 5.
        Assert.Equal(5.0, fdb.AnalysisEngine.ConnectionIntensity(ab, false));
        // The last "n" operation is J2's stop at c, so this is the b-to-c link. With true as the
        // second argument the test expects 0.4.
        Assert.Equal(0.4, fdb.AnalysisEngine.ConnectionIntensity(container.OperationInstanceList.Last(o => o.DisplayName == "n").PreviousOperation.OwnerOperation, true));
    }

    [Fact]
    public void AnExplicitPathRunsBetweenTheStationsAndIsErasedWhenNoLinkUsesIt()
    {
        var fdb = new FactoryDatabase(new Database(true, true));
        var container = fdb.ResourceService.FactoryModel.ModelsContainer;
        var first = new OperationInstance(container, "Job").CreateRootOperation("A");
        first.PrimaryResourceInstance = Station(fdb, 0);
        var link = first.ConnectTo("B", false);
        link.EndOperationInstance.PrimaryResourceInstance = Station(fdb, 10);
        // The path's second vertex is the end station's base point, (10,1,0).
        var path = ExplicitPathUtil.CreateExplicitPathLine(fdb.NativeDatabase, link);
        Assert.Equal(new Point3d(10, 1, 0), path.Use(pl => pl.GetPoint3dAt(1)));
        Assert.True(path.Use(pl => ExplicitPathUtil.IsExplicitPath(pl)));
        Assert.Equal(ConnectionPathMode.ExplicitPath, first.NextOperation.ConnectionPathMode);
        Assert.Equal(new[] { first.ObjectId }, OperationUtils.GetExplicitPathReferences(container, path));
        // With true, converting the only link that uses the path erases it, and the link goes back
        // to Direct mode.
        OperationUtils.ConvertToDirectPath(container, first.ObjectId, true);
        Assert.True(path.IsErased);
        Assert.Equal(ConnectionPathMode.Direct, first.NextOperation.ConnectionPathMode);
    }
}
