/*
 * Checks two kinds of asset data on drawing objects. In the first test a polyline gains a chain
 * route descriptor and reports it back. In the second, a block reference's record holding only
 * text values is migrated so that its property model can be read. Each test builds its own
 * in-memory database and adds entities through Drawing.Append, which commits them in a transaction
 * of its own.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.Core.AssetChaining;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.DwgUtils;
using Autodesk.Factory.Utils;
using Xunit;
using static Drawing;

public class AssetDataTests
{
    [Fact]
    public void AnAssetChainPolylineKeepsItsRoute()
    {
        var db = new Database(true, true);
        var chain = Append(db, new Polyline());
        // A bare polyline carries no route, so the true result below can only come from
        // AddRouteIntelligenceToPolyline.
        Assert.False(chain.HasRouteIntelligence());
        AutoCADAssetChainUtils.AddRouteIntelligenceToPolyline(chain, new ChainRouteDescriptor { Name = "Conveyor" });
        Assert.True(chain.HasRouteIntelligence());
        // The route is read back in a new transaction, with the polyline opened for read, and its
        // Name must be the one given.
        using (var tr = db.TransactionManager.StartTransaction())
            Assert.Equal("Conveyor", AutoCADAssetChainUtils.GetRouteIntelligence((Polyline)tr.GetObject(chain, OpenMode.ForRead)).Name);
    }

    [Fact]
    public void AnOldAssetInstanceGetsItsPropertyModelFromItsTagTexts()
    {
        var family = Guid.NewGuid();
        var db = new Database(true, true);
        var instance = Append(db, new BlockReference(Point3d.Origin, ObjectId.Null));
        using (var tr = db.TransactionManager.StartTransaction())
        {
            DwgAssetIdentifier.GetAssetDataXrecord(tr.GetObject(instance, OpenMode.ForWrite), true).Data =
                new ResultBuffer(new TypedValue(1, family.ToString()), new TypedValue(1, "Press"), new TypedValue(1, "P-01"), new TypedValue(1, "Line 2"));
            tr.Commit();
        }
        // The migration runs outside any open transaction, so the commit above must come first for
        // it to see the record.
        AssetInstanceDataMigrator.EnsureAssetInstanceSchemaIsUpToDate(instance);
        using (var tr = db.TransactionManager.StartTransaction())
        {
            DwgAssetIdentifier.GetAssetInstanceInfo(instance, tr, out var id, out _, out var tag, out _, out _, out var properties, out _, out _, out _);
            var model = SerializableUtil.DeserializeFromString<FactoryAssetInstancePropertyModel>(properties);
            Assert.Equal((family.ToString(), "P-01"), (id, tag));
            // The migrated model takes its tag from the third text and its tag extension from the
            // fourth.
            Assert.Equal(("P-01", "Line 2"), (model.AssetTagResult, model.AssetTagExtResult));
        }
    }
}
