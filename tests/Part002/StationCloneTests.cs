/*
 * Checks how a COPY command treats station geometry. A station is made from two points plus its
 * base point. While COPY runs, cloning only one of its points makes no station. Cloning all of its
 * entities yields a second station when the command ends, with three new entities and a name other
 * than "S1". Cloning the whole set again after the command has ended adds no station.
 */
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Xunit;
using static Drawing;

namespace Tests.Part002
{
    public class StationCloneTests
    {
        [Fact]
        public void AStationCopiedWholeInACopyCommandBecomesANewStationAPartOfItNone()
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
                var copy = new CommandEventArgs("COPY");
                // Command start is raised by hand with a COPY argument, so the clones that follow
                // count as part of that command.
                factoryDoc.Document_CommandWillStart(doc, copy);
                // Only point a is cloned, so the copy is not a whole station.
                db.DeepCloneObjects(new ObjectIdCollection(new[] { a }), db.CurrentSpaceId, new IdMapping(), false);
                Assert.Single(root.ChildInstances);
                // Cloning every entity of the station, base point included, is what the test
                // expects to produce a new station.
                db.DeepCloneObjects(new ObjectIdCollection(new[] { a, b, station.BasePointId.Id }), db.CurrentSpaceId, new IdMapping(), false);
                // The new station appears once the command ends, as the next asserts check.
                factoryDoc.Document_CommandEnded(doc, copy);
                var copied = root.ChildInstances.Single(s => !s.Equals(station));
                Assert.NotEqual("S1", copied.DisplayName);
                // Three ids: the two copied points plus the copied base point, none of them shared
                // with the source station.
                Assert.Equal(3, copied.Representation2DData.ObjectIds.Count());
                Assert.Empty(copied.Representation2DData.ObjectIds.Intersect(new[] { a, b, station.BasePointId.Id }));
                // This clone happens after COPY has ended, so the count stays at 2.
                db.DeepCloneObjects(new ObjectIdCollection(new[] { a, b, station.BasePointId.Id }), db.CurrentSpaceId, new IdMapping(), false);
                Assert.Equal(2, root.ChildInstances.Count());
            }
            finally { doc.CloseAndDiscard(); }
        }
    }
}
