/*
 * Tests ProcessStation records in an in-memory AutoCAD Database, using the New, Open and Throws
 * helpers from Part004. Each test creates records in a committed transaction and keeps only their
 * ObjectIds. It then reopens them by id in later transactions to check three things: that values
 * survive a commit, that an abort discards edits, and that open mode is enforced.
 */
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Models;
using Xunit;
using static Part004;

public class ProcessStationTests
{
    [Fact]
    public void KeepsValuesChildrenTasksSchedulesAndTravelTimes()
    {
        // Builds a default drawing that is not tied to any open document, so the tests need no
        // editor session.
        var db = new Database(true, true);
        ObjectId id, childId, taskId;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var station = New<ProcessStation>(tr, db, "FactProcessStation");
            var child = New<ProcessStation>(tr, db, "FactProcessStation");
            var task = New<ProcessTask>(tr, db, "FactProcessTask");
            (id, childId, taskId) = (station.ObjectId, child.ObjectId, task.ObjectId);
            station.SetupCostRate = 2.5;
            station.Category = OperationCategory.Inspection;
            station.IsOn = true;
            station.AddChild(child);
            station.AddTask(task);
            station.AddSourceSchedule(1, 10);
            station.AddSourceSchedule(2, 20);
            Assert.True(station.RemoveSourceSchedule(0));
            Assert.False(station.RemoveSourceSchedule(5));
            station.AddOperatorTravelTimeCell(1, 2, 7);
            tr.Commit();
        }
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var station = Open<ProcessStation>(tr, id);
            Assert.Equal(2.5, station.SetupCostRate);
            Assert.Equal(OperationCategory.Inspection, station.Category);
            Assert.True(station.IsOn);
            // Resolving the child through Children inside the same transaction yields the very
            // instance that opening childId returns.
            Assert.Same(Open<ProcessStation>(tr, childId), station.Children.Single().GetObject(OpenMode.ForRead));
            Assert.Equal(taskId, station.Tasks.Single().Id);
            Assert.Equal(new[] { 2f }, station.SourceScheduleTimes);
            Assert.Equal(20f, station.GetSourceScheduleQuantity(0));
            Assert.Equal(7f, station.GetOperatorTravelTimeCell(1, 2));
            Assert.Equal(3, station.GetOperationCountOfOperator());
        }
    }

    [Fact]
    public void AbortRestoresTheRecord()
    {
        var db = new Database(true, true);
        ObjectId id;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var station = New<ProcessStation>(tr, db, "FactProcessStation");
            id = station.ObjectId;
            station.PosX = 1;
            station.AddSourceSchedule(1, 1);
            tr.Commit();
        }
        using (var tr = db.TransactionManager.StartTransaction())
        {
            // Opened for write so the edits below are allowed; the abort must undo every one of
            // them.
            var station = Open<ProcessStation>(tr, id, OpenMode.ForWrite);
            station.PosX = 5;
            station.AddChild(New<ProcessStation>(tr, db, "FactProcessStation"));
            station.SetSourceSchedule(0, 3, 3);
            station.Entities = new[] { db.CurrentSpaceId };
            tr.Abort();
        }
        using (var tr = db.TransactionManager.StartTransaction())
        {
            // Only the committed state is expected: PosX 1, no children or entities, and the
            // schedule time 1 rather than 3.
            var station = Open<ProcessStation>(tr, id);
            Assert.Equal(1, station.PosX);
            Assert.Empty(station.Children);
            Assert.Empty(station.Entities);
            Assert.Equal(new[] { 1f }, station.SourceScheduleTimes);
        }
    }

    [Fact]
    public void WrongOpenModeThrows()
    {
        var db = new Database(true, true);
        ObjectId id, childId;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            (id, childId) = (New<ProcessStation>(tr, db, "FactProcessStation").ObjectId, New<ProcessStation>(tr, db, "FactProcessStation").ObjectId);
            tr.Commit();
        }
        // Holds the station reference after its transaction ends, to test access to a closed
        // object.
        ProcessStation closed;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var station = closed = Open<ProcessStation>(tr, id);
            Throws(ErrorStatus.NotOpenForWrite, () => station.SizeX = 1);
            var child = Open<ProcessStation>(tr, childId);
            // The station becomes writable, yet AddChild is still expected to fail while the child
            // stays open only for reading.
            station.UpgradeOpen();
            Throws(ErrorStatus.NotOpenForWrite, () => station.AddChild(child));
            tr.Commit();
        }
        // After the transaction ends, even reading a property is expected to fail.
        Throws(ErrorStatus.NotOpenForRead, () => _ = closed.SizeX);
    }
}
