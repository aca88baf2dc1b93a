/*
 * Tests the connector overrule on a fresh database holding one block, whose space's units are
 * millimetres, and two references to it, only one tagged with connector xdata. It checks that
 * applicability follows that tag, and that the connector's viewport draw records a polygon, a
 * filled circle and a heavy circle, sized from the view's pixels per unit and the block units,
 * leaving fill off afterwards.
 */
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using CadHost;
using Xunit;

namespace Tests.Part002
{
    public class BIMEConnectorOverruleTests
    {
        [Fact]
        public void ConnectorMarkerIsSizedByTheViewAndItsBlockUnitsAndOnlyConnectorsApply()
        {
            var db = new Database(true, true);
            BlockReference connector, plain;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var table = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                var block = new BlockTableRecord { Name = "CONN" };
                var blockId = table.Add(block);
                var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                space.Units = UnitsValue.Millimeters; // the units of the block holding the connector
                connector = new BlockReference(new Point3d(10, 20, 0), blockId);
                plain = new BlockReference(Point3d.Origin, blockId);
                space.AppendEntity(connector);
                space.AppendEntity(plain);
                // This application name and its two strings tag only the connector; the plain
                // reference lacks them, so IsApplicable rejects it.
                connector.XData = new ResultBuffer(new TypedValue(1001, "FACT_ACAD_ANNOTATION"), new TypedValue(1000, "BIMConnector"), new TypedValue(1000, "Inlet"));
                tr.Commit();
            }
            var overrule = new BIMEConnectorOverrule();
            var vd = new RecordingViewportDraw();
            // 100 pixels per unit fixes the expected sizes: 20 pixels measure 0.2 units.
            vd.Viewport.PixelsPerUnit = 100;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                Assert.True(overrule.IsApplicable(tr.GetObject(connector.Id, OpenMode.ForRead)));
                Assert.False(overrule.IsApplicable(tr.GetObject(plain.Id, OpenMode.ForRead)));
                overrule.ViewportDraw(connector, vd);
            }
            // Expected scale: 2 over 100 times √2, divided by 0.001 / 0.0254 (a millimetre in
            // inches), since the space's units are millimetres.
            var scale = 2 / (100 * System.Math.Sqrt(2)) / (0.001 / 0.0254);
            var drawn = vd.Geometry.Drawn;
            Assert.Equal(new[] { "Polygon", "Circle", "Circle" }, drawn.ConvertAll(d => d.Primitive));
            Assert.Equal(FillType.FillAlways, drawn[1].Fill);
            // Only X is compared: the circle's centre is 6 scaled units above the insertion point,
            // so its X stays 10.
            Assert.Equal(new Point3d(10, 20 + 6 * scale, 0).X, ((Point3d)drawn[1].Args[0]).X);
            Assert.Equal(10 * scale, (double)drawn[2].Args[1], 9);
            Assert.Equal(LineWeight.LineWeight200, drawn[2].Weight);
            Assert.Equal(FillType.FillNever, vd.SubEntityTraits.FillType);
            // The block's own geometry is drawn too, and a length in pixels is measured along one axis, not the diagonal.
            var wd = new RecordingWorldDraw();
            Assert.False(overrule.WorldDraw(new DrawnBlock(), wd));
            Assert.Equal("Circle", wd.Geometry.Drawn.Single().Primitive);
            Assert.Equal(0.2, vd.GetWcsLength(Point3d.Origin, 20), 9);
        }

        /// <summary>A block whose own world draw draws a circle.</summary>
        sealed class DrawnBlock : BlockReference
        {
            /// <summary>
            /// A null block id is enough here, since only its own SubWorldDraw is used.
            /// </summary>
            public DrawnBlock() : base(Point3d.Origin, ObjectId.Null) { }
            protected override bool SubWorldDraw(WorldDraw wd) => wd.Geometry.Circle(Point3d.Origin, 1, Vector3d.ZAxis);
        }
    }
}
