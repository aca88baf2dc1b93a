/*
 * Checks that Initialize on a RuntimeApplication subclass registers the ExplicitPathVisibility and
 * BIMEConnectorOverrule overrules. A polyline marked with the FACT_EXPLICIT_PATH xdata is expected
 * to be hidden while an unmarked copy stays visible. The marked one shows again once its id is in
 * ExplicitPathVisibility.MustShowPaths. The overrule registry and MustShowPaths are static, so the
 * test snapshots the registry first, then clears the set and removes the overrules it added.
 */
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using CadHost;
using Xunit;

namespace Tests.Part002
{
    public class RuntimeApplicationTests
    {
        /// <summary>
        /// An empty subclass is enough because only the Initialize it inherits is under test.
        /// </summary>
        sealed class Plugin : RuntimeApplication { }

        [Fact]
        public void StartRegistersTheOverrulesAndExplicitPathsShowOnlyWhenAnalysedOrKeptShown()
        {
            // Snapshot taken before Initialize, so only the overrules it adds are compared and
            // later removed.
            var before = Overrule.Registered.ToList();
            var doc = Application.DocumentManager.Add(null);
            try
            {
                new Plugin().Initialize();
                var added = Overrule.Registered.Except(before).ToList();
                // Exactly these two overrules are expected, in this order.
                Assert.Equal(new[] { typeof(ExplicitPathVisibility), typeof(BIMEConnectorOverrule) }, added.Select(o => o.Overrule.GetType()));
                var factoryDoc = FactoryDocument.Add(doc);
                Polyline path, plain;
                using (var tr = doc.Database.TransactionManager.StartTransaction())
                {
                    var space = (BlockTableRecord)tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForWrite);
                    path = new Polyline(); path.AddVertexAt(0, Point2d.Origin, 0, 0, 0); path.AddVertexAt(1, new Point2d(5, 0), 0, 0, 0);
                    // The clone is taken before xdata is set, so plain keeps the same two vertices
                    // without the marker.
                    plain = (Polyline)path.Clone();
                    // The xdata is the application name FACT_EXPLICIT_PATH (code 1001) followed by
                    // the 16-bit integer 1 (code 1070).
                    path.XData = new ResultBuffer(new TypedValue(1001, "FACT_EXPLICIT_PATH"), new TypedValue(1070, 1));
                    space.AppendEntity(path); space.AppendEntity(plain);
                    tr.Commit();
                }
                using (var tr = doc.Database.TransactionManager.StartTransaction())
                {
                    Assert.False(Display.IsVisible((Entity)tr.GetObject(path.Id, OpenMode.ForRead)));
                    Assert.True(Display.IsVisible((Entity)tr.GetObject(plain.Id, OpenMode.ForRead)));
                    // Adding the id to MustShowPaths is enough: the same open entity reads as
                    // visible on the next check.
                    ExplicitPathVisibility.MustShowPaths.Add(new Autodesk.Factory.AutoCAD.DatabaseServices.ObjectId<Polyline>(path.Id));
                    Assert.True(Display.IsVisible((Entity)tr.GetObject(path.Id, OpenMode.ForRead)));
                }
                // Static state is reset here so later tests start with no forced paths and none of
                // these overrules.
                ExplicitPathVisibility.MustShowPaths.Clear();
                added.ForEach(o => Overrule.RemoveOverrule(o.Class, o.Overrule));
            }
            finally { doc.CloseAndDiscard(); }
        }
    }
}
