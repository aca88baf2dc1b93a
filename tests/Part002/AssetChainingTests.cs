/*
 * Checks route validation and arc preview of an asset chaining request against one chaining style
 * that holds a straight segment with a length range and an arc turn with radius and angle ranges.
 * Routes are lightweight polylines built from coordinate pairs, and the expected arcs are worked
 * out from the style's limits converted to drawing units.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Runtime.Requests;
using Autodesk.Factory.Core.AssetChaining;
using Xunit;
using static Autodesk.Factory.AutoCAD.Runtime.Requests.AssetChainSegmentsValidationStatus;

namespace Tests.Part002
{
    public class AssetChainingTests
    {
        /// <summary>
        /// Builds a segment parameter from its name and its internal minimum and maximum values.
        /// </summary>
        static SegmentParameter P(string name, double min, double max) => new SegmentParameter { Name = name, InternalMinValue = min, InternalMaxValue = max };

        static ChainingStyle Style() // lengths in cm (the drawing is in inches): lines of 50 cm at least, arcs of 100 to 300 cm turning 30 to 90 degrees
        {
            var style = new ChainingStyle();
            style.ChainSegments.Add(new StraightSegment { SegmentParameters = { P("Length", 50, 5000) } });
            style.ChainSegments.Add(new ArcTurnSegment { SegmentParameters = { P("Radius", 100, 300), P("Angle", 30, 90) } });
            return style;
        }

        /// <summary>
        /// Takes the coordinates as x,y pairs: pair i/2 becomes vertex i/2, with zero bulge and
        /// zero widths.
        /// </summary>
        static Polyline Path(params double[] xy)
        {
            var pl = new Polyline();
            for (int i = 0; i < xy.Length; i += 2) pl.AddVertexAt(i / 2, new Point2d(xy[i], xy[i + 1]), 0, 0, 0);
            return pl;
        }

        [Fact]
        public void AChainRouteNeedsLinesAsLongAsTheStyleAsksAndTurnsNoSharperThanItAllows()
        {
            var request = new AssetChainingRequest(new Database(true, true), Style());
            var repeated = Path(0, 0, 100, 0, 100, 0);
            // A vertex that repeats the one before is not an error: the check returns OK and
            // removes the repeat from the polyline, leaving two vertices.
            Assert.Equal(OK, request.IsPolylineValidToBeAssetChaining(repeated));
            Assert.Equal(2, repeated.NumberOfVertices);
            // A 10-unit line is 25.4 cm, below the 50 cm line minimum.
            Assert.Equal(InvalidLine, request.IsPolylineValidToBeAssetChaining(Path(0, 0, 10, 0)));
            // Two 1000-unit legs meeting at a 90 degree corner stay inside both the length and the
            // angle limits.
            Assert.Equal(OK, request.IsPolylineValidToBeAssetChaining(Path(0, 0, 1000, 0, 1000, 1000)));
            // Both legs are long enough here, but the second one turns back by nearly 180 degrees,
            // far past the style's 90.
            Assert.Equal(InvalidLine, request.IsPolylineValidToBeAssetChaining(Path(0, 0, 1000, 0, 0, 50)));
            // A 30-unit leg is 76.2 cm, over the 50 cm line minimum, and the corner is an allowed
            // 90 degrees, yet the route is still refused as InvalidLine.
            Assert.Equal(InvalidLine, request.IsPolylineValidToBeAssetChaining(Path(0, 0, 1000, 0, 1000, 30)));
        }

        [Fact]
        public void AnArcTurnFollowsTheLineBeforeItWithinTheStylesRadiiAndAnglesAndIsAddedToTheChain()
        {
            var request = new AssetChainingRequest(new Database(true, true), Style());
            // The radius limits in drawing units: 100 / 2.54 is about 39.37 and 300 / 2.54 is
            // about 118.11.
            double rmin = 100 / 2.54, rmax = 300 / 2.54;
            Assert.True(request.ArcPreview(new Point3d(1000, 0, 0), new Point3d(1010, 10, 0), Point3d.Origin, 0, out var bulge, out var end));
            Assert.Equal(Math.Tan(Math.PI / 24), bulge, 9); // the smallest turn, 30 degrees, on the smallest radius
            // For a 30 degree turn on radius r the end lies r·sin 30° ahead and r·(1 − cos 30°) to
            // the side, about (1019.69, 5.27) here.
            Assert.True(end.Value.IsEqualTo(new Point3d(1000 + rmin / 2, rmin * (1 - Math.Cos(Math.PI / 6)), 0)));
            Assert.True(request.ArcPreview(new Point3d(1000, 0, 0), new Point3d(1000, 1000, 0), Point3d.Origin, 0, out bulge, out end));
            Assert.Equal(Math.Tan(Math.PI / 8), bulge, 9); // the largest turn, 90 degrees, on the largest radius
            // A 90 degree turn on radius rmax ends a full radius ahead and a full radius to the
            // side, about (1118.11, 118.11).
            Assert.True(end.Value.IsEqualTo(new Point3d(1000 + rmax, rmax, 0)));
            var chain = Path(0, 0, 1000, 0);
            // Adding the turn sets the bulge on the line's current end vertex and appends the
            // arc's end as a new vertex, so the two-vertex chain grows to three.
            request.AddAssetChainVertex(bulge, end.Value, chain);
            Assert.Equal(3, chain.NumberOfVertices);
            Assert.Equal(Math.Tan(Math.PI / 8), chain.GetBulgeAt(1), 9);
            Assert.Equal(new Point2d(end.Value.X, end.Value.Y), chain.GetPoint2dAt(2));
        }
    }
}
