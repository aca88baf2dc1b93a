/*
 * Checks that ObjectTree hands changes back to its IDwgFilerHandler when a transaction is
 * abandoned. The test commits value 1 with a recorded change, then leaves one transaction
 * uncommitted with value 2 and a change "old name", and aborts another that set 3. The handler is
 * expected to get change 1 with "old name" and two DwgIn calls, and the committed value 1 is
 * expected to remain.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;
using Xunit;
using static Part004;

public class ObjectTreeTests
{
    /// <summary>
    /// Logs each call: "in" for DwgIn and "change:value" for ApplyChange.
    /// </summary>
    class Handler : IDwgFilerHandler
    {
        internal readonly List<string> Log = new List<string>();
        public void DwgIn(DwgFiler filer) => Log.Add("in");
        public void ApplyChange(int change, ObjectId id, string value) => Log.Add(change + ":" + value);
    }

    [Fact]
    public void AbortHandsTheChangeBackToTheHandler()
    {
        var db = new Database(true, true);
        var handler = new Handler();
        ObjectId id;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var tree = new ObjectTree(handler);
            // The tree is stored in the named objects dictionary so it can be reopened by id in
            // later transactions.
            Open<DBDictionary>(tr, db.NamedObjectsDictionaryId, OpenMode.ForWrite).SetAt("tree", tree);
            tr.AddNewlyCreatedDBObject(tree, true);
            id = tree.ObjectId;
            tree.Int32Value = 1;
            tree.SetChange(0, id, "first");
            tr.Commit();
        }
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var tree = Open<ObjectTree>(tr, id, OpenMode.ForWrite);
            tree.Int32Value = 2;
            // This transaction is disposed without Commit, so it is aborted and its change is
            // handed back.
            tree.SetChange(1, id, "old name");
        }
        using (var tr = db.TransactionManager.StartTransaction())
        {
            Open<ObjectTree>(tr, id, OpenMode.ForWrite).Int32Value = 3;
            // An explicit abort of a value change that records no change.
            tr.Abort();
        }
        Assert.Equal(new[] { "1:old name", "in", "in" }, handler.Log);
        using (var tr = db.TransactionManager.StartTransaction())
            Assert.Equal(1, Open<ObjectTree>(tr, id).Int32Value);
    }
}
