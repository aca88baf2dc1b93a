/*
 * Marks one entity as geometry of another resource entity and then removes the mark;
 * IsResourceGeometry and GetResourceId report the mark until RemoveResourceIdentifier, after which
 * the id reads as null.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Xunit;

public class DwgResourceIdentifierTests
{
    /// <summary>
    /// Appends a point at the origin to the current space and commits it; each call makes a
    /// separate entity.
    /// </summary>
    static ObjectId Point(Database db)
    {
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var id = ((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(new DBPoint(Point3d.Origin));
            tr.Commit();
            return id;
        }
    }

    [Fact]
    public void GeometryIsMarkedWithItsResourceUntilTheMarkIsRemoved()
    {
        var db = new Database(true, true);
        ObjectId resource = Point(db), geometry = Point(db);
        Assert.False(geometry.IsResourceGeometry());

        DwgResourceIdentifier.AddResourceIdentifier(geometry, resource, true);
        // A base point identifier is added as well, yet removing the resource identifier must
        // still clear the resource id.
        DwgResourceIdentifier.AddBasePointIdentifier(geometry, false);
        Assert.True(geometry.IsResourceGeometry());
        Assert.Equal(resource, DwgResourceIdentifier.GetResourceId(geometry));

        geometry.RemoveResourceIdentifier();
        Assert.False(geometry.IsResourceGeometry());
        Assert.True(DwgResourceIdentifier.GetResourceId(geometry).IsNull);
    }
}
