/*
 * Saves a blank drawing to a temp file and reopens it, then checks that DocumentUtilities finds
 * the open document by its path in a different letter case, returns null for an empty path, and
 * reports the entity appended last to the current space.
 */
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using Xunit;

namespace Tests.Part002
{
    public class DocumentTests
    {
        [Fact]
        public void OpenedDrawingIsFoundByPathInAnyCaseAndItsLastEntityIsTheLastAppended()
        {
            var path = Path.Combine(Path.GetTempPath(), "part002-find.dwg");
            var made = Application.DocumentManager.Add(null);
            // The drawing is saved and closed first, so the document opened next has a file path
            // to be found by.
            made.Database.SaveAs(path, DwgVersion.Current);
            made.CloseAndDiscard();
            var doc = Application.DocumentManager.Open(path);
            try
            {
                Assert.Same(doc, DocumentUtilities.FindDocument(path.ToUpperInvariant()));
                Assert.Null(DocumentUtilities.FindDocument(""));
                ObjectId last;
                using (var tr = doc.Database.TransactionManager.StartTransaction())
                {
                    var space = (BlockTableRecord)tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForWrite);
                    space.AppendEntity(new DBPoint(new Point3d(1, 0, 0)));
                    // Of the two points, the second is appended later, so its id is the one
                    // expected back.
                    last = space.AppendEntity(new DBPoint(new Point3d(2, 0, 0)));
                    tr.Commit();
                }
                Assert.Equal(last, DocumentUtilities.GetLastEntityInModelSpace(doc));
            }
            finally { doc.CloseAndDiscard(); }
        }
    }
}
