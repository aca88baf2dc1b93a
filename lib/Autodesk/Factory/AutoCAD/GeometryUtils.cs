using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.Core.Utilities;

namespace Autodesk.Factory.AutoCAD
{
    /// <summary>Plane geometry of asset chains (arcs tangent to the segment before them, minimum lengths) and the box around entities.</summary>
    public static class GeometryUtils
    {
        /// <summary>
        /// The arc starting at startPoint along the tangent line's direction and turning toward endPoint, its radius kept within
        /// minRadius and maxRadius (no upper limit when maxRadius is 0); it ends where the ray from its centre to endPoint meets it.
        /// None, with bulge 0, when endPoint lies on the tangent line. bulge: tan(a/4) of the included angle a when bulgeFlag, else
        /// a itself; positive for a counterclockwise arc.
        /// </summary>
        public static CircularArc2d GetArcByTangentLine(Line2d tangentLine, Point2d startPoint, Point2d endPoint, out double bulge, bool bulgeFlag, double minRadius, double maxRadius)
        {
            bulge = 0.0;
            var direction = tangentLine.Direction;
            var chord = endPoint - startPoint;
            var cross = direction.X * chord.Y - direction.Y * chord.X;
            if (chord.IsZeroLength() || cross.EqualsWithTolerance(0.0)) return null;

            var radius = chord.DotProduct(chord) / (2 * Math.Abs(cross));
            radius = Math.Max(radius, minRadius);
            if (maxRadius > 0) radius = Math.Min(radius, maxRadius);

            var clockwise = cross < 0;
            var center = startPoint + direction.RotateBy(clockwise ? -Math.PI / 2 : Math.PI / 2) * radius;
            var reference = (startPoint - center).GetNormal();
            var toEnd = endPoint - center;
            var angle = Math.Atan2(reference.X * toEnd.Y - reference.Y * toEnd.X, reference.DotProduct(toEnd));
            if (clockwise) angle = -angle;
            if (angle <= 0) angle += 2 * Math.PI;

            bulge = (bulgeFlag ? Math.Tan(angle / 4) : angle) * (clockwise ? -1 : 1);
            return new CircularArc2d(center, radius, 0.0, angle, reference, clockwise);
        }

        /// <summary>The arc continuing the last arc at startPoint (tangent to it there), as <see cref="GetArcByTangentLine"/>.</summary>
        public static CircularArc2d GetArcByTangentArc(CircularArc2d lastArc, Point2d startPoint, Point2d endPoint, out double bulge, bool bulgeFlag, double minRadius, double maxRadius) =>
            GetArcByTangentLine(lastArc.GetTangent(startPoint), startPoint, endPoint, out bulge, bulgeFlag, minRadius, maxRadius);

        /// <summary>Whether the arc's included angle is smaller than the angle (beyond the tolerance).</summary>
        public static bool ArcAngleLessThanAngle(CircularArc2d arc, double angle) => angle.Larger(arc.EndAngle - arc.StartAngle);

        /// <summary>Whether the arc's included angle is larger than the angle (beyond the tolerance).</summary>
        public static bool ArcAngleLargerThanAngle(CircularArc2d arc, double angle) => (arc.EndAngle - arc.StartAngle).Larger(angle);

        /// <summary>The line's end point, or the point at the minimum length from its start along it when the line is shorter.</summary>
        public static Point2d GetPointToMakeLineLongerThanMinimum(LineSegment2d line, double minLength) =>
            line.Length >= minLength ? line.EndPoint : line.StartPoint + line.Direction * minLength;

        /// <summary>Whether both curves pass through the point and run on there in the same direction (a smooth joint).</summary>
        public static bool IsTangent(Curve2d first, Curve2d second, Point2d point)
        {
            if (!first.IsOn(point) || !second.IsOn(point)) return false;
            var a = Tangent(first, point);
            var b = Tangent(second, point);
            return a.HasValue && b.HasValue && a.Value == b.Value;
        }

        static Vector2d? Tangent(Curve2d curve, Point2d point) =>
            curve is LinearEntity2d line ? line.Direction : curve is CircularArc2d arc ? arc.GetTangent(point).Direction : (Vector2d?)null;

        /// <summary>The box around the entities; those without extents are left out.</summary>
        public static Extents3d CalculateGeometryBox(this IEnumerable<ObjectId> entityIds)
        {
            Point3d? min = null, max = null;
            foreach (var id in entityIds)
            {
                using (var tr = id.Database.TransactionManager.StartTransaction())
                {
                    Extents3d extents;
                    try { extents = ((Entity)tr.GetObject(id, OpenMode.ForRead)).GeometricExtents; }
                    catch (Autodesk.AutoCAD.Runtime.Exception e) when (e.ErrorStatus == ErrorStatus.InvalidExtents) { continue; }
                    Point3d a = extents.MinPoint, b = extents.MaxPoint;
                    min = min is Point3d m ? new Point3d(Math.Min(m.X, a.X), Math.Min(m.Y, a.Y), Math.Min(m.Z, a.Z)) : a;
                    max = max is Point3d n ? new Point3d(Math.Max(n.X, b.X), Math.Max(n.Y, b.Y), Math.Max(n.Z, b.Z)) : b;
                }
            }
            if (min == null) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidExtents);
            return new Extents3d(min.Value, max.Value);
        }
    }
}
