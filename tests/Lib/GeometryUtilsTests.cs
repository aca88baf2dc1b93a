using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD;
using Autodesk.Factory.Core.AssetChaining;
using Xunit;

public class GeometryUtilsTests
{
    [Fact]
    public void ArcLeavesAlongTheTangentTowardTheEndPoint()
    {
        // Tangent up the Y axis from the origin, end point (2,2): the quarter circle of radius 2 turning right.
        var arc = GeometryUtils.GetArcByTangentLine(new Line2d(Point2d.Origin, Vector2d.YAxis), Point2d.Origin, new Point2d(2, 2), out var bulge, true, 0, 0);
        Assert.Equal(-Math.Tan(Math.PI / 8), bulge, 9);
        Assert.Equal(new Point2d(2, 2), arc.EndPoint);
        Assert.True(GeometryUtils.IsTangent(new LineSegment2d(new Point2d(0, -1), Point2d.Origin), arc, Point2d.Origin));
        // A larger minimum radius keeps the tangent; the arc ends where the ray from its centre to the end point meets it.
        arc = GeometryUtils.GetArcByTangentLine(new Line2d(Point2d.Origin, Vector2d.YAxis), Point2d.Origin, new Point2d(2, 2), out bulge, true, 4, 0);
        Assert.Equal(4, arc.Radius, 9);
        Assert.Equal(0, (arc.EndPoint - arc.Center).GetNormal().DotProduct((new Point2d(2, 2) - arc.Center).GetNormal()) - 1, 9);
        Assert.True(GeometryUtils.ArcAngleLessThanAngle(arc, Math.PI / 2));
        // An end point straight ahead gives no arc.
        Assert.Null(GeometryUtils.GetArcByTangentLine(new Line2d(Point2d.Origin, Vector2d.YAxis), Point2d.Origin, new Point2d(0, 5), out bulge, true, 0, 0));
        Assert.Equal(0, bulge);
    }

    [Fact]
    public void CoincidentVertexesGoAndTheirArcStays()
    {
        var chain = new Polyline();
        chain.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
        chain.AddVertexAt(1, new Point2d(5, 0), 0, 0, 0);
        chain.AddVertexAt(2, new Point2d(5, 0), 0.5, 0, 0);
        chain.AddVertexAt(3, new Point2d(9, 4), 0, 0, 0);
        chain.RemoveCoincidentVertexes();
        Assert.Equal(3, chain.NumberOfVertices);
        Assert.Equal(0.5, chain.GetBulgeAt(1));
    }
}
