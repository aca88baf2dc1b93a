/*
 * Checks that an export request, built from a callback answering whether identifiers may be fixed
 * and a callback returning the output path, changes nothing and writes no file when the answer is
 * no. When the answer is yes, it renames blank and repeated station identifiers and then saves the
 * model to the path.
 */
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Core;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Core.Requests;
using Autodesk.Factory.Models;
using Xunit;

namespace Tests.Part002
{
    public class ExportDataRequestTests
    {
        /// <summary>
        /// Adds one point at x to the current space, makes a station from it named "S" followed by
        /// x, and then sets the identifier under test.
        /// </summary>
        static ResourceInstance Station(FactoryDatabase fdb, double x, string identifier)
        {
            ObjectId id;
            using (var tr = fdb.NativeDatabase.TransactionManager.StartTransaction())
            {
                id = ((BlockTableRecord)tr.GetObject(fdb.NativeDatabase.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(new DBPoint(new Point3d(x, 0, 0)));
                tr.Commit();
            }
            var station = fdb.ResourceService.CreateResourceInstance(new DwgResourceEntityArgs(fdb.NativeDatabase, new[] { id }, null), "S" + x);
            station.Identifier = identifier;
            return station;
        }

        [Fact]
        public void BlankAndRepeatedIdsAreMadeUniqueOnlyWhenTheUserAgreesThenTheModelIsSaved()
        {
            var fdb = new FactoryDatabase(new Database(true, true));
            var stations = new[] { Station(fdb, 1, "Press"), Station(fdb, 2, "Press"), Station(fdb, 3, "") };
            var path = Path.Combine(Path.GetTempPath(), "part002-export.xml");
            // The file is deleted first, so that the existence checks below only see what this run
            // wrote.
            File.Delete(path);
            new ExportDataRequest(() => false, db => path).Execute(fdb);
            Assert.False(File.Exists(path));
            Assert.Equal(new[] { "Press", "Press", "" }, stations.Select(s => s.Identifier));
            new ExportDataRequest(() => true, db => path).Execute(fdb);
            // Of the two "Press" stations the first becomes "Press (1)" and the second keeps its
            // name; the blank one takes its station name, "S3".
            Assert.Equal(new[] { "Press (1)", "Press", "S3" }, stations.Select(s => s.Identifier));
            Assert.True(File.Exists(path));
        }
    }
}
