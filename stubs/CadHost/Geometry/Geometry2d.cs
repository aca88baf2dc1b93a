// Stand-in for the host's 2d geometry (part 002's needs): points, vectors, lines, segments and circular arcs computing for real (points equal within 1e-10).
using System;
using System.Linq;

namespace Autodesk.AutoCAD.Geometry
{
    public partial struct Vector2d : IEquatable<Vector2d>
    {
        internal const double Eps = 1e-10;

        public Vector2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        public static Vector2d XAxis => new Vector2d(1, 0);
        public static Vector2d YAxis => new Vector2d(0, 1);

        public double Length => Math.Sqrt(X * X + Y * Y);
        public bool IsZeroLength() => Length <= Eps;
        public Vector2d GetNormal() => this / Length;
        public double DotProduct(Vector2d v) => X * v.X + Y * v.Y;
        internal double Cross(Vector2d v) => X * v.Y - Y * v.X;
        /// <summary>The unsigned angle between the vectors, 0 to pi.</summary>
        public double GetAngleTo(Vector2d v) => Math.Abs(Math.Atan2(Cross(v), DotProduct(v)));
        /// <summary>Counterclockwise by the angle.</summary>
        public Vector2d RotateBy(double angle) => new Vector2d(X * Math.Cos(angle) - Y * Math.Sin(angle), X * Math.Sin(angle) + Y * Math.Cos(angle));
        public bool IsParallelTo(Vector2d v) => Math.Abs(GetNormal().Cross(v.GetNormal())) <= Eps;
        /// <summary>Angle counterclockwise from the X axis, 0 to 2 pi.</summary>
        internal double Angle => (Math.Atan2(Y, X) + 2 * Math.PI) % (2 * Math.PI);

        public static Vector2d operator +(Vector2d a, Vector2d b) => new Vector2d(a.X + b.X, a.Y + b.Y);
        public static Vector2d operator -(Vector2d a, Vector2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
        public static Vector2d operator -(Vector2d a) => new Vector2d(-a.X, -a.Y);
        public static Vector2d operator *(Vector2d a, double s) => new Vector2d(a.X * s, a.Y * s);
        public static Vector2d operator *(double s, Vector2d a) => a * s;
        public static Vector2d operator /(Vector2d a, double s) => new Vector2d(a.X / s, a.Y / s);
        public static bool operator ==(Vector2d a, Vector2d b) => a.Equals(b);
        public static bool operator !=(Vector2d a, Vector2d b) => !a.Equals(b);
        public bool Equals(Vector2d v) => (this - v).Length <= Eps;
        public override bool Equals(object o) => o is Vector2d v && Equals(v);
        public override int GetHashCode() => 0;
        public override string ToString() => FormattableString.Invariant($"({X},{Y})");
    }

    public partial struct Point2d : IEquatable<Point2d>
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        public static Point2d Origin => new Point2d(0, 0);

        public double GetDistanceTo(Point2d p) => (p - this).Length;
        public Vector2d GetVectorTo(Point2d p) => p - this;
        public Point2d Add(Vector2d v) => this + v;
        public Point2d Subtract(Vector2d v) => this - v;
        public Point2d RotateBy(double angle, Point2d center) => center + (this - center).RotateBy(angle);

        public static Point2d operator +(Point2d p, Vector2d v) => new Point2d(p.X + v.X, p.Y + v.Y);
        public static Point2d operator -(Point2d p, Vector2d v) => new Point2d(p.X - v.X, p.Y - v.Y);
        public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
        public static bool operator ==(Point2d a, Point2d b) => a.Equals(b);
        public static bool operator !=(Point2d a, Point2d b) => !a.Equals(b);
        public bool Equals(Point2d p) => GetDistanceTo(p) <= Vector2d.Eps;
        public override bool Equals(object o) => o is Point2d p && Equals(p);
        public override int GetHashCode() => 0;
        public override string ToString() => FormattableString.Invariant($"({X},{Y})");
    }

    public partial class PointOnCurve2d
    {
        internal PointOnCurve2d(Point2d point) { Point = point; }
        public Point2d Point { get; }
    }

    public abstract partial class Curve2d
    {
        internal abstract Point2d Closest(Point2d point);
        public PointOnCurve2d GetClosestPointTo(Point2d point) => new PointOnCurve2d(Closest(point));
        public double GetDistanceTo(Point2d point) => Closest(point).GetDistanceTo(point);
        public bool IsOn(Point2d point) => GetDistanceTo(point) <= Vector2d.Eps;
    }

    /// <summary>A line, or the part of it between two points; the direction is a unit vector.</summary>
    public abstract partial class LinearEntity2d : Curve2d
    {
        internal Point2d m_start;
        internal Vector2d m_vector;

        public Vector2d Direction => m_vector.GetNormal();
        internal virtual double Clamp(double t) => t;

        internal override Point2d Closest(Point2d point) => m_start + m_vector * Clamp((point - m_start).DotProduct(m_vector) / m_vector.DotProduct(m_vector));

        public bool IsParallelTo(LinearEntity2d other) => m_vector.IsParallelTo(other.m_vector);
        public Line2d GetLine() => new Line2d(m_start, m_vector);
        public Line2d GetPerpendicularLine(Point2d point) => new Line2d(point, m_vector.RotateBy(Math.PI / 2));

