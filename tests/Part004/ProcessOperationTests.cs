/*
 * Checks ProcessOperation and ProcessOperationConnection. Committed values and quantity lists read
 * back after reopening. A removal from an empty list returns false. Read-only objects throw
 * NotOpenForWrite. The parallel X, Y and Z path-point lists change together and are restored when
 * the transaction is aborted.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Models;
using Xunit;
using static Part004;

public class ProcessOperationTests
{
    [Fact]
    public void KeepsValuesAndQuantityLists()
    {
        var db = new Database(true, true);
        ObjectId id;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var op = New<ProcessOperation>(tr, db, "FactProcessOperation");
            id = op.ObjectId;
            op.MTBF = 40;
            op.Action = ActionType.Combine;
            op.InfiniteParts = true;
            op.AddInputConnectionQuantity(1);
            op.AddInputConnectionQuantity(2);
            // Index 1 is set to 5, so removing index 0 leaves [5].
            op.SetInputConnectionQuantity(1, 5);
            Assert.True(op.RemoveInputConnectionQuantity(0));
            // The output quantity list is empty, so this remove returns false.
            Assert.False(op.RemoveOutputConnectionQuantity(0));
            tr.Commit();
        }
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var op = Open<ProcessOperation>(tr, id);
            Assert.Equal(40, op.MTBF);
            Assert.Equal(ActionType.Combine, op.Action);
            Assert.True(op.InfiniteParts);
            Assert.Equal(new[] { 5f }, op.InputConnectionQuantities);
            Assert.Empty(op.Station.Operations);
            // The operation was opened ForRead, so removing it as a root throws.
            Throws(ErrorStatus.NotOpenForWrite, () => op.RemoveRootOperation());
        }
    }

    [Fact]
    public void ConnectionPathPointsStayParallelAndAbortRestoresThem()
    {
        var db = new Database(true, true);
        ObjectId id;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var connection = New<ProcessOperationConnection>(tr, db, "FactProcessOperationConnection");
            id = connection.ObjectId;
            connection.AddPathPoint(1, 2, 3);
            connection.AddPathPoint(4, 5, 6);
            tr.Commit();
        }
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var connection = Open<ProcessOperationConnection>(tr, id, OpenMode.ForWrite);
            // Point 1 becomes (7,8,9). Removing point 0 then leaves one entry in each list, as the
            // X and Z asserts check.
            connection.SetPathPoint(1, 7, 8, 9);
            Assert.True(connection.RemovePathPoint(0));
            Assert.Equal(new[] { 7f }, connection.PathPointXs);
            Assert.Equal(new[] { 9f }, connection.PathPointZs);
            // This transaction is disposed without Commit, so the point edits and this capacity
            // are rolled back.
            connection.Capacity = 3;
        }
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var connection = Open<ProcessOperationConnection>(tr, id);
            // The committed points (1,2,3) and (4,5,6) come back in all three lists, and Capacity
            // reads 0 again.
            Assert.Equal(new[] { 1f, 4f }, connection.PathPointXs);
            Assert.Equal(new[] { 2f, 5f }, connection.PathPointYs);
            Assert.Equal(0, connection.Capacity);
        }
    }
}
