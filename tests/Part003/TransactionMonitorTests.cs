/*
 * Checks which events TransactionMonitor raises for a committed outer transaction that holds an
 * uncommitted inner one. Each handler appends a tag to a log, and the ended handler also records
 * how many transactions are still active. The expected log shows an abort for the inner
 * transaction only and the end events for the outer commit.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.DatabaseExtension;
using Xunit;

public class TransactionMonitorTests
{
    [Fact]
    public void ReportsStartCommitAndAbortOfRealTransactions()
    {
        var db = new Database(true, true);
        var log = new List<string>();
        using (var monitor = new TransactionMonitor(db))
        {
            monitor.TransactionStarted += (s, e) => log.Add("start");
            monitor.TransactionAborted += (s, e) => log.Add("abort");
            monitor.TransactionEndCalledOnOutermostTransaction += (s, e) => log.Add("ending");
            monitor.TransactionEnded += (s, e) => log.Add("ended" + db.TransactionManager.NumberOfActiveTransactions);
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                var id = space.AppendEntity(new DBPoint(new Point3d(1, 2, 3)));
                // The inner transaction is disposed without Commit, so it is aborted and its move
                // to (9,9,9) is rolled back.
                using (var inner = db.TransactionManager.StartTransaction())
                    ((DBPoint)inner.GetObject(id, OpenMode.ForWrite)).Position = new Point3d(9, 9, 9);
                // The outer transaction sees the original position because the inner change was
                // undone.
                Assert.Equal(new Point3d(1, 2, 3), ((DBPoint)tr.GetObject(id, OpenMode.ForRead)).Position);
                tr.Commit();
            }
        }
        // Expected order: outer start, inner start, inner abort, then "ending" and "ended" at the
        // outer commit, with no transaction left active by then.
        Assert.Equal(new[] { "start", "start", "abort", "ending", "ended0" }, log);
    }
}
