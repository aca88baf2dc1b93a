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
                var station = factoryDoc.ResourceService.CreateResourceInstance(new DwgResourceEntityArgs(db, new[] { a, b }, Point3d.Origin), "S1");
                var root = factoryDoc.ResourceService.FactoryModel.ModelsContainer.RootResourceInstance;
                Erase(b);
                Assert.Equal(new[] { a.Handle.Value }, station.Representation2DData.EntityHandles.Where(h => h != station.BasePointId.Id.Handle.Value));
                Assert.Contains(station, root.ChildInstances);
                Erase(station.BasePointId.Id);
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
                doc.SetValue("FACT_InOffsetCommand", true);
                var offset = Copy();
                doc.SetValue("FACT_InOffsetCommand", false);
                var other = Copy();
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    Assert.False(DwgResourceIdentifier.IsResourceGeometry(tr.GetObject(offset, OpenMode.ForRead)));
                    Assert.True(DwgResourceIdentifier.IsResourceGeometry(tr.GetObject(other, OpenMode.ForRead)));
                }
            }
            finally { doc.CloseAndDiscard(); }
        }
    }
}
