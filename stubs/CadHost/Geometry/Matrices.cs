// Stand-in for the host's geometry library (part 001's needs): matrix products, frames, scaling, tolerances, scale factors.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>How close two vectors (EqualVector) or points (EqualPoint) must be to count as equal.</summary>
    public partial struct Tolerance
    {
        public Tolerance(double equalVector, double equalPoint) { EqualVector = equalVector; EqualPoint = equalPoint; }
        public double EqualVector { get; }
        public double EqualPoint { get; }
    }

    /// <summary>Scale factors along the three axes.</summary>
    public partial struct Scale3d
    {
        public Scale3d(double factor) : this(factor, factor, factor) { }
        public Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public double this[int index] => index == 0 ? X : index == 1 ? Y : index == 2 ? Z : throw new IndexOutOfRangeException();
    }

    public partial struct CoordinateSystem3d
    {
        internal CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis, Vector3d zAxis)
        {
            Origin = origin; Xaxis = xAxis; Yaxis = yAxis; Zaxis = zAxis;
        }
    }

    public partial struct Matrix3d
    {
        /// <summary>The matrix whose columns are the axes and the origin.</summary>
        static Matrix3d Frame(Point3d origin, Vector3d x, Vector3d y, Vector3d z) =>
            new Matrix3d(new[] { x.X, y.X, z.X, origin.X, x.Y, y.Y, z.Y, origin.Y, x.Z, y.Z, z.Z, origin.Z, 0, 0, 0, 1.0 });

        /// <summary>The transform taking the first frame onto the second (each origin and axis onto its counterpart).</summary>
        public static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromXAxis, Vector3d fromYAxis, Vector3d fromZAxis,
            Point3d toOrigin, Vector3d toXAxis, Vector3d toYAxis, Vector3d toZAxis) =>
            Frame(toOrigin, toXAxis, toYAxis, toZAxis) * Frame(fromOrigin, fromXAxis, fromYAxis, fromZAxis).Inverse();

        /// <summary>Scales about the center point.</summary>
        public static Matrix3d Scaling(double scaleAll, Point3d center) =>
            new Matrix3d(new[] { scaleAll, 0, 0, center.X * (1 - scaleAll), 0, scaleAll, 0, center.Y * (1 - scaleAll), 0, 0, scaleAll, center.Z * (1 - scaleAll), 0, 0, 0, 1.0 });

        /// <summary>The origin and the images of the three unit axes (the matrix's columns).</summary>
        public CoordinateSystem3d CoordinateSystem3d => new CoordinateSystem3d(new Point3d(this[0, 3], this[1, 3], this[2, 3]),
            new Vector3d(this[0, 0], this[1, 0], this[2, 0]), new Vector3d(this[0, 1], this[1, 1], this[2, 1]), new Vector3d(this[0, 2], this[1, 2], this[2, 2]));

        /// <summary>The displacement part.</summary>
        public Vector3d Translation => new Vector3d(this[0, 3], this[1, 3], this[2, 3]);

        /// <summary>The uniform scale: the length of the longest transformed axis.</summary>
        public double GetScale()
        {
            var cs = CoordinateSystem3d;
            return Math.Max(cs.Xaxis.Length, Math.Max(cs.Yaxis.Length, cs.Zaxis.Length));
        }

        /// <summary>The matrix's norm, as the uniform scale it applies (see GetScale).</summary>
        public double Normal => GetScale();

        /// <summary>This matrix times the other (the other is applied first).</summary>
        public Matrix3d PostMultiplyBy(Matrix3d rightSide) => this * rightSide;

        /// <summary>The other matrix times this one (this one is applied first).</summary>
        public Matrix3d PreMultiplyBy(Matrix3d leftSide) => leftSide * this;

        public Matrix3d Transpose()
        {
            var r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++) r[j * 4 + i] = this[i, j];
            return new Matrix3d(r);
        }

        /// <summary>The matrix of the 16 elements, row by row.</summary>
        internal static Matrix3d FromArray(double[] elements) => new Matrix3d((double[])elements.Clone());

        /// <summary>The 16 elements, row by row.</summary>
        public double[] ToArray() => (double[])E.Clone();

        /// <summary>Each axis within the vector tolerance and the origin within the point tolerance.</summary>
        public bool IsEqualTo(Matrix3d matrix, Tolerance tolerance)
        {
            var a = CoordinateSystem3d;
            var b = matrix.CoordinateSystem3d;
            return a.Xaxis.IsEqualTo(b.Xaxis, tolerance) && a.Yaxis.IsEqualTo(b.Yaxis, tolerance) && a.Zaxis.IsEqualTo(b.Zaxis, tolerance)
                && a.Origin.DistanceTo(b.Origin) <= tolerance.EqualPoint;
        }
    }

    public partial struct Point3d
    {
        public Point3d MultiplyBy(double value) => new Point3d(X * value, Y * value, Z * value);
    }

    public partial struct Vector3d
    {
        /// <summary>The angle between the vectors, from 0 to pi.</summary>
        public double GetAngleTo(Vector3d vector)
        {
            var cos = DotProduct(vector) / (Length * vector.Length);
            return Math.Acos(Math.Max(-1, Math.Min(1, cos)));
        }

        /// <summary>The angle from this vector to the other, counterclockwise about the reference vector, from 0 to 2 pi.</summary>
        public double GetAngleTo(Vector3d vector, Vector3d referenceVector)
        {
            var angle = GetAngleTo(vector);
            return CrossProduct(vector).DotProduct(referenceVector) < 0 ? 2 * Math.PI - angle : angle;
        }

        public bool IsEqualTo(Vector3d vector, Tolerance tolerance) => (this - vector).Length <= tolerance.EqualVector;
    }
}
