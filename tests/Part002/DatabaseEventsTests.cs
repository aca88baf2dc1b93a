/*
 * Checks how the runtime reacts to changes in a fresh drawing that has a factory document
 * attached: erasing parts of a station, switching INSUNITS, copying station geometry during and
 * outside an offset, and creating, changing and erasing a point cloud. Each test opens a new
 * document and discards it in a finally block, and every change goes through its own committed
 * transaction before the resulting state is checked.
 */
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.AssetService.Objects;
using Xunit;
using static Drawing;

namespace Tests.Part002
{
    public class DatabaseEventsTests
    {
        /// <summary>
        /// Erases the entity in a transaction of its own database and commits, so the erase is
        /// finished before the caller asserts.
        /// </summary>
        static void Erase(ObjectId id)
        {
            using (var tr = id.Database.TransactionManager.StartTransaction())
            {
                tr.GetObject(id, OpenMode.ForWrite).Erase();
                tr.Commit();
            }
        }

        [Fact]
        public void ErasingAStationsGeometryDropsItAndErasingItsBasePointRemovesTheStation()
        {
            var doc = Application.DocumentManager.Add(null);
            try
            {
                var factoryDoc = FactoryDocument.Add(doc);
                var db = doc.Database;
                var a = Append(db, new DBPoint(new Point3d(1, 0, 0)));
                var b = Append(db, new DBPoint(new Point3d(2, 0, 0)));
                // The station is built from the two points with its base point at the origin.
                var station = factoryDoc.ResourceService.CreateResourceInstance(new DwgResourceEntityArgs(db, new[] { a, b }, Point3d.Origin), "S1");
                var root = factoryDoc.ResourceService.FactoryModel.ModelsContainer.RootResourceInstance;
                Erase(b);
                // The base point's own handle is among the representation's entity handles, so it
                // is filtered out; of the rest, only a's handle may remain once b is erased.
                Assert.Equal(new[] { a.Handle.Value }, station.Representation2DData.EntityHandles.Where(h => h != station.BasePointId.Id.Handle.Value));
                // Losing one piece of geometry leaves the station in the model.
                Assert.Contains(station, root.ChildInstances);
                Erase(station.BasePointId.Id);
                // Erasing the base point, in contrast, removes the station from the root
                // instance's children.
                Assert.DoesNotContain(station, root.ChildInstances);
            }
            finally { doc.CloseAndDiscard(); }
        }

        [Fact]
        public void TheAssetUnitsFollowTheDrawingsUnitsVariable()
        {
            var doc = Application.DocumentManager.Add(null);
            try
            {
                FactoryDocument.Add(doc);
                Application.SetSystemVariable("INSUNITS", (int)UnitsValue.Millimeters);
                // Millimetres give SI units and inches give USCS units, read back right after each
                // change of the variable.
                Assert.Equal(UnitType.SI, AssetConfiguration.UnitType);
                Application.SetSystemVariable("INSUNITS", (int)UnitsValue.Inches);
                Assert.Equal(UnitType.USCS, AssetConfiguration.UnitType);
            }
            finally { doc.CloseAndDiscard(); }
        }

        [Fact]
        public void StationGeometryCopiedByAnOffsetIsNotPartOfTheStationOtherCopiesStay()
        {
            var doc = Application.DocumentManager.Add(null);
            try
            {
                var factoryDoc = FactoryDocument.Add(doc);
                var db = doc.Database;
                var a = Append(db, new DBPoint(new Point3d(1, 0, 0)));
                factoryDoc.ResourceService.CreateResourceInstance(new DwgResourceEntityArgs(db, new[] { a }, Point3d.Origin), "S1");
                ResultBuffer marks;
                using (var tr = db.TransactionManager.StartTransaction())
                    marks = tr.GetObject(a, OpenMode.ForRead).XData;
                ObjectId Copy() => Append(db, new DBPoint(new Point3d(2, 0, 0)) { XData = marks });
                // The document flag is set only around the first copy, so just that one is
                // appended as if during an offset.
                doc.SetValue("FACT_InOffsetCommand", true);
                var offset = Copy();
                doc.SetValue("FACT_InOffsetCommand", false);
                var other = Copy();
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    // Both copies carry identical xdata, so the only cause of the different
                    // answers is the offset flag at the time each was appended.
                    Assert.False(DwgResourceIdentifier.IsResourceGeometry(tr.GetObject(offset, OpenMode.ForRead)));
                    Assert.True(DwgResourceIdentifier.IsResourceGeometry(tr.GetObject(other, OpenMode.ForRead)));
                }
            }
            finally { doc.CloseAndDiscard(); }
        }
    
        [Fact]
        public void APointCloudsAccessPointsFollowItsScansWhenAppendedModifiedAndErased()
        {
            var doc = Application.DocumentManager.Add(null);
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var project = Path.Combine(dir, "hall.rcp");
            // The project file holds one semicolon-separated scan entry that has the origin 1,2,0
            // and a scan file named north.rcs in the temp folder.
            File.WriteAllLines(project, new[] { "g1;Scan1;1,2,0;" + dir + "/north.rcs" });
            try
            {
                var manager = FactoryDocument.Add(doc).PointCloudAccessPointsManager;
                var db = doc.Database;
                ObjectId definitionId;
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    var definition = new PointCloudDefEx { SourceFileName = project };
                    // The definition is stored in the named objects dictionary under "hall", and
                    // its id is kept for the cloud entity.
                    definitionId = ((DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite)).SetAt("hall", definition);
                    tr.AddNewlyCreatedDBObject(definition, true);
                    tr.Commit();
                }
                var cloud = Append(db, new PointCloudEx { PointCloudDefExId = definitionId, Ecs = Matrix3d.Displacement(new Vector3d(10, 0, 0)) });
                // The cloud is moved 10 units along x, so the scan origin (1,2,0) must come out as
                // (11,2,0); the scan name is the file name without its extension.
                Assert.Equal(new[] { ("north", (object)new Point3d(11, 2, 0)) }, manager.ActiveAccessPoints.Single().Select(p => (p.ScanName, p.ScanOrigin)));

                // A second scan is added to the project file on disk only, without telling the
                // drawing.
                File.AppendAllLines(project, new[] { "g2;Scan2;0,0,0;" + dir + "/south.rcs" });
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    // Opening the cloud for write and committing with no change is enough for the
                    // manager to read the project again and pick up the south scan.
                    tr.GetObject(cloud, OpenMode.ForWrite);
                    tr.Commit();
                }
                Assert.Equal(new[] { "north", "south" }, manager.ActiveAccessPoints.Single().Select(p => p.ScanName));

                Erase(cloud);
                // Once the cloud is erased, no set of access points stays active.
                Assert.Empty(manager.ActiveAccessPoints);
            }
            finally { doc.CloseAndDiscard(); }
        }
    }
}
