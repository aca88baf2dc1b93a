/*
 * Checks Operation's NextOperation and InputProduct values. Values set in a committed transaction
 * read back, and input quantities added one at a time add up. A change on a read-only operation
 * throws NotOpenForWrite. A write after UpgradeOpen is lost when the transaction is not committed.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Models;
using Xunit;
using static Part004;

public class OperationTests
{
    [Fact]
    public void NextOperationAndInputProductChangeOnlyInAWritableOperation()
    {
        var db = new Database(true, true);
        ObjectId id;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var op = New<Operation>(tr, db, "FactOperation");
            id = op.ObjectId;
            op.NextOperation.PathMode = ConnectionMode.ExplicitPath;
            op.NextOperation.Speed = 2;
            op.InputProduct.BatchSize = 4;
            op.AddInputProduct(3);
            // The quantities add up: 3 + 2 gives the 5 checked later.
            op.AddInputProduct(2);
            tr.Commit();
        }
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var op = Open<Operation>(tr, id);
            var next = op.NextOperation;
            Assert.Equal(ConnectionMode.ExplicitPath, next.PathMode);
            Assert.Equal(2, next.Speed);
            Assert.Equal(4, op.InputProduct.BatchSize);
            Assert.Equal(5, op.InputProduct.Quantity);
            // next was taken while the operation was open for reading, so setting Speed throws.
            Throws(ErrorStatus.NotOpenForWrite, () => next.Speed = 9);
            op.UpgradeOpen();
            // UpgradeOpen allows the write, but the transaction is disposed without Commit, so
            // LoadTime reads 0 afterwards.
            op.NextOperation.LoadTime = 6;
        }
        using (var tr = db.TransactionManager.StartTransaction())
            Assert.Equal(0, Open<Operation>(tr, id).NextOperation.LoadTime);
    }
}
