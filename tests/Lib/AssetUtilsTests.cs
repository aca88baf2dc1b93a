/*
 * Loads an asset variant's block definition from a saved family drawing into another drawing, then
 * fills in a reference's attributes from it. The family block, named by a variant guid, holds a
 * point and one attribute definition and is saved to a temp file. The block is then pulled into a
 * fresh database twice within one transaction. A reference placed in the current space must get
 * one attribute carrying the definition's default text.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.DwgUtils;
using Xunit;

public class AssetUtilsTests
{
    [Fact]
    public void AVariantBlockComesFromTheFamilyFileOnceAndItsReferencesGetItsAttributes()
    {
        var variant = Guid.NewGuid();
        var family = new Database(true, true);
        using (var tr = family.TransactionManager.StartTransaction())
        {
            // The fixed prefix plus the variant guid makes the name that is looked up again below.
            var block = new BlockTableRecord { Name = "Press_" + variant };
            ((BlockTable)tr.GetObject(family.BlockTableId, OpenMode.ForWrite)).Add(block);
            block.AppendEntity(new DBPoint(new Point3d(1, 2, 0)));
            block.AppendEntity(new AttributeDefinition { Tag = "ASSET_TAG", TextString = "P-?" });
            tr.Commit();
        }
        // The family must be on disk because GetBlockDefFromFile takes a path; the context's
        // family points to the same file.
        var path = Path.GetTempFileName();
        family.SaveAs(path, DwgVersion.Current);

        var db = new Database(true, true);
        var context = new AssetInstanceContext { AssetFamily = new Family { Id = Guid.NewGuid(), DwgFilePath = path } };
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var id = AssetUtils.GetBlockDefFromFile(db, path, "Press_" + variant, context, tr);
            // A second call with the same name must return the first id rather than load another
            // copy.
            Assert.Equal(id, AssetUtils.GetBlockDefFromFile(db, path, "Press_" + variant, context, tr));
            var block = (BlockTableRecord)tr.GetObject(id, OpenMode.ForRead);
            // Two entities are expected: the point and the attribute definition.
            Assert.Equal(2, block.Cast<ObjectId>().Count());
            Assert.True(DwgAssetIdentifier.IsAssetBlockTableRecord(block));

            var reference = new BlockReference(Point3d.Origin, id);
            ((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(reference);
            tr.AddNewlyCreatedDBObject(reference, true);
            // The reference is added to the transaction before its attributes are updated; its
            // single attribute must carry "P-?".
            AssetUtils.UpdateDescriptorAttributeReferences(tr, reference);
            var attribute = (AttributeReference)tr.GetObject(reference.AttributeCollection.Single(), OpenMode.ForRead);
            Assert.Equal("P-?", attribute.TextString);
            tr.Commit();
        }
    }
}
