/*
 * Runs the polyline insert-point jig with scripted input against a two-vertex path from (0,0) to
 * (10,0) in a new database, and checks the drag status and the point the jig keeps.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using CadHost;
using Xunit;

namespace Tests.Part002
{
    public class PolylineInsertPointJigTests
    {
        /// <summary>
        /// Each call builds a new database with the path in its current space and returns a typed
        /// id for it.
        /// </summary>
        static ObjectId<Polyline> Path()
        {
            var db = new Database(true, true);
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var path = new Polyline();
                path.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
                path.AddVertexAt(1, new Point2d(10, 0), 0, 0, 0);
                var id = ((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(path);
                tr.Commit();
                return new ObjectId<Polyline>(id);
            }
        }

        /// <summary>
        /// The input is queued before the drag starts, so the host's editor reads it as the user's
        /// answers.
        /// </summary>
        static (PromptStatus, Point3d?) Pick(params string[] input)
        {
            CommandLine.Enqueue(input);
            var jig = new PolylineInsertPointJig(Path());
            var status = Application.DocumentManager.MdiActiveDocument.Editor.Drag(jig).Status;
            return (status, jig.PickedPoint);
        }

        [Fact]
        public void PickedPointIsKeptUnlessItRepeatsTheEndOrTheUserFinishes()
        {
            // A point off the path is kept as the picked point.
            Assert.Equal((PromptStatus.OK, (Point3d?)new Point3d(5, 5, 0)), Pick("5,5"));
            // Picking (10,0), the path's existing end, still gives OK but keeps no point.
            Assert.Equal((PromptStatus.OK, (Point3d?)null), Pick("10,0"));
            // "O" is read as a keyword rather than a point, so again no point is kept.
            Assert.Equal((PromptStatus.Keyword, (Point3d?)null), Pick("O"));
            // An empty answer finishes with status None and no point.
            Assert.Equal((PromptStatus.None, (Point3d?)null), Pick(""));
        }
    }
}