        /// <summary>The point both pass through, if it lies on both; none for parallels.</summary>
        public Point2d[] IntersectWith(LinearEntity2d other)
        {
            var d = m_vector.Cross(other.m_vector);
            // Gives an empty array when the lines do not meet. AutoCAD's IntersectWith gives null
            // in that case, so callers written for one may not handle the other.
            if (Math.Abs(d) <= Vector2d.Eps * m_vector.Length * other.m_vector.Length) return new Point2d[0];
            var p = m_start + m_vector * ((other.m_start - m_start).Cross(other.m_vector) / d);
            return IsOn(p) && other.IsOn(p) ? new[] { p } : new Point2d[0];
        }
    }

    public partial class Line2d : LinearEntity2d
    {
        public Line2d(Point2d point1, Point2d point2) { m_start = point1; m_vector = point2 - point1; }
        public Line2d(Point2d point, Vector2d direction) { m_start = point; m_vector = direction; }
    }

    public partial class LineSegment2d : LinearEntity2d
    {
        public LineSegment2d(Point2d startPoint, Point2d endPoint) { Set(startPoint, endPoint); }

        public Point2d StartPoint => m_start;
        public Point2d EndPoint => m_start + m_vector;
        public double Length => m_vector.Length;
        internal override double Clamp(double t) => Math.Max(0, Math.Min(1, t));

        public LineSegment2d Set(Point2d startPoint, Point2d endPoint) { m_start = startPoint; m_vector = endPoint - startPoint; return this; }

        /// <summary>Turns the segment counterclockwise about the point.</summary>
        public LineSegment2d RotateBy(double angle, Point2d wrtPoint) => Set(StartPoint.RotateBy(angle, wrtPoint), EndPoint.RotateBy(angle, wrtPoint));
    }

    /// <summary>An arc: angles from the reference vector, counterclockwise (clockwise for a clockwise arc).</summary>
    public partial class CircularArc2d : Curve2d
    {
        /// <summary>From start to end; bulgeFlag: the bulge is tan(a/4) of the included angle a, else it is a itself
        /// (positive counterclockwise).</summary>
        public CircularArc2d(Point2d startPoint, Point2d endPoint, double bulge, bool bulgeFlag)
        {
            var b = bulgeFlag ? bulge : Math.Tan(bulge / 4);
            var chord = endPoint - startPoint;
            var d = chord.Length;
            var center = startPoint + chord / 2 + chord.RotateBy(Math.PI / 2) / d * (d / 2 * (1 - b * b) / (2 * b));
            var clockwise = b < 0;
            var start = Measure(startPoint - center, Vector2d.XAxis, clockwise);
            Set(center, d * (1 + b * b) / (4 * Math.Abs(b)), start, start + 4 * Math.Atan(Math.Abs(b)), Vector2d.XAxis, clockwise);
        }

        public CircularArc2d(Point2d center, double radius, double startAngle, double endAngle, Vector2d referenceVector, bool isClockWise)
        {
            Set(center, radius, startAngle, endAngle, referenceVector, isClockWise);
        }

        public Point2d Center { get; private set; }
        public double Radius { get; private set; }
        public double StartAngle { get; private set; }
        public double EndAngle { get; private set; }
        public Vector2d ReferenceVector { get; private set; }
        public bool IsClockWise { get; private set; }
        public Point2d StartPoint => PointAt(StartAngle);
        public Point2d EndPoint => PointAt(EndAngle);

        public CircularArc2d Set(Point2d center, double radius, double startAngle, double endAngle, Vector2d referenceVector, bool isClockWise)
        {
            Center = center; Radius = radius; StartAngle = startAngle; EndAngle = endAngle; ReferenceVector = referenceVector.GetNormal(); IsClockWise = isClockWise;
            return this;
        }

        Point2d PointAt(double angle) => Center + ReferenceVector.RotateBy(IsClockWise ? -angle : angle) * Radius;

        static double Measure(Vector2d v, Vector2d reference, bool clockwise)
        {
            var a = (v.Angle - reference.Angle + 4 * Math.PI) % (2 * Math.PI);
            return clockwise ? (2 * Math.PI - a) % (2 * Math.PI) : a;
        }

        /// <summary>Whether the angle (measured like the arc's) falls within it.</summary>
        bool Spans(double angle)
        {
            var a = (angle - StartAngle + 4 * Math.PI) % (2 * Math.PI);
            return a <= EndAngle - StartAngle + 1e-12;
        }

        internal override Point2d Closest(Point2d point)
        {
            var v = point - Center;
            if (!v.IsZeroLength() && Spans(Measure(v, ReferenceVector, IsClockWise))) return Center + v.GetNormal() * Radius;
            return new[] { StartPoint, EndPoint }.OrderBy(p => p.GetDistanceTo(point)).First();
        }

        /// <summary>The tangent line at the point, pointing the way the arc runs.</summary>
        public Line2d GetTangent(Point2d point)
        {
            var radial = (point - Center).GetNormal();
            return new Line2d(point, radial.RotateBy(IsClockWise ? -Math.PI / 2 : Math.PI / 2));
        }
    }
}
