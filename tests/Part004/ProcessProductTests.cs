/*
 * Checks that a ProcessProduct's child references can be listed and read after the transaction
 * that made them has been committed. The product holds one ProcessProductRef with quantity 3, and
 * its Items list yields that ref's id. Use then reads its quantity.
 */
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;
using Xunit;
using static Part004;

public class ProcessProductTests
{
    [Fact]
    public void ProductRefsAreListedOutsideATransaction()
    {
        var db = new Database(true, true);
        ProcessProduct product;
        ObjectId refId;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            product = New<ProcessProduct>(tr, db, "FactProcessProduct");
            var productRef = New<ProcessProductRef>(tr, db, "FactProcessProductRef");
            refId = productRef.ObjectId;
            productRef.Quantity = 3;
            product.Children.Add(productRef);
            tr.Commit();
        }
        // This runs after the transaction is disposed, and Items still lists the ref.
        var item = product.Children.Items.Single();
        Assert.Equal(refId, item.Id);
        // Use opens the ref to read the committed quantity, 3.
        Assert.Equal(3, item.Use(r => r.Quantity));
    }
}
