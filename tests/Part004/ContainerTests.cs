/*
 * Checks the root lists of Container. Stations, operations and products added as roots resolve
 * back to the same objects. Initialize empties the lists. Adding a connection that is open only
 * for reading throws NotOpenForWrite and adds nothing.
 */
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Models;
using Xunit;
using static Part004;

public class ContainerTests
{
    [Fact]
    public void RootsResolveToTheirObjectsAndInitializeClearsThem()
    {
        var db = new Database(true, true);
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var container = New<Container>(tr, db, "FactContainer");
            var station = New<ProcessStation>(tr, db, "FactProcessStation");
            var operation = New<ProcessOperation>(tr, db, "FactProcessOperation");
            container.AddProcessStationRoot(station);
            container.AddProcessOperationRoot(operation);
            container.AddProductRoot(New<Product>(tr, db, "FactProduct"));
            // GetObject on the stored root hands back the very instance that was added, not a new
            // wrapper.
            Assert.Same(station, container.ProcessStationRoots.Single().GetObject(OpenMode.ForRead));
            Assert.Equal(operation.ObjectId, container.ProcessOperationRoots.Single().Id);
            Assert.Single(container.ProductRoots);
            // Initialize empties the root lists, as the next two asserts check for stations and
            // products.
            container.Initialize();
            Assert.Empty(container.ProcessStationRoots);
            Assert.Empty(container.ProductRoots);
            tr.Commit();
        }
    }

    [Fact]
    public void AddingAReadOnlyItemThrows()
    {
        var db = new Database(true, true);
        ObjectId taskId;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            // The connection is created and committed in a transaction of its own, so the next
            // transaction can open it only for reading.
            taskId = New<ProcessStationConnection>(tr, db, "FactProcessStationConnection").ObjectId;
            tr.Commit();
        }
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var container = New<Container>(tr, db, "FactContainer");
            // Open defaults to ForRead, so the item being added is read-only and the add is
            // expected to throw NotOpenForWrite.
            Throws(ErrorStatus.NotOpenForWrite, () => container.AddProcessStationConnectionRoot(Open<ProcessStationConnection>(tr, taskId)));
            // The failed add leaves the list empty.
            Assert.Empty(container.ProcessStationConnectionRoots);
        }
    }
}
