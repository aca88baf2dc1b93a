/*
 * Checks that EditorRolloverPointMonitor raises its event while the editor is prompting for a
 * point. The test appends a DBPoint at (3,4,0), subscribes to the monitor, and answers a GetPoint
 * prompt with "3,4". It expects the prompt to succeed and only that point's id to be reported
 * among the picked entities.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.EditorExtension;
using CadHost;
using Xunit;

public class RolloverPointMonitorTests
{
    [Fact]
    public void HandsOnThePointGivenAtAPrompt()
    {
        var doc = Application.DocumentManager.MdiActiveDocument;
        ObjectId id;
        using (var tr = doc.Database.TransactionManager.StartTransaction())
        {
            id = ((BlockTableRecord)tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(new DBPoint(new Point3d(3, 4, 0)));
            tr.Commit();
        }
        var picked = new List<ObjectId>();
        // The monitor is disposed before the final assert, so only events raised during the prompt
        // are collected.
        using (var monitor = new EditorRolloverPointMonitor(doc.Editor))
        {
            monitor.RolloverPointMonitor += (s, e) => picked.AddRange(e.Context.GetPickedEntities().SelectMany(p => p.GetObjectIds()));
            // The queued reply is the point where the DBPoint lies, so the monitor reports that
            // entity as picked.
            CommandLine.Enqueue("3,4");
            Assert.Equal(PromptStatus.OK, doc.Editor.GetPoint("Point: ").Status);
        }
        Assert.Equal(new[] { id }, picked);
    }
}
