// Stand-in for WPF's PresentationCore under Mono, which has none: only the 3D box, matrix and vector members the
// product's code calls, written from those callers. The code compiles against the real reference assemblies; tests
// load this copy at run time.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows.Media.Media3D
{
    public struct Vector3D
    {
        public Vector3D(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    /// <summary>A box given by its lowest corner and its sizes; the empty box has negative sizes.</summary>
    public struct Rect3D
    {
        public Rect3D(double x, double y, double z, double sizeX, double sizeY, double sizeZ)
        {
            X = x; Y = y; Z = z; SizeX = sizeX; SizeY = sizeY; SizeZ = sizeZ;
        }

        public static Rect3D Empty => new Rect3D(double.PositiveInfinity, double.PositiveInfinity, double.PositiveInfinity,
            double.NegativeInfinity, double.NegativeInfinity, double.NegativeInfinity);
        public bool IsEmpty => SizeX < 0;
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public double SizeX { get; }
        public double SizeY { get; }
        public double SizeZ { get; }
    }

    /// <summary>A 4x4 matrix acting on row vectors, so its translation is the fourth row (OffsetX, OffsetY, OffsetZ).</summary>
    public struct Matrix3D
    {
        public static Matrix3D Identity => new Matrix3D { M11 = 1, M22 = 1, M33 = 1, M44 = 1 };

        /// <summary>Appends a move by the offset: each row's fourth value times the offset is added to that row.</summary>
        public void Translate(Vector3D offset)
        {
            M11 += M14 * offset.X; M12 += M14 * offset.Y; M13 += M14 * offset.Z;
            M21 += M24 * offset.X; M22 += M24 * offset.Y; M23 += M24 * offset.Z;
            M31 += M34 * offset.X; M32 += M34 * offset.Y; M33 += M34 * offset.Z;
            OffsetX += M44 * offset.X; OffsetY += M44 * offset.Y; OffsetZ += M44 * offset.Z;
        }

        public double M11 { get; private set; }
        public double M12 { get; private set; }
        public double M13 { get; private set; }
        public double M14 { get; private set; }
        public double M21 { get; private set; }
        public double M22 { get; private set; }
        public double M23 { get; private set; }
        public double M24 { get; private set; }
        public double M31 { get; private set; }
        public double M32 { get; private set; }
        public double M33 { get; private set; }
        public double M34 { get; private set; }
        public double OffsetX { get; private set; }
        public double OffsetY { get; private set; }
        public double OffsetZ { get; private set; }
        public double M44 { get; private set; }
    }
}
