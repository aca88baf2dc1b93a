/*
 * Checks that asset blocks and asset instances are recognised by their asset data records, also
 * after the drawing is saved and read back. One block definition gets a record holding the family
 * id. Of two references to it, only one gets a record of its own, so only that one may count as an
 * instance.
 */
using System;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Xunit;

public class DwgAssetIdentifierTests
{
    [Fact]
    public void AssetBlocksAndInstancesAreKnownByTheirAssetDataAlsoAfterSaveAndOpen()
    {
        var family = Guid.NewGuid();
        var variant = Guid.NewGuid();
        var db = new Database(true, true);
        // A new drawing holds no asset block.
        Assert.False(DwgAssetIdentifier.ContainAnyAssetBlock(db));
        ObjectId plain, asset;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var table = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
            var definition = new BlockTableRecord { Name = "Press_" + variant };
            table.Add(definition);
            DwgAssetIdentifier.GetAssetDataXrecord(definition, true).Data = new ResultBuffer(new TypedValue(1, family.ToString()));
            var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
            // This reference to the asset definition gets no record of its own, so it must not
            // count as an instance.
            plain = space.AppendEntity(new BlockReference(Point3d.Origin, definition.ObjectId));
            var instance = new BlockReference(Point3d.Origin, definition.ObjectId);
            asset = space.AppendEntity(instance);
            // The instance's record starts with the family id that GetAssetFamilyById must return.
            DwgAssetIdentifier.GetAssetDataXrecord(instance, true).Data = new ResultBuffer(new TypedValue(1, family.ToString()), new TypedValue(1, "Press"));
            tr.Commit();
        }
        var path = Path.GetTempFileName();
        db.SaveAs(path, DwgVersion.Current);
        // Database(false, true) gives an empty database for ReadDwgFile; objects are found again
        // by handle, since ObjectIds differ between the two databases.
        var opened = new Database(false, true);
        opened.ReadDwgFile(path, FileOpenMode.OpenForReadAndAllShare, false, null);

        Assert.True(DwgAssetIdentifier.ContainAnyAssetBlock(opened));
        var openedAsset = opened.GetObjectId(false, asset.Handle, 0);
        Assert.True(openedAsset.IsAssetInstance());
        Assert.False(opened.GetObjectId(false, plain.Handle, 0).IsAssetInstance());
        Assert.Equal(family, DwgAssetIdentifier.GetAssetFamilyById(openedAsset));
    }
}
