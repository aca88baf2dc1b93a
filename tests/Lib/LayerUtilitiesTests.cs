/*
 * IsAnyEntityOnLockedLayer over a set of ids: a point on the default layer alone gives false, and
 * adding one on a locked layer gives true.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.DwgUtils;
using Xunit;

public class LayerUtilitiesTests
{
    [Fact]
    public void EntitiesOnALockedLayerAreFound()
    {
        var db = new Database(true, true);
        ObjectId free, locked;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite);
            // The layer is locked when created and must exist before the second point is put on it
            // by name.
            layers.Add(new LayerTableRecord { Name = "Fixed", IsLocked = true });
            var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
            free = space.AppendEntity(new DBPoint(Point3d.Origin));
            locked = space.AppendEntity(new DBPoint(Point3d.Origin) { Layer = "Fixed" });
            tr.Commit();
        }
        Assert.False(new[] { free }.IsAnyEntityOnLockedLayer());
        Assert.True(new[] { free, locked }.IsAnyEntityOnLockedLayer());
    }
}
